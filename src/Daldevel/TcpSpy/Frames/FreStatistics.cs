/*
 * Shows three tabs, for web method, content type and URL. Each tab has a statistics grid above a
 * details grid. Assigning CurrentSession binds that session's three statistic lists. Selecting a
 * statistics row binds its StatInfo's Calls to the details grid of the same tab. The three
 * constants index both grid arrays, and SaveOptions relies on that same order.
 */
using System.Windows.Forms;
using Daldevel.Private.Business.Options;
using Daldevel.Private.Frames;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames
{
    /// <summary>
    /// Statistics of a session by web method, content type and URL; the calls of the selected
    /// statistic show in a grid below it.
    /// </summary>
    public class FreStatistics : FreBase
    {
        private const int WEB_METHOD = 0;
        private const int WEB_CONTENT = 1;
        private const int WEB_URL = 2;

        /// <summary>
        /// Indexed by WEB_METHOD, WEB_CONTENT and WEB_URL and filled by AddTab.
        /// </summary>
        private readonly DataGridView[] fStatGrids = new DataGridView[3];
        private readonly DataGridView[] fDetailGrids = new DataGridView[3];
        private TabControl tcStatistics;
        private ProfileSession fCurrentSession;

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            tcStatistics = new TabControl();
            tcStatistics.Dock = DockStyle.Fill;
            AddTab(WEB_METHOD, "Web methods");
            AddTab(WEB_CONTENT, "Content types");
            AddTab(WEB_URL, "Urls");
            Controls.Add(tcStatistics);
        }

        /// <summary>
        /// aIndex places the two grids in the arrays; the tab order follows the calls in
        /// DoInitializeComponent.
        /// </summary>
        private void AddTab(int aIndex, string aTitle)
        {
            SplitContainer lSplit = new SplitContainer();
            lSplit.Dock = DockStyle.Fill;
            lSplit.Orientation = Orientation.Horizontal;
            DataGridView lStats = new DataGridView();
            DataGridView lDetails = new DataGridView();
            foreach (DataGridView lGrid in new DataGridView[] { lStats, lDetails })
            {
                lGrid.Dock = DockStyle.Fill;
                GuiHelper.InitializeDataGridView(lGrid);
            }
            // Each handler captures its own pair of grids, so a selection only changes the details
            // of its tab. With no current row, or a row that is not a StatInfo, the details grid
            // is unbound.
            lStats.SelectionChanged += delegate
            {
                StatInfo lStatInfo = lStats.CurrentRow == null ? null : lStats.CurrentRow.DataBoundItem as StatInfo;
                lDetails.DataSource = lStatInfo == null ? null : lStatInfo.Calls;
            };
            lSplit.Panel1.Controls.Add(lStats);
            lSplit.Panel2.Controls.Add(lDetails);
            TabPage lPage = new TabPage(aTitle);
            lPage.Controls.Add(lSplit);
            tcStatistics.TabPages.Add(lPage);
            fStatGrids[aIndex] = lStats;
            fDetailGrids[aIndex] = lDetails;
        }

        public ProfileSession CurrentSession
        {
            get { return fCurrentSession; }
            // A null session unbinds all three statistic grids.
            set
            {
                fCurrentSession = value;
                fStatGrids[WEB_METHOD].DataSource = value == null ? null : value.WebMethodRequestInfoList;
                fStatGrids[WEB_CONTENT].DataSource = value == null ? null : value.WebContentInfoList;
                fStatGrids[WEB_URL].DataSource = value == null ? null : value.WebUrlInfoList;
            }
        }

        public void Clear()
        {
            foreach (DataGridView lGrid in fDetailGrids)
                lGrid.DataSource = null;
            // Reassigning the same session rebinds the statistic grids to its current lists after
            // the details have been unbound.
            CurrentSession = fCurrentSession;
        }

        public override void LoadOptions()
        {
            GuiHelper.InitializeStatsDataGrid(fStatGrids[WEB_METHOD], Core.Options.WebMethodDataGridInfos);
            GuiHelper.InitializeStatsDataGrid(fStatGrids[WEB_CONTENT], Core.Options.WebContentDataGridInfos);
            GuiHelper.InitializeStatsDataGrid(fStatGrids[WEB_URL], Core.Options.WebUrlDataGridInfos);
            // Details grids take the connection-view column setup, unlike the statistic grids
            // above.
            GuiHelper.InitializeConnectionViewDataGrid(fDetailGrids[WEB_METHOD], Core.Options.WebMethodDetailsDataGridInfos);
            GuiHelper.InitializeConnectionViewDataGrid(fDetailGrids[WEB_CONTENT], Core.Options.WebContentDetailsDataGridInfos);
            GuiHelper.InitializeConnectionViewDataGrid(fDetailGrids[WEB_URL], Core.Options.WebUrlDetailsDataGridInfos);
        }

        public override void SaveOptions()
        {
            // Entries 0 to 2 are statistic grid layouts and 3 to 5 are details layouts, so entry i
            // + 3 belongs to the details grid of tab i. For example, i = 1 saves the content type
            // grid to entry 1 and its details to entry 4.
            DataGridColumnInfos[] lInfos = new DataGridColumnInfos[] {
                Core.Options.WebMethodDataGridInfos, Core.Options.WebContentDataGridInfos, Core.Options.WebUrlDataGridInfos,
                Core.Options.WebMethodDetailsDataGridInfos, Core.Options.WebContentDetailsDataGridInfos, Core.Options.WebUrlDetailsDataGridInfos };
            for (int i = 0; i < 3; i++)
            {
                lInfos[i].SaveFromGrid(fStatGrids[i]);
                lInfos[i + 3].SaveFromGrid(fDetailGrids[i]);
            }
        }

        /// <summary>
        /// Shown in the Stats view; the totals of each statistic are read again then.
        /// </summary>
        public override void SetControlStates()
        {
            Visible = Core.View == UIView.Stats;
            // Grids are repainted only while the view is shown; hidden frames skip the work.
            if (Core.View == UIView.Stats)
                foreach (DataGridView lGrid in fStatGrids)
                    lGrid.Refresh();
        }
    }
}
