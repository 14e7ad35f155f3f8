/*
 * Declares two enums and the data classes that the access checks work with. Account objects fill
 * the grant lists in ServerHost.GrantRegistry, where AccessService matches their UserName and
 * treats a Level above 0 as active. AuditEntry carries one login attempt from ValidateCredentials
 * to the writer that logs it.
 */
using System.Xml.Serialization;
using System;

/// <summary>
/// Declared from the smallest unit to the largest, so the underlying values 0 to 4 rise with the
/// span.
/// </summary>
public enum TimeUnit
{
    Minutes,

    Hour,

    Day,

    Month,

    Year
}

/// <summary>
/// ReadOnly is 0 and is therefore the default for an unset field of this type.
/// </summary>
public enum AccessMode
{
    ReadOnly,

    ReadWrite
}

/// <summary>
/// One grant or account record. Every counter defaults to 1 except Level, which defaults to 0, so a
/// freshly built Account is not treated as an active grant.
/// </summary>
public class Account
{
    private string _DisplayName = string.Empty;

    /// <summary>
    /// Empty rather than null by default, so the case-insensitive Equals calls on it in
    /// AccessService do not throw for a new record.
    /// </summary>
    private string _UserName = string.Empty;

    /// <summary>
    /// Level 0 means inactive to HasActiveGrant, IsOwnedBy and FindActiveGrant; any positive value
    /// means active.
    /// </summary>
    private int _Level;

    private int _Tier = 1;

    private int _Quota = 1;

    private int _Rank = 1;

    private int _Weight = 1;

    private int _Score = 1;

    private int _Limit = 1;

    private int _Priority = 1;

    private int _Slot = 1;

    private int _Index = 1;

    private int _Capacity = 1;

    private int _Version = 1;

    public string DisplayName
    {
        set
        {
            this._DisplayName = value;
        }
        get
        {
            return this._DisplayName;
        }
    }

    public string UserName
    {
        set
        {
            this._UserName = value;
        }
        get
        {
            return this._UserName;
        }
    }

    public int Level
    {
        set
        {
            this._Level = value;
        }
        get
        {
            return this._Level;
        }
    }

    public int Tier
    {
        set
        {
            this._Tier = value;
        }
        get
        {
            return this._Tier;
        }
    }

    public int Quota
    {
        set
        {
            this._Quota = value;
        }
        get
        {
            return this._Quota;
        }
    }

    public int Rank
    {
        set
        {
            this._Rank = value;
        }
        get
        {
            return this._Rank;
        }
    }

    public int Weight
    {
        set
        {
            this._Weight = value;
        }
        get
        {
            return this._Weight;
        }
    }

    public int Score
    {
        set
        {
            this._Score = value;
        }
        get
        {
            return this._Score;
        }
    }

    public int Limit
    {
        set
        {
            this._Limit = value;
        }
        get
        {
            return this._Limit;
        }
    }

    public int Priority
    {
        set
        {
            this._Priority = value;
        }
        get
        {
            return this._Priority;
        }
    }

    public int Slot
    {
        set
        {
            this._Slot = value;
        }
        get
        {
            return this._Slot;
        }
    }

    public int Index
    {
        set
        {
            this._Index = value;
        }
        get
        {
            return this._Index;
        }
    }

    public int Capacity
    {
        set
        {
            this._Capacity = value;
        }
        get
        {
            return this._Capacity;
        }
    }

    public int Version
    {
        set
        {
            this._Version = value;
        }
        get
        {
            return this._Version;
        }
    }
}

/// <summary>
/// One authentication attempt as formatted by LogIt; the strings default to empty, so an unset
/// field adds nothing to the log line.
/// </summary>
public class AuditEntry
{
    private string _Detail = string.Empty;

    private string _Target = string.Empty;

    /// <summary>
    /// Captured in UTC when the entry is constructed, not when it is logged.
    /// </summary>
    private DateTime _Timestamp = DateTime.UtcNow;

    /// <summary>
    /// Defaults to true, so an attempt is recorded as a success unless a check sets it to false.
    /// </summary>
    private bool _Succeeded = true;

    /// <summary>
    /// Holds a single reason, so a later failing check overwrites an earlier one.
    /// </summary>
    private string _Reason = string.Empty;

    public string Detail
    {
        set
        {
            this._Detail = value;
        }
        get
        {
            return this._Detail;
        }
    }

    public string Target
    {
        set
        {
            this._Target = value;
        }
        get
        {
            return this._Target;
        }
    }

    public DateTime Timestamp
    {
        set
        {
            this._Timestamp = value;
        }
        get
        {
            return this._Timestamp;
        }
    }

    public bool Succeeded
    {
        set
        {
            this._Succeeded = value;
        }
        get
        {
            return this._Succeeded;
        }
    }

    public string Reason
    {
        set
        {
            this._Reason = value;
        }
        get
        {
            return this._Reason;
        }
    }
}
