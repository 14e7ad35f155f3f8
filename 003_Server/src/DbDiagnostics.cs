using System;
using System.Collections.Generic;
using System.Text;

internal class DbDiagnostics
{
    internal enum SqliteResultCode : int {
        Ok = 0,   /* Successful result */
        ERROR = 1,   /* SQL error or missing database */
        INTERNAL = 2,   /* Internal logic error in SQLite */
        PERM = 3,   /* Access permission denied */
        ABORT = 4,   /* Callback routine requested an abort */
        BUSY = 5,   /* The database file is locked */
        LOCKED = 6,   /* A table in the database is locked */
        NOMEM = 7,   /* A malloc() failed */
        READONLY = 8,   /* Attempt to write a readonly database */
        INTERRUPT = 9,   /* Operation terminated by sqlite3_interrupt()*/
        IOERR = 10,   /* Some kind of disk I/O error occurred */
        CORRUPT = 11,   /* The database disk image is malformed */
        NOTFOUND = 12,   /* Unknown opcode in sqlite3_file_control() */
        FULL = 13,   /* Insertion failed because database is full */
        CANTOPEN = 14,   /* Unable to open the database file */
        PROTOCOL = 15,   /* Database lock protocol error */
        EMPTY = 16,   /* Database is empty */
        SCHEMA = 17,   /* The database schema changed */
        TOOBIG = 18,   /* String or BLOB exceeds size limit */
        CONSTRAINT = 19,   /* Abort due to constraint violation */
        MISMATCH = 20,   /* Data type mismatch */
        MISUSE = 21,   /* Library used incorrectly */
        NOLFS = 22,   /* Uses OS features not supported on host */
        AUTH = 23,   /* Authorization denied */
        FORMAT = 24,   /* Auxiliary database format error */
        RANGE = 25,   /* 2nd parameter to sqlite3_bind out of range */
        NOTADB = 26,   /* File opened that is not a database file */
        ROW = 100,  /* sqlite3_step() has another row ready */
        DONE = 101,  /* sqlite3_step() has finished executing */
    }

    #region Global
    public static string ErrorName(int code)
    {
        string[] names = {"OK", "ERROR", "INTERNAL", "PERM", "ABORT", "BUSY", /*  0, 1, 2, 3, 4, 5 */
                            "LOCKED", "NOMEM", "READONLY", "INTERRUPT", "IOERR", "CORRUPT", /*  6, 7, 8, 9, 10, 11 */
                            "NOTFOUND", "FULL", "CANTOPEN", "PROTOCOL", "EMPTY", "SCHEMA", /* 12, 13, 14, 15, 16, 17 */
                            "TOOBIG", "CONSTRAINT", "MISMATCH", "MISUSE", "NOLFS", "AUTH",  /* 18, 19, 20, 21, 22, 23 */
                            "FORMAT", "RANGE", "NOTADB",  /* 24, 25, 26 */
                            Module.ow<string>(399385517u), Module.ou<string>(4149255120u), Module.os<string>(236349555u), /* 27, 28, 29 */
                            Module.os<string>(3072868710u), Module.ot<string>(2205767043u), Module.ot<string>(1310573416u), /* 30, 31, 32 */
                            Module.ov<string>(1654937468u) };  /* 33 */
        code &= 0xff;
        if (code == (int)SqliteResultCode.ROW || code == (int)SqliteResultCode.DONE) { return ((SqliteResultCode)code).ToString(); }
        if (code >= 0 && code < names.Length && names[code] != "")
        { return names[code]; }
        return "UNKNOWN";
    }
    #endregion

    #region Report
    static List<string> LogLines = new List<string>();
    static object LogLock = new object();
    public static Int32 AppendLog(string report, string command = "", string entity = "", Int32 rows = 0)
    {
        Int32 code = 0;
        StringBuilder line = new StringBuilder(); 
        line.Append(DateTime.UtcNow.ToString() + "|" ); line.Append(report + "|" ); line.Append(command + "|" ); line.Append(entity + "|"); line.Append(rows + "\r\n");
        lock (LogLock) { LogLines.Add(line.ToString()); code = LogLines.Count + 250; }
        return code;
    }
    #endregion
}
