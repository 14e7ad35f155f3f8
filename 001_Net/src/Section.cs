/*
 * Declares the data records nested in FormulaFunctions: linked nodes, callback tables, pools, page
 * and cache entries, and program state, most of them public fields with constructors that copy
 * each argument into the matching field. Most methods either copy state or clear it: SaveFrame
 * snapshots an Encoder2 into Stack[Level], DeepCopy walks a Section chain through Next, and the
 * CopyTo and CopyFrom methods write field values into an existing object, so references already
 * held to that object stay valid. Reset, ResetState, ResetBucket, ResetLeaf and ClearLinks null or
 * zero selected fields and leave the rest as they were. Several types create owned objects at
 * construction, so a Leaf starts with its own Node, a Session with a Window, and a Window with a
 * Gate. Linked structures are formed by pointing Next, Previous, Parent or Owner fields at other
 * instances, and none of these types keeps those links consistent by itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

internal partial class FormulaFunctions {

    public partial class Encoder2 {
        /// <summary>
        /// Captures the current encoder fields in a new Encoder2 and places it in the Stack slot
        /// selected by Level. Neither Stack nor Level is changed here. A caller that wants a fresh
        /// slot must move Level itself, because a second call at the same Level replaces the
        /// earlier snapshot.
        /// </summary>
        public void SaveFrame() {
            Encoder2 frame = new Encoder2();
            // The frame is stored before its fields are filled. Because Encoder2 is a class, the
            // slot holds the same object, so the assignments that follow are visible through
            // Stack[Level].
            Stack[Level] = frame;
            frame.Start = Start;
            frame.End = End;
            frame.Names = Names;
            frame.Line = Line;
            frame.Column = Column;
            frame.Offsets = Offsets;
            frame.Status = Status;
            frame.Current = Current;
            frame.Previous = Previous;
            frame.Output = Output;
            frame.Target = Target;
            frame.err = err;
            frame.Path = Path;
            frame.Pending = Pending;
            frame.Depth = Depth;
            frame.Limit = Limit;
            frame.Statements = Statements;
            frame.Offset = Offset;
            frame.Owner = Owner;
            frame.Reader = Reader;
        }
    }

    /// <summary>
    /// Pairs a piece of text with the Encoder2 it belongs to; neither field is set by the
    /// constructor.
    /// </summary>
    public class Token2 {
        public string Text;
        public Encoder2 Encoder;
        public Token2() {
        }
    }

    /// <summary>
    /// One node of a singly linked chain through Next. DeepCopy is the only member that walks that
    /// chain.
    /// </summary>
    public class Section {
        public string Name;
        public string Definition;
        public byte Kind;
        public byte Flags;
        public Symbol Source;
        public Arguments Args;
        public Walker Left;
        public Walker Right;
        public Segment Part;
        public Section Next;

        /// <summary>
        /// Produces an independent copy of this node and of every node after it. MemberwiseClone
        /// first copies every field as is, so Name, Definition, Kind and Flags come across
        /// directly; sharing the strings is harmless because .NET strings are immutable. Each
        /// non-null reference is then replaced with a copy. The null checks are required, since
        /// calling Clone or DeepCopy through a null field throws NullReferenceException. Next is
        /// copied by recursion, which adds one stack frame per node, so a chain of 1,000 sections
        /// nests 1,000 DeepCopy calls.
        /// </summary>
        public Section DeepCopy() {
            Section copy = (Section)MemberwiseClone();
            if (Source != null) {
                copy.Source = Source.Clone();
            }
            if (Args != null) {
                copy.Args = Args.Clone();
            }
            if (Left != null) {
                copy.Left = Left.Clone();
            }
            if (Right != null) {
                copy.Right = Right.Clone();
            }
            if (Part != null) {
                // Part is copied with ShallowCopy, not a deep copy. The new Segment therefore
                // still points at the original's Owner, Match, Value, Previous and Next, and its
                // Owner is the original Section, not this copy.
                copy.Part = Part.ShallowCopy();
            }
            if (Next != null) {
                copy.Next = Next.DeepCopy();
            }
            return copy;
        }

        public Section() {
        }
    }

    /// <summary>
    /// A node of a doubly linked list through Previous and Next, with Owner pointing back at a
    /// Section. Nothing here keeps Previous and Next consistent with each other.
    /// </summary>
    public class Segment {
        public byte Kind;
        public byte Flags;
        public Section Owner;
        public Pattern Match;
        public Literal Value;
        public Symbol Source;
        public Choices Alternatives;
        public Arguments Args;
        public Segment Previous;
        public Segment Next;

        /// <summary>
        /// Value is created up front, so a newly built Segment never has a null Value unless
        /// something assigns null to it later.
        /// </summary>
        public Segment() {
            Value = new Literal();
        }

        /// <summary>
        /// Copies only the field references. The copy has the same neighbours, the same Owner and
        /// the same Literal in Value, so changes made through those objects are seen by both
        /// instances.
        /// </summary>
        public Segment ShallowCopy() {
            return (Segment)MemberwiseClone();
        }
    }

    /// <summary>
    /// Groups a name, text and Literal value with the Encoder2 they came from; the constructor sets
    /// none of them.
    /// </summary>
    public class Marker {
        public Encoder2 Encoder;
        public string Name;
        public string Text;
        public Literal Value;
        public Marker() {
        }
    }

    /// <summary>
    /// Text accumulated in a StringBuilder, together with an optional soft cap on its length held
    /// in Limit.
    /// </summary>
    public class BitBuffer {
        public Document Document;
        public StringBuilder Buffer;
        public int Limit;
        public Argument Source;

        /// <summary>
        /// capacity only sizes the StringBuilder's initial storage and does not cap it, because the
        /// builder grows past it as text is appended. Limit starts at 0, so HasLimit stays false
        /// until a positive limit is assigned.
        /// </summary>
        public BitBuffer(int capacity) {
            Document = null;
            Buffer = new StringBuilder(capacity);
            Limit = 0;
            Source = null;
        }

        /// <summary>
        /// The number of characters appended so far, widened to long. For example, after "abc" is
        /// appended it is 3.
        /// </summary>
        public long Position {
            get {
                return Buffer.Length;
            }
        }

        /// <summary>
        /// True only once the text has grown past a positive Limit. With Limit 10, a length of 10
        /// gives false and 11 gives true. A Limit of 0 or less switches the check off whatever the
        /// length.
        /// </summary>
        public bool HasLimit {
            get {
                return Limit > 0 && Buffer.Length > Limit;
            }
        }
    }

    /// <summary>
    /// Describes a span in a Document as an Offset and a Length, under a Name; nothing here checks
    /// that the span lies inside the document.
    /// </summary>
    public class Reference {
        public Document Document;
        public int Offset;
        public string Name;
        public int Length;
        public Reference() {
        }
    }

    /// <summary>
    /// A flat set of settings, callback tables and preallocated buffers passed around as one
    /// object. The constructor assigns everything it receives and does no range checks, so zero or
    /// negative sizes are stored as given.
    /// </summary>
    public class Options {
        public bool Enabled;
        public bool Strict;
        public bool Shared;
        public bool Synchronous;
        public int PageSize;
        public int CacheSize;
        public int MaxPages;
        public Codebook Codebook;
        public Mapping Mapping;
        public Binding2 Binding;
        public byte[] Buffer;
        public int BufferSize;
        public int ReserveSize;
        public int SlotCount;
        public byte[][] Pages;
        public byte[][] Scratch;
        public int ScratchSize;
        public int ScratchCount;
        public SectionInfo Info;
        public int LookasideSize;
        public int LookasideCount;
        public int MaxLength;
        public bool UseMutex;
        public int MaxColumns;
        public int MaxDepth;
        public int MaxTerms;
        public int MaxArgs;
        public int MaxLikeLength;
        public Gate Gate;
        public int MaxVariables;
        public bd Handler;
        public object UserData;
        public bool Trace;

        /// <summary>
        /// enabled and strict arrive as ints and are stored as booleans, with any non-zero value
        /// counting as true. For example, 2 gives true and 0 gives false. shared and synchronous
        /// are already bool and are copied as they are.
        /// </summary>
        public Options(int enabled, int strict, bool shared, bool synchronous, int pageSize, int cacheSize, int maxPages, Codebook codebook, Mapping mapping, Binding2 binding, byte[] buffer, int bufferSize, int reserveSize, int slotCount, byte[][] scratch, int scratchSize, int scratchCount, SectionInfo info, int lookasideSize, int lookasideCount, int maxLength, bool useMutex, int maxColumns, int maxDepth, int maxTerms, int maxArgs, int maxLikeLength, Gate gate, int maxVariables, bd handler, object userData, bool trace) {
            Enabled = enabled != 0;
            Strict = strict != 0;
            Synchronous = synchronous;
            Shared = shared;
            PageSize = pageSize;
            CacheSize = cacheSize;
            MaxPages = maxPages;
            Codebook = codebook;
            Mapping = mapping;
            Binding = binding;
            Buffer = buffer;
            BufferSize = bufferSize;
            ReserveSize = reserveSize;
            SlotCount = slotCount;
            Scratch = scratch;
            ScratchSize = scratchSize;
            ScratchCount = scratchCount;
            Info = info;
            LookasideSize = lookasideSize;
            LookasideCount = lookasideCount;
            MaxLength = maxLength;
            UseMutex = useMutex;
            MaxColumns = maxColumns;
            MaxDepth = maxDepth;
            MaxTerms = maxTerms;
            MaxArgs = maxArgs;
            MaxLikeLength = maxLikeLength;
            Gate = gate;
            MaxVariables = maxVariables;
            Handler = handler;
            UserData = userData;
            Trace = trace;
        }
    }

    /// <summary>
    /// Holds two helper objects, an Encoder2 and the current position as a Region plus an Index.
    /// </summary>
    public class Cursor {
        public ft First;
        public fu Second;
        public Encoder2 Encoder;
        /// <summary>
        /// Current is a struct field, not a property, so code such as cursor.Current.Index = 5
        /// changes the stored value in place. Reading it into a local variable gives a separate
        /// copy, and changes to that local copy are not written back.
        /// </summary>
        public Cursor.Slot Current;

        public Cursor() {
        }

        public struct Slot {
            public Region Region;
            public int Index;
        }
    }

    /// <summary>
    /// Per-file state: a callback table, an open FileStream or MemoryStream, lock fields, size and
    /// offset counters, and a chain of Chunk and Buffer2 blocks through First and Last.
    /// </summary>
    public class Reader2 {
        public Profile Methods;
        public Profile Previous;
        public Buffer2 Buffer;
        public Chunk First;
        public Chunk Last;
        public Context2 Vfs;
        public FileStream Stream;
        public int LockType;
        public int SharedLockByte;
        public ulong Size;
        public ulong Offset;
        public MemoryStream Memory;
        public string FilePath;
        public object SyncRoot;
        public string JournalName;
        public int Counter;

        /// <summary>
        /// Clears the callback table, the stream reference, both lock fields and both position
        /// counters. Buffer, First, Last, Vfs, Memory, FilePath, SyncRoot, JournalName and Counter
        /// keep their values. Only the Stream reference is dropped, so any closing of the stream
        /// has to happen before this call.
        /// </summary>
        public void ResetState() {
            Methods = null;
            Stream = null;
            LockType = 0;
            SharedLockByte = 0;
            Size = 0ul;
            Offset = 0ul;
        }

        public Reader2() {
        }
    }

    /// <summary>
    /// A table of file-operation delegates together with a Version number. Any delegate passed as
    /// null stays null, and invoking it would throw NullReferenceException, so callers check a slot
    /// before using it.
    /// </summary>
    public class Profile {
        public int Version;
        public FileCloseCallback Close;
        public FileReadCallback Read;
        public FileWriteCallback Write;
        public FileTruncateCallback Truncate;
        public FileSyncCallback Sync;
        public FileSizeCallback FileSize;
        public FileLockCallback Lock;
        public FileUnlockCallback Unlock;
        public FileCheckReservedLockCallback CheckReservedLock;
        public FileControlCallback FileControl;
        public FileSectorSizeCallback SectorSize;
        public FileDeviceCharacteristicsCallback DeviceCharacteristics;
        public FileShmMapCallback ShmMap;
        public FileShmLockCallback ShmLock;
        public FileShmBarrierCallback ShmBarrier;
        public FileShmUnmapCallback ShmUnmap;

        /// <summary>
        /// The parameter for Lock is named lockFile because lock is a C# keyword and cannot be used
        /// as a plain identifier.
        /// </summary>
        public Profile(int version, FileCloseCallback close, FileReadCallback read, FileWriteCallback write, FileTruncateCallback truncate, FileSyncCallback sync, FileSizeCallback fileSize, FileLockCallback lockFile, FileUnlockCallback unlock, FileCheckReservedLockCallback checkReservedLock, FileControlCallback fileControl, FileSectorSizeCallback sectorSize, FileDeviceCharacteristicsCallback deviceCharacteristics, FileShmMapCallback shmMap, FileShmLockCallback shmLock, FileShmBarrierCallback shmBarrier, FileShmUnmapCallback shmUnmap) {
            Version = version;
            Close = close;
            Read = read;
            Write = write;
            Truncate = truncate;
            Sync = sync;
            FileSize = fileSize;
            Lock = lockFile;
            Unlock = unlock;
            CheckReservedLock = checkReservedLock;
            FileControl = fileControl;
            SectorSize = sectorSize;
            DeviceCharacteristics = deviceCharacteristics;
            ShmMap = shmMap;
            ShmLock = shmLock;
            ShmBarrier = shmBarrier;
            ShmUnmap = shmUnmap;
        }
    }

    /// <summary>
    /// A named table of delegates that can be chained to another table through Next. The
    /// parameterless constructor leaves every delegate null and every number 0.
    /// </summary>
    public class Context2 {
        public int Version;
        public int FileSize;
        public int MaxPathLength;
        public Context2 Next;
        public string Name;
        public object AppData;
        public VfsOpenCallback Open;
        public VfsDeleteCallback Delete;
        public VfsAccessCallback Access;
        public VfsFullPathnameCallback FullPathname;
        public VfsDlOpenCallback DlOpen;
        public VfsDlErrorCallback DlError;
        public VfsDlSymCallback DlSym;
        public VfsDlCloseCallback DlClose;
        public VfsRandomnessCallback Randomness;
        public VfsSleepCallback Sleep;
        public VfsCurrentTimeCallback CurrentTime;
        public VfsGetLastErrorCallback GetLastError;
        public VfsCurrentTimeInt64Callback CurrentTimeInt64;
        public VfsSetSystemCallCallback SetSystemCall;
        public VfsGetSystemCallCallback GetSystemCall;
        public VfsNextSystemCallCallback NextSystemCall;

        public Context2() {
        }

        public Context2(int version, int fileSize, int maxPathLength, Context2 next, string name, object appData, VfsOpenCallback open, VfsDeleteCallback delete, VfsAccessCallback access, VfsFullPathnameCallback fullPathname, VfsDlOpenCallback dlOpen, VfsDlErrorCallback dlError, VfsDlSymCallback dlSym, VfsDlCloseCallback dlClose, VfsRandomnessCallback randomness, VfsSleepCallback sleep, VfsCurrentTimeCallback currentTime, VfsGetLastErrorCallback getLastError, VfsCurrentTimeInt64Callback currentTimeInt64, VfsSetSystemCallCallback setSystemCall, VfsGetSystemCallCallback getSystemCall, VfsNextSystemCallCallback nextSystemCall) {
            Version = version;
            FileSize = fileSize;
            MaxPathLength = maxPathLength;
            Next = next;
            Name = name;
            AppData = appData;
            Open = open;
            Delete = delete;
            Access = access;
            FullPathname = fullPathname;
            DlOpen = dlOpen;
            DlError = dlError;
            DlSym = dlSym;
            DlClose = dlClose;
            Randomness = randomness;
            Sleep = sleep;
            CurrentTime = currentTime;
            GetLastError = getLastError;
            CurrentTimeInt64 = currentTimeInt64;
            SetSystemCall = setSystemCall;
            GetSystemCall = getSystemCall;
            NextSystemCall = nextSystemCall;
        }

        /// <summary>
        /// Writes this instance's values into an existing target rather than returning a new
        /// object, so every reference already held to target sees the new values. Next is copied as
        /// well, so target ends up chained to the same successor as this instance. Because
        /// delegates are immutable, sharing them between the two objects does not tie the objects
        /// together.
        /// </summary>
        public void CopyTo(Context2 target) {
            target.Version = Version;
            target.FileSize = FileSize;
            target.MaxPathLength = MaxPathLength;
            target.Next = Next;
            target.Name = Name;
            target.AppData = AppData;
            target.Open = Open;
            target.Delete = Delete;
            target.Access = Access;
            target.FullPathname = FullPathname;
            target.DlOpen = DlOpen;
            target.DlError = DlError;
            target.DlSym = DlSym;
            target.DlClose = DlClose;
            target.Randomness = Randomness;
            target.Sleep = Sleep;
            target.CurrentTime = CurrentTime;
            target.GetLastError = GetLastError;
            target.CurrentTimeInt64 = CurrentTimeInt64;
        }
    }

    /// <summary>
    /// A table of memory-related delegates plus an AppData object that is handed around with them.
    /// Before and After use the types ex and ey.
    /// </summary>
    public class Codebook {
        public MemoryMallocCallback Malloc;
        public MemoryFreeCallback Free;
        public MemoryReallocCallback Realloc;
        public MemorySizeCallback Size;
        public MemoryRoundupCallback Roundup;
        public MemoryInitCallback Init;
        public MemoryShutdownCallback Shutdown;
        public MemoryTrackCallback Track;
        public MemoryReleaseCallback Release;
        public ex Before;
        public ey After;
        public object AppData;

        public Codebook() {
        }

        public Codebook(MemoryMallocCallback malloc, MemoryFreeCallback free, MemoryReallocCallback realloc, MemorySizeCallback size, MemoryRoundupCallback roundup, MemoryInitCallback init, MemoryShutdownCallback shutdown, MemoryTrackCallback track, MemoryReleaseCallback release, ex before, ey after, object appData) {
            Malloc = malloc;
            Free = free;
            Realloc = realloc;
            Size = size;
            Roundup = roundup;
            Init = init;
            Shutdown = shutdown;
            Track = track;
            Release = release;
            Before = before;
            After = after;
            AppData = appData;
        }
    }

    /// <summary>
    /// A table of table-operation delegates with a Version number. Create and Connect share the
    /// same delegate type, so either slot can hold the same method.
    /// </summary>
    public class Layout {
        public int Version;
        public TableConnectCallback Create;
        public TableConnectCallback Connect;
        public TableBestIndexCallback BestIndex;
        public TableDisconnectCallback Disconnect;
        public TableDestroyCallback Destroy;
        public TableOpenCallback Open;
        public TableCloseCallback Close;
        public TableFilterCallback Filter;
        public TableNextCallback Next;
        public TableEofCallback Eof;
        public TableColumnCallback Column;
        public TableRowidCallback Rowid;
        public TableUpdateCallback Update;
        public TableTransactionCallback Begin;
        public TableTransactionCallback Sync;
        public TableTransactionCallback Commit;
        public TableTransactionCallback Rollback;
        public TableFindFunctionCallback FindFunction;
        public TableRenameCallback Rename;
        public TableSavepointCallback Savepoint;
        public TableSavepointCallback Release;
        public TableSavepointCallback RollbackTo;

        /// <summary>
        /// This shorter overload leaves Savepoint, Release and RollbackTo null. Code that may
        /// receive a Layout built this way must test those three for null before invoking them.
        /// </summary>
        public Layout(int version, TableConnectCallback create, TableConnectCallback connect, TableBestIndexCallback bestIndex, TableDisconnectCallback disconnect, TableDestroyCallback destroy, TableOpenCallback open, TableCloseCallback close, TableFilterCallback filter, TableNextCallback next, TableEofCallback eof, TableColumnCallback column, TableRowidCallback rowid, TableUpdateCallback update, TableTransactionCallback begin, TableTransactionCallback sync, TableTransactionCallback commit, TableTransactionCallback rollback, TableFindFunctionCallback findFunction, TableRenameCallback rename) {
            Version = version;
            Create = create;
            Connect = connect;
            BestIndex = bestIndex;
            Disconnect = disconnect;
            Destroy = destroy;
            Open = open;
            Close = close;
            Filter = filter;
            Next = next;
            Eof = eof;
            Column = column;
            Rowid = rowid;
            Update = update;
            Begin = begin;
            Sync = sync;
            Commit = commit;
            Rollback = rollback;
            FindFunction = findFunction;
            Rename = rename;
        }

        /// <summary>
        /// Sets every field that the shorter overload sets, and also sets the three savepoint
        /// delegates.
        /// </summary>
        public Layout(int version, TableConnectCallback create, TableConnectCallback connect, TableBestIndexCallback bestIndex, TableDisconnectCallback disconnect, TableDestroyCallback destroy, TableOpenCallback open, TableCloseCallback close, TableFilterCallback filter, TableNextCallback next, TableEofCallback eof, TableColumnCallback column, TableRowidCallback rowid, TableUpdateCallback update, TableTransactionCallback begin, TableTransactionCallback sync, TableTransactionCallback commit, TableTransactionCallback rollback, TableFindFunctionCallback findFunction, TableRenameCallback rename, TableSavepointCallback savepoint, TableSavepointCallback release, TableSavepointCallback rollbackTo) {
            Version = version;
            Create = create;
            Connect = connect;
            BestIndex = bestIndex;
            Disconnect = disconnect;
            Destroy = destroy;
            Open = open;
            Close = close;
            Filter = filter;
            Next = next;
            Eof = eof;
            Column = column;
            Rowid = rowid;
            Update = update;
            Begin = begin;
            Sync = sync;
            Commit = commit;
            Rollback = rollback;
            FindFunction = findFunction;
            Rename = rename;
            Savepoint = savepoint;
            Release = release;
            RollbackTo = rollbackTo;
        }
    }

    /// <summary>
    /// One constraint entry: a column number, an operator code, a Usable flag, and TermOffset, an
    /// offset stored alongside them.
    /// </summary>
    public class Group2 {
        public int Column;
        public int Operator;
        public bool Usable;
        public int TermOffset;
        public Group2() {
        }
    }

    /// <summary>
    /// One ordering entry: a column number and whether it sorts descending.
    /// </summary>
    public class Flag {
        public int Column;
        public bool Descending;
        public Flag() {
        }
    }

    /// <summary>
    /// Per-constraint output: the argument slot assigned to a constraint, and whether it may be
    /// omitted.
    /// </summary>
    public class Mark {
        public int ArgvIndex;
        public bool Omit;
        public Mark() {
        }
    }

    /// <summary>
    /// Gathers Group2 constraints and Flag ordering entries, with Mark usage entries and fields for
    /// the chosen index number, index string and cost. ConstraintCount and OrderByCount are stored
    /// separately from the array lengths, and nothing here keeps them equal, so readers must rely
    /// on whoever fills them to set both.
    /// </summary>
    public class Header2 {
        public int ConstraintCount;
        public Group2[] Constraints;
        public int OrderByCount;
        public Flag[] OrderBy;
        public Mark[] Usage;
        public int IndexNumber;
        public string IndexString;
        public int NeedToFree;
        public bool OrderByConsumed;
        public double EstimatedCost;
        public Header2() {
        }
    }

    /// <summary>
    /// Couples a Layout delegate table with a reference count and an error message; nothing here
    /// changes RefCount.
    /// </summary>
    public class BlockHeader {
        public Layout Module;
        public int RefCount;
        public string ErrorMessage;
        public BlockHeader() {
        }
    }

    /// <summary>
    /// Holds a single BlockHeader reference; a Snapshot2 stores one as its VirtualCursor.
    /// </summary>
    public class Wrapper {
        public BlockHeader Table;
        public Wrapper() {
        }
    }

    /// <summary>
    /// A table of delegates typed as mutex operations. The parameterless constructor leaves every
    /// slot null.
    /// </summary>
    public class Mapping {
        public MutexInitCallback Init;
        public MutexShutdownCallback Shutdown;
        public MutexAllocCallback Alloc;
        public MutexFreeCallback Free;
        public MutexEnterCallback Enter;
        public MutexTryEnterCallback TryEnter;
        public MutexLeaveCallback Leave;
        public MutexHeldCallback Held;
        public MutexNotHeldCallback NotHeld;

        public Mapping() {
        }

        public Mapping(MutexInitCallback init, MutexShutdownCallback shutdown, MutexAllocCallback alloc, MutexFreeCallback free, MutexEnterCallback enter, MutexTryEnterCallback tryEnter, MutexLeaveCallback leave, MutexHeldCallback held, MutexNotHeldCallback notHeld) {
            Init = init;
            Shutdown = shutdown;
            Alloc = alloc;
            Free = free;
            Enter = enter;
            TryEnter = tryEnter;
            Leave = leave;
            Held = held;
            NotHeld = notHeld;
        }

        /// <summary>
        /// Overwrites every delegate slot with the one from source, so this instance then calls
        /// exactly the same methods. source must not be null, or the first read throws
        /// NullReferenceException.
        /// </summary>
        public void CopyFrom(Mapping source) {
            Init = source.Init;
            Shutdown = source.Shutdown;
            Alloc = source.Alloc;
            Free = source.Free;
            Enter = source.Enter;
            TryEnter = source.TryEnter;
            Leave = source.Leave;
            Held = source.Held;
            NotHeld = source.NotHeld;
        }
    }

    /// <summary>
    /// A table of delegates typed as page-cache operations, with an Arg object kept next to them.
    /// The parameterless constructor leaves every slot null.
    /// </summary>
    public class Binding2 {
        public object Arg;
        public PageCacheInitCallback Init;
        public PageCacheShutdownCallback Shutdown;
        public PageCacheCreateCallback Create;
        public PageCacheCacheSizeCallback CacheSize;
        public PageCachePageCountCallback PageCount;
        public PageCacheFetchCallback Fetch;
        public PageCacheUnpinCallback Unpin;
        public PageCacheRekeyCallback Rekey;
        public PageCacheTruncateCallback Truncate;
        public PageCacheDestroyCallback Destroy;

        public Binding2() {
        }

        public Binding2(object arg, PageCacheInitCallback init, PageCacheShutdownCallback shutdown, PageCacheCreateCallback create, PageCacheCacheSizeCallback cacheSize, PageCachePageCountCallback pageCount, PageCacheFetchCallback fetch, PageCacheUnpinCallback unpin, PageCacheRekeyCallback rekey, PageCacheTruncateCallback truncate, PageCacheDestroyCallback destroy) {
            Arg = arg;
            Init = init;
            Shutdown = shutdown;
            Create = create;
            CacheSize = cacheSize;
            PageCount = pageCount;
            Fetch = fetch;
            Unpin = unpin;
            Rekey = rekey;
            Truncate = truncate;
            Destroy = destroy;
        }
    }

    /// <summary>
    /// Holds a single Document reference.
    /// </summary>
    public class Holder {
        public Document Document;
        public Holder() {
        }
    }

    /// <summary>
    /// Count is stored separately from Items.Length, and the constructor does not compare the two.
    /// Code that walks Items should use Count as the caller set it.
    /// </summary>
    public class Pack {
        public int Count;
        public ec[] Items;
        public Pack(int count, ec[] items) {
            Count = count;
            Items = items;
        }
    }

    /// <summary>
    /// An index paired with a 32-bit mask, both stored exactly as passed.
    /// </summary>
    public class Counter {
        public int Index;
        public uint Mask;
        public Counter(int index, uint mask) {
            Index = index;
            Mask = mask;
        }
    }

    /// <summary>
    /// A name-to-number pair; it is private, so only code inside FormulaFunctions can use it.
    /// </summary>
    private class Label2 {
        public string Name;
        public int Value;
        public Label2(string name, int value) {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// A set of pools and counters: a byte-array pool for each size class, integer tables, pools of
    /// Argument and State objects, and four Step records. The parameterless constructor leaves
    /// every array null and every Step at 0.
    /// </summary>
    public class Decoder {
        public int Mode;
        public int Flags;
        public Gate Lock;
        public long Limit;
        public aw Callback;
        public object UserData;
        public bool Busy;
        public byte[][][] Pools;
        public int[] Sizes;
        public int[] Limits;
        public int[][] Tables;
        public Argument[] ArgumentPool;
        public State[] StatePool;
        public Decoder.Step First;
        public Decoder.Step Second;
        public Decoder.Step Third;
        public Decoder.Step Fourth;

        public Decoder() {
        }

        /// <summary>
        /// The parameter is named lockGate because lock is a C# keyword. Sizes and Limits are
        /// loaded through Module.ng and Module.nf using fixed numeric keys, and Pools gets one row
        /// for each entry in Sizes.
        /// </summary>
        public Decoder(int mode, int flags, Gate lockGate, long limit, aw callback, object userData, int poolSize, int tableCount, int argumentCount, int stateCount) {
            Mode = mode;
            Flags = flags;
            Lock = lockGate;
            Limit = limit;
            Callback = callback;
            UserData = userData;
            // These assignments work in place because First, Second and Third are struct fields,
            // not properties. Each of them starts with Size set to -1, while the parameterless
            // constructor leaves Size at 0.
            First.Size = -1;
            Second.Size = -1;
            Third.Size = -1;
            Sizes = Module.ng<int[]>(934838016u);
            Limits = Module.nf<int[]>(117880778u);
            Pools = new byte[Sizes.Length][][];
            // Each row receives poolSize empty slots. For example, with 3 sizes and a poolSize of
            // 8 there are 3 rows of 8 nulls, and no byte arrays exist until something fills those
            // slots.
            for (int i = 0; i < Sizes.Length; i++) {
                Pools[i] = new byte[poolSize][];
            }
            // Only the outer array is created, so each of the tableCount rows stays null until
            // assigned.
            Tables = new int[tableCount][];
            // Both pools get at least 4 slots. An argumentCount of 2, 0 or -5 gives 4 slots, while
            // 10 gives 10. This also keeps a negative count from reaching the array allocation,
            // which would throw OverflowException.
            ArgumentPool = new Argument[argumentCount <= 4 ? 4 : argumentCount];
            StatePool = new State[stateCount <= 4 ? 4 : stateCount];
            Busy = false;
        }

        /// <summary>
        /// Usage counters for one Step record: the current and highest values, a running total, a
        /// Size, and a count of misses.
        /// </summary>
        public struct Step {
            public int Current;
            public int Highest;
            public int Total;
            public int Size;
            public int Misses;
        }
    }

    /// <summary>
    /// One block in a singly linked chain of fixed-size storage. Each new instance allocates its
    /// own 4096-byte array filled with zeros.
    /// </summary>
    public class Buffer2 {
        public Buffer2 Next;
        public byte[] Data = new byte[4096];
        public Buffer2() {
        }
    }

    /// <summary>
    /// The start of a Buffer2 chain, together with the Offset it is associated with.
    /// </summary>
    public class Chunk {
        public long Offset;
        public Buffer2 First;
        public Chunk() {
        }
    }

    /// <summary>
    /// A start value and an end value of type ew. Because Range is a struct, assigning it copies
    /// both values.
    /// </summary>
    public struct Range {
        public ew Start;
        public ew End;
        public Range(ew start, ew end) {
            Start = start;
            End = end;
        }
    }

    /// <summary>
    /// An object used for locking, with an id, a reference count, an owning thread and a trace
    /// field.
    /// </summary>
    public class Gate {
        public object SyncRoot;
        public int Id;
        public int RefCount;
        public int OwnerThread;
        public int Trace;

        public Gate() {
            // A private object is created for each Gate, so two Gates built with this constructor
            // never share a lock object.
            SyncRoot = new object();
        }

        /// <summary>
        /// Here SyncRoot holds the Mutex that was passed in. Code that uses SyncRoot has to know
        /// which kind of object it holds, because taking a C# lock on a Mutex object uses that
        /// object's monitor and does not acquire the Mutex itself.
        /// </summary>
        public Gate(Mutex mutex, int id, int refCount, int ownerThread, int trace) {
            SyncRoot = mutex;
            Id = id;
            RefCount = refCount;
            OwnerThread = ownerThread;
            Trace = trace;
        }
    }

    public class Node {
        public byte[] Data;
        public SectionInfo Info;
        public Node NextDirty;
        public uint Flags;
        public State2 Pager;
        public int PageNumber;
        public int RefCount;
        public int Extra;
        public Cell PageCache;
        public bool IsDirty;
        public Node Next;
        public Node Previous;
        public Leaf Leaf;

        /// <summary>
        /// A static null check, so callers can test a Node variable without dereferencing it.
        /// </summary>
        public static bool IsPresent(Node node) {
            return node != null;
        }

        /// <summary>
        /// Returns the node to an empty state so the same object can be reused. Data is passed by
        /// reference to chz and then set to null, so Data is null afterwards whatever chz did.
        /// PageNumber is not cleared and keeps its previous value.
        /// </summary>
        public void Reset() {
            chz(ref Data);
            Data = null;
            Info = null;
            NextDirty = null;
            Flags = 0u;
            Pager = null;
            RefCount = 0;
            Extra = 0;
            IsDirty = false;
            PageCache = null;
            Next = null;
            Previous = null;
            Leaf = null;
        }

        public Node() {
        }
    }

    /// <summary>
    /// Tracks a dirty list of Node objects from DirtyHead to DirtyTail, along with page sizing
    /// settings and a link to a Bucket2.
    /// </summary>
    public class Cell {
        public Node DirtyHead;
        public Node DirtyTail;
        public Node Synced;
        public int index;
        public int PageSize;
        public int ExtraSize;
        public int CacheSize;
        public bool Purgeable;
        public StressCallback Stress;
        public object StressArg;
        public Bucket2 Bucket;
        public Node FirstPage;

        /// <summary>
        /// The property and the public field index are the same storage, so a write through either
        /// one is visible through the other.
        /// </summary>
        public int Index {
            get {
                return index;
            }
            set {
                index = value;
            }
        }

        /// <summary>
        /// Clears only the dirty-list pointers, Synced and Index. FirstPage, Bucket, the size
        /// fields and the stress settings keep their values, and the Node objects that were linked
        /// are not touched.
        /// </summary>
        public void ClearLinks() {
            DirtyHead = null;
            DirtyTail = null;
            Synced = null;
            Index = 0;
        }

        public Cell() {
        }
    }

    /// <summary>
    /// Page limits and counters, plus the two ends of an LRU list of Leaf entries.
    /// </summary>
    public class Window {
        public Gate Lock;
        public int MaxPages;
        public int MinPages;
        public int PurgeablePages;
        public int PageCount;
        public Leaf LruHead;
        public Leaf LruTail;

        public Window() {
            // Each Window creates its own Gate, so Lock is never null for a newly built instance.
            Lock = new Gate();
        }
    }

    /// <summary>
    /// A hash table of Leaf entries, stored as Hash with HashSize, together with the limits and
    /// counts that go with it.
    /// </summary>
    public class Bucket2 {
        public Window Owner;
        public int PageSize;
        public bool Purgeable;
        public int Min;
        public int Max;
        public int MaxPinned;
        public int Recyclable;
        public int PageCount;
        public int HashSize;
        public Leaf[] Hash;
        public uint MaxKey;

        /// <summary>
        /// Discards the hash array and zeroes the counts and MaxKey, but keeps Owner, PageSize,
        /// Purgeable, Min, Max and MaxPinned. The Leaf objects from the old array are not changed,
        /// so their Bucket fields still point at this instance.
        /// </summary>
        public void ResetBucket() {
            Recyclable = 0;
            PageCount = 0;
            HashSize = 0;
            Hash = null;
            MaxKey = 0u;
        }

        public Bucket2() {
        }
    }

    /// <summary>
    /// A hash-chain entry that links through Next and also through LruNext and LruPrevious. Each
    /// Leaf creates and owns one Node in Page.
    /// </summary>
    public class Leaf {
        public uint Key;
        public Leaf Next;
        public Bucket2 Bucket;
        public Leaf LruNext;
        public Leaf LruPrevious;
        public Node Page = new Node();

        /// <summary>
        /// Clears the key, the hash link and the bucket, then resets the owned Node in place so the
        /// same Node object is reused. LruNext and LruPrevious are kept. If Page has been set to
        /// null, the call to Page.Reset throws NullReferenceException.
        /// </summary>
        public void ResetLeaf() {
            Key = 0u;
            Next = null;
            Bucket = null;
            Page.Reset();
        }

        public Leaf() {
        }
    }

    /// <summary>
    /// A singly linked list of Node references through Next.
    /// </summary>
    public class Link2 {
        public Link2 Next;
        public Node Page;
        public Link2() {
        }
    }

    /// <summary>
    /// Combines a Window with slot sizing fields, a free list of Link2 entries and its count, and a
    /// pressure flag.
    /// </summary>
    public class Session {
        public Window Pool;
        public bool Initialized;
        public int SeparateCache;
        public int SlotSize;
        public int SlotCount;
        public object Start;
        public object End;
        public Gate Gate;
        public int FreeCount;
        public Link2 FreeList;
        public bool UnderPressure;

        public Session() {
            // Creating a Session also creates a Window, and that Window creates its own Gate, so
            // one Session always starts with both of these objects.
            Pool = new Window();
        }
    }

    /// <summary>
    /// Start and Length are stored with an owning ac, flags, a count and an arbitrary Data object.
    /// IsPresent is a plain null test.
    /// </summary>
    public class Record {
        public long Start;
        public long Length;
        public ac File;
        public uint Flags;
        public uint Count;
        public object Data;

        public static bool IsPresent(Record record) {
            return record != null;
        }

        public Record() {
        }
    }

    /// <summary>
    /// Per-file state: two files and a subjournal held as Reader2 objects, size counters, savepoint
    /// records, sync and lock bytes, and callback slots.
    /// </summary>
    public class State2 {
        public Context2 Vfs;
        public bool ExclusiveMode;
        public byte JournalMode;
        public byte UseJournal;
        public byte NoReadLock;
        public bool NoSync;
        public bool FullSync;
        public byte SyncFlags;
        public byte CheckpointSyncFlags;
        public bool TempFile;
        public bool ReadOnly;
        public bool MemoryDb;
        public byte State;
        public byte LockState;
        public byte ChangeCountDone;
        public bool SetMaster;
        public int DoNotSpill;
        public byte DoNotSyncSpill;
        public byte SubjournalInUse;
        public byte TempState;
        public uint DbSize;
        public uint DbOrigSize;
        public uint DbFileSize;
        public uint DbHighWaterMark;
        public int ErrorCode;
        public int Records;
        public uint SectorCount;
        public uint SectorSize;
        public ac InJournal;
        public Reader2 DatabaseFile;
        public Reader2 JournalFile;
        public Reader2 SubJournal;
        public long JournalOffset;
        public long JournalHeader;
        public aa Backup;
        public Record[] Savepoints;
        public int SavepointCount;
        public ushort Reserve;
        public short Mode;
        public uint SectorSizeHint;
        public uint PageSize;
        public int MaxPageCount;
        public uint MaxPages;
        public long JournalSizeLimit;
        public string FileName;
        public string JournalName;
        public BusyHandlerCallback BusyHandler;
        public object BusyArg;
        public int ReadCount;
        public ReinitCallback Reiniter;
        public CodecCallback Codec;
        public CodecSizeChangeCallback CodecSizeChange;
        public CodecFreeCallback CodecFree;
        public Snapshot Snapshot;
        public byte[] TempSpace;
        public Cell PageCache;
        public Context2 WalContext;
        /// <summary>
        /// Every State2 gets its own 16-byte zero-filled array, so instances never share it.
        /// </summary>
        public byte[] DbFileVersion = new byte[16];

        public State2() {
        }
    }

    /// <summary>
    /// A tagged record whose Kind and Mode fields sit beside several optional references. Value and
    /// Import are created for each instance, so both start non-null.
    /// </summary>
    public class Mapper {
        public int Kind;
        public int Position;
        public kk Expression;
        public Segment Segment;
        public byte Mode;
        public Mapper.Offset Extent;
        public Sequence Sequence;
        public ki Select;
        public Symbol Source;
        public Choices Alternatives;
        public kj List;
        public Arguments Args;
        public Pattern Match;
        public Literal Value = new Literal();
        public Import Import = new Import();

        public Mapper() {
        }

        /// <summary>
        /// A start and a length; being a struct, Extent is copied whenever it is assigned.
        /// </summary>
        public struct Offset {
            public int Start;
            public int Length;
        }
    }

    /// <summary>
    /// One stack entry: a state number, a major code and the Mapper it carries.
    /// </summary>
    public class Item {
        public int StateNumber;
        public int MajorCode;
        public Mapper Entry;
        public Item() {
        }
    }

    /// <summary>
    /// A fixed stack of 100 Item slots, all null at first. Top and ErrorCount start at 0, and
    /// nothing here grows Items or checks Top against its bounds.
    /// </summary>
    public class Table {
        public int Top;
        public int ErrorCount;
        public Encoder2 Encoder;
        public Item[] Items = new Item[100];
        public Table() {
        }
    }

    public struct Unit2 {
        public int Value;
        public byte Kind;
        public Unit2(int value, byte kind) {
            Value = value;
            Kind = kind;
        }
    }

    public class View {
        public Table Table;
        public int Offset;

        /// <summary>
        /// table is passed by ref but only its current reference is stored. If the caller later
        /// points its variable at another Table, this View keeps the original one.
        /// </summary>
        public View(ref Table table, int offset) {
            Table = table;
            Offset = offset;
        }

        /// <summary>
        /// IndexerName makes the compiled indexer property appear as Entry instead of the default
        /// name Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Entry")]
        public Item this[int index] {
            get {
                // The index is relative to Offset. With Offset 3, view[2] reads Items[5]. Any
                // Offset plus index outside 0 to 99 throws IndexOutOfRangeException.
                return Table.Items[Offset + index];
            }
        }
    }

    /// <summary>
    /// One character paired with five byte attributes.
    /// </summary>
    public class Symbol2 {
        public char Character;
        public byte Kind;
        public byte Weight;
        public byte Width;
        public byte Class;
        public byte Extra;

        /// <summary>
        /// The parameter is named charClass because class is a C# keyword.
        /// </summary>
        public Symbol2(char character, byte kind, byte weight, byte width, byte charClass, byte extra) {
            Character = character;
            Kind = kind;
            Weight = weight;
            Width = width;
            Class = charClass;
            Extra = extra;
        }
    }

    /// <summary>
    /// A binary tree node holding a long value.
    /// </summary>
    public class Bin {
        public long Value;
        public Bin Left;
        public Bin Right;
        public Bin() {
        }
    }

    /// <summary>
    /// A block of 63 Bin slots that can be chained to further blocks through Next; every slot
    /// starts null.
    /// </summary>
    public class Level {
        public Level Next;
        public Bin[] Slots = new Bin[63];
        public Level() {
        }
    }

    /// <summary>
    /// Bins reached through a Hash array, a Free list and a chain of Level blocks, with Current and
    /// Last pointers.
    /// </summary>
    public class Cache {
        public Level Head;
        public Document Document;
        public Bin Current;
        public Bin Last;
        public Bin[] Hash;
        public Bin Free;
        public int Size;
        public bool IsSorted;
        public byte Mode;

        /// <summary>
        /// The Hash array is sized exactly to size. A size of 0 gives an empty array, and a
        /// negative size throws OverflowException. IsSorted starts true while no Bins are present.
        /// </summary>
        public Cache(Document document, int size) {
            Head = null;
            Document = document;
            Current = null;
            Last = null;
            Hash = new Bin[size];
            Free = null;
            Size = size;
            IsSorted = true;
            Mode = 0;
        }
    }

    /// <summary>
    /// Three bytes grouped as one value, usable only inside FormulaFunctions.
    /// </summary>
    private class Triple {
        public byte First;
        public byte Second;
        public byte Third;
        public Triple(byte first, byte second, byte third) {
            First = first;
            Second = second;
            Third = third;
        }
    }

    /// <summary>
    /// Two parallel arrays of 10 integers each, both zero-filled at construction.
    /// </summary>
    public class Tables {
        public int[] Counts = new int[10];
        public int[] Limits = new int[10];
        public Tables() {
        }
    }

    /// <summary>
    /// A private name and number pair; as a struct, it is copied on every assignment.
    /// </summary>
    private struct Pair {
        public string Name;
        public int Value;
        public Pair(string name, int value) {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// A private mapping from a name to a one-byte code.
    /// </summary>
    private class Tag2 {
        public string Name;
        public byte Code;
        public Tag2(string name, byte code) {
            Name = name;
            Code = code;
        }
    }

    /// <summary>
    /// Holds a names array and a text, with start, end, offset, length, count and flag integers,
    /// all left at their defaults by the constructor.
    /// </summary>
    private class Descriptor2 {
        public string[] Names;
        public string Text;
        public int Start;
        public int End;
        public int Count;
        public int Offset;
        public int Length;
        public int Flags;
        public Descriptor2() {
        }
    }

    /// <summary>
    /// Attributes of one named entry: a type, a collation name and several one-byte flags.
    /// </summary>
    public class Info {
        public string Name;
        public string Type;
        public string Collation;
        public byte NotNull;
        public byte PrimaryKey;
        public byte AutoIncrement;
        public byte Hidden;
        public byte HasDefault;
        public byte Unique;
        public Info() {
        }
    }

    /// <summary>
    /// Count starts at 1 rather than 0, so a new Meta already counts itself once.
    /// </summary>
    public class Meta {
        public object Owner;
        public int Id;
        public string Name;
        public string Text;
        public long Size;
        public string Location;
        public int Count = 1;
        public Meta() {
        }
    }

    /// <summary>
    /// A kind byte, a name and a text, together with a current Value and a running Total.
    /// </summary>
    public class Stat {
        public byte Kind;
        public string Name;
        public string Text;
        public long Value;
        public long Total;
        public Stat() {
        }
    }

    /// <summary>
    /// Properties over private fields, usable only inside FormulaFunctions. Prefix starts as "" and
    /// both sets start empty, so reading them on a new instance never gives null.
    /// </summary>
    private class Settings {
        private int depth;
        private string prefix = "";
        private HashSet<string> keys = new HashSet<string>();
        private HashSet<string> excluded = new HashSet<string>();

        public int Depth {
            get {
                return depth;
            }
            set {
                depth = value;
            }
        }

        public string Prefix {
            get {
                return prefix;
            }
            set {
                prefix = value;
            }
        }

        public HashSet<string> Keys {
            get {
                return keys;
            }
            // The setter accepts null, and after that Keys returns null. The same holds for
            // Excluded and Prefix.
            set {
                keys = value;
            }
        }

        public HashSet<string> Excluded {
            get {
                return excluded;
            }
            set {
                excluded = value;
            }
        }

        public Settings() {
        }
    }

    /// <summary>
    /// State for one cursor position: flags, a row id, cached sizes, and type and offset arrays.
    /// </summary>
    public class Snapshot2 {
        public State State;
        public TreeNode Tree;
        public Rule Rule;
        public int Database;
        public int ColumnCount;
        public int PseudoTable;
        public bool Zeroed;
        public bool RowidIsValid;
        public bool AtFirst;
        public bool UseRandomRowid;
        public bool NullRow;
        public bool DeferredMoveto;
        public bool IsTable;
        public bool IsIndex;
        public bool IsOrdered;
        public Wrapper VirtualCursor;
        public Layout Module;
        public long SequenceCount;
        public long MovetoTarget;
        public long LastRowid;
        public int SeekResult;
        public uint CacheStatus;
        public uint PayloadSize;
        public uint[] Types;
        public uint[] Offsets;
        public int Status;

        /// <summary>
        /// This is a shallow copy, so the clone shares the Types and Offsets arrays and every
        /// referenced object with the original. An element changed in one array is seen through
        /// both instances.
        /// </summary>
        public Snapshot2 Clone() {
            return (Snapshot2)MemberwiseClone();
        }

        public Snapshot2() {
        }
    }

    /// <summary>
    /// A saved program context: operations, memory cells and cursors, a program counter, and child
    /// counts, with Parent linking it to an enclosing Batch.
    /// </summary>
    public class Batch {
        public Setup Owner;
        public int ProgramCount;
        public Page[] Operations;
        public int OperationCount;
        public Argument[] Memory;
        public int MemoryCount;
        public Snapshot2[] Cursors;
        public ushort CursorCount;
        public int Pc;
        public int ChildMemoryCount;
        public int ChildCursorCount;
        public long LastRowid;
        public int Changes;
        public Batch Parent;
        public Argument[] ChildMemory;
        public Snapshot2[] ChildCursors;
        public Batch() {
        }
    }

    /// <summary>
    /// A value record that can hold text, a real number, an integer packed into Details, or a blob,
    /// together with type, encoding and flag bytes. Every instance, including one built with the
    /// parameterless constructor, allocates three arrays of 1024 entries each.
    /// </summary>
    public class Argument {
        public Document Database;
        public string Text;
        public double Real;
        public Argument.Details Value;
        public byte[] Blob;
        public int Length;
        public ushort Flags;
        public byte Type;
        public byte Encoding;
        public Argument Shallow;
        public object Tag;
        public ResultFormat Format;
        public Argument Next;
        public NumericCell Number;
        public Chain2[] Chains;
        public BitBuffer Builder;
        public string[] Strings = new string[1024];
        public decimal[] Decimals = new decimal[1024];
        public int[] Integers = new int[1024];

        public Argument() {
        }

        /// <summary>
        /// The int integer is widened and stored into the long Value.Integer. That assignment works
        /// in place only because Value is a struct field, not a property. Blob and Format are not
        /// set by this constructor.
        /// </summary>
        public Argument(Document database, string text, double real, int integer, int length, ushort flags, byte type, byte encoding, Argument shallow, object tag) {
            Database = database;
            Text = text;
            Real = real;
            Value.Integer = integer;
            Length = length;
            Flags = flags;
            Shallow = shallow;
            Tag = tag;
            Type = type;
            Encoding = encoding;
        }

        /// <summary>
        /// Copies this value into target, creating a new Argument when target is null. Because
        /// target is passed by ref, the caller's variable receives that new instance. Shallow, Tag,
        /// Next, Number, Chains, Builder and the three large arrays are not copied, so the target
        /// keeps whatever it had.
        /// </summary>
        public void CopyTo(ref Argument target) {
            if (target == null) {
                target = new Argument();
            }
            // Details is a struct, so this copies the whole record at once, including its
            // Function, RowSet and Frame references.
            target.Value = Value;
            target.Real = Real;
            target.Database = Database;
            target.Text = Text;
            if (Blob == null) {
                target.Blob = null;
            } else {
                // The target gets its own byte array from chs, filled with the source bytes, so
                // later writes to one blob do not change the other. An empty blob gives chs(0) and
                // a copy of zero bytes.
                target.Blob = chs(Blob.Length);
                System.Buffer.BlockCopy(Blob, 0, target.Blob, 0, Blob.Length);
            }
            target.Length = Length;
            target.Flags = Flags;
            target.Type = Type;
            target.Encoding = Encoding;
            target.Format = Format;
        }

        /// <summary>
        /// Fields held together as one struct value inside Argument.Value: an integer, a Zero
        /// count, and references to an Instruction, a Cache and a Batch.
        /// </summary>
        public struct Details {
            public long Integer;
            public int Zero;
            public Instruction Function;
            public Cache RowSet;
            public Batch Frame;
        }
    }

    /// <summary>
    /// A single object slot.
    /// </summary>
    public class Slot2 {
        public object Value;
        public Slot2() {
        }
    }

    /// <summary>
    /// An Instruction that also carries another Instruction and a count, with two Slot2 slots that
    /// start null.
    /// </summary>
    public class Branch2 : Instruction {
        public Instruction Function;
        public int Count;
        public Slot2[] Slots = new Slot2[2];
        public Branch2() {
        }
    }

    /// <summary>
    /// The state needed while producing one result. Result is created with each instance, so each
    /// ResultWriter also carries that Argument's three 1024-entry arrays.
    /// </summary>
    public class ResultWriter {
        public Instruction Function;
        public Branch2 Context;
        public Argument Memory;
        public int Status;
        public Handle Handle;
        public Argument Result = new Argument();
        public ResultWriter() {
        }
    }

    /// <summary>
    /// The full state of one program: operations, labels, memory, variables, cursors, counters and
    /// trace settings, linked to neighbouring programs through Previous and Next.
    /// </summary>
    public class Setup {
        public Document Database;
        public Page[] Operations;
        public Argument[] Memory;
        public Argument[] Variables;
        public Argument[] ColumnNames;
        public Argument[] ResultRow;
        public int OperationCount;
        public int OperationAlloc;
        public int LabelCount;
        public int LabelAlloc;
        public int ResultColumnCount;
        public int[] Labels;
        public ushort CursorCount;
        public ushort VariableCount;
        public uint Magic;
        public string ErrorMessage;
        public Setup Previous;
        public Setup Next;
        public Snapshot2[] Cursors;
        public Argument[] Arguments;
        public string[] VariableNames;
        public short ArgumentCount;
        public short ParameterCount;
        public uint CacheCounter;
        public int Pc;
        public int ReturnCode;
        public byte ErrorAction;
        public int FileFormat;
        public bool Explain;
        public bool ChangeCountOn;
        public byte Expired;
        public int StatementIndex;
        public int StartCount;
        public bool UsesStatementJournal;
        public bool ReadOnly;
        public int Version;
        public bool IsPrepareV2;
        public int ChangeCount;
        public int StatementCounter;
        public int CacheCount;
        public long StartTime;
        public long RowCount;
        public long StatementChanges;
        public object TraceState;
        public TextWriter TraceWriter;
        public Batch Frame;
        public Batch DeletedFrames;
        public int FrameCount;
        public uint ExpireMask;
        public Chain2 Chain;
        public int[] Counters = new int[3];
        public string Sql = "";

        /// <summary>
        /// A shallow copy, so every array, including Counters, and every referenced object is
        /// shared with the original.
        /// </summary>
        public Setup Clone() {
            return (Setup)MemberwiseClone();
        }

        /// <summary>
        /// Assigns this instance's values into an existing target. Arrays other than Counters are
        /// shared by reference, so both programs then point at the same Operations, Memory and
        /// Cursors.
        /// </summary>
        public void CopyTo(Setup target) {
            target.Database = Database;
            target.Previous = Previous;
            target.Next = Next;
            target.OperationAlloc = OperationAlloc;
            target.LabelCount = LabelCount;
            target.Operations = Operations;
            target.LabelAlloc = LabelAlloc;
            target.ResultColumnCount = ResultColumnCount;
            target.Labels = Labels;
            target.Variables = Variables;
            target.ColumnNames = ColumnNames;
            target.VariableCount = VariableCount;
            target.Cursors = Cursors;
            target.Arguments = Arguments;
            target.VariableNames = VariableNames;
            target.ArgumentCount = ArgumentCount;
            target.ParameterCount = ParameterCount;
            target.Magic = Magic;
            target.OperationCount = OperationCount;
            target.Memory = Memory;
            target.CacheCounter = CacheCounter;
            target.Pc = Pc;
            target.ReturnCode = ReturnCode;
            target.ErrorAction = ErrorAction;
            target.CursorCount = CursorCount;
            target.ErrorMessage = ErrorMessage;
            target.ResultRow = ResultRow;
            target.FileFormat = FileFormat;
            target.Explain = Explain;
            target.ChangeCountOn = ChangeCountOn;
            target.StatementIndex = StatementIndex;
            target.StartCount = StartCount;
            target.UsesStatementJournal = UsesStatementJournal;
            target.ReadOnly = ReadOnly;
            target.Version = Version;
            target.IsPrepareV2 = IsPrepareV2;
            target.StartTime = StartTime;
            target.ChangeCount = ChangeCount;
            target.StatementCounter = StatementCounter;
            // Counters is copied element by element into the target's own array rather than
            // shared. target.Counters must have at least three slots, or Array.CopyTo throws
            // ArgumentException; the three-slot default satisfies this.
            Counters.CopyTo(target.Counters, 0);
            target.Sql = Sql;
            target.TraceState = TraceState;
            target.TraceWriter = TraceWriter;
            target.RowCount = RowCount;
            target.StatementChanges = StatementChanges;
            target.CacheCount = CacheCount;
            target.Frame = Frame;
            target.FrameCount = FrameCount;
            target.ExpireMask = ExpireMask;
            target.Chain = Chain;
        }

        public Setup() {
        }
    }

    /// <summary>
    /// Holds an array of Chain2 entries with its own Count, Capacity and Position fields, linked to
    /// its owning Setup.
    /// </summary>
    public class Plan2 {
        public Setup Owner;
        public Chain2[] Chains;
        public int Count;
        public int Capacity;
        public int Position;
        public Plan2() {
        }
    }

    /// <summary>
    /// Fields for every kind of operand an operation may carry. Which field is meaningful depends
    /// on the PayloadType of the Page that owns the payload.
    /// </summary>
    public class Payload {
        public int Integer;
        public object Value;
        public string Text;
        public long Int64;
        public double Real;
        public Instruction Function;
        public Branch2 Branch;
        public Handle Collation;
        public Argument Memory;
        public Probe Probe;
        public Rule Rule;
        public int[] Integers;
        public Chain2 Chain;
        public ResultFormat Format;
        public Payload() {
        }
    }

    /// <summary>
    /// One operation: a code, four integer operands, a mode byte and a comment. Each Page creates
    /// its own Payload, so Payload is never shared between two Pages unless it is reassigned.
    /// </summary>
    public class Page {
        public byte Code;
        public int Operand1;
        public byte PayloadType;
        public byte Mode;
        public int Operand2;
        public int Operand3;
        public int Operand4;
        public string Comment;
        public Payload Payload = new Payload();
        public Page() {
        }
    }

    /// <summary>
    /// A list of operations with their memory and cursor counts, chained to further entries through
    /// Next.
    /// </summary>
    public class Chain2 {
        public Page[] Operations;
        public int Count;
        public int MemoryCount;
        public int CursorCount;
        public int Id;
        public Chain2 Next;
        public Chain2() {
        }
    }
}
