/*
 * Builds the byte packets the server sends back for status, text, query and cache requests. Each
 * public method first gets its content from the request itself, AccessService, QueryHandler or
 * CacheHandler. It then writes the same kind of header: the request token, a separator, a label
 * cut off at 110 bytes counted from the packet start, the format name, and zero bytes that pad the
 * header to 140 bytes, followed by ResponseMessageToken. Any body follows, and EndTransmitToken
 * closes the packet unless it already appears in it. Requests pass by ref, so handlers and
 * defaults can change the caller's request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BribeRel.Net.Server;
using BribeRel.Net.Server.QueryStore;

/// <summary>
/// Server initiated return methods
/// </summary>
internal class PacketBuilder
{
    private const string EndOfLine = "\0<EOL>\0";

    /// <summary>
    /// Internal Framework Status Request
    /// </summary>
    /// <returns>
    /// Success, or Internal Server error
    /// </returns>
    public byte[] BuildBasicResponse(ref CommandRequest request)
    {
        List<byte> packet = new List<byte>();
        if (String.IsNullOrWhiteSpace(request.Collection))
        {
            // The request is passed by ref, so this default Collection is also seen by the caller after the
            // call.
            request.Collection = NameValuePair.GetNameValuePair(1,"Status");
        }
        // The token comes first so the reader can match the reply to its request.
        packet.AddRange(Encoding.UTF8.GetBytes(request.Token.ToString()));
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        foreach (byte value in Encoding.UTF8.GetBytes(request.Collection))
        {
            // The cap counts the whole packet, token and separator included, so a longer token
            // leaves fewer bytes for the label; with 40 bytes already written, at most 70 label
            // bytes are kept and the rest are dropped.
            if (packet.Count < 110)
            {
                packet.Add(value);
            }
        }
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        packet.AddRange(Encoding.UTF8.GetBytes(request.Format.ToString()));
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        // Pads with zero bytes so the message token starts at offset 140; a 125-byte header gets
        // 15 zeros, while a header already at or past 140 bytes gets none and the message token
        // then starts later.
        for (int index = packet.Count; index < 140; index++)
        {
            packet.Add(Convert.ToByte((Char)0));
        }
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken));
        // The whole packet is decoded back to text and searched, so the terminator is appended
        // only when it is missing and is never written twice.
        if (Encoding.UTF8.GetString(packet.ToArray()).IndexOf(ServerCommandTokenHeaders.EndTransmitToken) == -1)
        {
            packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken));
        }

        return packet.ToArray();
    }

    /// <summary>
    /// Provide a text response byte array to a request
    /// </summary>
    /// <param name="request">
    /// The CommandRequest
    /// </param>
    /// <returns>
    /// Text Response Byte Array
    /// </returns>
    public byte[] BuildTextResponse(ref CommandRequest request)
    {
        List<byte> packet = new List<byte>();
        // AccessService builds the text and can change the request through ref, so Token and
        // Format are read only after this call.
        string text = new AccessService().BuildResponse(ref request);
        if (String.IsNullOrWhiteSpace(text))
        {
            // Null, empty or whitespace text is replaced with this default pair, so the label slot
            // is never blank.
            text = NameValuePair.GetNameValuePair(1,"OK");
        }
        packet.AddRange(Encoding.UTF8.GetBytes(request.Token.ToString()));
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        foreach (byte value in Encoding.UTF8.GetBytes(text))
        {
            if (packet.Count < 110)
            {
                packet.Add(value);
            }
        }
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        packet.AddRange(Encoding.UTF8.GetBytes(request.Format.ToString()));
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        for (int index = packet.Count; index < 140; index++)
        {
            packet.Add(Convert.ToByte((Char)0));
        }
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken));
        if (Encoding.UTF8.GetString(packet.ToArray()).IndexOf(ServerCommandTokenHeaders.EndTransmitToken) == -1)
        {
            packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken));
        }

        return packet.ToArray();
    }

    /// <summary>
    /// Execute the request and return its result sets
    /// </summary>
    /// <returns>
    /// The result sets response, or the basic response when there are none
    /// </returns>
    public byte[] BuildResultSetResponse(ref CommandRequest request)
    {
        // QueryHandler runs the command and may change the request through ref before its Token,
        // Collection and Format are written.
        List<BribeRelResultSet> resultSets = new QueryHandler().ExecuteCommand(ref request);
        // Null result sets give the basic reply instead, which may set request.Collection to its
        // default value.
        if (resultSets == null)
        {
            return BuildBasicResponse(ref request);
        }

        // An empty list is not null, so it still gets this full packet, with the body holding
        // whatever the chosen format produces for no result sets.
        List<byte> packet = new List<byte>();

        packet.AddRange(Encoding.UTF8.GetBytes(request.Token.ToString()));
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        // Unlike the basic and text replies, this header ends both the label and the format with
        // EndHeaderToken; a blank Collection is replaced by NonSpecific under the same 110-byte
        // cap.
        if (!String.IsNullOrWhiteSpace(request.Collection))
        {
            foreach (byte value in Encoding.UTF8.GetBytes(request.Collection))
            {
                if (packet.Count < 110)
                {
                    packet.Add(value);
                }
            }
            packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        }
        else
        {
            foreach (byte value in Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.NonSpecific))
            {
                if (packet.Count < 110)
                {
                    packet.Add(value);
                }
            }
            packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        }
        packet.AddRange(Encoding.UTF8.GetBytes(request.Format.ToString()));
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        for (int index = packet.Count; index < 140; index++)
        {
            packet.Add(Convert.ToByte((Char)0));
        }
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken));
        // None is sent the same way as Binary; a format not listed here writes no body, leaving
        // only the header and the terminator.
        switch (request.Format)
        {
            case ResponseFormats.None:
            case ResponseFormats.Binary:
                packet.AddRange(ServerHost.Serialize(resultSets.ToArray()));
                break;
            case ResponseFormats.XML:
                packet.AddRange(Encoding.UTF8.GetBytes(new ResultSetExporter().ExportXml(resultSets)));
                break;
            case ResponseFormats.JSON:
                packet.AddRange(Encoding.UTF8.GetBytes(new ResultSetExporter().ExportJson(resultSets)));
                break;
        }
        if (Encoding.UTF8.GetString(packet.ToArray()).IndexOf(ServerCommandTokenHeaders.EndTransmitToken) == -1)
        {
            packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken));
        }

        return packet.ToArray();
    }

    /// <summary>
    /// Transport the cached results
    /// </summary>
    /// <param name="request">
    /// The CommandRequest
    /// </param>
    /// <returns>
    /// The cached results response Byte Array
    /// </returns>
    public byte[] BuildCacheResponse(ref CommandRequest request)
    {
        List<byte> packet = new List<byte>();
        // CacheHandler runs before the token and format are read, so any change it makes to the
        // request shows in the header.
        CacheRequest cacheRequest = new CacheHandler().Execute(ref request);
        packet.AddRange(Encoding.UTF8.GetBytes(request.Token.ToString()));
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        // The label slot carries the cache error message when there is one, else NonSpecific, both
        // cut off at 110 bytes as in the other replies.
        if (!String.IsNullOrWhiteSpace(cacheRequest.ErrorMessage))
        {
            foreach (byte value in Encoding.UTF8.GetBytes(cacheRequest.ErrorMessage))
            {
                if (packet.Count < 110)
                {
                    packet.Add(value);
                }
            }
            packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        }
        else
        {
            foreach (byte value in Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.NonSpecific))
            {
                if (packet.Count < 110)
                {
                    packet.Add(value);
                }
            }
            packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        }
        // Here the label ends with EndTableToken but the format ends with EndHeaderToken.
        packet.AddRange(Encoding.UTF8.GetBytes(request.Format.ToString()));
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        for (int index = packet.Count; index < 140; index++)
        {
            packet.Add(Convert.ToByte((Char)0));
        }
        packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken));
        // Null results add no body, so the packet is the header followed by the terminator.
        if (cacheRequest.Results != null)
        {
            // A cache search sends a list of entry byte lengths, a separator, then all entries
            // back to back, so the reader can split the joined data by those lengths; other
            // commands send only the joined entries.
            if (cacheRequest.Command == ServerCommandTokens.CacheSearch)
            {
                if (cacheRequest.Results.Count > 0)
                {
                    String lengths = String.Empty;
                    foreach (byte[] entry in cacheRequest.Results)
                    {
                        // Null entries are skipped both here and in the data loop below, so the
                        // list of lengths and the data stay in step.
                        if (entry != null)
                        {
                            lengths += entry.Length + ServerCommandTokenHeaders.EndTableToken;
                        }
                    }

                    if (lengths.Length > 0)
                    {
                        // Substring drops the final character; with a one-character EndTableToken
                        // that is the trailing separator, so lengths 12 and 7 become "12",
                        // separator, "7". If every entry was null, the list stays empty and only
                        // the separator below is sent.
                        lengths = lengths.Substring(0, lengths.Length - 1);
                    }
                    packet.AddRange(Encoding.UTF8.GetBytes(lengths));
                    packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));

                    foreach (byte[] entry in cacheRequest.Results)
                    {
                        if (entry != null)
                        {
                            packet.AddRange(entry);
                        }
                    }
                }
                else
                {
                    // An empty search result sends the separator alone, with no lengths and no
                    // data.
                    packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
                }
            }
            else
            {
                // Non-search results are concatenated without lengths, skipping null entries.
                foreach (byte[] entry in cacheRequest.Results)
                {
                    if (entry != null)
                    {
                        packet.AddRange(entry);
                    }
                }
            }
        }

        if (Encoding.UTF8.GetString(packet.ToArray()).IndexOf(ServerCommandTokenHeaders.EndTransmitToken) == -1)
        {
            packet.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken));
        }

        return packet.ToArray();
    }
}
