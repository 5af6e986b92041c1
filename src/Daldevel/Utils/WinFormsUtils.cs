using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.Utils
{
    public static class WinFormsUtils
    {
        /// <summary>
        /// The icon of the running executable.
        /// </summary>
        public static Icon ApplicationIcon
        {
            get { return Icon.ExtractAssociatedIcon(Application.ExecutablePath); }
        }
    }
}
