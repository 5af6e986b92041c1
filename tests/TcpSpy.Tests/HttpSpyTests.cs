/*
 * Tests the proxy side: parsing messages from raw text, searching traffic as the content viewer
 * shows it, cancelling the find dialog, the traffic viewer's filters, limit and saved settings,
 * proxy settings comparison and the preferences form. Parse and Exchange build messages from
 * strings, link each request to its response and put both on one HttpMessageList. Traffic builds
 * four messages that most tests share. Protected members of the find and preferences forms are
 * reached through small subclasses that call their handlers directly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HttpSpy.Forms;
using HttpSpy.Proxy;
using HttpSpy.Utils;
using HttpSpy.Utils.Search;
using Xunit;

namespace TcpSpy.Tests
{
    public class HttpSpyTests
    {
        /// <summary>
        /// Reads the header and then the body from a stream over the ASCII bytes; the copy of the
        /// body goes to Stream.Null, since only what the message records in Body is checked.
        /// </summary>
        private static T Parse<T>(T aMessage, HttpMessageList aThread, string aRaw) where T : HttpMessage
        {
            HttpStreamReader lReader = new HttpStreamReader(new MemoryStream(Encoding.ASCII.GetBytes(aRaw)));
            aMessage.ReadHeader(lReader);
            aMessage.StreamBody(lReader, new HttpStreamWriter(Stream.Null));
            aMessage.Thread = aThread;
            aThread.AddMessage(aMessage);
            return aMessage;
        }

        private static HttpMessage[] Exchange(string aRequest, string aResponse)
        {
            HttpMessageList lThread = new HttpMessageList();
            HttpRequest lRequest = Parse(new HttpRequest(), lThread, aRequest);
            HttpResponse lResponse = Parse(new HttpResponse(), lThread, aResponse);
            lRequest.Response = lResponse;
            lResponse.Request = lRequest;
            return new HttpMessage[] { lRequest, lResponse };
        }

        /// <summary>
        /// Indexes: 0 page request, 1 page reply whose 22-byte body holds 'Welcome to shop', 2 cart
        /// post with the 7-byte form body 'item=42', 3 chunked reply whose 6- and 8-byte chunks
        /// join to 'Added item 42.'.
        /// </summary>
        private static HttpMessage[] Traffic()
        {
            HttpMessage[] lFirst = Exchange("GET http://shop.example/index.html HTTP/1.1\r\nHost: shop.example\r\n\r\n",
                "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: 22\r\n\r\n<p>Welcome to shop</p>");
            HttpMessage[] lSecond = Exchange("POST http://shop.example/cart HTTP/1.1\r\nHost: shop.example\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: 7\r\n\r\nitem=42",
                "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nTransfer-Encoding: chunked\r\n\r\n6\r\nAdded \r\n8\r\nitem 42.\r\n0\r\n\r\n");
            return new HttpMessage[] { lFirst[0], lFirst[1], lSecond[0], lSecond[1] };
        }

        [Fact]
        public void FindsTextAndExpressionsForwardAndBackward()
        {
            HttpMessage[] lMessages = Traffic();
            TextSearch lText = new TextSearch("SHOP", false, true);
            lText.WrapSearch = true;

            SearchResult lFirst = lText.Search(lMessages, 0, 0);
            Assert.Same(lMessages[0], lFirst.Message);
            Assert.Equal("GET http://".Length, lFirst.CharIndex);
            Assert.Equal(4, lFirst.CharLength);
            // From one past that hit, the next is in the Host header of the same message.
            SearchResult lNext = lText.Search(lMessages, 0, lFirst.CharIndex + 1);
            // The top line's 'shop.example/' was the first hit, so the next 'shop' is the one
            // after 'Host: '.
            Assert.Equal(MessageUtils.GetText(lMessages[0], false, false).IndexOf("shop.example\n"), lNext.CharIndex);

            // Up from the start of the cart request finds the last hit of the page before it.
            lText.SearchDirection = MessageSearch.Direction.UP;
            // No earlier text in message 2 is searched, so the hit is in message 1, at its last
            // 'shop', which is in the body 'Welcome to shop'.
            SearchResult lUp = lText.Search(lMessages, 2, 0);
            Assert.Same(lMessages[1], lUp.Message);
            Assert.Equal(MessageUtils.GetText(lMessages[1], false, false).LastIndexOf("shop"), lUp.CharIndex);

            // The case of a literal counts when asked.
            Assert.False(new TextSearch("SHOP", true, false).Search(lMessages, 0, 0).Success);

            // Responses only, so the request's 'item=42' is skipped; the hit is 'item 42' in the
            // reply, whose text without chunk framing joins 'Added ' and 'item 42.'.
            RegexSearch lRegex = new RegexSearch(@"item[= ]\d+", true);
            lRegex.Filter = MessageSearch.SearchFilter.RESPONSES;
            SearchResult lHit = lRegex.Search(lMessages, 0, 0);
            Assert.Same(lMessages[3], lHit.Message);
            Assert.Equal("item 42", MessageUtils.GetText(lMessages[3], false, false).Substring(lHit.CharIndex, lHit.CharLength));
            // '(unclosed' makes the Regex constructor throw, which RegexSearch catches, leaving a
            // search that finds nothing.
            Assert.False(new RegexSearch("(unclosed", false).Search(lMessages, 0, 0).Success);
        }

        /// <summary>
        /// Fills the expression box and runs the Find Next handler as a click would, returning the
        /// asynchronous search it starts.
        /// </summary>
        private class SearchingFindDialog : FindDialog
        {
            public SearchingFindDialog(TrafficViewer aViewer, ContentViewer aContent) : base(aViewer, aContent) { }

            public IAsyncResult Search(string aText)
            {
                m_ExpressionCombo.Text = aText;
                FindNextButton_Click(this, EventArgs.Empty);
                return m_AsyncSearch;
            }
        }

        [Fact]
        public void ClosingFindWhileItSearchesCancelsTheSearch()
        {
            using (System.Windows.Forms.Form lOwner = new System.Windows.Forms.Form())
            {
                TrafficViewer lViewer = new TrafficViewer();
                ContentViewer lContent = new ContentViewer();
                lOwner.Controls.Add(lViewer);
                lOwner.Controls.Add(lContent);
                // Raised so the 300 messages added below stay in the viewer.
                lViewer.MaxMessages = 1000;
                string lBody = new string('x', 20000);
                for (int i = 0; i < 150; i++)
                {
                    // With no Content-Type the body is not text, so GetText shows each 20,000-byte
                    // body as a hex dump of 1,250 rows, making every searched text long.
                    HttpMessage[] lExchange = Exchange("GET http://big.example/ HTTP/1.1\r\n\r\n", "HTTP/1.1 200 OK\r\nContent-Length: 20000\r\n\r\n" + lBody);
                    lViewer.AddRequest((HttpRequest)lExchange[0]);
                    lViewer.AddResponse((HttpResponse)lExchange[1]);
                }
                lOwner.Show();
                SearchingFindDialog lFind = new SearchingFindDialog(lViewer, lContent);
                lFind.Show(lOwner);
                System.Diagnostics.Stopwatch lWatch = System.Diagnostics.Stopwatch.StartNew();
                IAsyncResult lSearch = lFind.Search("absent");
                // Closed at once after starting, so the search must stop early.
                lFind.Close();
                // The wait handle is set when the search ends; five seconds bounds the test if it
                // never does.
                Assert.True(lSearch.AsyncWaitHandle.WaitOne(5000));
                long lCancelled = lWatch.ElapsedMilliseconds;

                // The same search left to run takes much longer than the cancelled one.
                lFind = new SearchingFindDialog(lViewer, lContent);
                lFind.Show(lOwner);
                lWatch.Restart();
                lFind.Search("absent");
                // DoEvents pumps the UI thread until the search finishes, while CloseMessageBoxes
                // closes any box shown meanwhile.
                TestSupport.CloseMessageBoxes(() =>
                {
                    while (lFind.SearchInProgress)
                        System.Windows.Forms.Application.DoEvents();
                });
                // The whole search must take over four times as long as the cancelled one; the
                // message carries both times.
                Assert.True(lCancelled * 4 < lWatch.ElapsedMilliseconds, lCancelled + " ms cancelled, " + lWatch.ElapsedMilliseconds + " ms whole");
                lFind.Close();
            }
        }

        [Fact]
        public void DecodesAChunkedBodyWithoutItsFraming()
        {
            HttpMessage lResponse = Traffic()[3];
            // Without framing the chunk sizes and the closing zero chunk are dropped; with it, the
            // data starts with the first size line '6'.
            Assert.Equal("Added item 42.", Encoding.ASCII.GetString(lResponse.Body.GetData(false)));
            Assert.StartsWith("6", Encoding.ASCII.GetString(lResponse.Body.GetData(true)));
        }

        [Fact]
        public void ReadsEachBodyToItsEndAndNoFurther()
        {
            // A body of declared length leaves the next message on the connection unread.
            HttpStreamReader lReader = new HttpStreamReader(new MemoryStream(Encoding.ASCII.GetBytes(
                "HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\nokHTTP/1.1 204 No Content\r\n\r\n")));
            HttpResponse lFirst = new HttpResponse();
            lFirst.ReadHeader(lReader);
            lFirst.StreamBody(lReader, new HttpStreamWriter(Stream.Null));
            // Exactly the two declared bytes are read, so the next ReadHeader starts at the 204
            // status line.
            Assert.Equal("ok", Encoding.ASCII.GetString(lFirst.Body.GetData(false)));
            HttpResponse lNext = new HttpResponse();
            lNext.ReadHeader(lReader);
            Assert.Equal(204, lNext.StatusCode);

            // Without a length, a response that closes its connection is read to the end.
            HttpResponse lClosing = Parse(new HttpResponse(), new HttpMessageList(), "HTTP/1.1 200 OK\r\nConnection: close\r\n\r\nto the end");
            Assert.Equal("to the end", Encoding.ASCII.GetString(lClosing.Body.GetData(false)));
        }

        [Fact]
        public void ProxySettingsOfAnotherInstanceCompareByContent()
        {
            InternetExplorerProxy lSettings = new InternetExplorerProxy();
            lSettings.UsePlainProxy = true;
            lSettings.PlainProxy["http"] = "proxy.example:8080";
            lSettings.PlainBypass.Add("*.local");
            // A clone compares equal; changing one proxy entry in another clone makes them differ,
            // so the comparison looks at the entries' values.
            Assert.True(lSettings.SettingsEqual(lSettings.Clone()));
            InternetExplorerProxy lOther = lSettings.Clone();
            lOther.PlainProxy["http"] = "proxy.example:3128";
            Assert.False(lSettings.SettingsEqual(lOther));
        }

        [Fact]
        public void FiltersHighlightsAndClearsTheTrafficOfTheMainForm()
        {
            using (MainForm lForm = new MainForm())
            {
                TrafficViewer lViewer = new TrafficViewer();
                ContentViewer lContent = new ContentViewer();
                lForm.Controls.Add(lViewer);
                lForm.Controls.Add(lContent);
                // URLs matching '/cart' are excluded, so adding message 2 returns false and only
                // the page exchange is kept; the highlight's color is not checked.
                lViewer.ExcludeFilters = new ArrayList { new TrafficFilter("No cart", TrafficSearchFlags.URL, new Regex("/cart")) };
                lViewer.HighlightFilters = new ArrayList { new TrafficHighlight("Welcome", TrafficSearchFlags.BODY, new Regex("Welcome"), Color.Green) };
                HttpMessage[] lMessages = Traffic();

                Assert.True(lViewer.AddRequest((HttpRequest)lMessages[0]));
                Assert.True(lViewer.AddResponse((HttpResponse)lMessages[1]));
                Assert.False(lViewer.AddRequest((HttpRequest)lMessages[2]));
                Assert.Equal(2, lViewer.Messages.Count);
                // Index 1 is the page reply, whose shown text holds the body.
                lViewer.SelectedIndex = 1;
                lContent.Message = lViewer.SelectedMessage;
                Assert.Contains("Welcome to shop", lContent.Text);

                // Clear in the viewer's menu empties the form's views.
                lViewer.ContextMenu.MenuItems[3].PerformClick();
                Assert.Equal(0, lViewer.Messages.Count);
                Assert.Null(lContent.Message);
                Assert.Equal("", lContent.Text);
            }
        }

        [Fact]
        public void LoweringMaxMessagesKeepsTheSelectedMessage()
        {
            TrafficViewer lViewer = new TrafficViewer();
            HttpMessage[] lMessages = Traffic();
            lViewer.AddRequest((HttpRequest)lMessages[0]);
            lViewer.AddResponse((HttpResponse)lMessages[1]);
            lViewer.AddRequest((HttpRequest)lMessages[2]);
            // Selects message 2, the cart request; each lowering of the limit below must keep that
            // message selected.
            lViewer.SelectedIndex = 2;

            lViewer.MaxMessages = 2;
            Assert.Same(lMessages[2], lViewer.SelectedMessage);
            lViewer.MaxMessages = 1;
            Assert.Same(lMessages[2], lViewer.SelectedMessage);
        }

        /// <summary>
        /// Saves with one Options instance and reads back with another, so values pass through the
        /// registry key; keys this test never writes leave the caller's values in place.
        /// </summary>
        [Fact]
        public void SavesTheViewerSettingsAndReadsThemBack()
        {
            TrafficViewer lViewer = new TrafficViewer();
            lViewer.MaxMessages = 123;
            lViewer.ExcludeFilters = new ArrayList { new TrafficFilter("No images", TrafficSearchFlags.URL, new Regex(@"\.png$")) };
            using (Options lOptions = new Options())
            {
                lViewer.SaveOptions(lOptions);
                lOptions.Save("Test.Words", new string[] { "one", "two" });
            }

            TrafficViewer lLoaded = new TrafficViewer();
            string[] lWords = null;
            // No save writes 7, so an unchanged 7 shows the missing key was skipped.
            int lMissing = 7;
            using (Options lOptions = new Options())
            {
                lLoaded.LoadOptions(lOptions);
                lOptions.Load("Test.Words", ref lWords);
                lOptions.Load("Test.Missing", ref lMissing);
                // The default comes back because the bool overload replaces it only when an int is
                // stored.
                Assert.True(lOptions.Load("Test.MissingFlag", true));
            }
            Assert.Equal(123, lLoaded.MaxMessages);
            Assert.Equal(new string[] { "one", "two" }, lWords);
            Assert.Equal(7, lMissing);
            TrafficFilter lFilter = (TrafficFilter)lLoaded.ExcludeFilters[0];
            Assert.Equal("No images", lFilter.Name);
            // The filter's Regex must come back with the same pattern string.
            Assert.Equal(@"\.png$", lFilter.Regex.ToString());
        }

        private class TypedPreferences : PreferencesForm
        {
            /// <summary>
            /// Runs the Load handler, types the port, message count and content length, then runs
            /// the OK handler, all without showing the form.
            /// </summary>
            public void Type(string aMessageCount, string aContentLength, string aPort = "8080")
            {
                PreferencesForm_Load(this, EventArgs.Empty);
                m_PortEdit.Text = aPort;
                m_MessageCountEdit.Text = aMessageCount;
                m_ContentLengthEdit.Text = aContentLength;
                OKButton_Click(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void PreferencesReturnTheValuesTyped()
        {
            using (TypedPreferences lForm = new TypedPreferences())
            {
                // The connection properties are set before Type runs the Load handler; typing
                // keeps port 8080 and no chained proxy, so ConnectionSettingsChanged stays false.
                lForm.BindAddress = IPAddress.Loopback;
                lForm.BindPort = 8080;
                lForm.ChainedProxyType = PROXY_SETTINGS.NO_PROXY;
                lForm.ChainedProxyScript = "";
                lForm.ChainedProxyPlainAddress = "";
                lForm.ChainedProxyBypass = "";
                lForm.Type("250", "4096");
                Assert.Equal(250, lForm.MaxMessageCount);
                Assert.Equal(4096, lForm.MaxContentLength);
                Assert.Equal(PROXY_SETTINGS.NO_PROXY, lForm.ChainedProxyType);
                Assert.False(lForm.ConnectionSettingsChanged);

                // An empty field or a port past 65535 is refused with a message, and nothing is kept.
                lForm.DialogResult = System.Windows.Forms.DialogResult.None;
                // An empty message count and port 70000 each give one message box; DialogResult,
                // reset to None just before, staying None shows neither OK was accepted.
                Assert.Single(TestSupport.CloseMessageBoxes(() => lForm.Type("", "1")));
                Assert.Single(TestSupport.CloseMessageBoxes(() => lForm.Type("1", "1", "70000")));
                Assert.Equal(System.Windows.Forms.DialogResult.None, lForm.DialogResult);
                // The values accepted earlier, 250 and 8080, must be unchanged.
                Assert.Equal(250, lForm.MaxMessageCount);
                Assert.Equal(8080, lForm.BindPort);
            }
        }
    }
}
