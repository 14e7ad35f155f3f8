namespace BribeRel.Net.Server
{
    /// <summary>
    /// Control characters that frame requests and answers.
    /// </summary>
    internal static class ServerCommandTokenHeaders
    {
        public const string EndHeaderToken = "\u001D";
        /// <summary>
        /// Separates header fields, so no user name, password or command name may contain it.
        /// </summary>
        public const string EndTableToken = "\u001F";
        /// <summary>
        /// Answer splits at the first occurrence of this character; everything after it is payload.
        /// </summary>
        public const string ResponseMessageToken = "\u0002";
        /// <summary>
        /// Two characters, two bytes in UTF-8. A payload may hold them in the middle, but any read
        /// that leaves the buffer ending with them is taken as a complete request.
        /// </summary>
        public const string EndTransmitToken = "\u0017\u0004";
        public const string NonSpecific = "\u001A";
    }

    internal static class ServerCommandResponseTokens
    {
        public const string CacheOK = "OK";
        public const string CacheInactive = "Cache is not active";
    }

    internal static class ServerConstants
    {
        public const string ListSeparator = "|";
    }

    /// <summary>
    /// Error texts of the cache commands.
    /// </summary>
    internal static class ErrorMsg
    {
        public const string CacheGenericNothingErrorMessage = "Nothing to cache: the request has no value";
        public const string CacheDuplicateKeyError = "Cache key already exists: ";
        public const string CacheKeyNotFound = "Cache key not found: ";
        public const string CacheDropFailure = "Failed to remove the collection's cache items";
        public const string CacheKeyIdDictionaryDropError = "Failed to remove the collection's key index";
        public const string CacheIdNameDictionaryDropError = "Failed to remove the collection's name";
        public const string CacheUpdateAddFailure = "Failed to add the updated cache item";
        public const string CacheUpdateError = "Failed to remove the cache item to update";
        public const string CacheAddOrUpdateKeyFormatError = "A cache key is required";
        public const string CacheCollectionIDDNE = "Collection id does not exist";
        public const string CacheCollectionWithNameDNE = "Collection does not exist: ";
        public const string CacheKeyParallelLookupError = "Failed to read a cache item found by tag";
        public const string CacheKeySearchError = "Failed to read a cache item of the collection";
        public const string CacheCollectionSearchCachedIDError = "Failed to list the collection's cache keys";
    }
}

namespace BribeRel.Net.Server.QueryStore
{
    internal static class NameValuePair
    {
        /// <summary>
        /// The pair as name=value text.
        /// </summary>
        public static string GetNameValuePair(int value, string name)
        {
            // The value comes first in the arguments but last in the text: (5, "Hits") gives
            // "Hits=5".
            return name + "=" + value;
        }
    }
}
