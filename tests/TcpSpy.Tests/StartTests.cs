/*
 * Runs the real main window inside the test process. WithMainWindow clears Core's session lists
 * and shows Core.FrmMain, dismissing the connection dialog the window opens at start. It then runs
 * the test body, closes the window and clears Core's cached window by reflection. Call reaches
 * FrmMain's private handlers by name, so tests can raise menu clicks and capture events without
 * real input. The tests check the starting state, opening and closing session tabs, and that Timer
 * refresh mode defers grid updates to the next tick.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Daldevel.TcpSpy;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Forms;
using Daldevel.TcpSpy.Manager;
using Xunit;

namespace TcpSpy.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Shows the main window as the program does, cancelling the connection dialog that it
        /// opens, runs the action and closes the window.
        /// </summary>
        private static void WithMainWindow(Action<FrmMain> aAction)
        {
            // One main window a process: the frames of an earlier one are dropped.
            Core.Sessions.Clear();
            Core.SessionInspectors.Clear();
            Core.SessionStatistics.Clear();
            FrmMain lForm = Core.FrmMain;
            try
            {
                // CloseForms keeps its timer running while Show and twenty DoEvents calls pump
                // messages, so the connection dialog opened at start gets closed. Exactly one form
                // captioned "Connection" must have been closed.
                Assert.Equal(new[] { "Connection" }, TestSupport.CloseForms(f => f is FrmConnection, () =>
                {
                    lForm.Show();
                    for (int i = 0; i < 20; i++)
                        Application.DoEvents();
                }));
                aAction(lForm);
            }
            finally
            {
                // Closing runs under CloseMessageBoxes so any box shown on close is dismissed
                // instead of blocking the test.
                TestSupport.CloseMessageBoxes(lForm.Close);
                // Deleting the option file keeps saved options from carrying over into later
                // tests.
                File.Delete(Core.OptionFileName);
                // Later tests get a main window of their own.
                typeof(Core).GetField("fFrmMain", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            // The closed window must be disposed, not just hidden.
            Assert.True(lForm.IsDisposed);
        }

        private static void Call(FrmMain aForm, string aMethod, params object[] aArguments)
        {
            // NonPublic with Instance finds private methods. The arguments must match one overload
            // by count and type, or InvokeMember throws.
            typeof(FrmMain).InvokeMember(aMethod, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, aForm, aArguments);
        }

        [Fact]
        public void TheMainWindowStartsWithTheMonitoringSessionAndAsksForTheConnection()
        {
            WithMainWindow(lForm =>
            {
                Assert.Equal(Consts.DEFAULT_FORM_TITLE, lForm.Text);
                Assert.Single(Core.Sessions);
                Assert.Same(Core.MonitoringSession, lForm.FreInspectors.CurrentSession);
                Assert.Equal(ServerState.Stopped, Core.ServerState);
                Assert.Equal("Monitoring - detailled requests", lForm.MonitoringTabText);

                // Behind the edition gate: a reopened session gets a tab, and closing it while
                // it holds the focus leaves the monitoring tab.
                TabControl lTabs = TestSupport.Find<TabControl>(lForm, "tcInspectorSessions");
                // LoadSession adds a tab after the monitoring tab, so the new session is at index
                // 1.
                Call(lForm, "LoadSession", new ProfileSession("saved"));
                lTabs.SelectedIndex = 1;
                Application.DoEvents();
                // Moving the focus into the selected tab's controls makes the close happen while
                // that tab holds the focus.
                Assert.True(lTabs.SelectedTab.SelectNextControl(null, true, true, true, false));
                // The click handler takes a sender and event arguments, both passed as null.
                Call(lForm, "mnuCloseSession_Click", null, null);
                Application.DoEvents();
                Assert.Equal(1, lTabs.TabCount);
                Assert.Same(Core.MonitoringSession, lForm.CurrentSession);

                // A modified session whose Save As is cancelled stays open and modified.
                ProfileSession lUnsaved = new ProfileSession("unsaved");
                Call(lForm, "LoadSession", lUnsaved);
                lUnsaved.Modified = true;
                // Closing a modified session opens FrmSession for Save As. CloseForms cancels it,
                // and exactly one such form must have appeared.
                Assert.Single(TestSupport.CloseForms(f => f is FrmSession, () => Call(lForm, "CloseSession", lUnsaved)));
                Assert.Equal(2, lTabs.TabCount);
                Assert.True(lUnsaved.Modified);
                lUnsaved.Modified = false;
                // Once the session is no longer modified it closes without a prompt and its tab
                // goes away.
                Call(lForm, "CloseSession", lUnsaved);
                Assert.Equal(1, lTabs.TabCount);
            });
        }

        [Fact]
        public void TimerRefreshShowsWhatWasCapturedAtTheNextTick()
        {
            WithMainWindow(lForm =>
            {
                // Setting the combo text switches the refresh mode to Timer, here with a 200 ms
                // interval.
                TestSupport.Find<ComboBox>(lForm, "cbRefresh").Text = "Timer";
                TestSupport.Find<NumericUpDown>(lForm, "nudRefreshTime").Value = 200;
                DataGridView lGrid = TestSupport.Find<DataGridView>(lForm.FreInspectors, "dvConnectionView");
                int lRows = lGrid.Rows.Count;

                // One request and its response, handed to FrmMain as the capture raises them.
                Guid lId = Guid.NewGuid();
                DateTime lStart = DateTime.Now;
                byte[] lRequest = Encoding.ASCII.GetBytes("GET /timer HTTP/1.1\r\nHost: local\r\n\r\n");
                byte[] lResponse = Encoding.ASCII.GetBytes(TestSupport.Response("text/plain", "tick"));
                // These are the handlers FrmMain attaches to the capture events, called with a
                // null sender.
                Call(lForm, "InvokeLogConnectionOpenned", null, new ConnectionStatusEventArgs("127.0.0.1:5000", lId, Guid.Empty, 0, 0, lStart, lStart));
                Call(lForm, "InvokeLogConnectionStatusChanged", null, new ReceivedDataEventArgs("127.0.0.1:5000", lId, lRequest.Length, 0, lStart, lRequest));
                Call(lForm, "InvokeLogConnectionStatusChanged", null, new SentDataEventArgs("127.0.0.1:5000", lId, lRequest.Length, lResponse.Length, lStart, lResponse));
                Call(lForm, "InvokeConnectionClosed", null, new ConnectionStatusEventArgs("127.0.0.1:5000", lId, Guid.Empty, lRequest.Length, lResponse.Length, lStart, DateTime.Now));
                Assert.Single(Core.MonitoringSession.Requests);
                // The session already holds the request, but the grid has not changed yet because
                // the timer has not ticked.
                Assert.Equal(lRows, lGrid.Rows.Count);

                Stopwatch lWatch = Stopwatch.StartNew();
                // Messages are pumped for up to three seconds so the refresh timer can fire and
                // add the row.
                while (lGrid.Rows.Count == lRows && lWatch.ElapsedMilliseconds < 3000)
                    Application.DoEvents();
                Assert.Equal(lRows + 1, lGrid.Rows.Count);
            });
        }
    }
}
