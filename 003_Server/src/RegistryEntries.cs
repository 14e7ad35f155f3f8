using System;
using System.Collections.Generic;

/// <summary>
/// A registered database: its open handle and where its files are.
/// </summary>
public class ArchiveEntry
{
    /// <summary>
    /// Main sets this to the core database's file name without extension, the same key it uses in
    /// DatabaseRegistry.
    /// </summary>
    public string FileName { get; set; } = string.Empty;

    public string Label { get; set; } = string.Empty;

    public string SourceFolder { get; set; } = string.Empty;

    public string SourceFile { get; set; } = string.Empty;

    public string Target { get; set; } = string.Empty;

    public bool Overwrite { get; set; }

    /// <summary>
    /// Main sets 1 for the core database once it is open.
    /// </summary>
    public int Status { get; set; }

    /// <summary>
    /// Internal, so serialization with default System.Text.Json options leaves this handle out.
    /// </summary>
    internal NativeDatabase.Database Archive { get; set; }
}

/// <summary>
/// A file attached to a registered database.
/// </summary>
public class ExtractTarget
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Path { get; set; } = string.Empty;

    public string Argument { get; set; } = string.Empty;

    public int Weight { get; set; }
}

/// <summary>
/// A user record: the user name, the SHA-256 hex of the key, the authorization level and the
/// status (1 for an active user).
/// </summary>
public class RetryPolicy
{
    public string UserName { get; set; } = string.Empty;

    /// <summary>
    /// 64 lowercase hex characters when made with ServerHost.ComputeSha256Hex.
    /// </summary>
    public string KeyHash { get; set; } = string.Empty;

    public int AuthorizationLevel { get; set; }

    public int DbNoBlocking { get; set; }

    public int ProcessNoBlocking { get; set; }

    public int Status { get; set; }
}

/// <summary>
/// A query-cache rule waiting to be registered for a command text.
/// </summary>
public class RuleSet
{
    public string Sql { get; set; } = string.Empty;

    public string RequestHash { get; set; } = string.Empty;

    public int Priority { get; set; }

    public List<string> RequiredTerms { get; set; } = new List<string>();

    public List<string> ForbiddenTerms { get; set; } = new List<string>();
}

/// <summary>
/// A registered query-cache entry and the result set cached for it.
/// </summary>
public class DatabaseQueryState
{
    public string ClientRequest { get; set; } = string.Empty;

    public string RequestHash { get; set; } = string.Empty;

    public string Sql { get; set; } = string.Empty;

    public List<string> RequiredTerms { get; set; } = new List<string>();

    public List<string> ForbiddenTerms { get; set; } = new List<string>();

    public List<object> Parameters { get; set; } = new List<object>();

    /// <summary>
    /// Null until a result set is cached; every other reference member starts non-null.
    /// </summary>
    public BribeRelResultSet Result { get; set; }

    public int Hits { get; set; }

    /// <summary>
    /// DateTime.MinValue until first set.
    /// </summary>
    public DateTime LastAccess { get; set; }
}
