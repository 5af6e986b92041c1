using System.Collections.Generic;
using System.Windows.Forms;

namespace Daldevel.TcpSpy.Helpers
{
    /// <summary>
    /// Hides tab pages, which TabPage.Visible cannot do, by taking them out of the TabControl
    /// and putting them back in their first order.
    /// </summary>
    public class TabControlVisibleHelper
    {
        private readonly TabControl fTabControl;
        private readonly List<TabPage> fPages = new List<TabPage>();
        private readonly Dictionary<TabPage, bool> fVisible = new Dictionary<TabPage, bool>();

        public TabControlVisibleHelper(TabControl aTabControl)
        {
            fTabControl = aTabControl;
            foreach (TabPage lPage in aTabControl.TabPages)
            {
                fPages.Add(lPage);
                fVisible[lPage] = true;
            }
        }

        public bool this[TabPage aPage]
        {
            set { fVisible[aPage] = value; }
        }

        /// <summary>
        /// Shows the visible pages only, in their first order; the selected page stays selected
        /// while it is visible.
        /// </summary>
        public void UpdateControl()
        {
            TabPage lSelected = fTabControl.SelectedTab;
            List<TabPage> lWanted = fPages.FindAll(delegate(TabPage p) { return fVisible[p]; });
            bool lSame = lWanted.Count == fTabControl.TabPages.Count;
            for (int i = 0; lSame && i < lWanted.Count; i++)
                lSame = fTabControl.TabPages[i] == lWanted[i];
            if (lSame)
                return;
            fTabControl.SuspendLayout();
            fTabControl.TabPages.Clear();
            fTabControl.TabPages.AddRange(lWanted.ToArray());
            if (lSelected != null && lWanted.Contains(lSelected))
                fTabControl.SelectedTab = lSelected;
            fTabControl.ResumeLayout();
        }
    }
}
