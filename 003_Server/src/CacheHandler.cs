using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Caching;
using System.Collections.Concurrent;
using BribeRel.Net.Server;

/// <summary>
/// Runs cache commands against ServerHost.Cache; each collection has an ID that prefixes its item
/// keys, plus a tag index keyed by the full cache key.
/// </summary>
class CacheHandler
{
    //provision cache info
    private long GetNextCacheCollectionID()
    {
        // The lock makes each read-and-increment of the counter atomic, so generated keys are
        // never handed out twice.
        lock (ServerHost.BatchLock)
        {
            long rVal = ServerHost.BatchSize;
            ServerHost.BatchSize++;
            return rVal;
        }
    }
    /// <summary>
    /// Linear scan, case-insensitive; returns -1 when no collection has this name, and callers then
    /// build keys beginning with "-1".
    /// </summary>
    private long GetCacheDatabaseIDByCollectionName(string collectionname)
    {
        try
        {
            foreach (var item in ServerHost.IdToName)
            {
                if (item.Value.Equals(collectionname, StringComparison.OrdinalIgnoreCase))
                {
                    return item.Key;
                }
            }
        }
        catch
        {
        }
        return -1;
    }
    private string GetCacheDatabaseNameByCollectionID(int id)
    {
        try
        {
            if (ServerHost.IdToName.ContainsKey(id))
            {
                return ServerHost.IdToName[id];
            }
            else
            {
                return String.Empty;
            }
        }
        catch
            {
            }
        return String.Empty;
    }

    /// <summary>
    /// Removes only the name and tag-index maps; the items already in the cache stay there until
    /// they expire.
    /// </summary>
    private int RemoveCacheCollection(string collectionname)
    {
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking remove cache collection for CollectionName: " + collectionname);
        }


        var CollectionID = GetCacheDatabaseIDByCollectionName(collectionname);
        //get collection ID
        if (CollectionID == -1)
        {
            return 0;
        }


        {
            string value;
            if (ServerHost.IdToName.TryRemove(CollectionID, out value))
            {
                ConcurrentDictionary<string, List<string>> value1;
                ServerHost.IdToTagIndex.TryRemove(CollectionID, out value1);
                value1 = null;

            }
            value = null;
        }
        return 0;
    }
    public long GetOrAddId(string collectionname)
    {
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking provision cache collection for CollectionName: " + collectionname);
        }
        var CollectionID = GetCacheDatabaseIDByCollectionName(collectionname);

        if (CollectionID > -1)
        {
            return CollectionID;
        }

        // The ID is the request-key hash of the name, which can be negative or collide; on a
        // collision TryAdd fails and the existing ID is returned without being linked to this
        // name.
        long.TryParse(CacheRegistry.BuildKey(collectionname), out CollectionID);
        // This check can never be true, because a long always renders at least one digit.
        if (CollectionID.ToString().Length < 1)
        {
            CollectionID = ServerHost.ComputeStringHash(collectionname);
        }

        try
        {
            if (ServerHost.IdToName.TryAdd(CollectionID, collectionname))
            {
                try
                {
                    ServerHost.IdToTagIndex.TryAdd(CollectionID, new ConcurrentDictionary<string, List<string>>());
                }
                catch
                {
                }
            }
        }
        catch
        {
            CollectionID = -1;
        }
        return CollectionID;
    }
    public int AddItem(ref CacheRequest nct)
    {
        if (!ServerHost.IsInitialized)
        {
            nct.ErrorMessage = ServerCommandResponseTokens.CacheInactive;
            return 1;
        }

        if (nct.Value == null)
        {
            nct.ErrorMessage = ErrorMsg.CacheGenericNothingErrorMessage;
            return 1;
        }


        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking to add data to cache with key: " + nct.Key + " with collection key: " + nct.Collection);
        }

        string rVal = nct.Key;

         //provision collection if first request..
        int ProvisionAttempts = 5;
        var CollectionID = GetCacheDatabaseIDByCollectionName(nct.Collection);
        while (CollectionID == -1)
        {
            CollectionID = GetOrAddId(nct.Collection);
            ProvisionAttempts -= 1;
            if (ProvisionAttempts < 0)
            {
                nct.ErrorMessage = "Failed to provision collection after 5 tries with collection key: " + nct.Collection;
                return 1;
            }
        }

        if (String.IsNullOrWhiteSpace(nct.Key))
        {
            // A blank key gets the next counter value, which is returned to the client as the new
            // key.
            rVal = GetNextCacheCollectionID().ToString();
        }
        rVal = CollectionID.ToString() + ServerHost.cacheidentitystringseparator + rVal;


        if (ServerHost.Cache.Contains(rVal))
        {
            // Strips the collection prefix up to the first underscore, so replies show only the
            // client's key; this assumes the separator is an underscore.
            if (rVal.IndexOf('_') > -1)
            {
                rVal = rVal.Substring(rVal.IndexOf('_') + 1);
            }
            nct.ErrorMessage = ErrorMsg.CacheDuplicateKeyError + rVal;
            return 1;
        }
        //else
        CacheItemPolicy policy = new CacheItemPolicy();

        // A non-positive amount is possible here when callers other than BuildRequest set it; it
        // gives an expiration now or in the past.
        switch (nct.ExpiryUnit)
        {
            case TimeUnit.Minutes:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(nct.ExpiryAmount);
                break;
            case TimeUnit.Hour:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(nct.ExpiryAmount);
                break;
            case TimeUnit.Day:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddDays(nct.ExpiryAmount);
                break;
            case TimeUnit.Month:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddMonths(nct.ExpiryAmount);
                break;
            case TimeUnit.Year:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddYears(nct.ExpiryAmount);
                break;
            default:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddYears(1);
                break;
        }

        // If Add fails, the method still reports success and returns the key with no tag index
        // entry.
        if (ServerHost.Cache.Add(rVal, nct.Value, policy))
        {
            //add info about keys etc
            try
            {
                var cannot_use = new List<string>();
                // Tags is null when the request had no tags field; the item is still indexed.
                var split = (nct.Tags ?? String.Empty).Split(new char[] { Convert.ToChar(',') });
                if (split != null)
                {
                    foreach (var item in split)
                    {
                        try
                        {

                            cannot_use.Add(item.Trim());
                        }
                        catch
                        {
                        }
                    }
                }

                // The index key is the full prefixed cache key; DropCollection and SearchItems
                // pass it back to the cache directly. An update replaces the item's tags.
                ServerHost.IdToTagIndex[CollectionID][rVal] = cannot_use;
            }
            catch
            {

            }
        }


        if (rVal.IndexOf('_') > -1)
        {
            rVal = rVal.Substring(rVal.IndexOf('_') + 1);
        }



        nct.Results.Add(System.Text.Encoding.UTF8.GetBytes(rVal.Trim().ToString()));
        return 0;

        

    }
    public int GetItem(ref CacheRequest nct)
    {
        if (!ServerHost.IsInitialized)
        {
            nct.ErrorMessage = ServerCommandResponseTokens.CacheInactive;
            return 1;
        }
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking to get cache data with key: " + nct.Key + " in collection: " + nct.Collection);
        }


        string lookup = String.Empty;
        lookup = GetCacheDatabaseIDByCollectionName(nct.Collection).ToString() + ServerHost.cacheidentitystringseparator + nct.Key;


        if (!ServerHost.Cache.Contains(lookup))
        {
            nct.ErrorMessage = ErrorMsg.CacheKeyNotFound + nct.Key;
            return 1;
        }

        try
        {
            nct.Results.Add((byte[])ServerHost.Cache.Get(lookup));
        }
        catch (Exception e)
        {
            nct.ErrorMessage = ErrorMsg.CacheKeyNotFound + nct.Key;
            return 1;
        }
        return 0;


    }

    public long GetCount()
    {
        return ServerHost.Cache.GetCount();
    }

    public long GetCollectionCount(ref CacheRequest nct)
    {
        var CollectionID = GetCacheDatabaseIDByCollectionName(nct.Collection);
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking to get cache data with collection key: " + nct.Collection);
        }

        if (ServerHost.IdToTagIndex.ContainsKey(CollectionID))
        {
            // Counts index entries, which include items that have expired from the cache.
            var rVal = ServerHost.IdToTagIndex[CollectionID].Count;
            nct.Results.Add(System.Text.Encoding.UTF8.GetBytes(rVal.ToString()));
        }
        else
        {
            nct.Results.Add(System.Text.Encoding.UTF8.GetBytes("0"));
        }
        
        return 0;

    }
    
    public long ListCollections(ref CacheRequest nct)
    {
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking to get cache collection names");
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        //return a whole bunch of collection names 
        foreach (var item in ServerHost.IdToName)
        {
            // Every name is followed by the separator, including the last, so clients should
            // ignore the trailing empty field.
            sb.Append(item.Value + ServerHost.cacheidentitystringseparator);
        }

        nct.Results.Add(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
        return 0;

    }

    public long DropCollection(ref CacheRequest nct)
    {
        var CollectionID = GetCacheDatabaseIDByCollectionName(nct.Collection);
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking drop cache collection with collection key: " + nct.Collection);
        }

        if (ServerHost.IdToTagIndex.ContainsKey(CollectionID))
        {
            //remove resultsets for matched sql cache entries
            foreach (var item in ServerHost.IdToTagIndex[CollectionID])
            {
                try
                {
                    // Items are removed before the maps are touched, so a failure partway leaves
                    // the collection still registered.
                    ServerHost.Cache.Remove(item.Key);
                }
                catch
                {
                    nct.ErrorMessage = ErrorMsg.CacheDropFailure;
                    return 1;
                }
            }

            //remove the sql pairs location
            try
            {
                ConcurrentDictionary<string, List<string>> cc_rVal;
                ServerHost.IdToTagIndex.TryRemove(CollectionID, out cc_rVal);
            }
            catch
            {
                nct.ErrorMessage = ErrorMsg.CacheKeyIdDictionaryDropError;
                return 1;
            }

            //remove id name pair
            try
            {
                string id_rVal;
                ServerHost.IdToName.TryRemove(CollectionID, out id_rVal);

            }
            catch
            {
                nct.ErrorMessage = ErrorMsg.CacheIdNameDictionaryDropError;
                return 1;
            }



        }
        // Dropping a collection that does not exist still reports OK.
        nct.Results.Add(System.Text.Encoding.UTF8.GetBytes(ServerCommandResponseTokens.CacheOK));
        return 0;

    }

    public bool RemoveItem(ref CacheRequest nct)
    {
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking remove cache item with key: " + nct.Key + " for collection with name: " + nct.Collection);
        }

        var CollectionID = GetCacheDatabaseIDByCollectionName(nct.Collection);
        var lookup = CollectionID.ToString() + ServerHost.cacheidentitystringseparator + nct.Key;
        if (ServerHost.Cache.Remove(lookup) != null)
        {
            if (ServerHost.IdToTagIndex.TryGetValue(CollectionID, out var index)) { index.TryRemove(lookup, out _); }
            return true; 
        }
        else
        {
            return false;
        }
        
    }

    /// <summary>
    /// Implemented as remove then add, so the item briefly disappears and gets a fresh expiry; an
    /// update without a value is refused before the old item is removed.
    /// </summary>
    public int UpdateItem(ref CacheRequest nct)
    {
        if (!ServerHost.IsInitialized)
        {
            nct.ErrorMessage = ServerCommandResponseTokens.CacheInactive;
            return 1;
        }

        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking update cache item with key: " + nct.Key + " in collection with name: " + nct.Collection);
        }

        var lookup = GetCacheDatabaseIDByCollectionName(nct.Collection).ToString() + ServerHost.cacheidentitystringseparator + nct.Key;

        if (!ServerHost.Cache.Contains(lookup))
        {
            nct.ErrorMessage = ErrorMsg.CacheKeyNotFound + nct.Key;
            return 1;
        }
        else if (nct.Value == null)
        {
            nct.ErrorMessage = ErrorMsg.CacheGenericNothingErrorMessage;
            return 1;
        }
        else if (RemoveItem(ref nct))
        {
            if (AddItem(ref nct) != 0)
            {
                nct.ErrorMessage = ErrorMsg.CacheUpdateAddFailure;
                return 1;
            }
        }
        else
        {
            nct.ErrorMessage = ErrorMsg.CacheUpdateError;
            return 1;
        }

        return 0;

    }
    public int AddOrUpdateItem(ref CacheRequest nct)
    {
        if (!ServerHost.IsInitialized)
        {
            nct.ErrorMessage = ServerCommandResponseTokens.CacheInactive;
            return 1;
        }

        if (String.IsNullOrWhiteSpace(nct.Key))
        {
            nct.ErrorMessage = ErrorMsg.CacheAddOrUpdateKeyFormatError;
            return 1;
        }

        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking add or update cache item with key: " + nct.Key + " for collection with name: " + nct.Collection);
        }
        //equivalent to add or update in BribeRel itself
        var lookup = GetCacheDatabaseIDByCollectionName(nct.Collection).ToString() + ServerHost.cacheidentitystringseparator + nct.Key;


        if (ServerHost.Cache.Contains(lookup))
        {
            return UpdateItem(ref nct);
        }
        return AddItem(ref nct);

    }
    public int SearchItems(ref CacheRequest nct)
    {
        nct.Results = new List<byte[]>();
        var CollectionID = GetCacheDatabaseIDByCollectionName(nct.Collection);
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking search of cache collection by lookup key: " + nct.Tags + " in collection key: " + nct.Collection);
        }

        // This check never fires, because a long always renders at least one digit; an unknown
        // collection is instead caught by the index lookup below.
        if (CollectionID.ToString().Length < 1)
        {
            nct.ErrorMessage = ErrorMsg.CacheCollectionIDDNE;
            return 1;
        }

        if (!String.IsNullOrWhiteSpace(nct.Key))
        {
            try
            {
                // Indexing a missing key yields null without throwing, so an absent key is
                // returned as a null result rather than an error.
                nct.Results.Add((byte[])ServerHost.Cache[CollectionID + ServerHost.cacheidentitystringseparator + nct.Key]);
            }
            catch
            {
                nct.ErrorMessage = ErrorMsg.CacheKeyNotFound + nct.Key;
                return 1;
            }
        }
        else
        {
            if (!ServerHost.IdToTagIndex.ContainsKey(CollectionID))
            {
                nct.ErrorMessage = ErrorMsg.CacheCollectionWithNameDNE + nct.Collection;
                return 1;
            }

            var list = ServerHost.IdToTagIndex[CollectionID];

            // "*" lists the whole collection; any other value, or none, must equal one stored tag
            // exactly, since comparison is case-sensitive after the tags were trimmed.
            if (!"*".Equals(nct.Tags?.Trim()))
            {
                var lookupval = nct.Tags;

                // The rows are materialized first so the parallel query finishes before results
                // are gathered; the output order is not defined.
                var rVal = list.AsParallel().Where(x=>x.Value.Contains(lookupval)).ToList();
                foreach (var item in rVal)
                {
                    try
                    {
                        nct.Results.Add((byte[])ServerHost.Cache.Get(item.Key));
                    }
                    catch
                    {
                        nct.ErrorMessage = ErrorMsg.CacheKeyParallelLookupError;
                        return 1;
                    }
                }

            }
            else
            {
                foreach (var item in list)
                {
                    try
                    {
                        nct.Results.Add((byte[])ServerHost.Cache.Get(item.Key));
                    }
                    catch
                    {
                        nct.ErrorMessage = ErrorMsg.CacheKeySearchError;
                        return 1;
                    }
               }

            }
        }

        return 0;
    }

    public int ListCacheIds(ref CacheRequest nct)
    {
       
        nct.Results = new List<byte[]>();
        var CollectionID = GetCacheDatabaseIDByCollectionName(nct.Collection);
        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("Seeking search of cache collection by lookup key: " + nct.Tags + " in collection key: " + nct.Collection);
        }

        if (CollectionID.ToString().Length < 1)
        {
            nct.ErrorMessage = ErrorMsg.CacheCollectionIDDNE;
            return 1;
        }
        if (!ServerHost.IdToTagIndex.ContainsKey(CollectionID))
        {
            nct.ErrorMessage = ErrorMsg.CacheCollectionWithNameDNE + nct.Collection;
            return 1;
        }
        var list = ServerHost.IdToTagIndex[CollectionID];

        System.Text.StringBuilder sb = new System.Text.StringBuilder();


    
        foreach (var item in list)
        {
            try
            {
                // Removes the collection prefix wherever it appears in the key, not only at the
                // start.
                var newkey = item.Key.Replace(CollectionID.ToString() + ServerHost.cacheidentitystringseparator, String.Empty).Trim();
                sb.Append(newkey);
                sb.Append(ServerConstants.pingResponseAndSeparator);
            }
            catch
            {
                nct.ErrorMessage = ErrorMsg.CacheCollectionSearchCachedIDError;
                return 1;

            }
        }

        nct.Results.Add(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
                    
        return 0;

    }

    public static bool IsValidKey(string key)
    {
        if (NativeDatabase.IsValidFolderName(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns two strings, amount and unit; any failure gives two empties, which BuildRequest
    /// turns into one unit of the default year.
    /// </summary>
    public static string[] ParseExpiry(string expiry)
    {
        string[] separators = new string[] { "", "" };
        string[] units = new string[] { "", "", "", "", "", "", "", "", "", "" };
        string[] parts = (expiry ?? String.Empty).Split(separators, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2)
        {
            parts = new string[2];
            parts[0] = "";
            parts[1] = "";
        }
        else
        {
            int amount = 0;
            // Zero, negative or unparsable amounts clear the field, so BuildRequest raises them to
            // 1.
            int.TryParse(parts[0], out amount);
            if (amount == 0)
            {
                parts[0] = "";
            }
            else
            {
                parts[0] = amount.ToString();
            }

            if (!units.Contains(parts[1].ToLowerInvariant().Trim()))
            {
                parts[1] = "";
            }
            else
            {
                parts[1] = parts[1].Trim();
            }
        }

        if (ServerHost.FaultCount > 0)
        {
            ServerHost.WriteLog("" + expiry);
        }
        return parts;
    }

    /// <summary>
    /// Parameter slots: 4 is the collection, 5 the key, 6 the tags and 7 the expiry; a short array
    /// throws and the error code from AppendLog is returned.
    /// </summary>
    public int BuildRequest(ref CommandRequest request, out CacheRequest nct)
    {
        CacheRequest rVal = new CacheRequest();
        nct = rVal;
        try
        {
            if (!String.IsNullOrWhiteSpace(request.Parameters[5]))
            {
                rVal.Key = request.Parameters[5].Trim();
            }
            rVal.Command = request.Token;
            if (!String.IsNullOrWhiteSpace(request.Parameters[4]))
            {
                rVal.Collection = request.Parameters[4];
            }
            else
            {
                rVal.Collection = "";
            }
            // Timeout is used here as the count of supplied fields that gates access to the
            // optional slots.
            if (request.Timeout > 6)
            {
                rVal.Tags = request.Parameters[6];
            }

            if (request.Token == ServerCommandTokens.CacheAdd || request.Token == ServerCommandTokens.CacheUpdate || request.Token == ServerCommandTokens.CacheAddOrUpdate)
            {
                if (request.Timeout > 7)
                {
                    rVal.ExpiryText = request.Parameters[7];
                }
                rVal.Value = request.Payload;

                string[] parts = ParseExpiry(rVal.ExpiryText);
                if (parts.Length == 2)
                {
                    int amount = -1;
                    int.TryParse(parts[0], out amount);
                    if (amount < 1)
                    {
                        amount = 1;
                    }
                    rVal.ExpiryAmount = amount;

                    parts[1] = parts[1].ToLower().Trim();
                    // These checks run in sequence, so when several match, the last one wins.
                    if (parts[1].IndexOf("") > -1)
                    {
                        rVal.ExpiryUnit = TimeUnit.Minutes;
                    }
                    if (parts[1].IndexOf("") > -1)
                    {
                        rVal.ExpiryUnit = TimeUnit.Hour;
                    }
                    if (parts[1].IndexOf("") > -1)
                    {
                        rVal.ExpiryUnit = TimeUnit.Day;
                    }
                    if (parts[1].IndexOf("") > -1)
                    {
                        rVal.ExpiryUnit = TimeUnit.Month;
                    }
                    if (parts[1].IndexOf("") > -1)
                    {
                        rVal.ExpiryUnit = TimeUnit.Year;
                    }
                }
                parts = null;
            }

            nct = rVal;
            return 0;
        }
        catch (Exception e)
        {
            return DbDiagnostics.AppendLog("", "", e.Message, 0);
        }
    }

    public CacheRequest Execute(ref CommandRequest request)
    {
        CacheRequest nct = new CacheRequest();
        int rVal = BuildRequest(ref request, out nct);
        if (rVal == 0)
        {
            switch (nct.Command)
            {
                case ServerCommandTokens.CacheAdd:
                    AddItem(ref nct);
                    break;
                case ServerCommandTokens.CacheUpdate:
                    UpdateItem(ref nct);
                    break;
                case ServerCommandTokens.CacheAddOrUpdate:
                    AddOrUpdateItem(ref nct);
                    break;
                case ServerCommandTokens.CacheGet:
                    GetItem(ref nct);
                    break;
                case ServerCommandTokens.CacheCollectionCount:
                    GetCollectionCount(ref nct);
                    break;
                case ServerCommandTokens.CacheRemove:
                    // Both branches reply the same way, so the client cannot tell from the reply
                    // whether anything was removed.
                    if (RemoveItem(ref nct))
                    {
                        nct.Results.Add(System.Text.Encoding.UTF8.GetBytes(nct.Key + ""));
                    }
                    else
                    {
                        nct.Results.Add(System.Text.Encoding.UTF8.GetBytes(nct.Key + ""));
                    }
                    break;
                case ServerCommandTokens.CacheSearch:
                    SearchItems(ref nct);
                    break;
                case ServerCommandTokens.CacheCollectionList:
                    ListCollections(ref nct);
                    break;
                case ServerCommandTokens.CacheDropCollection:
                    DropCollection(ref nct);
                    break;
                case ServerCommandTokens.CacheCollectionCacheIds:
                    ListCacheIds(ref nct);
                    break;
                default:
                    break;
            }
        }
        else if (rVal < 250)
        {
            nct.ErrorMessage = DbDiagnostics.ErrorName(rVal);
        }
        else
        {
            nct.ErrorMessage = DbDiagnostics.ErrorName(7);
        }
        return nct;
    }
}
