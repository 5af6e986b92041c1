using System.IO;
using System.Windows.Forms;
using Daldevel.Private.Frames;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames
{
    /// <summary>
    /// The Log file view: the file that ConnectionLogManager writes, read again each time the
    /// control states are set while the view is shown.
    /// </summary>
    public class FreLogFile : FreBase
    {
        private Daldevel.Private.Controls.CustomRichTextBox txtLog;

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            txtLog = new Daldevel.Private.Controls.CustomRichTextBox();
            txtLog.Dock = DockStyle.Fill;
            txtLog.ReadOnly = true;
            txtLog.WordWrap = false;
            txtLog.BackColor = Consts.DEFAULT_TEXT_BOX_BACKCOLOR;
            Controls.Add(txtLog);
        }

        public override void SetControlStates()
        {
            Visible = Core.View == UIView.LogFile;
            if (Core.View == UIView.LogFile)
            {
                string lFileName = Core.Options.OutputFileName;
                txtLog.Text = File.Exists(lFileName) ? File.ReadAllText(lFileName) : "";
            }
        }
    }
}
