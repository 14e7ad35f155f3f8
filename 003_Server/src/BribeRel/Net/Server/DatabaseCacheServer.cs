/*
 * Defines the request shape, process-wide server settings, and the credential and grant checks
 * used by the server. A CommandRequest reaches AccessService.BuildResponse, which acts only on the
 * Authenticate token. For that token it passes the request's user name, password and client info
 * to ValidateCredentials. That method checks the shared ServerHost.UserRegistry, fills an
 * AuditEntry and hands it to LogIt, which appends it to the failure or success log named in
 * Settings under the matching ServerHost lock. The static grant helpers only read
 * ServerHost.UserRegistry and GrantRegistry, and Fnv1aHasher is a standalone string hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Authentication;
using System.IO;
using System.Text;
using System.Runtime.Caching;
using BribeRel.Net.Server;

namespace BribeRel.Net.Server
{
    /// <summary>
    /// Output encodings a request can ask for; CommandRequest defaults to Binary.
    /// </summary>
    internal enum ResponseFormats
    {
        None,
        Binary,
        XML,
        JSON,
        BSON,
        HTML,
        CSV
    }

    /// <summary>
    /// Command verbs a request can carry; of these, AccessService.BuildResponse acts only on
    /// Authenticate.
    /// </summary>
    internal enum ServerCommandTokens
    {
        None,
        Authenticate,
        Noop,
        ServerName,
        ServerVersion,
        ExecuteReader,
        ExecuteNonQuery,
        ExecuteScalar,
        ResponseFormat,
        Time,
        Date,
        DateTime,
        CacheGet,
        CacheAdd,
        CacheUpdate,
        CacheAddOrUpdate,
        CacheRemove,
        CacheSearch,
        CacheCollectionCacheIds,
        CacheCollectionCount,
        CacheCollectionList,
        CacheDropCollection
    }

    /// <summary>
    /// Broad category of a command, stored in CommandRequest.Type.
    /// </summary>
    internal enum ServerCommandType
    {
        Authentication,
        DatabaseServer,
        CacheServer
    }
}

/// <summary>
/// One client command with its credentials and arguments, marked Serializable so it can pass
/// through serializers that require that attribute.
/// </summary>
[Serializable]
internal class CommandRequest
{
    /// <summary>
    /// Starts at 1, not 0, when a request is built without an id.
    /// </summary>
    private long _RequestId = 1;
    public long RequestId
    {
        get
        {
            return _RequestId;
        }
        set
        {
            _RequestId = value;
        }
    }

    private string _UserName = "";
    public string UserName
    {
        get
        {
            return _UserName;
        }
        set
        {
            _UserName = value;
        }
    }

    private string _Password = "";
    public string Password
    {
        get
        {
            return _Password;
        }
        set
        {
            _Password = value;
        }
    }

    private ResponseFormats _Format = ResponseFormats.Binary;
    public ResponseFormats Format
    {
        get
        {
            return _Format;
        }
        set
        {
            _Format = value;
        }
    }

    private ServerCommandTokens _Token;
    public ServerCommandTokens Token
    {
        get
        {
            return _Token;
        }
        set
        {
            _Token = value;
        }
    }

    private ServerCommandType _Type;
    public ServerCommandType Type
    {
        get
        {
            return _Type;
        }
        set
        {
            _Type = value;
        }
    }

    /// <summary>
    /// Starts as an empty dictionary so callers can add arguments without a null check; assigning
    /// null through the setter removes that guarantee.
    /// </summary>
    private Dictionary<string, string> _Arguments = new Dictionary<string,string>();
    public Dictionary<string, string> Arguments
    {
        get
        {
            return _Arguments;
        }
        set
        {
            _Arguments = value;
        }
    }

    private string _Database;
    public string Database
    {
        get
        {
            return _Database;
        }
        set
        {
            _Database = value;
        }
    }

    /// <summary>
    /// Left null until set; unlike Arguments, it has no empty default.
    /// </summary>
    private String[] _Parameters;
    public String[] Parameters
    {
        get
        {
            return _Parameters;
        }
        set
        {
            _Parameters = value;
        }
    }

    private Int32 _FieldCount = 0;
    public Int32 FieldCount
    {
        get
        {
            return _FieldCount;
        }
        set
        {
            _FieldCount = value;
        }
    }

    private Object _Payload;
    public Object Payload
    {
        get
        {
            return _Payload;
        }
        set
        {
            _Payload = value;
        }
    }

    private string _Collection;
    public string Collection
    {
        get
        {
            return _Collection;
        }
        set
        {
            _Collection = value;
        }
    }

    /// <summary>
    /// BuildResponse passes this as the ip argument of ValidateCredentials, and it is written to
    /// the audit log as the entry's Detail.
    /// </summary>
    private string _ClientInfo = string.Empty;
    public string ClientInfo
    {
        get
        {
            return _ClientInfo;
        }
        set
        {
            _ClientInfo = value;
        }
    }
}

/// <summary>
/// Process-wide configuration held in static fields: every reader sees the same values, and a
/// change applies at once to all later calls, with no locking around reads or writes.
/// </summary>
internal static class Settings
{
    private static string _ConnectionString = string.Empty;
    private static int _ReceiveTimeout = 5000;
    private static int _SendTimeout = 30000;
    private static int _IdleTimeout = 30000;
    private static string _CacheDirectory;
    private static string _TempDirectory;
    private static string _BackupDirectory;
    private static string _CertificatePath;
    private static bool _EnableEncryption;
    private static int _MaxRequestSize = 10000;
    private static int _MaxResponseSize = 10000;
    private static bool _RequireSsl;
    private static int _MaxConnections = 10000;
    private static int _MaxRetries = 100;
    private static bool _AllowAnonymous = false;
    private static string _ServerHost;
    private static string _ServerAddress;
    private static List<string> _AllowedHosts = new List<string>();
    private static List<string> _BlockedHosts = new List<string>();
    /// <summary>
    /// Empty by default, and LogIt writes no failure line while this is blank or whitespace.
    /// </summary>
    private static string _FailureLogPath = string.Empty;
    /// <summary>
    /// Empty by default, and LogIt writes no success line while this is blank or whitespace.
    /// </summary>
    private static string _SuccessLogPath = string.Empty;
    private static bool _Verbose = false;
    private static string _InstanceName = string.Empty;

    public static string ConnectionString
    {
        get
        {
            return _ConnectionString;
        }
        set
        {
            _ConnectionString = value;
        }
    }

    public static int ReceiveTimeout
    {
        get
        {
            return _ReceiveTimeout;
        }
        set
        {
            _ReceiveTimeout = value;
        }
    }

    public static int SendTimeout
    {
        get
        {
            return _SendTimeout;
        }
        set
        {
            _SendTimeout = value;
        }
    }

    public static int IdleTimeout
    {
        get
        {
            return _IdleTimeout;
        }
        set
        {
            _IdleTimeout = value;
        }
    }

    public static string CacheDirectory
    {
        get
        {
            return _CacheDirectory;
        }
        set
        {
            _CacheDirectory = value;
        }
    }

    public static string TempDirectory
    {
        get
        {
            return _TempDirectory;
        }
        set
        {
            _TempDirectory = value;
        }
    }

    public static string BackupDirectory
    {
        get
        {
            return _BackupDirectory;
        }
        set
        {
            _BackupDirectory = value;
        }
    }

    public static string CertificatePath
    {
        get
        {
            return _CertificatePath;
        }
        set
        {
            _CertificatePath = value;
        }
    }

    public static bool EnableEncryption
    {
        get
        {
            return _EnableEncryption;
        }
        set
        {
            _EnableEncryption = value;
        }
    }

    public static int MaxRequestSize
    {
        get
        {
            return _MaxRequestSize;
        }
        set
        {
            _MaxRequestSize = value;
        }
    }

    public static int MaxResponseSize
    {
        get
        {
            return _MaxResponseSize;
        }
        set
        {
            _MaxResponseSize = value;
        }
    }

    public static bool RequireSsl
    {
        get
        {
            return _RequireSsl;
        }
        set
        {
            _RequireSsl = value;
        }
    }

    public static int MaxConnections
    {
        get
        {
            return _MaxConnections;
        }
        set
        {
            _MaxConnections = value;
        }
    }

    public static int MaxRetries
    {
        get
        {
            return _MaxRetries;
        }
        set
        {
            _MaxRetries = value;
        }
    }

    public static bool AllowAnonymous
    {
        get
        {
            return _AllowAnonymous;
        }
        set
        {
            _AllowAnonymous = value;
        }
    }

    public static string ServerHost
    {
        get
        {
            return _ServerHost;
        }
        set
        {
            _ServerHost = value;
        }
    }

    public static string ServerAddress
    {
        get
        {
            return _ServerAddress;
        }
        set
        {
            _ServerAddress = value;
        }
    }

    public static List<string> AllowedHosts
    {
        get
        {
            return _AllowedHosts;
        }
        set
        {
            _AllowedHosts = value;
        }
    }

    public static List<string> BlockedHosts
    {
        get
        {
            return _BlockedHosts;
        }
        set
        {
            _BlockedHosts = value;
        }
    }

    public static string FailureLogPath
    {
        get
        {
            return _FailureLogPath;
        }
        set
        {
            _FailureLogPath = value;
        }
    }

    public static string SuccessLogPath
    {
        get
        {
            return _SuccessLogPath;
        }
        set
        {
            _SuccessLogPath = value;
        }
    }

    public static bool Verbose
    {
        get
        {
            return _Verbose;
        }
        set
        {
            _Verbose = value;
        }
    }

    public static string InstanceName
    {
        get
        {
            return _InstanceName;
        }
        set
        {
            _InstanceName = value;
        }
    }
}

/// <summary>
/// Handles the authentication command and answers grant and ownership questions against the user
/// and grant registries shared through ServerHost.
/// </summary>
internal class AccessService
{
    /// <summary>Processes the specified authentication server command</summary>
    /// <returns>Returns a message</returns>
    public string BuildResponse(ref CommandRequest request)
    {
        // The request is taken by ref but is neither reassigned nor modified here; any token other
        // than Authenticate gets the fixed "not been set" reply without the credentials being
        // looked at.
        if (request.Token == ServerCommandTokens.Authenticate)
        {
            if (this.ValidateCredentials(request.UserName, request.Password, request.ClientInfo))
            {
                return "Authentication Success!";
            }
            else
            {
                return "Authentication Error!";
            }
        }
        else
        {
            return "Authentication has not been set!";
        }
    }

    /// <summary>
    /// Runs every check instead of stopping at the first failure, so entry.Reason ends up holding
    /// the last failing check's text; for example, an inactive account with a wrong password is
    /// logged as "Incorrect Password". The audit line is written whether the result is true or
    /// false.
    /// </summary>
    public bool ValidateCredentials(string userId, string password, string ip = "")
    {
        // Starts true and only ever flips to false, so a user passes only when every check below
        // leaves it alone.
        bool isAuthenticated = true;

        AuditEntry entry = new AuditEntry();

        entry.Detail = ip;

        entry.Target = userId;

        // Blank input is flagged here but does not return; the registry lookup below still runs.
        if ((String.IsNullOrWhiteSpace(userId)) || (String.IsNullOrWhiteSpace(password)))
        {
            isAuthenticated = false;
            entry.Succeeded = false;
            entry.Reason = "User Id or Password is Empty";
        }

        // The null-coalesce means a null user id is looked up as the empty string and falls to the
        // invalid-account branch unless such a key exists.
        if (ServerHost.UserRegistry.ContainsKey(userId ?? String.Empty))
        {
            // Only Status 1 counts as active; any other value fails the login.
            if (ServerHost.UserRegistry[userId].Status != 1)
            {
                isAuthenticated = false;
                entry.Succeeded = false;
                entry.Reason = "User Account is Inactive";
            }

            // The stored KeyHash must equal what ServerHost.ComputeSha256Hex returns for the
            // supplied password, and the comparison is ordinal, so letter case must match as well.
            if (!ServerHost.UserRegistry[userId].KeyHash.Equals(ServerHost.ComputeSha256Hex(password), StringComparison.Ordinal))
            {
                isAuthenticated = false;
                entry.Succeeded = false;
                entry.Reason = "Incorrect Password";
            }
        }
        else
        {
            isAuthenticated = false;
            entry.Succeeded = false;
            entry.Reason = "User Account Id Invalid";
        }

        // Logging errors are swallowed so that a log failure never changes the authentication
        // result.
        try
        {
            // Succeeded is still true here only when no check failed, and clearing Reason keeps
            // success lines free of any reason text.
            if (entry.Succeeded)
            {
                entry.Reason = "";
            }
            
            LogIt(ref entry);
        }
        catch
        {
        }

        return isAuthenticated;
    }

    /// <summary>
    /// Writes one line shaped "timestamp:: user:: client :: Authenticated=True~reason~" to one of
    /// the two logs, chosen by entry.Succeeded. A blank path, or one containing invalid path
    /// characters, skips the write silently.
    /// </summary>
    private static void LogIt(ref AuditEntry entry)
    {
        StringBuilder line = new StringBuilder();

        try
        {
            line.Append(entry.Timestamp);
            line.Append(":: ");
            line.Append(entry.Target);
            line.Append(":: ");
            line.Append(entry.Detail);
            line.Append(" :: Authenticated=");
            line.Append(entry.Succeeded.ToString());
            line.Append("~");
            line.Append(entry.Reason);
            line.Append("~");
        }
        catch
        {
        }

        // Each log has its own lock, so concurrent logins do not interleave writes to the same
        // file, while the failure and success files can still be written at the same time.
        lock (ServerHost.FailureLogLock)
        {
            if ((!String.IsNullOrWhiteSpace(Settings.FailureLogPath)) && Settings.FailureLogPath.IndexOfAny(Path.GetInvalidPathChars()) < 0)
            {
                if (entry.Succeeded == false)
                {
                    try
                    {
                        // The file is opened in append mode and closed after each line, so it is
                        // not held open between attempts.
                        using (StreamWriter writer = new StreamWriter(Settings.FailureLogPath, true))
                        {
                            writer.WriteLine(line.ToString());

                            writer.Flush();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        lock (ServerHost.SuccessLogLock)
        {
            if ((!String.IsNullOrWhiteSpace(Settings.SuccessLogPath)) && Settings.SuccessLogPath.IndexOfAny(Path.GetInvalidPathChars()) < 0)
            {
                if (entry.Succeeded == true)
                {
                    try
                    {
                        using (StreamWriter writer = new StreamWriter(Settings.SuccessLogPath, true))
                        {
                            writer.WriteLine(line.ToString());

                            writer.Flush();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only for a registered user whose AuthorizationLevel is above 0; unknown users return
    /// false rather than throwing.
    /// </summary>
    public static bool IsSuperUser(string username)
    {
        if (ServerHost.UserRegistry.ContainsKey(username))
        {
            if (ServerHost.UserRegistry[username].AuthorizationLevel > 0)
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Grants are found by using the user name as the key, then each grant's UserName field is
    /// compared case-insensitively with the collection name. A superuser passes without any grant,
    /// and Level is not checked, so a grant at Level 0 still counts here.
    /// </summary>
    public static bool HasNamedGrant(string username, string collection)
    {
        if (!ServerHost.UserRegistry.ContainsKey(username))
        {
            return false;
        }

        if (IsSuperUser(username))
        {
            return true;
        }

        // The GrantRegistry key test guards the indexer below; the UserRegistry test repeats the
        // one at the top.
        if (ServerHost.UserRegistry.ContainsKey(username) && ServerHost.GrantRegistry.ContainsKey(username))
        {
            if (ServerHost.GrantRegistry[username].AsParallel().Any(x => x.UserName.Equals(collection, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Same lookup as HasNamedGrant, except a matching grant must also have Level above 0.
    /// </summary>
    public static bool HasActiveGrant(string username, string collection)
    {
        if (!ServerHost.UserRegistry.ContainsKey(username))
        {
            return false;
        }

        if (IsSuperUser(username))
        {
            return true;
        }

        if (ServerHost.UserRegistry.ContainsKey(username) && ServerHost.GrantRegistry.ContainsKey(username))
        {
            if (ServerHost.GrantRegistry[username].AsParallel().Any(x => x.UserName.Equals(collection, StringComparison.OrdinalIgnoreCase) && x.Level > 0))
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Follows the same steps as HasActiveGrant, with name in place of collection: a registered
    /// user, then the superuser shortcut, then an active grant whose UserName matches name.
    /// </summary>
    public static bool IsOwnedBy(string name, string username, string commandType = "owner")
    {
        if (!ServerHost.UserRegistry.ContainsKey(username))
        {
            return false;
        }

        if (IsSuperUser(username))
        {
            return true;
        }

        if (ServerHost.GrantRegistry.ContainsKey(username))
        {
            if (ServerHost.GrantRegistry[username].AsParallel().Any(x => x.UserName.Equals(name, StringComparison.OrdinalIgnoreCase) && x.Level > 0))
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Here GrantRegistry is keyed by databaseFilter and its entries are matched by username, the
    /// reverse of the other helpers. Returns null when the key is missing or when no entry for the
    /// user has Level above 0.
    /// </summary>
    public static Account FindActiveGrant(string username, string databaseFilter)
    {
        if (ServerHost.GrantRegistry.ContainsKey(databaseFilter))
        {
            if (ServerHost.GrantRegistry[databaseFilter].AsParallel().Any(x => x.UserName.Equals(username, StringComparison.OrdinalIgnoreCase) && x.Level > 0))
            {
                // Returns the first item the parallel query yields. This filter does not repeat
                // the Level test, and no ordering is requested, so which of several entries for
                // the same user comes back is not fixed.
                foreach (var grant in ServerHost.GrantRegistry[databaseFilter].AsParallel().Where(x => x.UserName.Equals(username, StringComparison.OrdinalIgnoreCase)))
                {
                    return grant;
                }
                return null;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

}

/// <summary>
/// 32-bit FNV-1a computed over the string's UTF-16 code units rather than its encoded bytes, so
/// characters above 0xFF feed all 16 bits into the XOR.
/// </summary>
internal sealed class Fnv1aHasher
{
    internal static uint ComputeHash(string text)
    {
        unchecked
        {
            // Null input returns 0, while the empty string returns the offset basis 2166136261
            // because the loop never runs.
            uint hash = 0;
            if (text != null)
            {
                hash = 2166136261;
                for (int i = 0; i < text.Length; i++)
                {
                    // XOR, then multiply by the FNV prime; unchecked lets the product wrap modulo
                    // 2^32. For "a": 0x811C9DC5 ^ 0x61 = 0x811C9DA4, and multiplying that by the
                    // prime gives 0xE40C292C.
                    hash = ((uint)text[i] ^ hash) * 16777619;
                }
            }
            return hash;
        }
    }
}
