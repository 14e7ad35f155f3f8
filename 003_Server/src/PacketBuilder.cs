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
    public byte[] BuildBasicResponse(ref CommandRequest A)
    {
        List<byte> _BytesTransport = new List<byte>();
        if (String.IsNullOrWhiteSpace(A.Collection))
        {
            // A is passed by ref, so this default Collection is also seen by the caller after the
            // call.
            A.Collection = NameValuePair.GetNameValuePair(1,"Status");
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(A.Token.ToString()));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        foreach (byte _Byte in Encoding.UTF8.GetBytes(A.Collection))
        {
            // Bytes are only added while the whole packet is under 110 bytes. The loop keeps
            // running but drops the rest, so the token, separator and text together take at most
            // 110 bytes.
            if (_BytesTransport.Count < 110)
            {
                _BytesTransport.Add(_Byte);
            }
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(A.Format.ToString()));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        // Pads the header with zero bytes up to 140. If the header is already 140 bytes or longer,
        // nothing is added and the header is not cut.
        for (int _Index = _BytesTransport.Count; _Index < 140; _Index++)
        {
            _BytesTransport.Add(Convert.ToByte((Char)0));
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken));
        // The whole packet is decoded and searched. The end marker is only added when it does not
        // already appear anywhere in it.
        if (Encoding.UTF8.GetString(_BytesTransport.ToArray()).IndexOf(ServerCommandTokenHeaders.EndTransmitToken) == -1)
        {
            _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken));
        }

        return _BytesTransport.ToArray();
    }

    /// <summary>
    /// Provide a text response byte array to a request
    /// </summary>
    /// <param name="A">
    /// The CommandRequest
    /// </param>
    /// <returns>
    /// Text Response Byte Array
    /// </returns>
    public byte[] BuildTextResponse(ref CommandRequest A)
    {
        List<byte> _BytesTransport = new List<byte>();
        AccessService _AccessService = new AccessService();
        string _Result = _AccessService.BuildResponse(ref A);
        if (String.IsNullOrWhiteSpace(_Result))
        {
            // An empty or whitespace result is replaced, so the text slot is never empty.
            _Result = NameValuePair.GetNameValuePair(1,"OK");
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(A.Token.ToString()));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        foreach (byte _Byte in Encoding.UTF8.GetBytes(_Result))
        {
            if (_BytesTransport.Count < 110)
            {
                _BytesTransport.Add(_Byte);
            }
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(A.Format.ToString()));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        for (int _Index = _BytesTransport.Count; _Index < 140; _Index++)
        {
            _BytesTransport.Add(Convert.ToByte((Char)0));
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken));
        if (Encoding.UTF8.GetString(_BytesTransport.ToArray()).IndexOf(ServerCommandTokenHeaders.EndTransmitToken) == -1)
        {
            _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken));
        }

        return _BytesTransport.ToArray();
    }

    /// <summary>
    /// Execute the request and return its result sets
    /// </summary>
    /// <returns>
    /// The result sets response, or the basic response when there are none
    /// </returns>
    public byte[] BuildResultSetResponse(ref CommandRequest A)
    {
        List<BribeRelResultSet> _ResultSets = new List<BribeRelResultSet>();
        QueryHandler _QueryHandler = new QueryHandler();
        _ResultSets = _QueryHandler.ExecuteCommand(ref A);
        // Null result sets give the basic reply instead, which may set A.Collection to its default
        // value.
        if (_ResultSets == null)
        {
            return BuildBasicResponse(ref A);
        }

        List<byte> _BytesTransport = new List<byte>();

        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(A.Token.ToString()));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        // The header slot holds the collection name, or NonSpecific when there is none. Either way
        // it shares the 110-byte limit.
        if (!String.IsNullOrWhiteSpace(A.Collection))
        {
            foreach (byte _Byte in Encoding.UTF8.GetBytes(A.Collection))
            {
                if (_BytesTransport.Count < 110)
                {
                    _BytesTransport.Add(_Byte);
                }
            }
            _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        }
        else
        {
            foreach (byte _Byte in Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.NonSpecific))
            {
                if (_BytesTransport.Count < 110)
                {
                    _BytesTransport.Add(_Byte);
                }
            }
            _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(A.Format.ToString()));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        for (int _Index = _BytesTransport.Count; _Index < 140; _Index++)
        {
            _BytesTransport.Add(Convert.ToByte((Char)0));
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken));
        ResultSetExporter _Exporter = new ResultSetExporter();
        switch (A.Format)
        {
            // None is handled the same way as Binary.
            case ResponseFormats.None:
            case ResponseFormats.Binary:
                byte[] _ResultSetBinary = ServerHost.Serialize(_ResultSets.ToArray());
                _BytesTransport.AddRange(_ResultSetBinary);
                break;
            case ResponseFormats.XML:
                _BytesTransport.AddRange(Encoding.UTF8.GetBytes(_Exporter.ExportXml(_ResultSets)));
                break;
            case ResponseFormats.JSON:
                _BytesTransport.AddRange(Encoding.UTF8.GetBytes(_Exporter.ExportJson(_ResultSets)));
                break;
        }
        // A binary payload can happen to contain the end marker's bytes. In that case no marker is
        // added after it.
        if (Encoding.UTF8.GetString(_BytesTransport.ToArray()).IndexOf(ServerCommandTokenHeaders.EndTransmitToken) == -1)
        {
            _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken));
        }

        return _BytesTransport.ToArray();
    }

    /// <summary>
    /// Transport the cached results
    /// </summary>
    /// <param name="A">
    /// The CommandRequest
    /// </param>
    /// <returns>
    /// The cached results response Byte Array
    /// </returns>
    public byte[] BuildCacheResponse(ref CommandRequest A)
    {
        List<byte> _BytesTransport = new List<byte>();
        CacheRequest _CacheRequest = new CacheRequest();
        CacheHandler _CacheHandler = new CacheHandler();
        _CacheRequest = _CacheHandler.Execute(ref A);
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(A.Token.ToString()));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        if (!String.IsNullOrWhiteSpace(_CacheRequest.ErrorMessage))
        {
            foreach (byte _Byte in Encoding.UTF8.GetBytes(_CacheRequest.ErrorMessage))
            {
                if (_BytesTransport.Count < 110)
                {
                    _BytesTransport.Add(_Byte);
                }
            }
            _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        }
        else
        {
            foreach (byte _Byte in Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.NonSpecific))
            {
                if (_BytesTransport.Count < 110)
                {
                    _BytesTransport.Add(_Byte);
                }
            }
            _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(A.Format.ToString()));
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndHeaderToken));
        for (int _Index = _BytesTransport.Count; _Index < 140; _Index++)
        {
            _BytesTransport.Add(Convert.ToByte((Char)0));
        }
        _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.ResponseMessageToken));
        // Null Results give a header-only reply.
        if (_CacheRequest.Results != null)
        {
            if (_CacheRequest.Command == ServerCommandTokens.CacheSearch)
            {
                // For a cache search, the payload is a list of entry lengths, then the table
                // token, then the entries joined together with no separators. The client splits
                // them using the lengths.
                if (_CacheRequest.Results.Count > 0)
                {
                    String _Suggest = String.Empty;
                    foreach (byte[] _res in _CacheRequest.Results)
                    {
                        // Null entries are skipped both here and when the bytes are added, so each
                        // length matches one entry that is written.
                        if (_res != null)
                        {
                            _Suggest += _res.Length + ServerCommandTokenHeaders.EndTableToken;
                        }
                    }

                    if (_Suggest.Length > 0)
                    {
                        // Drops the last character, which is the trailing separator when that
                        // token is one character long. For example, entries of 10 and 25 bytes
                        // give "10", token, "25" here.
                        _Suggest = _Suggest.Substring(0, _Suggest.Length - 1);
                    }
                    _BytesTransport.AddRange(Encoding.UTF8.GetBytes(_Suggest));
                    _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));

                    foreach (byte[] _res in _CacheRequest.Results)
                    {
                        if (_res != null)
                        {
                            _BytesTransport.AddRange(_res);
                        }
                    }
                }
                else
                {
                    // An empty search still sends the table token, so the client sees an empty
                    // length list.
                    _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTableToken));
                }
            }
            else
            {
                // Other cache commands write the entries joined with no length prefix.
                foreach (byte[] _res in _CacheRequest.Results)
                {
                    if (_res != null)
                    {
                        _BytesTransport.AddRange(_res);
                    }
                }
            }
        }

        if (Encoding.UTF8.GetString(_BytesTransport.ToArray()).IndexOf(ServerCommandTokenHeaders.EndTransmitToken) == -1)
        {
            _BytesTransport.AddRange(Encoding.UTF8.GetBytes(ServerCommandTokenHeaders.EndTransmitToken));
        }

        return _BytesTransport.ToArray();
    }
}
