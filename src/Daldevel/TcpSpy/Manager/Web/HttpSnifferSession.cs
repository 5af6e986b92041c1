using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Daldevel.TcpSpy.Manager.Web
{
    /// <summary>
    /// Holds the request/response pair and associated properties and methods.
    /// Do not subclass this class.
    /// 
    /// All of this class's properties are intended to be used only by your
    /// handlers for the event handlers above. Please do not attempt to set
    /// properties of this class other than those documented as settable.
    /// </summary>
    public class HttpSnifferSession
    {
        #region Fields
        private readonly bool fAllowServerSocketReuse;
        private bool fBypassGateway;
        private readonly string fClientIP;
        private int fClientPort;
        private DateTime fEndTime;
        private readonly Guid fId;
        private bool? fIsFiltered;
        private readonly HttpSniffer fProxy;
        private DateTime fStartTime;
        private SessionStates fState;
        #endregion Fields

        /// <summary>
        /// The C# event handlers. These fire when any session is created and when any session finishes.
        /// </summary>
        public static event EventHandler OnAddSession = null;
        public static event EventHandler OnUpdateSession = null;
        public static event EventHandler OnFinishSession = null;

        /// <summary>
        /// For internal use only.
        /// </summary>
        /// <param name="aProxy"></param>
        /// <param name="aClientWrapper"></param>
        /// <param name="aServerWrapper"></param>
        /// <param name="bUseUpstreamProxySemantics"></param>
        public HttpSnifferSession(HttpSniffer aProxy, HttpSniffer.SocketWrapper aClientWrapper,
                                  HttpSniffer.SocketWrapper aServerWrapper, bool bUseUpstreamProxySemantics)
        {
            // Always true here, so the server socket is pooled after a response whenever the
            // HTTP/1.1 keep-alive checks in Execute pass.
            fAllowServerSocketReuse = true;
            this.Flags = new StringDictionary();
            // Runs the State setter; Created triggers neither abort handling nor an update
            // notification.
            this.State = SessionStates.Created;
            this.fStartTime = DateTime.Now;

            this.fId = Guid.NewGuid();
            this.fProxy = aProxy;
            this.fClientIP = aClientWrapper.Address == null ? null : aClientWrapper.Address.ToString();
            this.ClientPort = aClientWrapper.Port;
            this.Response = new HttpSniffer.HttpSnifferResponse(this);
            this.Request = new HttpSniffer.HttpSnifferRequest(this);
            this.Request.fWrapperClient = aClientWrapper;
            this.Response.fWrapperServer = aServerWrapper;
            // Records whether the server connection goes through an upstream proxy, so a follow-up
            // session on the same sockets keeps those semantics.
            this.Response.bWasForwarded = bUseUpstreamProxySemantics;
        }

        #region Public Properties
        /// <summary>
        /// Public property: Whether the session should skip any configured gateway 
        /// proxy server and go directly to the host.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public bool BypassGateway
        {
            get { return fBypassGateway; }
            set { fBypassGateway = value; }
        }

        /// <summary>
        /// Public property: Byte count received; not tracked, always 0.
        /// 
        /// Settable or readonly? Readonly.
        /// Aliases? None.
        /// </summary>
        public long BytesReceived
        {
            get { return 0; }
        }

        /// <summary>
        /// Public property: Byte count sent; not tracked, always 0.
        /// 
        /// Settable or readonly? Readonly.
        /// Aliases? None.
        /// </summary>
        public long BytesSent
        {
            get { return 0; }
        }

        /// <summary>
        /// Public property: The IP address of the client making the request.
        /// 
        /// Settable or readonly? Readonly.
        /// Aliases? None.
        /// </summary>
        public string ClientIP
        {
            get
            {
                if (fClientIP != null)
                {
                    return fClientIP;
                }
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// Public property: The port number on the client which made the request
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public int ClientPort
        {
            get { return fClientPort; }
            set { fClientPort = value; }
        }

        /// <summary>
        /// Public property: The time the session terminated.
        ///
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public DateTime EndTime
        {
            get { return fEndTime; }
            set { fEndTime = value; }
        }

        /// <summary>
        /// Public property: The Host header associated with this request.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public string Host
        {
            get { return Request.Host; }
            set
            {
                // A null Host is stored as an empty header value rather than passed to the header
                // collection.
                if (value == null) value = string.Empty;
                Request["Host"] = value;
            }
        }

        /// <summary>
        /// Public property: A unique number representing this request/response pair.
        /// 
        /// Settable or readonly? Readonly.
        /// Aliases? ID
        /// </summary>
        public Guid Id
        {
            get { return fId; }
        }

        /// <summary>
        /// Public property: Returns TRUE if the request/response pair is
        /// hidden by current profile settings, else FALSE.
        /// </summary>
        public bool IsFiltered
        {
            get
            {
                // Filtering is computed once and cached, so later changes to the site lists or
                // headers do not change this session's result.
                if (!fIsFiltered.HasValue)
                    fIsFiltered = CheckIsFiltered();
                return fIsFiltered.Value;
            }
        }

        /// <summary>
        /// The path and query string of the request.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public string PathAndQuery
        {
            get
            {
                if (Request.Headers != null)
                {
                    return Request.Headers.Path;
                }
                return string.Empty;
            }
            set
            {
                Request.Headers.Path = value;
            }
        }

        /// <summary>
        /// A convenience method for getting the port number from the Host header.
        /// 
        /// Settable or readonly? Readonly.
        /// Aliases? None.
        /// </summary>
        public int Port
        {
            get
            {
                string sHostHeader = Request.Host;
                // The port is taken only from a colon after the last ']', so the colons inside a
                // bracketed IPv6 literal are ignored: "[::1]:8080" gives 8080, "[::1]" gives 80. A
                // non-numeric suffix makes Int32.Parse throw.
                int iIndexOfColon = sHostHeader.LastIndexOf(":");
                if (iIndexOfColon > -1 && iIndexOfColon > sHostHeader.LastIndexOf("]"))
                {
                    return Int32.Parse(sHostHeader.Substring(iIndexOfColon + 1));
                }
                return 80;
            }
        }

        /// <summary>
        /// Public property: The Proxy class instance that owns this object.
        /// 
        /// Settable or readonly? Readonly.
        /// Aliases? None.
        /// </summary>
        public HttpSniffer Proxy
        {
            get { return fProxy; }
        }

        /// <summary>
        /// Public property: The HTTP Response Status-Code for this Session, or 0 if unknown.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public int ResponseCode
        {
            get
            {
                if (Response != null && Response.Headers != null)
                    return Response.Headers.HTTPResponseCode;
                return 0;
            }
            set
            {
                if (Response != null && Response.Headers != null)
                {
                    Response.Headers.HTTPResponseCode = value;
                    // The status text becomes the code followed by " Fiddled", for example 404
                    // gives "404 Fiddled".
                    Response.Headers.HTTPResponseStatus = value + " Fiddled";
                }
            }
        }

        /// <summary>
        /// Public property: The time the session initiated.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public DateTime StartTime
        {
            get { return fStartTime; }
            set { fStartTime = value; }
        }

        /// <summary>
        /// Public property: The state of the session.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public SessionStates State
        {
            get { return fState; }
            set
            {
                // The first abort finishes the session before the new state is stored, so finish
                // listeners still see the previous state.
                if (value == SessionStates.Aborted && fState != SessionStates.Aborted)
                {
                    this.FinishSession(true);
                }

                fState = value;

                // Only these four tamper states raise an update notification; every other
                // transition is silent.
                if (fState == SessionStates.HandTamperRequest ||
                    fState == SessionStates.AutoTamperRequestAfter ||
                    fState == SessionStates.HandTamperResponse ||
                    fState == SessionStates.AutoTamperResponseAfter)
                {
                    NotifyUpdateSession(this);
                }

            }
        }

        /// <summary>
        /// Public property: The full URL for this request.
        /// Returns a string with the following format: "Host/PathAndQuery".
        /// For example, "www.example.com:1234/path/file.html?query=hello".
        /// The port number is only displayed when necessary.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None
        /// </summary>
        public string Url
        {
            get
            {
                // A CONNECT request's URL is just its host, since its path holds no resource.
                if (Request.Headers != null && string.Compare(Request.Headers.HTTPMethod, "CONNECT", true) == 0)
                    return Host;
                return Host + PathAndQuery;
            }
            set
            {
                // Everything before the first '/' becomes the Host; with no slash the whole value
                // is the host and the path is "/". For example "example.com:81/a?b" gives host
                // "example.com:81" and path "/a?b".
                int iFirstSlash = value.IndexOf("/");
                if (iFirstSlash > -1)
                {
                    Host = value.Substring(0, iFirstSlash);
                    PathAndQuery = value.Substring(iFirstSlash);
                }
                else
                {
                    Host = value;
                    PathAndQuery = "/";
                }
            }
        }

        #endregion Public Properties

        #region Public Indexer
        /// <summary>
        /// Public indexer: This allows the user to access the session's flags
        /// using Session["FlagName"].
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public string this[string sFlag]
        {
            get
            {
                return Flags[sFlag];
            }
            set
            {
                // Assigning null removes the flag, so reading it back returns null rather than an
                // empty string.
                if (value == null)
                {
                    Flags.Remove(sFlag);
                }
                else
                {
                    Flags[sFlag] = value;
                }
            }
        }
        #endregion Public Indexer

        #region Public Fields

        /// <summary>
        /// Public field: additional information which will be displayed in the QuickWatch window
        ///
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public string AdditionalInfo;

        /// <summary>
        /// Public field: Flags associated with this Session. Not sent to clients.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None.
        /// </summary>
        public StringDictionary Flags;

        /// <summary>
        /// Public field: Works in SOCKS Mode to indicate DESTINATION IP on CLIENT PROCESS
        /// 
        /// Settable or readonly? Readonly.
        /// Aliases? None.
        /// </summary>
        public string HostIP;

        /// <summary>
        /// Public field: True for HTTPS requests.
        /// 
        /// Settable or readonly? Readonly.
        /// Aliases? isHTTPS, bIsSSL
        /// </summary>
        public bool IsSSL;

        /// <summary>
        /// Public field: Request object. Holds the original request, prior to any tampering.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? oRequest
        /// </summary>
        public HttpSniffer.HttpSnifferRequest Request;

        /// <summary>
        /// Public field: Request body. Read to memory prior to granting script access.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None
        /// </summary>
        public byte[] RequestBodyBytes;

        /// <summary>
        /// Public field: Response object. Holds the original response, prior to any tampering.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None
        /// </summary>
        public HttpSniffer.HttpSnifferResponse Response;

        /// <summary>
        /// Public field: Response body. Read to memory prior to granting script access.
        /// 
        /// Settable or readonly? Settable.
        /// Aliases? None
        /// </summary>
        public byte[] ResponseBodyBytes;
        #endregion Public Fields

        #region Public Methods
        /// <summary>
        /// Method which is called when the session has completed all processing.
        /// </summary>
        /// <param name="bSynchronous"></param>
        public void FinishSession(bool bSynchronous)
        {
            NotifyFinishSession(this);
        }

        /// <summary>
        /// Method which is called when the session has completed all processing.
        /// </summary>
        public void FinishSession()
        {
            FinishSession(false);
        }

        /// <summary>
        /// static method for notifying listeners of Session creation (i.e. Read of Request is complete)
        /// </summary>
        /// <param name="aSession"></param>
        public static void NotifyAddSession(HttpSnifferSession aSession)
        {
            // Filtered sessions raise no events at all, so the grid never receives them.
            if (aSession.IsFiltered)
                return;

            if (null != OnAddSession)
            {
                OnAddSession(aSession, EventArgs.Empty);
            }
        }

        /// <summary>
        /// static method to notify listeners of Session update
        /// </summary>
        /// <param name="aSession"></param>
        public static void NotifyUpdateSession(HttpSnifferSession aSession)
        {
            if (aSession.IsFiltered)
                return;

            if (null != OnUpdateSession)
            {
                OnUpdateSession(aSession, EventArgs.Empty);
            }
        }

        /// <summary>
        /// static method to notify listeners of Session completion
        /// </summary>
        /// <param name="aSession"></param>
        public static void NotifyFinishSession(HttpSnifferSession aSession)
        {
            if (aSession.IsFiltered)
                return;

            // EndTime is stamped only for sessions that are not filtered.
            aSession.EndTime = DateTime.Now;
            if (null != OnFinishSession)
            {
                OnFinishSession(aSession, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Return response to client application.
        /// </summary>
        public bool ReturnResponse()
        {
            return ReturnResponse(true);
        }

        /// <summary>
        /// Return response to client.
        /// </summary>
        /// <param name="bCloseSocket">true to close socket after sending</param>
        public bool ReturnResponse(bool bCloseSocket)
        {
            bool bClient = false;
            try
            {
                if (this.Request.fWrapperClient.Connected)
                {
                    if (this.Flags["response-trickle-delay"] != null)
                    {
                        // The delay is a per-1024-byte pause in milliseconds; a non-numeric flag
                        // throws and the catch below marks the session Aborted.
                        int iDelayMS = int.Parse(this.Flags["response-trickle-delay"]);
                        this.AdditionalInfo += "Response trickled with " + iDelayMS + "ms delay per k.\n";
                        this.Request.fWrapperClient.TrickleSend(1024, iDelayMS, Encoding.UTF8.GetBytes(this.Response.Headers.ToString(true, true)));
                        if (this.ResponseBodyBytes != null)
                        {
                            this.Request.fWrapperClient.TrickleSend(1024, iDelayMS, this.ResponseBodyBytes);
                        }
                    }
                    else
                    {
                        this.Request.fWrapperClient.Send(Encoding.UTF8.GetBytes(this.Response.Headers.ToString(true, true)));
                        if (this.ResponseBodyBytes != null)
                        {
                            this.Request.fWrapperClient.Send(this.ResponseBodyBytes);
                        }
                    }
                    if (bCloseSocket)
                    {
                        this.Request.fWrapperClient.End();
                        // Cleared after ending, so CloseSessionPipes and later senders skip this
                        // client socket.
                        this.Request.fWrapperClient = null;
                    }

                    bClient = true;
                }
            }
            catch (Exception)
            {
                // Any send failure aborts the session, which also raises the finish notification
                // through the State setter.
                this.State = SessionStates.Aborted;
            }

            try
            {
                // A failed send has already finished the session through the abort; its own
                // failures are swallowed so the caller still gets the send result.
                if (State != SessionStates.Aborted)
                    FinishSession(false);
            }
            catch (Exception)
            {
            }

            return bClient;
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// WithExclusion hides a request whose path, Referer or Host contains an excluded entry;
        /// any other non-All profile hides everything except requests matching an included entry.
        /// Matching is case-insensitive substring containment.
        /// </summary>
        private bool CheckIsFiltered()
        {
            if (Core.Options.WebProfileType == WebProfileType.All)
            {
                return false;
            }

            if (Core.Options.WebProfileType == WebProfileType.WithExclusion)
            {
                // With no headers nothing can be matched, so the request is hidden.
                if (this.Request.Headers == null) return true;

                foreach (string sExclusion in Core.Options.ExcludedWebSites)
                {
                    string sFilter = sExclusion.ToUpper();
                    if (this.Request.Headers.Path.ToUpper().Contains(sFilter) ||
                        this.Request.Headers["Referer"].ToUpper().Contains(sFilter) ||
                        this.Request.Headers["Host"].ToUpper().Contains(sFilter))
                    {
                        return true;
                    }
                }

                // not explicitly exluded
                return false;
            }

            // Check for explicitly included requests            
            foreach (string sInclusion in Core.Options.IncludedWebSites)
            {
                string sFilter = sInclusion.ToUpper();
                // can't be inluded... null headers
                if (this.Request.Headers == null) return true;

                // GET /filterme
                if (this.Request.Headers.Path.ToUpper().Contains(sFilter))
                {
                    return false;
                }

                // Referer contains string ?
                if (this.Request.Headers["Referer"].ToUpper().Contains(sFilter))
                {
                    return false;
                }

                // Host contains string ?
                if (this.Request.Headers["Host"].ToUpper().Contains(sFilter))
                {
                    return false;
                }
            }
            // not explicitly filtered
            return true;
        }

        /// <summary>
        /// Closes both the client and server socket wrappers so that
        /// the background threads reading from them terminate.
        /// </summary>
        private void CloseSessionPipes()
        {
            if (this.Request != null && this.Request.fWrapperClient != null && this.Request.fWrapperClient.Connected)
            {
                try { this.Request.fWrapperClient.End(); }
                catch { }
            }

            if (this.Response != null && this.Response.fWrapperServer != null && this.Response.fWrapperServer.Connected)
            {
                try { this.Response.fWrapperServer.End(); }
                catch { }
            }
        }

        /// <summary>
        /// Returns true only when the client sent credentials and the server replied with a
        /// challenge of at least six characters; Execute then keeps both sockets open for the next
        /// leg of the handshake.
        /// </summary>
        private bool DoNTLM(bool bIsProxy)
        {
            // We're going to override the headers sent/received by the client here, so 
            // we take over complete management of the NTLM handshake, to avoid one endpoint
            // getting confused.
            this.Response.Headers["Proxy-Support"] = "Session-Based-Authentication";

            // For proxies the Proxy-Authorization and Proxy-Authenticate pair is checked,
            // otherwise Authorization and WWW-Authenticate.
            if (bIsProxy)
            {
                // 2-part reauth is OK
                if (string.Empty == this.Request.Headers["Proxy-Authorization"])
                    return false;
                if (!this.Response.Headers.Exists("Proxy-Authenticate") || (this.Response.Headers["Proxy-Authenticate"].Length < 6))
                    return false;
            }
            else
            {
                if (string.Empty == this.Request.Headers["Authorization"])
                    return false;
                if (!this.Response.Headers.Exists("WWW-Authenticate") || (this.Response.Headers["WWW-Authenticate"].Length < 6))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// For Internal use only. Executes the Session and runs the tamper scripts (if any)
        /// 
        /// WARNING: Will throw exceptions for sessions which aborted unexpectedly.
        /// </summary>
        public void Execute(object objThreadstate)
        {
            this.State = SessionStates.ReadingRequest;
            // The session thread must be a foreground thread, so the process does not exit while a
            // request is half processed.
            System.Diagnostics.Debug.Assert(!(Thread.CurrentThread.IsBackground), "Session's thread is marked as a BACKGROUND thread!");

            /* NOTE: If you are stepping through this method with the debugger and
             * you don't see this function return, look in the Output window.
             * Sometimes the processing thread will terminate unexpectedly if the
             * underlying TCP/IP connection fails. */

            /* Read the request headers from the client socket. If this fails, the
            * socket is dead and there's no recourse.
            */
            if (!Request.ReadRequest())
            {
                // State is set to Aborted twice; only the first finishes the session, before the
                // pipes are closed.
                State = SessionStates.Aborted;

                CloseSessionPipes();
                this.State = SessionStates.Aborted;
                return;
            }

            /* We read the request off the wire before giving anyone script access,
             * because the UI is about to show the request to the user, and it would
             * be a bad experience if we let the user attempt to edit the request body
             * but then wiped out their changes when we read the socket. :) */
            this.RequestBodyBytes = this.Request.TakeEntity();

            /* Give all of the AutoTamperRequestBefore handlers 
             * a chance to modify the oSession.Request object. */
            State = SessionStates.AutoTamperRequestBefore;

            /* We could also kill HTTP caching here by removing the If-None-Match
             * and If-Modified-Since headers from the request and adding
             * an  Pragma: no-cache"  header, but there are cases where having
             * the server send back HTTP 304 is necessary. */
            if (Core.Options.DisableWebCache)
            {
                // Removing the validators stops the server from answering 304, so the full body is
                // captured.
                this.Request.Headers.Remove("If-None-Match");
                this.Request.Headers.Remove("If-Modified-Since");
                this.Request["Pragma"] = "no-cache";
            }

            NotifyAddSession(this);

            // A handler for the add notification can move the session to Done or beyond, which
            // ends processing here.
            if (State >= SessionStates.Done)
            {
                FinishSession();
                return;
            }

            State = SessionStates.AutoTamperRequestAfter;

            bool bResendToServer = false;

            // Handle HTTPS CONNECTs
            if (this.Request.Headers != null && String.Compare("CONNECT", this.Request.Headers.HTTPMethod, true) == 0)
            {
                IsSSL = true;
                // The forwarder takes over the tunnel; this method returns without returning a
                // response itself.
                new HttpSnifferSSLForwarder(this);
                return;
            }
            else // standard request 
            {
                bool bKeepTrying;
                do
                {
                    State = SessionStates.SendingRequest;

                    bKeepTrying = Response.ResendRequest();
                    if (bKeepTrying)
                    {
                        State = SessionStates.ReadingResponse;
                        NotifyUpdateSession(this);

                        bKeepTrying = Response.ReadResponse();
                    }

                    if (bKeepTrying)
                    {
                        this.Flags["x-TTFB"] = this.Response.iTTFB.ToString("N0");
                        this.Flags["x-TTLB"] = this.Response.iTTLB.ToString("N0");

                        this.ResponseBodyBytes = Response.TakeEntity();

                        // A 401 or 407 whose challenge begins with "N", for example "NTLM" or
                        // "Negotiate", is handled as an NTLM exchange and bypasses socket pooling.
                        if ((401 == Response.Headers.HTTPResponseCode &&
                              String.Compare(Response.Headers["WWW-Authenticate"], 0, "N", 0, 1, true) == 0) ||
                            (407 == Response.Headers.HTTPResponseCode &&
                              String.Compare(Response.Headers["Proxy-Authenticate"], 0, "N", 0, 1, true) == 0))
                        {
                            // Do NTLM and kill client connection
                            bResendToServer = DoNTLM(Response.Headers.HTTPResponseCode == 407);
                            // Without a handshake to go on with, the server socket is closed.
                            if (!bResendToServer)
                            {
                                if (Response.fWrapperServer.Connected)
                                    Response.fWrapperServer.End();
                                Response.fWrapperServer = null;
                            }
                        }
                        else // no NTLM
                        {
                            if (fAllowServerSocketReuse &&
                                !Response.Headers.ExistsAndEquals("Connection", "close") &&
                                Response.fWrapperServer.Connected &&
                                Response.Headers.HTTPVersion == "HTTP/1.1")
                            {
                                // Valid to reuse server socket, unless NTLM.
#pragma warning disable 618
                                HttpSniffer.QueueServerPipe(Response.fWrapperServer);
#pragma warning restore 618
                            }
                            else
                            {
                                if (Response.fWrapperServer.Connected)
                                    Response.fWrapperServer.End();
                            }
                            // Cleared so this session no longer owns the server socket once pooled
                            // or closed.
                            Response.fWrapperServer = null;
                        }
                    }
                    else // socket is dead
                    {
                        // A reused pooled socket may have been closed by the server while idle, so
                        // the request is retried on a fresh connection; a new connection that
                        // fails aborts the session.
                        if (Response.bServerSocketReused)
                        {
                            // Try Again
                            Response.Clear();

                            Response.fWrapperServer = null;
                        }
                        else
                        {
                            CloseSessionPipes();
                            State = SessionStates.Aborted;
                            // Done with the loop.
                            return; // Bail.
                        }
                    }
                } while (!bKeepTrying);
            }
            // At this point the Response object has been fully read into memory.

            State = SessionStates.AutoTamperResponseBefore;

            if (Core.Options.DisableWebCache)
            {
                Response.Headers.Remove("Expires");
                Response["Cache-Control"] = "no-cache";
            }

            if (State >= SessionStates.Done)
            {
                FinishSession();
                return;
            }

            State = SessionStates.AutoTamperResponseAfter;

            State = SessionStates.SendingResponse;
            // After an NTLM challenge the client socket is kept open so the next handshake request
            // arrives on it.
            bool bSuccess = ReturnResponse(!bResendToServer);

            if (bSuccess)
            {
                State = SessionStates.Done;
            }
            else
            {
                State = SessionStates.Aborted;
            }

            // Now read the next request from the client and process it.
            if (bResendToServer)
                new HttpSnifferSession(Proxy, Request.fWrapperClient, Response.fWrapperServer, Response.bWasForwarded).Execute(null);
        }
        #endregion Private Methods
    }
}
