namespace HttpSpy.Proxy
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// Simple direct connector - attempts to connect directly to the destination server.
    /// </summary>
    public class DirectConnector : Connector
    {
        /// <summary>
        /// Create a new instance of this connector
        /// </summary>
        /// <returns></returns>
        public override Connector Clone()
        {
            // Returns a fresh connector with no socket rather than sharing this one's connection.
            return new DirectConnector();
        }

        /// <summary>
        /// Connects directly to the specified destination
        /// </summary>
        /// <param name="uri">The URI of the destination</param>
        /// <returns>A connected socket</returns>
        public override Socket MakeConnection(Uri uri)
        {
            // Update the connection type
            m_ConnectionType = CONNECTION_TYPE.DIRECT;
            // Target and type are set before connecting, so they already name the new host when
            // Connect throws.
            m_Target = uri;

            // Make sure we close the old socket, before a new connection can be made
            if (m_Socket != null)
            {
                // Closed even when its peer has already disconnected, before the reference is
                // overwritten below.
                m_Socket.Close();
            }

            // Find the end point to connect to
            EndPoint endPoint = GetEndPoint(uri);

            // Create a new socket
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Connect the socket
            m_Socket.Connect(endPoint);

            // Return the socket
            return m_Socket;
        }
    }
}
