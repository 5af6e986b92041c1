using System.IO;
using System.Linq;
using System.Reflection;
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
        [Fact]
        public void TheMainWindowStartsWithTheMonitoringSessionAndAsksForTheConnection()
        {
            Core.Sessions.Clear();
            FrmMain lForm = Core.FrmMain;
            try
            {
                // Shown opens the connection dialog, which the test cancels.
                Assert.Equal(new[] { "Connection" }, TestSupport.CloseForms(f => f is FrmConnection, () =>
                {
                    lForm.Show();
                    for (int i = 0; i < 20; i++)
                        Application.DoEvents();
                }));
                Assert.Equal(Consts.DEFAULT_FORM_TITLE, lForm.Text);
                Assert.Single(Core.Sessions);
                Assert.Same(Core.MonitoringSession, lForm.FreInspectors.CurrentSession);
                Assert.Equal(ServerState.Stopped, Core.ServerState);
                Assert.Equal("Monitoring - detailled requests", lForm.MonitoringTabText);

                // Behind the edition gate: a reopened session gets a tab, and closing it while
                // it holds the focus leaves the monitoring tab.
                TabControl lTabs = TestSupport.Find<TabControl>(lForm, "tcInspectorSessions");
                typeof(FrmMain).GetMethod("LoadSession", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(ProfileSession) }, null)
                    .Invoke(lForm, new object[] { new ProfileSession("saved") });
                lTabs.SelectedIndex = 1;
                Application.DoEvents();
                Assert.True(lTabs.SelectedTab.SelectNextControl(null, true, true, true, false));
                typeof(FrmMain).GetMethod("mnuCloseSession_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lForm, new object[] { null, null });
                Application.DoEvents();
                Assert.Equal(1, lTabs.TabCount);
                Assert.Same(Core.MonitoringSession, lForm.CurrentSession);
            }
            finally
            {
                TestSupport.CloseMessageBoxes(lForm.Close);
                File.Delete(Core.OptionFileName);
                // Later tests get a main window of their own.
                typeof(Core).GetField("fFrmMain", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            Assert.True(lForm.IsDisposed);
        }
    }
}
