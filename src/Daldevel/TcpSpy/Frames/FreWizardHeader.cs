/*
 * User control with two auto-sized labels: a bold Tahoma title at the top left and a subtitle
 * below it. Title and SubTitle read and write the label text directly, so callers set the banner
 * text after creating the control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.TcpSpy.Frames
{
    /// <summary>
    /// The banner at the top of a dialog: a bold title and a subtitle below it.
    /// </summary>
    public class FreWizardHeader : UserControl
    {
        private readonly Label lblTitle = new Label();
        private readonly Label lblSubTitle = new Label();

        public FreWizardHeader()
        {
            lblTitle.Font = new Font("Tahoma", 9.75F, FontStyle.Bold);
            lblTitle.Location = new Point(12, 10);
            lblTitle.AutoSize = true;
            // The subtitle starts 12 pixels further right than the title and 24 pixels lower.
            lblSubTitle.Location = new Point(24, 34);
            lblSubTitle.AutoSize = true;
            Controls.Add(lblTitle);
            Controls.Add(lblSubTitle);
        }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        public string SubTitle
        {
            get { return lblSubTitle.Text; }
            set { lblSubTitle.Text = value; }
        }
    }
}
