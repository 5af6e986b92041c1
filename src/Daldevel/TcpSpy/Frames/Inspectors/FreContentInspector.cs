/*
 * Renders a response body by its content type inside the text inspector's frame.
 * FreTextInspector.LoadConnectionView calls GetText, which either returns text for the shared text
 * box or loads a picture and swaps which of the two controls is visible. LoadConnectionView undoes
 * that swap before each row, so a text row that follows an image row shows the text box again.
 * GetShownData follows whichever control is visible, so Save as writes the raw body for a picture
 * and the shown text otherwise.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// The response body rendered by its content type: a picture for images, indented XML,
    /// decoded text for text types, hex rows for anything else. Compressed bodies are
    /// decompressed first.
    /// </summary>
    public class FreContentInspector : FreTextInspector
    {
        /// <summary>
        /// Hidden until an image row is loaded. It is filled again for each image row rather than
        /// recreated.
        /// </summary>
        private PictureBox picImage;

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            picImage = new PictureBox();
            picImage.Dock = DockStyle.Fill;
            picImage.SizeMode = PictureBoxSizeMode.Zoom;
            picImage.Visible = false;
            Controls.Add(picImage);
        }

        public override void LoadConnectionView(ConnectionView aConnectionView)
        {
            // The swap is reset before the base call because the base call runs GetText, which may
            // show the picture again.
            picImage.Visible = false;
            TextBox.Visible = true;
            base.LoadConnectionView(aConnectionView);
        }

        protected override byte[] GetShownData()
        {
            // While the picture shows, the body bytes are saved as they came in, not the empty
            // text behind the picture.
            return picImage.Visible ? ConnectionView.Sent : base.GetShownData();
        }

        protected override string GetText(ConnectionView aConnectionView)
        {
            // Without all data kept there is no body to render, so the notice replaces it.
            if (aConnectionView.KeepData != KeepData.All)
                return DATA_NOT_AVAILABLE;
            // A missing content type becomes an empty string, which matches none of the checks
            // below and falls through to the hex dump.
            string lContentType = (aConnectionView.WebContentType ?? "").ToLowerInvariant();
            if (lContentType.StartsWith("image/"))
            {
                // The old image is disposed only after the new one replaces it, so the box never
                // holds a disposed image.
                Image lOld = picImage.Image;
                // Image.FromStream throws when the bytes are not an image;
                // FreTextInspector.LoadConnectionView then shows the exception message as text.
                picImage.Image = Image.FromStream(new MemoryStream(aConnectionView.Sent));
                if (lOld != null)
                    lOld.Dispose();
                picImage.Visible = true;
                TextBox.Visible = false;
                return "";
            }
            string lText;
            // Compression is checked before the text types, so a gzip or deflate body of any type
            // other than an image is shown as text, not as hex.
            if (aConnectionView.DataHttpCompression == HttpCompressionMode.GZip)
                lText = BusinessHelper.GzipDecompressAsString(aConnectionView.Sent);
            else if (aConnectionView.DataHttpCompression == HttpCompressionMode.Deflate)
                lText = BusinessHelper.DeflateDecompressAsString(aConnectionView.Sent);
            else if (lContentType.StartsWith("text/") || lContentType.Contains("xml") || lContentType.Contains("json") || lContentType.Contains("javascript"))
                lText = GetEncoding(aConnectionView).GetString(aConnectionView.Sent);
            else
                return BusinessHelper.BytesToHexString(aConnectionView.Sent, Core.Options.HexSize);
            // Indenting applies after decompression too, so both a gzipped application/xml body
            // and a plain text/xml body come out formatted.
            return lContentType.Contains("xml") ? BusinessHelper.FormatXml(lText) : lText;
        }

        /// <summary>
        /// The charset of the response, or the current encoding when it names none.
        /// </summary>
        private static Encoding GetEncoding(ConnectionView aConnectionView)
        {
            // Encoding.GetEncoding throws ArgumentException for an unknown charset name, and that
            // case falls back to the current encoding below.
            try
            {
                if (!String.IsNullOrEmpty(aConnectionView.SentHttpHeader.CharSet))
                    return Encoding.GetEncoding(aConnectionView.SentHttpHeader.CharSet.Trim());
            }
            catch (ArgumentException)
            {
            }
            return Core.Options.CurrentEncoding;
        }
    }
}
