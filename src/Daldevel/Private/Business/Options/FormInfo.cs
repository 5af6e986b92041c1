using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.Private.Business.Options
{
    /// <summary>
    /// Saved bounds and state of a window. Empty until SaveFromForm runs, and then LoadToForm
    /// leaves the form as it is.
    /// </summary>
    public class FormInfo
    {
        private Rectangle fBounds;
        private FormWindowState fWindowState;

        public Rectangle Bounds
        {
            get { return fBounds; }
            set { fBounds = value; }
        }

        public FormWindowState WindowState
        {
            get { return fWindowState; }
            set { fWindowState = value; }
        }

        public void LoadToForm(Form aForm)
        {
            if (fBounds.Width <= 0 || fBounds.Height <= 0)
                return;
            aForm.StartPosition = FormStartPosition.Manual;
            aForm.Bounds = fBounds;
            // A minimized window comes back normal.
            aForm.WindowState = fWindowState == FormWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal;
        }

        public void SaveFromForm(Form aForm)
        {
            fWindowState = aForm.WindowState;
            fBounds = aForm.WindowState == FormWindowState.Normal ? aForm.Bounds : aForm.RestoreBounds;
        }
    }
}
