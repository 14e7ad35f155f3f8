using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using BribeRel.Net.Server;

///<Summary>Class to handle executing client command requests against the database</Summary>
internal class QueryHandler
{
	///<Summary>String to hold the original string for comparison</Summary>
	private string lastConnectionString;

	///<Summary>Requested database connection name</Summary>
	private string connectionName;

	///<Summary>Requested object cache option</Summary>
	private string objectCacheOption;

	///<Summary>Requested query cache option</Summary>
	private string queryCacheOption;

	///<Summary>Request to keep the statements in the returned result sets</Summary>
	private string statementOption;

	///<Summary>Request to return all result sets</Summary>
	private string resultSetOption;

	///<Summary>Integer to hold the max rows per statement returns</Summary>
	private int maxRows;

	///<Summary>Connection mapping retrieval error, if one</Summary>
	private string mappingError;

	///<Summary>Assign database connection and query information</Summary>
	private int PrepareStatement(ref NativeDatabase.Database connection, string sql, ref string remaining, ref NativeDatabase.Statement statement)
	{
		// remaining receives the text after the first complete statement, which lets the callers
		// prepare a batch one statement at a time.
		return NativeDatabase.Prepare(connection, sql, sql.Length, ref statement, ref remaining);
	}

	///<Summary>Method to run ExecuteNonQuery queries on the database</Summary>
	public int RunNonQuery(ref ServerRequest request, out List<BribeRelResultSet> results)
	{
		#region Initalize Return Data Structure

		results = new List<BribeRelResultSet>();

		#endregion
		#region Diagnostics Request
		if (ServerHost.LogLevel > 0)
		{
			ServerHost.WriteLog(Module.ou<string>(623829593u) + request.DatabaseName.ToString());
		}
		#endregion
		#region Initalize Return Data Structure and Variables
		string instructions = String.Empty;
		BribeRelResultSet resultSet = new BribeRelResultSet();
		instructions = request.CommandText;
		results.Add(resultSet);
		// Positions are 1-based: the first set added gets Position 1.
		resultSet.Position = results.Count;
		resultSet.SQLText = instructions;
		#endregion

		#region  Retrieve requested connection string
		NativeDatabase.Database connection;
		if (ServerHost.DatabaseRegistry.ContainsKey(request.DatabaseName))
		{
			connection = ServerHost.DatabaseRegistry[request.DatabaseName].Archive;

			if (connection == null)
			{
				resultSet.ErrorMessage = Module.ou<string>(1106915361u) + request.DatabaseName;
				return 1;
			}
			connection.Name = request.DatabaseName;
		}
		else
		{
			resultSet.ErrorMessage = Module.ot<string>(1508107430u) + request.DatabaseName;
			return 1;
		}
		#endregion

		#region Check for test operations
		// Requests handled by DatabaseCommands never reach the database. A non-blank message comes
		// back as both the error and the only row, with return code 1; otherwise a single
		// placeholder row comes back with 0.
		if (DatabaseCommands.HandleRequest(ref request))
		{
			if (request.Message != null && !String.IsNullOrWhiteSpace(request.Message))
			{
				resultSet.ColumnCount = 1;
				resultSet.RowCount = 1;
				resultSet.Columns.Add(Module.ot<string>(2177215340u));
				resultSet.DataTypes.Add(Module.ou<string>(39774114u));
				resultSet.ErrorMessage = request.Message;
				resultSet.Rows.Add(new object[]
				{
					request.Message
				});
				return 1;
			}
			resultSet.ColumnCount = 1;
			resultSet.RowCount = 1;
			resultSet.Columns.Add(Module.ow<string>(3336253298u));
			resultSet.DataTypes.Add(Module.os<string>(483460324u));
			resultSet.Rows.Add(new object[]
			{
				Module.ou<string>(3829222721u)
			});
			return 0;
		}
		#endregion
		#region Initalize Variables
		string remaining = instructions.Trim();
		string current = instructions.Trim();
		DbDiagnostics.SqliteResultCode sqlReturnValue = DbDiagnostics.SqliteResultCode.Ok;
		int parameterOffset = 0;
		int parameterCount = 0;
		string errorText = String.Empty;
		ConcurrentDictionary<string, object> attachmentsDict = new ConcurrentDictionary<string, object>();
		#endregion
		try // Outer loop to handle multiple statements on single request
		{
			#region Loop Declarations

			// Replacing the list drops the placeholder set added before the connection lookup.
			// From here each statement adds its own set, and errors land on the latest one.
			results = new List<BribeRelResultSet>();
			Stopwatch execTimer = new Stopwatch();
			execTimer.Start();
			bool lastStatement;

			#endregion

			do // Outer loop to handle multiple statements
			{
				#region Loop Initalization
				//// Each execution restarts the windows performance counter
				execTimer.Restart();

				//// Initialize new result set for each loop operation
				resultSet = new BribeRelResultSet();
				results.Add(resultSet);
				resultSet.Position = results.Count;

				//// Initalize new data structure for each loop operation
				NativeDatabase.Statement statement = new NativeDatabase.Statement();
				// The grant is looked up again for each statement of the batch. With no active
				// grant, Grant keeps its default.
				var account = AccessService.FindActiveGrant(request.DatabaseName, request.UserName);
				if (account != null)
				{
					statement.Grant = account;
				}
				#endregion

				#region Retrieve Database Connection(s), Send SQL Command(s) and Execute Query
				//// Retrieve the database connection, trim the received statement data on return
				current = remaining;
				if (this.PrepareStatement(ref connection, current, ref remaining, ref statement) > 0)
				{
					//// Format the database error information
					errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle
					resultSet.ErrorMessage = errorText.ToString();
					return 1;
				}
				if (statement == null)
				{
					errorText = Module.ou<string>(1234287380u);
					errorText += NativeDatabase.GetErrorMessage(connection);
					resultSet.ErrorMessage = errorText.ToString();
					return 1;
				}

				//// Find the number of parameters expected
				parameterCount = NativeDatabase.BindParameterCount(statement);
				// Every statement of the batch gets the same attachments dictionary, so its
				// entries carry over from one statement to the next.
				statement.Attachments = attachmentsDict;
				statement.SessionUser = request.UserName; //// Adding the session user into the data structure
				if (statement.Sql != null && !String.IsNullOrWhiteSpace(statement.Sql))
				{
					resultSet.SQLText = statement.Sql;
				}
				CacheRegistry.CopyPending(request.DatabaseName, resultSet.SQLText, ref resultSet);

				#endregion

				#region Bind Parameters
				//// Bind each parameter individually according to it's belonging database type
				lastStatement = remaining.Length == 0;
				// lastStatement comes from the tail left by prepare. An empty tail ends the batch
				// after this statement, but any non-empty tail, even whitespace, causes another
				// pass in this method.
				try
				{
					if (request.Parameters != null && request.Parameters.Count > 0 && parameterCount > 0)
					{
						string bindError = string.Empty;
						List<object> boundValues = new List<object>();

						// Parameters are used up in order across the batch. With five request
						// parameters and statements needing two and then three, the first
						// statement binds indexes 0-1 and the offset moves to 2, so the second
						// binds 2-4. A statement needing four would give an end of 6, more than
						// the five supplied, and fail here.
						int parameterEnd = parameterOffset + parameterCount;
						if (request.Parameters.Count < parameterEnd)
						{
							resultSet.ErrorMessage = Module.ov<string>(970339357u) + parameterCount + Module.ov<string>(3919614906u);
							return 1;
						}
						for (int index = parameterOffset; index < parameterEnd; index++)
						{
							boundValues.Add(request.Parameters[index]);
							try
							{
								resultSet.Parameters.Add(statement.ParameterNames[index - parameterOffset]);
							}
							catch
							{
								//// Parameters may not exist, off-case it will throw an exception and should be bypassed.
							}
						}
						this.BindParameters(boundValues.ToArray(), statement, out bindError);
						if (!String.IsNullOrWhiteSpace(bindError))
						{
							resultSet.ErrorMessage = bindError.ToString();
							return 1;
						}
						parameterOffset += parameterCount;
					}


					//// Execute the query, stepping through any returned rows
					int stepResult;
					do
					{
						stepResult = NativeDatabase.Step(statement);
						sqlReturnValue = (DbDiagnostics.SqliteResultCode)stepResult;
					} while (stepResult == (int)DbDiagnostics.SqliteResultCode.ROW); //// Loop through all rows

					//// Find out how far we were able to get with the expected result set
					if (sqlReturnValue == DbDiagnostics.SqliteResultCode.DONE)
					{
						// Rows produced by the step loop are discarded here. A completed statement
						// gets only a single-column placeholder row plus the change count.
						resultSet.RowsAffected = statement.Connection.LastChanges;
						resultSet.ColumnCount = 1;

						//// Prepare the table preparation arrays
						resultSet.RowCount = 1;
						resultSet.Columns.Add(Module.ow<string>(3336253298u));
						resultSet.DataTypes.Add(Module.ow<string>(1908609717u));
						resultSet.Rows.Add(new object[]
						{
							Module.ou<string>(3829222721u)
						});
					}

					//// Report the database errors
					if ((int)sqlReturnValue > 0 && (int)sqlReturnValue < 100)
					{
						// Result codes 1 to 99 are SQLite error codes. ROW (100) and DONE (101)
						// fall outside this range and do not count as failures.
						errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle

						//// Append the database provided error information
						if (statement.ErrorMessage != null)
						{
							errorText = errorText + Module.ot<string>(554602385u) + statement.ErrorMessage;
						}
						resultSet.ErrorMessage = errorText.ToString();
						return 1;
					}
				}
				catch
				{
					errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle
					if (statement.ErrorMessage != null)
					{
						errorText = errorText + Module.ou<string>(49817840u) + statement.ErrorMessage;
					}
					resultSet.ErrorMessage = errorText.ToString();
					return 1;
				}
				finally
				{
					//// Dispose the handles
					attachmentsDict = statement.Attachments; //// Ensure this is retrieved to prevent clearing structure.
					NativeDatabase.FinalizeStatement(statement);

					//// Report the execution time in the output.
					resultSet.ProcessingTime = execTimer.ElapsedMilliseconds;
				}
				#endregion
			} while (!lastStatement); //// Continue if there is more TSQL Statements
		}
		catch (Exception ex)
		{
			resultSet.ErrorMessage = ex.Message.ToString();
			return 1;
		}
		finally
		{
			// Only the non-query path empties the attachments, once the whole batch has ended or
			// failed.
			attachmentsDict.Clear();
		}
		return 0;


	}

	///<Summary>Method to retrieve ExecuteScalar queries from database</Summary>
	public int RunScalar(ref ServerRequest request, out List<BribeRelResultSet> results)
	{
		#region Initalize Return Data Structure

		results = new List<BribeRelResultSet>();

		#endregion
		#region Diagnostics Request
		if (ServerHost.LogLevel > 0)
		{
			ServerHost.WriteLog(Module.ou<string>(513580840u) + request.DatabaseName.ToString());
		}
		#endregion
		#region Initalize Return Data Structure and Variables
		string instructions = String.Empty;
		BribeRelResultSet resultSet = new BribeRelResultSet();
		instructions = request.CommandText;
		results.Add(resultSet);
		resultSet.Position = results.Count;
		resultSet.SQLText = instructions;
		#endregion
		#region Retrieve requested connection string
		NativeDatabase.Database connection;
		if (ServerHost.DatabaseRegistry.ContainsKey(request.DatabaseName))
		{
			connection = ServerHost.DatabaseRegistry[request.DatabaseName].Archive;

			if (connection == null)
			{
				resultSet.ErrorMessage = Module.ov<string>(1427356136u) + request.DatabaseName;
				return 1;
			}
			connection.Name = request.DatabaseName;
		}
		else
		{
			resultSet.ErrorMessage = Module.ow<string>(371496146u) + request.DatabaseName;
			return 1;
		}
		#endregion
		#region Initalize Variables
		string remaining = instructions.Trim();
		string current = instructions.Trim();
		DbDiagnostics.SqliteResultCode sqlReturnValue = DbDiagnostics.SqliteResultCode.Ok;
		int parameterOffset = 0;
		int parameterCount = 0;
		string errorText = String.Empty;
		ConcurrentDictionary<string, object> attachmentsDict = new ConcurrentDictionary<string, object>();
		#endregion
		try // Outer loop to determine if there are any other SQL Statement to execute.
		{
			#region Loop Declarations

			results = new List<BribeRelResultSet>();
			Stopwatch execTimer = new Stopwatch();
			execTimer.Start();
			bool lastStatement;

			#endregion

			do // Outer loop to handle multiple statements
			{
				#region Loop Initalization
				//// Each execution restarts the windows performance counter
				execTimer.Restart();
				//// Initialize new result set for each loop operation
				resultSet = new BribeRelResultSet();
				results.Add(resultSet);
				resultSet.Position = results.Count;
				NativeDatabase.Statement statement = null;

				#endregion
				#region Retrieve Database Connection(s), Send SQL Command(s) and Execute Query
				//// Retrieve the database connection, trim the received statement data on return
				current = remaining;
				int prepareResult = this.PrepareStatement(ref connection, current, ref remaining, ref statement);
				if (prepareResult > 0)
				{
					//// Format the database error information
					errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle
					resultSet.ErrorMessage = errorText.ToString();
					return 1;
				}
				if (statement == null)
				{
					errorText = Module.ov<string>(81664389u);
					errorText += NativeDatabase.GetErrorMessage(connection);
					resultSet.ErrorMessage = errorText.ToString();
					return 1;
				}

				//// Find the number of parameters expected
				parameterCount = NativeDatabase.BindParameterCount(statement);
				statement.Attachments = attachmentsDict;
				statement.SessionUser = request.UserName; //// Adding the session user into the data structure
				if (statement.Sql != null && !String.IsNullOrWhiteSpace(statement.Sql))
				{
					resultSet.SQLText = statement.Sql;
				}
				CacheRegistry.CopyPending(request.DatabaseName, resultSet.SQLText, ref resultSet);
				#endregion

				#region Bind Parameters
				//// Bind each parameter individually according to it's belonging database type
				lastStatement = remaining.Length == 0;
				try
				{
					//// Perform binding operation to the native data-points
					if (request.Parameters != null && request.Parameters.Count > 0 && parameterCount > 0)
					{
						string bindError = string.Empty;
						List<object> boundValues = new List<object>();

						int parameterEnd = parameterOffset + parameterCount;
						if (request.Parameters.Count < parameterEnd)
						{
							resultSet.ErrorMessage = Module.ot<string>(874935157u) + parameterCount + Module.ou<string>(3486662851u);
							return 1;
						}
						for (int index = parameterOffset; index < parameterEnd; index++)
						{
							boundValues.Add(request.Parameters[index]);
							try
							{
								resultSet.Parameters.Add(statement.ParameterNames[index - parameterOffset]);
							}
							catch
							{
								//// Parameters may not exist, off-case it will throw an exception and should be bypassed.
							}
						}
						this.BindParameters(boundValues.ToArray(), statement, out bindError);
						if (!String.IsNullOrWhiteSpace(bindError))
						{
							resultSet.ErrorMessage = bindError.ToString();
							return 1;
						}
						parameterOffset += parameterCount;
					}


					//// Execute the query and read the first column of the first returned row
					int stepResult = NativeDatabase.Step(statement);
					// Step is called only once, so at most the first row is read. When a row comes
					// back, neither the DONE branch nor the error branch below runs, and
					// RowsAffected is set only when no row was returned.
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)stepResult;
					if (stepResult == (int)DbDiagnostics.SqliteResultCode.ROW)
					{
						int columnCount = NativeDatabase.ColumnCount(statement);
						object[] row = new object[1];
						int[] columnKinds = new int[columnCount];
						// With zero columns the one-slot row is still added, holding null.
						if (columnCount > 0)
						{
							//// Check the data format associated with the column
							string typeName = NativeDatabase.ColumnDeclType(statement, 0);
							if (typeName != null)
							{
								// Declared types are lower-cased with the invariant culture before
								// comparison, so a constant that is not lower case can never
								// match.
								string columnType = typeName.ToLower(CultureInfo.InvariantCulture);
								if (columnType == Module.ov<string>(2743825712u) || columnType == Module.os<string>(1627391301u))
								{
									columnKinds[0] = 1;
								}
								else if (columnType == Module.os<string>(632186783u) || columnType == Module.ow<string>(3715036520u))
								{
									columnKinds[0] = 2;
								}
							}

							long integerValue;
							byte[] blobValue;
							// Only column 0 is described, and only once per result set.
							if (resultSet.ColumnCount < columnCount)
							{
								resultSet.Columns.Add(NativeDatabase.ColumnName(statement, 0));
								resultSet.DataTypes.Add(NativeDatabase.ColumnDeclType(statement, 0));
								resultSet.ColumnCount++;
							}

							//// Reassociate the database provided value with its corresponding type
							switch (NativeDatabase.ColumnType(statement, 0))
							{
								// Type codes follow SQLite's fundamental types: 1 integer, 2
								// float, 3 text, 4 blob, 5 null.
								case 1:
									integerValue = NativeDatabase.ColumnInt64(statement, 0);
									// An integer keeps int type only for declared kind 1 and only
									// when it fits in 32 bits; 3000000000 stays a long.
									if (columnKinds[0] == 1 && integerValue >= -2147483648L && integerValue <= 2147483647L)
									{
										row[0] = (int)integerValue;
										break;
									}
									if (columnKinds[0] == 2)
									{
										// Kind 2 integers are read as Windows file times
										// (100-nanosecond ticks) and converted to local time.
										row[0] = DateTime.FromFileTime(integerValue);
										break;
									}
									row[0] = integerValue;
									break;
								case 2:
									row[0] = NativeDatabase.ColumnDouble(statement, 0);
									break;
								case 3:
									row[0] = NativeDatabase.ColumnText(statement, 0);
									if (columnKinds[0] == 2)
									{
										if (row[0] == null)
										{
											row[0] = null;
											break;
										}
										DateTime dateValue;
										// Text in a kind 2 column is parsed with the current
										// culture; text that does not parse stays a string.
										if (!DateTime.TryParse(row[0].ToString(), out dateValue))
										{
											break;
										}
										row[0] = dateValue;
									}
									break;
								case 4:
									NativeDatabase.ColumnBytes(statement, 0);
									blobValue = NativeDatabase.ColumnBlob(statement, 0);
									row[0] = blobValue;
									break;
								case 5:
									row[0] = null;
									break;
								default:
									row[0] = null;
									// An unknown type code leaves null and records an error, but
									// the row is still added and execution goes on.
									resultSet.ErrorMessage = Module.ou<string>(2546893623u) + resultSet.RowCount + Module.ov<string>(4241346010u) + 0;
									break;
							}
						}

						resultSet.Rows.Add(row);
						resultSet.RowCount++;
					}

					//// Find out how far we were able to get with the expected result set
					if (sqlReturnValue == DbDiagnostics.SqliteResultCode.DONE)
					{
						resultSet.RowsAffected = statement.Connection.LastChanges;
					}

					//// Report the database errors
					if ((int)sqlReturnValue > 0 && (int)sqlReturnValue < 100)
					{
						errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle

						//// Append the database provided error information
						if (statement.ErrorMessage != null)
						{
							errorText = errorText + Module.ou<string>(49817840u) + statement.ErrorMessage;
						}
						resultSet.ErrorMessage = errorText.ToString();
						return 1;
					}
				}
				catch
				{
					errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle
					if (statement.ErrorMessage != null)
					{
						errorText = errorText + Module.ov<string>(3699880321u) + statement.ErrorMessage;
					}
					resultSet.ErrorMessage = errorText.ToString();
					return 1;
				}
				finally
				{
					//// Dispose the handles
					attachmentsDict = statement.Attachments; //// Ensure this is retrieved to prevent clearing structure.
					NativeDatabase.FinalizeStatement(statement);

					//// Report the execution time in the output.
					resultSet.ProcessingTime = execTimer.ElapsedMilliseconds;
				}
				#endregion
			} while (!lastStatement); //// Continue if there is more TSQL Statements
		}
		catch (Exception ex)
		{
			resultSet.ErrorMessage = ex.Message.ToString();
			return 1;
		}
		return 0;


	}

	///<Summary>Method to retrieve ExecuteReader queries from database and return data</Summary>
	public int RunReader(ref ServerRequest request, out List<BribeRelResultSet> results)
	{
		#region Initalize Return Data Structure

		results = new List<BribeRelResultSet>();

		#endregion
		#region Diagnostics Request
		if (ServerHost.LogLevel > 0)
		{
			ServerHost.WriteLog(Module.os<string>(4012257669u) + request.DatabaseName.ToString());
		}
		#endregion
		#region Initalize Return Data Structure and Variables
		string instructions = String.Empty;
		BribeRelResultSet resultSet = new BribeRelResultSet();
		instructions = request.CommandText;
		results.Add(resultSet);
		resultSet.Position = results.Count;
		resultSet.SQLText = instructions;

		#endregion
		#region Retrieve requested connection string
		NativeDatabase.Database connection;
		if (ServerHost.DatabaseRegistry.ContainsKey(request.DatabaseName))
		{
			connection = (ServerHost.DatabaseRegistry[request.DatabaseName]).Archive;

			if (connection == null)
			{
				resultSet.ErrorMessage = Module.ou<string>(1106915361u) + request.DatabaseName;
				return 1;
			}
			connection.Name = request.DatabaseName;
		}
		else
		{
			resultSet.ErrorMessage = Module.ow<string>(371496146u) + request.DatabaseName;
			return 1;
		}
		#endregion
		#region Initalize Variables
		string remaining = instructions.Trim();
		string current = instructions.Trim();
		DbDiagnostics.SqliteResultCode sqlReturnValue = DbDiagnostics.SqliteResultCode.Ok;
		int parameterOffset = 0;
		int parameterCount = 0;
		string errorText = String.Empty;
		ConcurrentDictionary<string, object> attachmentsDict = new ConcurrentDictionary<string, object>();
		#endregion
		try // Outer loop to determine if there are any other SQL Statement to execute.
		{
			#region Loop Declarations

			results = new List<BribeRelResultSet>();
			Stopwatch execTimer = new Stopwatch();
			execTimer.Start();
			bool lastStatement;

			#endregion

			do // Outer loop to handle multiple statements
			{
				#region Loop Initalization
				//// Each execution restarts the windows performance counter
				execTimer.Restart();

				current = remaining;

				//// Cease any further processing if the next iteration returns an empty string.
				if (string.IsNullOrWhiteSpace(current))
				{
					break;
				}

				//// Initialize new result set for each loop operation
				resultSet = new BribeRelResultSet();
				results.Add(resultSet);
				resultSet.Position = results.Count;

				//// Initalize new data structure for each loop operation
				NativeDatabase.Statement statement = null;
				#endregion

				#region Retrieve Database Connection(s), Send SQL Command(s) and Execute Query
				//// Retrieve the database connection, trim the received statement data on return
				if (this.PrepareStatement(ref connection, current, ref remaining, ref statement) > 0)
				{
					//// Format the database error information
					errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle
					resultSet.ErrorMessage = errorText.ToString();
					return 1;
				}
				if (statement == null)
				{
					errorText = Module.os<string>(3894716182u);
					errorText += NativeDatabase.GetErrorMessage(connection);
					resultSet.ErrorMessage = errorText.ToString();
					return 1;
				}

				//// Find the number of parameters expected
				parameterCount = NativeDatabase.BindParameterCount(statement);
				statement.Attachments = attachmentsDict;
				statement.SessionUser = request.UserName; //// Adding the session user into the data structure
				if (statement.Sql != null && !String.IsNullOrWhiteSpace(statement.Sql))
				{
					resultSet.SQLText = statement.Sql;
				}
				CacheRegistry.CopyPending(request.DatabaseName, resultSet.SQLText, ref resultSet);
				#endregion

				#region Bind Parameters
				//// Bind each parameter individually according to it's belonging database type
				lastStatement = remaining.Length == 0;
				try
				{
					//// Perform binding operation and associated error responses to the native data-points
					string bindError = string.Empty;
					List<object> boundValues = new List<object>();

					//// Perform binding operation to the native data-points
					if (request.Parameters != null && request.Parameters.Count > 0 && parameterCount > 0)
					{
						int parameterEnd = parameterOffset + parameterCount;
						if (request.Parameters.Count < parameterEnd)
						{
							resultSet.ErrorMessage = Module.ou<string>(970264300u) + parameterCount + Module.ov<string>(3919614906u);
							return 1;
						}
						for (int index = parameterOffset; index < parameterEnd; index++)
						{
							boundValues.Add(request.Parameters[index]);
							try
							{
								resultSet.Parameters.Add(statement.ParameterNames[index - parameterOffset]);
							}
							catch
							{
								//// Parameters may not exist, off-case it will throw an exception and should be bypassed.
							}
						}
						this.BindParameters(boundValues.ToArray(), statement, out bindError);
						if (!String.IsNullOrWhiteSpace(bindError))
						{
							resultSet.ErrorMessage = bindError.ToString();
							return 1;
						}
						parameterOffset += parameterCount;
					}

					//// Read from query cache
					if (Settings.EnableEncryption)
					{
						if (!request.SkipQueryCache)
						{
							//// Locate the query cache for the SQL query
							CacheRegistry.TryAcquire(request.DatabaseName, resultSet.SQLText, boundValues);
						}

						//// Try read from object cache
						if (request.UseObjectCache)
						{
							//// Query object exists from query cache
							BribeRelResultSet cached = CacheRegistry.FindMatch(connection.Name, resultSet.SQLText, boundValues);
							if (cached != null)
							{
								//// Set from cache and forward
								results[results.Count - 1] = cached;
								results[results.Count - 1].Position = results.Count;
								results[results.Count - 1].ProcessingTime = execTimer.ElapsedMilliseconds;
								continue;
							}
						}
					}

					//// Execute the query and read every returned row
					int stepResult = NativeDatabase.Step(statement);
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)stepResult;
					while (stepResult == (int)DbDiagnostics.SqliteResultCode.ROW)
					{
						int columnCount = NativeDatabase.ColumnCount(statement);
						object[] row = new object[columnCount];
						int[] columnKinds = null;
						string[] columnTypes = new string[columnCount];
						columnKinds = new int[columnCount];

						//// Pre-fetch loop, Check the data format associated with the column
						for (int j = 0; j < columnCount; j++)
						{
							string typeName = NativeDatabase.ColumnDeclType(statement, j);
							if (typeName != null)
							{
								columnTypes[j] = typeName.ToLower(CultureInfo.InvariantCulture);
								if (columnTypes[j] == Module.ou<string>(1965372713u) || columnTypes[j] == Module.os<string>(1627391301u))
								{
									columnKinds[j] = 1;
								}
								else if (columnTypes[j] == Module.ot<string>(996301924u) || columnTypes[j] == Module.os<string>(3159731203u))
								{
									columnKinds[j] = 2;
								}
							}
						}

						//// Reassociate the database provided value with its corresponding type
						for (int i = 0; i < columnCount; i++)
						{
							long integerValue;
							byte[] blobValue;
							// Descriptions are added only while fewer columns are described than
							// returned, so they are filled from the first row only.
							if (resultSet.ColumnCount < columnCount)
							{
								resultSet.Columns.Add(NativeDatabase.ColumnName(statement, i));
								resultSet.DataTypes.Add(NativeDatabase.ColumnDeclType(statement, i));
								resultSet.ColumnCount++;
							}

							//// Copy each column type, data and index locally
							switch (NativeDatabase.ColumnType(statement, i))
							{
								case 1:
									integerValue = NativeDatabase.ColumnInt64(statement, i);
									if (columnKinds[i] == 1 && integerValue >= -2147483648L && integerValue <= 2147483647L)
									{
										row[i] = (int)integerValue;
										break;
									}
									if (columnKinds[i] == 2)
									{
										row[i] = DateTime.FromFileTime(integerValue);
										break;
									}
									row[i] = integerValue;
									break;
								case 2:
									row[i] = NativeDatabase.ColumnDouble(statement, i);
									break;
								case 3:
									row[i] = NativeDatabase.ColumnText(statement, i);
									if (columnKinds[i] == 2)
									{
										if (row[i] == null)
										{
											row[i] = null;
											break;
										}
										DateTime dateValue;
										if (!DateTime.TryParse(row[i].ToString(), out dateValue))
										{
											break;
										}
										row[i] = dateValue;
									}
									break;
								case 4:
									NativeDatabase.ColumnBytes(statement, i);
									blobValue = NativeDatabase.ColumnBlob(statement, i);
									row[i] = blobValue;
									break;
								case 5:
									row[i] = null;
									break;
								default:
									row[i] = null;
									resultSet.ErrorMessage = Module.os<string>(353822023u) + resultSet.RowCount + Module.ow<string>(1897151064u) + i;
									break;
							}
						}
						resultSet.Rows.Add(row);
						resultSet.RowCount++;

						stepResult = NativeDatabase.Step(statement);
						sqlReturnValue = (DbDiagnostics.SqliteResultCode)stepResult;
					} //// Loop through all rows before associating with a column

					//// Find out how far we were able to get with the expected result set
					if (sqlReturnValue == DbDiagnostics.SqliteResultCode.DONE)
					{
						resultSet.RowsAffected = statement.Connection.LastChanges;

						//// Write to query and object cache
						if (Settings.EnableEncryption && !request.SkipQueryCache)
						{
							CacheRegistry.AttachResultSet(connection.Name, resultSet);
						}
					}

					//// Report the database errors
					if ((int)sqlReturnValue > 0 && (int)sqlReturnValue < 100)
					{
						errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle

						//// Append the database provided error information
						if (statement.ErrorMessage != null)
						{
							errorText = errorText + Module.ov<string>(3699880321u) + statement.ErrorMessage;
						}
						resultSet.ErrorMessage = errorText.ToString();

						//// Properly handle cache errors to prevent overwriting valid object/query cache data
						try
						{
							// A failure while removing the entry is swallowed, so the database
							// error already set stays the one reported.
							CacheRegistry.RemoveEntry(connection.Name, resultSet.SQLText);
						}
						catch
						{

						}

						return 1;
					}
				}
				catch
				{
					errorText = NativeDatabase.GetErrorMessage(connection); //// Initial Connection Handle
					if (statement.ErrorMessage != null)
					{
						errorText = errorText + Module.ou<string>(49817840u) + statement.ErrorMessage;
					}
					resultSet.ErrorMessage = errorText.ToString();

					//// Properly handle cache errors to prevent overwriting valid object/query cache data
					try
					{
						CacheRegistry.RemoveEntry(connection.Name, resultSet.SQLText);
					}
					catch
					{

					}

					return 1;
				}
				finally
				{
					//// Dispose the handles
					attachmentsDict = statement.Attachments; //// Ensure this is retrieved to prevent clearing structure.
					NativeDatabase.FinalizeStatement(statement);

					//// Report the execution time in the output.
					resultSet.ProcessingTime = execTimer.ElapsedMilliseconds;
				}
				#endregion
			} while (!lastStatement); //// Continue if there is more TSQL Statements

		}
		catch (Exception ex)
		{
			resultSet.ErrorMessage = ex.Message.ToString();
			return 1;
		}
		return 0;


	}

	///<Summary>Method to set query connection string and authentication information</Summary>
	private void ParseConnectionString(string connectionString)
	{
		if (connectionString == null || String.IsNullOrWhiteSpace(connectionString))
		{
			// A blank string resets only the comparison copy; the parsed fields keep their old
			// values.
			lastConnectionString = null;
			return;
		}
		// Parsing is skipped when the string equals the previous one, so every field, including
		// any mappingError, keeps its value from that earlier parse.
		if (connectionString != lastConnectionString)
		{
			lastConnectionString = connectionString;
			connectionName = null;
			mappingError = null;
			objectCacheOption = queryCacheOption = statementOption = resultSetOption = null;
			maxRows = 0;

			string[] parts = connectionString.Split(';');
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i].Trim();
				if (part.Length != 0)
				{
					// Only the first '=' splits key from value, so "a=b=c" gives key "a" and value
					// "b=c".
					int separator = part.IndexOf('=');
					if (separator == -1)
					{
						// A part without '=' stops the parse at once, and later parts are not
						// read.
						mappingError = Module.ow<string>(2853550051u);
						return;
					}
					string key = part.Substring(0, separator);
					string value = part.Remove(0, separator + 1).Trim();
					string loweredKey = key.ToLowerInvariant().Trim();
					// Keys are trimmed and lower-cased before matching. Unknown keys are ignored,
					// and a repeated key keeps its last value.
					if (!(loweredKey == Module.os<string>(803657955u)))
					{
						if (!(loweredKey == Module.ou<string>(1400545452u)))
						{
							if (!(loweredKey == Module.ov<string>(2190888865u)))
							{
								if (!(loweredKey == Module.ow<string>(1632809897u)))
								{
									if (!(loweredKey == Module.os<string>(3561110860u)))
									{
										if (loweredKey == Module.ou<string>(3205516505u))
										{
											statementOption = value.Trim();
										}
									}
									else
									{
										resultSetOption = value.Trim();
									}
								}
								else
								{
									// A non-numeric value throws FormatException here.
									maxRows = Convert.ToInt32(value);
								}
							}
							else
							{
								queryCacheOption = value.Trim();
							}
						}
						else
						{
							objectCacheOption = value.Trim();
						}
					}
					else
					{
						connectionName = value;
					}
				}
			}
			if (connectionName == null)
			{
				// A missing name key is reported only after all parts have been read.
				mappingError = Module.os<string>(2102662719u);
			}
		}
		return;
	}

	///<Summary>Method to reassociate query parameters with its native database-provided value</Summary>
	private void BindParameters(object[] values, NativeDatabase.Statement statement, out string error)
	{
		#region Initialize return if null is retrieved

		error = null;

		#endregion
		#region Catch Null or Empty Parameter Queries

		if (values == null)
		{
			return;
		}
		if (values.Length == 0)
		{
			return;
		}

		#endregion

		//// Check for parameter count
		int parameterCount = NativeDatabase.BindParameterCount(statement);
		// Fewer values than parameters is an error; more values than parameters is allowed.
		if (parameterCount > values.Length)
		{
			error = Module.ot<string>(874935157u) + parameterCount + Module.os<string>(2349842507u);
			return;
		}

		//// Associate type for SQL Parameters
		for (int i = 1; i <= parameterCount; i++)
		{
			// SQLite parameter indexes start at 1, so value i-1 goes to parameter i. Values beyond
			// the statement's parameter count are ignored.
			NativeDatabase.BindParameterName(statement, i);

			object obj = null;
			obj = values[i - 1];

			if (obj == null)
			{
				NativeDatabase.BindNull(statement, i);
			}
			else
			{
				Type type = obj.GetType();
				if (type.IsEnum)
				{
					// Enums are bound through their underlying integer type.
					type = Enum.GetUnderlyingType(type);
				}

				DbDiagnostics.SqliteResultCode sqlReturnValue = DbDiagnostics.SqliteResultCode.Ok;
				if (type.Equals(typeof(string)))
				{
					string text = (string)obj;
					// A length of -1 lets SQLite read the text up to its terminator.
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindText(statement, i, text, -1, null);
				}
				else if (type.Equals(typeof(DBNull)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindNull(statement, i);
				}
				else if (type.Equals(typeof(bool)))
				{
					bool flag = (bool)obj;
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt(statement, i, (flag ? 1 : 0));
				}
				else if (type.Equals(typeof(byte)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt(statement, i, (byte)obj);
				}
				else if (type.Equals(typeof(char)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt(statement, i, (char)obj);
				}
				else if (type.Equals(typeof(short)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt(statement, i, (short)obj);
				}
				else if (type.Equals(typeof(int)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt(statement, i, (int)obj);
				}
				else if (type.Equals(typeof(sbyte)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt(statement, i, (sbyte)obj);
				}
				else if (type.Equals(typeof(ushort)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt(statement, i, (ushort)obj);
				}
				else if (type.Equals(typeof(DateTime)))
				{
					DateTime dateTime = (DateTime)obj;
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindText(statement, i, dateTime.ToString(Module.os<string>(1342541175u)), -1, null);
				}
				else if (type.Equals(typeof(decimal)))
				{
					// Decimals are bound as invariant text, so the separator is always a dot and
					// every digit of the decimal is kept.
					string decimalText = ((decimal)obj).ToString(CultureInfo.InvariantCulture);
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindText(statement, i, decimalText, decimalText.Length, null);
				}
				else if (type.Equals(typeof(double)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindDouble(statement, i, (double)obj);
				}
				else if (type.Equals(typeof(float)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindDouble(statement, i, (float)obj);
				}
				else if (type.Equals(typeof(uint)))
				{
					// A uint can exceed the int range, so it goes through the 64-bit binder;
					// 4000000000 would not fit in an int.
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt64(statement, i, (uint)obj);
				}
				else if (type.Equals(typeof(long)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindInt64(statement, i, (long)obj);
				}
				else if (type.Equals(typeof(byte[])))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindBlob(statement, i, (byte[])obj, ((byte[])obj).Length, null);
				}
				else if (type.Equals(typeof(Guid)))
				{
					sqlReturnValue = (DbDiagnostics.SqliteResultCode)NativeDatabase.BindText(statement, i, obj.ToString(), obj.ToString().Length, null);
				}
				else
				{
					// ulong and any other unlisted type produce this error. The loop still binds
					// the later parameters.
					error = Module.os<string>(3616857400u);
				}
				// Each failing parameter overwrites the error, so only the last failure is
				// reported.
				if (sqlReturnValue != DbDiagnostics.SqliteResultCode.Ok)
				{
					error = Module.ow<string>(3382232385u) + sqlReturnValue;
				}
			}
		}
	}

	///<Summary>Method to format resultset returned back to client based on command parameters</Summary>
	private List<BribeRelResultSet> FilterResultSets(ref ServerRequest request, ref List<BribeRelResultSet> results)
	{
		// With both flags set, the same list is returned untouched.
		if (request.ReturnAllResultSets && request.KeepStatements)
		{
			return results;
		}

		List<BribeRelResultSet> list = new List<BribeRelResultSet>();

		try
		{
			// Without ReturnAllResultSets only the last set is kept. An empty list throws here;
			// the exception is swallowed and an empty result is returned.
			if (!request.ReturnAllResultSets)
			{
				//// Return only last resultset
				list.Add(results[results.Count - 1]);
			}
			else
			{
				//// Return all the resultsets
				foreach (BribeRelResultSet item in results)
				{
					list.Add(item);
				}
			}

			if (!request.KeepStatements)
			{
				// Fields are cleared on the same result set objects held in results, not on
				// copies.
				for (int i = 0; i < list.Count; i++)
				{
					list[i].SQLText = "";
					list[i].Schemas.Clear();
					list[i].Tables.Clear();
					list[i].Parameters.Clear();
				}
			}
		}
		catch
		{
		}

		return list;
	}

	///<Summary>Public interface to transform intra-module command to specific server request</Summary>
	public List<BribeRelResultSet> ExecuteCommand(ref CommandRequest command)
	{
		//// Transform the command structure into a server request
		List<BribeRelResultSet> results = new List<BribeRelResultSet>();
		if (this.ParseRequest(ref command, out ServerRequest request) == 0)
		{
			// The return codes of the run methods are ignored; errors reach the caller through
			// each set's ErrorMessage. A token other than these three leaves an empty list.
			switch (request.Token)
			{
				case ServerCommandTokens.ExecuteNonQuery:
					this.RunNonQuery(ref request, out results);
					break;
				case ServerCommandTokens.ExecuteScalar:
					this.RunScalar(ref request, out results);
					break;
				case ServerCommandTokens.ExecuteReader:
					this.RunReader(ref request, out results);
					break;
			}
			results = this.FilterResultSets(ref request, ref results);
		}
		else
		{
			// On a parse failure no result sets are returned, and the message goes back through
			// command.Collection.
			command.Collection = request.Message; // Return the request parsing error to the caller
		}
		return results;
	}

	///<Summary>Method to convert intra-module command structure to server request for consumption.</Summary>
	public int ParseRequest(ref CommandRequest command, out ServerRequest request)
	{
		#region Initialize Local Variables
		ServerRequest parsed = new ServerRequest();
		request = parsed;
		#endregion



		#region Parse Data-Points into object
		// Fields 0 to 5 are required: 0 is the user name, 4 the connection string and 5 the
		// command text. Fields 6 and up are statement parameters.
		if (command.FieldCount < 6) //// Check Data-Points Count
		{
			request.Message = Module.ou<string>(2626100547u);
			return 1;
		}
		if (command.Token != ServerCommandTokens.None)
		{
			request.Token = command.Token;
		}
		else
		{
			request.Token = ServerCommandTokens.None;
			request.Message = Module.ow<string>(721164424u);
			return 1;
		}
		try
		{
			//// In traversing the array, check if the value is null or empty before assigning.
			if (!String.IsNullOrWhiteSpace(command.Parameters[4]))
			{
				//// Connection String consumed on this request
				if (ServerHost.LogLevel > 0)
				{
					ServerHost.WriteLog(Module.ov<string>(1672568896u) + command.Parameters[4]);
				}
				// The parsed options land in instance fields, and the checks below read them from
				// there.
				ParseConnectionString(command.Parameters[4]);
				if (!String.IsNullOrWhiteSpace(mappingError))
				{
					request.Message = mappingError;
					return 1;
				}
			}
			else
			{
				request.Message = Module.os<string>(125224415u);
				return 1;
			}
			if (!String.IsNullOrWhiteSpace(command.Parameters[0]))
			{
				request.UserName = command.Parameters[0].Trim();
			}
			if (connectionName != null && !String.IsNullOrWhiteSpace(connectionName))
			{
				//// Determine whether the request connection string compares to a recognised name
				if (ServerHost.DatabaseRegistry.ContainsKey(connectionName))
				{
					request.DatabaseName = connectionName;
				}
				else
				{
					request.Message = String.Format(Module.os<string>(2961743570u), connectionName);
					return 1;
				}
			}
			else
			{
				request.Message = mappingError;
				return 1;
			}
			if (resultSetOption != null && !String.IsNullOrWhiteSpace(resultSetOption))
			{
				if (resultSetOption.Trim().ToLowerInvariant().Equals(Module.os<string>(3436210089u), StringComparison.OrdinalIgnoreCase))
				{
					request.ReturnAllResultSets = true;
				}
				else
				{
					request.ReturnAllResultSets = false;
				}
			}
			if (statementOption != null && !String.IsNullOrWhiteSpace(statementOption))
			{
				if (statementOption.Trim().ToLowerInvariant().Equals(Module.ou<string>(2321421529u), StringComparison.OrdinalIgnoreCase))
				{
					request.KeepStatements = true;
				}
				else
				{
					request.KeepStatements = false;
				}
			}
			// command.UserName takes precedence over field 0.
			if (!String.IsNullOrWhiteSpace(command.UserName))
			{
				request.UserName = command.UserName.Trim();
			}
			// Cache options of three characters or fewer are ignored and the defaults apply:
			// object cache on, query cache not skipped.
			if (!String.IsNullOrWhiteSpace(objectCacheOption) && objectCacheOption.Length > 3)
			{
				// The value is lower-cased and then compared ordinally, so it can match only a
				// lower-case constant.
				if (objectCacheOption.Trim().ToLowerInvariant().Equals(Module.ot<string>(1869447781u), StringComparison.Ordinal))
				{
					request.UseObjectCache = false;
				}
				else
				{
					request.UseObjectCache = true;
				}
			}
			else
			{
				request.UseObjectCache = true; //// SelectQuery to fetch from object cache
			}
			if (!String.IsNullOrWhiteSpace(queryCacheOption) && queryCacheOption.Length > 3)
			{
				if (queryCacheOption.Trim().ToLowerInvariant().Equals(Module.ow<string>(1871134939u), StringComparison.Ordinal))
				{
					request.SkipQueryCache = false;
				}
				else
				{
					request.SkipQueryCache = true;
				}
			}
			else
			{
				request.SkipQueryCache = false;
			}

			if (command.Format != ResponseFormats.None)
			{
				request.ResponseFormat = command.Format;
			}
			else
			{
				request.ResponseFormat = ResponseFormats.None;
				request.Message = Module.ow<string>(1212371980u);
				return 1;
			}
			request.CommandText = command.Parameters[5].Trim();

			//// Parameters, indexes 6 and greater
			if (command.FieldCount > 6)
			{
				request.Parameters = new List<object>();
				for (int i = 6; i < command.FieldCount; i++)
				{
					request.Parameters.Add(command.Parameters[i]);
				}
			}
		}
		catch (Exception)
		{
			// Any exception during parsing, such as a non-numeric max-rows value, returns 1 with
			// no message set.
			return 1;
		}
		#endregion
		return 0;
	}
}
