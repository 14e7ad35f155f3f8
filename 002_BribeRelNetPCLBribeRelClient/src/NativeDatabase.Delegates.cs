// Left out of the build: delegate declarations moved from NativeDatabase.cs. Nothing uses them and
// their parameter types (Cursor, Vfs, DbPage, ...) exist nowhere in the project.
using System;

internal partial class NativeDatabase
{
/// <summary>
/// A struct, so assigning it copies both fields; changing the copy leaves the stored entry as it
/// was.
/// </summary>
public struct MemoryStatEntry
{
public int Current;
public MemoryStatistic Highwater;
}
/// <summary>
/// Takes a single Value for argv, while VirtualTableFilterCallback takes Value[]; the two
/// signatures are not interchangeable.
/// </summary>
public delegate int CursorFilterCallback(Cursor pCursor, int idmxNum, string idmxStr, int argc, Value argv);
public delegate void AuthorizeCallback(object pAuthArg, int b, string c, string d, string e, string f);
public delegate void TraceCallback(object pTraceArg, string msg);
/// <summary>
/// The out parameter means every implementation must assign pOutFlags before it returns, even on
/// failure.
/// </summary>
public delegate int OpenFileCallback(Vfs vfs, string zName, FileHandle db, int flags, out int pOutFlags);
/// <summary>
/// Through ref the callee can replace the caller's IndexInfo, not only change what it holds.
/// </summary>
public delegate int BestIndexCallback(VirtualTable pVTab, ref IndexInfo pIndexInfo);
public delegate object ColumnValueCallback(Statement pStmt, int i);
public delegate void PageDestroyCallback(DbPage dbPage);
public delegate void PageReinitCallback(DbPage dbPage);
/// <summary>
/// The callee may replace the caller's Expr variable through ref, so the caller must read it back
/// after the call.
/// </summary>
public delegate int ExpressionWalkCallback(WalkerContext pArg, ref Expr pExpr);
public delegate int VfsReadCallback(Vfs vfs, int nByte, byte[] buffer);
public delegate bool StatementPredicate(MutexHandle sm);
/// <summary>
/// Through ref the callee can assign the caller's string variable itself.
/// </summary>
public delegate void DestructorCallback(ref string pDelArg);
public delegate void CleanupCallback(object pArg);
public delegate int InitializeCallback();
public delegate void CodecFreeCallback(ref CodecContext pCodec);
/// <summary>
/// pResOut is out, so each implementation must assign it on every path that returns.
/// </summary>
public delegate int AccessCallback(Vfs vfs, string zName, int flags, out int pResOut);
public delegate int VirtualTableDisconnectCallback(VirtualTable pVTab);
public delegate int PageHeaderCallback(object obj, DbPage pPhHdr);
public delegate int FileControlCallback(FileHandle File_ID, int op, ref long pArgs);
public delegate int FileSizeCallback(FileHandle File_ID, ref long size);
public delegate int FileReadCallback(FileHandle File_ID, byte[] buffer, int amount, long offset);
public delegate byte[] CodecTransformCallback(CodecContext pCodec, byte[] D, uint pageNumber, int X);
public delegate int VirtualTableSyncCallback(VirtualTable pVTab);
public delegate int FileSyncCallback(FileHandle File_ID);
public delegate void CacheDestroyCallback(ref ScratchCache pCache);
public delegate int VfsDataCallback(Vfs vfs, IntPtr data);
public delegate void ProfileCallback(object pProfileArg, string msg, long time);
public delegate int NodeCompareCallback(SortContext W, SortKey S);
public delegate void AuxDestructorCallback(object pAuxArg);
public delegate int CursorNextCallback(Cursor pCursor);
public delegate int CachePinCallback(ScratchCache pCache);
public delegate int FileLockRangeCallback(FileHandle File_ID, int offset, int n, int flags);
public delegate void RollbackCallback(object pRollbackArg);
public delegate int ShutdownCallback(BackupContext p);
public delegate MutexHandle PageLookupCallback(int iNumber);
public delegate void LogCallback(object pLogArg, int i, string msg);
public delegate void CacheSizeCallback(ScratchCache pCache, int nCachesize);
public delegate int FinalizeCallback(object o);
public delegate void FileCloseCallback(FileHandle File_ID);
public delegate void ValueFreeCallback(ref Value pOld);
public delegate void CollationNeededCallback(object pCollNeededArg, Database db, int eTextRep, string collationName);
public delegate int CursorCloseCallback(Cursor pCursor);
public delegate void FunctionResultCallback(FunctionContext ctx, int intValue, Value[] value);
public delegate string ValueTextCallback(Value pVal);
/// <summary>
/// pRowid is out, so every return path must assign it, whether or not the cursor is on a row.
/// </summary>
public delegate int CursorRowIdCallback(Cursor pCursor, out long pRowid);
public delegate int VirtualTableCreateCallback(Database db, object pAux, int argc, string p4, object argv, VirtualTable ppVTab, char p7);
public delegate int FileLockCallback(FileHandle File_ID, int locktype);
public delegate int BusyHandlerCallback(object pBusyHandlerArg);
public delegate void UpdateHookCallback(object pUpdateArg, byte a, int b, string c, string d, long e);
public delegate int VirtualTableConnectCallback(VirtualTable pVTab);
public delegate int[] IntArrayAllocator(int nSize);
public delegate int VirtualTableUpdateCallback(VirtualTable pVTab, int i2, Value sv3, long v4);
public delegate int VirtualTableFilterCallback(Cursor pCursor, int idxNum, string idxStr, int argc, Value[] argv);
public delegate void CacheLimitCallback(ScratchCache pCache, uint iLimit);
public delegate int SharedCacheCallback(object pBtShared, int iValue);
}
