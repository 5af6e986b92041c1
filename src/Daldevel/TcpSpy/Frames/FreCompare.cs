/*
 * Lets the user pick two open sessions and a grouping, then compares their statistics in five tab
 * grids. The tabs show calls, duration, bytes in, bytes out or all of these; a summary grid shows
 * the totals of both sessions. A change in any of the three combos recomputes through
 * CompareSessions. SetControlStates hides the frame outside the Compare view; inside it, the
 * session combos are refilled from Core.Sessions. Column layouts are loaded from and saved to
 * Core.Options per grid, in the same order as the tabs.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Daldevel.Private.Business;
using Daldevel.Private.Business.Options;
using Daldevel.Private.Frames;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames
{
    /// <summary>
    /// The Compare view: two sessions chosen from the open ones, compared row by row on their
    /// statistics by web method, content type or URL, with their totals in a summary grid.
    /// </summary>
    public class FreCompare : FreBase
    {
        private ComboBox cbSession1;
        private ComboBox cbSession2;
        private ComboBox cbCompareBy;
        private DataGridView dvSummary;
        private TabControl tcCompare;
        /// <summary>
        /// The five tab grids in tab order; index i matches GridInfos[i] and the flags given in
        /// LoadOptions.
        /// </summary>
        private readonly List<DataGridView> fGrids = new List<DataGridView>();

        /// <summary>
        /// Setting the grouping to its first item fires CompareSessions, which only clears the
        /// grids while no session is chosen. The Fill tab control is added first and the top panel
        /// last, so the combos sit at the very top, the summary below them and the tabs in the
        /// remaining space.
        /// </summary>
        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            Panel pnlTop = new Panel();
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 32;
            cbSession1 = AddCombo(pnlTop, 8, 200);
            cbSession2 = AddCombo(pnlTop, 216, 200);
            cbCompareBy = AddCombo(pnlTop, 424, 120);
            cbCompareBy.Items.AddRange(new object[] { "Web method", "Content type", "Url" });
            dvSummary = new DataGridView();
            dvSummary.Dock = DockStyle.Top;
            dvSummary.Height = 130;
            GuiHelper.InitializeDataGridView(dvSummary);
            tcCompare = new TabControl();
            tcCompare.Dock = DockStyle.Fill;
            foreach (string lTitle in new string[] { "Calls", "Duration", "Bytes in", "Bytes out", "All" })
            {
                DataGridView lGrid = new DataGridView();
                lGrid.Dock = DockStyle.Fill;
                GuiHelper.InitializeDataGridView(lGrid);
                TabPage lPage = new TabPage(lTitle);
                lPage.Controls.Add(lGrid);
                tcCompare.TabPages.Add(lPage);
                fGrids.Add(lGrid);
            }
            cbCompareBy.SelectedIndex = 0;
            Controls.Add(tcCompare);
            Controls.Add(dvSummary);
            Controls.Add(pnlTop);
        }

        /// <summary>
        /// Every combo, the grouping included, reruns the comparison when its selection changes.
        /// </summary>
        private ComboBox AddCombo(Panel aPanel, int aLeft, int aWidth)
        {
            ComboBox lCombo = new ComboBox();
            lCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            lCombo.Location = new Point(aLeft, 5);
            lCombo.Width = aWidth;
            lCombo.SelectedIndexChanged += delegate { CompareSessions(); };
            aPanel.Controls.Add(lCombo);
            return lCombo;
        }

        /// <summary>
        /// Maps the grouping index to a statistic list: 1 gives content types, 2 gives URLs, and
        /// anything else (0, or -1 with nothing selected) gives web methods.
        /// </summary>
        private static SortableBindingList<StatInfo> GetStats(ProfileSession aSession, int aCompareBy)
        {
            if (aCompareBy == 1)
                return aSession.WebContentInfoList;
            if (aCompareBy == 2)
                return aSession.WebUrlInfoList;
            return aSession.WebMethodRequestInfoList;
        }

        /// <summary>
        /// Fills the grids from the two chosen sessions; they stay empty until both are chosen.
        /// </summary>
        private void CompareSessions()
        {
            ProfileSession lSession1 = cbSession1.SelectedItem as ProfileSession;
            ProfileSession lSession2 = cbSession2.SelectedItem as ProfileSession;
            // Until both combos hold a session, all six grids are unbound instead of showing rows
            // from an earlier pair.
            if (lSession1 == null || lSession2 == null)
            {
                dvSummary.DataSource = null;
                foreach (DataGridView lGrid in fGrids)
                    lGrid.DataSource = null;
                return;
            }
            dvSummary.DataSource = CompareSummaryInfo.Compare(lSession1, lSession2);
            // Every tab grid is bound to the same row list; the tabs differ only in the columns
            // that LoadOptions gives each.
            List<CompareInfo> lRows = CompareInfo.Compare(GetStats(lSession1, cbCompareBy.SelectedIndex), GetStats(lSession2, cbCompareBy.SelectedIndex));
            foreach (DataGridView lGrid in fGrids)
                lGrid.DataSource = lRows;
        }

        private DataGridColumnInfos[] GridInfos
        {
            get
            {
                return new DataGridColumnInfos[] { Core.Options.CompareCallsDataGridInfos, Core.Options.CompareDurationDataGridInfos,
                    Core.Options.CompareBytesInDataGridInfos, Core.Options.CompareBytesOutDataGridInfos, Core.Options.CompareAllDataGridInfos };
            }
        }

        public override void LoadOptions()
        {
            DataGridColumnInfos[] lInfos = GridInfos;
            // Tab 0 gets only the first flag, tab 1 only the second, and so on. Tab 4 (All) gets
            // all four flags, which matches the tab titles.
            for (int i = 0; i < 5; i++)
                GuiHelper.InitializeCompareDataGrid(fGrids[i], lInfos[i], i == 0 || i == 4, i == 1 || i == 4, i == 2 || i == 4, i == 3 || i == 4);
            GuiHelper.InitializeCompareSummaryDataGrid(dvSummary, Core.Options.CompareSummaryDataGridInfos);
        }

        public override void SaveOptions()
        {
            DataGridColumnInfos[] lInfos = GridInfos;
            for (int i = 0; i < 5; i++)
                lInfos[i].SaveFromGrid(fGrids[i]);
            Core.Options.CompareSummaryDataGridInfos.SaveFromGrid(dvSummary);
        }

        /// <summary>
        /// Shown in the Compare view, where the session lists are filled again from the open
        /// sessions.
        /// </summary>
        public override void SetControlStates()
        {
            Visible = Core.View == UIView.Compare;
            if (Core.View != UIView.Compare)
                return;
            foreach (ComboBox lCombo in new ComboBox[] { cbSession1, cbSession2 })
            {
                // A selection survives the refill only if that session is still open; otherwise
                // the combo is left empty. Clearing and reselecting can fire CompareSessions along
                // the way, and the final call below runs it with both final selections.
                object lSelected = lCombo.SelectedItem;
                lCombo.Items.Clear();
                lCombo.Items.AddRange(Core.Sessions.ToArray());
                if (lSelected != null && Core.Sessions.Contains((ProfileSession)lSelected))
                    lCombo.SelectedItem = lSelected;
            }
            CompareSessions();
        }
    }
}
