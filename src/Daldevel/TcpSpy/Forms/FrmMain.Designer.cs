using System.Windows.Forms;
using Daldevel.TcpSpy.Controls;
using Daldevel.TcpSpy.Frames;
using Daldevel.Utils;
using Daldevel.TcpSpy.Properties;
using TabControl=System.Windows.Forms.TabControl;

namespace Daldevel.TcpSpy.Forms
{
	partial class FrmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.imgStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblSource = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblInfoDestination = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblMemUsage = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblPaused = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblVersion = new System.Windows.Forms.ToolStripStatusLabel();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuNewSession = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCloseSession = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCloseAll = new System.Windows.Forms.ToolStripMenuItem();
			this.sepSession1 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuSessionProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.sepSession2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuLoadSession = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSaveSession = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSaveSessionAs = new System.Windows.Forms.ToolStripMenuItem();
			this.sepSession3 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuMRU = new System.Windows.Forms.ToolStripMenuItem();
			this.sepSession4 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuConnection = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuActions = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuStart = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuStop = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuPause = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuClear = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuInsertMarker = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuCloseAllOpenedConnection = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExplorerBar = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuInspectors = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuLogFile = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuStatistics = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuMessages = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuTriggers = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCompare = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSepInspectorConnectionView = new System.Windows.Forms.ToolStripSeparator();
			this.mnuInspectorConnectionView = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuViewAllConnections = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuViewActiveConnections = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuViewAllRequests = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuTools = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuClearCache = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuClearCookies = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuOpenInternetOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuGarbageCollect = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRegisterVersion = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuUpgrade = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCheckForNewVersion = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.butNewSession = new System.Windows.Forms.ToolStripButton();
			this.butCloseSession = new System.Windows.Forms.ToolStripButton();
			this.sepButSession1 = new System.Windows.Forms.ToolStripSeparator();
			this.butLoadSession = new System.Windows.Forms.ToolStripButton();
			this.butSaveSession = new System.Windows.Forms.ToolStripButton();
			this.sepButSession2 = new System.Windows.Forms.ToolStripSeparator();
			this.butConnections = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.butStart = new System.Windows.Forms.ToolStripButton();
			this.butStop = new System.Windows.Forms.ToolStripButton();
			this.butPause = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.butClear = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.butRefresh = new System.Windows.Forms.ToolStripButton();
			this.butInsertMarker = new System.Windows.Forms.ToolStripButton();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmTrayIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuTrayRestore = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuTrayClear = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuTrayExit = new System.Windows.Forms.ToolStripMenuItem();
			this.cbRefresh = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.nudRefreshTime = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.chkScrollToEnd = new System.Windows.Forms.CheckBox();
			this.nudRefreshMaxCount = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.FreLogFile = new Daldevel.TcpSpy.Frames.FreLogFile();
			this.FreCompare = new Daldevel.TcpSpy.Frames.FreCompare();
			this.FreMessages = new Daldevel.TcpSpy.Frames.FreMessages();
			this.FreTriggers = new Daldevel.TcpSpy.Frames.FreTriggers();
			this.tcInspectorSessions = new System.Windows.Forms.TabControl();
			this.pnlExplorerBar = new System.Windows.Forms.Panel();
			this.pnlInspectorList = new System.Windows.Forms.Panel();
			this.butTriggers = new Daldevel.TcpSpy.Controls.ImageLinkButton();
			this.butCompare = new Daldevel.TcpSpy.Controls.ImageLinkButton();
			this.butStatistics = new Daldevel.TcpSpy.Controls.ImageLinkButton();
			this.butMessages = new Daldevel.TcpSpy.Controls.ImageLinkButton();
			this.butLogFile = new Daldevel.TcpSpy.Controls.ImageLinkButton();
			this.butInspectors = new Daldevel.TcpSpy.Controls.ImageLinkButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.scMain = new System.Windows.Forms.SplitContainer();
			this.timerMemUsage = new System.Windows.Forms.Timer(this.components);
			this.bwCheckVersion = new System.ComponentModel.BackgroundWorker();
			this.statusStrip.SuspendLayout();
			this.menuStrip.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.cmTrayIcon.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudRefreshTime)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudRefreshMaxCount)).BeginInit();
			this.pnlMain.SuspendLayout();
			this.pnlExplorerBar.SuspendLayout();
			this.pnlInspectorList.SuspendLayout();
			this.panel2.SuspendLayout();
			this.scMain.Panel1.SuspendLayout();
			this.scMain.Panel2.SuspendLayout();
			this.scMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.imgStatus,
            this.lblStatus,
            this.lblSource,
            this.lblInfoDestination,
            this.lblMemUsage,
            this.lblPaused,
            this.lblVersion});
			this.statusStrip.Location = new System.Drawing.Point(0, 472);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.ShowItemToolTips = true;
			this.statusStrip.Size = new System.Drawing.Size(707, 24);
			this.statusStrip.TabIndex = 1;
			this.statusStrip.Text = "statusStrip";
			// 
			// imgStatus
			// 
			this.imgStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.imgStatus.Image = global::Daldevel.TcpSpy.Properties.Resources.Stop;
			this.imgStatus.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.imgStatus.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.imgStatus.Name = "imgStatus";
			this.imgStatus.Size = new System.Drawing.Size(16, 19);
			this.imgStatus.Text = "Status";
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = false;
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(60, 19);
			this.lblStatus.Text = "StatusText";
			// 
			// lblSource
			// 
			this.lblSource.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.lblSource.Name = "lblSource";
			this.lblSource.Size = new System.Drawing.Size(44, 19);
			this.lblSource.Text = "Source";
			this.lblSource.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblInfoDestination
			// 
			this.lblInfoDestination.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.lblInfoDestination.Name = "lblInfoDestination";
			this.lblInfoDestination.Size = new System.Drawing.Size(65, 19);
			this.lblInfoDestination.Text = "Destination";
			this.lblInfoDestination.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblMemUsage
			// 
			this.lblMemUsage.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.lblMemUsage.Name = "lblMemUsage";
			this.lblMemUsage.Size = new System.Drawing.Size(40, 19);
			this.lblMemUsage.Text = "10 MB";
			// 
			// lblPaused
			// 
			this.lblPaused.AutoSize = false;
			this.lblPaused.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.lblPaused.Name = "lblPaused";
			this.lblPaused.Size = new System.Drawing.Size(46, 19);
			this.lblPaused.Text = "Paused";
			this.lblPaused.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblVersion
			// 
			this.lblVersion.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(421, 19);
			this.lblVersion.Spring = true;
			this.lblVersion.Text = "3.0.0.0";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuActions,
            this.mnuView,
            this.mnuTools,
            this.mnuHelp});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.menuStrip.Size = new System.Drawing.Size(707, 24);
			this.menuStrip.TabIndex = 2;
			this.menuStrip.Text = "menuStrip";
			// 
			// mnuFile
			// 
			this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNewSession,
            this.mnuCloseSession,
            this.mnuCloseAll,
            this.sepSession1,
            this.mnuSessionProperties,
            this.sepSession2,
            this.mnuLoadSession,
            this.mnuSaveSession,
            this.mnuSaveSessionAs,
            this.sepSession3,
            this.mnuMRU,
            this.sepSession4,
            this.mnuConnection,
            this.mnuOptions,
            this.toolStripSeparator2,
            this.mnuExit});
			this.mnuFile.Name = "mnuFile";
			this.mnuFile.Size = new System.Drawing.Size(35, 20);
			this.mnuFile.Text = "File";
			// 
			// mnuNewSession
			// 
			this.mnuNewSession.Image = global::Daldevel.TcpSpy.Properties.Resources.New;
			this.mnuNewSession.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.mnuNewSession.Name = "mnuNewSession";
			this.mnuNewSession.Size = new System.Drawing.Size(185, 22);
			this.mnuNewSession.Text = "New session";
			this.mnuNewSession.Click += new System.EventHandler(this.mnuNewSession_Click);
			// 
			// mnuCloseSession
			// 
			this.mnuCloseSession.Image = global::Daldevel.TcpSpy.Properties.Resources.Close;
			this.mnuCloseSession.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuCloseSession.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuCloseSession.Name = "mnuCloseSession";
			this.mnuCloseSession.Size = new System.Drawing.Size(185, 22);
			this.mnuCloseSession.Text = "Close session";
			this.mnuCloseSession.Click += new System.EventHandler(this.mnuCloseSession_Click);
			// 
			// mnuCloseAll
			// 
			this.mnuCloseAll.Name = "mnuCloseAll";
			this.mnuCloseAll.Size = new System.Drawing.Size(185, 22);
			this.mnuCloseAll.Text = "Close all sessions";
			this.mnuCloseAll.Click += new System.EventHandler(this.mnuCloseAll_Click);
			// 
			// sepSession1
			// 
			this.sepSession1.Name = "sepSession1";
			this.sepSession1.Size = new System.Drawing.Size(182, 6);
			// 
			// mnuSessionProperties
			// 
			this.mnuSessionProperties.Name = "mnuSessionProperties";
			this.mnuSessionProperties.Size = new System.Drawing.Size(185, 22);
			this.mnuSessionProperties.Text = "Session properties...";
			this.mnuSessionProperties.Click += new System.EventHandler(this.mnuSessionProperties_Click);
			// 
			// sepSession2
			// 
			this.sepSession2.Name = "sepSession2";
			this.sepSession2.Size = new System.Drawing.Size(182, 6);
			// 
			// mnuLoadSession
			// 
			this.mnuLoadSession.Image = global::Daldevel.TcpSpy.Properties.Resources.Open;
			this.mnuLoadSession.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuLoadSession.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuLoadSession.Name = "mnuLoadSession";
			this.mnuLoadSession.Size = new System.Drawing.Size(185, 22);
			this.mnuLoadSession.Text = "Load session...";
			this.mnuLoadSession.Click += new System.EventHandler(this.mnuLoadSession_Click);
			// 
			// mnuSaveSession
			// 
			this.mnuSaveSession.Image = global::Daldevel.TcpSpy.Properties.Resources.Save;
			this.mnuSaveSession.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuSaveSession.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuSaveSession.Name = "mnuSaveSession";
			this.mnuSaveSession.Size = new System.Drawing.Size(185, 22);
			this.mnuSaveSession.Text = "Save session...";
			this.mnuSaveSession.Click += new System.EventHandler(this.mnuSaveSession_Click);
			// 
			// mnuSaveSessionAs
			// 
			this.mnuSaveSessionAs.Name = "mnuSaveSessionAs";
			this.mnuSaveSessionAs.Size = new System.Drawing.Size(185, 22);
			this.mnuSaveSessionAs.Text = "Save session as...";
			this.mnuSaveSessionAs.Click += new System.EventHandler(this.mnuSaveSessionAs_Click);
			// 
			// sepSession3
			// 
			this.sepSession3.Name = "sepSession3";
			this.sepSession3.Size = new System.Drawing.Size(182, 6);
			// 
			// mnuMRU
			// 
			this.mnuMRU.Name = "mnuMRU";
			this.mnuMRU.Size = new System.Drawing.Size(185, 22);
			this.mnuMRU.Text = "Recent sessions";
			// 
			// sepSession4
			// 
			this.sepSession4.Name = "sepSession4";
			this.sepSession4.Size = new System.Drawing.Size(182, 6);
			// 
			// mnuConnection
			// 
			this.mnuConnection.Image = global::Daldevel.TcpSpy.Properties.Resources.configuration;
			this.mnuConnection.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuConnection.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuConnection.Name = "mnuConnection";
			this.mnuConnection.Size = new System.Drawing.Size(185, 22);
			this.mnuConnection.Text = "Connection...";
			this.mnuConnection.Click += new System.EventHandler(this.mnuConnection_Click);
			// 
			// mnuOptions
			// 
			this.mnuOptions.Image = global::Daldevel.TcpSpy.Properties.Resources.Options;
			this.mnuOptions.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuOptions.Name = "mnuOptions";
			this.mnuOptions.Size = new System.Drawing.Size(185, 22);
			this.mnuOptions.Text = "Options...";
			this.mnuOptions.Click += new System.EventHandler(this.mnuOptions_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(182, 6);
			// 
			// mnuExit
			// 
			this.mnuExit.Name = "mnuExit";
			this.mnuExit.Size = new System.Drawing.Size(185, 22);
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// mnuActions
			// 
			this.mnuActions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuRefresh,
            this.toolStripSeparator7,
            this.mnuStart,
            this.mnuStop,
            this.mnuPause,
            this.toolStripSeparator3,
            this.mnuClear,
            this.mnuInsertMarker,
            this.toolStripSeparator14,
            this.mnuCloseAllOpenedConnection});
			this.mnuActions.Name = "mnuActions";
			this.mnuActions.Size = new System.Drawing.Size(37, 20);
			this.mnuActions.Text = "Edit";
			// 
			// mnuRefresh
			// 
			this.mnuRefresh.Image = global::Daldevel.TcpSpy.Properties.Resources.Refresh;
			this.mnuRefresh.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuRefresh.Name = "mnuRefresh";
			this.mnuRefresh.Size = new System.Drawing.Size(223, 22);
			this.mnuRefresh.Text = "Refresh";
			this.mnuRefresh.Click += new System.EventHandler(this.mnuRefresh_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(220, 6);
			// 
			// mnuStart
			// 
			this.mnuStart.Image = global::Daldevel.TcpSpy.Properties.Resources.Run;
			this.mnuStart.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuStart.Name = "mnuStart";
			this.mnuStart.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.mnuStart.Size = new System.Drawing.Size(223, 22);
			this.mnuStart.Text = "Start";
			this.mnuStart.Click += new System.EventHandler(this.mnuStart_Click);
			// 
			// mnuStop
			// 
			this.mnuStop.Image = global::Daldevel.TcpSpy.Properties.Resources.Stop;
			this.mnuStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuStop.Name = "mnuStop";
			this.mnuStop.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
			this.mnuStop.Size = new System.Drawing.Size(223, 22);
			this.mnuStop.Text = "Stop";
			this.mnuStop.Click += new System.EventHandler(this.mnuStop_Click);
			// 
			// mnuPause
			// 
			this.mnuPause.Image = global::Daldevel.TcpSpy.Properties.Resources.Pause;
			this.mnuPause.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuPause.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuPause.Name = "mnuPause";
			this.mnuPause.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.mnuPause.Size = new System.Drawing.Size(223, 22);
			this.mnuPause.Text = "Pause";
			this.mnuPause.Click += new System.EventHandler(this.mnuPause_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(220, 6);
			// 
			// mnuClear
			// 
			this.mnuClear.Image = global::Daldevel.TcpSpy.Properties.Resources.Clear;
			this.mnuClear.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuClear.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuClear.Name = "mnuClear";
			this.mnuClear.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
			this.mnuClear.Size = new System.Drawing.Size(223, 22);
			this.mnuClear.Text = "Clear";
			this.mnuClear.Click += new System.EventHandler(this.mnuClear_Click);
			// 
			// mnuInsertMarker
			// 
			this.mnuInsertMarker.Image = global::Daldevel.TcpSpy.Properties.Resources.InsertMarker;
			this.mnuInsertMarker.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuInsertMarker.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuInsertMarker.Name = "mnuInsertMarker";
			this.mnuInsertMarker.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
			this.mnuInsertMarker.Size = new System.Drawing.Size(223, 22);
			this.mnuInsertMarker.Text = "Insert Marker";
			this.mnuInsertMarker.Click += new System.EventHandler(this.mnuInsertMarker_Click);
			// 
			// toolStripSeparator14
			// 
			this.toolStripSeparator14.Name = "toolStripSeparator14";
			this.toolStripSeparator14.Size = new System.Drawing.Size(220, 6);
			// 
			// mnuCloseAllOpenedConnection
			// 
			this.mnuCloseAllOpenedConnection.Name = "mnuCloseAllOpenedConnection";
			this.mnuCloseAllOpenedConnection.Size = new System.Drawing.Size(223, 22);
			this.mnuCloseAllOpenedConnection.Text = "Close all opened connections";
			this.mnuCloseAllOpenedConnection.Click += new System.EventHandler(this.mnuCloseAllOpenedConnection_Click);
			// 
			// mnuView
			// 
			this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuExplorerBar,
            this.toolStripSeparator6,
            this.mnuInspectors,
            this.mnuLogFile,
            this.mnuStatistics,
            this.mnuMessages,
            this.mnuTriggers,
            this.mnuCompare,
            this.mnuSepInspectorConnectionView,
            this.mnuInspectorConnectionView});
			this.mnuView.Name = "mnuView";
			this.mnuView.Size = new System.Drawing.Size(41, 20);
			this.mnuView.Text = "View";
			// 
			// mnuExplorerBar
			// 
			this.mnuExplorerBar.Name = "mnuExplorerBar";
			this.mnuExplorerBar.Size = new System.Drawing.Size(171, 22);
			this.mnuExplorerBar.Text = "Explorer bar";
			this.mnuExplorerBar.Click += new System.EventHandler(this.mnuExplorerBar_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(168, 6);
			// 
			// mnuInspectors
			// 
			this.mnuInspectors.Image = global::Daldevel.TcpSpy.Properties.Resources.Inspector;
			this.mnuInspectors.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuInspectors.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuInspectors.Name = "mnuInspectors";
			this.mnuInspectors.Size = new System.Drawing.Size(171, 22);
			this.mnuInspectors.Text = "Inspectors";
			this.mnuInspectors.Click += new System.EventHandler(this.tiInspector_Click);
			// 
			// mnuLogFile
			// 
			this.mnuLogFile.Image = global::Daldevel.TcpSpy.Properties.Resources.LogFile;
			this.mnuLogFile.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuLogFile.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.mnuLogFile.Name = "mnuLogFile";
			this.mnuLogFile.Size = new System.Drawing.Size(171, 22);
			this.mnuLogFile.Text = "Log file";
			// 
			// mnuStatistics
			// 
			this.mnuStatistics.Image = global::Daldevel.TcpSpy.Properties.Resources.Stats;
			this.mnuStatistics.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuStatistics.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuStatistics.Name = "mnuStatistics";
			this.mnuStatistics.Size = new System.Drawing.Size(171, 22);
			this.mnuStatistics.Text = "Statistics";
			this.mnuStatistics.Click += new System.EventHandler(this.tiStats_Click);
			// 
			// mnuMessages
			// 
			this.mnuMessages.Image = global::Daldevel.TcpSpy.Properties.Resources.Messages;
			this.mnuMessages.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuMessages.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuMessages.Name = "mnuMessages";
			this.mnuMessages.Size = new System.Drawing.Size(171, 22);
			this.mnuMessages.Text = "Messages";
			this.mnuMessages.Click += new System.EventHandler(this.tiMessages_Click);
			// 
			// mnuTriggers
			// 
			this.mnuTriggers.Image = global::Daldevel.TcpSpy.Properties.Resources.Triggers;
			this.mnuTriggers.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuTriggers.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuTriggers.Name = "mnuTriggers";
			this.mnuTriggers.Size = new System.Drawing.Size(171, 22);
			this.mnuTriggers.Text = "Triggers";
			this.mnuTriggers.Click += new System.EventHandler(this.tiTriggers_Click);
			// 
			// mnuCompare
			// 
			this.mnuCompare.Image = global::Daldevel.TcpSpy.Properties.Resources.Compare;
			this.mnuCompare.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuCompare.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuCompare.Name = "mnuCompare";
			this.mnuCompare.Size = new System.Drawing.Size(171, 22);
			this.mnuCompare.Text = "Compare sessions";
			this.mnuCompare.Click += new System.EventHandler(this.tiCompare_Click);
			// 
			// mnuSepInspectorConnectionView
			// 
			this.mnuSepInspectorConnectionView.Name = "mnuSepInspectorConnectionView";
			this.mnuSepInspectorConnectionView.Size = new System.Drawing.Size(168, 6);
			// 
			// mnuInspectorConnectionView
			// 
			this.mnuInspectorConnectionView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewAllConnections,
            this.mnuViewActiveConnections,
            this.mnuViewAllRequests});
			this.mnuInspectorConnectionView.Name = "mnuInspectorConnectionView";
			this.mnuInspectorConnectionView.Size = new System.Drawing.Size(171, 22);
			this.mnuInspectorConnectionView.Text = "Connection view";
			// 
			// mnuViewAllConnections
			// 
			this.mnuViewAllConnections.Name = "mnuViewAllConnections";
			this.mnuViewAllConnections.Size = new System.Drawing.Size(175, 22);
			this.mnuViewAllConnections.Text = "All connections";
			this.mnuViewAllConnections.Click += new System.EventHandler(this.mnuViewAllConnections_Click);
			// 
			// mnuViewActiveConnections
			// 
			this.mnuViewActiveConnections.Name = "mnuViewActiveConnections";
			this.mnuViewActiveConnections.Size = new System.Drawing.Size(175, 22);
			this.mnuViewActiveConnections.Text = "Active connections";
			this.mnuViewActiveConnections.Click += new System.EventHandler(this.mnuViewActiveConnections_Click);
			// 
			// mnuViewAllRequests
			// 
			this.mnuViewAllRequests.Name = "mnuViewAllRequests";
			this.mnuViewAllRequests.Size = new System.Drawing.Size(175, 22);
			this.mnuViewAllRequests.Text = "All requests";
			this.mnuViewAllRequests.Click += new System.EventHandler(this.mnuViewAllRequests_Click);
			// 
			// mnuTools
			// 
			this.mnuTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuClearCache,
            this.mnuClearCookies,
            this.toolStripMenuItem1,
            this.mnuOpenInternetOptions,
            this.toolStripSeparator8,
            this.mnuGarbageCollect});
			this.mnuTools.Name = "mnuTools";
			this.mnuTools.Size = new System.Drawing.Size(44, 20);
			this.mnuTools.Text = "Tools";
			// 
			// mnuClearCache
			// 
			this.mnuClearCache.Name = "mnuClearCache";
			this.mnuClearCache.Size = new System.Drawing.Size(237, 22);
			this.mnuClearCache.Text = "Clear Internet cache";
			this.mnuClearCache.Click += new System.EventHandler(this.mnuClearCache_Click);
			// 
			// mnuClearCookies
			// 
			this.mnuClearCookies.Name = "mnuClearCookies";
			this.mnuClearCookies.Size = new System.Drawing.Size(237, 22);
			this.mnuClearCookies.Text = "Clear all cookies";
			this.mnuClearCookies.Click += new System.EventHandler(this.mnuClearCookies_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(234, 6);
			// 
			// mnuOpenInternetOptions
			// 
			this.mnuOpenInternetOptions.Name = "mnuOpenInternetOptions";
			this.mnuOpenInternetOptions.Size = new System.Drawing.Size(237, 22);
			this.mnuOpenInternetOptions.Text = "Open Internet options";
			this.mnuOpenInternetOptions.Click += new System.EventHandler(this.mnuOpenInternetOptions_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(234, 6);
			// 
			// mnuGarbageCollect
			// 
			this.mnuGarbageCollect.Name = "mnuGarbageCollect";
			this.mnuGarbageCollect.Size = new System.Drawing.Size(237, 22);
			this.mnuGarbageCollect.Text = "Clean memory (garbage collect)";
			this.mnuGarbageCollect.Click += new System.EventHandler(this.mnuGarbageCollect_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuRegisterVersion,
            this.mnuUpgrade,
            this.mnuCheckForNewVersion,
            this.toolStripSeparator9,
            this.mnuAbout});
			this.mnuHelp.Name = "mnuHelp";
			this.mnuHelp.Size = new System.Drawing.Size(40, 20);
			this.mnuHelp.Text = "Help";
			// 
			// mnuRegisterVersion
			// 
			this.mnuRegisterVersion.Name = "mnuRegisterVersion";
			this.mnuRegisterVersion.Size = new System.Drawing.Size(247, 22);
			this.mnuRegisterVersion.Text = "Register version...";
			this.mnuRegisterVersion.Click += new System.EventHandler(this.mnuRegisterVersion_Click);
			// 
			// mnuUpgrade
			// 
			this.mnuUpgrade.Name = "mnuUpgrade";
			this.mnuUpgrade.Size = new System.Drawing.Size(247, 22);
			this.mnuUpgrade.Text = "Upgrade to Professional Edition...";
			this.mnuUpgrade.Click += new System.EventHandler(this.mnuUpgrade_Click);
			// 
			// mnuCheckForNewVersion
			// 
			this.mnuCheckForNewVersion.Name = "mnuCheckForNewVersion";
			this.mnuCheckForNewVersion.Size = new System.Drawing.Size(247, 22);
			this.mnuCheckForNewVersion.Text = "Check for new version...";
			this.mnuCheckForNewVersion.Click += new System.EventHandler(this.mnuCheckForNewVersion_Click);
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(244, 6);
			// 
			// mnuAbout
			// 
			this.mnuAbout.Image = global::Daldevel.TcpSpy.Properties.Resources.Help;
			this.mnuAbout.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mnuAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mnuAbout.Name = "mnuAbout";
			this.mnuAbout.Size = new System.Drawing.Size(247, 22);
			this.mnuAbout.Text = "About...";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.butNewSession,
            this.butCloseSession,
            this.sepButSession1,
            this.butLoadSession,
            this.butSaveSession,
            this.sepButSession2,
            this.butConnections,
            this.toolStripSeparator12,
            this.butStart,
            this.butStop,
            this.butPause,
            this.toolStripSeparator4,
            this.butClear,
            this.toolStripSeparator1,
            this.butRefresh,
            this.butInsertMarker});
			this.toolStrip.Location = new System.Drawing.Point(0, 24);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip.Size = new System.Drawing.Size(707, 25);
			this.toolStrip.TabIndex = 3;
			this.toolStrip.Text = "toolStrip";
			// 
			// butNewSession
			// 
			this.butNewSession.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.butNewSession.Image = global::Daldevel.TcpSpy.Properties.Resources.New;
			this.butNewSession.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butNewSession.Name = "butNewSession";
			this.butNewSession.Size = new System.Drawing.Size(23, 22);
			this.butNewSession.Text = "New session";
			this.butNewSession.Click += new System.EventHandler(this.mnuNewSession_Click);
			// 
			// butCloseSession
			// 
			this.butCloseSession.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.butCloseSession.Image = global::Daldevel.TcpSpy.Properties.Resources.Close;
			this.butCloseSession.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.butCloseSession.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butCloseSession.Name = "butCloseSession";
			this.butCloseSession.Size = new System.Drawing.Size(23, 22);
			this.butCloseSession.Text = "Close session";
			this.butCloseSession.Click += new System.EventHandler(this.mnuCloseSession_Click);
			// 
			// sepButSession1
			// 
			this.sepButSession1.Name = "sepButSession1";
			this.sepButSession1.Size = new System.Drawing.Size(6, 25);
			// 
			// butLoadSession
			// 
			this.butLoadSession.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.butLoadSession.Image = global::Daldevel.TcpSpy.Properties.Resources.Open;
			this.butLoadSession.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butLoadSession.Name = "butLoadSession";
			this.butLoadSession.Size = new System.Drawing.Size(23, 22);
			this.butLoadSession.Text = "Open session...";
			this.butLoadSession.Click += new System.EventHandler(this.mnuLoadSession_Click);
			// 
			// butSaveSession
			// 
			this.butSaveSession.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.butSaveSession.Image = global::Daldevel.TcpSpy.Properties.Resources.Save;
			this.butSaveSession.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butSaveSession.Name = "butSaveSession";
			this.butSaveSession.Size = new System.Drawing.Size(23, 22);
			this.butSaveSession.Text = "Save session...";
			this.butSaveSession.Click += new System.EventHandler(this.mnuSaveSession_Click);
			// 
			// sepButSession2
			// 
			this.sepButSession2.Name = "sepButSession2";
			this.sepButSession2.Size = new System.Drawing.Size(6, 25);
			// 
			// butConnections
			// 
			this.butConnections.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.butConnections.Image = global::Daldevel.TcpSpy.Properties.Resources.configuration;
			this.butConnections.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butConnections.Name = "butConnections";
			this.butConnections.Size = new System.Drawing.Size(23, 22);
			this.butConnections.Text = "Connections...";
			this.butConnections.Click += new System.EventHandler(this.mnuConnection_Click);
			// 
			// toolStripSeparator12
			// 
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			this.toolStripSeparator12.Size = new System.Drawing.Size(6, 25);
			// 
			// butStart
			// 
			this.butStart.Image = global::Daldevel.TcpSpy.Properties.Resources.Run;
			this.butStart.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.butStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butStart.Name = "butStart";
			this.butStart.Size = new System.Drawing.Size(51, 22);
			this.butStart.Text = "Start";
			this.butStart.Click += new System.EventHandler(this.mnuStart_Click);
			// 
			// butStop
			// 
			this.butStop.Image = global::Daldevel.TcpSpy.Properties.Resources.Stop;
			this.butStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.butStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butStop.Name = "butStop";
			this.butStop.Size = new System.Drawing.Size(49, 22);
			this.butStop.Text = "Stop";
			this.butStop.Click += new System.EventHandler(this.mnuStop_Click);
			// 
			// butPause
			// 
			this.butPause.Image = global::Daldevel.TcpSpy.Properties.Resources.Pause;
			this.butPause.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.butPause.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butPause.Name = "butPause";
			this.butPause.Size = new System.Drawing.Size(56, 22);
			this.butPause.Text = "Pause";
			this.butPause.Click += new System.EventHandler(this.mnuPause_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// butClear
			// 
			this.butClear.Image = global::Daldevel.TcpSpy.Properties.Resources.Clear;
			this.butClear.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.butClear.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butClear.Name = "butClear";
			this.butClear.Size = new System.Drawing.Size(52, 22);
			this.butClear.Text = "Clear";
			this.butClear.Click += new System.EventHandler(this.mnuClear_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// butRefresh
			// 
			this.butRefresh.Image = global::Daldevel.TcpSpy.Properties.Resources.Refresh;
			this.butRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butRefresh.Name = "butRefresh";
			this.butRefresh.Size = new System.Drawing.Size(65, 22);
			this.butRefresh.Text = "Refresh";
			this.butRefresh.Click += new System.EventHandler(this.mnuRefresh_Click);
			// 
			// butInsertMarker
			// 
			this.butInsertMarker.Image = global::Daldevel.TcpSpy.Properties.Resources.InsertMarker;
			this.butInsertMarker.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.butInsertMarker.Name = "butInsertMarker";
			this.butInsertMarker.Size = new System.Drawing.Size(92, 22);
			this.butInsertMarker.Text = "Insert marker";
			this.butInsertMarker.Click += new System.EventHandler(this.mnuInsertMarker_Click);
			// 
			// notifyIcon
			// 
			this.notifyIcon.BalloonTipText = "TCP Spy .NET";
			this.notifyIcon.ContextMenuStrip = this.cmTrayIcon;
			this.notifyIcon.Text = "TCP Spy .NET";
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// cmTrayIcon
			// 
			this.cmTrayIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTrayRestore,
            this.mnuTrayClear,
            this.toolStripSeparator5,
            this.mnuTrayExit});
			this.cmTrayIcon.Name = "cmTrayIcon";
			this.cmTrayIcon.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.cmTrayIcon.Size = new System.Drawing.Size(124, 76);
			// 
			// mnuTrayRestore
			// 
			this.mnuTrayRestore.Name = "mnuTrayRestore";
			this.mnuTrayRestore.Size = new System.Drawing.Size(123, 22);
			this.mnuTrayRestore.Text = "Restore";
			this.mnuTrayRestore.Click += new System.EventHandler(this.mnuTrayRestore_Click);
			// 
			// mnuTrayClear
			// 
			this.mnuTrayClear.Name = "mnuTrayClear";
			this.mnuTrayClear.Size = new System.Drawing.Size(123, 22);
			this.mnuTrayClear.Text = "Clear";
			this.mnuTrayClear.Click += new System.EventHandler(this.mnuClear_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(120, 6);
			// 
			// mnuTrayExit
			// 
			this.mnuTrayExit.Name = "mnuTrayExit";
			this.mnuTrayExit.Size = new System.Drawing.Size(123, 22);
			this.mnuTrayExit.Text = "Exit";
			this.mnuTrayExit.Click += new System.EventHandler(this.mnuTrayExit_Click);
			// 
			// cbRefresh
			// 
			this.cbRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbRefresh.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRefresh.DropDownWidth = 120;
			this.cbRefresh.FormattingEnabled = true;
			this.cbRefresh.Items.AddRange(new object[] {
            "Auto",
            "Manual",
            "Timer",
            "Max count"});
			this.cbRefresh.Location = new System.Drawing.Point(52, 11);
			this.cbRefresh.Name = "cbRefresh";
			this.cbRefresh.Size = new System.Drawing.Size(69, 21);
			this.cbRefresh.TabIndex = 7;
			this.cbRefresh.SelectedIndexChanged += new System.EventHandler(this.cbRefresh_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.Color.Blue;
			this.label3.Location = new System.Drawing.Point(8, 11);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 21);
			this.label3.TabIndex = 8;
			this.label3.Text = "Refresh";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nudRefreshTime
			// 
			this.nudRefreshTime.Location = new System.Drawing.Point(7, 44);
            this.nudRefreshTime.Maximum = new decimal(new int[] {
            60000,
            0,
            0,
            0});
            this.nudRefreshTime.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.nudRefreshTime.Name = "nudRefreshTime";
			this.nudRefreshTime.Size = new System.Drawing.Size(53, 21);
			this.nudRefreshTime.TabIndex = 9;
            this.nudRefreshTime.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.nudRefreshTime.ValueChanged += new System.EventHandler(this.NudRefreshTime_ValueChanged);
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.Color.Blue;
			this.label4.Location = new System.Drawing.Point(68, 42);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(21, 21);
			this.label4.TabIndex = 10;
			this.label4.Text = "ms";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkScrollToEnd
			// 
			this.chkScrollToEnd.AutoSize = true;
			this.chkScrollToEnd.ForeColor = System.Drawing.Color.Blue;
			this.chkScrollToEnd.Location = new System.Drawing.Point(14, 108);
			this.chkScrollToEnd.Name = "chkScrollToEnd";
			this.chkScrollToEnd.Size = new System.Drawing.Size(97, 17);
			this.chkScrollToEnd.TabIndex = 11;
			this.chkScrollToEnd.Text = "Auto scroll end";
			this.chkScrollToEnd.UseVisualStyleBackColor = true;
			this.chkScrollToEnd.CheckedChanged += new System.EventHandler(this.chkScrollToEnd_CheckedChanged);
			// 
			// nudRefreshMaxCount
			// 
			this.nudRefreshMaxCount.Location = new System.Drawing.Point(7, 74);
            this.nudRefreshMaxCount.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudRefreshMaxCount.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudRefreshMaxCount.Name = "nudRefreshMaxCount";
			this.nudRefreshMaxCount.Size = new System.Drawing.Size(53, 21);
			this.nudRefreshMaxCount.TabIndex = 12;
            this.nudRefreshMaxCount.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudRefreshMaxCount.ValueChanged += new System.EventHandler(this.nudRefreshMaxCount_ValueChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.Color.Blue;
			this.label1.Location = new System.Drawing.Point(60, 79);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(69, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = "Conn. / Req.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlMain
			// 
			this.pnlMain.BackColor = System.Drawing.SystemColors.Control;
			this.pnlMain.Controls.Add(this.FreLogFile);
			this.pnlMain.Controls.Add(this.FreCompare);
			this.pnlMain.Controls.Add(this.FreMessages);
			this.pnlMain.Controls.Add(this.FreTriggers);
			this.pnlMain.Controls.Add(this.tcInspectorSessions);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Padding = new System.Windows.Forms.Padding(4);
			this.pnlMain.Size = new System.Drawing.Size(548, 421);
			this.pnlMain.TabIndex = 5;
			// 
			// FreLogFile
			// 
			this.FreLogFile.Location = new System.Drawing.Point(292, 46);
			this.FreLogFile.Name = "FreLogFile";
			this.FreLogFile.Size = new System.Drawing.Size(484, 252);
			this.FreLogFile.TabIndex = 8;
			// 
			// FreCompare
			// 
			this.FreCompare.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FreCompare.Location = new System.Drawing.Point(27, 144);
			this.FreCompare.Name = "FreCompare";
			this.FreCompare.Size = new System.Drawing.Size(200, 185);
			this.FreCompare.TabIndex = 7;
			// 
			// FreMessages
			// 
			this.FreMessages.Location = new System.Drawing.Point(264, 84);
			this.FreMessages.Name = "FreMessages";
			this.FreMessages.Size = new System.Drawing.Size(150, 150);
			this.FreMessages.TabIndex = 3;
			this.FreMessages.Visible = false;
			// 
			// FreTriggers
			// 
			this.FreTriggers.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FreTriggers.Location = new System.Drawing.Point(60, 170);
			this.FreTriggers.Name = "FreTriggers";
			this.FreTriggers.Size = new System.Drawing.Size(405, 227);
			this.FreTriggers.TabIndex = 2;
			this.FreTriggers.Visible = false;
			// 
			// tcInspectorSessions
			// 
			this.tcInspectorSessions.Location = new System.Drawing.Point(4, 4);
			this.tcInspectorSessions.Name = "tcInspectorSessions";
			this.tcInspectorSessions.SelectedIndex = 0;
			this.tcInspectorSessions.Size = new System.Drawing.Size(223, 128);
			this.tcInspectorSessions.TabIndex = 6;
			// 
			// pnlExplorerBar
			// 
			this.pnlExplorerBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(223)))), ((int)(((byte)(247)))));
			this.pnlExplorerBar.Controls.Add(this.pnlInspectorList);
			this.pnlExplorerBar.Controls.Add(this.panel2);
			this.pnlExplorerBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlExplorerBar.Location = new System.Drawing.Point(4, 4);
			this.pnlExplorerBar.Name = "pnlExplorerBar";
			this.pnlExplorerBar.Size = new System.Drawing.Size(147, 412);
			this.pnlExplorerBar.TabIndex = 9;
			this.pnlExplorerBar.Resize += new System.EventHandler(this.PanelRefresh_Resize);
			this.pnlExplorerBar.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlExplorerBar_Paint);
			// 
			// pnlInspectorList
			// 
			this.pnlInspectorList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlInspectorList.BackColor = System.Drawing.SystemColors.ControlLight;
			this.pnlInspectorList.Controls.Add(this.butTriggers);
			this.pnlInspectorList.Controls.Add(this.butCompare);
			this.pnlInspectorList.Controls.Add(this.butStatistics);
			this.pnlInspectorList.Controls.Add(this.butMessages);
			this.pnlInspectorList.Controls.Add(this.butLogFile);
			this.pnlInspectorList.Controls.Add(this.butInspectors);
			this.pnlInspectorList.Location = new System.Drawing.Point(7, 9);
			this.pnlInspectorList.Name = "pnlInspectorList";
			this.pnlInspectorList.Padding = new System.Windows.Forms.Padding(4);
			this.pnlInspectorList.Size = new System.Drawing.Size(134, 196);
			this.pnlInspectorList.TabIndex = 7;
			this.pnlInspectorList.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlInspectorList_Paint);
			// 
			// butTriggers
			// 
			this.butTriggers.BackColor = System.Drawing.Color.Transparent;
			this.butTriggers.Dock = System.Windows.Forms.DockStyle.Top;
			this.butTriggers.Image = global::Daldevel.TcpSpy.Properties.Resources.Triggers;
			this.butTriggers.LinkText = "Triggers";
			this.butTriggers.Location = new System.Drawing.Point(4, 99);
			this.butTriggers.Name = "butTriggers";
			this.butTriggers.Size = new System.Drawing.Size(126, 19);
			this.butTriggers.TabIndex = 9;
			this.butTriggers.ButtonClick += new System.EventHandler(this.tiTriggers_Click);
			// 
			// butCompare
			// 
			this.butCompare.BackColor = System.Drawing.Color.Transparent;
			this.butCompare.Dock = System.Windows.Forms.DockStyle.Top;
			this.butCompare.Image = global::Daldevel.TcpSpy.Properties.Resources.Compare;
			this.butCompare.LinkText = "Compare";
			this.butCompare.Location = new System.Drawing.Point(4, 80);
			this.butCompare.Name = "butCompare";
			this.butCompare.Size = new System.Drawing.Size(126, 19);
			this.butCompare.TabIndex = 8;
			this.butCompare.ButtonClick += new System.EventHandler(this.tiCompare_Click);
			// 
			// butStatistics
			// 
			this.butStatistics.BackColor = System.Drawing.Color.Transparent;
			this.butStatistics.Dock = System.Windows.Forms.DockStyle.Top;
			this.butStatistics.Image = global::Daldevel.TcpSpy.Properties.Resources.Stats;
			this.butStatistics.LinkText = "Statistics";
			this.butStatistics.Location = new System.Drawing.Point(4, 61);
			this.butStatistics.Name = "butStatistics";
			this.butStatistics.Size = new System.Drawing.Size(126, 19);
			this.butStatistics.TabIndex = 11;
			this.butStatistics.ButtonClick += new System.EventHandler(this.tiStats_Click);
			// 
			// butMessages
			// 
			this.butMessages.BackColor = System.Drawing.Color.Transparent;
			this.butMessages.Dock = System.Windows.Forms.DockStyle.Top;
			this.butMessages.Image = global::Daldevel.TcpSpy.Properties.Resources.Messages;
			this.butMessages.LinkText = "Messages";
			this.butMessages.Location = new System.Drawing.Point(4, 42);
			this.butMessages.Name = "butMessages";
			this.butMessages.Size = new System.Drawing.Size(126, 19);
			this.butMessages.TabIndex = 10;
			this.butMessages.ButtonClick += new System.EventHandler(this.tiMessages_Click);
			// 
			// butLogFile
			// 
			this.butLogFile.BackColor = System.Drawing.Color.Transparent;
			this.butLogFile.Dock = System.Windows.Forms.DockStyle.Top;
			this.butLogFile.Image = global::Daldevel.TcpSpy.Properties.Resources.LogFile;
			this.butLogFile.LinkText = "Log file";
			this.butLogFile.Location = new System.Drawing.Point(4, 23);
			this.butLogFile.Name = "butLogFile";
			this.butLogFile.Size = new System.Drawing.Size(126, 19);
			this.butLogFile.TabIndex = 12;
			this.butLogFile.ButtonClick += new System.EventHandler(this.tiLogFile_Click);
			// 
			// butInspectors
			// 
			this.butInspectors.BackColor = System.Drawing.Color.Transparent;
			this.butInspectors.Dock = System.Windows.Forms.DockStyle.Top;
			this.butInspectors.Image = global::Daldevel.TcpSpy.Properties.Resources.Inspector;
			this.butInspectors.LinkText = "Inspectors";
			this.butInspectors.Location = new System.Drawing.Point(4, 4);
			this.butInspectors.Name = "butInspectors";
			this.butInspectors.Size = new System.Drawing.Size(126, 19);
			this.butInspectors.TabIndex = 13;
			this.butInspectors.ButtonClick += new System.EventHandler(this.tiInspector_Click);
			// 
			// panel2
			// 
			this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel2.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panel2.Controls.Add(this.cbRefresh);
			this.panel2.Controls.Add(this.label3);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.nudRefreshTime);
			this.panel2.Controls.Add(this.nudRefreshMaxCount);
			this.panel2.Controls.Add(this.label4);
			this.panel2.Controls.Add(this.chkScrollToEnd);
			this.panel2.Location = new System.Drawing.Point(7, 216);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(134, 146);
			this.panel2.TabIndex = 6;
			this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlInspectorList_Paint);
			// 
			// scMain
			// 
			this.scMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.scMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.scMain.Location = new System.Drawing.Point(0, 49);
			this.scMain.Name = "scMain";
			// 
			// scMain.Panel1
			// 
			this.scMain.Panel1.Controls.Add(this.pnlExplorerBar);
			this.scMain.Panel1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 5);
			this.scMain.Panel1MinSize = 155;
			// 
			// scMain.Panel2
			// 
			this.scMain.Panel2.Controls.Add(this.pnlMain);
			this.scMain.Size = new System.Drawing.Size(707, 421);
			this.scMain.SplitterDistance = 155;
			this.scMain.TabIndex = 10;
			// 
			// timerMemUsage
			// 
			this.timerMemUsage.Interval = 10000;
			this.timerMemUsage.Tick += new System.EventHandler(this.timerMemUsage_Tick);
			// 
			// bwCheckVersion
			// 
			this.bwCheckVersion.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwCheckVersion_DoWork);
			this.bwCheckVersion.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwCheckVersion_RunWorkerCompleted);
			// 
			// FrmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(707, 496);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.scMain);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.menuStrip);
			this.DoubleBuffered = true;
			this.MainMenuStrip = this.menuStrip;
			this.Name = "FrmMain";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmMain_FormClosed);
			this.SizeChanged += new System.EventHandler(this.FrmMain_Resize);
			this.Resize += new System.EventHandler(this.FrmMain_Resize);
			this.Shown += new System.EventHandler(this.FrmMain_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
			this.Load += new System.EventHandler(this.FrmMain_Load);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.cmTrayIcon.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudRefreshTime)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudRefreshMaxCount)).EndInit();
			this.pnlMain.ResumeLayout(false);
			this.pnlExplorerBar.ResumeLayout(false);
			this.pnlInspectorList.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.scMain.Panel1.ResumeLayout(false);
			this.scMain.Panel2.ResumeLayout(false);
			this.scMain.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private StatusStrip statusStrip;
		private MenuStrip menuStrip;
		private ToolStripMenuItem mnuFile;
		private ToolStripMenuItem mnuExit;
		private ToolStripMenuItem mnuHelp;
		private ToolStrip toolStrip;
		private ToolStripButton butStart;
		private ToolStripButton butStop;
		private ToolStripButton butPause;
		private ToolStripStatusLabel lblStatus;
		private ToolStripStatusLabel lblSource;
		private NotifyIcon notifyIcon;
		private ToolStripButton butClear;
		private ToolStripStatusLabel lblPaused;
		private ToolStripStatusLabel lblInfoDestination;
		private ToolStripMenuItem mnuAbout;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem mnuOptions;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem mnuActions;
		private ToolStripMenuItem mnuStart;
		private ToolStripMenuItem mnuStop;
		private ToolStripMenuItem mnuPause;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem mnuClear;
		private ToolStripMenuItem mnuConnection;
		private ContextMenuStrip cmTrayIcon;
		private ToolStripMenuItem mnuTrayRestore;
		private ToolStripMenuItem mnuTrayExit;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripButton butInsertMarker;
		private ToolStripMenuItem mnuInsertMarker;
		private Panel pnlMain;
		private ToolStripMenuItem mnuView;
		private ToolStripMenuItem mnuExplorerBar;
		private ToolStripMenuItem mnuTrayClear;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem mnuInspectors;
		private ToolStripMenuItem mnuStatistics;
		private ToolStripMenuItem mnuMessages;
		private ToolStripMenuItem mnuTriggers;
		private SplitContainer scMain;
		private ToolStripMenuItem mnuLoadSession;
		private ToolStripMenuItem mnuSaveSession;
		private ToolStripSeparator sepSession4;
		private ToolStripButton butLoadSession;
		private ToolStripButton butSaveSession;
		private ToolStripStatusLabel lblMemUsage;
		private Timer timerMemUsage;
		private FreTriggers FreTriggers;
		private FreMessages FreMessages;
		private ToolStripSeparator sepButSession2;
		private ToolStripButton butRefresh;
		private ComboBox cbRefresh;
		private Label label3;
		private NumericUpDown nudRefreshTime;
		private Label label4;
		private CheckBox chkScrollToEnd;
		private ToolStripMenuItem mnuCheckForNewVersion;
		private ToolStripSeparator toolStripSeparator9;
		private System.ComponentModel.BackgroundWorker bwCheckVersion;
		private TabControl tcInspectorSessions;
		private ToolStripMenuItem mnuCloseSession;
		private ToolStripSeparator sepSession2;
		private ToolStripMenuItem mnuSaveSessionAs;
		private ToolStripButton butCloseSession;
		private ToolStripMenuItem mnuRegisterVersion;
		private ToolStripMenuItem mnuSessionProperties;

		private ToolStripMenuItem mnuRefresh;
		private ToolStripSeparator toolStripSeparator7;
		private FreCompare FreCompare;
		private ToolStripMenuItem mnuCompare;
		private ToolStripStatusLabel imgStatus;
		private ToolStripMenuItem mnuNewSession;
		private ToolStripButton butNewSession;
		private ToolStripSeparator sepButSession1;
		private ToolStripSeparator sepSession3;
		private ToolStripMenuItem mnuMRU;
		private ToolStripMenuItem mnuCloseAll;
		private ToolStripSeparator sepSession1;
		private FreLogFile FreLogFile;
		private ToolStripMenuItem mnuLogFile;
		private ToolStripMenuItem mnuUpgrade;
		private ToolStripStatusLabel lblVersion;
		private ToolStripButton butConnections;
		private ToolStripSeparator toolStripSeparator12;
		private ToolStripSeparator mnuSepInspectorConnectionView;
		private ToolStripMenuItem mnuInspectorConnectionView;
		private ToolStripMenuItem mnuViewAllConnections;
		private ToolStripMenuItem mnuViewActiveConnections;
		private ToolStripMenuItem mnuViewAllRequests;
		private NumericUpDown nudRefreshMaxCount;
		private Label label1;
		private ToolStripSeparator toolStripSeparator14;
		private ToolStripMenuItem mnuCloseAllOpenedConnection;
		private Panel pnlExplorerBar;
		private Panel pnlInspectorList;
		private Panel panel2;
		private ImageLinkButton butCompare;
		private ImageLinkButton butMessages;
		private ImageLinkButton butTriggers;
		private ImageLinkButton butInspectors;
		private ImageLinkButton butLogFile;
		private ImageLinkButton butStatistics;
		private ToolStripMenuItem mnuTools;
		private ToolStripMenuItem mnuClearCache;
		private ToolStripMenuItem mnuClearCookies;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem mnuOpenInternetOptions;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem mnuGarbageCollect;
    }
}
