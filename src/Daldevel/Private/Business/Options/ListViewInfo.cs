/*
 * Records a ListView's view mode and its column widths and puts them back. Widths are matched by
 * column position, not by name.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Daldevel.Private.Business.Options
{
    /// <summary>
    /// Saved view mode and column widths of a ListView.
    /// </summary>
    public class ListViewInfo
    {
        private View fView;
        private List<int> fColumnWidths = new List<int>();

        public View View
        {
            get { return fView; }
            set { fView = value; }
        }

        public List<int> ColumnWidths
        {
            get { return fColumnWidths; }
            set { fColumnWidths = value; }
        }

        public void LoadToListView(ListView aListView)
        {
            aListView.View = fView;
            // Only as many widths as both sides have are applied: 5 saved widths on a 3-column
            // list set 3, and a longer list keeps its extra widths.
            for (int i = 0; i < fColumnWidths.Count && i < aListView.Columns.Count; i++)
                aListView.Columns[i].Width = fColumnWidths[i];
        }

        public void SaveFromListView(ListView aListView)
        {
            fView = aListView.View;
            fColumnWidths.Clear();
            foreach (ColumnHeader lColumn in aListView.Columns)
                fColumnWidths.Add(lColumn.Width);
        }
    }
}
