/*
 * Drives the HTTP proxy over real loopback sockets and checks both what clients and servers see
 * and what the monitoring session records. Each test wires a fresh session, picks a free listen
 * port before starting the sniffer, sends raw request text through it and then polls the session,
 * since connections are recorded asynchronously after the proxy finishes. Targets are either the
 * local test HTTP server or bare listeners on background threads, used where a test needs exact
 * control over the bytes sent or over when a socket closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Daldevel.TcpSpy;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;
using Daldevel.TcpSpy.Manager.Web;
using Xunit;

namespace TcpSpy.Tests
{
    public class WebCaptureTests
    {
        /// <summary>
        /// Sends the raw text and reads until the proxy closes the connection, so a proxy that kept
        /// the client socket open would hang here.
        /// </summary>
        private static string ThroughProxy(string aRequest)
        {
            using (TcpClient lClient = new TcpClient("127.0.0.1", Core.Options.WebListenPort))
            {
                byte[] lData = Encoding.ASCII.GetBytes(aRequest);
                lClient.GetStream().Write(lData, 0, lData.Length);
                return new StreamReader(lClient.GetStream(), Encoding.ASCII).ReadToEnd();
            }
        }

        [Fact]
        public void ProxiesRequestsAndHandsThemToTheMonitoringSession()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            // The server answers with the request's method followed by its body inside an element,
            // so each response shows which request reached it and with what body.
            using (TestHttpServer lServer = new TestHttpServer((l, b) => new KeyValuePair<string, byte[]>("text/xml", Encoding.ASCII.GetBytes("<r>" + l.Split(' ')[0] + b + "</r>"))))
            using (TestSupport.Wire(lSession, new List<string>()))
            using (HttpSniffer lSniffer = new HttpSniffer())
            {
                // Set before Start so the sniffer binds to this free port; ThroughProxy connects
                // to the same option.
                Core.Options.WebListenPort = TestSupport.FreePort();
                lSniffer.Start();
                Assert.True(lSniffer.Ready);
                string lUrl = "http://127.0.0.1:" + lServer.Port;

                // Both requests carry an absolute URL in the request line as a proxy client would,
                // and the POST carries a five-byte body announced by Content-Length.
                string lGet = ThroughProxy("GET " + lUrl + "/page?x=1 HTTP/1.1\r\nHost: 127.0.0.1:" + lServer.Port + "\r\n\r\n");
                string lPost = ThroughProxy("POST " + lUrl + "/form HTTP/1.1\r\nHost: 127.0.0.1:" + lServer.Port + "\r\nContent-Length: 5\r\n\r\na=b&c");

                Assert.StartsWith("HTTP/1.1 200 OK\r\n", lGet);
                Assert.EndsWith("\r\n\r\n<r>GET</r>", lGet);
                Assert.EndsWith("\r\n\r\n<r>POSTa=b&c</r>", lPost);
                // The server got the path alone, the body, and no proxy-only request line.
                Assert.StartsWith("GET /page?x=1 HTTP/1.1\r\n", lServer.Requests[0]);
                Assert.EndsWith("\r\n\r\na=b&c", lServer.Requests[1]);

                // Waits until both requests are recorded and every connection is closed, so the
                // recorded data is complete before it is read.
                Assert.True(TestSupport.WaitFor(() => lSession.Requests.Count == 2 && lSession.Connections.All(c => c.Status == ConnectionStatus.Closed)));
                ConnectionView lRequest = lSession.Requests[1];
                Assert.Equal(lUrl + "/form", lRequest.WebUrl);
                Assert.Equal(200, lRequest.HttpCode);
                Assert.Equal("text/xml", lRequest.WebContentType);
                // Analyse is called before the byte buffers are read; in the recorded view
                // Received holds the request body and Sent the response body.
                lRequest.Analyse();
                Assert.Equal("a=b&c", Encoding.ASCII.GetString(lRequest.Received));
                Assert.Equal("<r>POSTa=b&c</r>", Encoding.ASCII.GetString(lRequest.Sent));

                lSniffer.Stop();
                Assert.False(lSniffer.Ready);
                // Once stopped, nothing listens on the port, so connecting is refused.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", Core.Options.WebListenPort));
            }
        }

        [Fact]
        public void AnExcludedSitePassesThroughButIsNotRecorded()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            using (TestHttpServer lServer = new TestHttpServer((l, b) => new KeyValuePair<string, byte[]>("text/plain", Encoding.ASCII.GetBytes("ok"))))
            using (TestSupport.Wire(lSession, new List<string>()))
            using (HttpSniffer lSniffer = new HttpSniffer())
            {
                Core.Options.WebListenPort = TestSupport.FreePort();
                // With exclusion on, a URL under /private must still be proxied to the server but
                // must not be recorded.
                Core.Options.WebProfileType = WebProfileType.WithExclusion;
                Core.Options.ExcludedWebSites = new[] { "/private" };
                lSniffer.Start();
                string lHost = "127.0.0.1:" + lServer.Port;

                Assert.EndsWith("ok", ThroughProxy("GET http://" + lHost + "/private/a HTTP/1.1\r\nHost: " + lHost + "\r\n\r\n"));
                Assert.EndsWith("ok", ThroughProxy("GET http://" + lHost + "/public HTTP/1.1\r\nHost: " + lHost + "\r\n\r\n"));

                // Only one request and one connection are expected, both for the public URL.
                Assert.True(TestSupport.WaitFor(() => lSession.Requests.Count == 1 && lSession.Connections[0].Status == ConnectionStatus.Closed));
                Assert.Equal("http://" + lHost + "/public", lSession.Requests[0].WebUrl);
            }
        }
    
        [Fact]
        public void AChallengeToARequestWithoutCredentialsClosesTheServerConnection()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            // Port zero lets the system pick a free port, which is read back from LocalEndpoint
            // when building the request.
            TcpListener lServer = new TcpListener(System.Net.IPAddress.Loopback, 0);
            lServer.Start();
            bool lClosed = false;
            // Runs on a background thread so a blocked Accept or Receive cannot keep the test
            // process alive.
            new System.Threading.Thread(() =>
            {
                using (Socket lSocket = lServer.AcceptSocket())
                {
                    lSocket.ReceiveTimeout = 10000;
                    byte[] lBuffer = new byte[1000];
                    lSocket.Receive(lBuffer);
                    // Answers the first request with an NTLM challenge and an empty body.
                    lSocket.Send(Encoding.ASCII.GetBytes("HTTP/1.1 401 Unauthorized\r\nWWW-Authenticate: NTLM\r\nContent-Length: 0\r\n\r\n"));
                    // A zero-byte receive means the proxy closed its server-side socket; after the
                    // ten-second timeout the receive throws instead and the flag stays false.
                    try { lClosed = lSocket.Receive(lBuffer) == 0; }
                    catch (SocketException) { }
                }
            }) { IsBackground = true }.Start();
            using (TestSupport.Wire(lSession, new List<string>()))
            using (HttpSniffer lSniffer = new HttpSniffer())
            {
                Core.Options.WebListenPort = TestSupport.FreePort();
                lSniffer.Start();
                string lHost = "127.0.0.1:" + ((System.Net.IPEndPoint)lServer.LocalEndpoint).Port;
                // The request has no credentials, so the proxy is expected to relay the 401 to the
                // client and then drop its connection to the server.
                Assert.StartsWith("HTTP/1.1 401", ThroughProxy("GET http://" + lHost + "/secret HTTP/1.1\r\nHost: " + lHost + "\r\n\r\n"));
                Assert.True(TestSupport.WaitFor(() => lClosed));
            }
            lServer.Stop();
        }

        [Fact]
        public void TunnelsAConnectRequest()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            // Echoes every chunk back until the proxy closes the tunnel.
            TcpListener lEcho = new TcpListener(System.Net.IPAddress.Loopback, 0);
            lEcho.Start();
            new System.Threading.Thread(() =>
            {
                using (Socket lSocket = lEcho.AcceptSocket())
                {
                    byte[] lBuffer = new byte[100];
                    int lCount;
                    while ((lCount = lSocket.Receive(lBuffer)) > 0)
                        lSocket.Send(lBuffer, lCount, SocketFlags.None);
                }
            }) { IsBackground = true }.Start();
            using (TestSupport.Wire(lSession, new List<string>()))
            using (HttpSniffer lSniffer = new HttpSniffer())
            {
                Core.Options.WebListenPort = TestSupport.FreePort();
                lSniffer.Start();
                string lTarget = "127.0.0.1:" + ((System.Net.IPEndPoint)lEcho.LocalEndpoint).Port;
                using (TcpClient lClient = new TcpClient("127.0.0.1", Core.Options.WebListenPort))
                {
                    NetworkStream lStream = lClient.GetStream();
                    // After CONNECT the proxy must reply with exactly this status line and blank
                    // line, then relay raw bytes both ways.
                    byte[] lConnect = Encoding.ASCII.GetBytes("CONNECT " + lTarget + " HTTP/1.1\r\nHost: " + lTarget + "\r\n\r\n");
                    lStream.Write(lConnect, 0, lConnect.Length);
                    byte[] lBuffer = new byte[100];
                    string lAnswer = Encoding.ASCII.GetString(lBuffer, 0, lStream.Read(lBuffer, 0, lBuffer.Length));
                    Assert.Equal("HTTP/1.1 200 Connection established\r\n\r\n", lAnswer);
                    // Plain bytes after the handshake go to the echo server and must come back
                    // unchanged.
                    lStream.Write(Encoding.ASCII.GetBytes("ping"), 0, 4);
                    Assert.Equal("ping", Encoding.ASCII.GetString(lBuffer, 0, lStream.Read(lBuffer, 0, lBuffer.Length)));
                }
                // The tunnel is recorded as a single connection whose request carries the 200 from
                // the handshake.
                Assert.True(TestSupport.WaitFor(() => lSession.Connections.Count == 1 && lSession.Connections[0].Status == ConnectionStatus.Closed));
                Assert.Equal(200, lSession.Requests[0].HttpCode);
            }
            lEcho.Stop();
        }
    }
}
