/*
 * Serves cache commands over an in-process MemoryCache in which every item belongs to a named
 * collection. Execute turns a CommandRequest into a CacheRequest through BuildRequest and
 * dispatches on the command token. The handlers write results or an error message back into that
 * same request object. State is shared through ServerHost: IdToName maps collection ids to names,
 * IdToTagIndex maps each id to its full item keys and their tags, and Cache holds the values under
 * keys made of the collection id, the separator and the item key. Collections are created on first
 * add; drop, search, count and id listing walk the tag index rather than the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Caching;
using System.Collections.Concurrent;
using BribeRel.Net.Server;

class CacheHandler
{
    //provision cache info
    private long GetNextCacheCollectionID()
    {
        lock (ServerHost.CacheKeyLock)
        {
            long id = ServerHost.NextCacheKey;
            ServerHost.NextCacheKey++;
            return id;
        }
    }
    /// <summary>
    /// Finds the id by a linear scan of IdToName with case-insensitive comparison, so "Orders" and
    /// "orders" resolve to the same collection. The result -1 means not found, and any error also
    /// falls through to -1. Callers treat -1 as the signal to provision, or in lookups let it
    /// become the key prefix.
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
    /// <summary>
    /// Reverse lookup by id; an absent id and an error both give an empty string.
    /// </summary>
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
    /// Removes the name entry and, only if that succeeded, the tag index entry. Cache items are
    /// left in place, and the result is 0 whether or not the collection existed.
    /// </summary>
    private int RemoveCacheCollection(string collectionname)
    {
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking remove cache collection for CollectionName: " + collectionname);
        }


        var collectionId = GetCacheDatabaseIDByCollectionName(collectionname);
        //get collection ID
        if (collectionId == -1)
        {
            return 0;
        }


        {
            if (ServerHost.IdToName.TryRemove(collectionId, out _))
            {
                ServerHost.IdToTagIndex.TryRemove(collectionId, out _);
            }
        }
        return 0;
    }
    /// <summary>
    /// Returns the existing id when the name is already known; otherwise it derives a new id from a
    /// hash of the name and registers it together with an empty tag index.
    /// </summary>
    public long GetOrAddId(string collectionname)
    {
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking provision cache collection for CollectionName: " + collectionname);
        }
        var collectionId = GetCacheDatabaseIDByCollectionName(collectionname);

        if (collectionId > -1)
        {
            return collectionId;
        }

        // BuildKey appends ";" and returns an int hash as text, so the id for "orders" is the hash
        // of "orders;" parsed into a long.
        long.TryParse(CacheRegistry.BuildKey(collectionname), out collectionId);
        if (collectionId.ToString().Length < 1)
        {
            collectionId = ServerHost.ComputeStringHash(collectionname);
        }

        try
        {
            // TryAdd returns false when the id is already present, for instance after another
            // thread provisioned the same name, and the id is still returned. The empty tag index
            // is created only by the thread whose add won.
            if (ServerHost.IdToName.TryAdd(collectionId, collectionname))
            {
                try
                {
                    ServerHost.IdToTagIndex.TryAdd(collectionId, new ConcurrentDictionary<string, List<string>>());
                }
                catch
                {
                }
            }
        }
        catch
        {
            // -1 comes back only when adding to the maps throws, which makes AddItem try again.
            collectionId = -1;
        }
        return collectionId;
    }
    /// <summary>
    /// Stores a value under the collection-prefixed key and provisions the collection on first use.
    /// It generates a key when none is given and records the item's tags in the collection's index.
    /// It returns 0 with the bare key in Results, or 1 with ErrorMessage set.
    /// </summary>
    public int AddItem(ref CacheRequest cacheRequest)
    {
        if (!ServerHost.IsInitialized)
        {
            cacheRequest.ErrorMessage = ServerCommandResponseTokens.CacheInactive;
            return 1;
        }

        if (cacheRequest.Value == null)
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheGenericNothingErrorMessage;
            return 1;
        }


        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking to add data to cache with key: " + cacheRequest.Key + " with collection key: " + cacheRequest.Collection);
        }

        string key = cacheRequest.Key;

         //provision collection if first request..
        int provisionAttempts = 5;
        var collectionId = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection);
        // Retries while provisioning keeps returning -1; the counter bounds the retries, so a
        // failure that persists ends with an error rather than spinning.
        while (collectionId == -1)
        {
            collectionId = GetOrAddId(cacheRequest.Collection);
            provisionAttempts -= 1;
            if (provisionAttempts < 0)
            {
                cacheRequest.ErrorMessage = "Failed to provision collection after 5 tries with collection key: " + cacheRequest.Collection;
                return 1;
            }
        }

        // An empty or whitespace key gets the next counter value, so repeated keyless adds yield
        // distinct keys.
        if (String.IsNullOrWhiteSpace(cacheRequest.Key))
        {
            key = GetNextCacheCollectionID().ToString();
        }
        // With collection id 123 and key "a", the stored key is "123", then the separator, then
        // "a". Every other handler rebuilds this same form to find the item.
        key = collectionId.ToString() + ServerHost.CacheKeySeparator + key;


        // A duplicate is rejected rather than overwritten. The error reports the key after
        // dropping everything up to and including its first underscore.
        if (ServerHost.Cache.Contains(key))
        {
            if (key.IndexOf('_') > -1)
            {
                key = key.Substring(key.IndexOf('_') + 1);
            }
            cacheRequest.ErrorMessage = ErrorMsg.CacheDuplicateKeyError + key;
            return 1;
        }
        //else
        CacheItemPolicy policy = new CacheItemPolicy();

        // ExpiryAmount counts ExpiryUnit forward from now; for example, amount 3 with Day expires
        // three days ahead. Any unit not listed falls back to one year.
        switch (cacheRequest.ExpiryUnit)
        {
            case TimeUnit.Minutes:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(cacheRequest.ExpiryAmount);
                break;
            case TimeUnit.Hour:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(cacheRequest.ExpiryAmount);
                break;
            case TimeUnit.Day:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddDays(cacheRequest.ExpiryAmount);
                break;
            case TimeUnit.Month:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddMonths(cacheRequest.ExpiryAmount);
                break;
            case TimeUnit.Year:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddYears(cacheRequest.ExpiryAmount);
                break;
            default:
                policy.AbsoluteExpiration = DateTimeOffset.Now.AddYears(1);
                break;
        }

        // MemoryCache.Add returns false if the key appeared after the Contains check, and in that
        // case no tag index entry is written.
        if (ServerHost.Cache.Add(key, cacheRequest.Value, policy))
        {
            //add info about keys etc
            try
            {
                // Tags are comma separated and trimmed, so "red, blue" is indexed as "red" and
                // "blue". A missing Tags string splits into one empty tag.
                var tags = new List<string>();
                // Tags is null when the request had no tags field; the item is still indexed.
                var split = (cacheRequest.Tags ?? String.Empty).Split(new char[] { Convert.ToChar(',') });
                if (split != null)
                {
                    foreach (var item in split)
                    {
                        try
                        {

                            tags.Add(item.Trim());
                        }
                        catch
                        {
                        }
                    }
                }

                // The index key is the full prefixed cache key; DropCollection and SearchItems
                // pass it back to the cache directly. An update replaces the item's tags.
                ServerHost.IdToTagIndex[collectionId][key] = tags;
            }
            catch
            {

            }
        }


        // The prefix is cut at the first underscore so the caller gets the item key back; a
        // generated key is how a keyless caller learns its item's name.
        if (key.IndexOf('_') > -1)
        {
            key = key.Substring(key.IndexOf('_') + 1);
        }



        cacheRequest.Results.Add(System.Text.Encoding.UTF8.GetBytes(key.Trim().ToString()));
        return 0;

        

    }
    /// <summary>
    /// Reads a value by rebuilding the prefixed key. An unknown collection name gives id -1, so the
    /// lookup uses "-1" as its prefix.
    /// </summary>
    public int GetItem(ref CacheRequest cacheRequest)
    {
        if (!ServerHost.IsInitialized)
        {
            cacheRequest.ErrorMessage = ServerCommandResponseTokens.CacheInactive;
            return 1;
        }
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking to get cache data with key: " + cacheRequest.Key + " in collection: " + cacheRequest.Collection);
        }


        string lookup = String.Empty;
        lookup = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection).ToString() + ServerHost.CacheKeySeparator + cacheRequest.Key;


        if (!ServerHost.Cache.Contains(lookup))
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheKeyNotFound + cacheRequest.Key;
            return 1;
        }

        try
        {
            // The stored value is cast to byte[]; a value of any other type throws here and is
            // reported as not found.
            cacheRequest.Results.Add((byte[])ServerHost.Cache.Get(lookup));
        }
        catch (Exception e)
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheKeyNotFound + cacheRequest.Key;
            return 1;
        }
        return 0;


    }

    /// <summary>
    /// Counts every item in the cache across all collections.
    /// </summary>
    public long GetCount()
    {
        return ServerHost.Cache.GetCount();
    }

    /// <summary>
    /// Reports, as UTF-8 text, the number of keys in the collection's tag index, or "0" for an
    /// unknown collection. The count comes from the index, not from a scan of live cache items.
    /// </summary>
    public long GetCollectionCount(ref CacheRequest cacheRequest)
    {
        var collectionId = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection);
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking to get cache data with collection key: " + cacheRequest.Collection);
        }

        if (ServerHost.IdToTagIndex.ContainsKey(collectionId))
        {
            var count = ServerHost.IdToTagIndex[collectionId].Count;
            cacheRequest.Results.Add(System.Text.Encoding.UTF8.GetBytes(count.ToString()));
        }
        else
        {
            cacheRequest.Results.Add(System.Text.Encoding.UTF8.GetBytes("0"));
        }
        
        return 0;

    }
    
    /// <summary>
    /// Joins all collection names, each followed by the separator, so the text ends with a
    /// separator. ConcurrentDictionary gives no fixed order.
    /// </summary>
    public long ListCollections(ref CacheRequest cacheRequest)
    {
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking to get cache collection names");
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        //return a whole bunch of collection names 
        foreach (var item in ServerHost.IdToName)
        {
            sb.Append(item.Value + ServerHost.CacheKeySeparator);
        }

        cacheRequest.Results.Add(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
        return 0;

    }

    /// <summary>
    /// Drops a collection in three steps: first every cache item listed in its tag index, then the
    /// tag index, then the name entry. An unknown name skips all of them and still answers CacheOK.
    /// Removing a cache key that is already gone returns null rather than throwing.
    /// </summary>
    public long DropCollection(ref CacheRequest cacheRequest)
    {
        var collectionId = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection);
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking drop cache collection with collection key: " + cacheRequest.Collection);
        }

        if (ServerHost.IdToTagIndex.ContainsKey(collectionId))
        {
            //remove resultsets for matched sql cache entries
            foreach (var item in ServerHost.IdToTagIndex[collectionId])
            {
                try
                {
                    ServerHost.Cache.Remove(item.Key);
                }
                catch
                {
                    cacheRequest.ErrorMessage = ErrorMsg.CacheDropFailure;
                    return 1;
                }
            }

            //remove the sql pairs location
            try
            {
                ConcurrentDictionary<string, List<string>> tagIndex;
                ServerHost.IdToTagIndex.TryRemove(collectionId, out tagIndex);
            }
            catch
            {
                cacheRequest.ErrorMessage = ErrorMsg.CacheKeyIdDictionaryDropError;
                return 1;
            }

            //remove id name pair
            try
            {
                string name;
                ServerHost.IdToName.TryRemove(collectionId, out name);

            }
            catch
            {
                cacheRequest.ErrorMessage = ErrorMsg.CacheIdNameDictionaryDropError;
                return 1;
            }



        }
        cacheRequest.Results.Add(System.Text.Encoding.UTF8.GetBytes(ServerCommandResponseTokens.CacheOK));
        return 0;

    }

    /// <summary>
    /// Removes one item by its prefixed key. MemoryCache.Remove returns the removed value or null,
    /// so true means an item was actually there, and only then is its tag index entry dropped.
    /// </summary>
    public bool RemoveItem(ref CacheRequest cacheRequest)
    {
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking remove cache item with key: " + cacheRequest.Key + " for collection with name: " + cacheRequest.Collection);
        }

        var collectionId = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection);
        var lookup = collectionId.ToString() + ServerHost.CacheKeySeparator + cacheRequest.Key;
        if (ServerHost.Cache.Remove(lookup) != null)
        {
            if (ServerHost.IdToTagIndex.TryGetValue(collectionId, out var index)) { index.TryRemove(lookup, out _); }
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
    public int UpdateItem(ref CacheRequest cacheRequest)
    {
        if (!ServerHost.IsInitialized)
        {
            cacheRequest.ErrorMessage = ServerCommandResponseTokens.CacheInactive;
            return 1;
        }

        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking update cache item with key: " + cacheRequest.Key + " in collection with name: " + cacheRequest.Collection);
        }

        var lookup = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection).ToString() + ServerHost.CacheKeySeparator + cacheRequest.Key;

        if (!ServerHost.Cache.Contains(lookup))
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheKeyNotFound + cacheRequest.Key;
            return 1;
        }
        else if (cacheRequest.Value == null)
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheGenericNothingErrorMessage;
            return 1;
        }
        else if (RemoveItem(ref cacheRequest))
        {
            // AddItem reuses this request, so its tags and expiry replace the old ones. If the add
            // fails after the removal, the old item is already gone and the request reports
            // CacheUpdateAddFailure.
            if (AddItem(ref cacheRequest) != 0)
            {
                cacheRequest.ErrorMessage = ErrorMsg.CacheUpdateAddFailure;
                return 1;
            }
        }
        else
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheUpdateError;
            return 1;
        }

        return 0;

    }
    /// <summary>
    /// Requires an explicit key because AddItem would otherwise invent one that no existing item
    /// could match. It then routes to UpdateItem when the prefixed key exists, and to AddItem
    /// otherwise.
    /// </summary>
    public int AddOrUpdateItem(ref CacheRequest cacheRequest)
    {
        if (!ServerHost.IsInitialized)
        {
            cacheRequest.ErrorMessage = ServerCommandResponseTokens.CacheInactive;
            return 1;
        }

        if (String.IsNullOrWhiteSpace(cacheRequest.Key))
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheAddOrUpdateKeyFormatError;
            return 1;
        }

        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking add or update cache item with key: " + cacheRequest.Key + " for collection with name: " + cacheRequest.Collection);
        }
        //equivalent to add or update in BribeRel itself
        var lookup = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection).ToString() + ServerHost.CacheKeySeparator + cacheRequest.Key;


        if (ServerHost.Cache.Contains(lookup))
        {
            return UpdateItem(ref cacheRequest);
        }
        return AddItem(ref cacheRequest);

    }
    /// <summary>
    /// Returns values either by exact key or by tag across a collection's index. Results is reset
    /// first, so earlier entries are discarded.
    /// </summary>
    public int SearchItems(ref CacheRequest cacheRequest)
    {
        cacheRequest.Results = new List<byte[]>();
        var collectionId = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection);
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking search of cache collection by lookup key: " + cacheRequest.Tags + " in collection key: " + cacheRequest.Collection);
        }

        if (collectionId.ToString().Length < 1)
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheCollectionIDDNE;
            return 1;
        }

        if (!String.IsNullOrWhiteSpace(cacheRequest.Key))
        {
            try
            {
                // The catch reports the key as not found when the stored value cannot be cast to
                // byte[].
                cacheRequest.Results.Add((byte[])ServerHost.Cache[collectionId + ServerHost.CacheKeySeparator + cacheRequest.Key]);
            }
            catch
            {
                cacheRequest.ErrorMessage = ErrorMsg.CacheKeyNotFound + cacheRequest.Key;
                return 1;
            }
        }
        else
        {
            if (!ServerHost.IdToTagIndex.ContainsKey(collectionId))
            {
                cacheRequest.ErrorMessage = ErrorMsg.CacheCollectionWithNameDNE + cacheRequest.Collection;
                return 1;
            }

            var list = ServerHost.IdToTagIndex[collectionId];

            // "*" lists the whole collection; any other value, or none, must equal one stored tag
            // exactly, since comparison is case-sensitive after the tags were trimmed.
            if (!"*".Equals(cacheRequest.Tags?.Trim()))
            {
                var lookupval = cacheRequest.Tags;

                // Each index entry's tag list is checked in parallel for an exact match. Without
                // AsOrdered, the order of matches is not tied to insertion order.
                var matches = list.AsParallel().Where(x=>x.Value.Contains(lookupval)).ToList();
                foreach (var item in matches)
                {
                    try
                    {
                        // Index keys are full prefixed keys, so they go to the cache unchanged.
                        cacheRequest.Results.Add((byte[])ServerHost.Cache.Get(item.Key));
                    }
                    catch
                    {
                        cacheRequest.ErrorMessage = ErrorMsg.CacheKeyParallelLookupError;
                        return 1;
                    }
                }

            }
            else
            {
                // "*" returns every indexed item of the collection.
                foreach (var item in list)
                {
                    try
                    {
                        cacheRequest.Results.Add((byte[])ServerHost.Cache.Get(item.Key));
                    }
                    catch
                    {
                        cacheRequest.ErrorMessage = ErrorMsg.CacheKeySearchError;
                        return 1;
                    }
               }

            }
        }

        return 0;
    }

    /// <summary>
    /// Lists the collection's item keys with the prefix removed, as one UTF-8 string. For example,
    /// index entries "123" plus separator plus "a" and "123" plus separator plus "b" give "a" and
    /// "b", each followed by ServerConstants.ListSeparator.
    /// </summary>
    public int ListCacheIds(ref CacheRequest cacheRequest)
    {
       
        cacheRequest.Results = new List<byte[]>();
        var collectionId = GetCacheDatabaseIDByCollectionName(cacheRequest.Collection);
        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("Seeking search of cache collection by lookup key: " + cacheRequest.Tags + " in collection key: " + cacheRequest.Collection);
        }

        if (collectionId.ToString().Length < 1)
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheCollectionIDDNE;
            return 1;
        }
        if (!ServerHost.IdToTagIndex.ContainsKey(collectionId))
        {
            cacheRequest.ErrorMessage = ErrorMsg.CacheCollectionWithNameDNE + cacheRequest.Collection;
            return 1;
        }
        var list = ServerHost.IdToTagIndex[collectionId];

        System.Text.StringBuilder sb = new System.Text.StringBuilder();


    
        foreach (var item in list)
        {
            try
            {
                // Replace removes every occurrence of the prefix, not only the leading one.
                var newkey = item.Key.Replace(collectionId.ToString() + ServerHost.CacheKeySeparator, String.Empty).Trim();
                sb.Append(newkey);
                sb.Append(ServerConstants.ListSeparator);
            }
            catch
            {
                cacheRequest.ErrorMessage = ErrorMsg.CacheCollectionSearchCachedIDError;
                return 1;

            }
        }

        cacheRequest.Results.Add(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
                    
        return 0;

    }

    /// <summary>
    /// Delegates entirely to NativeDatabase.IsValidFolderName.
    /// </summary>
    public static bool IsValidKey(string key)
    {
        if (NativeDatabase.IsValidFolderName(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Splits the expiry text into an amount and a unit and always returns two strings. Either part
    /// is blanked when it fails its check, and both are blank when the split does not yield exactly
    /// two parts.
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
            // An unparsable amount and an amount of zero both become empty.
            int.TryParse(parts[0], out amount);
            if (amount == 0)
            {
                parts[0] = "";
            }
            else
            {
                parts[0] = amount.ToString();
            }

            // The unit is checked case-insensitively against the units list but kept in its
            // original case, trimmed.
            if (!units.Contains(parts[1].ToLowerInvariant().Trim()))
            {
                parts[1] = "";
            }
            else
            {
                parts[1] = parts[1].Trim();
            }
        }

        if (ServerHost.LogLevel > 0)
        {
            ServerHost.WriteLog("" + expiry);
        }
        return parts;
    }

    /// <summary>
    /// Copies the command's fields into a new CacheRequest: slot 4 is the collection, slot 5 the
    /// key, slot 6 the tags and slot 7 the expiry text. The out parameter is assigned before the
    /// try, so callers get a request object even when parsing throws.
    /// </summary>
    public int BuildRequest(ref CommandRequest request, out CacheRequest cacheRequest)
    {
        CacheRequest parsed = new CacheRequest();
        cacheRequest = parsed;
        try
        {
            if (!String.IsNullOrWhiteSpace(request.Parameters[5]))
            {
                parsed.Key = request.Parameters[5].Trim();
            }
            parsed.Command = request.Token;
            if (!String.IsNullOrWhiteSpace(request.Parameters[4]))
            {
                parsed.Collection = request.Parameters[4];
            }
            else
            {
                parsed.Collection = "";
            }
            // The count of supplied fields gates access to the optional slots.
            if (request.FieldCount > 6)
            {
                parsed.Tags = request.Parameters[6];
            }

            if (request.Token == ServerCommandTokens.CacheAdd || request.Token == ServerCommandTokens.CacheUpdate || request.Token == ServerCommandTokens.CacheAddOrUpdate)
            {
                // Expiry text and payload are read only for add, update and add-or-update.
                if (request.FieldCount > 7)
                {
                    parsed.ExpiryText = request.Parameters[7];
                }
                parsed.Value = request.Payload;

                string[] parts = ParseExpiry(parsed.ExpiryText);
                if (parts.Length == 2)
                {
                    int amount = -1;
                    int.TryParse(parts[0], out amount);
                    // A missing or non-positive amount becomes 1; for example, blank text gives an
                    // expiry of one unit.
                    if (amount < 1)
                    {
                        amount = 1;
                    }
                    parsed.ExpiryAmount = amount;

                    // The unit checks run in sequence without else, so when several match, the
                    // last one wins. When none match, the unit keeps its default.
                    parts[1] = parts[1].ToLower().Trim();
                    if (parts[1].IndexOf("") > -1)
                    {
                        parsed.ExpiryUnit = TimeUnit.Minutes;
                    }
                    if (parts[1].IndexOf("") > -1)
                    {
                        parsed.ExpiryUnit = TimeUnit.Hour;
                    }
                    if (parts[1].IndexOf("") > -1)
                    {
                        parsed.ExpiryUnit = TimeUnit.Day;
                    }
                    if (parts[1].IndexOf("") > -1)
                    {
                        parsed.ExpiryUnit = TimeUnit.Month;
                    }
                    if (parts[1].IndexOf("") > -1)
                    {
                        parsed.ExpiryUnit = TimeUnit.Year;
                    }
                }
            }

            cacheRequest = parsed;
            return 0;
        }
        catch (Exception e)
        {
            // On failure, the code returned by DbDiagnostics.AppendLog becomes the result that
            // Execute turns into an error message.
            return DbDiagnostics.AppendLog("", "", e.Message, 0);
        }
    }

    /// <summary>
    /// Parses and dispatches one command. Handler return codes are not checked here, so callers
    /// read the outcome from ErrorMessage and Results on the returned request. An unknown token
    /// returns the parsed request untouched.
    /// </summary>
    public CacheRequest Execute(ref CommandRequest request)
    {
        int result = BuildRequest(ref request, out CacheRequest cacheRequest);
        if (result == 0)
        {
            switch (cacheRequest.Command)
            {
                case ServerCommandTokens.CacheAdd:
                    AddItem(ref cacheRequest);
                    break;
                case ServerCommandTokens.CacheUpdate:
                    UpdateItem(ref cacheRequest);
                    break;
                case ServerCommandTokens.CacheAddOrUpdate:
                    AddOrUpdateItem(ref cacheRequest);
                    break;
                case ServerCommandTokens.CacheGet:
                    GetItem(ref cacheRequest);
                    break;
                case ServerCommandTokens.CacheCollectionCount:
                    GetCollectionCount(ref cacheRequest);
                    break;
                case ServerCommandTokens.CacheRemove:
                    // Both outcomes add the key with the same suffix to Results, so the reply does
                    // not show whether an item was removed.
                    if (RemoveItem(ref cacheRequest))
                    {
                        cacheRequest.Results.Add(System.Text.Encoding.UTF8.GetBytes(cacheRequest.Key + ""));
                    }
                    else
                    {
                        cacheRequest.Results.Add(System.Text.Encoding.UTF8.GetBytes(cacheRequest.Key + ""));
                    }
                    break;
                case ServerCommandTokens.CacheSearch:
                    SearchItems(ref cacheRequest);
                    break;
                case ServerCommandTokens.CacheCollectionList:
                    ListCollections(ref cacheRequest);
                    break;
                case ServerCommandTokens.CacheDropCollection:
                    DropCollection(ref cacheRequest);
                    break;
                case ServerCommandTokens.CacheCollectionCacheIds:
                    ListCacheIds(ref cacheRequest);
                    break;
                default:
                    break;
            }
        }
        else if (result < 250)
        {
            // Codes below 250 are translated by name; larger ones fall back to code 7.
            cacheRequest.ErrorMessage = DbDiagnostics.ErrorName(result);
        }
        else
        {
            cacheRequest.ErrorMessage = DbDiagnostics.ErrorName(7);
        }
        return cacheRequest;
    }
}
