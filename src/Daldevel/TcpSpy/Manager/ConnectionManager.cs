/*
 * Runs a TCP relay between clients and a fixed destination. Start opens a listener and an accept
 * thread, and each accepted client gets a relay thread that connects to the destination and runs
 * two pumps, one for each direction. Stop closes the listener and every tracked socket, so the
 * calls blocked on those sockets fail and their threads wind down. The accept loop checks the
 * shared fReady and fListener. fOpenSockets holds the sockets of live relays under its own lock.
 * Opened and closed events fire on the relay thread, and data events fire on the pump of their
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Daldevel.TcpSpy.Helpers;

namespace Daldevel.TcpSpy.Manager
{
    /// <summary>
    /// The native capture: listens on SourceIP:SourcePort and relays each client to
    /// DestinationIP:DestinationPort, raising an event for each step. The events are raised on
    /// the relay threads; a chunk is reported before it is passed on.
    /// </summary>
    public static class ConnectionManager
    {
        /// <summary>
        /// The sockets of relays that are connected. It is locked on itself because relay threads
        /// and Stop both change it.
        /// </summary>
        private static readonly List<Socket> fOpenSockets = new List<Socket>();
        /// <summary>
        /// The current listener. The accept loop compares against it, so a loop left over from an
        /// earlier Start ends.
        /// </summary>
        private static TcpListener fListener;
        /// <summary>
        /// Volatile so the accept thread sees the value written by Stop.
        /// </summary>
        private static volatile bool fReady;

        public static event EventHandler<WriteMessageEventArgs> LogMessage;
        public static event EventHandler<WriteMessageEventArgs> UnableToConnect;
        public static event EventHandler<ConnectionStatusEventArgs> ConnectionOpened;
        public static event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged;
        public static event EventHandler<ConnectionStatusEventArgs> ConnectionClosed;

        public static bool Ready
        {
            get { return fReady; }
        }

        public static void OnLogMessage(string aMessage)
        {
            // The handler is copied first, so that an unsubscribe between the check and the call
            // cannot leave it null.
            EventHandler<WriteMessageEventArgs> lHandler = LogMessage;
            if (lHandler != null)
                lHandler(null, new WriteMessageEventArgs(aMessage));
        }

        internal static void OnConnectionOpened(ConnectionStatusEventArgs e)
        {
            EventHandler<ConnectionStatusEventArgs> lHandler = ConnectionOpened;
            if (lHandler != null)
                lHandler(null, e);
        }

        internal static void OnConnectionStatusChanged(ConnectionStatusEventArgs e)
        {
            EventHandler<ConnectionStatusEventArgs> lHandler = ConnectionStatusChanged;
            if (lHandler != null)
                lHandler(null, e);
        }

        internal static void OnConnectionClosed(ConnectionStatusEventArgs e)
        {
            EventHandler<ConnectionStatusEventArgs> lHandler = ConnectionClosed;
            if (lHandler != null)
                lHandler(null, e);
        }

        public static void Start()
        {
            // A second Start while running does nothing.
            if (fReady)
                return;
            try
            {
                // If binding or starting fails, fListener is reset, fReady stays false and only a
                // log message reports the failure.
                fListener = new TcpListener(BusinessHelper.GetIPAddress(Core.Options.SourceIP), Core.Options.SourcePort);
                // MaxConnection bounds the clients waiting to be accepted, not the relays.
                fListener.Start(Core.Options.MaxConnection);
            }
            catch (Exception ex)
            {
                fListener = null;
                OnLogMessage(String.Format("Unable to listen on {0}:{1}: {2}", Core.Options.SourceIP, Core.Options.SourcePort, ex.Message));
                return;
            }
            // fReady is set before the thread starts, so the loop's first check passes.
            fReady = true;
            Thread lThread = new Thread(AcceptLoop);
            lThread.IsBackground = true;
            // The loop gets this listener as its argument, so it can tell when a later Start has
            // replaced it.
            lThread.Start(fListener);
            OnLogMessage("Spy started");
        }

        public static void Stop()
        {
            if (!fReady)
                return;
            // fReady is cleared first, so the accept loop ends once the listener stops and
            // AcceptSocket fails.
            fReady = false;
            fListener.Stop();
            lock (fOpenSockets)
            {
                // Closing the sockets makes the pumps' Receive or Send calls throw. The relay's
                // finally block then removes its sockets again, from a list that is already empty.
                foreach (Socket lSocket in fOpenSockets)
                    lSocket.Close();
                fOpenSockets.Clear();
            }
            OnLogMessage("Spy stopped");
        }

        private static void AcceptLoop(object aListener)
        {
            TcpListener lListener = (TcpListener)aListener;
            // The loop ends when the relay is stopped, or when a Stop and Start have made a newer
            // listener.
            while (fReady && lListener == fListener)
            {
                Socket lClient;
                try
                {
                    lClient = lListener.AcceptSocket();
                }
                catch (Exception)
                {
                    // Any accept failure ends the loop, including the one Stop causes.
                    return;
                }
                // lClient is declared inside the loop, so each delegate captures its own socket.
                Thread lThread = new Thread(delegate() { Relay(lClient); });
                lThread.IsBackground = true;
                lThread.Start();
            }
        }

        private static void Track(Socket aSocket, bool aOpen)
        {
            lock (fOpenSockets)
            {
                if (aOpen)
                    fOpenSockets.Add(aSocket);
                else
                    fOpenSockets.Remove(aSocket);
            }
        }

        private static void Relay(Socket aClient)
        {
            // The client's address is read once and labels every event and message of this relay.
            string lSource = aClient.RemoteEndPoint.ToString();
            Socket lServer = null;
            try
            {
                // The destination is read for each client, so a change in the options applies to
                // the next connection.
                IPAddress lAddress = BusinessHelper.GetIPAddress(Core.Options.DestinationIP);
                try
                {
                    lServer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    lServer.Connect(new IPEndPoint(lAddress, Core.Options.DestinationPort));
                }
                catch (Exception ex)
                {
                    string lMessage = String.Format("Unable to connect to {0}:{1} ({2})", Core.Options.DestinationIP, Core.Options.DestinationPort, ex.Message);
                    // The client is let go before the message is handed on, since its handler
                    // may wait for the user.
                    aClient.Close();
                    lServer.Close();
                    EventHandler<WriteMessageEventArgs> lHandler = UnableToConnect;
                    if (lHandler != null)
                        lHandler(null, new WriteMessageEventArgs(lMessage));
                    return;
                }
                // The sockets are tracked only after the connect succeeds, so that Stop can close
                // both.
                Track(aClient, true);
                Track(lServer, true);

                ConnectionState lState = new ConnectionState(lSource);
                // The opened event carries zero byte counts.
                OnConnectionOpened(new ConnectionStatusEventArgs(lSource, lState.ConnectionID, Guid.Empty, 0, 0, lState.StartTime, DateTime.Now));

                // The response runs on a new thread and the request on this one. Join waits for
                // both, so the closed event carries the final totals.
                Thread lResponse = new Thread(delegate() { Pump(lServer, aClient, lState, false); });
                lResponse.IsBackground = true;
                lResponse.Start();
                Pump(aClient, lServer, lState, true);
                lResponse.Join();

                OnConnectionClosed(new ConnectionStatusEventArgs(lSource, lState.ConnectionID, Guid.Empty, lState.Received, lState.Sent, lState.StartTime, DateTime.Now));
            }
            catch (Exception ex)
            {
                // Errors raised by event handlers or by the connection setup end up here as a log
                // message.
                OnLogMessage(String.Format("Connection from {0}: {1}", lSource, ex.Message));
            }
            finally
            {
                // Both sockets are untracked and closed on every path, whether the relay ended
                // normally or failed.
                Track(aClient, false);
                aClient.Close();
                if (lServer != null)
                {
                    Track(lServer, false);
                    lServer.Close();
                }
            }
        }

        /// <summary>
        /// Copies one direction until its source ends, then half-closes the target so that the
        /// other side sees the end too. An error ends both directions.
        /// </summary>
        private static void Pump(Socket aFrom, Socket aTo, ConnectionState aState, bool aFromClient)
        {
            // Each event carries at most 8192 bytes. For example, a 20000-byte response arrives in
            // at least three data events.
            byte[] lBuffer = new byte[8192];
            try
            {
                int lCount;
                // Receive returns 0 once the peer has shut down its sending side, and the loop
                // ends there.
                while ((lCount = aFrom.Receive(lBuffer)) > 0)
                {
                    // The chunk is copied because lBuffer is reused on the next receive while
                    // handlers may keep the data.
                    byte[] lData = new byte[lCount];
                    Buffer.BlockCopy(lBuffer, 0, lData, 0, lCount);
                    ConnectionStatusEventArgs lArgs;
                    // Both pumps update the counters, so each event carries the totals of both
                    // directions as they stood at that moment.
                    lock (aState)
                    {
                        if (aFromClient)
                        {
                            aState.Received += lCount;
                            lArgs = new ReceivedDataEventArgs(aState.Source, aState.ConnectionID, aState.Received, aState.Sent, aState.StartTime, lData);
                        }
                        else
                        {
                            aState.Sent += lCount;
                            lArgs = new SentDataEventArgs(aState.Source, aState.ConnectionID, aState.Received, aState.Sent, aState.StartTime, lData);
                        }
                    }
                    // The event fires before Send, so a handler sees each chunk before the other
                    // side does, and a slow handler slows the relay.
                    OnConnectionStatusChanged(lArgs);
                    aTo.Send(lData);
                }
                // Only sending is shut down, so the other direction keeps running until its own
                // source ends.
                aTo.Shutdown(SocketShutdown.Send);
            }
            catch (Exception)
            {
                // Closing both sockets makes the other pump's Receive or Send fail, so that
                // direction ends too.
                aFrom.Close();
                aTo.Close();
            }
        }

        /// <summary>
        /// The state of one connection, shared by its two pumps and locked while its counters
        /// change.
        /// </summary>
        private class ConnectionState
        {
            public readonly string Source;
            /// <summary>
            /// A new ID for each connection, used as the ConnectionID in every event of this relay.
            /// </summary>
            public readonly Guid ConnectionID = Guid.NewGuid();
            public readonly DateTime StartTime = DateTime.Now;
            /// <summary>
            /// Bytes read from the client. Sent counts the bytes read from the destination.
            /// </summary>
            public long Received;
            public long Sent;

            public ConnectionState(string aSource)
            {
                Source = aSource;
            }
        }
    }
}
