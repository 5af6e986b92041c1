using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daldevel.Utils;

namespace Daldevel.TcpSpy.Forms
{
    /// <summary>
    /// Base of the program's forms: builds its controls in DoInitializeComponent, then takes the
    /// title, icon and font of the program.
    /// </summary>
    public class FrmTcpSpyBase : Form
    {
        public FrmTcpSpyBase()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;
            Font = new Font("Tahoma", 8.25F);
            DoInitializeComponent();
            Text = FormTitle;
            Icon = WinFormsUtils.ApplicationIcon;
        }

        protected virtual void DoInitializeComponent()
        {
        }

        protected virtual string FormTitle
        {
            get { return Consts.DEFAULT_FORM_TITLE; }
        }
    }
}
