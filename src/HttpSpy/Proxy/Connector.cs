namespace HttpSpy.Proxy
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// A connector connects to a remote host, but doesn't do any talking to it which makes it useful as a base
    /// class for HTTP connectors (Direct, Proxy) but also Socks connectors.
    /// </summary>
    public abstract class Connector
    {
        /// <summary>
        /// Values record how the socket reached its target; ScriptProxyConnector copies this from
        /// whichever listed connector succeeded.
        /// </summary>
        public enum CONNECTION_TYPE
        {
            DIRECT = 0,
            PROXY = 1,
            SOCKS = 2
        }

        /// <summary>
        /// The socket used to connect
        /// </summary>
        protected Socket m_Socket;

        /// <summary>
        /// The URL (host) we are connected to
        /// </summary>
        protected Uri m_Target;

        /// <summary>
        /// The type of connection being used
        /// </summary>
        protected CONNECTION_TYPE m_ConnectionType;

        /// <summary>
        /// Get the connections socket
        /// </summary>
        public Socket Socket
        {
            get
            {
                return m_Socket;
            }
        }

        /// <summary>
        /// Get the target of the connection (URL)
        /// </summary>
        public Uri Target
        {
            get
            {
                return m_Target;
            }
        }

        /// <summary>
        /// Get the connection type
        /// </summary>
        public CONNECTION_TYPE ConnectionType
        {
            get
            {
                return m_ConnectionType;
            }
        }

        /// <summary>
        /// Clone the connector.
        /// </summary>
        /// <returns></returns>
        public abstract Connector Clone();

        /// <summary>
        /// Make a connection to the specified URL, returning a socket to this which can be used by a higher level
        /// class to send and recieve (HTTP, SOCKS, etc.).
        /// </summary>
        /// <param name="uri">The URL of the host we are connecting to</param>
        /// <returns>A socket which is connected to the specified host</returns>
        public abstract Socket MakeConnection(Uri uri);

        /// <summary>
        /// Test if we can use this connection for another request. This will make sure the connection is still alive
        /// and makes sure the host for the request is the same as the one already connected to.
        /// 
        /// This ISNT the same as <see cref="TryKeepConnection"/> which simply tests if the connection can be used to make a new request (for example with proxies)
        /// </summary>
        /// <returns>Whether the connection is still alive and the host is the same as we are already connected to</returns>
        public virtual bool TryKeepAlive(Uri uri)
        {
            // Fails with ArgumentNullException on a null uri; callers must pass the request's URI.
            if (uri == null)
                throw new ArgumentNullException("uri");

            // Host names compare case-insensitively but ports must match exactly; a target on
            // another port needs a new connection even on the same host.
            return m_Socket != null && m_Socket.Connected && String.Compare(m_Target.Host, uri.Host, true) == 0 && m_Target.Port == uri.Port;
        }

        /// <summary>
        /// Test if we can use this connection to make a new request to the specified URL.
        /// </summary>
        /// <param name="uri">The URI of the destination</param>
        /// <returns>Whether we can use this connection to make a new request to the specified URL</returns>
        public virtual bool TryKeepConnection(Uri uri)
        {
            // The target is replaced before the test, so it holds the new URI even when the
            // connection turns out not to be reusable.
            m_Target = uri;

            // Resolve the IP address of the destination (this)
            EndPoint remoteEP = GetEndPoint(uri);

            // Are we connected to the same destination?
            return m_Socket != null && m_Socket.Connected && remoteEP.Equals(m_Socket.RemoteEndPoint);
        }

        /// <summary>
        /// Protected constructor, so only sub-classes can create a connector.
        /// </summary>
        protected Connector()
        {
        }

        /// <summary>
        /// Given an {@link URI}, get the {@link InetSocketAddress} which would identify that {@link URI}. Useful
        /// for Connectors which need to decide which {@link ProxyStub} to use based on parts of the {@link URI}.
        /// </summary>
        /// <param name="uri">The URL</param>
        /// <returns>The socket address of the URL</returns>
        public static EndPoint GetEndPoint(Uri uri)
        {
            // Resolves the name on every call, so both reuse tests and connecting pay a DNS
            // lookup; a host that does not resolve throws here.
            IPHostEntry host = Dns.Resolve(uri.Host);
            // Only the first resolved address is used; the other addresses of a multi-homed host
            // are never tried.
            IPAddress IP = host.AddressList[0];
            return new IPEndPoint(IP, uri.Port);
        }
    }
}
