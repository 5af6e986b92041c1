using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Forms;
using Daldevel.TcpSpy.Manager;
using Xunit;

namespace TcpSpy.Tests
{
    public class DialogTests
    {
        [Fact]
        public void ConnectionDialogRefusesABadPortAndStoresValidSettings()
        {
            TestSupport.NewMonitoringSession();
            using (FrmConnection lForm = new FrmConnection())
            {
                lForm.Show();
                TestSupport.Find<RadioButton>(lForm, "rbNative").Checked = true;
                TestSupport.Find<TextBox>(lForm, "txtSourcePort").Text = "70000";
                TestSupport.Find<TextBox>(lForm, "txtDestinationPort").Text = "81";
                Button lOK = TestSupport.Find<Button>(lForm, "butOK");

                List<string> lMessages = TestSupport.CloseMessageBoxes(lOK.PerformClick);
                Assert.Single(lMessages);
                Assert.Equal(DialogResult.None, lForm.DialogResult);
                Assert.Equal(ProfileType.WebSite, Core.Options.ProfileType);
                Assert.Equal(8080, Core.Options.SourcePort);

                TestSupport.Find<TextBox>(lForm, "txtSourcePort").Text = "9090";
                Assert.Empty(TestSupport.CloseMessageBoxes(lOK.PerformClick));
                Assert.Equal(DialogResult.OK, lForm.DialogResult);
                Assert.Equal(ProfileType.NativeObject, Core.Options.ProfileType);
                Assert.Equal(9090, Core.Options.SourcePort);
                Assert.Equal(81, Core.Options.DestinationPort);
            }
        }
    }
}
