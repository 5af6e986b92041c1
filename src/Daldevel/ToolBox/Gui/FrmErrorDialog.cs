/*
 * Builds a modal error window in code: a label with the caller's text at the top, a read-only
 * scrolling box with the exception's full text, and an OK button along the bottom. ShowErrorDialog
 * creates, shows and disposes one such form per call. DefaultText and DefaultTitle are static
 * strings held for callers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.ToolBox.Gui
{
    /// <summary>
    /// Modal error box: the message above, the exception details below.
    /// </summary>
    public class FrmErrorDialog : Form
    {
        private static string fDefaultText;
        private static string fDefaultTitle;

        public FrmErrorDialog(Exception aException, string aText, string aTitle)
        {
            Text = aTitle;
            Size = new Size(520, 360);
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = true;

            Label lblText = new Label();
            lblText.Text = aText;
            lblText.Dock = DockStyle.Top;
            lblText.Height = 40;
            lblText.Padding = new Padding(6);

            TextBox txtDetails = new TextBox();
            txtDetails.Multiline = true;
            txtDetails.ReadOnly = true;
            txtDetails.ScrollBars = ScrollBars.Both;
            txtDetails.Dock = DockStyle.Fill;
            // A null exception gives an empty details box. Line feeds become Environment.NewLine
            // so that the multiline box breaks lines at them.
            txtDetails.Text = aException == null ? "" : aException.ToString().Replace("\n", Environment.NewLine);

            Button butOk = new Button();
            butOk.Text = "OK";
            // Clicking OK sets the dialog's result, which closes the modal window.
            butOk.DialogResult = DialogResult.OK;
            Panel pnlButtons = new Panel();
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Height = 36;
            butOk.Dock = DockStyle.Right;
            pnlButtons.Padding = new Padding(6);
            pnlButtons.Controls.Add(butOk);

            // Docking lays out the last-added control first, so the label takes the top and the
            // panel the bottom. The details box, added first, then fills what is left.
            Controls.Add(txtDetails);
            Controls.Add(pnlButtons);
            Controls.Add(lblText);
            // Pressing Enter clicks OK.
            AcceptButton = butOk;
        }

        public static string DefaultText
        {
            get { return fDefaultText; }
            set { fDefaultText = value; }
        }

        public static string DefaultTitle
        {
            get { return fDefaultTitle; }
            set { fDefaultTitle = value; }
        }

        /// <summary>
        /// Shows the box modally on the calling thread; the exception may be null.
        /// </summary>
        public static void ShowErrorDialog(Exception aException, string aText, string aTitle)
        {
            using (FrmErrorDialog lDialog = new FrmErrorDialog(aException, aText, aTitle))
            {
                // ShowDialog blocks until the window is closed. A form shown modally is not
                // disposed on close, so the using block disposes it.
                lDialog.ShowDialog();
            }
        }
    }
}
