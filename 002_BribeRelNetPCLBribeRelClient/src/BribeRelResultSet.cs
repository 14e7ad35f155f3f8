using System.Collections.Generic;

namespace BribeRel.Net.PCL.BribeRelClient
{
#region BribeRelResultSet CLASS
/// <summary>
/// Holds one statement's results. Every list starts empty, but the setters take any list, null
/// included, so a reader cannot count on a non-null list after an assignment.
/// </summary>
public class BribeRelResultSet
{
/// <summary>
/// Position counts from 1, in the order of statements in the command text.
/// </summary>
private int position;
public int Position{get{return position;}
set{position = value;}}
private string sqlText = "";
public string SQLText{get{return sqlText;}
set{sqlText = value;}}
private List<string> schemas = new List<string>();
public List<string> Schemas{get{return schemas;}
set{schemas = value;}}
private List<string> tables = new List<string>();
public List<string> Tables{get{return tables;}
set{tables = value;}}
private List<string> parameters = new List<string>();
public List<string> Parameters{get{return parameters;}
set{parameters = value;}}
private long processingTime;
/// <summary>
/// Time in milliseconds. It is filled in only when extended result sets are on.
/// </summary>
public long ProcessingTime{get{return processingTime;}
set{processingTime = value;}}
private List<string> columns = new List<string>();
public List<string> Columns{get{return columns;}
set{columns = value;}}
private List<string> dataTypes = new List<string>();
public List<string> DataTypes{get{return dataTypes;}
set{dataTypes = value;}}
private List<object[]> rows = new List<object[]>();
public List<object[]> Rows{get{return rows;}
set{rows = value;}}
/// <summary>
/// RowCount and ColumnCount are set apart from Rows and Columns; nothing in this class keeps them
/// equal to the list counts.
/// </summary>
private int rowCount;
public int RowCount{get{return rowCount;}
set{rowCount = value;}}
private int columnCount;
public int ColumnCount{get{return columnCount;}
set{columnCount = value;}}
private int rowsAffected;
public int RowsAffected{get{return rowsAffected;}
set{rowsAffected = value;}}
/// <summary>
/// Empty rather than null by default, so a set without an error can be tested by its length.
/// </summary>
private string errorMessage = string.Empty;
public string ErrorMessage{get{return errorMessage;}
set{errorMessage = value;}}
private List<string> requiredTerms = new List<string>();
public List<string> RequiredTerms{get{return requiredTerms;}
set{requiredTerms = value;}}
private List<string> forbiddenTerms = new List<string>();
public List<string> ForbiddenTerms{get{return forbiddenTerms;}
set{forbiddenTerms = value;}}
public BribeRelResultSet() {}
}
#endregion
}
