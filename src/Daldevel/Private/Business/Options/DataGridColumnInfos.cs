/*
 * Records the name, width, display position and visibility of each grid column, and replays them
 * onto a grid rebuilt from a given set of columns. SaveFromGrid fills the list from a live
 * DataGridView and LoadToGrid applies it. Entries are matched by column Name, so saved entries
 * with no matching column are skipped and new columns keep their defaults.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Daldevel.Private.Business.Options
{
    /// <summary>
    /// Saved layout of one grid column.
    /// </summary>
    public class DataGridColumnInfo
    {
        private string fName;
        private int fWidth;
        private int fDisplayIndex;
        private bool fVisible;

        public string Name
        {
            get { return fName; }
            set { fName = value; }
        }

        public int Width
        {
            get { return fWidth; }
            set { fWidth = value; }
        }

        public int DisplayIndex
        {
            get { return fDisplayIndex; }
            set { fDisplayIndex = value; }
        }

        public bool Visible
        {
            get { return fVisible; }
            set { fVisible = value; }
        }
    }

    /// <summary>
    /// Saved layout of a grid: width, order and visibility of each column by name.
    /// </summary>
    public class DataGridColumnInfos
    {
        private List<DataGridColumnInfo> fColumns = new List<DataGridColumnInfo>();

        public List<DataGridColumnInfo> Columns
        {
            get { return fColumns; }
            set { fColumns = value; }
        }

        /// <summary>
        /// Puts the columns into the grid in the given order, then applies the saved width, order
        /// and visibility of each column found by name.
        /// </summary>
        public void LoadToGrid(DataGridView aGrid, params DataGridViewColumn[] aColumns)
        {
            // The grid is rebuilt from aColumns alone, so any columns it held before are dropped.
            aGrid.Columns.Clear();
            aGrid.Columns.AddRange(aColumns);
            List<DataGridColumnInfo> lSaved = new List<DataGridColumnInfo>(fColumns);
            // Positions are applied in ascending saved order because setting DisplayIndex shifts
            // the other columns; for example, with B saved at 0 and A at 1, B is placed first and
            // A then lands at 1.
            lSaved.Sort(delegate(DataGridColumnInfo a, DataGridColumnInfo b) { return a.DisplayIndex.CompareTo(b.DisplayIndex); });
            foreach (DataGridColumnInfo lInfo in lSaved)
            {
                // The name indexer returns null for a column that is not in the grid.
                DataGridViewColumn lColumn = aGrid.Columns[lInfo.Name];
                if (lColumn == null)
                    continue;
                lColumn.Width = lInfo.Width;
                lColumn.Visible = lInfo.Visible;
                // An index out of range keeps the current position; for example, a saved 5 on a
                // three-column grid is ignored.
                if (lInfo.DisplayIndex >= 0 && lInfo.DisplayIndex < aGrid.Columns.Count)
                    lColumn.DisplayIndex = lInfo.DisplayIndex;
            }
        }

        public void SaveFromGrid(DataGridView aGrid)
        {
            // The list is replaced, not merged, so entries for columns missing from this grid are
            // lost.
            fColumns.Clear();
            foreach (DataGridViewColumn lColumn in aGrid.Columns)
            {
                DataGridColumnInfo lInfo = new DataGridColumnInfo();
                lInfo.Name = lColumn.Name;
                lInfo.Width = lColumn.Width;
                lInfo.DisplayIndex = lColumn.DisplayIndex;
                lInfo.Visible = lColumn.Visible;
                fColumns.Add(lInfo);
            }
        }
    }
}
