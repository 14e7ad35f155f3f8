/*
 * Carries one cache command from parsing through handling and back. BuildRequest fills the
 * command, key, collection, tags, expiry and value, handlers append to Results or set
 * ErrorMessage, and Execute returns the object to its caller.
 */
using System.Collections.Generic;
using BribeRel.Net.Server;

class CacheRequest
{
    private long revision = 1;
    private ServerCommandTokens command;
    private string label;
    /// <summary>
    /// Starts as an empty list so handlers can append without a null check; SearchItems and
    /// ListCacheIds swap in a new list.
    /// </summary>
    private List<byte[]> results = new List<byte[]>();
    private string key;
    private object data;
    private string expiryText;
    /// <summary>
    /// Together with the Year unit, these defaults give a one-year expiry when nothing else is set.
    /// </summary>
    private int expiryAmount = 1;
    private TimeUnit expiryUnit = TimeUnit.Year;
    private string collection;
    private string note;
    private string tags;
    /// <summary>
    /// Starts empty rather than null; it is set only on failure.
    /// </summary>
    private string errorMessage = "";

    public long Revision
    {
        get { return revision; }
        set { revision = value; }
    }

    public ServerCommandTokens Command
    {
        get { return command; }
        set { command = value; }
    }

    public string Label
    {
        get { return label; }
        set { label = value; }
    }

    public List<byte[]> Results
    {
        get { return results; }
        set { results = value; }
    }

    public string Key
    {
        get { return key; }
        set { key = value; }
    }

    public object Value
    {
        get { return data; }
        set { data = value; }
    }

    public string ExpiryText
    {
        get { return expiryText; }
        set { expiryText = value; }
    }

    public int ExpiryAmount
    {
        get { return expiryAmount; }
        set { expiryAmount = value; }
    }

    public TimeUnit ExpiryUnit
    {
        get { return expiryUnit; }
        set { expiryUnit = value; }
    }

    public string Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    public string Note
    {
        get { return note; }
        set { note = value; }
    }

    public string Tags
    {
        get { return tags; }
        set { tags = value; }
    }

    public string ErrorMessage
    {
        get { return errorMessage; }
        set { errorMessage = value; }
    }
}
