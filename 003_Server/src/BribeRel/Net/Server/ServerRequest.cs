/*
 * Holds request and export settings as plain property bags, and turns a list of BribeRelResultSet
 * objects into XML, JSON or a chr(10)-joined script text. The three export methods share no state.
 * Each fills its own StringBuilder per result set: first the header fields, then the Schemas,
 * Tables and Parameters lists, then column names and types up to ColumnCount, then data rows up to
 * RowCount by ColumnCount. Two private helpers escape text for the XML and JSON layouts.
 * ServerRequest and ExportSettings hold only fields with defaults and carry no logic.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Security;
using System.Text.Json;
using System.Xml;

namespace BribeRel.Net.Server
{
	/// <summary>
	/// Holds the fields of one request with no checks. Sequence starts at 1, UserName at an empty
	/// string and ResponseFormat at Binary. The other string and list fields start null, and the
	/// flags start false.
	/// </summary>
	class ServerRequest
	{
        private long sequence = 1;
        public long Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }
        private ServerCommandTokens token;
        public ServerCommandTokens Token
        {
            get { return token; }
            set { token = value; }
        }

        private string databaseName;
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        private string userName = "";
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        private bool useObjectCache;
        public bool UseObjectCache
        {
            get { return useObjectCache; }
            set { useObjectCache = value; }
        }

        private bool skipQueryCache;
        public bool SkipQueryCache
        {
            get { return skipQueryCache; }
            set { skipQueryCache = value; }
        }

        private ResponseFormats responseFormat = ResponseFormats.Binary;
        public ResponseFormats ResponseFormat
        {
            get { return responseFormat; }
            set { responseFormat = value; }
        }

        private string commandText;
        public string CommandText
        {
            get { return commandText; }
            set { commandText = value; }
        }

        /// <summary>
        /// Starts null, and no code here creates the list, so it must be set before anyone reads
        /// its entries.
        /// </summary>
        private List<Object> parameters;
        public List<Object> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        private bool returnAllResultSets;
        public bool ReturnAllResultSets
        {
            get { return returnAllResultSets; }
            set { returnAllResultSets = value; }
        }

        private bool keepStatements;
        public bool KeepStatements
        {
            get { return keepStatements; }
            set { keepStatements = value; }
        }

        private string message;
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
	}

	/// <summary>
	/// Turns a list of result sets into text in one of three layouts. RowCount is the row count and ColumnCount
	/// the column count, and every row in Rows must hold at least ColumnCount cells. An empty list gives
	/// only the opening and closing wrapper text.
	/// </summary>
	class ResultSetExporter
	{
		/// <summary>
		/// Builds the whole document in one StringBuilder: a fixed root and wrapper, then one mR
		/// element per result set with header fields, three name lists, column descriptors and data
		/// rows. Position, ProcessingTime and the three counts are appended as their ToString text,
		/// not escaped.
		/// </summary>
		public String ExportXml(List<BribeRelResultSet> resultSets)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("<briberelXml>");
			builder.AppendLine("  <m aXML='h2'>");
			foreach (BribeRelResultSet resultSet in resultSets)
			{
				builder.AppendLine("  <mR>");
				// Each single quote in the SQL text is changed to a double quote before Xml
				// escapes it, so a ' in the text ends up as &quot; in the output.
				String message = String.Empty;
				// The empty catch leaves message as an empty string when SQLText is null.
				try {message = resultSet.SQLText.Replace("'","\"");} catch {}
				// Xml calls ToString on its argument, so ErrorMessage must be non-null here;
				// message is already non-null from the step above.
				builder.AppendLine("<ID>" + Xml(resultSet.ErrorMessage) + "</ID>");
				builder.AppendLine("<mID>" + resultSet.Position + "</mID>");
				builder.AppendLine("<TA>" + Xml(message) + "</TA>");
				builder.AppendLine("<mC>" + resultSet.ProcessingTime + "</mC>");
				// RowsAffected, RowCount and ColumnCount share the ma tag, so only their order
				// tells them apart.
				builder.AppendLine("  <ma>"+ resultSet.RowsAffected + "</ma>");
				builder.AppendLine("  <ma>" + resultSet.RowCount + "</ma>");
				builder.AppendLine("  <ma>" + resultSet.ColumnCount + "</ma>");
				builder.AppendLine("    <S>");
				// A null Schemas entry becomes an empty m element, so the element count still
				// matches the list count; the Tables and Parameters loops below follow the same
				// rule.
				for (int sourceIndex = 0; sourceIndex < resultSet.Schemas.Count; sourceIndex++)
				{
					if (resultSet.Schemas[sourceIndex] != null) {
						builder.AppendLine("      <m>" + Xml(resultSet.Schemas[sourceIndex].Trim()) + "</m>");
					} else {
                        builder.AppendLine("      <m />");
					}
				}
				builder.AppendLine("    </S>");
				builder.AppendLine("    <TI>");
				// The wrapper and each item both use the TI tag, so a reader tells them apart only
				// by nesting depth.
				for (int targetIndex = 0; targetIndex < resultSet.Tables.Count; targetIndex++)
				{
					if (resultSet.Tables[targetIndex] != null) {
						builder.AppendLine("      <TI>" + Xml(resultSet.Tables[targetIndex].Trim()) + "</TI>");
					} else {
                        builder.AppendLine("      <TI />");
					}
				}
				builder.AppendLine("    </TI>");
				builder.AppendLine("    <r>");
				for (int dataSourceIndex = 0; dataSourceIndex < resultSet.Parameters.Count; dataSourceIndex++)
				{
					if (resultSet.Parameters[dataSourceIndex] != null) {
						builder.AppendLine("      <mT>" + Xml(resultSet.Parameters[dataSourceIndex].Trim()) + "</mT>");
					} else {
                        builder.AppendLine("      <mT />");
					}
				}
				builder.AppendLine("    </r>");
				builder.AppendLine("    <l>");
				// The column and cell loops are bounded by ColumnCount, not by list counts. Both Columns and
				// DataTypes must hold at least ColumnCount entries, or indexing throws.
				for (int columnIndex = 0; columnIndex < resultSet.ColumnCount; columnIndex++)
				{
					// A column with a type writes RD and then mf on one line, a column without a
					// type writes only mf, and one with neither writes an empty m element.
					if (resultSet.DataTypes[columnIndex] != null) {
						builder.AppendLine("      <RD>" + Xml(resultSet.DataTypes[columnIndex].Trim()) + "</RD><mf>" + Xml(resultSet.Columns[columnIndex].Trim()) + "</mf>");
					} else if (resultSet.Columns[columnIndex] != null) {
						builder.AppendLine("      <mf>" + Xml(resultSet.Columns[columnIndex].Trim()) + "</mf>");
					} else {
						builder.AppendLine("      <m />");
					}
				}
				builder.AppendLine("    </l>");
				builder.AppendLine("    <mD>");
				// The try covers all rows, so an exception in any cell ends row output for this
				// result set. Rows already appended stay in the buffer, and writing goes on with
				// the closing mD tag.
				try
				{
					for (int rowIndex = 0; rowIndex < resultSet.RowCount; rowIndex++)
					{
						builder.AppendLine("      <D>");
						for (int cellIndex = 0; cellIndex < resultSet.ColumnCount; cellIndex++)
						{
							// Each cell is an element named by its column, encoded as an XML name.
							string cellName = XmlConvert.EncodeLocalName(resultSet.Columns[cellIndex].Trim());
							// EncodeLocalName turns characters not allowed in an XML name into
							// _xHHHH_ sequences, so a column named order id becomes
							// order_x0020_id. A null cell writes a self-closing element with no
							// ISNULL attribute.
							if (resultSet.Rows[rowIndex][cellIndex] == null) {
								builder.AppendLine("        <"+ cellName +" />");
							} else if (resultSet.Rows[rowIndex][cellIndex].GetType().Name == "Byte[]") {
								builder.AppendLine("        <"+ cellName + " ISNULL='False' TYPE='System.Byte[]'>" + Convert.ToBase64String((Byte[])resultSet.Rows[rowIndex][cellIndex]) + "</" + cellName + ">");
							} else {
								// Other values go through ToString and then XML escaping, so
								// numbers and dates appear in the current culture's format.
								builder.AppendLine("        <"+ cellName +" ISNULL='False'>"+ Xml(resultSet.Rows[rowIndex][cellIndex]) + "</" + cellName + ">");
							}
						}
						builder.AppendLine("      </D>");
					}
				}
				catch {}
				builder.AppendLine("    </mD>");
				builder.AppendLine("  </mR>");
			}
			builder.AppendLine("  </m>");
            builder.AppendLine("</briberelXml>");
			return builder.ToString();
		}

		/// <summary>
		/// Produces a JSON array with one object per result set. Each list is built as a separate
		/// string with commas only between entries. Every object is followed by a comma, and the
		/// scan at the end removes the one after the last object.
		/// </summary>
		public String ExportJson(List<BribeRelResultSet> resultSets)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("[");
			foreach (BribeRelResultSet resultSet in resultSets)
			{
                builder.AppendLine("  {");
                String message = String.Empty;
                // The message is written as a JSON string with its quotes and control characters
                // escaped.
                try { message = resultSet.SQLText; } catch{}
                // Json returns a quoted, escaped string, or the bare literal null when its
                // argument is null, so id and message need no quotes of their own here.
                builder.AppendLine("    \"id\": " + Json(resultSet.ErrorMessage) + ",");
				// Position is appended bare, as a JSON number.
				builder.AppendLine("    \"index\": " + resultSet.Position + ",");
				builder.AppendLine("    \"message\": " + Json(message) + ",");
				// ProcessingTime and RowsAffected are wrapped in quotes without escaping, so the
				// exception and stackTrace keys carry strings, while rowCount and columnCount stay
				// bare numbers.
				builder.AppendLine("    \"exception\": \"" + resultSet.ProcessingTime + "\",");
				builder.AppendLine("    \"stackTrace\": \"" + resultSet.RowsAffected + "\",");
				builder.AppendLine("    \"rowCount\": " + resultSet.RowCount + ",");
				builder.AppendLine("    \"columnCount\": " + resultSet.ColumnCount + ",");
				String sources = String.Empty;
				for (int sourceIndex = 0; sourceIndex < resultSet.Schemas.Count; sourceIndex++)
				{
					if (resultSet.Schemas[sourceIndex] != null) {
						sources = sources + Json(resultSet.Schemas[sourceIndex].Trim());
                    } else {
						sources = sources + "\"\"";
					}
					// A null entry is written as an empty string, so each comma stands between
					// two entries.
					if (sourceIndex + 1 < resultSet.Schemas.Count) {
						sources = sources + ",";
					}
				}
				builder.AppendLine("    \"Source\":[" + sources +"],");
				String targets = String.Empty;
				for (int targetIndex = 0; targetIndex < resultSet.Tables.Count; targetIndex++)
				{
					if (resultSet.Tables[targetIndex] != null) {
						targets = targets + Json(resultSet.Tables[targetIndex].Trim());
					} else {
						targets = targets + "\"\"";
					}
					if (targetIndex + 1 < resultSet.Tables.Count) {
						targets = targets + ",";
					}
				}
				builder.AppendLine("    \"Target\":[" + targets +"],");
				String dataSources = String.Empty;
				for (int dataSourceIndex = 0; dataSourceIndex < resultSet.Parameters.Count; dataSourceIndex++)
				{
					if (resultSet.Parameters[dataSourceIndex] != null) {
						dataSources = dataSources + Json(resultSet.Parameters[dataSourceIndex].Trim());
                    } else {
						dataSources = dataSources + "\"\"";
					}
					if (dataSourceIndex + 1 < resultSet.Parameters.Count) {
						dataSources = dataSources + ",";
					}
				}
				builder.AppendLine("    \"DataSource\":[" + dataSources +"],");
				String columns = String.Empty;
				// The loop runs to ColumnCount, so Columns must hold at least that many entries;
				// an empty string takes the place of a null name to keep positions lined up with
				// the type and row arrays.
				for (int columnIndex = 0; columnIndex < resultSet.ColumnCount; columnIndex++)
				{
					if (resultSet.Columns[columnIndex] != null) {
						columns = columns + Json(resultSet.Columns[columnIndex].Trim());
                    }
                    else {
                        columns = columns + "\"\""; //must have empty strings
                    }
                    if (columnIndex + 1 < resultSet.ColumnCount) {
						columns = columns + ",";
					}
				}
				builder.AppendLine("    \"ResultSetColumn\":[" + columns +"],");
				String columnTypes = String.Empty;
				for (int typeIndex = 0; typeIndex < resultSet.ColumnCount; typeIndex++)
				{
					// The catch covers a DataTypes list shorter than ColumnCount. It writes an empty string so
					// the type array always has as many entries as the column array.
					try {
                        if (resultSet.DataTypes[typeIndex] != null) {
                            columnTypes = columnTypes + Json(resultSet.DataTypes[typeIndex].Trim());
                    }
                        else {
                            columnTypes = columnTypes + "\"\"";
                        }
                    } catch {columnTypes = columnTypes + "\"\"";}
					if (typeIndex + 1 < resultSet.ColumnCount) {
						columnTypes = columnTypes + ",";
                    }
				}
				builder.AppendLine("    \"ResultSetColumnType\":[" + columnTypes +"],");
				String rows = String.Empty;
				// Each row becomes an inner array of ColumnCount values in column order; for
				// example, a row holding 5, x and null gives [5,"x",null].
				for (int rowIndex = 0; rowIndex < resultSet.RowCount; rowIndex++)
				{
					rows = rows + "[";
					for (int cellIndex = 0; cellIndex < resultSet.ColumnCount; cellIndex++)
					{
						// A null reference and a DBNull value both become the JSON literal null.
						if (resultSet.Rows[rowIndex][cellIndex] == null) {
							rows = rows + "null";
						} else {
							// Types are matched exactly with Equals, so a type that is not listed
							// goes to the final quoted ToString branch.
							Type valueType = resultSet.Rows[rowIndex][cellIndex].GetType();
							if (valueType.Equals(typeof(String))) {
								rows = rows + Json(resultSet.Rows[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(DBNull))) {
								rows = rows + "null";
							} else if (valueType.Equals(typeof(Byte[]))) {
								// Base64 text needs no escaping, because its alphabet has no quote
								// or backslash.
								rows = rows + "\"" + Convert.ToBase64String((Byte[])resultSet.Rows[rowIndex][cellIndex]) + "\"";
							} else if (valueType.Equals(typeof(Boolean))) {
								// Boolean.ToString gives True or False, which is lowered to the
								// JSON literals true and false.
								rows = rows + resultSet.Rows[rowIndex][cellIndex].ToString().ToLowerInvariant();
							} else if (valueType.Equals(typeof(Int32))) {
								// Int32 and Int64 values are appended bare, as JSON numbers.
								rows = rows + resultSet.Rows[rowIndex][cellIndex];
							} else if (valueType.Equals(typeof(Int64))) {
								rows = rows + resultSet.Rows[rowIndex][cellIndex];
							} else if (valueType.Equals(typeof(Decimal))) {
								Decimal decimalValue;
								// The value is round-tripped through ToString and TryParse, both
								// in the current culture. If parsing fails, decimalValue stays 0
								// and a 0 is written, in the invariant format JSON reads.
								Decimal.TryParse(resultSet.Rows[rowIndex][cellIndex].ToString(), out decimalValue);
								rows = rows + decimalValue.ToString(CultureInfo.InvariantCulture);
							} else if (valueType.Equals(typeof(Double))) {
								Double doubleValue;
								// As with Decimal, a failed parse leaves 0. The output uses the
								// invariant number format JSON reads.
								Double.TryParse(resultSet.Rows[rowIndex][cellIndex].ToString(), out doubleValue);
								// The R format gives text that parses back to the same double.
								rows = rows + doubleValue.ToString("R", CultureInfo.InvariantCulture);
							} else if (valueType.Equals(typeof(DateTime))) {
								// The format writes an abbreviated day name, a two-digit day, an
								// abbreviated month name, a four-digit year and 24-hour time with
								// no zone, using invariant English names. If the conversion
								// throws, the raw ToString text is quoted instead, without
								// escaping.
								try {
                                    rows = rows + "\"" + Convert.ToDateTime(resultSet.Rows[rowIndex][cellIndex]).ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "\"";
								} catch {
                                    rows = rows + "\"" + resultSet.Rows[rowIndex][cellIndex] + "\"";
								}
							} else {
								// Any type not matched above, a Char among them, is written as its
								// quoted ToString text.
								rows = rows + Json(resultSet.Rows[rowIndex][cellIndex]);
							}
						}
						// Commas go only between cells and between rows, so a ColumnCount of zero
						// gives an empty inner array per row, and a RowCount of zero gives
						// "ResultSets":[].
						if ((cellIndex + 1) < resultSet.ColumnCount) {
							rows = rows + ",";
						}
					}
					rows = rows + "]";
					if ((rowIndex + 1) < resultSet.RowCount) {
						rows = rows + ",";
					}
				}
				builder.AppendLine("    \"ResultSets\":[" + rows +"]");
				// Every object ends with a comma here; the scan below removes the comma after the
				// last object.
				builder.AppendLine("  },");
			}
            // Scans back from the end and deletes only the last comma found in the whole buffer,
            // then stops: the one after the last result set.
            for (int position = builder.Length - 1; position > 0; position--)
			{
                // With an empty list no comma exists, so nothing is removed and the result is just
                // [ and ] on separate lines. Index 0 holds [ and is never checked.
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
		/// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with their XML entities. The
		/// argument must not be null, because ToString is called on it.
		/// </summary>
		private static string Xml(object value)
		{
			return SecurityElement.Escape(value.ToString());
		}

		private static string Json(object value)
		{
			return JsonSerializer.Serialize(value == null ? null : value.ToString());
		}

		/// <summary>
		/// Writes the result sets as lines of a string expression that joins chr(10) line feeds
		/// with &amp; to double-quoted literals, in which a doubled quote stands for one quote.
		/// Read as a whole, the literals spell out indented JSON-like text. Values are inserted as
		/// raw text, and only the message has its quotes doubled.
		/// </summary>
		public String ExportSqlScript(List<BribeRelResultSet> resultSets)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("{");
            // Each line starts with chr(10)& and an indent literal, followed by the literal that
            // holds the text for that line.
            builder.AppendLine("chr(10)&\"  \"&\"{\"");
			foreach (BribeRelResultSet resultSet in resultSets)
			{
				builder.AppendLine("{");
				builder.AppendLine("chr(10)");
                String message = String.Empty;
				// Each quote is doubled, so it stays inside the literal.
				try {message = resultSet.SQLText.Replace("\"","\"\"");} catch {}
                // ErrorMessage is inserted between doubled quotes as it stands, without the quote
                // doubling that message gets.
                builder.AppendLine("chr(10)&\"    \"&\"\"\"id\"\": \"\"" + resultSet.ErrorMessage + "\"\",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"index\"\": " + resultSet.Position + ",\"");
                builder.AppendLine("chr(10)&\"    \"&\"\"\"message\"\": \"\"" + message + "\"\",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"exception\"\": \"\"" + resultSet.ProcessingTime + "\"\",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"stackTrace\"\": \"\"" + resultSet.RowsAffected + "\"\",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"rowCount\"\": " + resultSet.RowCount + ",\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"columnCount\"\": " + resultSet.ColumnCount + ",\"");
				String sources = String.Empty;
				// A null entry adds no text, but its separator is still written, so Schemas of a,
				// null, b give ""a"", , ""b"". The Tables and Parameters loops below work the same
				// way.
				for (int sourceIndex = 0; sourceIndex < resultSet.Schemas.Count; sourceIndex++)
				{
					if (resultSet.Schemas[sourceIndex] != null) {
                        sources = sources + "\"\"" + resultSet.Schemas[sourceIndex].Trim() + "\"\"";
					}
					if (sourceIndex + 1 < resultSet.Schemas.Count) {
						sources = sources + ", ";
					}
				}
                builder.AppendLine("chr(10)&\"    \"&\"\"\"Source\"\":[\"" + sources + "],\"");
				String targets = String.Empty;
				for (int targetIndex = 0; targetIndex < resultSet.Tables.Count; targetIndex++)
				{
					if (resultSet.Tables[targetIndex] != null) {
						targets = targets + "\"\"" + resultSet.Tables[targetIndex].Trim() + "\"\"";
					}
					if (targetIndex + 1 < resultSet.Tables.Count) {
						targets = targets + ", ";
					}
				}
				builder.AppendLine("chr(10)&\"    \"&\"\"\"Target\"\":[\"" + targets + "],\"");
				String dataSources = String.Empty;
				for (int dataSourceIndex = 0; dataSourceIndex < resultSet.Parameters.Count; dataSourceIndex++)
				{
					if (resultSet.Parameters[dataSourceIndex] != null) {
						dataSources = dataSources + "\"\"" + resultSet.Parameters[dataSourceIndex].Trim() + "\"\"";
					}
					if (dataSourceIndex + 1 < resultSet.Parameters.Count) {
						dataSources = dataSources + ", ";
					}
				}
				builder.AppendLine("chr(10)&\"    \"&\"\"\"DataSource\"\":[\"" + dataSources + "],\"");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"ResultSetColumn\"\":\"");
				builder.AppendLine("chr(10)&\"    \"&\"[\"");
				builder.AppendLine("chr(10)");
				// Each column becomes an object with a name and a type; a null name or type is
				// written as an empty quoted string. Columns and DataTypes must each hold at least
				// ColumnCount entries.
				for (int columnIndex = 0; columnIndex < resultSet.ColumnCount; columnIndex++)
				{
					builder.AppendLine("chr(10)&\"      \"&\"{\"");
					if (resultSet.Columns[columnIndex] != null) {
						builder.AppendLine("chr(10)&\"        \"&\"\"\"name\"\": \"\"" + resultSet.Columns[columnIndex].Trim() + "\"\",\"");
					} else {
						builder.AppendLine("chr(10)&\"        \"&\"\"\"name\"\": \"\"\"\",\"");
					}
					if (resultSet.DataTypes[columnIndex] != null) {
						builder.AppendLine("chr(10)&\"        \"&\"\"\"type\"\": \"\"" + resultSet.DataTypes[columnIndex].Trim() + "\"\"\"");
					} else {
						builder.AppendLine("chr(10)&\"        \"&\"\"\"type\"\": \"\"\"\"\"");
					}
					// Append rather than AppendLine lets the comma that follows land on the same
					// line as the closing brace.
					builder.Append("chr(10)&\"      \"&\"}\"");
					if (columnIndex + 1 < resultSet.ColumnCount) {
						builder.AppendLine(",");
					} else {
						builder.AppendLine("");
					}
				}
				builder.AppendLine("chr(10)&\"    \"&\"]\"");
				builder.AppendLine("chr(10)");
				builder.AppendLine("chr(10)&\"    \"&\"\"\"ResultSets\"\":\"");
				builder.AppendLine("chr(10)&\"    \"&\"[\"");
				// Rows become objects keyed by column name rather than arrays; every Columns entry
				// up to ColumnCount must be non-null, because Trim is called on each.
				for (int rowIndex = 0; rowIndex < resultSet.RowCount; rowIndex++)
				{
					builder.AppendLine("chr(10)&\"      \"&\"{\"");
					for (int cellIndex = 0; cellIndex < resultSet.ColumnCount; cellIndex++)
					{
						if (resultSet.Rows[rowIndex][cellIndex] == null) {
							builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": null\"");
						} else {
							Type valueType = resultSet.Rows[rowIndex][cellIndex].GetType();
							if (valueType.Equals(typeof(String))) {
								builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"\"" + resultSet.Rows[rowIndex][cellIndex] + "\"\"\"");
                            }
							else if (valueType.Equals(typeof(DBNull))) {
								builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": null\"");
							} else if (valueType.Equals(typeof(Byte[]))) {
                                // For byte arrays, booleans and the numeric types, the literal is
                                // closed with "& and the value follows bare, so it joins the
                                // expression as its own ToString text.
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"&" + Convert.ToBase64String((Byte[])resultSet.Rows[rowIndex][cellIndex]));
							} else if (valueType.Equals(typeof(Boolean))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"&" + resultSet.Rows[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(Int32))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"&" + resultSet.Rows[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(Int64))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"&" + resultSet.Rows[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(Decimal))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"&" + resultSet.Rows[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(Double))) {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"&" + resultSet.Rows[rowIndex][cellIndex]);
							} else if (valueType.Equals(typeof(DateTime))) {
								try {
									// Uses the same date pattern as ExportJson, and falls back to
									// the raw ToString text if the conversion throws.
									builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"\"" + Convert.ToDateTime(resultSet.Rows[rowIndex][cellIndex]).ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "\"\"\"");
								} catch {
                                    builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"\"" + resultSet.Rows[rowIndex][cellIndex] + "\"\"\"");
								}
							} else {
                                builder.Append("chr(10)&\"        \"&\"\"\"" + resultSet.Columns[cellIndex].Trim() + "\"\": \"\"" + resultSet.Rows[rowIndex][cellIndex] + "\"\"\"");
							}
						}
                        if ((cellIndex + 1) < resultSet.ColumnCount) {
							builder.AppendLine(",");
                        } else {
                            builder.AppendLine("");
                        }
					}
                    builder.Append("chr(10)&\"      \"&\"}\"");
                    if ((rowIndex + 1) < resultSet.RowCount) {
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
            // Removes the last comma found when scanning back from the end, then stops; position 0
            // is never examined.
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

	/// <summary>
	/// Holds settings with defaults: RetryCount 1, Format Binary, all three flags true, and Host,
	/// Credential and SchemaName set to the text Message. DatabaseName, UserName and TableName
	/// start as empty strings, while Transport and Endpoint start null.
	/// </summary>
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
        /// The UTC time is taken when the object is constructed, unless the setter replaces it
        /// later.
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
        private ResponseFormats format = ResponseFormats.Binary;
        public ResponseFormats Format
        {
            get { return format; }
            set { format = value; }
        }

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

        private NativeDatabase.Database transport;
        public NativeDatabase.Database Transport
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
