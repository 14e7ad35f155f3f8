/*
 * Runs SQL text against a BribeRelConnection through NativeDatabase, one statement at a time.
 * CommandText may hold several statements: each pass prepares the first one, keeps the leftover
 * text as the tail, binds Parameters by name or by position, steps the statement and finalizes it.
 * ExecuteNonQuery, ExecuteScalar and ExecuteReader go through ExecuteCommand, which runs each
 * statement before the last for its effect and returns a reader or a change count for the last
 * one. The bool overloads go through ExecuteResultSets, which builds one BribeRelResultSet per
 * statement and stores errors there instead of stopping. Both paths need an open connection, set
 * it to executing and set it back to open in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace BribeRel.Net.PCL.BribeRelClient
{
#region BribeRelCommand CLASS
public class BribeRelCommand : IDisposable
{
#region PROPERTIES
private BribeRelConnection connection;
private string commandText;
public string CommandText{get{return commandText;}
// Changing the text clears isPrepared, so the next execution passes through PrepareCommand again.
set{commandText = value;isPrepared = false;}}
private int commandTimeout;
public int CommandTimeout{get{return commandTimeout;}
set{commandTimeout = value;}}
private CommandType commandType;
public CommandType CommandType{get{return commandType;}
set{commandType = value;}}
public BribeRelConnection Connection{get{return connection;}
set{connection = value;}}
#endregion
#region CONSTRUCTORS & DISPOSAL
public BribeRelCommand()
{
commandText = "";
}
public BribeRelCommand(string text)
{
commandText = text;
}
public BribeRelCommand(string text, BribeRelConnection dbConnection)
{
commandText = text;
connection = dbConnection;
}
public BribeRelCommand(BribeRelConnection dbConnection)
{
connection = dbConnection;
}
public void Dispose ()
{
Dispose (true);
GC.SuppressFinalize (this);
}
private bool isPrepared = false;
/*** DISPOSED INTERNALS ***/
private bool disposed = false;
/// <summary>
/// Releases nothing; it only marks the command as disposed, so a second call returns at once.
/// </summary>
protected virtual void Dispose (bool disposing)
{
if (disposed)
return;
disposed = true;
}
#endregion
#region STATEMENT EXECUTION
/// <summary>
/// Counts rows changed by the most recent statement finished on the connection, whichever command
/// ran it.
/// </summary>
internal int ReadChangeCount()
{
return NativeDatabase.Changes (connection.Handle);
}
/// <summary>
/// Prepare sets remainingSql to the text after the first statement before the code is checked. A
/// nonzero code throws the connection's error text. The statement stays null when the text holds no
/// statement, and callers check for that.
/// </summary>
private void PrepareStatement (string sql, ref string remainingSql, ref NativeDatabase.Statement statement)
{
if (NativeDatabase.Prepare (connection.Handle, sql, sql.Length, ref statement, ref remainingSql) != 0)
{
throw new Exception (GetErrorMessage ());
}
}
private void ExecuteStatement (NativeDatabase.Statement statement)
{
int columnCount;
IntPtr firstHandle, secondHandle;
ExecuteStatement (statement, out columnCount, out firstHandle, out secondHandle);
}
/// <summary>
/// Steps the statement once. It returns true only when a row is ready (code 100) and false when it
/// is done (code 101); every error code throws.
/// </summary>
internal bool ExecuteStatement (NativeDatabase.Statement statement, out int columnCount, out IntPtr firstHandle, out IntPtr secondHandle)
{
// Unknown codes throw before the out values are set. BUSY and MISUSE pass this check, have the
// column count read, and then throw their own messages.
int stepResult = NativeDatabase.Step (statement);
if (stepResult != (int)SqliteResultCode.ROW && stepResult != (int)SqliteResultCode.DONE && stepResult != (int)SqliteResultCode.BUSY && stepResult != (int)SqliteResultCode.MISUSE)
throw new Exception (GetErrorMessage () + Module.my<string>(2602351324u) + statement.ErrorMessage);
firstHandle = IntPtr.Zero;
secondHandle = IntPtr.Zero;
columnCount = NativeDatabase.ColumnCount (statement);
if (stepResult == (int)SqliteResultCode.BUSY)
{
throw new Exception (Module.mx<string>(2487209951u));
}
if (stepResult == (int)SqliteResultCode.MISUSE)
{
throw new Exception (Module.mx<string>(3546142637u));
}
else
{
return stepResult == (int)SqliteResultCode.ROW;
}
}
#endregion
#region PARAMETER HANDLING
private BribeRelParameterCollection parameters;
public BribeRelParameterCollection Parameters
{
get
{
// Created on first read. Until then BindParameters sees null and skips binding.
if (parameters == null)
{
parameters = new BribeRelParameterCollection();
}
return parameters;
}
}
#endregion
#region UTILITIES
/// <summary>
/// Only sets the flag. Each statement is compiled later, inside the execution loops.
/// </summary>
private void PrepareCommand()
{
if (isPrepared)
return;
isPrepared = true;
}
#endregion
#region COMMAND EXECUTION
public Int32 ExecuteNonQuery()
{
int changes;
ExecuteCommand (false, out changes);
return changes;
}
public Object ExecuteScalar()
{
BribeRelDataReader reader = ExecuteReader ();
// Returns the first column of the first row, or null when there is no reader or no row.
if (reader == null || ! reader.Read ())
{
return null;
}
Object value = reader [0];
reader.Close ();
return value;
}
public BribeRelDataReader ExecuteReader()
{
int changes;
return ExecuteCommand (true, out changes);
}
private BribeRelDataReader ExecuteCommand (bool returnReader, out int changes)
{
// A missing, closed or broken connection is rejected before any SQL is prepared.
if ( (connection == null) || (connection.State == ConnectionState.Broken) || (connection.State == ConnectionState.Closed) )
{
throw new Exception (Module.mx<string>(598965537u));
}
PrepareCommand ();
string currentSql = commandText.Trim();
string remainingSql = commandText.Trim();
connection.SetExecutingState ();
changes = 0;
try
{
while (true)
{
NativeDatabase.Statement statement = null;
currentSql = remainingSql;
PrepareStatement (currentSql, ref remainingSql, ref statement);
if (statement == null)
throw new Exception (Module.mz<string>(3265881600u));
// The last statement is the one whose tail is empty. For "INSERT ...; SELECT ..." the first pass
// leaves the SELECT in the tail, so the INSERT is stepped and finalized. The second pass leaves an
// empty tail, so the SELECT is the last statement.
bool isLast = (remainingSql.Length == 0);
try
{
BindParameters (statement);
// In reader mode the last statement is handed to the reader before it is stepped.
if ((isLast) && (returnReader))
return new BribeRelDataReader (this, statement, 3);
// Earlier statements are stepped once only. A statement that yields rows produces just its first
// row here.
ExecuteStatement (statement);
if (isLast)
{
// Only the last statement's count is kept, so ExecuteNonQuery over several statements returns the
// last count.
changes = ReadChangeCount ();
}
}
finally
{
// Each statement is finalized before the next one is prepared.
NativeDatabase.FinalizeStatement (statement);
}
if (isLast)
break;
}
}
finally
{
// Restores the open state even when prepare, bind or step throws.
connection.SetOpenState ();
}
return null;
}
public BribeRelResultSet[] ExecuteScalar(bool ExtendedResultSets)
{
// Scalar mode keeps only the first column of each row.
return ExecuteResultSets(ExtendedResultSets, true);
}
public BribeRelResultSet[] ExecuteNonQuery(bool ExtendedResultSets)
{
// Non-query mode stops each statement at its first row without reading it.
return ExecuteResultSets(ExtendedResultSets, false, true);
}
public BribeRelResultSet[] ExecuteReader(bool ExtendedResultSets)
{
return ExecuteResultSets(ExtendedResultSets);
}
// Multiple ResultSets execution
private BribeRelResultSet[] ExecuteResultSets(bool extendedResultSets, bool scalarOnly = false, bool nonQuery = false)
{
if ((connection == null) || (connection.State == ConnectionState.Broken) || (connection.State == ConnectionState.Closed))
{
throw new Exception(Module.na<string>(2327258362u));
}
// This path refuses to run unless the connection allows multiple active result sets.
if (!connection.MultipleActiveResultSets)
{
throw new Exception(Module.mx<string>(1335759812u));
}
List<BribeRelResultSet> resultSets = new List<BribeRelResultSet>();
PrepareCommand();
connection.SetExecutingState();
string errorText = string.Empty;
string currentSql = commandText.Trim();
string remainingSql = commandText.Trim();
SqliteResultCode resultCode = SqliteResultCode.OK;
try
{
Stopwatch stopwatch = new Stopwatch();
stopwatch.Start();
while (true)
{
stopwatch.Restart();
currentSql = remainingSql;
// The loop ends here on blank text. This is also how it stops after the last statement fails,
// because continue skips the tail check at the bottom.
if (string.IsNullOrWhiteSpace(currentSql))
break;
BribeRelResultSet resultSet = new BribeRelResultSet();
resultSets.Add(resultSet);
// Positions start at 1: the first statement's set is 1, the second's is 2.
resultSet.Position = resultSets.Count;
NativeDatabase.Statement statement = null;
// Either the connection setting or the argument turns on extended mode. The static RecordReads
// flag makes Prepare collect the schemas and tables each statement reads.
if (connection.ExtendedResultSets | extendedResultSets)
NativeDatabase.RecordReads = true;
try
{
PrepareStatement(currentSql, ref remainingSql, ref statement);
}
catch (Exception prepareException)
{
// A prepare error stays in this result set. Prepare has already moved the tail on, so the loop
// continues with the next statement.
resultSet.ErrorMessage = prepareException.Message;
if (connection.ExtendedResultSets | extendedResultSets)
resultSet.ProcessingTime = stopwatch.ElapsedMilliseconds;
continue;
}
if (statement == null)
throw new Exception(Module.my<string>(1721200888u));
statement.InResultSets = true;
try
{
BindParameters(statement);
}
catch (Exception bindException)
{
resultSet.ErrorMessage = bindException.Message;
if (connection.ExtendedResultSets | extendedResultSets)
resultSet.ProcessingTime = stopwatch.ElapsedMilliseconds;
continue;
}
int columnType;
if (connection.ExtendedResultSets | extendedResultSets)
{
if (statement.Sql != null && !string.IsNullOrWhiteSpace(statement.Sql))
resultSet.SQLText = statement.Sql.Trim();
try
{
// Positional parameters have null names in Prepare's list and are skipped here.
if (statement.ParameterNames != null)
{
foreach (var parameterName in statement.ParameterNames)
{
if (parameterName != null)
{
resultSet.Parameters.Add(parameterName);
}
}
}
}
catch
{
resultSet.ErrorMessage += Module.mw<string>(2923078681u);
}
}
try
{
while ((resultCode = (SqliteResultCode)NativeDatabase.Step(statement)) == SqliteResultCode.ROW)
{
// Forces DONE so the rows-affected check below still runs for this statement.
if (nonQuery)
{
resultCode = SqliteResultCode.DONE;
break;
}
int columnCount = NativeDatabase.ColumnCount(statement);
var values = new object[columnCount];
string[] declaredTypes = new string[columnCount];
int[] columnKinds = new int[columnCount];
// Declared types are lowercased and compared with two boolean names and two date names. Any other
// column keeps the array's default kind.
for(int index = 0; index < columnCount; index++ )
{
var declaredType = NativeDatabase.ColumnDeclType(statement, index);
if (declaredType != null)
{
declaredTypes[index] = declaredType.ToLower();
if ((declaredTypes[index] == Module.my<string>(3684024462u)) || (declaredTypes[index] == Module.my<string>(3330754859u)))
{
columnKinds[index] = BribeRelDataReader.BooleanColumn;
}
else if ((declaredTypes[index] == Module.mz<string>(3062369816u)) || (declaredTypes[index] == Module.mw<string>(255406455u)))
{
columnKinds[index] = BribeRelDataReader.DateTimeColumn;
}
}
}
if (scalarOnly)
{
// One slot per row. The loop below breaks after column 0, and the while condition steps again, so
// each row still adds one value.
values = new object[1];
}
for (var column = 0; column < columnCount; column++)
{
// Column names and declared types are added from the first row only, one for each value a row
// holds (one in scalar mode). On later rows ColumnCount already equals that, so nothing is added twice.
if (resultSet.ColumnCount < values.Length)
{
resultSet.Columns.Add(NativeDatabase.ColumnName(statement, column));
resultSet.DataTypes.Add(NativeDatabase.ColumnDeclType(statement, column));
resultSet.ColumnCount++;
}
columnType = NativeDatabase.ColumnType(statement, column);
switch (columnType)
{
case BribeRelDataReader.IntegerType:
var integerValue = NativeDatabase.ColumnInt64(statement, column);
// An integer is narrowed to int only when its column is a boolean one and it fits. For example,
// 5000000000 stays a long, because narrowing it would overflow.
if (columnKinds[column] == BribeRelDataReader.BooleanColumn && integerValue >= Int32.MinValue && integerValue <= Int32.MaxValue)
{
values[column] = (int)integerValue;
}
else if (columnKinds[column] == BribeRelDataReader.DateTimeColumn)
{
// An integer stored in a date column is read as a Windows file time. The value 0 becomes
// 1601-01-01 in local time.
values[column] = DateTime.FromFileTime(integerValue);
}
else
{
values[column] = integerValue;
}
break;
case BribeRelDataReader.FloatType:
values[column] = NativeDatabase.ColumnDouble(statement, column);
break;
case BribeRelDataReader.TextType:
values[column] = NativeDatabase.ColumnText(statement, column);
if (columnKinds[column] == BribeRelDataReader.DateTimeColumn)
{
if (values[column] == null)
{
values[column] = null;
}
else
{
DateTime parsedDate = new DateTime();
// If date-column text does not parse as a date, the raw string stays in the row rather than failing the
// result set.
if (DateTime.TryParse(values[column].ToString(), out parsedDate))
{
values[column] = parsedDate;
}
}
}
break;
case BribeRelDataReader.BlobType:
NativeDatabase.ColumnBytes(statement, column);
byte[] blob = NativeDatabase.ColumnBlob(statement, column);
values[column] = blob;
break;
case BribeRelDataReader.NullType:
values[column] = null;
break;
default:
values[column] = null;
// The message is built from the current row count and column index. A later bad column overwrites
// an earlier message.
resultSet.ErrorMessage = Module.mz<string>(740627613u) + resultSet.RowCount + Module.mz<string>(4169627105u) + column;
break;
}
if (scalarOnly)
{
resultCode = SqliteResultCode.DONE;
break;
}
}
resultSet.Rows.Add(values);
resultSet.RowCount++;
}
if (resultCode == SqliteResultCode.DONE)
{
if (statement.Sql!=null && !string.IsNullOrWhiteSpace(statement.Sql))
{
// RowsAffected is read only when the statement text starts with one of three prefixes. Other
// statements leave it unset.
if (statement.Sql.Trim().ToUpperInvariant().StartsWith(Module.mw<string>(1303262952u))
|| (statement.Sql.Trim().ToUpperInvariant().StartsWith(Module.mx<string>(743394292u))
|| (statement.Sql.Trim().ToUpperInvariant().StartsWith(Module.my<string>(475799257u)))))
{
resultSet.RowsAffected = ReadChangeCount();
}
}
if (connection.ExtendedResultSets | extendedResultSets)
{
// ReadSchemas and ReadTables remove the entry stored under the trimmed SQL, so each recorded list
// is handed out once.
resultSet.Schemas = NativeDatabase.ReadSchemas(resultSet.SQLText);
resultSet.Tables = NativeDatabase.ReadTables(resultSet.SQLText);
}
}
// A code above OK and below ROW (100) is an error. Its text is the connection message plus the
// step's own message.
if (resultCode > SqliteResultCode.OK && resultCode < SqliteResultCode.ROW)
{
errorText = NativeDatabase.GetErrorMessage(statement.Connection);
if (statement.ErrorMessage != null)
errorText += Module.na<string>(317091957u) + statement.ErrorMessage;
resultSet.ErrorMessage = errorText;
}
}
catch (Exception ex)
{
// An exception while stepping or reading stays in this result set, and the loop goes on to the
// next statement.
errorText = NativeDatabase.GetErrorMessage(statement.Connection);
if (statement.ErrorMessage != null)
errorText += Module.na<string>(317091957u) + statement.ErrorMessage;
errorText += Module.mx<string>(377131792u) + ex.Message;
resultSet.ErrorMessage = errorText;
}
finally
{
if (connection.ExtendedResultSets | extendedResultSets)
resultSet.ProcessingTime = stopwatch.ElapsedMilliseconds;
// Runs after each statement, even a failed one, so timing and finalizing happen on every path that
// reaches the step.
NativeDatabase.FinalizeStatement(statement);
}
// Stops once no SQL follows the statement just run.
if (remainingSql.Length == 0)
break;
}
}
catch (Exception ex)
{
// Only the message is kept. The collected result sets are lost.
throw new Exception(ex.Message);
}
finally
{
connection.SetOpenState();
// RecordReads is static, so it stays on for all later prepares while the connection itself asks
// for extended mode.
if (connection.ExtendedResultSets == false)
NativeDatabase.RecordReads = false;
}
return resultSets.ToArray();
}
private void BindParameters(NativeDatabase.Statement statement)
{
// With no parameters nothing is bound, and the placeholders are left unbound.
if ((parameters == null) || (parameters.Count() == 0))
return;
var parameterCount = NativeDatabase.BindParameterCount(statement);
// Placeholder indexes start at 1. A positional placeholder maps to index - 1 in the collection, so
// the third "?" takes the parameter at index 2.
for (var index = 1; index <= parameterCount; index++)
{
var parameterName = NativeDatabase.BindParameterName (statement, index);
BribeRelParameter parameter = null;
if (!string.IsNullOrEmpty (parameterName))
{
parameter = parameters.GetParameter (parameterName);
}
else
{
parameter = parameters.GetParameter (index - 1);
}
if (parameter.Value == null)
{
NativeDatabase.BindNull(statement, index);
}
else
{
Type valueType = parameter.Value.GetType ();
SqliteResultCode result;
// Strings are tested before DbType.Null, so a string value binds as text whatever its DbType.
if (valueType.Equals (typeof (string)))
{
string text = (string)parameter.Value;
result = (SqliteResultCode)NativeDatabase.BindText(statement, index, text, -1, null);
}
else if (parameter.DbType == DbType.Null)
{
result = (SqliteResultCode)NativeDatabase.BindNull (statement, index);
}
else if (valueType.Equals (typeof (bool)))
{
var flag = (Boolean)parameter.Value;
result = (SqliteResultCode)NativeDatabase.BindInt (statement, index, flag ? 1 : 0);
}
else if (valueType.Equals (typeof (byte)))
{
result = (SqliteResultCode)NativeDatabase.BindInt (statement, index, (byte)parameter.Value);
}
else if (valueType.Equals (typeof (Char)))
{
// A char binds as its code: 'A' becomes 65.
result = (SqliteResultCode)NativeDatabase.BindInt (statement, index, (Char)parameter.Value);
}
else if (valueType.Equals (typeof (Int16)))
{
result = (SqliteResultCode)NativeDatabase.BindInt (statement, index, (Int16)parameter.Value);
}
else if (valueType.Equals (typeof (Int32)))
{
result = (SqliteResultCode)NativeDatabase.BindInt (statement, index, (Int32)parameter.Value);
}
else if (valueType.Equals (typeof (SByte)))
{
result = (SqliteResultCode)NativeDatabase.BindInt (statement, index, (SByte)parameter.Value);
}
else if (valueType.Equals (typeof (UInt16)))
{
result = (SqliteResultCode)NativeDatabase.BindInt (statement, index, (UInt16)parameter.Value);
}
else if (valueType.Equals (typeof (DateTime)))
{
var date = (DateTime)parameter.Value;
// DateTime values bind as text in a fixed format string.
result = (SqliteResultCode)NativeDatabase.BindText (statement, index, date.ToString (Module.my<string>(604645046u)), -1, null);
}
else if (valueType.Equals (typeof (Decimal)))
{
// Decimals are bound as text in the invariant format, which the engine reads back as a number.
var decimalText = ((Decimal)parameter.Value).ToString(CultureInfo.InvariantCulture);
result = (SqliteResultCode)NativeDatabase.BindText (statement, index, decimalText, decimalText.Length, null);
}
else if (valueType.Equals (typeof (Double)))
{
result = (SqliteResultCode)NativeDatabase.BindDouble (statement, index, (Double)parameter.Value);
}
else if (valueType.Equals (typeof (Single)))
{
result = (SqliteResultCode)NativeDatabase.BindDouble (statement, index, (Single)parameter.Value);
}
else if (valueType.Equals (typeof (UInt32)))
{
// UInt32 goes through the 64-bit bind because values such as 4000000000 exceed Int32.MaxValue.
result = (SqliteResultCode)NativeDatabase.BindInt64 (statement, index, (UInt32)parameter.Value);
}
else if (valueType.Equals (typeof (Int64)))
{
result = (SqliteResultCode)NativeDatabase.BindInt64 (statement, index, (Int64)parameter.Value);
}
else if (valueType.Equals (typeof (Byte [])))
{
result = (SqliteResultCode)NativeDatabase.BindBlob (statement, index, (Byte [])parameter.Value, ((Byte [])parameter.Value).Length, null);
}
else if (valueType.Equals (typeof (Guid)))
{
result = (SqliteResultCode)NativeDatabase.BindText (statement, index, parameter.Value.ToString (), parameter.Value.ToString ().Length, null);
}
else
{
// Any other value type throws before anything is bound at this index.
throw new Exception (Module.mz<string>(4198686875u));
}
//if I get a failure, Throw
if (result != 0)
{
// A nonzero bind result throws, with the result code appended to the message.
throw new Exception (Module.mz<string>(3324001140u) + result.ToString ());
}
}
}
}
#endregion
#region UTILITIES
public long LastSequenceNumber(string TableName)
{
var sequence = -1L;
if (string.IsNullOrEmpty(TableName))
{
return sequence;
}
// Without an open connection the method returns -1 and runs no query.
if (connection.State != ConnectionState.Open)
{
return sequence;
}
try
{
// Overwrites CommandText and clears isPrepared, so any earlier SQL on this command is lost. Single
// quotes are doubled, so O'Brien becomes O''Brien.
CommandText = Module.my<string>(862659612u) + TableName.Replace("'", "''") + Module.mz<string>(2632391956u);
// A null or non-long result makes the cast throw, and the catch turns that into -1.
return (long)ExecuteScalar();
}
catch (Exception)
{
sequence = -1;
}
return sequence;
}
#endregion
public string GetLastError()
{
return NativeDatabase.GetErrorMessage(connection.Handle);
}
private string GetErrorMessage()
{
return NativeDatabase.GetErrorMessage(connection.Handle);
}
public int Changes()
{
return NativeDatabase.Changes(connection.Handle);
}
}
#endregion
}
