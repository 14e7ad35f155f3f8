using System.Data;
using System.Data.Common;

namespace BribeRel.Net.BribeRelClient;

/// <summary>
/// A command parameter; Update fills its Value from SourceColumn.
/// </summary>
public class BribeRelParameter : DbParameter
{
	public BribeRelParameter()
	{
	}

	public BribeRelParameter(string parameterName, string sourceColumn)
	{
		ParameterName = parameterName;
		SourceColumn = sourceColumn;
	}

	/// <summary>
	/// DbType defaults to Object, and ResetDbType restores that. BribeRelCommand passes on only the
	/// name and Value.
	/// </summary>
	public override DbType DbType { get; set; } = DbType.Object;

	/// <summary>
	/// Only input parameters are declared by default; nothing copies values back into Value.
	/// </summary>
	public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

	public override bool IsNullable { get; set; }

	public override string ParameterName { get; set; }

	public override int Size { get; set; }

	public override string SourceColumn { get; set; }

	public override bool SourceColumnNullMapping { get; set; }

	public override object Value { get; set; }

	public override void ResetDbType()
	{
		DbType = DbType.Object;
	}
}
