using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

/// <summary>
/// Starts the server program with Verbose=True on a free loopback port with a core database that
/// holds the user alice (key s3cret), and stops it at the end.
/// </summary>
public class ServerFixture : IDisposable
{
    public const string User = "alice";
    public const string Key = "s3cret";

    private readonly Process process;
    private readonly StringBuilder log = new StringBuilder();
    private readonly string folder;

    public int Port { get; }

    public ServerFixture() : this("Verbose=True", "FailureLogPath=data/failed logins.txt")
    {
    }

    protected ServerFixture(params string[] settings)
    {
        folder = Path.Combine(Path.GetTempPath(), "briberel-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "data"));
        // Binding port 0 lets the OS pick a free port. The probe is stopped so that the server can
        // bind that port itself.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        File.WriteAllLines(Path.Combine(folder, "server.settings"), new[]
        {
            "ServerAddress=127.0.0.1:" + Port,
            "CacheDirectory=data/core.db",
            "TempDirectory=data/temp",
            "BackupDirectory=data/backup",
        }.Concat(settings));
        // The user must be in core.db before the server starts. CacheDirectory names that same
        // file.
        AddUser(Path.Combine(folder, "data", "core.db"));

        // The server program is the assembly that defines Account, run through dotnet.
        string server = typeof(Account).Assembly.Location;
        process = Process.Start(new ProcessStartInfo("dotnet", new[] { server, Path.Combine(folder, "server.settings") })
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        });
        process.OutputDataReceived += (sender, e) => { lock (log) { log.AppendLine(e.Data); } };
        process.BeginOutputReadLine();
        // Waits at most 300 × 100 ms = 30 s for the server's "Listening on" line, then returns
        // either way.
        for (int i = 0; i < 300 && !Log.Contains("Listening on"); i++)
        {
            Thread.Sleep(100);
        }
    }

    /// <summary>The folder holding the settings file and the data folder.</summary>
    public string Folder => folder;

    public string Log
    {
        get { lock (log) { return log.ToString(); } }
    }

    private static void AddUser(string file)
    {
        // Flags 6 are SQLite's READWRITE (2) | CREATE (4), so core.db is created if missing.
        NativeDatabase.OpenV2(file, out NativeDatabase.Database db, 6, null, null);
        NativeDatabase.Exec(db, "CREATE TABLE task (id INTEGER PRIMARY KEY, category INT, clientKey INT DEFAULT 0, reqData INT DEFAULT 0, isDbNoBlocking INT DEFAULT 0, isProcessNoBlocking INT DEFAULT 0, flags INT DEFAULT 0);", 0, 0, 0);
        NativeDatabase.Statement insert = null;
        string tail = null;
        NativeDatabase.Prepare(db, "INSERT INTO task (category, clientKey, flags) VALUES (?, ?, 1)", -1, ref insert, ref tail);
        NativeDatabase.BindText(insert, 1, User, -1, null);
        // The key is stored as the lowercase hex of its SHA-256: 32 bytes, 64 characters.
        NativeDatabase.BindText(insert, 2, Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(Key))), -1, null);
        NativeDatabase.Step(insert);
        NativeDatabase.FinalizeStatement(insert);
        NativeDatabase.CloseDatabase(db);
    }

    public void Dispose()
    {
        // Kill alone does not wait, so WaitForExit runs first to end the process before the folder
        // is deleted.
        process.Kill();
        process.WaitForExit();
        Directory.Delete(folder, true);
    }
}

/// <summary>Starts the server with AllowAnonymous=True and without Verbose.</summary>
public sealed class AnonymousServerFixture : ServerFixture
{
    public AnonymousServerFixture() : base("AllowAnonymous=True")
    {
    }
}

/// <summary>
/// One client connection speaking the request framing: fields joined by U+001F, U+0002, the
/// payload, then U+0017 U+0004.
/// </summary>
public sealed class ServerClient : IDisposable
{
    private static readonly byte[] End = { 0x17, 0x04 };
    private readonly TcpClient client;
    private readonly NetworkStream stream;

    public ServerClient(int port)
    {
        client = new TcpClient("127.0.0.1", port);
        stream = client.GetStream();
    }

    /// <summary>Sends a request as the test user; answers the header texts and the body.</summary>
    public (string[] Header, byte[] Body) Send(string token, string format, params string[] fields)
    {
        return SendAs(ServerFixture.User, ServerFixture.Key, token, format, null, fields);
    }

    public (string[] Header, byte[] Body) SendAs(string user, string key, string token, string format, byte[] payload, params string[] fields)
    {
        // The header fields are user, key, token, format, then the extra fields, all joined by
        // U+001F, with U+0002 before the payload.
        List<byte> request = new List<byte>(Encoding.UTF8.GetBytes(string.Join("\u001F", new[] { user, key, token, format }.Concat(fields))));
        request.Add(0x02);
        request.AddRange(payload ?? Array.Empty<byte>());
        request.AddRange(End);
        stream.Write(request.ToArray());

        MemoryStream answer = new MemoryStream();
        byte[] buffer = new byte[8192];
        // Keeps reading until the answer ends with U+0017 U+0004. A reply split across several
        // reads is joined first.
        while (answer.Length < 2 || !answer.ToArray().AsSpan((int)answer.Length - 2).SequenceEqual(End))
        {
            int read = stream.Read(buffer, 0, buffer.Length);
            if (read == 0)
            {
                throw new IOException("The server closed the connection.");
            }
            answer.Write(buffer, 0, read);
        }
        byte[] bytes = answer.ToArray();
        int start = Array.IndexOf(bytes, (byte)0x02);
        // The header is everything before the first 0x02, with trailing NUL characters trimmed.
        string text = Encoding.UTF8.GetString(bytes, 0, start).TrimEnd('\0');
        string[] header = text.Split('\u001D', '\u001F');
        // Splitting on both separators loses which one followed the command name, so the raw text
        // is checked.
        if (text[header[0].Length] != '\u001D')
        {
            throw new IOException("The command name is not followed by U+001D.");
        }
        // The body lies between the 0x02 and the two end bytes. For 10 bytes with 0x02 at index 4,
        // it is indexes 5 to 7, which is 10 − 4 − 3 = 3 bytes.
        return (header, bytes.AsSpan(start + 1, bytes.Length - start - 3).ToArray());
    }

    public void Dispose()
    {
        client.Dispose();
    }
}
