/*
 * Checks the inspector frames that show a captured connection: each loads one ConnectionView built
 * from raw request and response text, and the test reads the first text box, picture box or label
 * found in it. Capture wraps a body of raw bytes in a response whose Content-Length comes from the
 * body. Shown calls SetControlStates before LoadConnectionView, the order every inspector is used
 * in here. Settings such as XML indentation, hex row size and what data is kept are set on
 * Core.Options before loading.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Frames;
using Daldevel.TcpSpy.Frames.Inspectors;
using Daldevel.TcpSpy.Manager;
using Xunit;

namespace TcpSpy.Tests
{
    public class InspectorTests
    {
        /// <summary>
        /// Depth first, in control order: a child of type T wins before its own children are
        /// searched; null means none in the whole tree.
        /// </summary>
        private static T First<T>(Control aParent) where T : Control
        {
            foreach (Control lControl in aParent.Controls)
            {
                T lFound = lControl as T ?? First<T>(lControl);
                if (lFound != null)
                    return lFound;
            }
            return null;
        }

        private static ConnectionView Capture(string aHeaders, byte[] aBody)
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            byte[] lHead = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n" + aHeaders + "Content-Length: " + aBody.Length + "\r\n\r\n");
            // Code page 28591, ISO-8859-1, maps each byte to one character, so gzip and PNG bytes
            // pass through the string unchanged.
            TestSupport.Capture(lSession, "GET /x HTTP/1.1\r\n\r\n", Encoding.GetEncoding(28591).GetString(lHead.Concat(aBody).ToArray()));
            return lSession.Requests[0];
        }

        private static string Shown(FreBaseInspector aInspector, ConnectionView aView)
        {
            aInspector.SetControlStates();
            aInspector.LoadConnectionView(aView);
            return First<TextBoxBase>(aInspector).Text;
        }

        [Fact]
        public void EachInspectorShowsItsViewOfTheSelectedRow()
        {
            MemoryStream lGzip = new MemoryStream();
            // The gzip stream is disposed before ToArray so its ending is written; 28 is the byte
            // length of the page text.
            using (GZipStream lStream = new GZipStream(lGzip, CompressionMode.Compress))
                lStream.Write(Encoding.ASCII.GetBytes("<html>compressed page</html>"), 0, 28);
            ConnectionView lPage = Capture("Content-Type: text/html\r\nContent-Encoding: gzip\r\n", lGzip.ToArray());
            // Both the decompressed and the content inspector must show the gunzipped page, while
            // the header inspector shows the encoding header.
            Assert.Equal("<html>compressed page</html>", Shown(new FreDecompressedInspector(), lPage));
            Assert.Equal("<html>compressed page</html>", Shown(new FreContentInspector(), lPage));
            Assert.Contains("Content-Encoding: gzip", Shown(new FreHeaderInspector(), lPage));

            ConnectionView lXml = Capture("Content-Type: text/xml\r\n", Encoding.ASCII.GetBytes("<a><b>1</b></a>"));
            // Two spaces per nesting level; line ends are turned into '\n' before comparing.
            Core.Options.XmlIndentation = 2;
            Assert.Contains("<a>\n  <b>1</b>\n</a>", Shown(new FreXmlInspector(), lXml).Replace("\r\n", "\n"));
            // Line ends are brought to '\r\n' whatever the box uses: each '\n' becomes '\r\n', and
            // a '\r\r' from an existing '\r\n' collapses back.
            Assert.StartsWith("GET /x HTTP/1.1\r\n", Shown(new FreRawInspector(), lXml).Replace("\n", "\r\n").Replace("\r\r", "\r"));
            Core.Options.HexSize = 4;
            // With four bytes per row, the first row starts at offset 0000 with 'GET ' in hex.
            Assert.Contains("0000 47 45 54 20", Shown(new FreHexInspector(), lXml));

            MemoryStream lPng = new MemoryStream();
            // A 7 by 5 bitmap saved as PNG; the picture box must show an image of that size.
            using (Bitmap lBitmap = new Bitmap(7, 5))
                lBitmap.Save(lPng, ImageFormat.Png);
            ConnectionView lImage = Capture("Content-Type: image/png\r\n", lPng.ToArray());
            FreImageInspector lImageInspector = new FreImageInspector();
            lImageInspector.SetControlStates();
            lImageInspector.LoadConnectionView(lImage);
            Assert.Equal(new Size(7, 5), First<PictureBox>(lImageInspector).Image.Size);
            // Loading a view that is not an image must clear the picture and show the label text.
            lImageInspector.LoadConnectionView(lXml);
            Assert.Null(First<PictureBox>(lImageInspector).Image);
            Assert.Equal("The data is not an image", First<Label>(lImageInspector).Text);
        }

        [Fact]
        public void InspectorsSayWhenTheDataWasNotKept()
        {
            TestSupport.NewMonitoringSession();
            // Set before the capture, so only the request header is kept; the raw and decompressed
            // inspectors then show the not-available text, while the header inspector still has
            // the request line.
            Core.Options.CurrentKeepData = KeepData.RequestHeaderOnly;
            ProfileSession lSession = Core.MonitoringSession;
            TestSupport.Capture(lSession, "GET /x HTTP/1.1\r\n\r\n", TestSupport.Response("text/xml", "<a/>"));
            ConnectionView lView = lSession.Requests[0];
            Assert.Equal("Data not available, check your options", Shown(new FreRawInspector(), lView));
            Assert.Equal("Data not available, check your options", Shown(new FreDecompressedInspector(), lView));
            Assert.Contains("GET /x HTTP/1.1", Shown(new FreHeaderInspector(), lView));
        }

        /// <summary>
        /// InsertMarker adds to the list chosen by InspectorConnectionView: DetailledRequest puts a
        /// request marker in Requests, AllConnection a connection marker in Connections, and each
        /// list must end with exactly that one entry.
        /// </summary>
        [Fact]
        public void TheGridInsertsMarkersIntoTheListItShows()
        {
            ProfileSession lSession = TestSupport.NewMonitoringSession();
            FreInspectors lInspectors = new FreInspectors();
            lInspectors.LoadOptions();
            lInspectors.CurrentSession = lSession;
            lInspectors.InspectorConnectionView = InspectorConnection.DetailledRequest;
            lInspectors.InsertMarker();
            lInspectors.InspectorConnectionView = InspectorConnection.AllConnection;
            lInspectors.InsertMarker();
            Assert.IsType<MarkerRequestConnectionView>(lSession.Requests.Single());
            Assert.IsType<MarkerConnectionView>(lSession.Connections.Single());
        }
    }
}
