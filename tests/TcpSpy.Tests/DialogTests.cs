/*
 * Drives the connection, options, session and trigger editors through their controls, found by
 * name, and checks what ends up in Core.Options or the session. A modal dialog is run with
 * ShowDialog while a WinForms timer, ticking on the same UI thread, types into fields and presses
 * buttons. Each tick stops the timer first and restarts it only when another step follows, so
 * exactly one tick runs per step. Refusals are counted through the list that
 * TestSupport.CloseMessageBoxes returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Forms;
using Daldevel.TcpSpy.Frames;
using Daldevel.TcpSpy.Manager;
using Xunit;

namespace TcpSpy.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Port 70000 lies past 65535, so the first OK must be refused with one message and leave
        /// the dialog open for the second tick to finish.
        /// </summary>
        [Fact]
        public void ConnectionDialogRefusesABadPortAndStoresValidSettings()
        {
            TestSupport.NewMonitoringSession();
            using (FrmConnection lForm = new FrmConnection())
            using (Timer lTimer = new Timer())
            {
                // The dialog is opened as the program opens it. The first tick types a mistake
                // and presses OK; the dialog must still be open for the second tick to mend it.
                List<string> lMessages = null;
                // Starts at the value the dialog should end on, so the check for WebSite fails if
                // the second tick never reads the options.
                ProfileType lTypeAfterMistake = ProfileType.NativeObject;
                Button lOK = TestSupport.Find<Button>(lForm, "butOK");
                lTimer.Interval = 200;
                lTimer.Tick += delegate
                {
                    lTimer.Stop();
                    // A null list marks the first tick, and CloseMessageBoxes sets it, so the next
                    // tick takes the other branch.
                    if (lMessages == null)
                    {
                        TestSupport.Find<RadioButton>(lForm, "rbNative").Checked = true;
                        TestSupport.Find<TextBox>(lForm, "txtSourcePort").Text = "70000";
                        TestSupport.Find<TextBox>(lForm, "txtDestinationPort").Text = "81";
                        // The click runs inside CloseMessageBoxes so the refusal's message box is
                        // closed rather than blocking the tick.
                        lMessages = TestSupport.CloseMessageBoxes(lOK.PerformClick);
                        lTimer.Start();
                        return;
                    }
                    // Read before the valid OK: the refused click must not have stored the native
                    // choice.
                    lTypeAfterMistake = Core.Options.ProfileType;
                    TestSupport.Find<TextBox>(lForm, "txtSourcePort").Text = "9090";
                    lOK.PerformClick();
                };
                lTimer.Start();
                // ShowDialog runs its own message loop, which is where the ticks fire, and returns
                // only after the second tick's OK.
                Assert.Equal(DialogResult.OK, lForm.ShowDialog());
                Assert.Single(lMessages);
                Assert.Equal(ProfileType.WebSite, lTypeAfterMistake);
                Assert.Equal(ProfileType.NativeObject, Core.Options.ProfileType);
                Assert.Equal(9090, Core.Options.SourcePort);
                // Port 81, typed before the mistake, must survive the refused OK and be stored by
                // the valid one.
                Assert.Equal(81, Core.Options.DestinationPort);
            }
        }
    
        [Fact]
        public void OptionsDialogRefusesAnEmptyLogFile()
        {
            TestSupport.NewMonitoringSession();
            // Kept to show that a refused empty name leaves the stored log file as it was.
            string lLogFile = Core.Options.OutputFileName;
            using (FrmOption lForm = new FrmOption())
            using (Timer lTimer = new Timer())
            {
                List<string> lMessages = null;
                lTimer.Interval = 200;
                lTimer.Tick += delegate
                {
                    lTimer.Stop();
                    if (lMessages == null)
                    {
                        TestSupport.Find<TextBox>(lForm, "txtOutputFileName").Text = "";
                        lMessages = TestSupport.CloseMessageBoxes(TestSupport.Find<Button>(lForm, "butOK").PerformClick);
                        lTimer.Start();
                        return;
                    }
                    // Closing without OK is what makes ShowDialog return Cancel.
                    lForm.Close();
                };
                lTimer.Start();
                Assert.Equal(DialogResult.Cancel, lForm.ShowDialog());
                Assert.Single(lMessages);
                Assert.Equal(lLogFile, Core.Options.OutputFileName);
            }
        }

        /// <summary>
        /// The first OK has no file name and gives one message; once a file is typed, OK stores it
        /// and the typed name, which reads back followed by ' *' with Modified set.
        /// </summary>
        [Fact]
        public void SaveAsAsksForTheFileOfTheSession()
        {
            ProfileSession lSession = new ProfileSession("capture");
            lSession.Modified = true;
            using (FrmSession lForm = new FrmSession(lSession))
            {
                // Show rather than ShowDialog, so the test keeps control and presses OK itself.
                lForm.Show();
                Assert.Equal("capture", TestSupport.Find<TextBox>(lForm, "txtName").Text);
                Button lOK = TestSupport.Find<Button>(lForm, "butOK");
                Assert.Single(TestSupport.CloseMessageBoxes(lOK.PerformClick));
                Assert.Null(lSession.FileName);

                TestSupport.Find<TextBox>(lForm, "txtName").Text = "renamed";
                TestSupport.Find<TextBox>(lForm, "txtFileName").Text = "/tmp/capture.xml";
                lOK.PerformClick();
                Assert.Equal("/tmp/capture.xml", lSession.FileName);
                Assert.Equal("renamed *", lSession.Name);
            }
        }

        /// <summary>
        /// Edits write through to Core.Options with no OK to press. Controls are picked by their
        /// order among the frame's direct children: the first and third NumericUpDown set the
        /// sent-data and duration thresholds, and the untouched second leaves received data at 0.
        /// </summary>
        [Fact]
        public void TriggersEditTheThresholdsOfTheOptions()
        {
            TestSupport.NewMonitoringSession();
            FreTriggers lTriggers = new FreTriggers();
            // Loaded first so the controls start from the fresh session's options.
            lTriggers.LoadOptions();
            NumericUpDown[] lValues = lTriggers.Controls.OfType<NumericUpDown>().ToArray();
            lValues[0].Value = 1000;
            lValues[2].Value = 250;
            lTriggers.Controls.OfType<CheckBox>().Single().Checked = true;
            Assert.Equal(1000, Core.Options.SentDataTrigger);
            Assert.Equal(0, Core.Options.ReceivedDataTrigger);
            Assert.Equal(250, Core.Options.DurationTrigger);
            Assert.True(Core.Options.EnableTriggers);
        }
    }
}
