// Stand-in for the engine API that the parts call: the first commit holds only fragments of the
// managed SQLite it was written against, so each member here hands its call on to the real SQLite
// through SQLitePCLRaw (SQLitePCLRaw.bundle_e_sqlite3). Only the members the callers use are here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using SQLitePCL;

internal partial class NativeDatabase
{
    static NativeDatabase()
    {
        Batteries_V2.Init();
    }

    /// <summary>An open database connection.</summary>
    public class Database
    {
        internal sqlite3 handle;
        /// <summary>The connection name.</summary>
        public string Name;
        /// <summary>Changes made by the last statement stepped on this connection.</summary>
        public int LastChanges;
    }

    /// <summary>A prepared statement.</summary>
    public class Statement
    {
        internal sqlite3_stmt handle;
        /// <summary>The connection the statement belongs to.</summary>
        public Database Connection;
        /// <summary>The error text of the statement's last failed step.</summary>
        public string ErrorMessage;
        /// <summary>The statement's SQL text.</summary>
        public string Sql;
        /// <summary>The statement's parameter names, null for a positional one.</summary>
        public List<string> ParameterNames;
        /// <summary>Set when the statement runs in a command that returns result sets.</summary>
        public bool InResultSets;
        /// <summary>The server's session user, its attached files and its grant.</summary>
        public string SessionUser;
        public ConcurrentDictionary<string, object> Attachments;
        public object Grant;
    }

    /// <summary>The row callback of Exec.</summary>
    public delegate int RowCallback(object arg, string[] values, string[] names);

    public static readonly object StreamLock = new object();
    public static readonly object MemoryStreamDictionaryLock = new object();
    public static readonly object StringStreamDictionaryLock = new object();

    /// <summary>While set, prepare records the schemas and tables each statement reads.</summary>
    public static bool RecordReads;
    private static readonly ConcurrentDictionary<string, List<string>> readSchemas = new ConcurrentDictionary<string, List<string>>();
    private static readonly ConcurrentDictionary<string, List<string>> readTables = new ConcurrentDictionary<string, List<string>>();

    private const int SQLITE_READ = 20;
    private const int SQLITE_OPEN_URI = 0x40;

    /// <summary>
    /// Opens a database. The name "memory" opens the shared in-memory database named by the cache
    /// root; any other name is handed to SQLite as it is.
    /// </summary>
    public static int OpenV2(string fileName, out Database db, int flags, string vfs, string cacheRoot)
    {
        // Unlike SQLite, which would open or create a file named memory, this stub maps that name
        // to a shared-cache in-memory database keyed by cacheRoot. Connections with one cache root
        // therefore see one database, and it lasts while any of them stays open.
        if (string.Equals(fileName, "memory", StringComparison.OrdinalIgnoreCase))
        {
            fileName = "file:" + cacheRoot + "?mode=memory&cache=shared";
            flags |= SQLITE_OPEN_URI;
        }
        db = new Database();
        return raw.sqlite3_open_v2(fileName, out db.handle, flags, string.IsNullOrEmpty(vfs) ? null : vfs);
    }

    public static int OpenV2(string fileName, out Database db, int flags, string vfs, string cacheRoot, string name)
    {
        int rc = OpenV2(fileName, out db, flags, vfs, cacheRoot);
        db.Name = name;
        return rc;
    }

    public static int CloseDatabase(Database db)
    {
        return db == null || db.handle == null ? 0 : raw.sqlite3_close_v2(db.handle);
    }

    public static string GetErrorMessage(Database db)
    {
        return raw.sqlite3_errmsg(db.handle).utf8_to_string();
    }

    public static int SetBusyTimeout(Database db, int milliseconds)
    {
        return raw.sqlite3_busy_timeout(db.handle, milliseconds);
    }

    public static int Exec(Database db, string sql, int callback, int arg, int errorMessage)
    {
        return raw.sqlite3_exec(db.handle, sql);
    }

    public static int Exec(Database db, string sql, RowCallback callback, object arg, ref string errorMessage)
    {
        strdelegate_exec rowCallback = null;
        if (callback != null)
        {
            rowCallback = (userData, values, names) => callback(userData, values, names);
        }
        int rc = raw.sqlite3_exec(db.handle, sql, rowCallback, arg, out string error);
        errorMessage = error;
        return rc;
    }

    public static int TotalChanges(Database db)
    {
        return raw.sqlite3_total_changes(db.handle);
    }

    public static long LastInsertRowId(Database db)
    {
        return raw.sqlite3_last_insert_rowid(db.handle);
    }

    /// <summary>Changes made by the most recent statement on the connection.</summary>
    public static int Changes(Database db)
    {
        return raw.sqlite3_changes(db.handle);
    }

    /// <summary>
    /// Prepares the first statement of sql; the rest comes back in tail. Returns 0 or the error
    /// code; statement stays null when sql holds no statement.
    /// </summary>
    public static int Prepare(Database db, string sql, int length, ref Statement statement, ref string tail)
    {
        bool record = RecordReads;
        List<string> schemas = new List<string>();
        List<string> tables = new List<string>();
        if (record)
        {
            raw.sqlite3_set_authorizer(db.handle, (strdelegate_authorizer)((userData, action, table, column, schema, trigger) =>
            {
                if (action == SQLITE_READ)
                {
                    if (schema != null && !schemas.Contains(schema)) schemas.Add(schema);
                    if (table != null && !tables.Contains(table)) tables.Add(table);
                }
                return 0;
            }), null);
        }
        int rc;
        try
        {
            rc = raw.sqlite3_prepare_v2(db.handle, sql, out sqlite3_stmt handle, out string rest);
            tail = rest ?? string.Empty;
            statement = null;
            if (rc != 0 || handle == null || handle.IsInvalid)
            {
                return rc;
            }
            statement = new Statement { handle = handle, Connection = db, Sql = raw.sqlite3_sql(handle).utf8_to_string(), ParameterNames = new List<string>() };
            for (int i = 1; i <= raw.sqlite3_bind_parameter_count(handle); i++)
            {
                statement.ParameterNames.Add(raw.sqlite3_bind_parameter_name(handle, i).utf8_to_string());
            }
        }
        finally
        {
            if (record)
            {
                raw.sqlite3_set_authorizer(db.handle, (strdelegate_authorizer)null, null);
            }
        }
        if (record)
        {
            readSchemas[statement.Sql.Trim()] = schemas;
            readTables[statement.Sql.Trim()] = tables;
        }
        return rc;
    }

    /// <summary>The schemas the statement with this SQL text read, as recorded while RecordReads was set.</summary>
    public static List<string> ReadSchemas(string sql)
    {
        return readSchemas.TryRemove(sql.Trim(), out List<string> schemas) ? schemas : new List<string>();
    }

    /// <summary>The tables the statement with this SQL text read, as recorded while RecordReads was set.</summary>
    public static List<string> ReadTables(string sql)
    {
        return readTables.TryRemove(sql.Trim(), out List<string> tables) ? tables : new List<string>();
    }

    /// <summary>Steps the statement; returns 100 for a row, 101 when done, else the error code.</summary>
    public static int Step(Statement statement)
    {
        int rc = raw.sqlite3_step(statement.handle);
        statement.Connection.LastChanges = raw.sqlite3_changes(statement.Connection.handle);
        if (rc != (int)SqliteResultCode.ROW && rc != (int)SqliteResultCode.DONE)
        {
            statement.ErrorMessage = GetErrorMessage(statement.Connection);
        }
        return rc;
    }

    public static int ColumnCount(Statement statement)
    {
        return raw.sqlite3_column_count(statement.handle);
    }

    /// <summary>Finalizes the statement.</summary>
    public static int FinalizeStatement(Statement statement)
    {
        return statement == null ? 0 : raw.sqlite3_finalize(statement.handle);
    }

    public static int ColumnType(Statement statement, int column)
    {
        return raw.sqlite3_column_type(statement.handle, column);
    }

    public static string ColumnText(Statement statement, int column)
    {
        return raw.sqlite3_column_text(statement.handle, column).utf8_to_string();
    }

    public static string ColumnName(Statement statement, int column)
    {
        return raw.sqlite3_column_name(statement.handle, column).utf8_to_string();
    }

    public static long ColumnInt64(Statement statement, int column)
    {
        return raw.sqlite3_column_int64(statement.handle, column);
    }

    public static double ColumnDouble(Statement statement, int column)
    {
        return raw.sqlite3_column_double(statement.handle, column);
    }

    public static string ColumnDeclType(Statement statement, int column)
    {
        return raw.sqlite3_column_decltype(statement.handle, column).utf8_to_string();
    }

    public static int ColumnBytes(Statement statement, int column)
    {
        return raw.sqlite3_column_bytes(statement.handle, column);
    }

    public static byte[] ColumnBlob(Statement statement, int column)
    {
        return raw.sqlite3_column_blob(statement.handle, column).ToArray();
    }

    public static int BindParameterCount(Statement statement)
    {
        return raw.sqlite3_bind_parameter_count(statement.handle);
    }

    public static string BindParameterName(Statement statement, int index)
    {
        return raw.sqlite3_bind_parameter_name(statement.handle, index).utf8_to_string();
    }

    public static int BindNull(Statement statement, int index)
    {
        return raw.sqlite3_bind_null(statement.handle, index);
    }

    /// <summary>Binds text; a negative length binds the whole string.</summary>
    public static int BindText(Statement statement, int index, string text, int length, object destructor)
    {
        return raw.sqlite3_bind_text(statement.handle, index, length < 0 || length >= text.Length ? text : text.Substring(0, length));
    }

    public static int BindInt(Statement statement, int index, int value)
    {
        return raw.sqlite3_bind_int(statement.handle, index, value);
    }

    public static int BindInt64(Statement statement, int index, long value)
    {
        return raw.sqlite3_bind_int64(statement.handle, index, value);
    }

    public static int BindDouble(Statement statement, int index, double value)
    {
        return raw.sqlite3_bind_double(statement.handle, index, value);
    }

    public static int BindBlob(Statement statement, int index, byte[] blob, int length, object destructor)
    {
        return raw.sqlite3_bind_blob(statement.handle, index, new ReadOnlySpan<byte>(blob, 0, length));
    }

    /// <summary>True for a name that can be used as one folder name.</summary>
    public static bool IsValidFolderName(string name)
    {
        return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.Trim('.').Length > 0;
    }
}
