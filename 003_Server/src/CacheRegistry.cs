using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Collections.Concurrent;
using BribeRel.Net.Server;

/// <summary>
/// Registry helpers that tie a client request to a cached result set, keyed by trimmed command text
/// plus the hash of the request text.
/// </summary>
static class CacheRegistry
{
    public static ConcurrentQueue<string> PendingKeys = new ConcurrentQueue<string>(); 
    public static ConcurrentDictionary<string, RuleSet> PendingRegistrations = new ConcurrentDictionary<string, RuleSet>();

    public static void Log(string sql, string CR, string message, string source)
    {
    }

    public static bool ContainsEntry(string sql, string CR)
    {
        // Same key as the other methods except sql is not trimmed here, so text with leading or
        // trailing spaces will not find an entry the others registered.
        var hash = BuildKey(CR);
        hash = sql + hash;
        return ServerHost.RouteRegistry.ContainsKey(hash);
    }

    public static bool TryAcquire(string sql, string CR, List<object> Parameters)
    {
        // An empty command is treated as already handled, so callers go on without registering
        // anything.
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (!Settings.EnableEncryption)
        {
            return false;
        }

        // Registration stops once the registry holds as many entries as the configured limit;
        // existing entries are not evicted.
        if (ServerHost.RouteRegistry.Count >= Settings.MaxRequestSize)
        {
            return false;
        }

        var hash = BuildKey(CR);
        var key = sql.Trim() + hash;

        if (ServerHost.RouteRegistry.ContainsKey(key))
        {
            return true;
        }

        // A pending rule only counts when its stored command text and request hash both match,
        // which guards against two requests whose key strings collide.
        if (PendingRegistrations.ContainsKey(key) && PendingRegistrations[key].Summary == sql && PendingRegistrations[key].Title == hash)
        {
            RuleSet pending = new RuleSet();
            // The pending rule is consumed here, so a second call with the same key can no longer
            // register from it.
            PendingRegistrations.TryRemove(key, out pending);
            // A pending rule with zero priority, or one another caller took first, is dropped
            // without registering.
            if (pending == null || pending.Priority == 0)
            {
                return false;
            }

            DatabaseQueryState state = new DatabaseQueryState();
            state.Title = CR;
            state.Name = hash;
            state.Path = sql;
            state.Excluded = pending.Excluded;
            state.Tags = pending.Tags;
            // The parameter list is stored by reference, and FindMatch later compares it item by
            // item against the caller's parameters.
            state.Items = Parameters;
            return ServerHost.RouteRegistry.TryAdd(key, state);
        }
        return false;
    }

    /// <summary>
    /// Copies the pending rule's term lists onto the result set without consuming the rule; any
    /// exception is swallowed and leaves the result set partly filled.
    /// </summary>
    public static void CopyPending(string sql, string CR, ref BribeRelResultSet resultSet)
    {
        var hash = BuildKey(CR);
        var key = sql.Trim() + hash;

        try
        {
            if (PendingRegistrations.ContainsKey(key) && PendingRegistrations[key].Summary == sql && PendingRegistrations[key].Title == hash)
            {
                foreach (var like in PendingRegistrations[key].Excluded)
                {
                    resultSet.RequiredTerms.Add(like);
                }
                foreach (var donot in PendingRegistrations[key].Tags)
                {
                    resultSet.ForbiddenTerms.Add(donot);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// The key is built from the result set's own request text, so it must equal the CR that was
    /// used when the entry was registered.
    /// </summary>
    public static bool AttachResultSet(string sql, BribeRelResultSet resultSet)
    {
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var hash = BuildKey(resultSet.SQLText);
        var key = sql.Trim() + hash;

        if (ServerHost.RouteRegistry.ContainsKey(key))
        {
            ServerHost.RouteRegistry[key].Result = resultSet;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removal also requires the stored path to equal the untrimmed sql, so the trimmed key alone
    /// is not enough.
    /// </summary>
    public static bool RemoveEntry(string sql, string CR)
    {
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var hash = BuildKey(CR);
        var key = sql.Trim() + hash;

        if (ServerHost.RouteRegistry.ContainsKey(key))
        {
            if (ServerHost.RouteRegistry[key].Path == sql)
            {
                DatabaseQueryState cc = new DatabaseQueryState();
                ServerHost.RouteRegistry.TryRemove(key, out cc);
                cc = null;

                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// returns the cached result set when the request, its terms and its parameters match a registered entry
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="CR"></param>
    /// <returns></returns>
    public static BribeRelResultSet FindMatch(string sql, string CR, List<object> Parameters)
    {
        // All checks must pass: every Excluded term is found in CR, every Tags term is absent from
        // CR or is null, and every parameter is equal by position.
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var hash = BuildKey(CR);
        var key = sql.Trim() + hash;

        if (ServerHost.RouteRegistry.ContainsKey(key) && ServerHost.RouteRegistry[key].Result != null && ServerHost.RouteRegistry[key].Path == sql)
        {
            var numMatches = 0;
            foreach (var like in ServerHost.RouteRegistry[key].Excluded)
            {
                // IndexOf with a string argument is culture-sensitive and case-sensitive, so
                // matching follows the current culture's rules.
                if (CR.IndexOf(like) > -1)
                {
                    numMatches += 1;
                }
            }

            if (numMatches == ServerHost.RouteRegistry[key].Excluded.Count)
            {
                //check donthavetheseones
                numMatches = 0;
                foreach (var donot in ServerHost.RouteRegistry[key].Tags)
                {
                    // A null tag counts as matched, and so does a tag that CR does not contain;
                    // an empty or whitespace tag never matches, so such an entry can never be
                    // returned.
                    if (donot == null)
                    {
                        numMatches++;
                    }
                    else if (!String.IsNullOrWhiteSpace(donot) && CR.IndexOf(donot) < 0)
                    {
                        numMatches += 1;
                    }
                }

                if (numMatches == ServerHost.RouteRegistry[key].Tags.Count)
                {
                    numMatches = 0;

                    var i = 0;
                    // If the counts differ, numMatches stays 0, which only equals Items.Count when
                    // the stored list is empty.
                    if (ServerHost.RouteRegistry[key].Items.Count == Parameters.Count)
                    {
                        while (i < Parameters.Count)
                        {
                            // A null parameter matches only a null one.
                            if (Equals(ServerHost.RouteRegistry[key].Items[i], Parameters[i]))
                            {
                                numMatches += 1;
                            }
                            i += 1;
                        }
                    }

                    if (numMatches == ServerHost.RouteRegistry[key].Items.Count)
                    {
                        // The hit count and access time are updated without a lock, so concurrent
                        // hits can lose increments.
                        ServerHost.RouteRegistry[key].Attempts += 1;
                        ServerHost.RouteRegistry[key].LastAccess = DateTime.UtcNow;
                        return ServerHost.RouteRegistry[key].Result;
                    }
                }
            }
            return null;
        }
        else
        {
            return null;
        }
    }

    public static string BuildKey(string CR)
    {
        //can be same type of query in theory.. but we should mark the end of a query so that things like "select 2" are not generic enough to well get chopped up.
        //as in: select 2 ,, seelct 23  <- does both contain the purge key "select 2"?? Yes ><  
        if (!CR.TrimEnd().EndsWith(";"))
        {
            CR += ";";
        }
        // string.GetHashCode is not stable across processes or runtimes, so these keys and any IDs
        // derived from them hold only within the running server.
        return CR.GetHashCode().ToString();
    }

    public static bool RemoveAllEntries(string sql, string tag, string item)
    {
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Matches entries for this path that carry the tag or have no tags at all, and whose
        // Excluded list contains item; the loop below removes each one.
        var matches = ServerHost.RouteRegistry.AsParallel().Where(x => x.Value.Path.Equals(sql) && (x.Value.Tags.Contains(tag) || x.Value.Tags.Count == 0) && x.Value.Excluded.Contains(item));
        foreach (var entry in matches)
        {
            if (ServerHost.RouteRegistry.ContainsKey(entry.Key))
            {
                DatabaseQueryState cc = new DatabaseQueryState();
                ServerHost.RouteRegistry.TryRemove(entry.Key, out cc);
                cc = null;
            }
        }
        return true;
    }
}
