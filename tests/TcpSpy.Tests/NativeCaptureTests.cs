using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;
using Xunit;

namespace TcpSpy.Tests
{
    public class NativeCaptureTests
    {
        private static string Exchange(int aPort, string aRequest)
        {
            using (TcpClient lClient = new TcpClient("127.0.0.1", aPort))
            {
                NetworkStream lStream = lClient.GetStream();
                byte[] lData = Encoding.ASCII.GetBytes(aRequest);
                lStream.Write(lData, 0, lData.Length);
                try
                {
                    return new StreamReader(lStream, Encoding.ASCII).ReadToEnd();
                }
                catch (IOException)
                {
                    // The relay drops a client whose destination it cannot reach.
                    return "";
                }
            }
        }

        [Fact]
        public void RelaysAConnectionAndRecordsItsRequest()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            List<string> lMessages = new List<string>();
            using (TestHttpServer lServer = new TestHttpServer((l, b) => new KeyValuePair<string, byte[]>("text/plain", Encoding.ASCII.GetBytes("hello from " + l))))
            using (TestSupport.Wire(lSession, lMessages))
            {
                Core.Options.SourcePort = TestSupport.FreePort();
                Core.Options.DestinationPort = lServer.Port;
                ConnectionManager.Start();
                try
                {
                    Assert.True(ConnectionManager.Ready);
                    string lRequest = "GET /hello HTTP/1.1\r\nHost: local\r\n\r\n";
                    string lAnswer = Exchange(Core.Options.SourcePort, lRequest);

                    Assert.EndsWith("hello from GET /hello HTTP/1.1", lAnswer);
                    Assert.True(TestSupport.WaitFor(() => lSession.Connections.Count == 1 && lSession.Connections[0].Status == ConnectionStatus.Closed));
                    ConnectionView lConnection = lSession.Connections[0];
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
                Assert.Contains("Spy started", lMessages);
                Assert.Contains("Spy stopped", lMessages);
                // The source port is free again.
                TcpListener lListener = new TcpListener(IPAddress.Loopback, Core.Options.SourcePort);
                lListener.Start();
                lListener.Stop();
            }
        }

        [Fact]
        public void ReportsADestinationThatCannotBeReached()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            List<string> lMessages = new List<string>();
            using (TestSupport.Wire(lSession, lMessages))
            {
                Core.Options.SourcePort = TestSupport.FreePort();
                Core.Options.DestinationPort = TestSupport.FreePort();
                ConnectionManager.Start();
                try
                {
                    Assert.Equal("", Exchange(Core.Options.SourcePort, "GET / HTTP/1.1\r\n\r\n"));
                    Assert.True(TestSupport.WaitFor(() => lMessages.Exists(m => m.StartsWith("Unable to connect to 127.0.0.1:" + Core.Options.DestinationPort))));
                    Assert.Empty(lSession.Connections);
                }
                finally
                {
                    ConnectionManager.Stop();
                }
            }
        }
    }
}
