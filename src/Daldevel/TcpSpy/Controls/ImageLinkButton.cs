/*
 * A clickable icon followed by a text. The picture and the label both forward their clicks to
 * ButtonClick, and the label is underlined while the mouse is over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.TcpSpy.Controls
{
    /// <summary>
    /// A 16-pixel icon followed by a link-styled text; a click on either raises ButtonClick.
    /// </summary>
    public class ImageLinkButton : UserControl
    {
        private readonly PictureBox picImage = new PictureBox();
        private readonly Label lblText = new Label();

        public event EventHandler ButtonClick;

        public ImageLinkButton()
        {
            // This style lets the control accept Color.Transparent as its BackColor.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            picImage.Size = new Size(16, 16);
            picImage.Location = new Point(2, 1);
            picImage.BackColor = Color.Transparent;
            picImage.Cursor = Cursors.Hand;
            lblText.AutoSize = true;
            // The text starts at x = 22: the 2-pixel margin plus the 16-pixel icon plus a 4-pixel
            // gap.
            lblText.Location = new Point(22, 2);
            lblText.BackColor = Color.Transparent;
            lblText.ForeColor = Color.FromArgb(33, 66, 140);
            lblText.Cursor = Cursors.Hand;
            picImage.Click += OnButtonClick;
            lblText.Click += OnButtonClick;
            // An underlined copy of the control's Font is made on each enter; leaving sets the
            // label back to the control's Font.
            lblText.MouseEnter += delegate { lblText.Font = new Font(Font, FontStyle.Underline); };
            lblText.MouseLeave += delegate { lblText.Font = Font; };
            Controls.Add(picImage);
            Controls.Add(lblText);
        }

        public Image Image
        {
            get { return picImage.Image; }
            set { picImage.Image = value; }
        }

        public string LinkText
        {
            get { return lblText.Text; }
            set { lblText.Text = value; }
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            // Handlers get the ImageLinkButton as sender, not the inner PictureBox or Label that
            // was clicked.
            if (ButtonClick != null)
                ButtonClick(this, e);
        }
    }
}
