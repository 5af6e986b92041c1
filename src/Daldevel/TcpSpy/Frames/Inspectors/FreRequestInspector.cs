/*
 * Lists the requests of the selected connection in a grid. The grid's column layout is loaded from
 * the options and saved back to them.
 */
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// The requests of the selected connection, in a grid.
    /// </summary>
    public class FreRequestInspector : FreBaseInspector
    {
        private DataGridView dvRequests;

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            dvRequests = new DataGridView();
            dvRequests.Dock = DockStyle.Fill;
            GuiHelper.InitializeDataGridView(dvRequests);
            Controls.Add(dvRequests);
        }

        public override void LoadConnectionView(ConnectionView aConnectionView)
        {
            base.LoadConnectionView(aConnectionView);
            // A null row empties the grid. ToArray hands the grid an array, so requests added
            // later show only when the row is loaded again.
            dvRequests.DataSource = aConnectionView == null ? null : aConnectionView.Requests.ToArray();
        }

        public override void LoadOptions()
        {
            // Applies the stored column settings. SaveOptions writes them back from the same grid.
            GuiHelper.InitializeConnectionViewDataGrid(dvRequests, Core.Options.RequestDetailsDataGridInfos);
        }

        public override void SaveOptions()
        {
            Core.Options.RequestDetailsDataGridInfos.SaveFromGrid(dvRequests);
        }
    }
}
