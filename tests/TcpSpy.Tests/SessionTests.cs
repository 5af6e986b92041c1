/*
 * Exercises the session model without sockets. TestSupport.Capture feeds a ProfileSession the same
 * open, received, sent and closed events the capture raises. The tests then check the derived
 * requests, per-URL and per-content-type statistics, comparisons between sessions, file logging,
 * and count-based trimming of closed connections. Two tests round-trip Option and ProfileSession
 * through SerializationUtils into a temporary XML file to prove the saved state loads back. Each
 * test starts from NewMonitoringSession, which reloads the static Core.Options, because several
 * tests change options that later code reads.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;
using Daldevel.Utils;
using Xunit;

namespace TcpSpy.Tests
{
    public class SessionTests
    {
        private static string TempFile()
        {
            // A new GUID per call keeps each test's file apart from the others.
            return Path.Combine(Path.GetTempPath(), "tcpspy-" + Guid.NewGuid() + ".xml");
        }

        [Fact]
        public void OptionsSurviveARestart()
        {
            Option lOptions = new Option();
            lOptions.RefreshMode = RefreshMode.Timer;
            using (Form lForm = new Form())
            using (DataGridView lGrid = new DataGridView())
            {
                // A manual start position keeps the window from being moved when shown, so the
                // bounds saved are the ones set here.
                lForm.StartPosition = FormStartPosition.Manual;
                lForm.Bounds = new Rectangle(40, 30, 700, 500);
                lForm.Controls.Add(lGrid);
                lForm.Show();
                lOptions.FrmMainInfo.SaveFromForm(lForm);
                // After LoadToGrid the grid holds columns "a" and "b". Changing "a" and then
                // saving proves that width and visibility are read back from the grid.
                lOptions.ConnectionViewDataGridInfos.LoadToGrid(lGrid, new DataGridViewTextBoxColumn { Name = "a" }, new DataGridViewTextBoxColumn { Name = "b" });
                lGrid.Columns["a"].Width = 123;
                lGrid.Columns["a"].Visible = false;
                lOptions.ConnectionViewDataGridInfos.SaveFromGrid(lGrid);
            }
            string lFile = TempFile();
            SerializationUtils.SaveObjectToFile(lFile, lOptions);

            Option lLoaded = (Option)SerializationUtils.LoadObjectFromFile(lFile, typeof(Option), true);
            Assert.Equal(RefreshMode.Timer, lLoaded.RefreshMode);
            using (Form lForm = new Form())
            using (DataGridView lGrid = new DataGridView())
            {
                lLoaded.FrmMainInfo.LoadToForm(lForm);
                // Only the size is compared: 700 by 500 from the saved bounds.
                Assert.Equal(new Size(700, 500), lForm.Size);
                lLoaded.ConnectionViewDataGridInfos.LoadToGrid(lGrid, new DataGridViewTextBoxColumn { Name = "a" }, new DataGridViewTextBoxColumn { Name = "b" });
                Assert.Equal(123, lGrid.Columns["a"].Width);
                Assert.False(lGrid.Columns["a"].Visible);
            }
        }

        [Fact]
        public void ASavedSessionWithAMarkerLoadsBack()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            TestSupport.Capture(lSession, "GET /one HTTP/1.1\r\n\r\n", TestSupport.Response("text/plain", "first"));
            // The marker sits between the two captured connections, at index 1.
            lSession.Connections.Add(new MarkerConnectionView());
            TestSupport.Capture(lSession, "GET /two HTTP/1.1\r\n\r\n", TestSupport.Response("text/html", "<b>second</b>"));
            string lFile = TempFile();
            SerializationUtils.SaveObjectToFile(lFile, lSession);

            ProfileSession lLoaded = (ProfileSession)SerializationUtils.LoadObjectFromFile(lFile, typeof(ProfileSession));
            // Two captured connections plus the marker make three entries, and the marker keeps
            // its type and place.
            Assert.Equal(3, lLoaded.Connections.Count);
            Assert.IsType<MarkerConnectionView>(lLoaded.Connections[1]);
            // Requests leaves the marker out and keeps the capture order.
            Assert.Equal(new[] { "/one", "/two" }, lLoaded.Requests.Select(r => r.WebUrl));
            // The byte totals of the session are saved and loaded with it.
            Assert.Equal(lSession.SessionSentBytes, lLoaded.SessionSentBytes);
            ConnectionView lSecond = lLoaded.Requests[1];
            // Analyse is called before Sent is read; afterwards Sent holds only the response body,
            // without its headers.
            lSecond.Analyse();
            Assert.Equal("<b>second</b>", System.Text.Encoding.ASCII.GetString(lSecond.Sent));
        }

        [Fact]
        public void StatisticsAndComparisonCountCallsDurationsAndBytes()
        {
            ProfileSession lFirst = TestSupport.NewMonitoringSession();
            TestSupport.Capture(lFirst, "GET /a HTTP/1.1\r\n\r\n", TestSupport.Response("text/plain", "12345"));
            TestSupport.Capture(lFirst, "GET /a HTTP/1.1\r\n\r\n", TestSupport.Response("text/plain", "123"));
            // The first session has /a twice and /b once, with two text/plain replies and one
            // text/xml reply.
            TestSupport.Capture(lFirst, "POST /b HTTP/1.1\r\n\r\n", TestSupport.Response("text/xml", "<x/>"));
            ProfileSession lSecond = new ProfileSession("second");
            TestSupport.Capture(lSecond, "GET /a HTTP/1.1\r\n\r\n", TestSupport.Response("text/plain", "1234567890"));

            StatInfo lUrl = lFirst.WebUrlInfoList.Single(s => s.StatName == "/a");
            Assert.Equal(2, lUrl.CallCount);
            // Each /a request is 19 bytes, so two calls give 38 bytes received.
            Assert.Equal(2 * "GET /a HTTP/1.1\r\n\r\n".Length, lUrl.TotalBytesReceived);
            // Response builds a 69-byte reply for body "12345" and a 67-byte reply for "123", so
            // TotalBytesSent is 136.
            Assert.Equal(TestSupport.Response("text/plain", "12345").Length + TestSupport.Response("text/plain", "123").Length, lUrl.TotalBytesSent);
            Assert.Equal(2, lFirst.WebContentInfoList.Single(s => s.StatName == "text/plain").CallCount);
            Assert.Equal(1, lFirst.WebContentInfoList.Single(s => s.StatName == "text/xml").CallCount);

            // Without shortening, a SOAP action is the web method name as sent.
            Core.Options.FlattenWebMethodName = false;
            ProfileSession lSoap = new ProfileSession("soap");
            TestSupport.Capture(lSoap, "POST /svc HTTP/1.1\r\nSOAPAction: \"http://tempuri.org/GetData\"\r\n\r\n", TestSupport.Response("text/xml", "<r/>"));
            // A single capture gives a single web method entry, and the quotes around the
            // SOAPAction value do not appear in its name.
            Assert.Equal("http://tempuri.org/GetData", lSoap.WebMethodRequestInfoList.Single().StatName);

            // A call with no bytes sent is the minimum, not a mark for "unset".
            StatInfo lMinimum = new StatInfo("min");
            lMinimum.AddCall(new ConnectionView { BytesSent = 0 });
            lMinimum.AddCall(new ConnectionView { BytesSent = 5 });
            Assert.Equal(0, lMinimum.MinBytesSent);

            // Compare pairs the two lists by StatName; "/a" has two calls in the first session and
            // one in the second.
            CompareInfo lCompare = CompareInfo.Compare(lFirst.WebUrlInfoList, lSecond.WebUrlInfoList).Single(c => c.StatName == "/a");
            // The difference is second minus first: 1 − 2 = −1, and −1 out of 2 calls is −50
            // percent.
            Assert.Equal(-1, lCompare.CallDiff);
            Assert.Equal(-50.0, lCompare.CallDiffPercent);
            Assert.Equal(lSecond.WebUrlInfoList[0].TotalBytesSent - lUrl.TotalBytesSent, lCompare.BytesSentDiff);
            CompareInfo lOnlyFirst = CompareInfo.Compare(lFirst.WebUrlInfoList, lSecond.WebUrlInfoList).Single(c => c.StatName == "/b");
            // "/b" exists only in the first list, so its missing side counts as zero calls.
            Assert.Equal(0, lOnlyFirst.Call2);
            // The first summary row counts connections: 3 in the first session against 1 in the
            // second, a difference of 1 − 3 = −2.
            CompareSummaryInfo lConnections = CompareSummaryInfo.Compare(lFirst, lSecond)[0];
            Assert.Equal(3, lConnections.Value1);
            Assert.Equal(-2, lConnections.Difference);
        }

        [Fact]
        public void AContinuedRequestKeepsItsBodyFinalStatusAndFinalCounts()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            Guid lId = Guid.NewGuid();
            DateTime lStart = DateTime.Now;
            Func<string, byte[]> lBytes = s => System.Text.Encoding.ASCII.GetBytes(s);
            string lSource = "127.0.0.1:5000";
            // Every event uses the same source and id, which ties them to one connection that
            // opens with zero counts.
            lSession.ConnectionOpenned(new ConnectionStatusEventArgs(lSource, lId, Guid.Empty, 0, 0, lStart, lStart));
            lSession.ConnectionStatusChanged(new ReceivedDataEventArgs(lSource, lId, 60, 0, lStart, lBytes("POST /cart HTTP/1.1\r\nExpect: 100-continue\r\nContent-Length: 7\r\n\r\n")));
            // The sent counts climb as running totals (25, 90, 96), starting with the 25-byte
            // interim "100 Continue" block.
            lSession.ConnectionStatusChanged(new SentDataEventArgs(lSource, lId, 60, 25, lStart, lBytes("HTTP/1.1 100 Continue\r\n\r\n")));
            // The body arrives only after the interim reply and must still be joined to the same
            // request.
            lSession.ConnectionStatusChanged(new ReceivedDataEventArgs(lSource, lId, 67, 25, lStart, lBytes("item=42")));
            // The response comes in two chunks.
            lSession.ConnectionStatusChanged(new SentDataEventArgs(lSource, lId, 67, 90, lStart, lBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 6\r\n\r\n")));
            lSession.ConnectionStatusChanged(new SentDataEventArgs(lSource, lId, 67, 96, lStart, lBytes("Added.")));
            // The closing event carries 1000 and 2000, which replace the running totals as the
            // session's figures.
            ConnectionView lConnection = lSession.ConnectionClosed(new ConnectionStatusEventArgs(lSource, lId, Guid.Empty, 1000, 2000, lStart, DateTime.Now));

            ConnectionView lRequest = lSession.Requests.Single();
            lRequest.Analyse();
            // After Analyse, Received holds only the 7-byte body sent after the interim reply.
            Assert.Equal("item=42", System.Text.Encoding.ASCII.GetString(lRequest.Received));
            // The final status 200 is kept, not the interim 100.
            Assert.Equal(200, lRequest.HttpCode);
            // The two-chunk reply and its interim block count as one text/plain call.
            Assert.Equal(1, lSession.WebContentInfoList.Single(s => s.StatName == "text/plain").CallCount);
            Assert.Equal(1000, lSession.SessionReceivedBytes);
            Assert.Equal(2000, lSession.SessionSentBytes);
            // Excluding the connection subtracts its closing counts and brings both totals back to
            // zero.
            lSession.ExcludeConnectionView(lConnection);
            Assert.Equal(0, lSession.SessionReceivedBytes);
            Assert.Equal(0, lSession.SessionSentBytes);

            // A reply that starts with the interim block has the final status of the block after it.
            HttpHeader lReply = new HttpHeader();
            lReply.Value = HttpHeader.ExtractHeader(lBytes("HTTP/1.1 100 Continue\r\n\r\nHTTP/1.1 404 Not Found\r\nContent-Type: text/html\r\n\r\n<p/>"));
            Assert.Equal(404, lReply.HttpCode);
            Assert.Equal("text/html", lReply.ContentType);
        }

        [Fact]
        public void ClosedConnectionsAreLoggedToTheFileOnlyWhenAsked()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            ConnectionView lConnection = TestSupport.Capture(lSession, "GET /logged HTTP/1.1\r\n\r\n", TestSupport.Response("text/plain", "body"));

            // Memory-only logging leaves file logging off; Both turns it on.
            Core.Options.CurrentLogType = LogType.Memory;
            Assert.False(ConnectionLogManager.Enabled);
            Core.Options.CurrentLogType = LogType.Both;
            Assert.True(ConnectionLogManager.Enabled);
            // The entry goes to OutputFileName, which NewMonitoringSession set to a fresh
            // temporary path.
            ConnectionLogManager.LogConnectionClosed(lConnection);

            string lLog = File.ReadAllText(Core.Options.OutputFileName);
            // The file holds the raw request line and the response headers.
            Assert.Contains("GET /logged HTTP/1.1", lLog);
            Assert.Contains("Content-Type: text/plain", lLog);
        }

        [Fact]
        public void MaxCountKeepsNoMoreClosedConnectionsThanItsCount()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            // In Count mode with a maximum of 2, each new closed connection past the limit drops
            // the oldest one. After four captures only /2 and /3 remain.
            Core.Options.RefreshMode = RefreshMode.Count;
            Core.Options.RefreshMaxCount = 2;
            for (int i = 0; i < 4; i++)
                TestSupport.Capture(lSession, "GET /" + i + " HTTP/1.1\r\n\r\n", TestSupport.Response("text/plain", "x"));
            Assert.Equal(new[] { "/2", "/3" }, lSession.Connections.Select(c => c.Requests[0].WebUrl));
        }
    }
}
