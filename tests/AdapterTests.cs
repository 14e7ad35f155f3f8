using System.Collections.Generic;
using System.Data;
using System.Linq;
using BribeRel.Net.BribeRelClient;
using Xunit;

public class AdapterTests
{
	private static BribeRelConnection Open(string root)
	{
		// Each test uses its own cache root so that the shared in-memory databases of different
		// tests never meet.
		BribeRelConnection connection = new BribeRelConnection("Data Source=memory;Cache Root=" + root);
		connection.Open();
		BribeRelCommand setup = new BribeRelCommand("CREATE TABLE fruit(id INTEGER PRIMARY KEY, name TEXT, price REAL); INSERT INTO fruit(name, price) VALUES ('apple', 1.5), ('pear', 2), ('plum', 3)", connection);
		setup.ExecuteNonQuery();
		return connection;
	}

	private static BribeRelCommand Command(string sql, BribeRelConnection connection, params string[] columns)
	{
		BribeRelCommand command = new BribeRelCommand(sql, connection);
		foreach (string column in columns)
		{
			command.Parameters.Add(new BribeRelParameter("@" + column, column));
		}
		return command;
	}

	[Fact]
	public void FillReadsRowsNamesAndTypes()
	{
		using BribeRelConnection connection = Open("fill");
		DataSet data = new DataSet();

		Assert.Equal(3, new BribeRelDataAdapter("SELECT id, name, price FROM fruit ORDER BY id", connection).Fill(data));
		DataTable table = data.Tables[0];
		Assert.Equal(new[] { "id", "name", "price" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
		// INTEGER, TEXT and REAL columns come back as long, string and double. The 2 inserted for
		// pear is read as 2.0 because of the REAL column.
		Assert.Equal(new[] { typeof(long), typeof(string), typeof(double) }, table.Columns.Cast<DataColumn>().Select(c => c.DataType));
		Assert.Equal(new object[] { 2L, "pear", 2.0 }, table.Rows[1].ItemArray);

		DataTable byString = new DataTable();
		// This adapter opens its own connection from the string. It finds the fruit table only
		// because the connection above, with the same root "fill", is still open and keeps the
		// shared memory database alive.
		Assert.Equal(3, new BribeRelDataAdapter("SELECT NULL AS empty, name FROM fruit", "Data Source=memory;Cache Root=fill").Fill(byString));
		Assert.True(byString.Rows[0].IsNull(0));
	}

	[Fact]
	public void UpdateWritesChangesAndRaisesRowEvents()
	{
		using BribeRelConnection connection = Open("update");
		BribeRelDataAdapter adapter = new BribeRelDataAdapter("SELECT id, name, price FROM fruit ORDER BY id", connection);
		adapter.InsertCommand = Command("INSERT INTO fruit(name, price) VALUES (@name, @price)", connection, "name", "price");
		adapter.UpdateCommand = Command("UPDATE fruit SET price = @price WHERE id = @id", connection, "price", "id");
		adapter.DeleteCommand = Command("DELETE FROM fruit WHERE id = @id", connection, "id");
		List<string> events = new List<string>();
		adapter.RowUpdating += (sender, e) =>
		{
			events.Add("updating " + e.StatementType + " " + e.GetType().Name);
			// Skipping the row with id 3 gives it no RowUpdated event and does not count it, so
			// Update returns 3, not 4, and plum stays stored.
			if (e.StatementType == StatementType.Delete && (long)e.Row["id", DataRowVersion.Original] == 3)
			{
				e.Status = UpdateStatus.SkipCurrentRow;
			}
		};
		adapter.RowUpdated += (sender, e) => events.Add("updated " + e.StatementType + " " + e.RecordsAffected + " " + e.GetType().Name);
		DataTable table = new DataTable();
		adapter.Fill(table);
		table.Rows[0]["price"] = 9.5;
		table.Rows[1].Delete();
		table.Rows[2].Delete();
		// The insert command leaves id out, so SQLite gives kiwi rowid 4: plum's 3 is still the
		// largest.
		table.Rows.Add(null, "kiwi", 4.0);

		Assert.Equal(3, adapter.Update(table));

		// Events follow the table's row order: the edited row 0, the deleted rows 1 and 2, then
		// the added row.
		Assert.Equal(new[]
		{
			"updating Update BribeRelRowUpdatingEventArgs", "updated Update 1 BribeRelRowUpdatedEventArgs",
			"updating Delete BribeRelRowUpdatingEventArgs", "updated Delete 1 BribeRelRowUpdatedEventArgs",
			"updating Delete BribeRelRowUpdatingEventArgs",
			"updating Insert BribeRelRowUpdatingEventArgs", "updated Insert 1 BribeRelRowUpdatedEventArgs",
		}, events);
		DataTable stored = new DataTable();
		new BribeRelDataAdapter("SELECT id, name, price FROM fruit ORDER BY id", connection).Fill(stored);
		Assert.Equal(new[] { "1 apple 9.5", "3 plum 3", "4 kiwi 4" }, stored.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
	}

	[Fact]
	public void UpdateOfARowThatIsGoneIsAConcurrencyError()
	{
		using BribeRelConnection connection = Open("gone");
		BribeRelDataAdapter adapter = new BribeRelDataAdapter("SELECT id, price FROM fruit", connection);
		adapter.UpdateCommand = Command("UPDATE fruit SET price = @price WHERE id = @id", connection, "price", "id");
		DataTable table = new DataTable();
		adapter.Fill(table);
		// With every row gone, the UPDATE affects 0 rows. The adapter treats a zero count as a
		// concurrency violation, not as success.
		new BribeRelCommand("DELETE FROM fruit", connection).ExecuteNonQuery();
		table.Rows[0]["price"] = 1.0;

		Assert.Throws<DBConcurrencyException>(() => adapter.Update(table));
	}

	[Fact]
	public void EnumeratorReturnsItsOneRow()
	{
		DataTable sources = new BribeRelDataSourceEnumerator().GetDataSources();

		Assert.Equal(new[] { "910339832", "3556177678", "2065869264", "4061983345", "485742300" }, sources.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
		Assert.Equal(new object[] { "2671927208", "1112858697", false, "3808529518", "1777880514" }, sources.Rows.Cast<DataRow>().Single().ItemArray);
	}

	[Fact]
	public void FailingStatementsThrowBribeRelExceptions()
	{
		using BribeRelConnection connection = Open("failing");

		BribeRelException fill = Assert.Throws<BribeRelExecutionException>(() => new BribeRelDataAdapter("SELECT * FROM missing", connection).Fill(new DataSet()));
		Assert.Equal("no such table: missing", fill.Message);
		// The CREATE runs, then the second (1) of the INSERT breaks the UNIQUE rule, and that
		// surfaces as an execution exception.
		Assert.Contains("UNIQUE constraint failed", Assert.Throws<BribeRelExecutionException>(() => new BribeRelCommand("CREATE TABLE once(a UNIQUE); INSERT INTO once VALUES (1), (1)", connection).ExecuteNonQuery()).Message);
		// '/' is not allowed in a folder name, so this cache root is refused. Here the refusal
		// comes at Open, as a BribeRelExecutionException.
		Assert.Throws<BribeRelExecutionException>(() => new BribeRelConnection("Data Source=memory;Cache Root=a/b").Open());
	}
}
