/*
 * Declares the delegate signatures nested in SQLEngine for callbacks on connections, virtual
 * tables and their cursors, a Vfs, OS files and SQL functions. Most of them return an int and hand
 * extra results back through ref or out parameters, while a few return nothing or an IntPtr. The
 * delegates hold no state of their own and none calls another.
 */
using Microsoft.Win32;
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace BribeRel.Net
{
    internal sealed partial class SQLEngine
    {
        public delegate int kx(ref object state);
        /// <summary>
        /// Takes an argument count alongside the string array and hands back both a VirtualTable
        /// and an error message through out parameters.
        /// </summary>
        public delegate int ky(SQLEngine.Connection connection, object argument, int argumentCount, string[] arguments, out SQLEngine.VirtualTable table, out string errorMessage);
        public delegate int kz(ref object state);
        public delegate int la(SQLEngine.VirtualTableCursor cursor);
        public delegate int lb(SQLEngine.Vfs system, ref long value);
        public delegate void lc(ref string value);
        public delegate void ld(ref object value);
        public delegate void le(ref SQLEngine.ih value);
        public delegate int lf(SQLEngine.Vfs system, string name, int flags);
        public delegate void lg(SQLEngine.ih value);
        public delegate int lh(SQLEngine.OsFile file);
        /// <summary>
        /// Gets a FunctionContext and the argument count separately from the SqlValue array; with a
        /// void return, any output can leave only through its parameters.
        /// </summary>
        public delegate void StepFunction(SQLEngine.FunctionContext context, int argumentCount, SQLEngine.SqlValue[] arguments);
        public delegate int lj(object state, SQLEngine.ih value);
        public delegate int lk(SQLEngine.OsFile file, int flags);
        public delegate int ll(SQLEngine.OsFile file, long size);
        public delegate void lm(object state, string message);
        public delegate int ln(SQLEngine.OsFile file, int flags);
        /// <summary>
        /// Passes an object state first, then an operation byte, an int code, database and table
        /// names and a long row id.
        /// </summary>
        public delegate void lo(object state, byte operation, int code, string databaseName, string tableName, long rowId);
        /// <summary>
        /// Gives a cursor an index number, an index name and SqlValue arguments with their count in
        /// one call.
        /// </summary>
        public delegate int lp(SQLEngine.VirtualTableCursor cursor, int indexNumber, string indexName, int argumentCount, SQLEngine.SqlValue[] arguments);
        /// <summary>
        /// Both function and argument are passed by ref, so the callee can replace the
        /// ScalarFunction and the argument object the caller sees.
        /// </summary>
        public delegate int lq(SQLEngine.VirtualTable table, int argumentCount, string name, ref SQLEngine.ScalarFunction function, ref object argument);
        public delegate int lr(SQLEngine.VirtualTable table);
        public delegate int ls(SQLEngine.VirtualTableCursor cursor);
        public delegate int lt(SQLEngine.VirtualTable table, int index);
        public delegate int lu(SQLEngine.VirtualTable table, out SQLEngine.VirtualTableCursor cursor);
        public delegate int lv(SQLEngine.VirtualTable table, string name);
        public delegate int lw(SQLEngine.Vfs system, IntPtr handle);
        public delegate int lx(SQLEngine.Vfs system, int length, string message);
        public delegate IntPtr ly(SQLEngine.Vfs system, string name);
        public delegate int lz(SQLEngine.fr owner, ref SQLEngine.SelectStatement value);
        public delegate IntPtr ma(SQLEngine.Vfs system, IntPtr handle, string name);
        public delegate int mb(ref int result, SQLEngine.SelectStatement value);
        public delegate int mc(SQLEngine.hl owner, ref SQLEngine.SelectStatement value);
        public delegate int md(object state, SQLEngine.Connection connection, string name, int encoding);
        /// <summary>
        /// The offset is a long while the count is an int, so file positions can go beyond the int
        /// range.
        /// </summary>
        public delegate int me(SQLEngine.OsFile file, byte[] buffer, int count, long offset);
        public delegate int mm(SQLEngine.VirtualTableCursor cursor, out long rowId);
        /// <summary>
        /// Takes SqlValue arguments with their count and returns a row id through out alongside the
        /// int result.
        /// </summary>
        public delegate int mn(SQLEngine.VirtualTable table, int argumentCount, SQLEngine.SqlValue[] arguments, out long rowId);
    }
}
