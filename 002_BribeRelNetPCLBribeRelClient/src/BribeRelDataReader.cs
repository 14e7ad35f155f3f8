/*
 * Loads a whole result set into memory when it is constructed. LoadRows keeps asking the command
 * for the next row, reads column names and declared types from the statement once, and converts
 * each cell to a .NET value; LoadRecordsAffected then reads the change count from the command.
 * After that, reading never touches the statement: Read moves an index through the buffered list,
 * and the typed getters convert the cell at that index with Convert. Columns can be looked up by
 * name, first with an exact match and then ignoring case. Because all rows are loaded up front,
 * the reader holds one result set.
 */
using System;
using System.Collections.Generic;

namespace BribeRel.Net.PCL.BribeRelClient
{
    public class BribeRelDataReader
    {
        private BribeRelCommand command;

        /// <summary>
        /// Every row loaded by LoadRows, one object array per row with one cell per column; null
        /// cells hold plain null.
        /// </summary>
        private List<object[]> rows;

        private string[] columnNames;
        /// <summary>
        /// Maps each column name to its index, matched case-sensitively; GetOrdinal tries this map
        /// before the case-insensitive one. If two columns share a name, the later index overwrites
        /// the earlier one in both maps.
        /// </summary>
        private Dictionary<string, object> columnOrdinals;
        private Dictionary<string, object> columnOrdinalsIgnoreCase;
        /// <summary>
        /// Index of the current row in rows; it starts at -1 so the first Read moves to row 0.
        /// </summary>
        private int currentRow;
        private bool isClosed;
        private bool isLoading;
        private int recordsAffected;
        /// <summary>
        /// Lowercased declared type of each column, or null where the statement reports none;
        /// GetDataTypeName falls back to TEXT for those.
        /// </summary>
        private string[] columnTypes;
        private HashSet<object[,]> resultBlocks = new HashSet<object[,]>();

        /// <summary>
        /// Loads every row and then the affected-row count during construction, so all results are
        /// buffered before the reader is returned to the caller.
        /// </summary>
        internal BribeRelDataReader(BribeRelCommand command, NativeDatabase.Statement statement, int timeout)
        {
            this.command = command;
            rows = new List<object[]>();

            columnOrdinals = new Dictionary<string, object>();
            columnOrdinalsIgnoreCase = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            isClosed = false;
            currentRow = -1;
            isLoading = true;

            LoadRows(statement, timeout, command);
            LoadRecordsAffected();
        }

        public int Depth
        {
            get { return 0; }
        }

        /// <summary>
        /// Set after the first ExecuteStatement call, so it is available even for a result with no
        /// rows.
        /// </summary>
        public int FieldCount
        {
            get { return columnNames.Length; }
        }

        /// <summary>
        /// Resolves the name through GetOrdinal on every access, then reads that column of the
        /// current row; an unknown name throws.
        /// </summary>
        public object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        public bool IsClosed
        {
            get { return isClosed; }
        }

        public int RecordsAffected
        {
            get { return recordsAffected; }
        }

        /// <summary>
        /// Column kinds derived from the declared type; zero, the array default, means no
        /// conversion is applied.
        /// </summary>
        internal const int BooleanColumn = 1;
        internal const int DateTimeColumn = 2;

        /// <summary>
        /// Storage class codes compared against ColumnType, matching SQLite's fundamental datatype
        /// codes.
        /// </summary>
        internal const int IntegerType = 1;
        internal const int FloatType = 2;
        internal const int TextType = 3;
        internal const int BlobType = 4;
        internal const int NullType = 5;

        /// <summary>
        /// Calls ExecuteStatement until it returns false, and each true result yields one row.
        /// Column metadata is read after the first call even when that call returns false, so a
        /// query with no rows still reports its column names and FieldCount.
        /// </summary>
        internal void LoadRows(NativeDatabase.Statement statement, int timeout, BribeRelCommand command)
        {
            bool columnsRead = false;
            int columnCount = 0;
            int[] columnKinds = null;

            while (true)
            {
                IntPtr firstHandle;
                IntPtr secondHandle;

                bool result =
                    command.ExecuteStatement(statement, out columnCount, out firstHandle, out secondHandle);

                object[] row;

                if (!columnsRead)
                {
                    columnsRead = true;

                    columnTypes = new string[columnCount];

                    columnKinds = new int[columnCount];

                    for (int i = 0; i < columnCount; i++)
                    {
                        string declaredType = NativeDatabase.ColumnDeclType(statement, i);

                        if (declaredType != null)
                        {
                            columnTypes[i] = declaredType.ToLower();

                            // Only exact matches after lowercasing count: a declared type of
                            // BOOLEAN or Bool gets the boolean kind, but something like TINYINT(1)
                            // gets no kind and stays a plain integer.
                            if (columnTypes[i] == "boolean" || columnTypes[i] == "bool")
                            {
                                columnKinds[i] = BooleanColumn;
                            }
                            else if (columnTypes[i] == "datetime" || columnTypes[i] == "date")
                            {
                                columnKinds[i] = DateTimeColumn;
                            }
                        }
                    }

                    columnNames = new string[columnCount];
                    for (int i = 0; i < columnCount; i++)
                    {
                        string columnName = NativeDatabase.ColumnName(statement, i);
                        columnNames[i] = columnName;
                        columnOrdinals[columnName] = i;
                        columnOrdinalsIgnoreCase[columnName] = i;
                    }
                }

                if (!result)
                {
                    break;
                }

                row = new object[columnCount];

                for (int i = 0; i < columnCount; i++)
                {
                    int type = NativeDatabase.ColumnType(statement, i);

                    switch (type)
                    {
                        // Integer
                        case IntegerType:
                            Int64 integerValue = NativeDatabase.ColumnInt64(statement, i);

                            // Force type conversions if told (SQLite doesn't support!)
                            if (columnKinds[i] == BooleanColumn && integerValue >= int.MinValue && integerValue <= int.MaxValue)
                            {
                                // A boolean column keeps an in-range integer as an Int32, so 1
                                // becomes int 1, which GetBoolean turns into true; values outside
                                // the Int32 range fall to the last branch and stay Int64.
                                row[i] = (int)integerValue;
                            }
                            else if (columnKinds[i] == DateTimeColumn)
                            {
                                // The integer is read as a Windows file time, counted in
                                // 100-nanosecond intervals since 1601 UTC, and converted to local
                                // time; negative or too-large values make FromFileTime throw.
                                row[i] = DateTime.FromFileTime(integerValue);
                            }
                            else
                            {
                                row[i] = integerValue;
                            }

                            break;

                        // Float
                        case FloatType:
                            row[i] = NativeDatabase.ColumnDouble(statement, i);
                            break;

                        // Text, optionally parsed as a date and time
                        case TextType:
                            string text = NativeDatabase.ColumnText(statement, i);

                            // Force type conversions if told (SQLite doesn't support!)
                            if (columnKinds[i] == DateTimeColumn)
                            {
                                if (!ReferenceEquals(text, null))
                                {
                                    DateTime parsedDate = new DateTime();

                                    // Text in a date column becomes a DateTime when it parses
                                    // under the current culture, for example an ISO-style
                                    // timestamp; otherwise the raw string is kept, so one column
                                    // can hold both types.
                                    if (DateTime.TryParse(text, out parsedDate))
                                    {
                                        row[i] = parsedDate;
                                    }
                                    else
                                    {
                                        row[i] = text;
                                    }
                                }
                                else
                                {
                                    row[i] = null;
                                }
                            }
                            else
                            {
                                row[i] = text;
                            }
                            break;

                        // Blob
                        case BlobType:
                            NativeDatabase.ColumnBytes(statement, i);

                            byte[] blob = NativeDatabase.ColumnBlob(statement, i);

                            row[i] = blob;

                            break;

                        // Null
                        case NullType:
                            row[i] = null;
                            break;

                        default:
                            throw new Exception("throw new");
                    }
                }

                // Rows are appended in the order ExecuteStatement yields them, and Read walks them
                // in that same order.
                rows.Add(row);
            }
        }

        internal void LoadRecordsAffected()
        {
            // Called after LoadRows, once every row is buffered; clearing isLoading marks the load
            // as finished.
            recordsAffected = command.ReadChangeCount();
            isLoading = false;
        }

        public void Close()
        {
            // Only sets a flag; the buffered rows can still be read through the getters after
            // Close.
            isClosed = true;
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

        public bool NextResult()
        {
            // A reader holds one result set, so there is never a next one.
            return false;
        }

        /// <summary>
        /// Always advances the index. With two rows, the calls return true, true, false, and later
        /// calls keep incrementing and stay false. The getters index rows by currentRow, so each
        /// needs a preceding Read that returned true.
        /// </summary>
        public bool Read()
        {
            currentRow++;

            return (currentRow < rows.Count);
        }

        /// <summary>
        /// A boolean column's int 0 converts to false and any other integer to true; a text cell
        /// must read True or False.
        /// </summary>
        public bool GetBoolean(int i)
        {
            return Convert.ToBoolean(rows[currentRow][i]);
        }

        public byte GetByte(int i)
        {
            return Convert.ToByte(rows[currentRow][i]);
        }

        /// <summary>
        /// Works on the buffered byte array, so calls with a growing fieldOffset can read the blob
        /// in chunks.
        /// </summary>
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] blob = (byte[])rows[currentRow][i];

            if (!ReferenceEquals(buffer, null))
            {
                // Copies up to length bytes starting at fieldOffset and returns how many were
                // copied; a null buffer only queries the remaining length.
                int count = (int)Math.Min(length, blob.Length - fieldOffset);
                Array.Copy(blob, (int)fieldOffset, buffer, bufferOffset, count);
                return count;
            }

            // Returns the bytes left from fieldOffset, e.g. a 10 byte blob with offset 4 returns
            // 6.
            return blob.Length - fieldOffset;
        }

        public char GetChar(int i)
        {
            return Convert.ToChar(rows[currentRow][i]);
        }

        public string GetDataTypeName(int i)
        {
            if (!ReferenceEquals(columnTypes, null) && !ReferenceEquals(columnTypes[i], null))
            {
                return columnTypes[i];
            }
            else
            {
                // Returned for a column with no declared type recorded.
                return "TEXT";
            }
        }

        public DateTime GetDateTime(int i)
        {
            return Convert.ToDateTime(rows[currentRow][i]);
        }

        public decimal GetDecimal(int i)
        {
            return Convert.ToDecimal(rows[currentRow][i]);
        }

        public double GetDouble(int i)
        {
            return Convert.ToDouble(rows[currentRow][i]);
        }

        /// <summary>
        /// Infers the type from a stored value, not from column metadata. Before the first Read it
        /// looks at row 0, and with no rows or a null cell it reports string, so a date column can
        /// report DateTime or string depending on the row it inspects.
        /// </summary>
        public Type GetFieldType(int i)
        {
            int rowIndex = currentRow;

            if (rowIndex == -1 && rows.Count == 0)
            {
                return typeof(string);
            }
            else if (rowIndex == -1)
            {
                rowIndex = 0;
            }

            object value = rows[rowIndex][i];

            if (!ReferenceEquals(value, null))
            {
                return value.GetType();
            }
            // If value is null type is actually an object, but lets say string
            else
            {
                return typeof(string);
            }
        }

        public float GetFloat(int i)
        {
            return Convert.ToSingle(rows[currentRow][i]);
        }

        public Int16 GetInt16(int i)
        {
            return Convert.ToInt16(rows[currentRow][i]);
        }

        public Int32 GetInt32(int i)
        {
            return Convert.ToInt32(rows[currentRow][i]);
        }

        public Int64 GetInt64(int i)
        {
            return Convert.ToInt64(rows[currentRow][i]);
        }

        public string GetName(int i)
        {
            return columnNames[i];
        }

        /// <summary>
        /// Tries an exact match first, then ignores case. For a column named Price, both Price and
        /// PRICE give its index; an unknown name throws ArgumentException.
        /// </summary>
        public int GetOrdinal(string name)
        {
            object ordinal = columnOrdinals.ContainsKey(name) ? columnOrdinals[name] : null;

            if (ordinal == null)
            {
                ordinal = columnOrdinalsIgnoreCase.ContainsKey(name) ? columnOrdinalsIgnoreCase[name] : null;
            }

            if (ordinal == null)
            {
                throw new ArgumentException("Column name not found.");
            }

            return (int)ordinal;
        }

        /// <summary>
        /// Formats any stored value with ToString, so an Int64 cell holding 42 gives "42"; a null
        /// cell gives null instead of throwing.
        /// </summary>
        public string GetString(int i)
        {
            if (!ReferenceEquals(rows[currentRow][i], null))
            {
                return rows[currentRow][i].ToString();
            }
            else
            {
                return null;
            }
        }

        public Object GetValue(int i)
        {
            return rows[currentRow][i];
        }

        /// <summary>
        /// Null cells are stored as plain null, so this is a reference check on the current row.
        /// </summary>
        public bool IsDBNull(int i)
        {
            return ReferenceEquals(rows[currentRow][i], null);
        }

        /// <summary>
        /// Counts the buffered rows and does not depend on Read having been called.
        /// </summary>
        public bool HasRows
        {
            get { return rows.Count > 0; }
        }

        public int VisibleFieldCount
        {
            get { return FieldCount; }
        }
    }
}
