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

    public static void Log(string sql, string clientRequest, string message, string source)
    {
    }

    public static bool ContainsEntry(string sql, string clientRequest)
    {
        // Same key as the other methods except sql is not trimmed here, so text with leading or
        // trailing spaces will not find an entry the others registered.
        var hash = BuildKey(clientRequest);
        hash = sql + hash;
        return ServerHost.QueryCacheRegistry.ContainsKey(hash);
    }

    public static bool TryAcquire(string sql, string clientRequest, List<object> parameters)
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
        if (ServerHost.QueryCacheRegistry.Count >= Settings.MaxRequestSize)
        {
            return false;
        }

        var hash = BuildKey(clientRequest);
        var key = sql.Trim() + hash;

        if (ServerHost.QueryCacheRegistry.ContainsKey(key))
        {
            return true;
        }

        // A pending rule only counts when its stored command text and request hash both match,
        // which guards against two requests whose key strings collide.
        if (PendingRegistrations.ContainsKey(key) && PendingRegistrations[key].Sql == sql && PendingRegistrations[key].RequestHash == hash)
        {
            // The pending rule is consumed here, so a second call with the same key can no longer
            // register from it.
            PendingRegistrations.TryRemove(key, out RuleSet pending);
            // A pending rule with zero priority, or one another caller took first, is dropped
            // without registering.
            if (pending == null || pending.Priority == 0)
            {
                return false;
            }

            DatabaseQueryState state = new DatabaseQueryState();
            state.ClientRequest = clientRequest;
            state.RequestHash = hash;
            state.Sql = sql;
            state.RequiredTerms = pending.RequiredTerms;
            state.ForbiddenTerms = pending.ForbiddenTerms;
            // The parameter list is stored by reference, and FindMatch later compares it item by
            // item against the caller's parameters.
            state.Parameters = parameters;
            return ServerHost.QueryCacheRegistry.TryAdd(key, state);
        }
        return false;
    }

    /// <summary>
    /// Copies the pending rule's term lists onto the result set without consuming the rule; any
    /// exception is swallowed and leaves the result set partly filled.
    /// </summary>
    public static void CopyPending(string sql, string clientRequest, ref BribeRelResultSet resultSet)
    {
        var hash = BuildKey(clientRequest);
        var key = sql.Trim() + hash;

        try
        {
            if (PendingRegistrations.ContainsKey(key) && PendingRegistrations[key].Sql == sql && PendingRegistrations[key].RequestHash == hash)
            {
                foreach (var term in PendingRegistrations[key].RequiredTerms)
                {
                    resultSet.RequiredTerms.Add(term);
                }
                foreach (var term in PendingRegistrations[key].ForbiddenTerms)
                {
                    resultSet.ForbiddenTerms.Add(term);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// The key is built from the result set's own request text, so it must equal the client request that
    /// was used when the entry was registered.
    /// </summary>
    public static bool AttachResultSet(string sql, BribeRelResultSet resultSet)
    {
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var hash = BuildKey(resultSet.SQLText);
        var key = sql.Trim() + hash;

        if (ServerHost.QueryCacheRegistry.ContainsKey(key))
        {
            ServerHost.QueryCacheRegistry[key].Result = resultSet;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removal also requires the stored path to equal the untrimmed sql, so the trimmed key alone
    /// is not enough.
    /// </summary>
    public static bool RemoveEntry(string sql, string clientRequest)
    {
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var hash = BuildKey(clientRequest);
        var key = sql.Trim() + hash;

        if (ServerHost.QueryCacheRegistry.ContainsKey(key))
        {
            if (ServerHost.QueryCacheRegistry[key].Sql == sql)
            {
                ServerHost.QueryCacheRegistry.TryRemove(key, out _);

                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// returns the cached result set when the request, its terms and its parameters match a registered entry
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="clientRequest"></param>
    /// <returns></returns>
    public static BribeRelResultSet FindMatch(string sql, string clientRequest, List<object> parameters)
    {
        // All checks must pass: every required term is found in the client request, every forbidden
        // term is absent from it or is null, and every parameter is equal by position.
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var hash = BuildKey(clientRequest);
        var key = sql.Trim() + hash;

        if (ServerHost.QueryCacheRegistry.ContainsKey(key) && ServerHost.QueryCacheRegistry[key].Result != null && ServerHost.QueryCacheRegistry[key].Sql == sql)
        {
            var numMatches = 0;
            foreach (var term in ServerHost.QueryCacheRegistry[key].RequiredTerms)
            {
                // IndexOf with a string argument is culture-sensitive and case-sensitive, so
                // matching follows the current culture's rules.
                if (clientRequest.IndexOf(term) > -1)
                {
                    numMatches += 1;
                }
            }

            if (numMatches == ServerHost.QueryCacheRegistry[key].RequiredTerms.Count)
            {
                //check donthavetheseones
                numMatches = 0;
                foreach (var term in ServerHost.QueryCacheRegistry[key].ForbiddenTerms)
                {
                    // A null tag counts as matched, and so does a tag that the request does not contain;
                    // an empty or whitespace tag never matches, so such an entry can never be
                    // returned.
                    if (term == null)
                    {
                        numMatches++;
                    }
                    else if (!String.IsNullOrWhiteSpace(term) && clientRequest.IndexOf(term) < 0)
                    {
                        numMatches += 1;
                    }
                }

                if (numMatches == ServerHost.QueryCacheRegistry[key].ForbiddenTerms.Count)
                {
                    numMatches = 0;

                    var i = 0;
                    // If the counts differ, numMatches stays 0, which only equals Parameters.Count when
                    // the stored list is empty.
                    if (ServerHost.QueryCacheRegistry[key].Parameters.Count == parameters.Count)
                    {
                        while (i < parameters.Count)
                        {
                            // A null parameter matches only a null one.
                            if (Equals(ServerHost.QueryCacheRegistry[key].Parameters[i], parameters[i]))
                            {
                                numMatches += 1;
                            }
                            i += 1;
                        }
                    }

                    if (numMatches == ServerHost.QueryCacheRegistry[key].Parameters.Count)
                    {
                        // The hit count and access time are updated without a lock, so concurrent
                        // hits can lose increments.
                        ServerHost.QueryCacheRegistry[key].Hits += 1;
                        ServerHost.QueryCacheRegistry[key].LastAccess = DateTime.UtcNow;
                        return ServerHost.QueryCacheRegistry[key].Result;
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

    public static string BuildKey(string clientRequest)
    {
        //can be same type of query in theory.. but we should mark the end of a query so that things like "select 2" are not generic enough to well get chopped up.
        //as in: select 2 ,, seelct 23  <- does both contain the purge key "select 2"?? Yes ><  
        if (!clientRequest.TrimEnd().EndsWith(";"))
        {
            clientRequest += ";";
        }
        // string.GetHashCode is not stable across processes or runtimes, so these keys and any IDs
        // derived from them hold only within the running server.
        return clientRequest.GetHashCode().ToString();
    }

    public static bool RemoveAllEntries(string sql, string tag, string item)
    {
        if (sql.Equals("", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Matches entries for this path that carry the tag or have no tags at all, and whose
        // RequiredTerms list contains item; the loop below removes each one.
        var matches = ServerHost.QueryCacheRegistry.AsParallel().Where(x => x.Value.Sql.Equals(sql) && (x.Value.ForbiddenTerms.Contains(tag) || x.Value.ForbiddenTerms.Count == 0) && x.Value.RequiredTerms.Contains(item));
        foreach (var entry in matches)
        {
            if (ServerHost.QueryCacheRegistry.ContainsKey(entry.Key))
            {
                ServerHost.QueryCacheRegistry.TryRemove(entry.Key, out _);
            }
        }
        return true;
    }
}
