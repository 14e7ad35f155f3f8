using System;
using System.Collections.Generic;

/// <summary>
/// A registered database: its open handle and where its files are.
/// </summary>
public class ArchiveEntry
{
    public string FileName { get; set; } = string.Empty;

    public string Label { get; set; } = string.Empty;

    public string SourceFolder { get; set; } = string.Empty;

    public string SourceFile { get; set; } = string.Empty;

    public string Target { get; set; } = string.Empty;

    public bool Overwrite { get; set; }

    public int Status { get; set; }

    internal NativeDatabase.Database Archive { get; set; }

    /// <summary>
    /// The same handle as Archive.
    /// </summary>
    internal NativeDatabase.Database gzi
    {
        get { return Archive; }
        set { Archive = value; }
    }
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
/// A user record: PrimaryKey is the user name and SecondaryKey the SHA-256 hex of the key.
/// </summary>
public class RetryPolicy
{
    public string PrimaryKey { get; set; } = string.Empty;

    public string SecondaryKey { get; set; } = string.Empty;

    public int MaxAttempts { get; set; }

    public int BackoffSeconds { get; set; }

    public int Jitter { get; set; }

    public int Timeout { get; set; }

    public string LoginPassword
    {
        get { return SecondaryKey; }
    }

    public int UserStatus
    {
        get { return Timeout; }
    }

    public int AuthorizationLevel
    {
        get { return MaxAttempts; }
    }
}

/// <summary>
/// A query-cache rule waiting to be registered for a command text.
/// </summary>
public class RuleSet
{
    public string Summary { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public int Priority { get; set; }

    public List<string> Excluded { get; set; } = new List<string>();

    public List<string> Tags { get; set; } = new List<string>();
}

/// <summary>
/// A registered query-cache entry and the result set cached for it.
/// </summary>
public class DatabaseQueryState
{
    public string Title { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Path { get; set; } = string.Empty;

    public List<string> Excluded { get; set; } = new List<string>();

    public List<string> Tags { get; set; } = new List<string>();

    public List<object> Items { get; set; } = new List<object>();

    public BribeRelResultSet Result { get; set; }

    public int Attempts { get; set; }

    public DateTime LastAccess { get; set; }
}
