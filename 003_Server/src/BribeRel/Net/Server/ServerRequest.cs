using FormulaFunctions;
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace BribeRel.Net.Server
{
	class ServerRequest
	{
        /// <summary>
        /// Sequence numbering starts at 1, not 0.
        /// </summary>
        private long sequence = 1;
        public long Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }
        private ServerCommandTokens tokens;
        public ServerCommandTokens Tokens
        {
            get { return tokens; }
            set { tokens = value; }
        }

        private string commandName;
        public string CommandName
        {
            get { return commandName; }
            set { commandName = value; }
        }

        private string sessionId;
        public string SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }

        private bool isEncrypted;
        public bool IsEncrypted
        {
            get { return isEncrypted; }
            set { isEncrypted = value; }
        }

        private bool isReadOnly;
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        /// <summary>
        /// Requests default to the Binary response format until a caller sets another one.
        /// </summary>
        private ResponseFormats responseFormat = ResponseFormats.Binary;
        public ResponseFormats ResponseFormat
        {
            get { return responseFormat; }
            set { responseFormat = value; }
        }

        private string payload;
        public string Payload
        {
            get { return payload; }
            set { payload = value; }
        }

        private List<Object> parameters;
        public List<Object> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        private bool isBatch;
        public bool IsBatch
        {
            get { return isBatch; }
            set { isBatch = value; }
        }

        private bool isNotify;
        public bool IsNotify
        {
            get { return isNotify; }
            set { isNotify = value; }
        }

        private string label;
        public string Label
        {
            get { return label; }
            set { label = value; }
        }
	}

	/// <summary>
	/// Turns a list of result sets into text in one of three layouts. gvr is the row count and gvs
	/// the column count, and every row in gvq must hold at least gvs cells. An empty list gives
	/// only the opening and closing wrapper text.
	/// </summary>
	class ResultSetExporter
	{
		public String ExportXml(List<BribeRelResultSet> resultSets)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("<briberelXml>");
			builder.AppendLine("  <m aXML='h2'>");
			foreach (BribeRelResultSet resultSet in resultSets)
			{
				builder.AppendLine("  <mR>");
				String message = String.Empty;
				// The empty catch leaves message as an empty string when gvj is null.
				try {message = resultSet.gvj.Replace("'","\"");} catch {}
				builder.AppendLine("<ID>" + resultSet.gvu + "</ID>");
				builder.AppendLine("<mID>" + resultSet.gvi + "</mID>");
				builder.AppendLine("<TA>" + message + "</TA>");
				builder.AppendLine("<mC>" + resultSet.gvn + "</mC>");
				builder.AppendLine("  <ma"+ resultSet.gvt + "</ma");
				builder.AppendLine("  <ma>" + resultSet.gvr + "</ma>");
				builder.AppendLine("  <ma>" + resultSet.gvs + "</ma>");
				builder.AppendLine("    <S>");
				for (int sourceIndex = 0; sourceIndex < resultSet.gvk.Count; sourceIndex++)
				{
					if (resultSet.gvk[sourceIndex] != null) {
						builder.AppendLine("      <m>" + resultSet.gvk[sourceIndex].Trim() + "</m>");
					} else {
                        builder.AppendLine("      <m />");
					}
				}
				builder.AppendLine("    </S>");
				builder.AppendLine("    <TI>");
				for (int targetIndex = 0; targetIndex < resultSet.gvl.Count; targetIndex++)
				{
					if (resultSet.gvl[targetIndex] != null) {
						builder.AppendLine("      <TI>" + resultSet.gvl[targetIndex].Trim() + "</TI>");
					} else {
                        builder.AppendLine("      <TI />");
					}
				}
				builder.AppendLine("    </TI>");
				builder.AppendLine("    <r s>");
				for (int dataSourceIndex = 0; dataSourceIndex < resultSet.gvm.Count; dataSourceIndex++)
				{
					if (resultSet.gvm[dataSourceIndex] != null) {
						builder.AppendLine("      <mT>" + resultSet.gvm[dataSourceIndex].Trim() + "</mT>");
					} else {
                        builder.AppendLine("      <mT />");
					}
				}
				builder.AppendLine("    </r>");
				builder.AppendLine("    <l>");
				// The column and cell loops are bounded by gvs, not by list counts. Both gvo and
				// gvp must hold at least gvs entries, or indexing throws.
				for (int columnIndex = 0; columnIndex < resultSet.gvs; columnIndex++)
				{
					if (resultSet.gvp[columnIndex] != null) {
						builder.AppendLine("      <RD>" + resultSet.gvp[columnIndex].Trim() + "</RD><mf>" + resultSet.gvo[columnIndex].Trim() + "</mf>");
					} else if (resultSet.gvo[columnIndex] != null) {
						builder.AppendLine("      <mf>" + resultSet.gvo[columnIndex].Trim() + "</mf>");
					} else {
						builder.AppendLine("      <m />");
					}
				}
				builder.AppendLine("    </l>");
				builder.AppendLine("    <mD>");
				// An exception in any row ends the row output for this result set. The catch is
				// empty, so the closing tags below are still written and the remaining result sets
				// are still exported.
				try
				{
					for (int rowIndex = 0; rowIndex < resultSet.gvr; rowIndex++)
					{
						builder.AppendLine("      <D>");
						for (int cellIndex = 0; cellIndex < resultSet.gvs; cellIndex++)
						{
							if (resultSet.gvq[rowIndex][cellIndex] == null) {
								builder.AppendLine("        <"+ resultSet.gvo[cellIndex].Trim()+" />");
							} else if (resultSet.gvq[rowIndex][cellIndex].GetType().Name == "Byte[]") {
								// Binary cell values are written as Base64 text.
								builder.AppendLine("        <"+ resultSet.gvo[cellIndex].Trim() + " ISNULL='False' TYPE='System.Byte[]'>" + Convert.ToBase64String((Byte[])resultSet.gvq[rowIndex][cellIndex]) + "/m>");
							} else {
								builder.AppendLine("        <"+ resultSet.gvo[cellIndex].Trim()+" ISNULL='False'>"+ resultSet.gvq[rowIndex][cellIndex] + "</m>");
							}
						}
						builder.AppendLine("      </D>");
					}
				}
				catch {}
				builder.AppendLine("    </mD>");
				builder.AppendLine("  </mR>");
			}
            builder.AppendLine("</briberelXml>");
			return builder.ToString();
		}

		/// <summary>
		/// Builds each result set's fields as text, joining array items by string concatenation.
		/// The cost grows with rows times columns, because each append copies the string built so
		/// far.
		/// </summary>
		public String ExportJson(List<BribeRelResultSet> resultSets)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("{");
			foreach (BribeRelResultSet resultSet in resultSets)
			{
                builder.AppendLine("  m = {");
                String message = String.Empty;
                // Double quotes in the message are backslash-escaped so they do not end the JSON
                // string early.
                try { message = resultSet.gvj.Replace("\"","\\\""); } catch{}
                builder.AppendLine("    @:\"id\": \"" + resultSet.gvu + "\",");
				builder.AppendLine("    @:\"index\": " + resultSet.gvi + ",");
				builder.AppendLine("    @:\"message\": \"" + message + "\",");
				builder.AppendLine("    @:\"exception\": \"" + resultSet.gvn + "\",");
				builder.AppendLine("    @:\"stackTrace\": \"" + resultSet.gvt + "\",");
				builder.AppendLine("    @:\"rowCount\": " + resultSet.gvr + ",");
				builder.AppendLine("    @:\"columnCount\": " + resultSet.gvs + ",");
				String sources = String.Empty;
				for (int sourceIndex = 0; sourceIndex < resultSet.gvk.Count; sourceIndex++)
				{
					if (resultSet.gvk[sourceIndex] != null) {
						sources = sources + "\"" + resultSet.gvk[sourceIndex].Trim() + "\"";
                    }
					// The separator depends only on position, so a comma is added even when the
					// entry itself was null and skipped.
					if (sourceIndex + 1 < resultSet.gvk.Count) {
						sources = sources + ",";
					}
				}
				builder.AppendLine("    @:\"Source\":[" + sources +"],");
				String targets = String.Empty;
				for (int targetIndex = 0; targetIndex < resultSet.gvl.Count; targetIndex++)
				{
					if (resultSet.gvl[targetIndex] != null) {
						targets = targets + "\"" + resultSet.gvl[targetIndex].Trim() + "\"";
					}
					if (targetIndex + 1 < resultSet.gvl.Count) {
						targets = targets + ",";
					}
				}
				builder.AppendLine("    @:\"Target\":[" + targets +"],");
				String dataSources = String.Empty;
				for (int dataSourceIndex = 0; dataSourceIndex < resultSet.gvm.Count; dataSourceIndex++)
				{
					if (resultSet.gvm[dataSourceIndex] != null) {
						dataSources = dataSources + "\""+ resultSet.gvm[dataSourceIndex].Trim() +"\"";
                    }
					if (dataSourceIndex + 1 < resultSet.gvm.Count) {
						dataSources = dataSources + ",";
					}
				}
				builder.AppendLine("    @:\"DataSource\":[" + dataSources +"],");
				String columns = String.Empty;
				for (int columnIndex = 0; columnIndex < resultSet.gvs; columnIndex++)
				{
					if (resultSet.gvo[columnIndex] != null) {
						columns = columns + "\"" + resultSet.gvo[columnIndex].Trim() + "\"";
                    }
                    else {
                        // The else branch keeps one entry per column, so positions in this array
                        // line up with the type array and the row cells.
                        columns = columns + "\"\""; //must have empty strings
                    }
                    if (columnIndex + 1 < resultSet.gvs) {
						columns = columns + ",";
					}
				}
				builder.AppendLine("    @:\"ResultSetColumn\":[" + columns +"],");
				String columnTypes = String.Empty;
				for (int typeIndex = 0; typeIndex < resultSet.gvs; typeIndex++)
				{
					// The catch covers a gvp list shorter than gvs. It writes an empty string so
					// the type array always has as many entries as the column array.
					try {
                        if (resultSet.gvp[typeIndex] != null) {
                            columnTypes = columnTypes + "\""+ resultSet.gvp[typeIndex].Trim() + "\"";
                    }
                        else {
                            columnTypes = columnTypes + "\"\"";
                        }
                    } catch {columnTypes = columnTypes + "\"\"";}
					if (typeIndex + 1 < resultSet.gvs) {
						columnTypes = columnTypes + ",";
                    }
				}
				builder.AppendLine("    @:\"ResultSetColumnType\":[" + columnTypes +"],");
				String rows = String.Empty;
				for (int rowIndex = 0; rowIndex < resultSet.gvr; rowIndex++)
				{
					rows = rows + "[";
					for (int cellIndex = 0; cellIndex < resultSet.gvs; cellIndex++)
					{
						if (resultSet.gvq[rowIndex][cellIndex] == null) {
							rows = rows + "null";
						} else {
							Type valueType = resultSet.gvq[rowIndex][cellIndex].GetType();
							if (valueType.Equals(typeof(String))) {
								rows = rows + "\"" + resultSet.gvq[rowIndex][cellIndex] + "\"";
							} else if (valueType.Equals(typeof(DBNull))) {
								rows = rows + "null";
							} else if (valueType.Equals(typeof(Byte[]))) {
								// Binary data is written as a quoted Base64 string.
								rows = rows + "\"" + Convert.ToBase64String((Byte[])resultSet.gvq[rowIndex][cellIndex]) + "\"";
							} else if (valueType.Equals(typeof(Boolean))) {
								rows = rows + resultSet.gvq[rowIndex][cellIndex];
							} else if (valueType.Equals(typeof(Int32))) {
								rows = rows + resultSet.gvq[rowIndex][cellIndex];
							} else if (valueType.Equals(typeof(Int64))) {
								rows = rows + resultSet.gvq[rowIndex][cellIndex];
							} else if (valueType.Equals(typeof(Decimal))) {
								Decimal decimalValue;
								// The value is round-tripped through ToString and TryParse, both
								// in the current culture. If parsing fails, decimalValue stays 0
								// and a 0 is written.
								Decimal.TryParse(resultSet.gvq[rowIndex][cellIndex].ToString(), out decimalValue);
								rows = rows + decimalValue;
							} else if (valueType.Equals(typeof(Double))) {
								Double doubleValue;
								// As with Decimal, a failed parse leaves 0. The output uses the
								// current culture's number format, not the invariant one.
								Double.TryParse(resultSet.gvq[rowIndex][cellIndex].ToString(), out doubleValue);
								rows = rows + doubleValue;
							} else if (valueType.Equals(typeof(DateTime))) {
								try {
                                    // The invariant culture keeps day and month abbreviations in
                                    // English whatever the server culture is. The pattern gives
                                    // short day name, two-digit day, short month name, four-digit
                                    // year and 24-hour time with seconds.
                                    rows = rows + "\"" + Convert.ToDateTime(resultSet.gvq[rowIndex][cellIndex]).ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "\"";
								} catch {
                                    rows = rows + "\"" + resultSet.gvq[rowIndex][cellIndex] + "\"";
								}
							} else if (valueType.Equals(typeof(Char))) {
								// Char values are wrapped in single quotes, unlike strings, which
								// get double quotes.
								rows = rows + "'" + resultSet.gvq[rowIndex][cellIndex] + "'";
							} else {
								// Any type not matched above is written as its quoted ToString
								// text.
								rows = rows + "\"" + resultSet.gvq[rowIndex][cellIndex] + "\"";
							}
						}
						if ((cellIndex + 1) < resultSet.gvs) {
							rows = rows + ",";
						}
					}
					rows = rows + "]";
					if ((rowIndex + 1) < resultSet.gvr) {
						rows = rows + ",";
					}
				}
				builder.AppendLine("    @:\"ResultSets\":[" + rows +"]");
				builder.AppendLine("  }");
			}
            // Scans back from the end and deletes only the last comma found in the whole buffer,
            // then stops. Position 0 is never checked. With two result sets, the comma removed is
            // the last one in the second set's text, wherever it falls.
            for (int position = builder.Length - 1; position > 0; position--)
			{
                if (builder[position].ToString().Equals(",") == true)
				{
                    builder.Remove(position, 1);
					break;
				}
			}
			builder.AppendLine("]");
			return builder.ToString();
		}

		/// <summary>
		/// Emits the result sets as a script that assembles the text line by line through chr(10)
		/// concatenation. Column metadata is written as name and type pairs, and each row is
		/// written as name and value pairs.
		/// </summary>
		public String ExportSqlScript(List<BribeRelResultSet> resultSets)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("{");
            // Each emitted line is a script-style string expression. Text pieces are joined with &
            // and new lines come from chr(10). Inside a literal, a doubled quote stands for one
            // quote, so "\"\"\"id\"\"" in C# emits """id"", which reads as "id" inside the
            // literal.
            builder.AppendLine("chr(10)&\"  \"&\"{\"");
			foreach (BribeRelResultSet resultSet in resultSets)
			{
				builder.AppendLine("{");
				builder.AppendLine("chr(10)");
                String message = String.Empty;
				// Replaces a quote with the same quote, so the message text passes through
				// unchanged.
				try {message = resultSet.gvj.Replace("\"","\"");} catch {}
                builder.AppendLine("chr(10)&\"    \"&\"\"\"id\"\": \"\"" + resultSet.gvu + "\"\",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"index\"\": " + resultSet.gvi + ",\"");
                builder.AppendLine("chr(10)&\"    \"&\"\"\"message\"\": \"\"" + message + "\"\",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"exception\"\": \"\"" + resultSet.gvn + "\"\",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"stackTrace\"\": \"\"" + resultSet.gvt + "\"\",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"rowCount\"\": " + resultSet.gvr + ",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"columnCount\"\": " + resultSet.gvs + ",\"");
				String sources = String.Empty;
				for (int sourceIndex = 0; sourceIndex < resultSet.gvk.Count; sourceIndex++)
				{
					if (resultSet.gvk[sourceIndex] != null) {
                        sources = sources + "\"\"" + resultSet.gvk[sourceIndex].Trim() + "\"\"";
					}
					if (sourceIndex + 1 < resultSet.gvk.Count) {
						sources = sources + ", ";
					}
				}
                builder.AppendLine("chr(10)&\"    \"&\"\"\"Source\"\":[\"" + sources + "],\"");
				String targets = String.Empty;
				for (int targetIndex = 0; targetIndex < resultSet.gvl.Count; targetIndex++)
				{
					if (resultSet.gvl[targetIndex] != null) {
						targets = targets + "\"\"" + resultSet.gvl[targetIndex].Trim() + "\"\"";
					}
					if (targetIndex + 1 < resultSet.gvl.Count) {
						targets = targets + ", ";
					}
				}
				builder.AppendLine("chr(10)&\"    \"&\"\"\"Target\"\":[\"" + targets + "],\"");
				String dataSources = String.Empty;
				for (int dataSourceIndex = 0; dataSourceIndex < resultSet.gvm.Count; dataSourceIndex++)
				{
					if (resultSet.gvm[dataSourceIndex] != null) {
						dataSources = dataSources + "\"" + resultSet.gvm[dataSourceIndex].Trim() + "\"";
					}
					if (dataSourceIndex + 1 < resultSet.gvm.Count) {
						dataSources = dataSources + ", ";
					}
				}
				builder.AppendLine("chr(10)&\"    \"&\"\"\"DataSource\"\":[\"" + dataSources + "],\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"ResultSetColumn\"\":\"");
				builder.AppendLine("chr(10)&\"    \"&\"[\"");
				builder.AppendLine("chr(10)");
				for (int columnIndex = 0; columnIndex < resultSet.gvs; columnIndex++)
				{
					builder.AppendLine("chr(10)&\"      \"&\"{\"");
					if (resultSet.gvo[columnIndex] != null) {
						builder.AppendLine("chr(10)&\"        \"&\"\"\"name\"\": \"\"" + resultSet.gvo[columnIndex].Trim() + "\"\",\"");
					} else {
						builder.AppendLine("chr(10)&\"        \"&\"\"\"name\"\": \"\"\"\",\"");
					}
					if (resultSet.gvp[columnIndex] != null) {
						builder.AppendLine("chr(10)&\"        \"&\"\"\"type\"\": \"\"" + resultSet.gvp[columnIndex].Trim() + "\"\"\"");
					} else {
						builder.AppendLine("chr(10)&\"        \"&\"\"\"type\"\": \"\"\"\"\"");
					}
					// Append rather than AppendLine, so the separating comma written below lands
					// on the same line as the closing brace.
					builder.Append("chr(10)&\"      \"&\"}\"");
					if (columnIndex + 1 < resultSet.gvs) {
						builder.AppendLine(",");
					} else {
						builder.AppendLine("");
					}
				}
				builder.AppendLine("chr(10)&\"    \"&\"]\"");
				builder.AppendLine("chr(10)");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"ResultSets\"\":\"");
				builder.AppendLine("chr(10)&\"    \"&\"[\"");
				for (int rowIndex = 0; rowIndex < resultSet.gvr; rowIndex++)
				{
					builder.AppendLine("chr(10)&\"      \"&\"{\"");
					for (int cellIndex = 0; cellIndex < resultSet.gvs; cellIndex++)
					{
						if (resultSet.gvq[rowIndex][cellIndex] == null) {
							// A null cell, like a DBNull cell, is written as the bare word null
							// after the column name.
							builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": null\"");
						} else {
							Type valueType = resultSet.gvq[rowIndex][cellIndex].GetType();
							if (valueType.Equals(typeof(String))) {
								builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"\"" + resultSet.gvq[rowIndex][cellIndex] + "\"\"\"");
                            }
							else if (valueType.Equals(typeof(DBNull))) {
								builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": null\"");
							} else if (valueType.Equals(typeof(Byte[]))) {
                                // For binary, boolean and numeric cells the literal is closed
                                // before the value, so the value is joined with & as bare text
                                // rather than quoted.
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"&" + Convert.ToBase64String((Byte[])resultSet.gvq[rowIndex][cellIndex]));
							} else if (valueType.Equals(typeof(Boolean))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"&" + resultSet.gvq[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(Int32))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"&" + resultSet.gvq[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(Int64))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"&" + resultSet.gvq[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(Decimal))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"&" + resultSet.gvq[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(Double))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"&" + resultSet.gvq[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(DateTime))) {
								try {
									// Dates use the same invariant pattern as the JSON export. If
									// conversion throws, the value's ToString text is written
									// instead.
									builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"\"" + Convert.ToDateTime(resultSet.gvq[rowIndex][cellIndex]).ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "\"\"\"");
								} catch {
                                    builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"\"" + resultSet.gvq[rowIndex][cellIndex] + "\"\"\"");
								}
							} else {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.gvo[cellIndex].Trim() + "\"\": \"\"" + resultSet.gvq[rowIndex][cellIndex] + "\"\"\"");
							}
						}
                        if ((cellIndex + 1) < resultSet.gvs) {
							builder.AppendLine(",");
                        } else {
                            builder.AppendLine("");
                        }
					}
                    // Append keeps the row separator on the same line as the row's closing brace.
                    // The last row gets a bare line break instead.
                    builder.Append("chr(10)&\"      \"&\"}\"");
                    if ((rowIndex + 1) < resultSet.gvr) {
                        builder.AppendLine(",");
                    } else {
                        builder.AppendLine("");
                    }
				}
				builder.AppendLine("chr(10)&\"    \"&\"]\"");
				builder.AppendLine("chr(10)&\"  \"&\"}\"");
				builder.AppendLine("chr(10)");
                builder.AppendLine("}");
            }
            // Same backward scan as in ExportJson: removes exactly one comma, the last one in the
            // buffer, before the closing brace is written.
            for (int position = builder.Length - 1; position > 0; position--)
			{
				if (builder[position].ToString().Equals(",") == true)
				{
					builder.Remove(position, 1);
					break;
				}
			}
			builder.AppendLine("}");
			return builder.ToString();
		}
	}

	class ExportSettings
	{
        private int retryCount = 1;
        public int RetryCount
        {
            get { return retryCount; }
            set { retryCount = value; }
        }

        private String host = "Message";
        public String Host
        {
            get { return host; }
            set { host = value; }
        }

        /// <summary>
        /// Set once, when the settings object is constructed, unless overwritten later.
        /// </summary>
        private DateTime createdUtc = DateTime.UtcNow;
        public DateTime CreatedUtc
        {
            get { return createdUtc; }
            set { createdUtc = value; }
        }

        private String databaseName = "";
        public String DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        private String userName = "";
        public String UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        private String credential = "Message";
        public String Credential
        {
            get { return credential; }
            set { credential = value; }
        }

        private String schemaName = "Message";
        public String SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        private String tableName = "";
        public String TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
        /// <summary>
        /// Defaults to Binary, matching the default response format on ServerRequest.
        /// </summary>
        private ResponseFormats format = ResponseFormats.Binary;
        public ResponseFormats Format
        {
            get { return format; }
            set { format = value; }
        }

        /// <summary>
        /// The three flags below default to true, so a new settings object starts enabled, verbose
        /// and secure.
        /// </summary>
        private Boolean isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        private Boolean isVerbose = true;
        public bool IsVerbose
        {
            get { return isVerbose; }
            set { isVerbose = value; }
        }

        private Boolean isSecure = true;
        public bool IsSecure
        {
            get { return isSecure; }
            set { isSecure = value; }
        }

        private ArchiveHandle transport;
        public ArchiveHandle Transport
        {
            get { return transport; }
            set { transport = value; }
        }

        private String endpoint;
        public String Endpoint
        {
            get { return endpoint; }
            set { endpoint = value; }
        }
	}

    class ExportFactory
    {
    }
}
