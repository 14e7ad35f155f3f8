using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;
using BribeRel.Net.PCL.BribeRelClient;
using Xunit;

/// <summary>
/// xUnit shares one fixture, and so one server and database, across these tests. Tables made here
/// persist between tests, so each test uses its own table and collection names.
/// </summary>
public class ServerTests : IClassFixture<ServerFixture>
{
    private const string Core = "803657955=core";
    /// <summary>
    /// Appended to Core, this makes ExecuteReader return one result set per statement. Without it
    /// only the last statement's set comes back, as the Binary check in
    /// AnswersAreWellFormedInEachFormat shows.
    /// </summary>
    private const string AllSets = ";3561110860=3436210089";
    private readonly ServerFixture server;

    public ServerTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// Even "Binary" answers are parsed here as a JSON array of result sets.
    /// </summary>
    private static BribeRelResultSet[] Sets(byte[] body)
    {
        return JsonSerializer.Deserialize<BribeRelResultSet[]>(body);
    }

    private static string Text(byte[] body)
    {
        return Encoding.UTF8.GetString(body);
    }

    [Fact]
    public void BasicRequestsAnswerThroughTheSocket()
    {
        using ServerClient client = new ServerClient(server.Port);

        Assert.Equal(new[] { "ServerVersion", "1.0.0.0", "JSON", "" }, client.Send("ServerVersion", "JSON").Header);
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), client.Send("Date", "Binary").Header[1]);
        Assert.Equal("XML", client.Send("ResponseFormat", "XML").Header[1]);
        Assert.Equal("Status=1", client.Send("Noop", "Binary").Header[1]);
    }

    [Fact]
    public void ClosedSessionsLeaveTheServerServing()
    {
        // A connection closed without sending anything must not stop the server from accepting the
        // next one.
        new ServerClient(server.Port).Dispose();
        using ServerClient first = new ServerClient(server.Port);
        first.Send("Noop", "Binary");
        first.Dispose();

        using ServerClient second = new ServerClient(server.Port);
        Assert.Equal("Noop", second.Send("Noop", "Binary").Header[0]);
    }

    [Fact]
    public void StartCreatesTheCoreSchema()
    {
        using ServerClient client = new ServerClient(server.Port);

        Assert.Equal("4", Sets(client.Send("ExecuteScalar", "Binary", Core, "SELECT count(*) FROM entity").Body)[0].Rows[0][0].ToString());
        Assert.DoesNotContain("InitializeSchema failed", server.Log);
    }

    [Fact]
    public void AuthenticateChecksTheKeyOfALoadedUser()
    {
        using ServerClient client = new ServerClient(server.Port);

        Assert.Equal("Authentication Success!", client.Send("Authenticate", "Binary").Header[1]);
        // A wrong key must also be recorded in the failed logins file under the server folder.
        Assert.Equal("Authentication Error!", client.SendAs(ServerFixture.User, "wrong", "Authenticate", "Binary", null).Header[1]);
        Assert.Contains("Incorrect Password", File.ReadAllText(Path.Combine(server.Folder, "data", "failed logins.txt")));
        Assert.Equal("Authentication Error!", client.SendAs("bob", ServerFixture.Key, "Authenticate", "Binary", null).Header[1]);
        Assert.Equal("Authentication Error!", client.SendAs("", "", "ServerVersion", "Binary", null).Header[1]);
        // The key comparison is case-sensitive: the upper-cased key is refused.
        Assert.Equal("Authentication Error!", client.SendAs(ServerFixture.User, ServerFixture.Key.ToUpperInvariant(), "ExecuteScalar", "Binary", null, Core, "SELECT 1").Header[1]);
    }

    [Fact]
    public void QueriesRunWithBindValues()
    {
        using ServerClient client = new ServerClient(server.Port);

        Assert.Empty(Sets(client.Send("ExecuteNonQuery", "Binary", Core, "CREATE TABLE fruit(id INTEGER PRIMARY KEY, name TEXT, price REAL)").Body)[0].ErrorMessage);
        // Two INSERTs with four bind values give a single result set reporting 1 row, yet the
        // count below shows both rows were written. The empty first value comes back as "" in the
        // reader output.
        BribeRelResultSet insert = Sets(client.Send("ExecuteNonQuery", "Binary", Core, "INSERT INTO fruit(name, price) VALUES (?, ?); INSERT INTO fruit(name, price) VALUES (?, ?)", "", "1.5", "pear", "2").Body).Single();
        Assert.Equal(1, insert.RowsAffected);
        Assert.Empty(insert.ErrorMessage);
        Assert.Equal("2", Sets(client.Send("ExecuteScalar", "Binary", Core, "SELECT count(*) FROM fruit").Body)[0].Rows[0][0].ToString());

        BribeRelResultSet[] sets = Sets(client.Send("ExecuteReader", "Binary", Core + AllSets, "SELECT name, price FROM fruit ORDER BY id; SELECT id FROM fruit WHERE name = ?", "pear").Body);

        Assert.Equal(2, sets.Length);
        Assert.Equal(new[] { "name", "price" }, sets[0].Columns);
        Assert.Equal(new[] { "[\"\",1.5]", "[\"pear\",2]" }, sets[0].Rows.Select(row => JsonSerializer.Serialize(row)));
        Assert.Equal("2", sets[1].Rows.Single()[0].ToString());
        // The log is written after the answer arrives, so this polls for up to 5000 ms instead of
        // checking once.
        Assert.True(SpinWait.SpinUntil(() => server.Log.Contains("1672568896" + Core), 5000));
    }

    [Fact]
    public void QueryErrorsComeBackInTheAnswer()
    {
        using ServerClient client = new ServerClient(server.Port);

        Assert.Contains("syntax error", Sets(client.Send("ExecuteReader", "Binary", Core, "SELEC 1").Body).Single().ErrorMessage);
        Assert.Contains("no such table: missing", Sets(client.Send("ExecuteScalar", "Binary", Core, "SELECT * FROM missing").Body).Single().ErrorMessage);
        // This is run twice on purpose: the second statement makes the later insert break the
        // UNIQUE constraint.
        client.Send("ExecuteNonQuery", "Binary", Core, "CREATE TABLE once(a UNIQUE); INSERT INTO once VALUES (1)");
        Assert.Contains("UNIQUE constraint failed", Sets(client.Send("ExecuteNonQuery", "Binary", Core, "INSERT INTO once VALUES (1)").Body).Single().ErrorMessage);

        (string[] header, byte[] body) = client.Send("ExecuteReader", "Binary", "803657955=elsewhere", "SELECT 1");
        Assert.Equal("2961743570", header[1]);
        Assert.Empty(Sets(body));
    }

    [Fact]
    public void AnswersAreWellFormedInEachFormat()
    {
        using ServerClient client = new ServerClient(server.Port);
        const string sql = "SELECT 'a<b & \"c\"' AS \"odd name\", x'00ff' AS data, 2.5 AS price, NULL AS empty; SELECT 1 AS one";

        XDocument xml = XDocument.Parse(Text(client.Send("ExecuteReader", "XML", Core + AllSets, sql).Body));
        // A column name with a space has to be encoded before it can be an XML element name.
        Assert.Equal("a<b & \"c\"", xml.Descendants(System.Xml.XmlConvert.EncodeLocalName("odd name")).Single().Value);
        // Blobs are sent as base64, so the bytes 00 FF read back as "AP8=".
        Assert.Equal("AP8=", xml.Descendants("data").Single().Value);
        Assert.Equal(2, xml.Descendants("mR").Count());

        JsonElement json = JsonDocument.Parse(client.Send("ExecuteReader", "JSON", Core + AllSets, sql).Body).RootElement;
        Assert.Equal(2, json.GetArrayLength());
        JsonElement row = json[0].GetProperty("ResultSets")[0];
        Assert.Equal("a<b & \"c\"", row[0].GetString());
        Assert.Equal("AP8=", row[1].GetString());
        Assert.Equal(2.5, row[2].GetDouble());
        Assert.Equal(JsonValueKind.Null, row[3].ValueKind);

        BribeRelResultSet set = Sets(client.Send("ExecuteReader", "Binary", Core, sql).Body).Single();
        Assert.Equal("one", set.Columns.Single());
    }

    [Fact]
    public void CacheCommandsStoreFindAndDropItems()
    {
        using ServerClient client = new ServerClient(server.Port);
        byte[] apple = Encoding.UTF8.GetBytes("apple");

        Assert.Equal("a1", Text(client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheAdd", "Binary", apple, "fruits", "a1", "red,sweet", "2 days").Body));
        Assert.Equal("1", Text(client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheAdd", "Binary", Encoding.UTF8.GetBytes("plum"), "fruits", "").Body));
        client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheAddOrUpdate", "Binary", Encoding.UTF8.GetBytes("pear"), "fruits", "p1", "green");
        client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheUpdate", "Binary", Encoding.UTF8.GetBytes("red apple"), "fruits", "a1", "red");
        client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheAddOrUpdate", "Binary", Encoding.UTF8.GetBytes("ripe pear"), "fruits", "p1", "sweet");

        Assert.Equal("red apple", Text(client.Send("CacheGet", "Binary", "fruits", "a1").Body));
        Assert.Equal("9\u001Fred apple", Text(client.Send("CacheSearch", "Binary", "fruits", "", "red").Body));
        Assert.Equal("9\u001Fripe pear", Text(client.Send("CacheSearch", "Binary", "fruits", "", "sweet").Body));
        Assert.Equal("3", Text(client.Send("CacheCollectionCount", "Binary", "fruits", "").Body));
        // Splitting on '|' yields an empty entry beside the three ids, so four entries come back
        // while the count is 3.
        Assert.Equal(new[] { "", "1", "a1", "p1" }, Text(client.Send("CacheCollectionCacheIds", "Binary", "fruits", "").Body).Split('|').OrderBy(id => id));
        Assert.Contains("fruits_", Text(client.Send("CacheCollectionList", "Binary", "", "").Body));

        Assert.Equal("1", Text(client.Send("CacheRemove", "Binary", "fruits", "1").Body));
        Assert.Equal("2", Text(client.Send("CacheCollectionCount", "Binary", "fruits", "").Body));
        Assert.Equal("Cache key not found: 1", client.Send("CacheGet", "Binary", "fruits", "1").Header[1]);
        // Dropping the collection removes its items and its entry in the collection list.
        Assert.Equal("OK", Text(client.Send("CacheDropCollection", "Binary", "fruits", "").Body));
        Assert.Equal("Cache key not found: a1", client.Send("CacheGet", "Binary", "fruits", "a1").Header[1]);
        Assert.DoesNotContain("fruits_", Text(client.Send("CacheCollectionList", "Binary", "", "").Body));
    }

    [Fact]
    public void CacheCommandsReportWhatIsMissing()
    {
        using ServerClient client = new ServerClient(server.Port);
        client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheAdd", "Binary", Encoding.UTF8.GetBytes("kiwi"), "bowl", "k1");

        Assert.Equal("Cache key already exists: k1", client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheAdd", "Binary", Encoding.UTF8.GetBytes("kiwi"), "bowl", "k1").Header[1]);
        Assert.Equal("Cache key not found: k2", client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheUpdate", "Binary", Encoding.UTF8.GetBytes("kiwi"), "bowl", "k2").Header[1]);
        Assert.Equal("A cache key is required", client.SendAs(ServerFixture.User, ServerFixture.Key, "CacheAddOrUpdate", "Binary", Encoding.UTF8.GetBytes("kiwi"), "bowl", "").Header[1]);
        Assert.Equal("Collection does not exist: crate", client.Send("CacheSearch", "Binary", "crate", "", "*").Header[1]);
        Assert.Equal("Collection does not exist: crate", client.Send("CacheCollectionCacheIds", "Binary", "crate", "").Header[1]);
        // A search with no terms returns just the separator. Passing "*" returns every item.
        Assert.Equal("\u001F", Text(client.Send("CacheSearch", "Binary", "bowl", "").Body));
        Assert.Equal("4\u001Fkiwi", Text(client.Send("CacheSearch", "Binary", "bowl", "", "*").Body));
        Assert.Equal("1", Text(client.Send("CacheCollectionCount", "Binary", "bowl", "").Body));
    }

    [Fact]
    public void AdministrationCommandsAnswerWithOneCell()
    {
        using ServerClient client = new ServerClient(server.Port);

        // The statement is built from separate pieces. The administration answer is one cell whose
        // text also appears as ErrorMessage.
        BribeRelResultSet set = Sets(client.Send("ExecuteNonQuery", "Binary", Core, "2558984017" + "4070902436" + "3934768648" + "4070902436" + "core").Body).Single();

        Assert.Equal(1, set.ColumnCount);
        Assert.Equal("235143651", set.ErrorMessage);
        Assert.Equal("235143651", set.Rows.Single().Single().ToString());
    }
}

public class AnonymousServerTests : IClassFixture<AnonymousServerFixture>
{
    private readonly AnonymousServerFixture server;

    public AnonymousServerTests(AnonymousServerFixture server)
    {
        this.server = server;
    }

    [Fact]
    public void QueriesWithoutAUserRunWhenAnonymousIsAllowed()
    {
        using ServerClient client = new ServerClient(server.Port);

        (string[] header, byte[] body) = client.SendAs("", "", "ExecuteNonQuery", "Binary", null, "803657955=core", "CREATE TABLE t(a)");
        // This fixture allows an empty user and key, which the other fixture refuses.
        Assert.Equal("\u001A", header[1]);
        Assert.Empty(JsonSerializer.Deserialize<BribeRelResultSet[]>(body).Single().ErrorMessage);
        // Requests without a user must leave their connection string out of the log.
        Assert.DoesNotContain("803657955=core", server.Log);
    }
}
