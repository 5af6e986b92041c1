/*
 * Drives ConnectionManager end to end over loopback sockets. Each test points
 * Core.Options.SourcePort at a free port and DestinationPort at a listener, starts the manager,
 * and connects a TcpClient to the source port. It then checks what reaches the destination and
 * what the wired session and message list record. The options and the manager are static and
 * shared, so every test stops the manager in a finally block before the next test reuses them.
 * Exchange is the client half: it writes a request and reads until the relayed connection ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;
using Xunit;

namespace TcpSpy.Tests
{
    public class NativeCaptureTests
    {
        /// <summary>
        /// Writes the whole request, then reads until the peer closes. It returns only because
        /// TestHttpServer closes its socket after one answer and the relay passes that close on to
        /// the client.
        /// </summary>
        private static string Exchange(int aPort, string aRequest)
        {
            using (TcpClient lClient = new TcpClient("127.0.0.1", aPort))
            {
                NetworkStream lStream = lClient.GetStream();
                byte[] lData = Encoding.ASCII.GetBytes(aRequest);
                lStream.Write(lData, 0, lData.Length);
                return new StreamReader(lStream, Encoding.ASCII).ReadToEnd();
            }
        }

        [Fact]
        public void RelaysAConnectionAndRecordsItsRequest()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            List<string> lMessages = new List<string>();
            // The handler echoes the request line it received, so the reply body proves which
            // request reached the server.
            using (TestHttpServer lServer = new TestHttpServer((l, b) => new KeyValuePair<string, byte[]>("text/plain", Encoding.ASCII.GetBytes("hello from " + l))))
            using (TestSupport.Wire(lSession, lMessages))
            {
                // The ports are set before Start so the manager listens on the free port and
                // relays to the server's port.
                Core.Options.SourcePort = TestSupport.FreePort();
                Core.Options.DestinationPort = lServer.Port;
                ConnectionManager.Start();
                try
                {
                    Assert.True(ConnectionManager.Ready);
                    string lRequest = "GET /hello HTTP/1.1\r\nHost: local\r\n\r\n";
                    string lAnswer = Exchange(Core.Options.SourcePort, lRequest);

                    // The server sees the request line "GET /hello HTTP/1.1" and answers "hello
                    // from " plus that line. EndsWith therefore skips the response headers and
                    // checks only the echoed body.
                    Assert.EndsWith("hello from GET /hello HTTP/1.1", lAnswer);
                    // Connection events come from the manager's threads, so the test polls until
                    // the single connection is recorded as Closed instead of asserting at once.
                    Assert.True(TestSupport.WaitFor(() => lSession.Connections.Count == 1 && lSession.Connections[0].Status == ConnectionStatus.Closed));
                    ConnectionView lConnection = lSession.Connections[0];
                    // BytesReceived counts what the client sent and BytesSent what went back to
                    // it, so both equal the raw lengths seen at either end, one byte per ASCII
                    // character.
                    Assert.Equal(lRequest.Length, lConnection.BytesReceived);
                    Assert.Equal(lAnswer.Length, lConnection.BytesSent);
                    ConnectionView lRecorded = lSession.Requests[0];
                    Assert.Equal("/hello", lRecorded.WebUrl);
                    Assert.Equal(200, lRecorded.HttpCode);
                    Assert.Equal("text/plain", lRecorded.WebContentType);
                }
                finally
                {
                    ConnectionManager.Stop();
                }
                // The messages are checked after Stop, since the stop message is only raised by
                // Stop.
                Assert.Contains("Spy started", lMessages);
                Assert.Contains("Spy stopped", lMessages);
                // The source port is free again.
                TcpListener lListener = new TcpListener(IPAddress.Loopback, Core.Options.SourcePort);
                // Starting a listener on the same port throws if Stop left the source socket
                // bound.
                lListener.Start();
                lListener.Stop();
            }
        }

        [Fact]
        public void RelaysTheNextClientWhileTheFirstKeepsItsConnection()
        {
            TestSupport.NewMonitoringSession();
            // Port 0 lets the system choose. This destination only accepts and never answers.
            TcpListener lDestination = new TcpListener(IPAddress.Loopback, 0);
            lDestination.Start();
            Core.Options.SourcePort = TestSupport.FreePort();
            Core.Options.DestinationPort = ((IPEndPoint)lDestination.LocalEndpoint).Port;
            ConnectionManager.Start();
            try
            {
                // Both clients stay open while the destination accepts, so the second relay must
                // be set up without waiting for the first connection to end.
                using (new TcpClient("127.0.0.1", Core.Options.SourcePort))
                using (new TcpClient("127.0.0.1", Core.Options.SourcePort))
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // Pending is polled because the relay reaches the destination on its own
                        // thread. Each pass accepts one relayed connection and closes it.
                        Assert.True(TestSupport.WaitFor(lDestination.Pending));
                        lDestination.AcceptSocket().Close();
                    }
                }
            }
            finally
            {
                ConnectionManager.Stop();
                lDestination.Stop();
            }
        }

        [Fact]
        public void ReportsADestinationThatCannotBeReachedOnceItsClientIsClosed()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            List<string> lMessages = new List<string>();
            // Stands for FrmMain's message box, which waits for the user.
            ManualResetEvent lDismissed = new ManualResetEvent(false);
            // Blocking inside the handler holds up whichever thread raises UnableToConnect. The
            // test then shows that the client is closed while that handler still waits.
            EventHandler<WriteMessageEventArgs> lMessageBox = (s, e) => lDismissed.WaitOne(10000);
            using (TestSupport.Wire(lSession, lMessages))
            {
                ConnectionManager.UnableToConnect += lMessageBox;
                Core.Options.SourcePort = TestSupport.FreePort();
                // A second free port with no listener makes the destination unreachable.
                Core.Options.DestinationPort = TestSupport.FreePort();
                ConnectionManager.Start();
                try
                {
                    using (TcpClient lClient = new TcpClient("127.0.0.1", Core.Options.SourcePort))
                    {
                        lClient.ReceiveTimeout = 3000;
                        // Read returning 0 means the relay closed the client's connection. The
                        // 3000 ms timeout turns a hang into an IOException instead.
                        Assert.Equal(0, lClient.GetStream().Read(new byte[1], 0, 1));
                    }
                    // The message box is released only after the client has seen the close, so
                    // that close cannot depend on the dialog being dismissed.
                    lDismissed.Set();
                    Assert.True(TestSupport.WaitFor(() => lMessages.Exists(m => m.StartsWith("Unable to connect to 127.0.0.1:" + Core.Options.DestinationPort))));
                    // A destination that could not be reached leaves no connection in the session.
                    Assert.Empty(lSession.Connections);
                }
                finally
                {
                    // Setting the event again here keeps a failed assertion from leaving the
                    // handler waiting ten seconds; setting an already set event changes nothing.
                    lDismissed.Set();
                    // This handler was added outside Wire, so it is removed here; otherwise it
                    // would stay on the static event for later tests.
                    ConnectionManager.UnableToConnect -= lMessageBox;
                    ConnectionManager.Stop();
                }
            }
        }
    }
}
