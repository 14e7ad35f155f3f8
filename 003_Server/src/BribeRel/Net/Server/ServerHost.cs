using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Caching;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace BribeRel.Net.Server
{
    /// <summary>
    /// The server's shared state and its start: reads the settings, loads the registries, opens
    /// the core database and answers requests on Settings.ServerAddress.
    /// </summary>
    internal static class ServerHost
    {
        /// <summary>Databases by name.</summary>
        public static ConcurrentDictionary<string, ArchiveEntry> DatabaseRegistry = new ConcurrentDictionary<string, ArchiveEntry>();
        /// <summary>Attached files by database name.</summary>
        public static ConcurrentDictionary<string, List<ExtractTarget>> AttachmentRegistry = new ConcurrentDictionary<string, List<ExtractTarget>>();
        /// <summary>Users by name.</summary>
        public static ConcurrentDictionary<string, RetryPolicy> UserRegistry = new ConcurrentDictionary<string, RetryPolicy>();
        /// <summary>Grants by name.</summary>
        public static ConcurrentDictionary<string, List<Account>> GrantRegistry = new ConcurrentDictionary<string, List<Account>>();
        /// <summary>Query-cache entries by key.</summary>
        public static ConcurrentDictionary<string, DatabaseQueryState> QueryCacheRegistry = new ConcurrentDictionary<string, DatabaseQueryState>();
        /// <summary>Cache collection names by id.</summary>
        public static ConcurrentDictionary<long, string> IdToName = new ConcurrentDictionary<long, string>();
        /// <summary>Each cache collection's tags by cache key.</summary>
        public static ConcurrentDictionary<long, ConcurrentDictionary<string, List<string>>> IdToTagIndex = new ConcurrentDictionary<long, ConcurrentDictionary<string, List<string>>>();

        /// <summary>
        /// Null until Main has opened the core database, and stays null if that fails.
        /// </summary>
        public static MemoryCache Cache;
        public static bool IsInitialized;
        /// <summary>While above 0 (Settings.Verbose), the handlers log each request.</summary>
        public static int LogLevel => Settings.Verbose ? 1 : 0;

        public static object CacheKeyLock = new object();
        /// <summary>The next cache key handed out for an item added without one.</summary>
        public static long NextCacheKey = 1;
        public static object FailureLogLock = new object();
        public static object SuccessLogLock = new object();
        public static string CacheKeySeparator = "_";

        private static readonly object LogLock = new object();

        public static void Main(string[] args)
        {
            // The settings file path is the first argument; without one, startup throws before
            // anything else runs.
            string settingsFile = Path.GetFullPath(args[0]);
            foreach (string line in File.ReadAllLines(settingsFile))
            {
                // Lines without '=' or starting with it are skipped. The value is everything after
                // the first '=', so a value may itself contain '='.
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    // The name must match a static property of Settings, or property is null and
                    // startup ends with an exception. Convert.ChangeType parses the value with the
                    // current culture.
                    PropertyInfo property = typeof(Settings).GetProperty(line.Substring(0, separator).Trim());
                    property.SetValue(null, Convert.ChangeType(line.Substring(separator + 1).Trim(), property.PropertyType));
                }
            }
            // Relative paths in the settings are read from the settings file's folder.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(settingsFile));
            // CacheDirectory names the core database file, so only its folder is created here. For
            // data/core.db that folder is data, and the registry name below becomes core.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Settings.CacheDirectory)));
            Directory.CreateDirectory(Settings.TempDirectory);
            Directory.CreateDirectory(Settings.BackupDirectory);

            // A failed or throwing step is only logged; the next steps and the core database open
            // still run.
            Run("InitializeSchema", CommandProcessor.InitializeSchema);
            Run("LoadPages", CommandProcessor.LoadPages);
            Run("LoadItems", CommandProcessor.LoadItems);
            Run("LoadEntries", CommandProcessor.LoadEntries);
            Run("LoadListings", () => CommandProcessor.LoadListings());

            string name = Path.GetFileNameWithoutExtension(Settings.CacheDirectory);
            NativeDatabase.Database core;
            // Any non-zero result means the open failed; the server then returns without
            // listening.
            if (NativeDatabase.OpenV2(Settings.CacheDirectory, out core, 196614, string.Empty, string.Empty, name) != 0)
            {
                WriteLog("Cannot open the core database: " + NativeDatabase.GetErrorMessage(core));
                return;
            }
            ArchiveEntry entry = new ArchiveEntry();
            entry.FileName = name;
            entry.Archive = core;
            entry.SourceFolder = Path.GetDirectoryName(Path.GetFullPath(Settings.CacheDirectory));
            entry.SourceFile = Path.GetFileName(Settings.CacheDirectory);
            entry.Status = 1;
            // The indexer replaces any entry already registered under the same name.
            DatabaseRegistry[name] = entry;

            // Both are set before the listener starts, so every session sees them set.
            Cache = new MemoryCache(name);
            IsInitialized = true;

            string[] address = Settings.ServerAddress.Split(':');
            TcpListener listener = new TcpListener(IPAddress.Parse(address[0]), int.Parse(address[1]));
            listener.Start();
            WriteLog("Listening on " + listener.LocalEndpoint);
            // This loop never ends. Each accepted client is served on its own thread-pool task, so
            // one slow client does not hold up the others.
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        /// <summary>
        /// Turns a false result or an exception into a log line, so no load step can stop startup.
        /// </summary>
        private static void Run(string step, Func<bool> load)
        {
            try
            {
                if (!load())
                {
                    WriteLog(step + " failed");
                }
            }
            catch (Exception e)
            {
                WriteLog(step + " failed: " + e.Message);
            }
        }

        /// <summary>
        /// Answers one client's requests, one at a time, until it closes the connection.
        /// </summary>
        private static void Serve(TcpClient client)
        {
            byte[] end = Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken);
            try
            {
                // Disposing both ends the session. Any read, write or answer error is logged and
                // closes only this client's connection.
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    string clientInfo = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                    MemoryStream request = new MemoryStream();
                    byte[] buffer = new byte[8192];
                    int read;
                    // A request is complete once the buffered bytes end with EndTransmitToken.
                    // With a two-byte marker and 10 buffered bytes, length is 8 and Answer gets
                    // bytes 0 to 7, without the marker.
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        request.Write(buffer, 0, read);
                        int length = (int)request.Length - end.Length;
                        // GetBuffer returns the whole backing array, which may be longer than
                        // Length; both spans stay inside Length.
                        if (length >= 0 && request.GetBuffer().AsSpan(length, end.Length).SequenceEqual(end))
                        {
                            byte[] answer = Answer(request.GetBuffer().AsSpan(0, length).ToArray(), clientInfo);
                            stream.Write(answer, 0, answer.Length);
                            // Clears the buffer for the next request on the same connection while
                            // keeping its capacity.
                            request.SetLength(0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog("Session ended: " + e.Message);
            }
        }

        /// <summary>
        /// Parses one request (fields joined by EndTableToken, ResponseMessageToken, then the
        /// payload) and builds its answer.
        /// </summary>
        internal static byte[] Answer(byte[] received, string clientInfo)
        {
            // ResponseMessageToken is one ASCII character, so its first byte is the whole marker.
            // Only the first occurrence counts; later ones stay in the payload. Without it the
            // whole request is header and the payload is empty.
            int start = Array.IndexOf(received, Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken)[0]);
            if (start < 0)
            {
                start = received.Length;
            }
            string[] fields = Encoding.UTF8.GetString(received, 0, start).Split(ServerCommandTokenHeaders.EndTableToken);
            CommandRequest request = new CommandRequest();
            request.Parameters = fields;
            request.FieldCount = fields.Length;
            // With no marker, start equals the length and Math.Min keeps the slice at the end,
            // giving an empty payload.
            request.Payload = received.AsSpan(Math.Min(start + 1, received.Length)).ToArray();
            request.ClientInfo = clientInfo;
            PacketBuilder builder = new PacketBuilder();
            ServerCommandTokens token;
            ResponseFormats format;
            // Fields are user, password, command name and format name. Enum.TryParse is
            // case-sensitive here and also accepts a number, even one that matches no member; such
            // a token reaches the switch and gets the basic answer with no Collection set.
            if (fields.Length < 4 || !Enum.TryParse(fields[2], out token) || !Enum.TryParse(fields[3], out format))
            {
                request.Collection = "Malformed request";
                return builder.BuildBasicResponse(ref request);
            }
            request.UserName = fields[0];
            request.Password = fields[1];
            request.Token = token;
            request.Format = format;

            // Authenticate passes this check; every other command needs valid credentials from
            // this client address unless AllowAnonymous is on.
            if (!Settings.AllowAnonymous && token != ServerCommandTokens.Authenticate && !new AccessService().ValidateCredentials(request.UserName, request.Password, clientInfo))
            {
                request.Collection = "Authentication Error!";
                return builder.BuildBasicResponse(ref request);
            }
            switch (token)
            {
                case ServerCommandTokens.Authenticate:
                    return builder.BuildTextResponse(ref request);
                case ServerCommandTokens.ExecuteReader:
                case ServerCommandTokens.ExecuteNonQuery:
                case ServerCommandTokens.ExecuteScalar:
                    return builder.BuildResultSetResponse(ref request);
                case ServerCommandTokens.CacheGet:
                case ServerCommandTokens.CacheAdd:
                case ServerCommandTokens.CacheUpdate:
                case ServerCommandTokens.CacheAddOrUpdate:
                case ServerCommandTokens.CacheRemove:
                case ServerCommandTokens.CacheSearch:
                case ServerCommandTokens.CacheCollectionCacheIds:
                case ServerCommandTokens.CacheCollectionCount:
                case ServerCommandTokens.CacheCollectionList:
                case ServerCommandTokens.CacheDropCollection:
                    return builder.BuildCacheResponse(ref request);
                case ServerCommandTokens.ServerName:
                    request.Collection = Settings.InstanceName;
                    break;
                case ServerCommandTokens.ServerVersion:
                    request.Collection = typeof(ServerHost).Assembly.GetName().Version.ToString();
                    break;
                case ServerCommandTokens.Time:
                    request.Collection = DateTime.Now.ToString("HH:mm:ss");
                    break;
                case ServerCommandTokens.Date:
                    request.Collection = DateTime.Now.ToString("yyyy-MM-dd");
                    break;
                case ServerCommandTokens.DateTime:
                    request.Collection = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    break;
                case ServerCommandTokens.ResponseFormat:
                    request.Collection = format.ToString();
                    break;
            }
            return builder.BuildBasicResponse(ref request);
        }

        public static void WriteLog(string message)
        {
            // One lock keeps lines from concurrent sessions from interleaving.
            lock (LogLock)
            {
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message);
            }
        }

        /// <summary>
        /// The SHA-256 of the text's UTF-8 bytes as lowercase hex.
        /// </summary>
        public static string ComputeSha256Hex(string text)
        {
            // The 32 hash bytes become 64 lowercase hex characters.
            return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }

        public static long ComputeStringHash(string text)
        {
            return Fnv1aHasher.ComputeHash(text);
        }

        /// <summary>
        /// The Binary answer body: the result sets as JSON.
        /// </summary>
        public static byte[] Serialize(BribeRelResultSet[] resultSets)
        {
            // Default serializer options, so the public properties keep their names and casing in
            // the JSON.
            return JsonSerializer.SerializeToUtf8Bytes(resultSets);
        }
    }
}
