/*
 * Shows key facts of the selected row as name and value pairs in a list, with the first line of
 * the request headers and of the response headers below it, in a split view. LoadConnectionView
 * empties both parts before it checks for null, so selecting nothing leaves a blank summary. The
 * list columns and the splitter position are loaded from the options and saved back to them.
 */
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// Key facts of the selected row in a list, and the first lines of its request and
    /// response below.
    /// </summary>
    public class FreSummaryInspector : FreBaseInspector
    {
        private SplitContainer scSummary;
        private ListView lvSummary;
        private Daldevel.Private.Controls.CustomRichTextBox txtLines;

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            scSummary = new SplitContainer();
            scSummary.Dock = DockStyle.Fill;
            scSummary.Orientation = Orientation.Horizontal;
            lvSummary = new ListView();
            lvSummary.Dock = DockStyle.Fill;
            lvSummary.FullRowSelect = true;
            lvSummary.Columns.Add("Name", 120);
            lvSummary.Columns.Add("Value", 300);
            txtLines = new Daldevel.Private.Controls.CustomRichTextBox();
            txtLines.Dock = DockStyle.Fill;
            txtLines.ReadOnly = true;
            txtLines.BackColor = Consts.DEFAULT_TEXT_BOX_BACKCOLOR;
            scSummary.Panel1.Controls.Add(lvSummary);
            scSummary.Panel2.Controls.Add(txtLines);
            Controls.Add(scSummary);
        }

        public override void LoadConnectionView(ConnectionView aConnectionView)
        {
            base.LoadConnectionView(aConnectionView);
            // Both parts are cleared before the null check, so no values from the previous row
            // remain.
            lvSummary.Items.Clear();
            txtLines.Text = "";
            if (aConnectionView == null)
                return;
            // Analyse runs before any field is read, as it does in the other inspectors.
            aConnectionView.Analyse();
            AddItem("Source", aConnectionView.Source);
            AddItem("Status", aConnectionView.Status.ToString());
            AddItem("Start time", aConnectionView.StartTime.ToString());
            AddItem("End time", aConnectionView.EndTime.ToString());
            AddItem("Duration (ms)", aConnectionView.Duration.ToString());
            AddItem("Bytes in", aConnectionView.BytesReceived.ToString());
            AddItem("Bytes out", aConnectionView.BytesSent.ToString());
            AddItem("Http code", aConnectionView.HttpCode.ToString());
            AddItem("Content type", aConnectionView.WebContentType);
            AddItem("Content length", aConnectionView.WebContentLength.ToString());
            AddItem("Method", aConnectionView.WebMethodName);
            AddItem("Url", aConnectionView.WebUrl);
            AddItem("Compression", aConnectionView.DataHttpCompression.ToString());
            // The request line and the status line, one under the other; headers that are empty or
            // null give an empty line.
            txtLines.Text = FirstLine(aConnectionView.ReceivedHeaders) + "\n" + FirstLine(aConnectionView.SentHeaders);
        }

        private static string FirstLine(string aHeaders)
        {
            // Null and empty both give an empty string, so a missing header block adds no text.
            if (string.IsNullOrEmpty(aHeaders))
                return "";
            int lEnd = aHeaders.IndexOf("\r\n");
            // Only CRLF counts as the end of a line. For example, "GET / HTTP/1.1\r\nHost: a"
            // gives "GET / HTTP/1.1", and text without CRLF is returned whole.
            return lEnd < 0 ? aHeaders : aHeaders.Substring(0, lEnd);
        }

        private void AddItem(string aName, string aValue)
        {
            // Each fact becomes one row, with the name in the first column and the value as its
            // subitem.
            lvSummary.Items.Add(new ListViewItem(new string[] { aName, aValue }));
        }

        public override void LoadOptions()
        {
            // The list layout and the splitter are restored together; SaveOptions stores the same
            // two.
            Core.Options.SummaryInspectorListView.LoadToListView(lvSummary);
            Core.Options.SummaryInspectorSplitContainer.LoadToSplitContainer(scSummary);
        }

        public override void SaveOptions()
        {
            Core.Options.SummaryInspectorListView.SaveFromListView(lvSummary);
            Core.Options.SummaryInspectorSplitContainer.SaveFromSplitContainer(scSummary);
        }
    }
}
