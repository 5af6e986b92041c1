/*
 * Main window of the spy: it starts and stops capture, either through ConnectionManager for the
 * NativeObject profile type or through its own HttpSniffer otherwise. ConnectionManager events
 * reach the form on other call paths and are marshalled with Invoke into Core.MonitoringSession,
 * then pushed to the first tab's inspector frame. Sessions live in two parallel lists,
 * Core.Sessions and the tab pages, and are loaded, saved and closed through the same few helpers.
 * Load subscribes the events and reads options before the first session tab exists, and FormClosed
 * undoes this in reverse. After most state changes SetControlStates is called to bring every menu
 * item, button, label and frame in line with Core.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Daldevel.ToolBox.Component;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Controls;
using Daldevel.TcpSpy.Frames;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;
using Daldevel.TcpSpy.Manager.Web;
using Daldevel.TcpSpy.Properties;
using Daldevel.Utils;

namespace Daldevel.TcpSpy.Forms
{
	public partial class FrmMain : FrmTcpSpyBase
	{
		/// <summary>
		/// One sniffer lives for the form's whole life; mnuStart_Click and mnuStop_Click start and
		/// stop it whenever the profile type is not NativeObject, and mnuStart_Click reads its
		/// Ready flag to decide whether capture began.
		/// </summary>
		public readonly HttpSniffer HttpSniffer = new HttpSniffer();

		public FrmMain()
		{
		}

		#region CheckVersion

		private void bwCheckVersion_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the BackgroundWorker's thread, so the result is handed over through the
			// static fields rather than through e.Result.
			CheckForUpdate();
		}

		private void bwCheckVersion_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Always silent here: a startup check only shows a dialog when a newer version is
			// found.
			AfterCheckForUpdate(true);
		}

		#endregion

		/// <summary>
		/// The texts must match the designer's Items list and the reverse mapping in LoadOptions;
		/// any other text leaves RefreshMode unchanged but still refreshes the controls.
		/// </summary>
		private void cbRefresh_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cbRefresh.Text == "Auto")
			{
				Core.Options.RefreshMode = RefreshMode.Auto;
			}
			else if (cbRefresh.Text == "Manual")
			{
				Core.Options.RefreshMode = RefreshMode.Manual;
			}
			else if (cbRefresh.Text == "Timer")
			{
				Core.Options.RefreshMode = RefreshMode.Timer;
			}
			else if (cbRefresh.Text == "Max count")
			{
				Core.Options.RefreshMode = RefreshMode.Count;
			}

			// Enables nudRefreshTime only for Timer and nudRefreshMaxCount only for Max count.
			SetControlStates();
		}

		/// <summary>
		/// Shared between CheckForUpdate and AfterCheckForUpdate, which must run in that order;
		/// they are static because the worker thread and the UI thread both use them.
		/// </summary>
		private static Version fNewVersion;
		private static Exception fUpdateError;

		private static void CheckForUpdate()
		{
			// Both results are reset first, so a stale version or error from an earlier check
			// never leaks into this one.
			fNewVersion = null;
			fUpdateError = null;
			try
			{
				using (new WaitCursor())
				{
					fNewVersion = UpdateManager.CheckForUpdate();
				}

			}
			catch (Exception ex)
			{
				// Any failure is kept rather than thrown, so the worker never ends with an
				// exception and the manual path can report it.
				fUpdateError = ex;
			}
		}

		/// <summary>
		/// fNewVersion null means no newer version, or a failed check, kept in fUpdateError. At
		/// startup (aSilent true) neither case shows anything.
		/// </summary>
		private static void AfterCheckForUpdate(Boolean aSilent)
		{
			if (fNewVersion == null)
			{
				if (!aSilent && fUpdateError != null)
				{
					MessageBox.Show("Unable to check for a new version: " + fUpdateError.Message, Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.OK,
					                MessageBoxIcon.Error);
				}
				else if (!aSilent)
				{
					MessageBox.Show("Your current version is up to date!", Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.OK,
					                MessageBoxIcon.Asterisk);
				}
				return;
			}
			// Reached whenever a newer version exists, even in silent mode, so a startup check
			// still asks the user.
			if (
				MessageBox.Show(String.Format("A new version ({0}) is available, do you want to \r\ndownload and install the new version?", fNewVersion),
				                Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				using (new WaitCursor())
				{
					// Download, unzip, save options and start the update run in this order inside
					// one wait cursor; options are written before StartUpdate, the last step.
					UpdateManager.DownloadUpdate();
					UpdateManager.UnzipUpdate();
					Core.SaveOptions();
					UpdateManager.StartUpdate();
				}
			}
		}

#region Event handlers

		private void chkScrollToEnd_CheckedChanged(object sender, EventArgs e)
		{
			Core.Options.ScrollToEnd = chkScrollToEnd.Checked;
		}

		private void CloseSession(ProfileSession aProfileSession)
		{
			// The session that receives live traffic can never be closed.
			if (aProfileSession == Core.MonitoringSession)
			{
				return;
			}
			// A modified session whose saving is cancelled stays open.
			if (aProfileSession.Modified && !SaveSession(aProfileSession))
			{
				return;
			}			
			// Only after a confirmed save, or for an unmodified session, is the session handed to
			// Core and its tab looked up by the Tag set in LoadSession.
			Core.CloseSession(aProfileSession);
			TabPage _mySession = null;
			for (int i = 0; i < tcInspectorSessions.TabPages.Count; i ++)
			{
				if (tcInspectorSessions.TabPages[i].Tag == aProfileSession)
				{
					_mySession = tcInspectorSessions.TabPages[i];
					break;
				}
			}
			if (_mySession != null)
			{
				// Mono's TabControl fails when the selected last page is removed.
				tcInspectorSessions.SelectedIndex = 0;
				tcInspectorSessions.TabPages.Remove(_mySession);
			}
		}

		private void FrmMain_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Unsubscribing first keeps later connection events from calling Invoke on this form
			// while it is going away.
			ConnectionManager.LogMessage -= InvokeLogMessage;
			ConnectionManager.ConnectionClosed -= InvokeConnectionClosed;
			ConnectionManager.ConnectionOpened -= InvokeLogConnectionOpenned;
			ConnectionManager.ConnectionStatusChanged -= InvokeLogConnectionStatusChanged;
			ConnectionManager.UnableToConnect -= InvokeUnableToConnect;

			// Close all sessions
			mnuCloseAll.PerformClick();

			// Options are saved after the other sessions are closed, so window and frame settings
			// are written once, at the end.
			SaveOptions();

			if (Core.ServerState != ServerState.Stopped)
			{
				// Called directly: the Stop button is disabled while the spy is paused.
				mnuStop_Click(null, null);
			}
		}

		private void FrmMain_Load(object sender, EventArgs e)
		{
			// Subscriptions come before LoadOptions, and both come before the first session tab,
			// so every handler below may run once the form is loaded.
			ConnectionManager.LogMessage += InvokeLogMessage;
			ConnectionManager.ConnectionClosed += InvokeConnectionClosed;
			ConnectionManager.ConnectionOpened += InvokeLogConnectionOpenned;
			ConnectionManager.ConnectionStatusChanged += InvokeLogConnectionStatusChanged;
			ConnectionManager.UnableToConnect += InvokeUnableToConnect;
			
			LoadOptions();

			// Called directly to show memory usage at once and, when enabled, start the 10 second
			// timer.
			timerMemUsage_Tick(null, null);
			// The first tab loaded becomes tab 0, whose frames receive live traffic (see
			// LoadSession).
			LoadSession(new ProfileSession(""));
			SetMonitorName();

			// Outside the Pro version the explorer links for triggers, compare and statistics are
			// hidden; SetControlStates hides the matching menu items.
			if (Core.Version != VersionType.Pro)
			{
				butTriggers.Visible = false;
				butCompare.Visible = false;
				butStatistics.Visible = false;
			}

			lblVersion.Text = Application.ProductVersion;

			SetControlStates();
		}

		private void InvokeUnableToConnect(Object sender, WriteMessageEventArgs e)
		{
			// The message goes both to the Messages frame and to a modal box.
			LogMessage(e.Message);
			MessageBox.Show(e.Message, Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.OK,
				MessageBoxIcon.Hand);
		}

		private void FrmMain_Resize(object sender, EventArgs e)
		{
			// Wired to both Resize and SizeChanged; HideApplication only acts in the Pro version,
			// so other versions simply minimize.
			if (WindowState == FormWindowState.Minimized)
			{
				HideApplication();
			}
		}

		private void FrmMain_Shown(object sender, EventArgs e)
		{
			if (Core.Version == VersionType.Pro)
			{
				// CheckRegistration is called again after RegisterVersion so the trial test reads
				// the state that registration left.
				Core.CheckRegistration();
				if (!Core.IsTrial && !Core.IsRegistered)
				{
					// "Invalid key" appears only when both a name and a serial are stored yet
					// registration failed; with nothing stored, the register dialog opens without
					// it.
					if(!String.IsNullOrEmpty(Core.Options.RegistrationName) && !String.IsNullOrEmpty(Core.Options.RegistrationSerial))
					{
						MessageBox.Show("Invalid key !", Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
					}
					Core.RegisterVersion(true);
				}
				Core.CheckRegistration();
				if (Core.IsTrial && Core.IsTrialExpired)
				{
					MessageBox.Show("Trial period has expired !", Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
					Core.RegisterVersion(true);
				}
			}
			
			if (Core.Options.CheckForUpdateAtStartup)
			{
				bwCheckVersion.RunWorkerAsync();
			}
			
			// After startup checks, the connection dialog opens so the user can pick a source and
			// destination before starting.
			mnuConnection.PerformClick();
		}

		private void InvokeConnectionClosed(Object sender, ConnectionStatusEventArgs e)
		{
			// Invoke blocks the raising thread until DoConnectionClosed has run on the UI thread,
			// so session updates and grid refreshes happen one at a time there.
			Invoke(new MethodInvoker(delegate { DoConnectionClosed(e); }));
		}

		private static readonly object fLock = new object();
		private void DoConnectionClosed(ConnectionStatusEventArgs e)
		{
			lock (typeof (FrmMain))
			{
				// With connection logging on, a view already in Closed state before this event
				// counts as handled: it is neither logged again nor checked by triggers. With
				// logging off the flag stays false.
				Boolean _requestComplete = false;
				if (ConnectionLogManager.Enabled)
				{
					ConnectionView _connectionView = Core.MonitoringSession.FindConnectionView(e.ConnectionID);
					if (_connectionView != null)
					{
						_requestComplete = _connectionView.Status == ConnectionStatus.Closed;
					}
				}
                // The lookup above must come before this call, which updates the view; a null
                // result means the connection is unknown and nothing is refreshed.
                ConnectionView _closedConnectionView = Core.MonitoringSession.ConnectionClosed(e);
                if (_closedConnectionView == null)
				{
					return;
				}
				if (!_requestComplete)
				{
					ConnectionLogManager.LogConnectionClosed(_closedConnectionView);

					// Trigger balloons only appear while the window is minimized to the tray.
					if (Core.Options.EnableTriggers && WindowState == FormWindowState.Minimized)
					{
						foreach (RequestConnectionView _request in _closedConnectionView.Requests)
						{
							String _reqInfo = "";

							// The request is named by its web method when it has one, else by its
							// URL, else not at all.
							if (!String.IsNullOrEmpty(_request.WebMethodName))
							{
								_reqInfo = String.Format(" ({0})", _request.WebMethodName);
							}
							else if(!String.IsNullOrEmpty(_request.WebUrl))
							{
								_reqInfo = String.Format(" ({0})", _request.WebUrl);
							}
							
							// Each threshold is off at 0, and at most one balloon shows per
							// request, sent bytes first. Example: SentDataTrigger 1000 and a
							// request that sent 1500 bytes gives "Sent 1500 bytes" plus the
							// request name, and the received and duration checks are skipped.
							if (Core.Options.SentDataTrigger > 0 && _request.BytesSent >= Core.Options.SentDataTrigger)
							{
								notifyIcon.ShowBalloonTip(3000,
									 Consts.DEFAULT_FORM_TITLE,
									String.Format("Sent {0} bytes {1}", _request.BytesSent, _reqInfo), ToolTipIcon.Warning);
							}
							else if (Core.Options.ReceivedDataTrigger > 0 && _request.BytesReceived >= Core.Options.ReceivedDataTrigger)
							{
								notifyIcon.ShowBalloonTip(3000,
									 Consts.DEFAULT_FORM_TITLE,
									 String.Format("Received {0} bytes {1}", _request.BytesReceived, _reqInfo), ToolTipIcon.Warning);
							}
							else if (Core.Options.DurationTrigger > 0 && _request.Duration >= Core.Options.DurationTrigger)
							{
								notifyIcon.ShowBalloonTip(3000,
									 Consts.DEFAULT_FORM_TITLE,
									String.Format("Duration {0} ms {1}", _request.Duration, _reqInfo), ToolTipIcon.Warning);
							}
						}
					}
				}
                // A full refresh is needed only when the closed connection is the one shown in
                // detail; otherwise updating the counts is enough.
                if (FreInspectors.CurrentConnectionView != null && FreInspectors.CurrentConnectionView.ConnectionID == _closedConnectionView.ConnectionID)
				{
					FreInspectors.RefreshAll();
				}
				else
                {
					FreInspectors.RefreshCount();
				}
				RefreshGridOnTimer();
			}
		}

		/// <summary>
		/// In Timer mode the grid hears of no list change, so what arrived waits for the next
		/// tick's refresh.
		/// </summary>
		private void RefreshGridOnTimer()
		{
			if (Core.Options.RefreshMode == RefreshMode.Timer)
			{
				FreInspectors.RefreshGrid();
			}
		}

		private void InvokeLogConnectionOpenned(Object sender, ConnectionStatusEventArgs e)
		{
			Invoke(new MethodInvoker(delegate
			                         	{
			                         		lock (fLock)
			                         		{
			                         			// Scrolls only when the session accepted the new
			                         			// connection, that is, returned a view.
			                         			if (Core.MonitoringSession.ConnectionOpenned(e) != null)
			                         			{
			                         				FreInspectors.ScrollToEnd();
			                         			}
			                         			RefreshGridOnTimer();
			                         		}
			                         	}));
		}

		private void InvokeLogConnectionStatusChanged(Object sender, ConnectionStatusEventArgs e)
		{
			Invoke(new MethodInvoker(delegate
			                         	{
			                         		lock (fLock)
			                         		{
			                         			Core.MonitoringSession.ConnectionStatusChanged(e);
			                         			RefreshGridOnTimer();
			                         		}
			                         	}));
		}

		private void InvokeLogMessage(Object sender, WriteMessageEventArgs e)
		{
			// Only the Messages frame is touched, so no lock is taken.
			Invoke(new MethodInvoker(delegate { FreMessages.LogMessage(e.Message); }));
		}

		private void LoadOptions()
		{
			Core.LoadOptions();

			// Restores the window placement, then the explorer bar's visibility and width.
			Core.Options.FrmMainInfo.LoadToForm(this);
			scMain.Panel1Collapsed = !Core.Options.ExplorerBarIsVisible;
			scMain.SplitterDistance = Core.Options.ExplorerWidth;

			if (Core.Options.RefreshMode == RefreshMode.Auto)
			{
				// Setting Text raises SelectedIndexChanged, which writes the mode back and calls
				// SetControlStates before any session tab exists; SetControlStates tolerates that.
				cbRefresh.Text = "Auto";
			}
			else if (Core.Options.RefreshMode == RefreshMode.Manual)
			{
				cbRefresh.Text = "Manual";
			}
			else if (Core.Options.RefreshMode == RefreshMode.Timer)
			{
				cbRefresh.Text = "Timer";
			}
			else if (Core.Options.RefreshMode == RefreshMode.Count)
			{
				cbRefresh.Text = "Max count";
			}

			chkScrollToEnd.Checked = Core.Options.ScrollToEnd;

			// NumericUpDown rejects values outside its range, so stored values must stay within
			// 100 to 60000 ms and 10 to 1000.
			nudRefreshTime.Value = Core.Options.RefreshInterval;
			nudRefreshMaxCount.Value = Core.Options.RefreshMaxCount;

			FreMessages.LoadOptions();
			FreTriggers.LoadOptions();
			FreCompare.LoadOptions();
			FreLogFile.LoadOptions();
			// LoadOptions runs once, from Load, so the MRU handler is attached once.
			Core.Options.MRU.OnOpen += MRU_OnOpen;
			Core.Options.MRU.UpdateControls(mnuMRU);
		}

		private void mnuAbout_Click(object sender, EventArgs e)
		{
			using (FrmAbout _frmAbout = new FrmAbout())
			{
				_frmAbout.ShowDialog();
			}
		}

		private void mnuCheckForNewVersion_Click(object sender, EventArgs e)
		{
			// A manual check is refused while capture is running.
			if (Core.ServerState == ServerState.Started)
			{
				MessageBox.Show("Please stop the profiling before checking the update!", Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk);
				return;
			}

			// Runs on the UI thread, not through the worker, and then reports every outcome
			// because it is not silent.
			CheckForUpdate();

			AfterCheckForUpdate(false);
		}

		private void mnuClear_Click(object sender, EventArgs e)
		{
			// Only the monitoring session is cleared; statistics are reset through the first tab's
			// frame.
			Core.MonitoringSession.Clear();

			FreMessages.Clear();
			FreStatistics.Clear();

            FreInspectors.RefreshAll();
			if (Core.Options.ForceGCOnClear)
			{
				SystemUtils.FlushMemory(true);
				RefreshMemUsage();
			}
			SetControlStates();
			timerMemUsage_Tick(null, EventArgs.Empty);
		}

		private void mnuCloseAll_Click(object sender, EventArgs e)
		{
			// Walks from the last index down to 1, so index 0, the first tab, is never offered,
			// and every other session gets the save prompt from CloseSession.
			for(int i = Core.Sessions.Count - 1; i > 0; i --)
			{
				CloseSession(Core.Sessions[i]);
			}
		}

		private void mnuCloseAllOpenedConnection_Click(object sender, EventArgs e)
		{
			Core.MonitoringSession.CloseAllConnections();
			FreInspectors.RefreshAll();
		}

		private void mnuCloseSession_Click(object sender, EventArgs e)
		{
			CloseSession(CurrentSession);
		}

		private void mnuConnection_Click(object sender, EventArgs e)
		{
			using (FrmConnection _frmConnection = new FrmConnection())
			{
				// Cancel leaves capture and control states untouched; OK restarts capture with the
				// new settings.
				if (_frmConnection.ShowDialog() == DialogResult.Cancel)
					return;
				
				// Called even when already stopped; mnuStop_Click only logs "Spy stopped" if
				// capture was running.
				mnuStop_Click(null, null);
				if (Core.Options.StartImmediatly)
				{
					mnuStart_Click(null, null);
				}
			}

			SetControlStates();
		}

		private void mnuExit_Click(object sender, EventArgs e)
		{
			if (Core.ServerState != ServerState.Stopped)
			{
				// Called directly: the Stop button is disabled while the spy is paused.
				mnuStop_Click(null, null);
			}

			Close();
		}

		private void mnuExplorerBar_Click(object sender, EventArgs e)
		{
			scMain.Panel1Collapsed = !scMain.Panel1Collapsed;
			SetControlStates();
		}

		private void mnuInsertMarker_Click(object sender, EventArgs e)
		{
			FreInspectors.InsertMarker();
		}

		private void mnuLoadSession_Click(object sender, EventArgs e)
		{
			String _fileName = GuiHelper.OpenFile("Session (*.xml)|*.xml|All files (*.*)|*.*");
			if (String.IsNullOrEmpty(_fileName))
			{
				return;
			}

			LoadSession(_fileName);
		}

		private void mnuNewSession_Click(object sender, EventArgs e)
		{
			// Nothing happens while the monitoring session is empty.
			if (Core.MonitoringSession.Connections.Count > 0)
			{
				// Marked modified so that closing its new tab asks to save it.
				Core.MonitoringSession.Modified = true;
				// The filled session moves to a new last tab, and a fresh session takes over tab 0
				// and the frames that receive live traffic.
				LoadSession(Core.MonitoringSession);
				tcInspectorSessions.TabPages[tcInspectorSessions.TabPages.Count - 1].Text = Core.MonitoringSession.Name;
				Core.MonitoringSession = new ProfileSession();
				FreInspectors.CurrentSession = Core.MonitoringSession;
				FreStatistics.CurrentSession = Core.MonitoringSession;
				tcInspectorSessions.TabPages[0].Tag = Core.MonitoringSession;
				SetMonitorName();
				SetControlStates();
			}
		}

		private void mnuOptions_Click(object sender, EventArgs e)
		{
			using (FrmOption _frmOption = new FrmOption())
			{
				_frmOption.ShowDialog();
				SetControlStates();
				timerMemUsage_Tick(null, null);
			}
		}

		private void mnuPause_Click(object sender, EventArgs e)
		{
			// The message reflects the state before the toggle: pausing a running spy logs "Spy
			// paused".
			if (!Core.Paused)
			{
				FreMessages.LogMessage("Spy paused");
			}
			else
			{
				FreMessages.LogMessage("Spy resumed");
			}
			Core.Paused = !Core.Paused;

			// While paused, ServerState stays Started, so SetControlStates disables both Start and
			// Stop and leaves only Pause enabled.
			if (Core.Paused)
			{
				imgStatus.Image = Resources.Pause;
			}
			else
			{
				imgStatus.Image = Resources.Run;
			}

			SetControlStates();
		}

		private void mnuRefresh_Click(object sender, EventArgs e)
		{
			FreInspectors.RefreshAll();
		}

		private void mnuRegisterVersion_Click(object sender, EventArgs e)
		{
			Core.RegisterVersion(false);
		}

		private void mnuSaveSession_Click(object sender, EventArgs e)
		{
			SaveSession(CurrentSession);
			// The tab is renamed even when the save is cancelled; the name is then unchanged.
			tcInspectorSessions.SelectedTab.Text = CurrentSession.Name;
		}

		private void mnuSaveSessionAs_Click(object sender, EventArgs e)
		{
			if (SaveSessionAs(CurrentSession))
			{
				tcInspectorSessions.SelectedTab.Text = CurrentSession.Name;
			}
		}

		private void mnuSessionProperties_Click(object sender, EventArgs e)
		{
			using (FrmSession _frmSession = new FrmSession(CurrentSession, true))
			{
				if (_frmSession.ShowDialog() == DialogResult.OK)
				{
					// Any confirmed edit marks the session modified, so it is saved or prompted
					// for later.
					CurrentSession.Modified = true;
					tcInspectorSessions.SelectedTab.Text = CurrentSession.Name;
				}
			}
		}

		private void mnuStart_Click(object sender, EventArgs e)
		{

			if (Core.Options.ProfileType == ProfileType.NativeObject)
			{
				// Ouverture des connections
				ConnectionManager.Start();
			}
			else
			{
				// Ouverture des captures
				FreInspectors.InspectorConnectionView = InspectorConnection.DetailledRequest;
				HttpSniffer.Start();

				if (HttpSniffer.Ready)
				{
					FreMessages.LogMessage("Spy started");
				}
				else
				{
					FreMessages.LogMessage("Unable to start the engine, check for other instance!");
					MessageBox.Show("Unable to start the spy", Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.OK,
					                MessageBoxIcon.Exclamation);
					// On failure ServerState and the status image stay as they were.
					return;
				}
			}

			// In the native path this is the only success check; if ConnectionManager is not
			// ready, nothing changes here.
			if (ConnectionManager.Ready || HttpSniffer.Ready)
			{
				// The monitoring session is renamed to the start time, giving each capture its own
				// label.
				SetMonitorName();
				Core.ServerState = ServerState.Started;

				imgStatus.Image = Resources.Run;
			}
		}

		private void mnuStop_Click(object sender, EventArgs e)
		{
			if (Core.Options.ProfileType == ProfileType.NativeObject)
			{
				ConnectionManager.Stop();
			}
			else
			{
				HttpSniffer.Stop();
				if(Core.ServerState != ServerState.Stopped)
					FreMessages.LogMessage("Spy stopped");
			}
			// Always marked stopped, whatever state it was in.
			Core.ServerState = ServerState.Stopped;

			imgStatus.Image = Resources.Stop;
		}

		private void mnuTrayExit_Click(object sender, EventArgs e)
		{
			// Goes through the Exit item so stopping and closing follow one path.
			mnuExit.PerformClick();
		}

		private void mnuTrayRestore_Click(object sender, EventArgs e)
		{
			RestoreApplication();
		}

#endregion Event handlers

		private void HideApplication()
		{
			// Tray hiding exists only in the Pro version, where the notify icon offers Restore,
			// Clear and Exit.
			if (Core.Version == VersionType.Pro)
			{
				Visible = false;
				notifyIcon.Visible = true;
			}
		}

		private void RestoreApplication()
		{
			Visible = true;
			notifyIcon.Visible = false;
			WindowState = FormWindowState.Normal;
			Visible = true;
		}

		private void mnuViewActiveConnections_Click(object sender, EventArgs e)
		{
			FreInspectors.InspectorConnectionView = InspectorConnection.ActiveConnection;
			SetControlStates();
		}

		private void mnuViewAllConnections_Click(object sender, EventArgs e)
		{
			FreInspectors.InspectorConnectionView = InspectorConnection.AllConnection;
			SetControlStates();
		}

		private void mnuViewAllRequests_Click(object sender, EventArgs e)
		{
			FreInspectors.InspectorConnectionView = InspectorConnection.DetailledRequest;
			SetControlStates();
		}

		private void mnuUpgrade_Click(object sender, EventArgs e)
		{
			Process.Start("http://store.kagi.com/cgi-bin/store.cgi?storeID=STORE_ID_PLACEHOLDER&&");
		}

		private void MRU_OnOpen(object sender, EventArgs e)
		{
			ToolStripMenuItem _item = sender as ToolStripMenuItem;
			if(_item != null)
			{
				// The MRU item's text is the session's file path.
				LoadSession(_item.Text);
			}
		}

		private void notifyIcon_DoubleClick(object sender, EventArgs e)
		{
			RestoreApplication();
		}

		private void NudRefreshTime_ValueChanged(object sender, EventArgs e)
		{
			Core.Options.RefreshInterval = (Int32) nudRefreshTime.Value;
		}

		private void nudRefreshMaxCount_ValueChanged(object sender, EventArgs e)
		{
			Core.Options.RefreshMaxCount = (Int32)nudRefreshMaxCount.Value;
		}

		private void SaveOptions()
		{
			Core.Options.FrmMainInfo.SaveFromForm(this);
			Core.Options.ExplorerBarIsVisible = !scMain.Panel1Collapsed;
			Core.Options.ExplorerWidth = scMain.SplitterDistance;

			FreInspectors.SaveOptions();
			FreStatistics.SaveOptions();
			FreMessages.SaveOptions();
			FreTriggers.SaveOptions();
			FreCompare.SaveOptions();
			FreLogFile.SaveOptions();

			Core.SaveOptions();
		}

		private void LoadSession(String aFileName)
		{
			ProfileSession _profileSession = (ProfileSession)SerializationUtils.LoadObjectFromFile(aFileName, typeof(ProfileSession));
			// The path is kept on the session so that a later plain Save writes back to the same
			// file without a dialog.
			_profileSession.FileName = aFileName;
			// Records the file in the recent list before the session is shown.
			Core.Options.MRU.OpenFile(aFileName);
			LoadSession(_profileSession);
		}

		private void LoadSession(ProfileSession aProfileSession)
		{
			if (aProfileSession == null)
			{
				return;
			}
			tcInspectorSessions.SuspendLayout();
			try
			{
				// Core.Sessions and the tab pages grow together, so tab index i matches
				// Core.Sessions[i]; CurrentSession depends on this.
				Core.Sessions.Add(aProfileSession);
				TabPage _newSession = new TabPage(aProfileSession.Name);
				_newSession.Tag = aProfileSession;
				// Each tab has its own inspector and statistics frames, both filling the page and
				// hidden at first; they are registered with Core so SetControlStates reaches every
				// one.
				FreInspectors _freInspectors = new FreInspectors();
				FreStatistics _freStatistics = new FreStatistics();
				_freInspectors.Dock = DockStyle.Fill;
				_freInspectors.Visible = false;
				_freStatistics.Dock = DockStyle.Fill;
				_freStatistics.Visible = false;
				_newSession.Controls.Add(_freInspectors);
				_newSession.Controls.Add(_freStatistics);
				_freInspectors.LoadOptions();
				_freInspectors.CurrentSession = aProfileSession;
				Core.SessionInspectors.Add(_freInspectors);
				_freStatistics.LoadOptions();
				_freStatistics.CurrentSession = aProfileSession;
				Core.SessionStatistics.Add(_freStatistics);
				// Checked before the tab is added, so only the first tab's frames become
				// fFreInspectors and fFreStatistics, the frames that live traffic and the Edit
				// actions use.
				if (tcInspectorSessions.TabPages.Count == 0)
				{
					fFreInspectors = _freInspectors;
					fFreStatistics = _freStatistics;
				}
				tcInspectorSessions.TabPages.Add(_newSession);
			}
			finally
			{
				tcInspectorSessions.ResumeLayout();
			}
			SetControlStates();
		}

		private void RefreshMemUsage()
		{
			// The timer is off unless the option is on, so turning it off stops the ticks until
			// something calls this again, as mnuOptions_Click does.
			timerMemUsage.Enabled = false;
			if (Core.Options.ShowMemUsage)
			{
				// Shifting by 20 divides by 1,048,576 and drops the remainder: 52,428,800 bytes
				// shows as "50 MB".
				lblMemUsage.Text = (Process.GetCurrentProcess().WorkingSet64 >> 20) + " MB";
				timerMemUsage.Enabled = true;
			}
			else
			{
				lblMemUsage.Text = "";
			}
		}

		private Boolean SaveSession(ProfileSession aProfileSession)
		{
			// With no file name, the Save As dialog runs and then calls back into SaveSession. The
			// method returns false, and the session stays modified, when that dialog is not
			// confirmed.
			if (String.IsNullOrEmpty(aProfileSession.FileName))
			{
				return SaveSessionAs(aProfileSession);
			}
			// Modified is cleared before writing the file.
			aProfileSession.Modified = false;
			SerializationUtils.SaveObjectToFile(aProfileSession.FileName, aProfileSession);
			return true;
		}

		private Boolean SaveSessionAs(ProfileSession aProfileSession)
		{
			using (FrmSession _frmSession = new FrmSession(aProfileSession))
			{
				// On OK this calls back into SaveSession; if the dialog left FileName empty, the
				// dialog is shown again.
				if (_frmSession.ShowDialog() == DialogResult.OK)
				{
					return SaveSession(aProfileSession);
				}
			}
			return false;
		}

		private static void SetMonitorName()
		{
			// Uses the current culture's short date and time formats.
			Core.MonitoringSession.Name = (DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
		}

		private void tiCompare_Click(object sender, EventArgs e)
		{
			// Each of these handlers only sets Core.View; the menu checks follow in
			// SetControlStates.
			Core.View = UIView.Compare;
		}

		private void tiInspector_Click(object sender, EventArgs e)
		{
			Core.View = UIView.Inspectors;
		}

		private void tiLogFile_Click(object sender, EventArgs e)
		{
			Core.View = UIView.LogFile;
		}

		private void timerMemUsage_Tick(object sender, EventArgs e)
		{
			RefreshMemUsage();
		}

		private void tiStats_Click(object sender, EventArgs e)
		{
			Core.View = UIView.Stats;
		}

		private void tiMessages_Click(object sender, EventArgs e)
		{
			Core.View = UIView.Messages;
		}

		private void tiTriggers_Click(object sender, EventArgs e)
		{
			Core.View = UIView.Triggers;
		}

		/// <summary>
		/// The base initialization runs first, then the designer layout, and only then the tray
		/// icon and docking. The log, messages, triggers and compare frames and the session tabs
		/// all fill pnlMain, stacked on each other, so which one shows depends on visibility alone.
		/// </summary>
		protected override void DoInitializeComponent()
		{
			base.DoInitializeComponent();
			InitializeComponent();
			notifyIcon.Icon = WinFormsUtils.ApplicationIcon;
			FreLogFile.Dock = DockStyle.Fill;
			FreMessages.Dock = DockStyle.Fill;
			FreTriggers.Dock = DockStyle.Fill;
			FreCompare.Dock = DockStyle.Fill;
			tcInspectorSessions.Dock = DockStyle.Fill;
		}

		protected override string FormTitle
		{
			get
			{
				String _title = Consts.DEFAULT_FORM_TITLE;
				if (Core.Version == VersionType.Pro)
				{
					_title += " - Professional Edition";
				}
				return _title;
			}
		}

		public void LogMessage(String aMessage)
		{
			FreMessages.LogMessage(aMessage);
		}

		public void SetControlStates()
		{
			// Native capture shows state, source and destination; HTTP capture shows only "Web
			// site".
			if (Core.Options.ProfileType == ProfileType.NativeObject)
			{
				lblStatus.Text = Core.ServerState.ToString();
				lblSource.Text = String.Format("Source: {0}:{1}", Core.Options.SourceIP, Core.Options.SourcePort);
				lblInfoDestination.Text = String.Format("Destination: {0}:{1}", Core.Options.DestinationIP, Core.Options.DestinationPort);
				lblInfoDestination.Visible = true;
			}
			else
			{
                lblStatus.Text = "";
				lblSource.Text = "Web site";
				lblInfoDestination.Visible = false;
			}

			if(Core.Paused)
			{
				lblPaused.Text = "Paused";
			}
			else
			{
				lblPaused.Text = "";
			}

			// Example: Started and not paused enables Stop and Pause and disables Start; Stopped
			// enables only Start; paused disables Start and Stop.
			butPause.Enabled = Core.Options.ProfileType == ProfileType.NativeObject && Core.ServerState == ServerState.Started;
			butStop.Enabled = !Core.Paused && Core.ServerState != ServerState.Stopped;
			butStart.Enabled = !Core.Paused && Core.ServerState == ServerState.Stopped;

			mnuPause.Enabled = Core.Options.ProfileType == ProfileType.NativeObject && Core.ServerState == ServerState.Started;
			mnuStop.Enabled = !Core.Paused && Core.ServerState != ServerState.Stopped;
			mnuStart.Enabled = !Core.Paused && Core.ServerState == ServerState.Stopped;

			// The connection settings can only change while stopped.
			mnuConnection.Enabled = Core.ServerState == ServerState.Stopped;
			butConnections.Enabled = mnuConnection.Enabled;

			mnuExplorerBar.Checked = !scMain.Panel1Collapsed;

			mnuRegisterVersion.Enabled = Core.Version == VersionType.Pro && !Core.IsRegistered;
			mnuUpgrade.Visible = Core.Version != VersionType.Pro;
			
			// The null checks cover calls made before the first session tab exists, such as from
			// LoadOptions.
			mnuViewActiveConnections.Checked = FreInspectors != null && FreInspectors.InspectorConnectionView == InspectorConnection.ActiveConnection;
			mnuViewAllConnections.Checked = FreInspectors != null && FreInspectors.InspectorConnectionView == InspectorConnection.AllConnection;
			mnuViewAllRequests.Checked = FreInspectors != null && FreInspectors.InspectorConnectionView == InspectorConnection.DetailledRequest;

			// Start and Stop take Ctrl+S in turn, so only the item that can act holds the
			// shortcut at a time.
			if (mnuStop.Enabled)
			{
				mnuStart.ShortcutKeys = Keys.None;
				mnuStop.ShortcutKeys = Keys.Control | Keys.S;
			}
			else
			{
				mnuStop.ShortcutKeys = Keys.None;
				mnuStart.ShortcutKeys = Keys.Control | Keys.S;
			}

			// Views
			mnuInspectors.Checked = Core.View == UIView.Inspectors;
			mnuStatistics.Checked = Core.View == UIView.Stats;
			mnuTriggers.Checked = Core.View == UIView.Triggers;
			mnuMessages.Checked = Core.View == UIView.Messages;
			mnuCompare.Checked = Core.View == UIView.Compare;
			mnuLogFile.Checked = Core.View == UIView.LogFile;

			foreach (FreInspectors _session in Core.SessionInspectors)
			{
				_session.SetControlStates();
			}
			foreach (FreStatistics _session in Core.SessionStatistics)
			{
				_session.SetControlStates();
			}
			
			FreMessages.SetControlStates();
			FreTriggers.SetControlStates();
			FreCompare.SetControlStates();
			FreLogFile.SetControlStates();
			// Inspector and statistics frames live inside the tab pages, so the tab control is
			// shown for both views.
			tcInspectorSessions.Visible = Core.View == UIView.Inspectors || Core.View == UIView.Stats;
			
			nudRefreshTime.Enabled = Core.Options.RefreshMode == RefreshMode.Timer;
			nudRefreshMaxCount.Enabled = Core.Options.RefreshMode == RefreshMode.Count;

			// The &= form can only hide: outside Pro these frames are forced hidden, while in Pro
			// their visibility is left as it is.
			FreTriggers.Visible &= Core.Version == VersionType.Pro;
			mnuTriggers.Visible = Core.Version == VersionType.Pro;
			FreCompare.Visible &= Core.Version == VersionType.Pro;
			mnuCompare.Visible = Core.Version == VersionType.Pro;
			if (FreStatistics != null)
			{
				FreStatistics.Visible &= Core.Version == VersionType.Pro;
			}
			mnuStatistics.Visible = Core.Version == VersionType.Pro;

			butNewSession.Visible = Core.Version == VersionType.Pro;
			butSaveSession.Visible = Core.Version == VersionType.Pro;
			butLoadSession.Visible = Core.Version == VersionType.Pro;

			butCloseSession.Visible = Core.Version == VersionType.Pro;

			mnuCloseAll.Visible = Core.Version == VersionType.Pro;
			mnuNewSession.Visible = Core.Version == VersionType.Pro;
			mnuSaveSession.Visible = Core.Version == VersionType.Pro;
			mnuLoadSession.Visible = Core.Version == VersionType.Pro;
			mnuCloseSession.Visible = Core.Version == VersionType.Pro;
			mnuSessionProperties.Visible = Core.Version == VersionType.Pro;
			mnuSaveSessionAs.Visible = Core.Version == VersionType.Pro;
			mnuMRU.Visible = Core.Version == VersionType.Pro;
			sepSession1.Visible = Core.Version == VersionType.Pro;
			sepSession2.Visible = Core.Version == VersionType.Pro;
			sepSession3.Visible = Core.Version == VersionType.Pro;
			sepSession4.Visible = Core.Version == VersionType.Pro;
			sepButSession1.Visible = Core.Version == VersionType.Pro;
			sepButSession2.Visible = Core.Version == VersionType.Pro;

			mnuSepInspectorConnectionView.Visible = Core.Version == VersionType.Pro;
			mnuInspectorConnectionView.Visible = Core.Version == VersionType.Pro;

			mnuRegisterVersion.Visible = Core.Version == VersionType.Pro;
		}

		public ProfileSession CurrentSession
		{
			get
			{
				// Returns null when no tab is selected; otherwise the index maps into
				// Core.Sessions because LoadSession adds to both in step.
				if (tcInspectorSessions.SelectedIndex < 0)
				{
					return null;
				}
				return Core.Sessions[tcInspectorSessions.SelectedIndex];
			}
		}

		public FreInspectors FreInspectors
		{
			// Always the first tab's inspector frame, set once in LoadSession; null before any
			// session is loaded.
			get { return fFreInspectors; }
		}

		public FreStatistics FreStatistics
		{
			get { return fFreStatistics; }
		}

		public String MonitoringTabText
		{
			get
			{
				// The getter needs at least one tab; the setter quietly does nothing without one.
				return tcInspectorSessions.TabPages[0].Text;
			}
			set
			{
				if (tcInspectorSessions.TabPages.Count == 0)
				{
					return;
				}
				tcInspectorSessions.TabPages[0].Text = value;
			}
		}

		private Frames.FreInspectors fFreInspectors;
		private Frames.FreStatistics fFreStatistics;

		#region UI

		private void pnlInspectorList_Paint(object sender, PaintEventArgs e)
		{
			// Shared by both light panels. Width - 1 and Height - 1 keep the one-pixel border
			// inside, since DrawRectangle covers one pixel more than the given size.
			e.Graphics.DrawRectangle(Pens.DarkGray, new Rectangle(0, 0, (sender as Panel).Width - 1, (sender as Panel).Height - 1));
		}

		private void PanelRefresh_Resize(object sender, EventArgs e)
		{
			(sender as Panel).Refresh();
		}

		private void pnlExplorerBar_Paint(object sender, PaintEventArgs e)
		{
			Color _lightColor = Color.FromArgb(221, 236, 254);
			Color _darkColor = Color.FromArgb(129, 169, 226);
			// A 45 degree gradient from light to dark blue fills the bar, and the border is drawn
			// over it.
			using (LinearGradientBrush _brush = new LinearGradientBrush(pnlExplorerBar.ClientRectangle, _lightColor, _darkColor, 45, true))
				e.Graphics.FillRectangle(_brush, pnlExplorerBar.ClientRectangle);
			e.Graphics.DrawRectangle(Pens.DarkGray, new Rectangle(0, 0, (sender as Panel).Width - 1, (sender as Panel).Height - 1));
		}

		#endregion

		private void mnuOpenInternetOptions_Click(object sender, EventArgs e)
		{
			// The using only releases the Process handle; the Internet Options dialog runs on its
			// own.
			using(Process _process = Process.Start("rundll32.exe", "shell32.dll,Control_RunDLL inetcpl.cpl"))
			{
			
			}
		}

		private void mnuClearCookies_Click(object sender, EventArgs e)
		{
			WinINETCacheHelper.ClearCookies();
		}

		private void mnuClearCache_Click(object sender, EventArgs e)
		{
			WinINETCacheHelper.ClearCacheFiles();
		}

		private void mnuGarbageCollect_Click(object sender, EventArgs e)
		{
			// After forcing a collection the label is refreshed so the lower figure shows at once.
			SystemUtils.FlushMemory(true);
			RefreshMemUsage();
		}

		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only user-initiated closes ask for confirmation, which includes Close() called from
			// Exit; a shutdown or task-manager close does not ask.
			if (e.CloseReason == CloseReason.UserClosing && MessageBox.Show("Do you really want to exit?", Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				e.Cancel = true;
			}
		}
	}
}
