/*
 * Shows the connections or requests captured in a profiling session as rows in a grid, with a set
 * of inspector tabs that display the selected row. One of the session's lists (ActiveConnections,
 * Connections or Requests) is bound to the grid through bsConnectionViews, and that binding is
 * itself the current view mode: InspectorConnectionView reads the mode back by comparing the bound
 * list with the session's lists. A change of grid selection goes through RefreshView to
 * LoadConnectionDataView, which loads the row only into the inspector on the selected tab.
 * BeginUpdate and EndUpdate nest through a counter, and tab visibility is recomputed only when the
 * outermost EndUpdate brings the counter back to zero. Depending on the refresh-mode option, the
 * grid redraws at once when items arrive, or the request is flagged and a timer redraws later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Frames.Inspectors;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;
using Daldevel.TcpSpy.Properties;
using Daldevel.Private.Frames;

namespace Daldevel.TcpSpy.Frames
{
    public class FreInspectors : FreBase
    {
        private IContainer components;
        /// <summary>
        /// Every inspector hosted in the tabs, collected in DoInitializeComponent so that
        /// LoadOptions, SaveOptions and SetControlStates can pass calls to each one in a loop.
        /// </summary>
        private readonly List<FreBaseInspector> fInspectors = new List<FreBaseInspector>();
        /// <summary>
        /// Row index last loaded into the inspectors, or -1 when none. RefreshView compares against
        /// it so that moving between cells of the same row does not reload the inspectors.
        /// </summary>
        private int fLastRow = -1;
        private SplitContainer spConnections;
        private DataGridView dvConnectionView;
        private TabControl tcView;
        private TabPage tpHeader;
        private TabPage tpHex;
        private ContextMenuStrip cmConnectionView;
        private ToolStripMenuItem mnuConnectionViewColumns;
        private ToolStripMenuItem mnuCMInsertMarker;
        private ToolStripMenuItem mnuFlag;
        private FreHeaderInspector FreHeaderInspector;
        private TabPage tpRaw;
        private FreRawInspector FreRawInspector;
        private FreHexInspector FreHexInspector;
        private TabPage tpDecompressed;
        private TabPage tpXml;
        private FreDecompressedInspector FreDecompressedInspector;
        private FreXmlInspector FreXmlInspector;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblCount;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuRemoveConnectionView;
        private ToolStripMenuItem mnuExcludeFromStatistics;
        private ToolStripMenuItem mnuIncludeInStatistics;
        private ToolStripStatusLabel lblReceivedTotal;
        private ToolStripStatusLabel lblSentTotal;
        private Timer timerRefresh;
        private BindingSource bsConnectionViews;
        private ToolStripSeparator sepResendRequest;
        private ToolStripMenuItem mnuResendRequest;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripDropDownButton mnuConnection;
        private ToolStripMenuItem mnuViewAllConnection;
        private ToolStripMenuItem mnuViewActiveConnection;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem mnuSave;
        private ToolStripMenuItem mnuSaveReceivedData;
        private ToolStripMenuItem mnuSaveReceivedRequest;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem mnuSaveSentData;
        private ToolStripMenuItem mnuSaveSentRequest;
        private ToolStripMenuItem mnuViewDetailledRequests;
        private TabPage tpImage;
        private TabPage tpDetails;
        private FreImageInspector FreImageInspector;
        private FreRequestInspector FreRequestInspector;
        /// <summary>
        /// Shown in place of the split container when the monitoring session logs only to file, so
        /// there are no in-memory rows to list.
        /// </summary>
        private Panel pnlDataNotAvailable;
        private TextBox textBox1;
        private ToolStripMenuItem mnuCloseConnection;
        private TabPage tpContent;
        private FreContentInspector FreContentInspector;
        private TabPage tpSummary;
        private FreSummaryInspector FreSummaryInspector;
        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate calls; tab visibility is recomputed only when
        /// this drops back to zero.
        /// </summary>
        private int fBeginUpdate;
        private ProfileSession fCurrentSession;
        /// <summary>
        /// Set when a grid refresh was requested but deferred because the refresh mode is not
        /// OnNewItem; timerRefresh_Tick consumes it with a forced refresh.
        /// </summary>
        private bool fNeedRefresh;
        /// <summary>
        /// Created in DoInitializeComponent over tcView; its indexer records whether each page
        /// should be shown, and UpdateControl applies the whole set.
        /// </summary>
        private TabControlVisibleHelper fTabControlVisibleHelper;

        public FreInspectors()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree: it creates every control, suspends layout, sets properties and
        /// wires events, then resumes layout. The tab pages are added to tcView with Summary first,
        /// so Summary is the page selected at start. The grid is not bound to bsConnectionViews
        /// here; DoInitializeComponent does that afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            spConnections = new SplitContainer();
            dvConnectionView = new DataGridView();
            cmConnectionView = new ContextMenuStrip(components);
            mnuConnectionViewColumns = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            sepResendRequest = new ToolStripSeparator();
            mnuCloseConnection = new ToolStripMenuItem();
            mnuResendRequest = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            mnuExcludeFromStatistics = new ToolStripMenuItem();
            mnuIncludeInStatistics = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            toolStripSeparator2 = new ToolStripSeparator();
            mnuSave = new ToolStripMenuItem();
            mnuSaveReceivedData = new ToolStripMenuItem();
            mnuSaveReceivedRequest = new ToolStripMenuItem();
            toolStripSeparator5 = new ToolStripSeparator();
            mnuSaveSentData = new ToolStripMenuItem();
            mnuSaveSentRequest = new ToolStripMenuItem();
            statusStrip = new StatusStrip();
            lblCount = new ToolStripStatusLabel();
            lblReceivedTotal = new ToolStripStatusLabel();
            lblSentTotal = new ToolStripStatusLabel();
            toolStripStatusLabel1 = new ToolStripStatusLabel();
            tcView = new TabControl();
            tpHeader = new TabPage();
            tpRaw = new TabPage();
            tpHex = new TabPage();
            tpDetails = new TabPage();
            tpImage = new TabPage();
            tpDecompressed = new TabPage();
            tpXml = new TabPage();
            tpContent = new TabPage();
            timerRefresh = new Timer(components);
            pnlDataNotAvailable = new Panel();
            textBox1 = new TextBox();
            mnuCMInsertMarker = new ToolStripMenuItem();
            mnuFlag = new ToolStripMenuItem();
            mnuRemoveConnectionView = new ToolStripMenuItem();
            mnuConnection = new ToolStripDropDownButton();
            mnuViewAllConnection = new ToolStripMenuItem();
            mnuViewActiveConnection = new ToolStripMenuItem();
            mnuViewDetailledRequests = new ToolStripMenuItem();
            bsConnectionViews = new BindingSource(components);
            tpSummary = new TabPage();
            FreHeaderInspector = new FreHeaderInspector();
            FreRawInspector = new FreRawInspector();
            FreHexInspector = new FreHexInspector();
            FreRequestInspector = new FreRequestInspector();
            FreImageInspector = new FreImageInspector();
            FreDecompressedInspector = new FreDecompressedInspector();
            FreXmlInspector = new FreXmlInspector();
            FreContentInspector = new FreContentInspector();
            FreSummaryInspector = new FreSummaryInspector();
            spConnections.Panel1.SuspendLayout();
            spConnections.Panel2.SuspendLayout();
            spConnections.SuspendLayout();
            ((ISupportInitialize)dvConnectionView).BeginInit();
            cmConnectionView.SuspendLayout();
            statusStrip.SuspendLayout();
            tcView.SuspendLayout();
            tpHeader.SuspendLayout();
            tpRaw.SuspendLayout();
            tpHex.SuspendLayout();
            tpDetails.SuspendLayout();
            tpImage.SuspendLayout();
            tpDecompressed.SuspendLayout();
            tpXml.SuspendLayout();
            tpContent.SuspendLayout();
            pnlDataNotAvailable.SuspendLayout();
            ((ISupportInitialize)bsConnectionViews).BeginInit();
            tpSummary.SuspendLayout();
            SuspendLayout();
            spConnections.Dock = DockStyle.Fill;
            spConnections.Location = new Point(0, 0);
            spConnections.Name = "spConnections";
            // spConnections.Panel1
            spConnections.Panel1.Controls.Add(dvConnectionView);
            spConnections.Panel1.Controls.Add(statusStrip);
            // spConnections.Panel2
            spConnections.Panel2.Controls.Add(tcView);
            spConnections.Size = new Size(823, 599);
            spConnections.SplitterDistance = 489;
            spConnections.TabIndex = 4;
            spConnections.SplitterMoved += spConnections_SplitterMoved;
            // dvConnectionView
            dvConnectionView.AllowUserToAddRows = false;
            dvConnectionView.AllowUserToDeleteRows = false;
            dvConnectionView.AllowUserToOrderColumns = true;
            dvConnectionView.AllowUserToResizeRows = false;
            dvConnectionView.BackgroundColor = SystemColors.Window;
            dvConnectionView.ContextMenuStrip = cmConnectionView;
            dvConnectionView.Dock = DockStyle.Fill;
            dvConnectionView.Location = new Point(0, 0);
            dvConnectionView.MultiSelect = false;
            dvConnectionView.Name = "dvConnectionView";
            dvConnectionView.ReadOnly = true;
            dvConnectionView.RowHeadersVisible = false;
            dvConnectionView.RowHeadersWidth = 32;
            dvConnectionView.RowTemplate.Height = 16;
            dvConnectionView.RowTemplate.Resizable = DataGridViewTriState.False;
            dvConnectionView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dvConnectionView.ShowCellErrors = false;
            dvConnectionView.ShowEditingIcon = false;
            dvConnectionView.ShowRowErrors = false;
            dvConnectionView.Size = new Size(489, 577);
            dvConnectionView.TabIndex = 0;
            dvConnectionView.CellFormatting += dvConnectionView_CellFormatting;
            dvConnectionView.RowPostPaint += dvConnectionView_RowPostPaint;
            dvConnectionView.CurrentCellChanged += dvConnectionView_CurrentCellChanged;
            // cmConnectionView
            cmConnectionView.Items.AddRange(new ToolStripItem[] {
            mnuConnectionViewColumns,
            toolStripSeparator1,
            mnuCMInsertMarker,
            mnuFlag,
            sepResendRequest,
            mnuCloseConnection,
            mnuResendRequest,
            toolStripSeparator3,
            mnuExcludeFromStatistics,
            mnuIncludeInStatistics,
            toolStripSeparator4,
            mnuRemoveConnectionView,
            toolStripSeparator2,
            mnuSave});
            cmConnectionView.Name = "cmConnectionView";
            cmConnectionView.RenderMode = ToolStripRenderMode.System;
            cmConnectionView.Size = new Size(193, 232);
            cmConnectionView.Opening += cmConnectionView_Opening;
            // mnuConnectionViewColumns
            mnuConnectionViewColumns.Name = "mnuConnectionViewColumns";
            mnuConnectionViewColumns.Size = new Size(192, 22);
            mnuConnectionViewColumns.Text = "Columns";
            // toolStripSeparator1
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(189, 6);
            // sepResendRequest
            sepResendRequest.Name = "sepResendRequest";
            sepResendRequest.Size = new Size(189, 6);
            // mnuCloseConnection
            mnuCloseConnection.Name = "mnuCloseConnection";
            mnuCloseConnection.Size = new Size(192, 22);
            mnuCloseConnection.Text = "Close connection";
            mnuCloseConnection.Click += mnuCloseConnection_Click;
            // mnuResendRequest
            mnuResendRequest.Name = "mnuResendRequest";
            mnuResendRequest.Size = new Size(192, 22);
            mnuResendRequest.Text = "Resend request...";
            mnuResendRequest.Click += mnuResendRequest_Click;
            // toolStripSeparator3
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(189, 6);
            // mnuExcludeFromStatistics
            mnuExcludeFromStatistics.Name = "mnuExcludeFromStatistics";
            mnuExcludeFromStatistics.Size = new Size(192, 22);
            mnuExcludeFromStatistics.Text = "Exclude from statistics";
            mnuExcludeFromStatistics.Click += mnuExcludeFromStatistics_Click;
            // mnuIncludeInStatistics
            mnuIncludeInStatistics.Name = "mnuIncludeInStatistics";
            mnuIncludeInStatistics.Size = new Size(192, 22);
            mnuIncludeInStatistics.Text = "Include in statistics";
            mnuIncludeInStatistics.Click += mnuIncludeInStatistics_Click;
            // toolStripSeparator4
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(189, 6);
            // toolStripSeparator2
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(189, 6);
            // mnuSave
            mnuSave.DropDownItems.AddRange(new ToolStripItem[] {
            mnuSaveReceivedData,
            mnuSaveReceivedRequest,
            toolStripSeparator5,
            mnuSaveSentData,
            mnuSaveSentRequest});
            mnuSave.Name = "mnuSave";
            mnuSave.Size = new Size(192, 22);
            mnuSave.Text = "Save";
            // mnuSaveReceivedData
            mnuSaveReceivedData.Name = "mnuSaveReceivedData";
            mnuSaveReceivedData.Size = new Size(191, 22);
            mnuSaveReceivedData.Text = "Bytes in data...";
            mnuSaveReceivedData.Click += mnuSaveReceivedData_Click;
            // mnuSaveReceivedRequest
            mnuSaveReceivedRequest.Name = "mnuSaveReceivedRequest";
            mnuSaveReceivedRequest.Size = new Size(191, 22);
            mnuSaveReceivedRequest.Text = "Bytes in (request)...";
            mnuSaveReceivedRequest.Click += mnuSaveReceivedRequest_Click;
            // toolStripSeparator5
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new Size(188, 6);
            // mnuSaveSentData
            mnuSaveSentData.Name = "mnuSaveSentData";
            mnuSaveSentData.Size = new Size(191, 22);
            mnuSaveSentData.Text = "Bytes out data...";
            mnuSaveSentData.Click += mnuSaveSentData_Click;
            // mnuSaveSentRequest
            mnuSaveSentRequest.Name = "mnuSaveSentRequest";
            mnuSaveSentRequest.Size = new Size(191, 22);
            mnuSaveSentRequest.Text = "Bytes out (request)...";
            mnuSaveSentRequest.Click += mnuSaveSentRequest_Click;
            // statusStrip
            statusStrip.Items.AddRange(new ToolStripItem[] {
            mnuConnection,
            lblCount,
            lblReceivedTotal,
            lblSentTotal,
            toolStripStatusLabel1});
            statusStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            statusStrip.Location = new Point(0, 577);
            statusStrip.Name = "statusStrip";
            statusStrip.ShowItemToolTips = true;
            statusStrip.Size = new Size(489, 22);
            statusStrip.TabIndex = 1;
            statusStrip.Text = "statusStrip1";
            // lblCount
            lblCount.BorderSides = ToolStripStatusLabelBorderSides.Right;
            lblCount.Name = "lblCount";
            lblCount.Size = new Size(4, 17);
            lblCount.TextAlign = ContentAlignment.MiddleLeft;
            // lblReceivedTotal
            lblReceivedTotal.BorderSides = ToolStripStatusLabelBorderSides.Right;
            lblReceivedTotal.Name = "lblReceivedTotal";
            lblReceivedTotal.Size = new Size(4, 17);
            lblReceivedTotal.TextAlign = ContentAlignment.MiddleLeft;
            // lblSentTotal
            lblSentTotal.Name = "lblSentTotal";
            lblSentTotal.Overflow = ToolStripItemOverflow.Never;
            lblSentTotal.Size = new Size(0, 17);
            lblSentTotal.TextAlign = ContentAlignment.MiddleLeft;
            // toolStripStatusLabel1
            toolStripStatusLabel1.AutoSize = false;
            toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            toolStripStatusLabel1.Size = new Size(109, 17);
            toolStripStatusLabel1.Spring = true;
            // tcView
            tcView.Alignment = TabAlignment.Bottom;
            tcView.ContextMenuStrip = cmConnectionView;
            tcView.Controls.Add(tpSummary);
            tcView.Controls.Add(tpHeader);
            tcView.Controls.Add(tpRaw);
            tcView.Controls.Add(tpHex);
            tcView.Controls.Add(tpDetails);
            tcView.Controls.Add(tpImage);
            tcView.Controls.Add(tpDecompressed);
            tcView.Controls.Add(tpXml);
            tcView.Controls.Add(tpContent);
            tcView.Dock = DockStyle.Fill;
            tcView.Location = new Point(0, 0);
            tcView.Name = "tcView";
            tcView.SelectedIndex = 0;
            tcView.Size = new Size(330, 599);
            tcView.TabIndex = 2;
            tcView.SelectedIndexChanged += tcView_SelectedIndexChanged;
            // tpHeader
            tpHeader.Controls.Add(FreHeaderInspector);
            tpHeader.Location = new Point(4, 4);
            tpHeader.Name = "tpHeader";
            tpHeader.Size = new Size(322, 573);
            tpHeader.TabIndex = 0;
            tpHeader.Text = "Header";
            tpHeader.UseVisualStyleBackColor = true;
            // tpRaw
            tpRaw.Controls.Add(FreRawInspector);
            tpRaw.Location = new Point(4, 4);
            tpRaw.Name = "tpRaw";
            tpRaw.Size = new Size(322, 573);
            tpRaw.TabIndex = 3;
            tpRaw.Text = "Raw";
            tpRaw.UseVisualStyleBackColor = true;
            // tpHex
            tpHex.Controls.Add(FreHexInspector);
            tpHex.Location = new Point(4, 4);
            tpHex.Name = "tpHex";
            tpHex.Size = new Size(322, 573);
            tpHex.TabIndex = 1;
            tpHex.Text = "Hex";
            tpHex.UseVisualStyleBackColor = true;
            // tpDetails
            tpDetails.Controls.Add(FreRequestInspector);
            tpDetails.Location = new Point(4, 4);
            tpDetails.Name = "tpDetails";
            tpDetails.Padding = new Padding(3);
            tpDetails.Size = new Size(322, 573);
            tpDetails.TabIndex = 7;
            tpDetails.Text = "Details";
            tpDetails.UseVisualStyleBackColor = true;
            // tpImage
            tpImage.Controls.Add(FreImageInspector);
            tpImage.Location = new Point(4, 4);
            tpImage.Name = "tpImage";
            tpImage.Padding = new Padding(3);
            tpImage.Size = new Size(322, 573);
            tpImage.TabIndex = 6;
            tpImage.Text = "Image";
            tpImage.UseVisualStyleBackColor = true;
            // tpDecompressed
            tpDecompressed.Controls.Add(FreDecompressedInspector);
            tpDecompressed.Location = new Point(4, 4);
            tpDecompressed.Name = "tpDecompressed";
            tpDecompressed.Size = new Size(322, 573);
            tpDecompressed.TabIndex = 4;
            tpDecompressed.Text = "Decompressed";
            tpDecompressed.UseVisualStyleBackColor = true;
            // tpXml
            tpXml.Controls.Add(FreXmlInspector);
            tpXml.Location = new Point(4, 4);
            tpXml.Margin = new Padding(0);
            tpXml.Name = "tpXml";
            tpXml.Size = new Size(322, 573);
            tpXml.TabIndex = 5;
            tpXml.Text = "Xml";
            tpXml.UseVisualStyleBackColor = true;
            // tpContent
            tpContent.Controls.Add(FreContentInspector);
            tpContent.Location = new Point(4, 4);
            tpContent.Name = "tpContent";
            tpContent.Padding = new Padding(3);
            tpContent.Size = new Size(322, 573);
            tpContent.TabIndex = 9;
            tpContent.Text = "Content";
            tpContent.UseVisualStyleBackColor = true;
            // timerRefresh
            timerRefresh.Tick += timerRefresh_Tick;
            // pnlDataNotAvailable
            pnlDataNotAvailable.BackColor = Color.FromArgb(214, 223, 247);
            pnlDataNotAvailable.BorderStyle = BorderStyle.FixedSingle;
            pnlDataNotAvailable.Controls.Add(textBox1);
            pnlDataNotAvailable.Location = new Point(130, 120);
            pnlDataNotAvailable.Name = "pnlDataNotAvailable";
            pnlDataNotAvailable.Size = new Size(263, 107);
            pnlDataNotAvailable.TabIndex = 2;
            // textBox1
            textBox1.BackColor = Color.FromArgb(214, 223, 247);
            textBox1.BorderStyle = BorderStyle.None;
            textBox1.ForeColor = Color.FromArgb(0, 0, 192);
            textBox1.Location = new Point(79, 43);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(100, 20);
            textBox1.TabIndex = 0;
            textBox1.Text = "No data available";
            textBox1.TextAlign = HorizontalAlignment.Center;
            // mnuCMInsertMarker
            mnuCMInsertMarker.Image = Resources.InsertMarker;
            mnuCMInsertMarker.ImageScaling = ToolStripItemImageScaling.None;
            mnuCMInsertMarker.ImageTransparentColor = Color.Magenta;
            mnuCMInsertMarker.Name = "mnuCMInsertMarker";
            mnuCMInsertMarker.ShortcutKeys = Keys.M | Keys.Alt;
            mnuCMInsertMarker.Size = new Size(192, 22);
            mnuCMInsertMarker.Text = "Insert marker";
            mnuCMInsertMarker.Click += mnuInsertMarker_Click;
            // mnuFlag
            mnuFlag.Image = Resources.Flag;
            mnuFlag.ImageScaling = ToolStripItemImageScaling.None;
            mnuFlag.ImageTransparentColor = Color.Magenta;
            mnuFlag.Name = "mnuFlag";
            mnuFlag.Size = new Size(192, 22);
            mnuFlag.Text = "Flag row";
            mnuFlag.Click += mnuFlag_Click;
            // mnuRemoveConnectionView
            mnuRemoveConnectionView.Image = Resources.Clear;
            mnuRemoveConnectionView.ImageScaling = ToolStripItemImageScaling.None;
            mnuRemoveConnectionView.ImageTransparentColor = Color.Magenta;
            mnuRemoveConnectionView.Name = "mnuRemoveConnectionView";
            mnuRemoveConnectionView.Size = new Size(192, 22);
            mnuRemoveConnectionView.Text = "Remove row";
            mnuRemoveConnectionView.Click += mnuRemoveConnectionView_Click;
            // mnuConnection
            mnuConnection.DisplayStyle = ToolStripItemDisplayStyle.Image;
            mnuConnection.DropDownItems.AddRange(new ToolStripItem[] {
            mnuViewAllConnection,
            mnuViewActiveConnection,
            mnuViewDetailledRequests});
            mnuConnection.Image = Resources.ViewConnection;
            mnuConnection.ImageTransparentColor = Color.Magenta;
            mnuConnection.Name = "mnuConnection";
            mnuConnection.Size = new Size(29, 20);
            mnuConnection.Text = "View ";
            mnuConnection.DropDownOpening += mnuConnection_DropDownOpening;
            // mnuViewAllConnection
            mnuViewAllConnection.Name = "mnuViewAllConnection";
            mnuViewAllConnection.Size = new Size(222, 22);
            mnuViewAllConnection.Text = "View all connections";
            mnuViewAllConnection.Click += mnuViewAllConnection_Click;
            // mnuViewActiveConnection
            mnuViewActiveConnection.Name = "mnuViewActiveConnection";
            mnuViewActiveConnection.Size = new Size(222, 22);
            mnuViewActiveConnection.Text = "View active connections only";
            mnuViewActiveConnection.Click += mnuViewActiveConnection_Click;
            // mnuViewDetailledRequests
            mnuViewDetailledRequests.Name = "mnuViewDetailledRequests";
            mnuViewDetailledRequests.Size = new Size(222, 22);
            mnuViewDetailledRequests.Text = "View detailled requests";
            mnuViewDetailledRequests.Click += mnuViewDetailledRequests_Click;
            // bsConnectionViews
            bsConnectionViews.AllowNew = false;
            // tpSummary
            tpSummary.Controls.Add(FreSummaryInspector);
            tpSummary.Location = new Point(4, 4);
            tpSummary.Name = "tpSummary";
            tpSummary.Size = new Size(322, 573);
            tpSummary.TabIndex = 10;
            tpSummary.Text = "Summary";
            tpSummary.UseVisualStyleBackColor = true;
            // FreHeaderInspector
            FreHeaderInspector.Dock = DockStyle.Fill;
            FreHeaderInspector.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FreHeaderInspector.Location = new Point(0, 0);
            FreHeaderInspector.Name = "FreHeaderInspector";
            FreHeaderInspector.Size = new Size(322, 573);
            FreHeaderInspector.TabIndex = 0;
            // FreRawInspector
            FreRawInspector.Dock = DockStyle.Fill;
            FreRawInspector.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FreRawInspector.Location = new Point(0, 0);
            FreRawInspector.Name = "FreRawInspector";
            FreRawInspector.Size = new Size(322, 573);
            FreRawInspector.TabIndex = 0;
            // FreHexInspector
            FreHexInspector.Dock = DockStyle.Fill;
            FreHexInspector.Location = new Point(0, 0);
            FreHexInspector.Name = "FreHexInspector";
            FreHexInspector.Size = new Size(322, 573);
            FreHexInspector.TabIndex = 0;
            // FreRequestInspector
            FreRequestInspector.Dock = DockStyle.Fill;
            FreRequestInspector.Location = new Point(3, 3);
            FreRequestInspector.Name = "FreRequestInspector";
            FreRequestInspector.Size = new Size(316, 567);
            FreRequestInspector.TabIndex = 0;
            // FreImageInspector
            FreImageInspector.AutoScroll = true;
            FreImageInspector.Dock = DockStyle.Fill;
            FreImageInspector.Location = new Point(3, 3);
            FreImageInspector.Name = "FreImageInspector";
            FreImageInspector.Size = new Size(316, 567);
            FreImageInspector.TabIndex = 0;
            // FreDecompressedInspector
            FreDecompressedInspector.Dock = DockStyle.Fill;
            FreDecompressedInspector.Location = new Point(0, 0);
            FreDecompressedInspector.Name = "FreDecompressedInspector";
            FreDecompressedInspector.Size = new Size(322, 573);
            FreDecompressedInspector.TabIndex = 0;
            // FreXmlInspector
            FreXmlInspector.Dock = DockStyle.Fill;
            FreXmlInspector.Location = new Point(0, 0);
            FreXmlInspector.Name = "FreXmlInspector";
            FreXmlInspector.Size = new Size(322, 573);
            FreXmlInspector.TabIndex = 0;
            // FreContentInspector
            FreContentInspector.BackColor = Color.Transparent;
            FreContentInspector.Dock = DockStyle.Fill;
            FreContentInspector.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FreContentInspector.Location = new Point(3, 3);
            FreContentInspector.Margin = new Padding(2);
            FreContentInspector.Name = "FreContentInspector";
            FreContentInspector.Padding = new Padding(4);
            FreContentInspector.Size = new Size(316, 567);
            FreContentInspector.TabIndex = 0;
            // FreSummaryInspector
            FreSummaryInspector.Dock = DockStyle.Fill;
            FreSummaryInspector.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FreSummaryInspector.Location = new Point(0, 0);
            FreSummaryInspector.Name = "FreSummaryInspector";
            FreSummaryInspector.Size = new Size(322, 573);
            FreSummaryInspector.TabIndex = 0;
            // FreInspectors
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlDataNotAvailable);
            Controls.Add(spConnections);
            Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Name = "FreInspectors";
            Size = new Size(823, 599);
            spConnections.Panel1.ResumeLayout(false);
            spConnections.Panel1.PerformLayout();
            spConnections.Panel2.ResumeLayout(false);
            spConnections.ResumeLayout(false);
            ((ISupportInitialize)dvConnectionView).EndInit();
            cmConnectionView.ResumeLayout(false);
            statusStrip.ResumeLayout(false);
            statusStrip.PerformLayout();
            tcView.ResumeLayout(false);
            tpHeader.ResumeLayout(false);
            tpRaw.ResumeLayout(false);
            tpHex.ResumeLayout(false);
            tpDetails.ResumeLayout(false);
            tpImage.ResumeLayout(false);
            tpDecompressed.ResumeLayout(false);
            tpXml.ResumeLayout(false);
            tpContent.ResumeLayout(false);
            pnlDataNotAvailable.ResumeLayout(false);
            pnlDataNotAvailable.PerformLayout();
            ((ISupportInitialize)bsConnectionViews).EndInit();
            tpSummary.ResumeLayout(false);
            ResumeLayout(false);

        }

        /// <summary>
        /// Enables menu items to match the row under the selection. With no row, almost everything
        /// is disabled. Marker rows can be removed but not flagged, closed, resent, saved or moved
        /// in or out of the statistics.
        /// </summary>
        private void cmConnectionView_Opening(object sender, CancelEventArgs e)
        {
            ConnectionView tmpConnectionView = CurrentConnectionView;
            // True only for a real connection row. Every later check that reads a property of
            // tmpConnectionView is guarded by this first, so those reads never happen on null.
            bool tmpValueOk = tmpConnectionView != null && !(tmpConnectionView is MarkerConnectionView);
            mnuRemoveConnectionView.Enabled = !(tmpConnectionView == null);
            // Include and Exclude are mutually exclusive: exactly one of them is enabled for a
            // real row, chosen by its Excluded flag.
            mnuIncludeInStatistics.Enabled = tmpValueOk && tmpConnectionView.Excluded;
            mnuExcludeFromStatistics.Enabled = tmpValueOk && !tmpConnectionView.Excluded;
            mnuFlag.Enabled = tmpValueOk;
            // Markers can be inserted only into the all-connections list or the request list, not
            // into the active-connections view.
            mnuCMInsertMarker.Enabled = InspectorConnectionView == InspectorConnection.AllConnection || InspectorConnectionView == InspectorConnection.DetailledRequest;
            // The flag item doubles as add or remove. With no selection it reads "Add flag" but
            // stays disabled.
            if (tmpConnectionView == null || !tmpConnectionView.Flagged)
            {
                mnuFlag.Text = "Add flag";
            }
            else
            {
                mnuFlag.Text = "Remove flag";
            }
            // Closing is offered only while the connection is still open. Resending and saving raw
            // data bytes require a closed connection, while saving the request form is allowed in
            // any state.
            mnuCloseConnection.Enabled = tmpValueOk && tmpConnectionView.Status != ConnectionStatus.Closed;
            mnuResendRequest.Enabled = tmpValueOk && tmpConnectionView.Status == ConnectionStatus.Closed;
            mnuSave.Enabled = tmpValueOk;
            mnuSaveReceivedData.Enabled = tmpValueOk && tmpConnectionView.Status == ConnectionStatus.Closed;
            mnuSaveSentData.Enabled = tmpValueOk && tmpConnectionView.Status == ConnectionStatus.Closed;
            mnuSaveReceivedRequest.Enabled = tmpValueOk;
            mnuSaveSentRequest.Enabled = tmpValueOk;
        }

        /// <summary>
        /// In ActiveConnection mode a change of current cell does not reload the inspectors; in the
        /// other two modes RefreshView(false) reloads only when the row actually changes.
        /// </summary>
        private void dvConnectionView_CurrentCellChanged(object sender, EventArgs e)
        {
            if (InspectorConnectionView == InspectorConnection.AllConnection || InspectorConnectionView == InspectorConnection.DetailledRequest)
            {
                RefreshView(false);
            }
        }

        /// <summary>
        /// Colours cells while the grid formats them. Marker rows get identical fore, back and
        /// selection colours, so their text disappears into a plain band. Other rows get threshold
        /// colours on a few numeric columns.
        /// </summary>
        private void dvConnectionView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The `as` cast yields null for any bound item that is not a ConnectionView, and such
            // a row falls through both branches with default styling.
            ConnectionView tmpConnectionView = ((dvConnectionView.Rows[e.RowIndex].DataBoundItem) as ConnectionView);
            if (tmpConnectionView is MarkerConnectionView || tmpConnectionView is MarkerRequestConnectionView)
            {
                Color tmpColor = Color.LightBlue;
                e.CellStyle.ForeColor = tmpColor;
                e.CellStyle.BackColor = tmpColor;
                e.CellStyle.SelectionBackColor = tmpColor;
                e.CellStyle.SelectionForeColor = tmpColor;
            }
            else if (tmpConnectionView != null)
            {
                // Only these four bound columns get special colouring; every other column keeps
                // the grid's default style.
                if (dvConnectionView.Columns[e.ColumnIndex].DataPropertyName == "BytesSent" || 
                    dvConnectionView.Columns[e.ColumnIndex].DataPropertyName == "BytesReceived" || 
                    dvConnectionView.Columns[e.ColumnIndex].DataPropertyName == "Duration" || 
                    dvConnectionView.Columns[e.ColumnIndex].DataPropertyName == "HttpCode")
                {
                    if (dvConnectionView.Columns[e.ColumnIndex].DataPropertyName == "BytesSent")
                    {
                        // A trigger of 0 turns colouring off. For example, with SentDataTrigger
                        // 10000, a row that sent 12000 bytes is coloured and one that sent 9999 is
                        // not, because the comparison is >=.
                        if ((Core.Options.SentDataTrigger > 0) && (tmpConnectionView.BytesSent >= Core.Options.SentDataTrigger))
                        {
                            e.CellStyle.ForeColor = Core.Options.SentDataTriggerColor;
                        }
                    }
                    else if (dvConnectionView.Columns[e.ColumnIndex].DataPropertyName == "BytesReceived")
                    {
                        if ((Core.Options.ReceivedDataTrigger > 0) && (tmpConnectionView.BytesReceived >= Core.Options.ReceivedDataTrigger))
                        {
                            e.CellStyle.ForeColor = Core.Options.ReceivedDataTriggerColor;
                        }
                    }
                    else if (dvConnectionView.Columns[e.ColumnIndex].DataPropertyName == "Duration")
                    {
                        if ((Core.Options.DurationTrigger > 0) && (tmpConnectionView.Duration >= Core.Options.DurationTrigger))
                        {
                            e.CellStyle.ForeColor = Core.Options.DurationTriggerColor;
                        }
                    }
                    else if (dvConnectionView.Columns[e.ColumnIndex].DataPropertyName == "HttpCode")
                    {
                        if (tmpConnectionView.HttpCode > 0)
                        {
                            int tmpCode = tmpConnectionView.HttpCode;

                            // 2xx codes are green, 3xx gray, and 400 and above red. Codes from 1
                            // to 199 keep the default colour, and so does 0, which the outer check
                            // excludes.
                            if (tmpCode >= 200 && tmpCode < 300)
                            {
                                e.CellStyle.ForeColor = Color.Green;
                            }
                            else if (tmpCode >= 300 && tmpCode < 400)
                            {
                                e.CellStyle.ForeColor = Color.Gray;
                            }
                            else if (tmpCode >= 400)
                            {
                                e.CellStyle.ForeColor = Color.Red;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is selected. Otherwise it runs Analyse on the row before
        /// showing the dialog, so the save handlers can read its analysed headers and Analysed
        /// state. Callers treat both null and an empty name as "cancelled" through IsNullOrEmpty.
        /// </summary>
        private string GetSaveFileName()
        {
            if (CurrentConnectionView == null)
            {
                return null;
            }
            CurrentConnectionView.Analyse();
            return GuiHelper.SaveFile("data (*.dat)|*.dat|All files (*.*)|*.*", "");
        }

        /// <summary>
        /// Loads only the inspector on the visible tab, which keeps a row change cheap. When the
        /// user switches tab, tcView_SelectedIndexChanged calls this again, so the newly shown
        /// inspector catches up. A null CurrentConnectionView is passed through to the inspector as
        /// is.
        /// </summary>
        private void LoadConnectionDataView()
        {
            if (tcView.SelectedTab == tpHeader)
            {
                FreHeaderInspector.LoadConnectionView(CurrentConnectionView);
            }
            else if (tcView.SelectedTab == tpRaw)
            {
                FreRawInspector.LoadConnectionView(CurrentConnectionView);
            }
            else if (tcView.SelectedTab == tpHex)
            {
                FreHexInspector.LoadConnectionView(CurrentConnectionView);
            }
            else if (tcView.SelectedTab == tpDecompressed)
            {
                FreDecompressedInspector.LoadConnectionView(CurrentConnectionView);
            }
            else if (tcView.SelectedTab == tpXml)
            {
                FreXmlInspector.LoadConnectionView(CurrentConnectionView);
            }
            else if (tcView.SelectedTab == tpImage)
            {
                FreImageInspector.LoadConnectionView(CurrentConnectionView);
            }
            else if (tcView.SelectedTab == tpDetails)
            {
                FreRequestInspector.LoadConnectionView(CurrentConnectionView);
            }
            else if (tcView.SelectedTab == tpContent)
            {
                FreContentInspector.LoadConnectionView(CurrentConnectionView);
            }
            else if (tcView.SelectedTab == tpSummary)
            {
                FreSummaryInspector.LoadConnectionView(CurrentConnectionView);
            }
        }

        /// <summary>
        /// Tells the session to close the selected connection, then forces the inspectors to reload
        /// because the row's state has changed.
        /// </summary>
        private void mnuCloseConnection_Click(object sender, EventArgs e)
        {
            CurrentSession.ConnectionClosed(CurrentConnectionView);
            RefreshView(true);
        }

        /// <summary>
        /// Ticks the drop-down entry that matches the mode derived from the current binding.
        /// </summary>
        private void mnuConnection_DropDownOpening(object sender, EventArgs e)
        {
            mnuViewActiveConnection.Checked = InspectorConnectionView == InspectorConnection.ActiveConnection;
            mnuViewAllConnection.Checked = InspectorConnectionView == InspectorConnection.AllConnection;
            mnuViewDetailledRequests.Checked = InspectorConnectionView == InspectorConnection.DetailledRequest;
        }

        /// <summary>
        /// After the session call, only the status labels are refreshed; the grid itself is not
        /// redrawn here.
        /// </summary>
        private void mnuExcludeFromStatistics_Click(object sender, EventArgs e)
        {
            CurrentSession.ExcludeConnectionView(CurrentConnectionView);
            RefreshCount();
        }

        /// <summary>
        /// Toggles the flag on real rows only. RefreshGrid(false) may just mark the grid for the
        /// timer when the refresh mode is not OnNewItem.
        /// </summary>
        private void mnuFlag_Click(object sender, EventArgs e)
        {
            ConnectionView tmpConnectionView = CurrentConnectionView;
            if (CurrentConnectionView != null && (!(tmpConnectionView is MarkerConnectionView)))
            {
                tmpConnectionView.Flagged = !tmpConnectionView.Flagged;
                RefreshGrid();
            }
        }

        private void mnuIncludeInStatistics_Click(object sender, EventArgs e)
        {
            CurrentSession.IncludeConnectionView(CurrentConnectionView);
            RefreshCount();
        }

        private void mnuInsertMarker_Click(object sender, EventArgs e)
        {
            InsertMarker();
        }

        private void mnuRemoveConnectionView_Click(object sender, EventArgs e)
        {
            CurrentSession.RemoveConnectionView(CurrentConnectionView);
            RefreshCount();
        }

        /// <summary>
        /// Rebuilds the request text as the received headers followed by the body decoded with the
        /// configured encoding. It submits that text again and shows the request and the response
        /// in a modal dialog, which the using block disposes afterwards.
        /// </summary>
        private void mnuResendRequest_Click(object sender, EventArgs e)
        {
            string tmpRequest = (CurrentConnectionView.ReceivedHeaders + Core.Options.CurrentEncoding.GetString(CurrentConnectionView.Received));
            string tmpResponse = BusinessHelper.ReSubmit(tmpRequest);

            using (Forms.FrmRawData tmpFrmRawData = new Forms.FrmRawData(tmpRequest, tmpResponse))
            {
                tmpFrmRawData.ShowDialog();
            }
        }

        /// <summary>
        /// Writes the received body bytes unchanged to the chosen file.
        /// </summary>
        private void mnuSaveReceivedData_Click(object sender, EventArgs e)
        {
            string tmpFileName = GetSaveFileName();
            if (!string.IsNullOrEmpty(tmpFileName))
            {
                File.WriteAllBytes(tmpFileName, CurrentConnectionView.Received);
            }
        }

        /// <summary>
        /// Writes analysed rows as text made of the headers plus the decoded body. Unanalysed rows
        /// are written as bytes taken from ReceivedData through BusinessHelper.GetData with both
        /// extra arguments 0.
        /// </summary>
        private void mnuSaveReceivedRequest_Click(object sender, EventArgs e)
        {
            string tmpFileName = GetSaveFileName();
            if (!string.IsNullOrEmpty(tmpFileName))
            {
                if (CurrentConnectionView.Analysed)
                {
                    File.WriteAllText(tmpFileName, CurrentConnectionView.ReceivedHeaders + Core.Options.CurrentEncoding.GetString(CurrentConnectionView.Received));
                }
                else
                {
                    File.WriteAllBytes(tmpFileName, BusinessHelper.GetData(CurrentConnectionView.ReceivedData, 0, 0));
                }
            }
        }

        /// <summary>
        /// Writes the sent body bytes unchanged to the chosen file.
        /// </summary>
        private void mnuSaveSentData_Click(object sender, EventArgs e)
        {
            string tmpFileName = GetSaveFileName();
            if (!string.IsNullOrEmpty(tmpFileName))
            {
                File.WriteAllBytes(tmpFileName, CurrentConnectionView.Sent);
            }
        }

        /// <summary>
        /// The same as the received-request save, but built from SentHeaders, Sent and SentData.
        /// </summary>
        private void mnuSaveSentRequest_Click(object sender, EventArgs e)
        {
            string tmpFileName = GetSaveFileName();
            if (!string.IsNullOrEmpty(tmpFileName))
            {
                if (CurrentConnectionView.Analysed)
                {
                    File.WriteAllText(tmpFileName, CurrentConnectionView.SentHeaders + Core.Options.CurrentEncoding.GetString(CurrentConnectionView.Sent));
                }
                else
                {
                    File.WriteAllBytes(tmpFileName, BusinessHelper.GetData(CurrentConnectionView.SentData, 0, 0));
                }
            }
        }

        /// <summary>
        /// Assigning the property rebinds the grid to another session list and runs
        /// SetControlStates.
        /// </summary>
        private void mnuViewActiveConnection_Click(object sender, EventArgs e)
        {
            InspectorConnectionView = InspectorConnection.ActiveConnection;
        }

        private void mnuViewAllConnection_Click(object sender, EventArgs e)
        {
            InspectorConnectionView = InspectorConnection.AllConnection;
        }

        private void mnuViewDetailledRequests_Click(object sender, EventArgs e)
        {
            InspectorConnectionView = InspectorConnection.DetailledRequest;
        }

        /// <summary>
        /// Public entry point that never forces, so it follows the configured refresh mode.
        /// </summary>
        public void RefreshGrid()
        {
            RefreshGrid(false);
        }

        /// <summary>
        /// A forced refresh, or the OnNewItem mode, redraws now. A forced call also refreshes the
        /// CurrencyManager, so the binding re-reads a list whose change events may be turned off.
        /// Any other case only sets fNeedRefresh for the timer. The Begin/EndUpdate pair defers
        /// tab-visibility work to the outermost caller.
        /// </summary>
        private void RefreshGrid(bool force)
        {
            BeginUpdate();
            try
            {
                if (force || (Core.Options.RefreshMode == RefreshMode.OnNewItem))
                {
                    fNeedRefresh = false;
                    if (force)
                    {
                        bsConnectionViews.CurrencyManager.Refresh();
                    }
                    dvConnectionView.Refresh();
                    RefreshCount();
                    ScrollToEnd();
                }
                else
                {
                    fNeedRefresh = true;
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// With forceRefresh it always reloads the inspectors. Otherwise it reloads only when there
        /// is no current cell, which also resets fLastRow to -1, or when the current row differs
        /// from fLastRow. For example, moving from row 5 column 1 to row 5 column 3 loads nothing.
        /// </summary>
        private void RefreshView(bool forceRefresh)
        {
            BeginUpdate();
            try
            {
                if (forceRefresh)
                {
                    LoadConnectionDataView();
                }
                else
                {
                    if (dvConnectionView.CurrentCell == null)
                    {
                        fLastRow = -1;
                        LoadConnectionDataView();
                    }
                    else if (dvConnectionView.CurrentCell.RowIndex != fLastRow)
                    {
                        fLastRow = dvConnectionView.CurrentCell.RowIndex;
                        LoadConnectionDataView();
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Runs Analyse on the selected row first, because the tab choices and inspectors read its
        /// analysed data. Summary, Header and Raw are always shown, and Details is hidden in
        /// request mode. Decompressed and Image need a non-Free version and a selected row, Hex and
        /// Xml need Pro and a selected row, and Content needs only Pro.
        /// </summary>
        private void SetVisibleTabPages()
        {
            if (CurrentConnectionView != null)
            {
                CurrentConnectionView.Analyse();
            }

            fTabControlVisibleHelper[tpSummary] = true;
            fTabControlVisibleHelper[tpDecompressed] = ((Core.Version != VersionType.Free) && CurrentConnectionView != null);
            fTabControlVisibleHelper[tpHeader] = true;
            fTabControlVisibleHelper[tpDetails] = !(InspectorConnectionView == InspectorConnection.DetailledRequest);
            fTabControlVisibleHelper[tpHex] = (Core.Version == VersionType.Pro && CurrentConnectionView != null);
            fTabControlVisibleHelper[tpImage] = ((Core.Version != VersionType.Free) && CurrentConnectionView != null);
            fTabControlVisibleHelper[tpRaw] = true;
            fTabControlVisibleHelper[tpXml] = (Core.Version == VersionType.Pro && CurrentConnectionView != null);
            fTabControlVisibleHelper[tpContent] = (Core.Version == VersionType.Pro);

            fTabControlVisibleHelper.UpdateControl();
        }

        /// <summary>
        /// Stops the timer while a tick runs so that a slow refresh cannot overlap the next tick.
        /// The finally block re-reads the interval, so option changes take effect on the next
        /// cycle, and it restarts the timer even if the refresh throws.
        /// </summary>
        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            timerRefresh.Enabled = false;
            try
            {
                if (fNeedRefresh)
                {
                    RefreshGrid(true);
                    fNeedRefresh = false;
                }
            }
            finally
            {
                timerRefresh.Interval = Core.Options.RefreshInterval;
                timerRefresh.Enabled = true;
            }
        }

        /// <summary>
        /// Loads the newly shown inspector, since LoadConnectionDataView fills only the tab that is
        /// selected.
        /// </summary>
        private void tcView_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadConnectionDataView();
        }

        /// <summary>
        /// Order matters here. The controls must exist before the inspectors are collected and the
        /// grid is bound, and fTabControlVisibleHelper must be created before SetVisibleTabPages
        /// uses it.
        /// </summary>
        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            InitializeComponent();
            fInspectors.Add(FreSummaryInspector);
            fInspectors.Add(FreHeaderInspector);
            fInspectors.Add(FreRawInspector);
            fInspectors.Add(FreHexInspector);
            fInspectors.Add(FreDecompressedInspector);
            fInspectors.Add(FreXmlInspector);
            fInspectors.Add(FreImageInspector);
            fInspectors.Add(FreRequestInspector);
            fInspectors.Add(FreContentInspector);
            dvConnectionView.DataSource = bsConnectionViews;
            GuiHelper.InitializeDataGridView(dvConnectionView);
            fTabControlVisibleHelper = new TabControlVisibleHelper(tcView);

            SetVisibleTabPages();
        }

        /// <summary>
        /// Calls may nest; only the matching outermost EndUpdate triggers the deferred tab update.
        /// </summary>
        public void BeginUpdate()
        {
            fBeginUpdate++;
        }

        /// <summary>
        /// Example: RefreshAll raises the depth to 1 and RefreshGrid raises it to 2 and back to 1.
        /// The final EndUpdate brings it to 0, so SetVisibleTabPages runs once instead of once per
        /// step.
        /// </summary>
        public void EndUpdate()
        {
            fBeginUpdate--;
            if (fBeginUpdate == 0)
            {
                SetVisibleTabPages();
            }
        }

        /// <summary>
        /// In request mode the marker goes into the session's Requests list, and otherwise into
        /// Connections. SetControlStates then refreshes the counts and the tab visibility.
        /// </summary>
        public void InsertMarker()
        {
            if (InspectorConnectionView == InspectorConnection.DetailledRequest)
            {
                CurrentSession.Requests.Add(new MarkerRequestConnectionView());
            }
            else
            {
                CurrentSession.Connections.Add(new MarkerConnectionView());
            }
            SetControlStates();
        }

        /// <summary>
        /// Reapplies the saved column layout and rebuilds the Columns menu, then binds the grid to
        /// bsConnectionViews again and takes up the current refresh interval.
        /// </summary>
        public override void LoadOptions()
        {
            foreach (FreBaseInspector tmpInspector in fInspectors)
            {
                tmpInspector.LoadOptions();
            }
            GuiHelper.InitializeConnectionViewDataGrid(dvConnectionView, Core.Options.ConnectionViewDataGridInfos);
            GuiHelper.LoadVisibleColumnsInMenuStrip(dvConnectionView, mnuConnectionViewColumns);
            dvConnectionView.DataSource = bsConnectionViews;
            timerRefresh.Interval = Core.Options.RefreshInterval;
        }

        /// <summary>
        /// With no session, it shows zeros labelled by the current mode. Otherwise the count comes
        /// from the list that matches the mode, while the byte totals are always session-wide.
        /// Layout is suspended so the strip lays out once for all three labels.
        /// </summary>
        public void RefreshCount()
        {
            statusStrip.SuspendLayout();
            try
            {
                if (CurrentSession == null)
                {
                    if (InspectorConnectionView == InspectorConnection.DetailledRequest)
                    {
                        lblCount.Text = "Requests: 0";
                    }
                    else
                    {
                        lblCount.Text = "Connections: 0";
                    }
                    lblReceivedTotal.Text = string.Format("Bytes in: {0}", 0);
                    lblSentTotal.Text = string.Format("Bytes out: {0}", 0);
                }
                else
                {
                    if (InspectorConnectionView == InspectorConnection.DetailledRequest)
                    {
                        lblCount.Text = "Requests: " + CurrentSession.Requests.Count;
                    }
                    else if (InspectorConnectionView == InspectorConnection.ActiveConnection)
                    {
                        lblCount.Text = "Connections: " + CurrentSession.ActiveConnections.Count;
                    }
                    else
                    {
                        lblCount.Text = "Connections: " + CurrentSession.Connections.Count;
                    }
                    lblReceivedTotal.Text = string.Format("Bytes in: {0}", CurrentSession.SessionReceivedBytes);
                    lblSentTotal.Text = string.Format("Bytes out: {0}", CurrentSession.SessionSentBytes);
                }
            }
            finally
            {
                statusStrip.ResumeLayout();
            }
        }

        /// <summary>
        /// Forces the grid and the inspectors to refresh and updates the counts, with one
        /// visibility update at the end through the outer Begin/EndUpdate.
        /// </summary>
        public void RefreshAll()
        {
            BeginUpdate();
            try
            {
                RefreshGrid(true);
                RefreshView(true);
                RefreshCount();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Each inspector saves its own options before the grid's column layout is stored.
        /// </summary>
        public override void SaveOptions()
        {
            foreach (FreBaseInspector tmpInspector in fInspectors)
            {
                tmpInspector.SaveOptions();
            }
            Core.Options.ConnectionViewDataGridInfos.SaveFromGrid(dvConnectionView);
        }

        /// <summary>
        /// Scrolls so the last row is displayed, but only when the option is on and there is at
        /// least one row.
        /// </summary>
        public void ScrollToEnd()
        {
            if (Core.Options.ScrollToEnd && dvConnectionView.Rows.Count > 0)
            {
                dvConnectionView.FirstDisplayedScrollingRowIndex = dvConnectionView.Rows.Count - 1;
            }
        }

        /// <summary>
        /// Switches to all-connections mode first so the connection is among the grid rows, then
        /// selects the first cell of the matching row. Returns false when no row has that ID.
        /// </summary>
        public bool SelectConnection(Guid connectionID)
        {
            mnuViewAllConnection_Click(null, EventArgs.Empty);
            foreach (DataGridViewRow tmpRow in dvConnectionView.Rows)
            {
                if (((ConnectionView)tmpRow.DataBoundItem).ConnectionID == connectionID)
                {
                    dvConnectionView.ClearSelection();
                    tmpRow.Cells[0].Selected = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The same as SelectConnection, but it switches to request mode and matches on RequestID.
        /// </summary>
        public bool SelectRequest(Guid requestID)
        {
            mnuViewDetailledRequests_Click(null, EventArgs.Empty);
            foreach (DataGridViewRow tmpRow in dvConnectionView.Rows)
            {
                if (((RequestConnectionView)tmpRow.DataBoundItem).RequestID == requestID)
                {
                    dvConnectionView.ClearSelection();
                    tmpRow.Cells[0].Selected = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the frame only in the Inspectors view. The grid is bound only when logging to
        /// memory, and is unbound for file-only logging. The timer runs only in Timer mode. List
        /// change events are raised only in OnNewItem or Count mode, and the flag is written only
        /// when it differs from the current value.
        /// </summary>
        public override void SetControlStates()
        {
            Visible = Core.View == UIView.Inspectors;

            if (Core.Options.CurrentLogType == LogType.Memory || Core.Options.CurrentLogType == LogType.Both)
            {
                if (dvConnectionView.DataSource != bsConnectionViews)
                {
                    dvConnectionView.DataSource = bsConnectionViews;
                }
            }
            else
            {
                dvConnectionView.DataSource = null;
            }

            foreach (FreBaseInspector tmpInspector in fInspectors)
            {
                tmpInspector.SetControlStates();
            }

            timerRefresh.Enabled = Core.Options.RefreshMode == RefreshMode.Timer;
            // List change events are toggled only when the bound list is a
            // BindingList<ConnectionView>; other sources keep their current setting.
            if (bsConnectionViews.DataSource is System.ComponentModel.BindingList<ConnectionView>)
            {
                if (bsConnectionViews.RaiseListChangedEvents != ((Core.Options.RefreshMode == RefreshMode.OnNewItem) || (Core.Options.RefreshMode == RefreshMode.Count)))
                {
                    bsConnectionViews.RaiseListChangedEvents =
                        ((Core.Options.RefreshMode == RefreshMode.OnNewItem) || (Core.Options.RefreshMode == RefreshMode.Count));
                }
            }

            mnuResendRequest.Visible = Core.Version == VersionType.Pro;
            sepResendRequest.Visible = Core.Version == VersionType.Pro;
            mnuConnection.Visible = Core.Version != VersionType.Free && !(Core.Options.ProfileType == ProfileType.WebSite);

            if (InspectorConnectionView == InspectorConnection.ActiveConnection)
            {
                Core.FrmMain.MonitoringTabText = "Monitoring - active connections";
            }
            else if (InspectorConnectionView == InspectorConnection.AllConnection)
            {
                Core.FrmMain.MonitoringTabText = "Monitoring - all connections";
            }
            else
            {
                Core.FrmMain.MonitoringTabText = "Monitoring - detailled requests";
            }

            // The placeholder replaces the grid only for the live monitoring session with
            // file-only logging; other sessions still show their rows.
            pnlDataNotAvailable.Visible = (CurrentSession == Core.MonitoringSession) && (Core.Options.CurrentLogType == LogType.File);
            spConnections.Visible = !(pnlDataNotAvailable.Visible);

            RefreshCount();
            SetVisibleTabPages();
        }

        /// <summary>
        /// Getter: with no session, it falls back to the stored option. Otherwise the mode comes
        /// from which session list is bound, and any source other than ActiveConnections or
        /// Connections counts as DetailledRequest. Setter: it rebinds, stores the choice in the
        /// options, and runs SetControlStates inside an update bracket.
        /// </summary>
        public InspectorConnection InspectorConnectionView
        {
            get
            {
                if (CurrentSession == null)
                {
                    return Core.Options.InspectorConnectionView;
                }
                if (bsConnectionViews.DataSource == CurrentSession.ActiveConnections)
                {
                    return InspectorConnection.ActiveConnection;
                }
                if (bsConnectionViews.DataSource == CurrentSession.Connections)
                {
                    return InspectorConnection.AllConnection;
                }
                return InspectorConnection.DetailledRequest;
            }
            set
            {
                BeginUpdate();
                try
                {
                    if (value == InspectorConnection.ActiveConnection)
                    {
                        bsConnectionViews.DataSource = CurrentSession.ActiveConnections;
                    }
                    else if (value == InspectorConnection.AllConnection)
                    {
                        bsConnectionViews.DataSource = CurrentSession.Connections;
                    }
                    else
                    {
                        bsConnectionViews.DataSource = CurrentSession.Requests;
                    }
                    Core.Options.InspectorConnectionView = value;
                    SetControlStates();
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Returns null for an empty grid, for no current row, or when an IndexOutOfRangeException
        /// is raised while reading the row. Marker rows are returned too, so callers check for
        /// MarkerConnectionView themselves.
        /// </summary>
        public ConnectionView CurrentConnectionView
        {
            get
            {
                try
                {
                    if (dvConnectionView.Rows.Count == 0 || dvConnectionView.CurrentRow == null)
                    {
                        return null;
                    }
                    return (dvConnectionView.CurrentRow.DataBoundItem as ConnectionView);
                }
                catch (IndexOutOfRangeException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The setter binds the list that matches the stored mode option; if no branch matches, the
        /// previous binding stays. It then runs SetControlStates to refresh counts, visibility and
        /// menus.
        /// </summary>
        public ProfileSession CurrentSession
        {
            get
            {
                return fCurrentSession;
            }
            set
            {
                fCurrentSession = value;
                if (Core.Options.InspectorConnectionView == InspectorConnection.ActiveConnection)
                {
                    bsConnectionViews.DataSource = fCurrentSession.ActiveConnections;
                }
                else if (Core.Options.InspectorConnectionView == InspectorConnection.AllConnection)
                {
                    bsConnectionViews.DataSource = fCurrentSession.Connections;
                }
                else if (Core.Options.InspectorConnectionView == InspectorConnection.DetailledRequest)
                {
                    bsConnectionViews.DataSource = fCurrentSession.Requests;
                }
                SetControlStates();
            }
        }

        /// <summary>
        /// Repaints the split container after a splitter drag.
        /// </summary>
        private void spConnections_SplitterMoved(object sender, SplitterEventArgs e)
        {
            spConnections.Refresh();
        }

        /// <summary>
        /// Fills the whole row area of marker rows with light blue after painting, to match the
        /// solid band that CellFormatting gives their cells.
        /// </summary>
        private void dvConnectionView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if ((dvConnectionView.Rows[e.RowIndex].DataBoundItem is MarkerRequestConnectionView) || (dvConnectionView.Rows[e.RowIndex].DataBoundItem is MarkerConnectionView))
            {
                e.Graphics.FillRectangle(Brushes.LightBlue, e.RowBounds);
            }
        }
    }
}
