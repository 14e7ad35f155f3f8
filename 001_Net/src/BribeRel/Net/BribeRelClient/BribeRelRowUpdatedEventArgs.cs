using System.Data;
using System.Data.Common;

namespace BribeRel.Net.BribeRelClient;

/// <summary>
/// Both handlers take the base event args, so the BribeRel-specific args types are received as
/// their base types.
/// </summary>
public delegate void BribeRelRowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);

public delegate void BribeRelRowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);

/// <summary>
/// Adds no members. Row, command, statement type and mapping all come from RowUpdatedEventArgs.
/// </summary>
public class BribeRelRowUpdatedEventArgs : RowUpdatedEventArgs
{
	public BribeRelRowUpdatedEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		: base(dataRow, command, statementType, tableMapping)
	{
	}
}

public class BribeRelRowUpdatingEventArgs : RowUpdatingEventArgs
{
	public BribeRelRowUpdatingEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		: base(dataRow, command, statementType, tableMapping)
	{
	}
}
