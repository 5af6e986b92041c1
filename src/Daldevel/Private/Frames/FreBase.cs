using System.ComponentModel;
using System.Windows.Forms;

namespace Daldevel.Private.Frames
{
    /// <summary>
    /// Base of the frames: builds its controls in DoInitializeComponent and takes part in the
    /// load, save and refresh of the options and control states.
    /// </summary>
    public class FreBase : UserControl
    {
        public FreBase()
        {
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                DoInitializeComponent();
        }

        protected virtual void DoInitializeComponent()
        {
        }

        public virtual void LoadOptions()
        {
        }

        public virtual void SaveOptions()
        {
        }

        public virtual void SetControlStates()
        {
        }
    }
}
