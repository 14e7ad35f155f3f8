using System;
using System.IO;
using System.Collections.Generic;

namespace BribeRel.Net.PCL.BribeRelClient
{
    /// <summary>
    /// Represents a connection to an SQL database file and supports database operations. 
    /// </summary>
    public partial class BribeRelConnection : IDisposable
    {

        #region "Private variables"

        /// <summary>
        /// Open flags combined into the mode passed to OpenV2; exactly one of ReadOnly or ReadWrite
        /// is added to the URI, no-mutex and shared-cache bits.
        /// </summary>
        private const int OpenReadOnly = 0x00000001;
        private const int OpenReadWrite = 0x00000002;
        private const int OpenUri = 0x00000040;
        private const int OpenNoMutex = 0x00008000;
        private const int OpenSharedCache = 0x00020000;

        private string connectionStringValue;
        private string databaseName;
        private DatabaseMode databaseMode;
        private IntPtr processHandle;
        private NativeDatabase.Database databaseHandle;
        private ConnectionState connectionState;
        private int timeout;
        private bool disposed;
        private string cacheRoot;

        private bool databaseNameSet;

        private bool pooled;

        private bool closeStreamsOnDispose;
        private bool multipleActiveResultSets;
        private bool extendedResultSets;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BribeRelConnection class.
        /// </summary>
        public BribeRelConnection()
        {
            databaseName = null;
            databaseMode = DatabaseMode.ReadWrite;
            connectionState = ConnectionState.Closed;

            processHandle = IntPtr.Zero;
            timeout = 0;

            // Default cache root; ParseConnectionString rejects a blank value, so Open never sees
            // an empty root.
            cacheRoot = "main";

            closeStreamsOnDispose = false;
            multipleActiveResultSets = false;
            extendedResultSets = false;
        }

        /// <summary>
        /// Initializes a new instance of the BribeRelConnection class when given a string that contains the connection string.
        /// </summary>
        /// <param name="connString">The connection string used to open the database.</param> 
        public BribeRelConnection(string connString)
            : this()
        {
            this.ConnectionString = connString;
        }

        #endregion

        #region IDisposabled Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// This object should be locked on any read and write operation on a stream.
        /// </summary>
        public Object StreamLockObject
        {
            get { return NativeDatabase.StreamLock; }
        }

        /// <summary>
        /// This object should be locked on any write operation on a dictionary of memory streams.
        /// </summary>
        public Object DictionaryMemoryStreamLockObject
        {
            get { return NativeDatabase.MemoryStreamDictionaryLock; }
        }

        /// <summary>
        /// This object should be locked on any write operation on a dictionary of string streams.
        /// </summary>
        public Object DictionaryStringStreamLockObject
        {
            get { return NativeDatabase.StringStreamDictionaryLock; }
        }

        /// <summary>
        /// Indicates whether the Stream objects in the current connection are to be closed when the connection is disposed.
        /// </summary>
        public bool CloseStreamsOnDispose
        {
            get { return closeStreamsOnDispose; }
            set { closeStreamsOnDispose = value; }
        }

        /// <summary>
        /// Gets or sets the string used to open the connection.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionStringValue; }
            set
            {
                ParseConnectionString(value);
            }
        }

        /// <summary>
        /// Gets the time to wait while trying to establish a connection before terminating the attempt and generating an error.
        /// </summary>
        public int ConnectionTimeout
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the name of the current database or the database to be used after a connection is opened.
        /// </summary> 
        public string Database
        {
            get { return databaseName; }
        }

        /// <summary>
        /// Gets the current state of the connection.
        /// </summary>
        public ConnectionState State
        {
            get { return connectionState; }
        } 

        /// <summary>
        /// Gets or sets the connection mode to the database that is used when opening the connection. 
        /// </summary>
        public DatabaseMode DatabaseMode
        {
            get { return databaseMode; }
            set { databaseMode = value; }
        }

        /// <summary>
        /// Indicates whether a connection should be opened with multiple active result sets (MARS).
        /// </summary>
        public bool MultipleActiveResultSets
        {
            get { return multipleActiveResultSets; }
            set { multipleActiveResultSets = value; }
        }

        /// <summary>
        /// Indicates whether a connection should be opened with extended result sets return.
        /// </summary>
        public bool ExtendedResultSets
        {
            get { return extendedResultSets; }
            set { extendedResultSets = value; }
        }

        internal NativeDatabase.Database Handle
        {
            get { return databaseHandle; }
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Close()
        {
            if (connectionState == ConnectionState.Open)
            {
                pooled = false;

                // Close the database handle
                connectionState = ConnectionState.Closed;
                // State is marked Closed before the native close, so the connection reads as
                // closed even if CloseDatabase throws.
                NativeDatabase.CloseDatabase(databaseHandle);

                processHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Called when the connection string is set. Parses the connection string for parameter properties.
        /// </summary>
        /// <param name="connectionString">The connection string to parse.</param>
        private void ParseConnectionString(string connectionString)
        {
            // A null connection string closes any open connection and clears the stored string
            // without touching the other parsed settings.
            if (connectionString == null)
            {
                Close();
                connectionStringValue = null;
                return;
            }

            // Reassigning the same string is a no-op: the connection stays open and nothing is
            // parsed again.
            if (!Equals(connectionString, connectionStringValue))
            {
                // Close the current connection if one is open
                Close();

                // Set the connection string and reset the parameter variables
                connectionStringValue = connectionString;
                // Only databaseName is reset here; timeout, mode, cache root and the result set
                // flags keep their previous values unless the new string sets them.
                databaseName = null;

                #region "Parse the connection string for known connection parameters"

                // Ignore the trailing semi-colon if included
                string[] pairs = connectionString.Split(';');

                foreach (string pair in pairs)
                {
                    string trimmedPair = pair.Trim();

                    // Ignore any standalone semi-colons
                    if (trimmedPair.Length > 0)
                    {
                        // Split the property name and value
                        int separator = trimmedPair.IndexOf('=');

                        if (separator == -1)
                        {
                            // Any non-empty segment without an equals sign fails the whole parse,
                            // after the old connection is already closed and the new string
                            // stored.
                            throw new InvalidOperationException("Invalid connection string, missing value for key.");
                        }
                        else
                        {
                            string rawKey = trimmedPair.Substring(0, separator);
                            // Only the first equals sign splits key from value, so a value may
                            // itself contain equals signs.
                            string rawValue = trimmedPair.Remove(0, separator + 1).Trim();

                            // The value is lowercased, so the prefix checks below that contain capitals
                            // can never match it; only the memory and fallback branches are
                            // reached.
                            string value = rawValue.ToLower().Trim();
                            string key = rawKey.ToLower().Trim();

                            switch (key)
                            {
                                case "data source":
                                case "database file":
                                case "database":
                                    if (value.StartsWith("Data Source="))
                                        databaseName = rawValue.Substring(7);
                                    else if (value.StartsWith("Database="))
                                        databaseName = rawValue.Substring(5);
                                    else if (value.StartsWith("Database="))
                                        databaseName = rawValue;
                                    else if (value.StartsWith("Database=") && value.EndsWith(";new=True"))
                                        databaseName = rawValue.Substring(1).Trim().Substring(0, value.Length - 2);
                                    else
                                    {
                                        // memory names the shared in-memory database; any other
                                        // value names a database file.
                                        databaseNameSet = true;
                                        databaseName = rawValue;
                                    }

                                    break;
                                case "cache root":
                                    // The folder name must pass the native check and trim to fewer
                                    // than 100 characters, so a 100 character name is rejected.
                                    if (NativeDatabase.IsValidFolderName(rawValue) && rawValue.Trim().Length < 100)
                                    {
                                        cacheRoot = rawValue.Trim();
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException("Invalid Cache root folder, must be a valid folder name that is 100 characters or less.");
                                    }

                                    break;

                                case "timeout":
                                    // Convert.ToInt32 throws on a non-numeric value; the number is
                                    // only tested against zero when opening.
                                    timeout = Convert.ToInt32(rawValue);
                                    break;
                                case "database mode":
                                    // A value other than ReadOnly or ReadWrite leaves the previous
                                    // mode unchanged.
                                    if (rawValue.Trim().Equals("ReadOnly", StringComparison.OrdinalIgnoreCase))
                                        databaseMode = DatabaseMode.ReadOnly;
                                    if (rawValue.Trim().Equals("ReadWrite", StringComparison.OrdinalIgnoreCase))
                                        databaseMode = DatabaseMode.ReadWrite;
                                    break;
                                case "multiple active result sets":
                                    // Any value other than True, ignoring case, turns the flag off
                                    // rather than leaving it unchanged.
                                    if (rawValue.Trim().Equals("True", StringComparison.OrdinalIgnoreCase))
                                        multipleActiveResultSets = true;
                                    else
                                        multipleActiveResultSets = false;
                                    break;
                                case "extended result sets":
                                    if (rawValue.Trim().Equals("True", StringComparison.OrdinalIgnoreCase))
                                        extendedResultSets = true;
                                    else
                                        extendedResultSets = false;
                                    break;
                            }
                        }
                    }
                }

                #endregion

                // Checked after all keys are read, so a string whose database key was not accepted
                // throws even though the string is already stored.
                if (databaseName == null || string.IsNullOrWhiteSpace(cacheRoot))
                {
                    throw new InvalidOperationException("Invalid connection string attributes.");
                }
            }
        }

        internal void SetExecutingState()
        {
            connectionState = ConnectionState.Executing;
        }

        internal void SetOpenState()
        {
            connectionState = ConnectionState.Open;
        }

        /// <summary>
        /// Opens a database connection with the property settings specified by the ConnectionString.
        /// </summary>
        public void Open()
        {
            // A pooled connection skips the database name check; otherwise the name must have been
            // accepted during parsing.
            if (!pooled && !databaseNameSet)
            {
                throw new InvalidOperationException("Invalid connection string, you must at least set the database name.");
            }

            if (ReferenceEquals(connectionStringValue, null))
            {
                throw new InvalidOperationException("Invalid connection string, no setting defined.");
            }

            if (connectionState == ConnectionState.Closed)
            {
                // Non-zero marker only; no real process handle is stored.
                processHandle = new IntPtr(1);

                // Always open the database using URI processing so that shared cache mode can be used
                int openMode = OpenSharedCache | OpenNoMutex | OpenUri;

                // Set the database mode
                if (databaseMode == DatabaseMode.ReadOnly)
                    openMode = (openMode | OpenReadOnly);
                if (databaseMode == DatabaseMode.ReadWrite)
                    openMode = (openMode | OpenReadWrite);

                // Open the database connection
                if (NativeDatabase.OpenV2(databaseName, out databaseHandle, openMode, null, cacheRoot) != (int)SqliteResultCode.OK)
                {
                    throw new Exception(NativeDatabase.GetErrorMessage(databaseHandle));
                }

                // Any non-zero timeout sets a fixed busy timeout of 10000 ms; the parsed number
                // itself is not passed on.
                if (timeout != 0)
                {
                    NativeDatabase.SetBusyTimeout(databaseHandle, 10000);
                }

                // Enable foreign key support always
                try
                {
                    // Runs on every open; a failure is swallowed so the connection still opens
                    // without foreign key enforcement.
                    NativeDatabase.Exec(databaseHandle, "PRAGMA foreign_keys = 'ON';", 0, 0, 0);
                }
                catch // Do nothing
                {
                }

                // Set the connection to being open and usable
                connectionState = ConnectionState.Open;
            }
        }

        public int TotalChanges()
        {
            // Reads from the native handle, so it needs a connection that has been opened.
            return NativeDatabase.TotalChanges(Handle);
        }

        public Int64 LastInsertRowId
        {
            get { return NativeDatabase.LastInsertRowId(Handle); }
        }

        #endregion
    }
}
