/*
 * Reports the data sources this provider can list as a DataTable with five columns and exactly one
 * row. Column names and the text values come from calls on Module; the third column is typed bool
 * and is set to false.
 */
using System.Data;
using System.Data.Common;

namespace BribeRel.Net.BribeRelClient;

public sealed class BribeRelDataSourceEnumerator : DbDataSourceEnumerator
{
	public BribeRelDataSourceEnumerator()
	{
	}

	public override DataTable GetDataSources()
	{
		DataTable dataTable = new DataTable();
		dataTable.Columns.Add(new DataColumn(Module.ng<string>(910339832u), typeof(string)));
		dataTable.Columns.Add(new DataColumn(Module.nf<string>(3556177678u), typeof(string)));
		dataTable.Columns.Add(new DataColumn(Module.nh<string>(2065869264u), typeof(bool)));
		dataTable.Columns.Add(new DataColumn(Module.nf<string>(4061983345u), typeof(string)));
		dataTable.Columns.Add(new DataColumn(Module.ng<string>(485742300u), typeof(string)));
		// The row's values are set by column index, so their order must match the order in which
		// the columns were added above.
		DataRow dataRow = dataTable.NewRow();
		dataRow[0] = Module.ne<string>(2671927208u);
		dataRow[1] = Module.ni<string>(1112858697u);
		dataRow[2] = false;
		dataRow[3] = Module.ne<string>(3808529518u);
		dataRow[4] = Module.nf<string>(1777880514u);
		dataTable.Rows.Add(dataRow);
		return dataTable;
	}
}
