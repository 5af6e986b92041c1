/*
 * Tunnels a CONNECT session on the calling thread. It opens a socket to the session's host and
 * port, acknowledges the client, then copies bytes client-to-server on this thread and
 * server-to-client on a background thread until one side closes. Each pump ends both sockets when
 * it stops, so the other pump's read ends as well. The constructor waits for the background pump,
 * then marks the session Done and finishes it.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Daldevel.TcpSpy.Manager.Web
{
    /// <summary>
    /// Tunnels a CONNECT request: connects to its host, answers "200 Connection established",
    /// relays raw bytes both ways until either side closes, then finishes the session.
    /// </summary>
    public class HttpSnifferSSLForwarder
    {
        public HttpSnifferSSLForwarder(HttpSnifferSession aSession)
        {
            HttpSniffer.SocketWrapper lClient = aSession.Request.fWrapperClient;
            Socket lServer;
            try
            {
                // A failed connect, such as an unknown host or a refused port, lands in the catch,
                // which ends the client and marks the session Aborted without finishing it.
                lServer = new TcpClient(HttpSniffer.HostName(aSession), aSession.Port).Client;
            }
            catch (Exception)
            {
                lClient.End();
                aSession.State = SessionStates.Aborted;
                return;
            }
            const string lEstablished = "HTTP/1.1 200 Connection established";
            // The session records this single status line as its response headers.
            aSession.Response.Headers = new HttpSniffer.ResponseHeaders(new List<string>(new string[] { lEstablished }));
            HttpSniffer.SocketWrapper lServerWrapper = new HttpSniffer.SocketWrapper(lServer, null);
            try
            {
                // The trailing blank line ends the header block, after which only raw tunnelled
                // bytes follow in both directions.
                lClient.Send(Encoding.ASCII.GetBytes(lEstablished + "\r\n\r\n"));
                Thread lBack = new Thread(delegate() { Pump(lServerWrapper, lClient); });
                // Background, so this thread cannot keep the process alive on its own.
                lBack.IsBackground = true;
                lBack.Start();
                Pump(lClient, lServerWrapper);
                // Both directions must be done before the finally block ends the sockets and the
                // session is finished.
                lBack.Join();
            }
            finally
            {
                lClient.End();
                lServerWrapper.End();
            }
            aSession.State = SessionStates.Done;
            aSession.FinishSession();
        }

        private static void Pump(HttpSniffer.SocketWrapper aFrom, HttpSniffer.SocketWrapper aTo)
        {
            try
            {
                byte[] lData;
                // An empty read ends the loop, and any exception from either side is swallowed and
                // ends it too.
                while ((lData = aFrom.ReadAvailable()).Length > 0)
                    aTo.Send(lData);
            }
            catch (Exception)
            {
            }
            // Ending both stops the other direction too.
            aFrom.End();
            aTo.End();
        }
    }
}
