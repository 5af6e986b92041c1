/*
 * Runs a local HTTP proxy that records each exchange. An accept loop on the loopback port hands
 * every client socket to a session on its own thread. The nested SocketWrapper, header, request
 * and response types read the client's request, forward it to the target host over a new or pooled
 * server socket, and read the reply. Request and response bytes are reported through
 * ConnectionManager as open, received, sent and closed events, matched by session Id through
 * fOpenSessions. The server-socket pool and the list of open wrappers are static and shared by
 * every instance, each guarded by a lock on itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daldevel.TcpSpy.Helpers;

namespace Daldevel.TcpSpy.Manager.Web
{
    /// <summary>
    /// The web site capture: a local HTTP proxy on 127.0.0.1:WebListenPort. Each client gets an
    /// HttpSnifferSession run on a foreground thread, and each session that is not filtered out
    /// is handed on to the monitoring session through ConnectionManager's events.
    /// </summary>
    public class HttpSniffer : IDisposable
    {
        /// <summary>
        /// Keyed by "host:port" as built in ResendRequest, and each queue holds idle server sockets
        /// for that target. Being static, sockets returned by one sniffer can be taken by another.
        /// </summary>
        private static readonly Dictionary<string, Queue<SocketWrapper>> fServerPipes = new Dictionary<string, Queue<SocketWrapper>>();
        /// <summary>
        /// Every SocketWrapper adds itself here on construction and removes itself in End, which
        /// lets Stop close all sockets still open, client and server alike.
        /// </summary>
        private static readonly List<SocketWrapper> fOpenWrappers = new List<SocketWrapper>();
        /// <summary>
        /// Maps a session Id to the request length reported on open. An entry exists only between
        /// OnAddSession and the first OnFinishSession of a session this sniffer accepted, and it
        /// supplies the received total for the closing events.
        /// </summary>
        private readonly Dictionary<Guid, long> fOpenSessions = new Dictionary<Guid, long>();
        private TcpListener fListener;
        /// <summary>
        /// Volatile because AcceptLoop reads it on its own thread while Start and Stop set it on
        /// the caller's thread.
        /// </summary>
        private volatile bool fReady;

        public HttpSniffer()
        {
            // The session events are static, so every sniffer receives every session's events; the
            // handlers filter by Proxy or by fOpenSessions.
            HttpSnifferSession.OnAddSession += HttpSnifferSession_OnAddSession;
            HttpSnifferSession.OnFinishSession += HttpSnifferSession_OnFinishSession;
        }

        public bool Ready
        {
            get { return fReady; }
        }

        public void Start()
        {
            // A second Start while running does nothing. If binding fails, for example because the
            // port is in use, the error is logged and the sniffer stays not ready with no
            // listener, so a later Stop is a no-op.
            if (fReady)
                return;
            try
            {
                fListener = new TcpListener(IPAddress.Loopback, Core.Options.WebListenPort);
                fListener.Start();
            }
            catch (SocketException ex)
            {
                fListener = null;
                ConnectionManager.OnLogMessage(String.Format("Unable to listen on port {0}: {1}", Core.Options.WebListenPort, ex.Message));
                return;
            }
            // Set before the thread starts so the first check of fReady in AcceptLoop passes. The
            // accept thread is a background thread and does not keep the process alive on its own.
            fReady = true;
            Thread lThread = new Thread(AcceptLoop);
            lThread.IsBackground = true;
            lThread.Start(fListener);
        }

        /// <summary>
        /// Closes the listener and every open client and server socket.
        /// </summary>
        public void Stop()
        {
            if (!fReady)
                return;
            // Cleared before the listener stops, so AcceptLoop exits either through the exception
            // this causes in AcceptSocket or at its next check.
            fReady = false;
            fListener.Stop();
            // Pooled sockets are dropped from the pool here and closed by the loop below with
            // every other open wrapper. Because that list is static, this includes sockets of
            // other sniffer instances.
            lock (fServerPipes)
                fServerPipes.Clear();
            foreach (SocketWrapper lWrapper in SocketWrapper.OpenWrappers())
                lWrapper.End();
        }

        public void Dispose()
        {
            Stop();
            // The static events hold a reference to this instance. Without unsubscribing, the
            // handlers would keep running after disposal and the object would stay reachable.
            HttpSnifferSession.OnAddSession -= HttpSnifferSession_OnAddSession;
            HttpSnifferSession.OnFinishSession -= HttpSnifferSession_OnFinishSession;
        }

        private void AcceptLoop(object aListener)
        {
            TcpListener lListener = (TcpListener)aListener;
            while (fReady)
            {
                Socket lClient;
                try
                {
                    // Blocks until a client connects. Once Stop closes the listener this throws,
                    // and the loop returns.
                    lClient = lListener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                // The client wrapper gets a null pool key, unlike the server wrappers built in
                // ResendRequest.
                HttpSnifferSession lSession = new HttpSnifferSession(this, new SocketWrapper(lClient, null), null, false);
                // A foreground thread, so that a half-processed request keeps the process alive.
                Thread lThread = new Thread(lSession.Execute);
                lThread.IsBackground = false;
                lThread.Start(null);
            }
        }

        /// <summary>
        /// Gives a kept-alive server socket back to the pool of its host and port.
        /// </summary>
        [Obsolete("Only the session may give its server socket back to the pool.")]
        public static void QueueServerPipe(SocketWrapper aServer)
        {
            // A socket returns only to the queue of its own PoolKey, so it is reused only for the
            // same host and port. The queue is created on first use of a key and kept even when
            // empty.
            lock (fServerPipes)
            {
                Queue<SocketWrapper> lQueue;
                if (!fServerPipes.TryGetValue(aServer.PoolKey, out lQueue))
                {
                    lQueue = new Queue<SocketWrapper>();
                    fServerPipes.Add(aServer.PoolKey, lQueue);
                }
                lQueue.Enqueue(aServer);
            }
        }

        private static SocketWrapper TakeServerPipe(string aPoolKey)
        {
            lock (fServerPipes)
            {
                Queue<SocketWrapper> lQueue;
                // Dequeues until a still-connected socket turns up, dropping stale ones from the
                // pool on the way. Returns null when the key has no queue or every queued socket
                // was stale.
                while (fServerPipes.TryGetValue(aPoolKey, out lQueue) && lQueue.Count > 0)
                {
                    SocketWrapper lWrapper = lQueue.Dequeue();
                    if (lWrapper.Connected)
                        return lWrapper;
                }
            }
            return null;
        }

        /// <summary>
        /// The host of the session's Host header, without its port and IPv6 brackets; the port
        /// is found by the same rule as HttpSnifferSession.Port.
        /// </summary>
        internal static string HostName(HttpSnifferSession aSession)
        {
            string lHost;
            int lPort = 0;
            // lPort starts at 0 and is passed by reference, but its result is discarded; only the
            // host is returned.
            BusinessHelper.ExtractHostAndPort(aSession.Host, out lHost, ref lPort);
            return lHost;
        }

        private static string SourceOf(HttpSnifferSession aSession)
        {
            return aSession.ClientIP + ":" + aSession.ClientPort;
        }

        /// <summary>
        /// A new request: the connection opens and the request is its received data.
        /// </summary>
        private void HttpSnifferSession_OnAddSession(object sender, EventArgs e)
        {
            HttpSnifferSession lSession = (HttpSnifferSession)sender;
            // All sniffers share the static event, so sessions belonging to another sniffer are
            // ignored here.
            if (lSession.Proxy != this)
                return;
            byte[] lHeader = Encoding.UTF8.GetBytes(lSession.Request.Headers.ToString(lSession.IsSSL ? lSession.Host : "http://" + lSession.Url));
            byte[] lRequest = Concat(lHeader, lSession.RequestBodyBytes);
            // The length is kept so the closing events can report the same received total; an
            // existing entry for the same Id is overwritten.
            lock (fOpenSessions)
                fOpenSessions[lSession.Id] = lRequest.Length;
            string lSource = SourceOf(lSession);
            // The opening event carries zero byte totals, and the next event reports the request.
            // For example, 300 bytes of headers and 50 of body give ByteReceived 350 and ByteSent
            // 0.
            ConnectionManager.OnConnectionOpened(new ConnectionStatusEventArgs(lSource, lSession.Id, Guid.Empty, 0, 0, lSession.StartTime, DateTime.Now));
            ConnectionManager.OnConnectionStatusChanged(new ReceivedDataEventArgs(lSource, lSession.Id, lRequest.Length, 0, lSession.StartTime, lRequest));
        }

        /// <summary>
        /// The end of a request that was handed on: the response is the sent data, then the
        /// connection closes. A session that finishes more than once counts only the first time.
        /// </summary>
        private void HttpSnifferSession_OnFinishSession(object sender, EventArgs e)
        {
            HttpSnifferSession lSession = (HttpSnifferSession)sender;
            long lReceived;
            // Looking up and removing the entry under one lock means only the first finish
            // reports. A session never added by this sniffer, including one skipped by the Proxy
            // check, has no entry and is ignored.
            lock (fOpenSessions)
            {
                if (!fOpenSessions.TryGetValue(lSession.Id, out lReceived))
                    return;
                fOpenSessions.Remove(lSession.Id);
            }
            string lSource = SourceOf(lSession);
            long lSent = 0;
            // A session without response headers reports no sent data and closes with ByteSent 0.
            if (lSession.Response.Headers != null)
            {
                // Status line, fields and blank line, followed by the body. If the body was
                // chunked, ReadEntity has already rewritten these headers to match the decoded
                // body.
                byte[] lResponse = Concat(Encoding.UTF8.GetBytes(lSession.Response.Headers.ToString(true, true)), lSession.ResponseBodyBytes);
                lSent = lResponse.Length;
                ConnectionManager.OnConnectionStatusChanged(new SentDataEventArgs(lSource, lSession.Id, lReceived, lSent, lSession.StartTime, lResponse));
            }
            ConnectionManager.OnConnectionClosed(new ConnectionStatusEventArgs(lSource, lSession.Id, Guid.Empty, lReceived, lSent, lSession.StartTime, lSession.EndTime));
        }

        private static byte[] Concat(byte[] aFirst, byte[] aSecond)
        {
            // With no second array, the first array itself is returned rather than a copy.
            if (aSecond == null || aSecond.Length == 0)
                return aFirst;
            return BusinessHelper.ConcatByteArray(aFirst, aSecond);
        }

        /// <summary>
        /// Reads an HTTP body as the headers describe it. A chunked body is decoded, and the
        /// headers then give its length instead.
        /// </summary>
        private static byte[] ReadEntity(SocketWrapper aWrapper, HttpHeaders aHeaders, bool aUntilClose)
        {
            if (aHeaders.ExistsAndEquals("Transfer-Encoding", "chunked"))
            {
                MemoryStream lBody = new MemoryStream();
                int lSize;
                // Chunk-size lines are hex with optional extensions after ';', so "1a;name=x"
                // reads 26 bytes. The inner ReadLine consumes the CRLF after each chunk, a size of
                // 0 ends the loop, and the next loop skips trailer lines up to the blank line. A
                // malformed size throws, which both callers catch.
                while ((lSize = int.Parse(aWrapper.ReadLine().Split(';')[0].Trim(), NumberStyles.HexNumber)) > 0)
                {
                    byte[] lChunk = aWrapper.ReadBytes(lSize);
                    lBody.Write(lChunk, 0, lChunk.Length);
                    aWrapper.ReadLine();
                }
                while (aWrapper.ReadLine().Length > 0)
                {
                }
                // The headers are rewritten to describe the decoded body, so forwarding or
                // recording them with that body stays consistent. For example, chunks of 5 and 3
                // bytes give Content-Length 8.
                aHeaders.Remove("Transfer-Encoding");
                aHeaders["Content-Length"] = lBody.Length.ToString();
                return lBody.ToArray();
            }
            // Without chunking or a length, a response (aUntilClose true) is read until the server
            // closes, while a request gets an empty body.
            if (aHeaders.Exists("Content-Length"))
                return aWrapper.ReadBytes(int.Parse(aHeaders["Content-Length"]));
            return aUntilClose ? aWrapper.ReadToEnd() : new byte[0];
        }

        #region Nested types

        /// <summary>
        /// A connected socket with the reads the proxy needs; its remote address may be null.
        /// </summary>
        public class SocketWrapper
        {
            private readonly Socket fSocket;
            private readonly string fPoolKey;
            /// <summary>
            /// Receive buffer: bytes between fStart and fEnd have been received but not yet
            /// consumed. Every read method draws from this window before receiving more.
            /// </summary>
            private readonly byte[] fBuffer = new byte[8192];
            private int fStart;
            private int fEnd;
            /// <summary>
            /// fEnded is set by End and fRemoteClosed by a zero-byte receive. Either makes
            /// Connected false, which is how TakeServerPipe skips stale sockets.
            /// </summary>
            private bool fEnded;
            private bool fRemoteClosed;

            public SocketWrapper(Socket aSocket, string aPoolKey)
            {
                fSocket = aSocket;
                fPoolKey = aPoolKey;
                // Every wrapper registers here, client or server, and only End undoes it.
                lock (fOpenWrappers)
                    fOpenWrappers.Add(this);
            }

            internal static SocketWrapper[] OpenWrappers()
            {
                // Returns a snapshot copy, so Stop can call End, which removes items from the
                // list, while walking it.
                lock (fOpenWrappers)
                    return fOpenWrappers.ToArray();
            }

            public IPAddress Address
            {
                get
                {
                    // A RemoteEndPoint that is not an IPEndPoint gives null here and 0 for Port.
                    IPEndPoint lEndPoint = fSocket.RemoteEndPoint as IPEndPoint;
                    return lEndPoint == null ? null : lEndPoint.Address;
                }
            }

            public int Port
            {
                get
                {
                    IPEndPoint lEndPoint = fSocket.RemoteEndPoint as IPEndPoint;
                    return lEndPoint == null ? 0 : lEndPoint.Port;
                }
            }

            /// <summary>
            /// False once ended, or once the peer has closed its side.
            /// </summary>
            public bool Connected
            {
                get { return !fEnded && !fRemoteClosed && fSocket.Connected; }
            }

            internal string PoolKey
            {
                get { return fPoolKey; }
            }

            public void Send(byte[] aData)
            {
                int lSent = 0;
                // Socket.Send may accept fewer bytes than asked, so this loops until the whole
                // array is written.
                while (lSent < aData.Length)
                    lSent += fSocket.Send(aData, lSent, aData.Length - lSent, SocketFlags.None);
            }

            /// <summary>
            /// Sends aBlockSize bytes at a time, pausing aDelayMs after each block.
            /// </summary>
            public void TrickleSend(int aBlockSize, int aDelayMs, byte[] aData)
            {
                // For example, 10 bytes with a block size of 4 go out as 4, 4 and 2 bytes, each
                // followed by the delay, the last one included.
                for (int lOffset = 0; lOffset < aData.Length; lOffset += aBlockSize)
                {
                    int lCount = Math.Min(aBlockSize, aData.Length - lOffset);
                    int lSent = 0;
                    while (lSent < lCount)
                        lSent += fSocket.Send(aData, lOffset + lSent, lCount - lSent, SocketFlags.None);
                    Thread.Sleep(aDelayMs);
                }
            }

            public void End()
            {
                // Removed from the list and marked ended before the socket closes, so Connected is
                // already false for any concurrent pool lookup.
                lock (fOpenWrappers)
                    fOpenWrappers.Remove(this);
                fEnded = true;
                // Shutdown can throw on a socket that is already disconnected. That is ignored so
                // Close still runs.
                try
                {
                    fSocket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                fSocket.Close();
            }

            private bool Fill()
            {
                // Returns at once while buffered bytes remain. Only an empty buffer leads to a
                // blocking Receive, which refills from offset 0; a return of 0 means the peer
                // closed its side.
                if (fStart < fEnd)
                    return true;
                fStart = 0;
                fEnd = fSocket.Receive(fBuffer);
                if (fEnd == 0)
                    fRemoteClosed = true;
                return fEnd > 0;
            }

            /// <summary>
            /// The next line without its CRLF; an end of stream throws.
            /// </summary>
            internal string ReadLine()
            {
                // Each byte becomes one char of the same value, so ASCII header text reads as is.
                // A bare LF also ends a line, and trailing CRs are trimmed.
                StringBuilder lLine = new StringBuilder();
                while (true)
                {
                    if (!Fill())
                        throw new EndOfStreamException();
                    char lChar = (char)fBuffer[fStart++];
                    if (lChar == '\n')
                        return lLine.ToString().TrimEnd('\r');
                    lLine.Append(lChar);
                }
            }

            /// <summary>
            /// The lines of a header block up to its blank line; null when the peer closed
            /// before sending anything.
            /// </summary>
            internal List<string> ReadHeaderLines()
            {
                // Checking Fill first tells a peer that closed before sending anything (null)
                // apart from one that closes mid-header, where ReadLine throws.
                if (!Fill())
                    return null;
                List<string> lLines = new List<string>();
                string lLine;
                // Stops at the first empty line; that blank line is consumed and not returned.
                while ((lLine = ReadLine()).Length > 0)
                    lLines.Add(lLine);
                return lLines;
            }

            internal byte[] ReadBytes(int aCount)
            {
                byte[] lData = new byte[aCount];
                int lRead = 0;
                // A count of 0 returns an empty array without touching the socket. Otherwise it
                // blocks until aCount bytes arrive, copying at most what the buffer holds each
                // round.
                while (lRead < aCount)
                {
                    if (!Fill())
                        throw new EndOfStreamException();
                    int lCount = Math.Min(aCount - lRead, fEnd - fStart);
                    Buffer.BlockCopy(fBuffer, fStart, lData, lRead, lCount);
                    fStart += lCount;
                    lRead += lCount;
                }
                return lData;
            }

            /// <summary>
            /// What is buffered, or the next bytes received; empty at the end of the stream.
            /// </summary>
            internal byte[] ReadAvailable()
            {
                // Waits for at most one receive, then hands over exactly the bytes held in the
                // buffer.
                return Fill() ? ReadBytes(fEnd - fStart) : new byte[0];
            }

            internal byte[] ReadToEnd()
            {
                MemoryStream lData = new MemoryStream();
                // Reads until the peer closes; an exception from Receive propagates to the caller.
                while (Fill())
                {
                    lData.Write(fBuffer, fStart, fEnd - fStart);
                    fStart = fEnd;
                }
                return lData.ToArray();
            }
        }

        /// <summary>
        /// Header fields in their order; a missing field reads as "".
        /// </summary>
        public class HttpHeaders
        {
            /// <summary>
            /// A list keeps field order and duplicate names through parsing and output; lookups
            /// compare names ignoring case.
            /// </summary>
            private readonly List<KeyValuePair<string, string>> fFields = new List<KeyValuePair<string, string>>();
            private string fHTTPVersion = "HTTP/1.1";

            public string HTTPVersion
            {
                get { return fHTTPVersion; }
                protected set { fHTTPVersion = value; }
            }

            public string this[string aName]
            {
                get
                {
                    // Returns the first matching field's value. A missing field gives an empty
                    // string, so callers test Length or Exists rather than null.
                    foreach (KeyValuePair<string, string> lField in fFields)
                        if (String.Equals(lField.Key, aName, StringComparison.OrdinalIgnoreCase))
                            return lField.Value;
                    return String.Empty;
                }
                set
                {
                    // Replaces only the first match and keeps that field's original spelling of
                    // the name; with no match, the field is appended at the end.
                    for (int i = 0; i < fFields.Count; i++)
                    {
                        if (String.Equals(fFields[i].Key, aName, StringComparison.OrdinalIgnoreCase))
                        {
                            fFields[i] = new KeyValuePair<string, string>(fFields[i].Key, value);
                            return;
                        }
                    }
                    fFields.Add(new KeyValuePair<string, string>(aName, value));
                }
            }

            public bool Exists(string aName)
            {
                return fFields.Exists(delegate(KeyValuePair<string, string> f) { return String.Equals(f.Key, aName, StringComparison.OrdinalIgnoreCase); });
            }

            public bool ExistsAndEquals(string aName, string aValue)
            {
                // The value comparison trims and ignores case, so "Chunked " matches "chunked".
                return Exists(aName) && String.Equals(this[aName].Trim(), aValue, StringComparison.OrdinalIgnoreCase);
            }

            public void Remove(string aName)
            {
                // Removes every field with that name, not just the first.
                fFields.RemoveAll(delegate(KeyValuePair<string, string> f) { return String.Equals(f.Key, aName, StringComparison.OrdinalIgnoreCase); });
            }

            protected void ParseFields(List<string> aLines)
            {
                // Starts at index 1 because index 0 is the request or status line. Splitting at
                // the first colon keeps values that contain colons, so "Host: a:8080" gives Host
                // "a:8080". Lines with no colon, or starting with one, are skipped.
                for (int i = 1; i < aLines.Count; i++)
                {
                    int lColon = aLines[i].IndexOf(':');
                    if (lColon > 0)
                        fFields.Add(new KeyValuePair<string, string>(aLines[i].Substring(0, lColon).Trim(), aLines[i].Substring(lColon + 1).Trim()));
                }
            }

            protected string FieldsToString()
            {
                StringBuilder lText = new StringBuilder();
                foreach (KeyValuePair<string, string> lField in fFields)
                    lText.Append(lField.Key).Append(": ").Append(lField.Value).Append("\r\n");
                return lText.ToString();
            }
        }

        public class RequestHeaders : HttpHeaders
        {
            private readonly string fHTTPMethod;
            private string fPath;

            /// <summary>
            /// Parses the request line and fields. An absolute URL in the request line gives the
            /// path, and the Host when the request has none.
            /// </summary>
            public RequestHeaders(List<string> aLines)
            {
                string[] lParts = aLines[0].Split(' ');
                fHTTPMethod = lParts[0];
                fPath = lParts.Length > 1 ? lParts[1] : "/";
                if (lParts.Length > 2)
                    HTTPVersion = lParts[2];
                ParseFields(aLines);
                Uri lUri;
                if (fPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(fPath, UriKind.Absolute, out lUri))
                {
                    fPath = lUri.PathAndQuery;
                    if (this["Host"].Length == 0)
                        this["Host"] = lUri.IsDefaultPort ? lUri.Host : lUri.Host + ":" + lUri.Port;
                }
                else if (String.Equals(fHTTPMethod, "CONNECT", StringComparison.OrdinalIgnoreCase) && this["Host"].Length == 0)
                    this["Host"] = fPath;
            }

            public string HTTPMethod
            {
                get { return fHTTPMethod; }
            }

            public string Path
            {
                get { return fPath; }
                set { fPath = value; }
            }

            /// <summary>
            /// The header block with aTarget in the request line.
            /// </summary>
            public string ToString(string aTarget)
            {
                // Used both to forward (with Path) and to record (with an absolute target), so the
                // fields are shared and only the target differs.
                return fHTTPMethod + " " + aTarget + " " + HTTPVersion + "\r\n" + FieldsToString() + "\r\n";
            }
        }

        public class ResponseHeaders : HttpHeaders
        {
            private int fHTTPResponseCode;
            private string fHTTPResponseStatus;

            public ResponseHeaders(List<string> aLines)
            {
                // Splits only at the first space so a reason containing spaces stays whole.
                // "HTTP/1.1 404 Not Found" gives version "HTTP/1.1", status "404 Not Found" and
                // code 404; a code that fails to parse leaves 0.
                string[] lParts = aLines[0].Split(new char[] { ' ' }, 2);
                HTTPVersion = lParts[0];
                fHTTPResponseStatus = lParts.Length > 1 ? lParts[1] : "";
                int.TryParse(fHTTPResponseStatus.Split(' ')[0], out fHTTPResponseCode);
                ParseFields(aLines);
            }

            public int HTTPResponseCode
            {
                get { return fHTTPResponseCode; }
                set { fHTTPResponseCode = value; }
            }

            /// <summary>
            /// The code and reason of the status line, such as "200 OK".
            /// </summary>
            public string HTTPResponseStatus
            {
                get { return fHTTPResponseStatus; }
                set { fHTTPResponseStatus = value; }
            }

            public string ToString(bool aIncludeStatusLine, bool aIncludeBlankLine)
            {
                // OnFinishSession asks for both parts, which gives a block shaped like a request's
                // ToString output.
                return (aIncludeStatusLine ? HTTPVersion + " " + fHTTPResponseStatus + "\r\n" : "") + FieldsToString() + (aIncludeBlankLine ? "\r\n" : "");
            }
        }

        public class HttpSnifferRequest
        {
            private readonly HttpSnifferSession fSession;
            private byte[] fEntity;
            /// <summary>
            /// ReadRequest reads only from this wrapper; if it is null, the resulting exception
            /// makes ReadRequest return false.
            /// </summary>
            public SocketWrapper fWrapperClient;
            public RequestHeaders Headers;

            public HttpSnifferRequest(HttpSnifferSession aSession)
            {
                fSession = aSession;
            }

            public string Host
            {
                // Empty until ReadRequest has parsed the headers.
                get { return Headers == null ? String.Empty : Headers["Host"]; }
            }

            public string this[string aHeader]
            {
                set { Headers[aHeader] = value; }
            }

            /// <summary>
            /// Reads the request line, the headers and the body; false when the client is gone
            /// or sent no request.
            /// </summary>
            public bool ReadRequest()
            {
                try
                {
                    List<string> lLines = fWrapperClient.ReadHeaderLines();
                    if (lLines == null || lLines.Count == 0)
                        return false;
                    Headers = new RequestHeaders(lLines);
                    // The proxy answers 100 Continue itself and drops the Expect field. The client
                    // then sends its body now, and the forwarded request does not ask the server
                    // again.
                    if (Headers.ExistsAndEquals("Expect", "100-continue"))
                    {
                        Headers.Remove("Expect");
                        fWrapperClient.Send(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    }
                    // aUntilClose is false, so a request with neither chunking nor Content-Length
                    // gets an empty body instead of waiting for the client to close.
                    fEntity = ReadEntity(fWrapperClient, Headers, false);
                    return true;
                }
                catch (Exception)
                {
                    // Any failure, including end of stream mid-request or a bad chunk size, counts
                    // as no request.
                    return false;
                }
            }

            public byte[] TakeEntity()
            {
                return fEntity;
            }
        }

        public class HttpSnifferResponse
        {
            private readonly HttpSnifferSession fSession;
            /// <summary>
            /// Reset and started just before the request is sent, so iTTFB and iTTLB are
            /// milliseconds from that send to the final headers and to the end of the body.
            /// </summary>
            private readonly Stopwatch fStopwatch = new Stopwatch();
            private byte[] fEntity;
            public SocketWrapper fWrapperServer;
            public bool bWasForwarded;
            public bool bServerSocketReused;
            public long iTTFB;
            public long iTTLB;
            public ResponseHeaders Headers;

            public HttpSnifferResponse(HttpSnifferSession aSession)
            {
                fSession = aSession;
            }

            public string this[string aHeader]
            {
                set { Headers[aHeader] = value; }
            }

            /// <summary>
            /// Sends the request to its host, on a pooled connection when one is free; false
            /// when the host cannot be reached.
            /// </summary>
            public bool ResendRequest()
            {
                try
                {
                    string lHost = HostName(fSession);
                    // For example, host "example.com" and port 8080 give pool key
                    // "example.com:8080", the same PoolKey given to wrappers created below.
                    string lPoolKey = lHost + ":" + fSession.Port;
                    // A server wrapper already attached to this response is used again as is;
                    // otherwise the pool is tried before opening a new connection.
                    if (fWrapperServer == null)
                    {
                        fWrapperServer = TakeServerPipe(lPoolKey);
                        bServerSocketReused = fWrapperServer != null;
                        if (fWrapperServer == null)
                        {
                            TcpClient lClient = new TcpClient();
                            lClient.Connect(lHost, fSession.Port);
                            fWrapperServer = new SocketWrapper(lClient.Client, lPoolKey);
                        }
                    }
                    fStopwatch.Reset();
                    fStopwatch.Start();
                    // The request line carries Path in origin form, not the absolute URL the
                    // client may have sent. Headers are UTF-8 encoded, and any body follows as a
                    // second send.
                    fWrapperServer.Send(Encoding.UTF8.GetBytes(fSession.Request.Headers.ToString(fSession.Request.Headers.Path)));
                    if (fSession.RequestBodyBytes != null && fSession.RequestBodyBytes.Length > 0)
                        fWrapperServer.Send(fSession.RequestBodyBytes);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Reads the final response, skipping interim 1xx ones; false when the server
            /// closed without answering.
            /// </summary>
            public bool ReadResponse()
            {
                try
                {
                    // Interim 1xx responses such as 100 Continue are read and discarded. A status
                    // that fails to parse has code 0 and ends the loop like a final response.
                    do
                    {
                        List<string> lLines = fWrapperServer.ReadHeaderLines();
                        if (lLines == null || lLines.Count == 0)
                            return false;
                        Headers = new ResponseHeaders(lLines);
                    }
                    while (Headers.HTTPResponseCode >= 100 && Headers.HTTPResponseCode < 200);
                    iTTFB = fStopwatch.ElapsedMilliseconds;
                    // 204, 304 and replies to HEAD carry no body even if they have a
                    // Content-Length, so nothing is read for them.
                    bool lNoBody = Headers.HTTPResponseCode == 204 || Headers.HTTPResponseCode == 304
                        || String.Equals(fSession.Request.Headers.HTTPMethod, "HEAD", StringComparison.OrdinalIgnoreCase);
                    // aUntilClose is true, so a response without a length or chunking is read
                    // until the server closes. That sets fRemoteClosed, and TakeServerPipe will
                    // then skip the socket.
                    fEntity = lNoBody ? new byte[0] : ReadEntity(fWrapperServer, Headers, true);
                    iTTLB = fStopwatch.ElapsedMilliseconds;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public byte[] TakeEntity()
            {
                return fEntity;
            }

            /// <summary>
            /// Forgets the response read so far, before a retry on a new connection.
            /// </summary>
            public void Clear()
            {
                // The server socket is ended, so Connected is false for it from then on, and the
                // reuse flag is reset for the next attempt.
                if (fWrapperServer != null)
                    fWrapperServer.End();
                Headers = null;
                fEntity = null;
                bServerSocketReused = false;
            }
        }

        #endregion Nested types
    }
}
