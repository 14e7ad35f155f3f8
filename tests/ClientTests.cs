using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BribeRel.Net.PCL.BribeRelClient;
using Xunit;

public class ClientTests
{
    private static BribeRelConnection Open(string root, string options = "")
    {
        // Options are appended after the root and must start with their own ';'.
        BribeRelConnection connection = new BribeRelConnection("Data Source=memory;Cache Root=" + root + options);
        connection.Open();
        return connection;
    }

    private static int NonQuery(BribeRelConnection connection, string sql)
    {
        return new BribeRelCommand(sql, connection).ExecuteNonQuery();
    }

    [Fact]
    public void ConnectionsWithOneCacheRootShareTheirTables()
    {
        BribeRelConnection first = Open("shop");
        NonQuery(first, "CREATE TABLE shelf(id INTEGER)");
        // second shares first's database because both use root "shop" and first is still open.
        // other, with a different root, has no shelf table.
        BribeRelConnection second = Open("shop");
        BribeRelConnection other = Open("elsewhere");

        Assert.Equal(0L, new BribeRelCommand("SELECT count(*) FROM shelf", second).ExecuteScalar());
        // xUnit's Assert.Throws<T> demands exactly type T, so this client must throw plain
        // Exception here, not a subclass.
        Assert.Throws<Exception>(() => NonQuery(other, "SELECT * FROM shelf"));

        first.Close();
        Assert.Equal(ConnectionState.Closed, first.State);
        second.Dispose();
        Assert.Equal(ConnectionState.Closed, second.State);
        other.Close();
    }

    [Fact]
    public void NonQueryBindsEachKindAndReturnsTheChangeCount()
    {
        using BribeRelConnection connection = Open("binds");
        NonQuery(connection, "CREATE TABLE item(a, b, c, d, e, f, g, h)");
        BribeRelCommand insert = new BribeRelCommand("INSERT INTO item VALUES (@a, ?, ?, ?, ?, ?, ?, ?)", connection);
        insert.Parameters.Add("@a", null);
        insert.Parameters.Add("b", "text");
        // SQLite keeps integers as 64 bits, so the int 7 and the bool true read back as 7L and 1L,
        // while the DateTime reads back as text.
        insert.Parameters.Add("c", 7);
        insert.Parameters.Add("d", 5000000000L);
        insert.Parameters.Add("e", 1.5);
        insert.Parameters.Add("f", new byte[] { 1, 2, 3 });
        insert.Parameters.Add("g", true);
        insert.Parameters.Add("h", new DateTime(2020, 1, 2));

        Assert.Equal(1, insert.ExecuteNonQuery());
        // The SELECT yields the one existing row twice, so two rows are inserted and item now
        // holds three.
        Assert.Equal(2, NonQuery(connection, "INSERT INTO item SELECT * FROM item UNION ALL SELECT * FROM item"));

        BribeRelDataReader reader = new BribeRelCommand("SELECT * FROM item LIMIT 1", connection).ExecuteReader();
        Assert.True(reader.Read());
        Assert.True(reader.IsDBNull(0));
        Assert.Equal("text", reader.GetString(1));
        Assert.Equal(7L, reader.GetValue(2));
        Assert.Equal(5000000000L, reader.GetInt64(3));
        Assert.Equal(1.5, reader.GetDouble(4));
        Assert.Equal(new byte[] { 1, 2, 3 }, reader.GetValue(5));
        Assert.Equal(1L, reader.GetValue(6));
        Assert.IsType<string>(reader.GetValue(7));
        byte[] chunk = new byte[2];
        Assert.Equal(2, reader.GetBytes(5, 0, chunk, 0, 2));
        // The blob {1, 2, 3} has only one byte left after offset 2. Asking for 2 therefore returns
        // 1 and puts 3 in chunk[0].
        Assert.Equal(1, reader.GetBytes(5, 2, chunk, 0, 2));
        Assert.Equal(3, chunk[0]);

        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        // Under a culture whose decimal separator is a comma, 1.5m + 1 must still give 2.5.
        // Decimal binding must not depend on the current culture.
        CultureInfo.CurrentCulture = comma;
        try
        {
            BribeRelCommand sum = new BribeRelCommand("SELECT @d + 1", connection);
            sum.Parameters.Add("@d", 1.5m);
            Assert.Equal(2.5, sum.ExecuteScalar());
        }
        finally
        {
            // Restored in finally so that a failed assertion does not leave the comma culture set
            // for other tests.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FileDatabasesOpenAgainAfterClose()
    {
        string file = Path.Combine(Path.GetTempPath(), "briberel-" + Guid.NewGuid().ToString("N") + ".db");
        // The file is created empty beforehand. After it is deleted below, Open must fail rather
        // than create it again.
        File.WriteAllBytes(file, Array.Empty<byte>());
        BribeRelConnection connection = new BribeRelConnection("Data Source=" + file + ";Cache Root=files");
        connection.Open();
        NonQuery(connection, "CREATE TABLE t(a)");
        connection.Close();
        connection.Open();
        Assert.Equal(0L, new BribeRelCommand("SELECT count(*) FROM t", connection).ExecuteScalar());
        connection.Close();
        File.Delete(file);

        Assert.Throws<Exception>(() => new BribeRelConnection("Data Source=" + file + ";Cache Root=files").Open());
    }

    [Fact]
    public void ScalarAndReaderGiveValuesNamesAndTypes()
    {
        using BribeRelConnection connection = Open("reader");
        NonQuery(connection, "CREATE TABLE fruit(id INTEGER PRIMARY KEY, name TEXT, price REAL, sold DATETIME)");
        NonQuery(connection, "INSERT INTO fruit(name, price, sold) VALUES ('apple', 1.5, '2020-01-02 03:04:05'), (NULL, 2, NULL)");

        Assert.Equal(2L, new BribeRelCommand("SELECT count(*) FROM fruit", connection).ExecuteScalar());
        Assert.Null(new BribeRelCommand("SELECT name FROM fruit WHERE id = 99", connection).ExecuteScalar());

        BribeRelDataReader reader = new BribeRelCommand("SELECT id, name, price, sold FROM fruit ORDER BY id", connection).ExecuteReader();
        Assert.Equal(4, reader.FieldCount);
        Assert.Equal("name", reader.GetName(1));
        // GetOrdinal ignores case ("PRICE" finds price), and an unknown name throws
        // ArgumentException.
        Assert.Equal(2, reader.GetOrdinal("PRICE"));
        Assert.Throws<ArgumentException>(() => reader.GetOrdinal("missing"));
        // The declared type REAL is reported in lower case. Field types can be read before the
        // first Read.
        Assert.Equal("real", reader.GetDataTypeName(2));
        Assert.Equal(typeof(long), reader.GetFieldType(0));
        Assert.True(reader.Read());
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), reader.GetDateTime(3));
        Assert.Equal("apple", reader["name"]);
        Assert.True(reader.Read());
        Assert.True(reader.IsDBNull(1));
        // A NULL cell in the TEXT column still reports string as its field type.
        Assert.Equal(typeof(string), reader.GetFieldType(1));
        Assert.False(reader.Read());
    }

    [Fact]
    public void NextResultDoesNotMoveTheRows()
    {
        using BribeRelConnection connection = Open("next");
        BribeRelDataReader reader = new BribeRelCommand("SELECT 1 UNION SELECT 2", connection).ExecuteReader();

        // A single SELECT has no second result set. NextResult returns false and leaves the first
        // set's rows readable.
        Assert.False(reader.NextResult());
        Assert.True(reader.Read());
        Assert.Equal(1L, reader.GetValue(0));
    }

    [Fact]
    public void ResultSetsRunEveryStatementAndReportExtendedDetails()
    {
        using BribeRelConnection connection = Open("sets", ";Multiple Active Result Sets=True;Extended Result Sets=True");
        NonQuery(connection, "CREATE TABLE fruit(id INTEGER PRIMARY KEY, name TEXT UNIQUE)");
        NonQuery(connection, "INSERT INTO fruit(name) VALUES ('apple'), ('pear')");
        BribeRelCommand command = new BribeRelCommand("SELECT id, name FROM fruit WHERE id > @min ORDER BY id; INSERT INTO fruit(name) VALUES ('apple'); SELECT count(*) FROM fruit", connection);
        command.Parameters.Add("@min", 0);

        // The statement that fails does not throw. Its set carries the error in ErrorMessage, and
        // the statements after it still run.
        BribeRelResultSet[] sets = command.ExecuteReader(true);

        Assert.Equal(3, sets.Length);
        // Positions start at 1. Each SQLText is that statement's own text, including its ';'.
        Assert.Equal(new[] { 1, 2, 3 }, sets.Select(s => s.Position));
        Assert.Equal("SELECT id, name FROM fruit WHERE id > @min ORDER BY id;", sets[0].SQLText);
        Assert.Equal(new[] { "@min" }, sets[0].Parameters);
        // The schema and table lists are those the statement read while it was prepared.
        Assert.Equal(new[] { "main" }, sets[0].Schemas);
        Assert.Equal(new[] { "fruit" }, sets[0].Tables);
        Assert.Equal(new[] { "id", "name" }, sets[0].Columns);
        Assert.Equal(2, sets[0].RowCount);
        Assert.Equal("pear", sets[0].Rows[1][1]);
        Assert.Contains("UNIQUE constraint failed", sets[1].ErrorMessage);
        // A count of 2 shows the failed duplicate insert added no row.
        Assert.Equal(2L, sets[2].Rows[0][0]);
    }

    [Fact]
    public void ScalarResultSetsHoldOneColumn()
    {
        using BribeRelConnection connection = Open("scalar", ";Multiple Active Result Sets=True");
        // ExecuteScalar(true) keeps only the first column of every row, so the second row is {3L},
        // not {3L, 4L}.
        BribeRelResultSet set = new BribeRelCommand("SELECT 1, 2 UNION SELECT 3, 4", connection).ExecuteScalar(true).Single();

        Assert.Equal(1, set.ColumnCount);
        Assert.Single(set.Columns);
        Assert.Equal(new object[] { 3L }, set.Rows[1]);
    }

    [Fact]
    public void NonQueryResultSetsKeepNoRows()
    {
        using BribeRelConnection connection = Open("nonquery", ";Multiple Active Result Sets=True");
        // ExecuteNonQuery(true) keeps no rows even for a SELECT.
        BribeRelResultSet[] sets = new BribeRelCommand("CREATE TABLE t(a); SELECT 1", connection).ExecuteNonQuery(true);

        Assert.Equal(2, sets.Length);
        Assert.All(sets, s => Assert.Empty(s.Rows));
        // A statement that succeeds reports an empty ErrorMessage, not null.
        Assert.Empty(new BribeRelCommand("SELECT * FROM t", connection).ExecuteNonQuery(true).Single().ErrorMessage);
    }

    [Fact]
    public void ResultSetsNeedMultipleActiveResultSets()
    {
        using BribeRelConnection connection = Open("nomars");

        // Without Multiple Active Result Sets=True, the result-set overloads throw.
        Assert.Throws<Exception>(() => new BribeRelCommand("SELECT 1", connection).ExecuteReader(true));
    }

    [Fact]
    public void ConnectionReportsRowIdsChangesAndLastError()
    {
        using BribeRelConnection connection = Open("counts");
        NonQuery(connection, "CREATE TABLE t(a)");
        NonQuery(connection, "INSERT INTO t VALUES (1), (2), (3)");
        BribeRelCommand command = new BribeRelCommand("DELETE FROM t WHERE a > 1", connection);
        command.ExecuteNonQuery();

        // The three-row insert leaves LastInsertRowId at 3, and the DELETE does not change it.
        Assert.Equal(3L, connection.LastInsertRowId);
        Assert.Equal(2, command.Changes());
        // 3 inserted plus 2 deleted gives 5. The CREATE TABLE adds no changes.
        Assert.Equal(5, connection.TotalChanges());
        Assert.Throws<Exception>(() => NonQuery(connection, "SELECT * FROM missing"));
        // command's own DELETE succeeded, yet it reports the later failure: the last error belongs
        // to the connection.
        Assert.Equal("no such table: missing", command.GetLastError());
    }

    [Fact]
    public void FailingStatementsThrowTheEngineMessage()
    {
        using BribeRelConnection connection = Open("errors");
        NonQuery(connection, "CREATE TABLE t(a UNIQUE)");
        NonQuery(connection, "INSERT INTO t VALUES (1)");

        Assert.Contains("syntax error", Assert.Throws<Exception>(() => NonQuery(connection, "SELEC 1")).Message);
        Assert.Contains("UNIQUE constraint failed: t.a", Assert.Throws<Exception>(() => NonQuery(connection, "INSERT INTO t VALUES (1)")).Message);
        Assert.Equal(ConnectionState.Open, connection.State);
    }

    [Fact]
    public void ConnectionStringsAreChecked()
    {
        // The constructor checks the string: a cache root holding '/' and a key without '=' are
        // both refused at once.
        Assert.Throws<InvalidOperationException>(() => new BribeRelConnection("Data Source=memory;Cache Root=a/b"));
        Assert.Throws<InvalidOperationException>(() => new BribeRelConnection("Data Source"));
        // A string without Cache Root passes construction, and the failure appears only when the
        // command runs.
        Assert.Throws<Exception>(() => new BribeRelCommand("SELECT 1", new BribeRelConnection("Data Source=memory")).ExecuteNonQuery());
    }
}
