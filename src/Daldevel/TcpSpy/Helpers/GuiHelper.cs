/*
 * Sets up the application's WinForms controls: data grids, a column-visibility menu, a read-only
 * text editor, file dialogs and a warning message box. Each grid-initializing method creates text
 * or bool-as-image columns, with automatic sorting, through the two column factories. It then sets
 * each column's bound property name, header, width and alignment, turns off AutoGenerateColumns
 * and hands the grid plus the columns to DataGridColumnInfos.LoadToGrid.
 * LoadVisibleColumnsInMenuStrip and the private MenuColumnClick handler work as a pair: each menu
 * item carries its grid column in Tag, and clicking it toggles that column. The menu is built from
 * the grid's columns at call time, so it belongs after the grid's columns are loaded.
 */
using Daldevel.Private.Business.Options;
using Daldevel.TcpSpy.Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.TcpSpy.Helpers
{
    static internal class GuiHelper
    {
        /// <summary>
        /// Click handler attached only by LoadVisibleColumnsInMenuStrip. The as-cast and the Tag
        /// type check make it do nothing when the sender is not a menu item, or when its Tag holds
        /// something other than a grid column, so a wrong wiring is ignored rather than throwing.
        /// </summary>
        static void MenuColumnClick(object sender, System.EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu != null && menu.Tag is DataGridViewColumn)
            {
                DataGridViewColumn column = (DataGridViewColumn)menu.Tag;
                // The column's visibility is flipped first, and the check mark is then read back
                // from the column. This keeps menu and grid in agreement even if the column
                // refused the change. For example, a hidden column becomes visible and its item
                // becomes checked.
                column.Visible = !column.Visible;
                menu.Checked = column.Visible;
            }
        }

        /// <summary>
        /// Factory for a column that shows one image for true values and another for false. Callers
        /// may pass null for the false image, as the connection grid does for its flag column.
        /// Sorting is set to Automatic, so clicking the header sorts on the bound value.
        /// </summary>
        public static DataGridViewBoolAsImageColumn CreateDataGridViewBoolAsImageColumn(string aName, Image aTrueImage, Image aFalseImage)
        {
            return new DataGridViewBoolAsImageColumn
            {
                Name = aName,
                SortMode = DataGridViewColumnSortMode.Automatic,
                ImageTrue = aTrueImage,
                ImageFalse = aFalseImage
            };
        }

        /// <summary>
        /// Factory for a plain text column that sorts automatically when its header is clicked.
        /// Callers fill in the bound property name, header, width and alignment afterwards.
        /// </summary>
        public static DataGridViewTextBoxColumn CreateDataGridViewTextBoxColumn(string aName)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = aName,
                SortMode = DataGridViewColumnSortMode.Automatic
            };
        }

        /// <summary>
        /// Works on the caller's bitmap in place and returns that same instance, so the input
        /// object itself is changed. A null input returns null without touching anything.
        /// </summary>
        public static Bitmap GetTransparentImage(Bitmap aBitmap)
        {
            if (aBitmap == null)
            {
                return null;
            }
            // Every pixel of exactly the fuchsia colour becomes transparent, so images drawn with
            // that background blend into the grid cell.
            aBitmap.MakeTransparent(System.Drawing.Color.Fuchsia);
            return aBitmap;
        }

        /// <summary>
        /// Builds the comparison grid from a Name column plus up to four groups of four columns,
        /// added in the fixed order calls, duration, bytes in, bytes out. Each group holds the
        /// session 1 value, the session 2 value, the difference and the percentage. For example,
        /// with only aIncludeCalls and aIncludeSentBytes set, the grid gets 1 + 4 + 4 = 9 columns.
        /// With every flag false it gets only the Name column.
        /// </summary>
        public static void InitializeCompareDataGrid(DataGridView aDataGridView, DataGridColumnInfos aDataGridColumnInfos, bool aIncludeCalls, bool aIncludeDuration, bool aIncludeReceivedBytes, bool aIncludeSentBytes)
        {
            List<DataGridViewTextBoxColumn> tmpColumns = new List<DataGridViewTextBoxColumn>();

            // The Name column is added unconditionally and first, so it always leads the grid
            // whatever flags are passed. It keeps the default left alignment because it holds
            // text.
            DataGridViewTextBoxColumn tmpName = GuiHelper.CreateDataGridViewTextBoxColumn("colWebMethodNameDataGridViewTextBoxColumn");
            // The DataPropertyName values must match property names on the objects bound to the
            // grid, because automatic column generation is turned off below and these names are
            // the only link to the data.
            tmpName.DataPropertyName = "StatName";
            tmpName.HeaderText = "Name";
            tmpName.Width = 180;
            tmpColumns.Add(tmpName);

            if (aIncludeCalls)
            {
                DataGridViewTextBoxColumn tmpCall1 = GuiHelper.CreateDataGridViewTextBoxColumn("colCall1TextBoxColumn");
                tmpCall1.DataPropertyName = "Call1";
                tmpCall1.HeaderText = "Call #1";
                tmpCall1.Width = 80;
                // Numeric columns are right-aligned so digits line up. The same setting is
                // repeated for every value, difference and percentage column in this method.
                tmpCall1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpCall1);

                DataGridViewTextBoxColumn tmpCall2 = GuiHelper.CreateDataGridViewTextBoxColumn("colCall2TextBoxColumn");
                tmpCall2.DataPropertyName = "Call2";
                tmpCall2.HeaderText = "Call #2";
                tmpCall2.Width = 80;
                tmpCall2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpCall2);

                DataGridViewTextBoxColumn tmpCallDiff = GuiHelper.CreateDataGridViewTextBoxColumn("colCallDiffTextBoxColumn");
                tmpCallDiff.DataPropertyName = "CallDiff";
                tmpCallDiff.HeaderText = "Call (diff)";
                tmpCallDiff.Width = 80;
                tmpCallDiff.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpCallDiff);

                DataGridViewTextBoxColumn tmpCallDiffPercent = GuiHelper.CreateDataGridViewTextBoxColumn("colCallDiffPercentTextBoxColumn");
                tmpCallDiffPercent.DataPropertyName = "CallDiffPercent";
                tmpCallDiffPercent.HeaderText = "Call %";
                tmpCallDiffPercent.Width = 80;
                tmpCallDiffPercent.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpCallDiffPercent);
            }

            // The duration group follows the same four-column pattern as the calls group. Its
            // difference column is 100 pixels wide instead of 80.
            if (aIncludeDuration)
            {
                DataGridViewTextBoxColumn tmpDuration1 = GuiHelper.CreateDataGridViewTextBoxColumn("colDuration1TextBoxColumn");
                tmpDuration1.DataPropertyName = "Duration1";
                tmpDuration1.HeaderText = "Duration #1";
                tmpDuration1.Width = 80;
                tmpDuration1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpDuration1);

                DataGridViewTextBoxColumn tmpDuration2 = GuiHelper.CreateDataGridViewTextBoxColumn("colDuration2TextBoxColumn");
                tmpDuration2.DataPropertyName = "Duration2";
                tmpDuration2.HeaderText = "Duration #2";
                tmpDuration2.Width = 80;
                tmpDuration2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpDuration2);

                DataGridViewTextBoxColumn tmpDurationDiff = GuiHelper.CreateDataGridViewTextBoxColumn("colDurationDiffTextBoxColumn");
                tmpDurationDiff.DataPropertyName = "DurationDiff";
                tmpDurationDiff.HeaderText = "Duration (diff)";
                tmpDurationDiff.Width = 100;
                tmpDurationDiff.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpDurationDiff);

                DataGridViewTextBoxColumn tmpDurationDiffPercent = GuiHelper.CreateDataGridViewTextBoxColumn("colDurationDiffPercentTextBoxColumn");
                tmpDurationDiffPercent.DataPropertyName = "DurationDiffPercent";
                tmpDurationDiffPercent.HeaderText = "Duration %";
                tmpDurationDiffPercent.Width = 80;
                tmpDurationDiffPercent.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpDurationDiffPercent);
            }

            // The bytes-in group binds to BytesReceived1, BytesReceived2 and their diff and
            // percent properties. It follows the same value, value, difference, percent layout.
            if (aIncludeReceivedBytes)
            {
                DataGridViewTextBoxColumn tmpReceived1 = GuiHelper.CreateDataGridViewTextBoxColumn("colReceived1TextBoxColumn");
                tmpReceived1.DataPropertyName = "BytesReceived1";
                tmpReceived1.HeaderText = "Bytes in #1";
                tmpReceived1.Width = 80;
                tmpReceived1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpReceived1);

                DataGridViewTextBoxColumn tmpReceived2 = GuiHelper.CreateDataGridViewTextBoxColumn("colReceived2TextBoxColumn");
                tmpReceived2.DataPropertyName = "BytesReceived2";
                tmpReceived2.HeaderText = "Bytes in #2";
                tmpReceived2.Width = 80;
                tmpReceived2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpReceived2);

                DataGridViewTextBoxColumn tmpReceivedDiff = GuiHelper.CreateDataGridViewTextBoxColumn("colReceivedDiffTextBoxColumn");
                tmpReceivedDiff.DataPropertyName = "BytesReceivedDiff";
                tmpReceivedDiff.HeaderText = "Bytes in (diff)";
                tmpReceivedDiff.Width = 80;
                tmpReceivedDiff.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpReceivedDiff);

                DataGridViewTextBoxColumn tmpReceivedDiffPercent = GuiHelper.CreateDataGridViewTextBoxColumn("colReceivedDiffPercentTextBoxColumn");
                tmpReceivedDiffPercent.DataPropertyName = "BytesReceivedDiffPercent";
                tmpReceivedDiffPercent.HeaderText = "Bytes in %";
                tmpReceivedDiffPercent.Width = 80;
                tmpReceivedDiffPercent.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpReceivedDiffPercent);
            }

            // The bytes-out group is last when enabled. As in the duration group, its difference
            // column is 100 pixels wide.
            if (aIncludeSentBytes)
            {
                DataGridViewTextBoxColumn tmpSent1 = GuiHelper.CreateDataGridViewTextBoxColumn("colSent1TextBoxColumn");
                tmpSent1.DataPropertyName = "BytesSent1";
                tmpSent1.HeaderText = "Bytes out #1";
                tmpSent1.Width = 80;
                tmpSent1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpSent1);

                DataGridViewTextBoxColumn tmpSent2 = GuiHelper.CreateDataGridViewTextBoxColumn("colSent2TextBoxColumn");
                tmpSent2.DataPropertyName = "BytesSent2";
                tmpSent2.HeaderText = "Bytes out #2";
                tmpSent2.Width = 80;
                tmpSent2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpSent2);

                DataGridViewTextBoxColumn tmpSentDiff = GuiHelper.CreateDataGridViewTextBoxColumn("colSentDiffTextBoxColumn");
                tmpSentDiff.DataPropertyName = "BytesSentDiff";
                tmpSentDiff.HeaderText = "Bytes out (diff)";
                tmpSentDiff.Width = 100;
                tmpSentDiff.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpSentDiff);

                DataGridViewTextBoxColumn tmpSentDiffPercent = GuiHelper.CreateDataGridViewTextBoxColumn("colSentDiffPercentTextBoxColumn");
                tmpSentDiffPercent.DataPropertyName = "BytesSentDiffPercent";
                tmpSentDiffPercent.HeaderText = "Bytes out %";
                tmpSentDiffPercent.Width = 80;
                tmpSentDiffPercent.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                tmpColumns.Add(tmpSentDiffPercent);
            }

            // With AutoGenerateColumns off, binding a data source will not add a column for every
            // public property beside the ones built here. It is set before the columns are handed
            // over.
            aDataGridView.AutoGenerateColumns = false;
            // The list is turned into an array because LoadToGrid is given the columns together.
            // Other callers in this class pass the columns as separate arguments to the same
            // method.
            aDataGridColumnInfos.LoadToGrid(aDataGridView, tmpColumns.ToArray());
        }


        /// <summary>
        /// Builds a fixed five-column summary grid: a title, the value for each of two sessions,
        /// their difference and the difference as a percentage. Unlike the comparison grid, it has
        /// no optional groups.
        /// </summary>
        public static void InitializeCompareSummaryDataGrid(DataGridView aDataGridView, DataGridColumnInfos aDataGridColumnInfos)
        {
            List<DataGridViewTextBoxColumn> tmpColumns = new List<DataGridViewTextBoxColumn>();

            // The Title column is the only text column here and keeps the default left alignment.
            // The four value columns are right-aligned.
            DataGridViewTextBoxColumn tmpTitle = GuiHelper.CreateDataGridViewTextBoxColumn("colTitleDataGridViewTextBoxColumn");
            tmpTitle.DataPropertyName = "Title";
            tmpTitle.HeaderText = "Title";
            tmpTitle.Width = 180;
            tmpColumns.Add(tmpTitle);

            DataGridViewTextBoxColumn tmpValue1 = GuiHelper.CreateDataGridViewTextBoxColumn("colValue1TextBoxColumn");
            tmpValue1.DataPropertyName = "Value1";
            tmpValue1.HeaderText = "Session #1";
            tmpValue1.Width = 80;
            tmpValue1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            tmpColumns.Add(tmpValue1);

            DataGridViewTextBoxColumn tmpValue2 = GuiHelper.CreateDataGridViewTextBoxColumn("colValue2TextBoxColumn");
            tmpValue2.DataPropertyName = "Value2";
            tmpValue2.HeaderText = "Session #2";
            tmpValue2.Width = 80;
            tmpValue2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            tmpColumns.Add(tmpValue2);

            DataGridViewTextBoxColumn tmpDifference = GuiHelper.CreateDataGridViewTextBoxColumn("colDifferenceTextBoxColumn");
            tmpDifference.DataPropertyName = "Difference";
            tmpDifference.HeaderText = "Difference";
            tmpDifference.Width = 80;
            tmpDifference.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            tmpColumns.Add(tmpDifference);

            DataGridViewTextBoxColumn tmpDifferencePercent = GuiHelper.CreateDataGridViewTextBoxColumn("colDifferencePercentTextBoxColumn");
            tmpDifferencePercent.DataPropertyName = "DifferencePercent";
            tmpDifferencePercent.HeaderText = "Difference %";
            tmpDifferencePercent.Width = 80;
            tmpDifferencePercent.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            tmpColumns.Add(tmpDifferencePercent);

            aDataGridView.AutoGenerateColumns = false;
            aDataGridColumnInfos.LoadToGrid(aDataGridView, tmpColumns.ToArray());
        }

        /// <summary>
        /// Builds the per-connection grid from 16 columns: 15 text columns and one image column for
        /// the flag. The order in which they are passed to LoadToGrid, not the order in which they
        /// are created, is the order handed over. Three columns are created hidden, and the user
        /// can reveal them through the column menu.
        /// </summary>
        public static void InitializeConnectionViewDataGrid(DataGridView aDataGridView, DataGridColumnInfos aDataGridColumnInfos)
        {
            DataGridViewTextBoxColumn colSource = GuiHelper.CreateDataGridViewTextBoxColumn("colSource");
            colSource.DataPropertyName = "Source";
            colSource.HeaderText = "Source";
            colSource.Width = 100;

            // The HttpCode column is created second but passed first to LoadToGrid, ahead of
            // Source.
            DataGridViewTextBoxColumn colHttpCode = GuiHelper.CreateDataGridViewTextBoxColumn("colHttpCode");
            colHttpCode.DataPropertyName = "HttpCode";
            colHttpCode.HeaderText = "Http Code";
            colHttpCode.Width = 75;

            DataGridViewTextBoxColumn colStatus = GuiHelper.CreateDataGridViewTextBoxColumn("colStatus");
            colStatus.DataPropertyName = "StatusText";
            colStatus.HeaderText = "Status";
            colStatus.Width = 100;

            // Byte and duration columns are right-aligned. Bytes received is passed before bytes
            // sent, although it is created after it.
            DataGridViewTextBoxColumn colBytesSent = GuiHelper.CreateDataGridViewTextBoxColumn("colBytesSent");
            colBytesSent.DataPropertyName = "BytesSent";
            colBytesSent.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colBytesSent.HeaderText = "Bytes out";
            colBytesSent.Width = 100;

            DataGridViewTextBoxColumn colBytesReceived = GuiHelper.CreateDataGridViewTextBoxColumn("colBytesReceived");
            colBytesReceived.DataPropertyName = "BytesReceived";
            colBytesReceived.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colBytesReceived.HeaderText = "Bytes in";
            colBytesReceived.Width = 100;

            DataGridViewTextBoxColumn colStartTime = GuiHelper.CreateDataGridViewTextBoxColumn("colStartTime");
            colStartTime.DataPropertyName = "StartTime";
            colStartTime.HeaderText = "Start";
            colStartTime.Width = 100;

            DataGridViewTextBoxColumn colDuration = GuiHelper.CreateDataGridViewTextBoxColumn("colDuration");
            colDuration.DataPropertyName = "Duration";
            colDuration.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colDuration.HeaderText = "Duration (ms)";
            colDuration.Width = 100;

            DataGridViewTextBoxColumn colConnectionDuration = GuiHelper.CreateDataGridViewTextBoxColumn("colConnectionDuration");
            colConnectionDuration.DataPropertyName = "ConnectionDuration";
            colConnectionDuration.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colConnectionDuration.HeaderText = "Connection (ms)";
            colConnectionDuration.Width = 100;
            // Created hidden. LoadVisibleColumnsInMenuStrip still lists it, unchecked, so it can
            // be switched on later.
            colConnectionDuration.Visible = false;

            DataGridViewTextBoxColumn colWebMethod = GuiHelper.CreateDataGridViewTextBoxColumn("colWebMethod");
            colWebMethod.DataPropertyName = "WebMethodName";
            colWebMethod.HeaderText = "Web Method";
            colWebMethod.Width = 100;

            DataGridViewTextBoxColumn colWebUrl = GuiHelper.CreateDataGridViewTextBoxColumn("colWebUrl");
            colWebUrl.DataPropertyName = "WebUrl";
            colWebUrl.HeaderText = "Web Url";
            colWebUrl.Width = 100;

            DataGridViewTextBoxColumn colWebContentType = GuiHelper.CreateDataGridViewTextBoxColumn("colWebContentType");
            colWebContentType.DataPropertyName = "WebContentType";
            colWebContentType.HeaderText = "Content type";
            colWebContentType.Width = 100;

            DataGridViewTextBoxColumn colWebContentLength = GuiHelper.CreateDataGridViewTextBoxColumn("colWebContentLength");
            colWebContentLength.DataPropertyName = "WebContentLength";
            colWebContentLength.HeaderText = "Content Length";
            colWebContentLength.Width = 100;
            colWebContentLength.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // The flag image has its fuchsia background made transparent before use. The false
            // image is null.
            DataGridViewBoolAsImageColumn colFlagged = GuiHelper.CreateDataGridViewBoolAsImageColumn("colFlagged", GuiHelper.GetTransparentImage(Daldevel.TcpSpy.Properties.Resources.Flag), null);
            colFlagged.DataPropertyName = "Flagged";
            colFlagged.HeaderText = "Flag";
            colFlagged.Width = 60;
            // The flag column is centred because it shows an icon rather than a number.
            colFlagged.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            DataGridViewTextBoxColumn colExcluded = GuiHelper.CreateDataGridViewTextBoxColumn("colExcluded");
            colExcluded.DataPropertyName = "Excluded";
            colExcluded.HeaderText = "Excluded";
            colExcluded.Width = 60;
            // The Excluded and HasData columns are created hidden, like the connection duration
            // column.
            colExcluded.Visible = false;

            DataGridViewTextBoxColumn colHasData = GuiHelper.CreateDataGridViewTextBoxColumn("colHasData");
            colHasData.DataPropertyName = "HasData";
            colHasData.HeaderText = "Has data";
            colHasData.Width = 60;
            colHasData.Visible = false;

            DataGridViewTextBoxColumn colExtension = GuiHelper.CreateDataGridViewTextBoxColumn("colExtension");
            colExtension.DataPropertyName = "Extension";
            colExtension.HeaderText = "Ext.";
            colExtension.Width = 60;
            // Setting Visible to true matches the column's default and keeps the extension column
            // shown.
            colExtension.Visible = true;

            // Turned off so that binding does not add generated columns next to the 16 defined
            // ones.
            aDataGridView.AutoGenerateColumns = false;
            // This argument list fixes the order of the columns given to LoadToGrid. Reordering
            // the arguments changes what is handed over; reordering the declarations above does
            // not.
            aDataGridColumnInfos.LoadToGrid(aDataGridView
                , colHttpCode
                , colSource
                , colStatus

                , colBytesReceived
                , colBytesSent
                , colStartTime
                , colDuration
                , colConnectionDuration
                , colWebMethod
                , colWebUrl
                , colWebContentType
                , colWebContentLength
                , colFlagged
                , colExcluded
                , colHasData
                , colExtension

            );
        }

        /// <summary>
        /// Applies shared appearance and behaviour to a grid and adds no columns, so it can run
        /// before or after the column-initializing methods. The grid ends up read-only with single
        /// full-row selection, no row headers, no user-added, deleted or resized rows, and 18-pixel
        /// rows.
        /// </summary>
        public static void InitializeDataGridView(DataGridView aDataGridView)
        {
            aDataGridView.AutoGenerateColumns = false;
            // With full-row selection and MultiSelect off below, a click always selects exactly
            // one whole row.
            aDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            aDataGridView.AllowUserToAddRows = false;
            aDataGridView.AllowUserToDeleteRows = false;
            aDataGridView.AllowUserToResizeRows = false;
            aDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            aDataGridView.RowHeadersVisible = false;
            aDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            aDataGridView.BackgroundColor = SystemColors.Window;
            // Error icons in cells and rows are hidden, so error text set on a cell or row is not
            // drawn.
            aDataGridView.ShowCellErrors = false;
            aDataGridView.ShowRowErrors = false;
            aDataGridView.ShowCellToolTips = true;
            // With StandardTab on, the Tab key moves focus to the next control instead of stepping
            // between cells.
            aDataGridView.StandardTab = true;
            aDataGridView.ReadOnly = true;
            aDataGridView.MultiSelect = false;
            // The row template height applies to rows created from the template after this call.
            // Rows already in the grid keep their height.
            aDataGridView.RowTemplate.Height = 18;

            // Header text does not wrap, so long headers are cut off at the column width instead
            // of making the header row taller.
            aDataGridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

            aDataGridView.GridColor = SystemColors.Control;
            aDataGridView.BorderStyle = BorderStyle.Fixed3D;
            aDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;

        }

        /// <summary>
        /// Builds the per-name statistics grid from 11 right-aligned numeric columns plus a
        /// left-aligned name column. They are created in one order and handed to LoadToGrid in
        /// another: name, call count, the three totals, then min and max pairs for bytes in, bytes
        /// out and duration.
        /// </summary>
        public static void InitializeStatsDataGrid(DataGridView aDataGridView, DataGridColumnInfos aDataGridColumnInfos)
        {
            DataGridViewTextBoxColumn coltotalBytesSentDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("coltotalBytesSentDataGridViewTextBoxColumn");
            coltotalBytesSentDataGridViewTextBoxColumn.DataPropertyName = "TotalBytesSent";
            coltotalBytesSentDataGridViewTextBoxColumn.HeaderText = "Bytes out - total";
            coltotalBytesSentDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            coltotalBytesSentDataGridViewTextBoxColumn.Width = 130;

            DataGridViewTextBoxColumn colminDurationDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("colminDurationDataGridViewTextBoxColumn");
            colminDurationDataGridViewTextBoxColumn.DataPropertyName = "MinDuration";
            colminDurationDataGridViewTextBoxColumn.HeaderText = "Duration - min (ms)";
            colminDurationDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colminDurationDataGridViewTextBoxColumn.Width = 130;

            DataGridViewTextBoxColumn colmaxDurationDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("colmaxDurationDataGridViewTextBoxColumn");
            colmaxDurationDataGridViewTextBoxColumn.DataPropertyName = "MaxDuration";
            colmaxDurationDataGridViewTextBoxColumn.HeaderText = "Duration - max (ms)";
            colmaxDurationDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colmaxDurationDataGridViewTextBoxColumn.Width = 130;

            DataGridViewTextBoxColumn colminBytesSentDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("colminBytesSentDataGridViewTextBoxColumn");
            colminBytesSentDataGridViewTextBoxColumn.DataPropertyName = "MinBytesSent";
            colminBytesSentDataGridViewTextBoxColumn.HeaderText = "Bytes out - min";
            colminBytesSentDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colminBytesSentDataGridViewTextBoxColumn.Width = 130;

            // The max bytes received column is created before the total and min bytes received
            // columns. In the argument list it sits between min bytes received and min bytes sent.
            DataGridViewTextBoxColumn colmaxBytesReceivedDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("colmaxBytesReceivedDataGridViewTextBoxColumn");
            colmaxBytesReceivedDataGridViewTextBoxColumn.DataPropertyName = "MaxBytesReceived";
            colmaxBytesReceivedDataGridViewTextBoxColumn.HeaderText = "Bytes int - max";
            colmaxBytesReceivedDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colmaxBytesReceivedDataGridViewTextBoxColumn.Width = 130;

            DataGridViewTextBoxColumn coltotalBytesReceivedDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("coltotalBytesReceivedDataGridViewTextBoxColumn");
            coltotalBytesReceivedDataGridViewTextBoxColumn.DataPropertyName = "TotalBytesReceived";
            coltotalBytesReceivedDataGridViewTextBoxColumn.HeaderText = "Bytes in - total";
            coltotalBytesReceivedDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            coltotalBytesReceivedDataGridViewTextBoxColumn.Width = 130;

            DataGridViewTextBoxColumn colminBytesReceivedDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("colminBytesReceivedDataGridViewTextBoxColumn");
            colminBytesReceivedDataGridViewTextBoxColumn.DataPropertyName = "MinBytesReceived";
            colminBytesReceivedDataGridViewTextBoxColumn.HeaderText = "Bytes in - min";
            colminBytesReceivedDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colminBytesReceivedDataGridViewTextBoxColumn.Width = 130;

            DataGridViewTextBoxColumn colcallCountDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("colcallCountDataGridViewTextBoxColumn");
            colcallCountDataGridViewTextBoxColumn.DataPropertyName = "CallCount";
            colcallCountDataGridViewTextBoxColumn.HeaderText = "Calls";
            colcallCountDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colcallCountDataGridViewTextBoxColumn.Width = 80;

            // The name column binds to StatName, the same property the comparison grid's name
            // column uses, with a width of 150 instead of 180.
            DataGridViewTextBoxColumn colwebMethodNameDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("colwebMethodNameDataGridViewTextBoxColumn");
            colwebMethodNameDataGridViewTextBoxColumn.DataPropertyName = "StatName";
            colwebMethodNameDataGridViewTextBoxColumn.HeaderText = "Name";
            colwebMethodNameDataGridViewTextBoxColumn.Width = 150;

            DataGridViewTextBoxColumn coltotalDurationDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("coltotalDurationDataGridViewTextBoxColumn");
            coltotalDurationDataGridViewTextBoxColumn.DataPropertyName = "TotalDuration";
            coltotalDurationDataGridViewTextBoxColumn.HeaderText = "Duration - total";
            coltotalDurationDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            coltotalDurationDataGridViewTextBoxColumn.Width = 130;

            DataGridViewTextBoxColumn colmaxBytesSentDataGridViewTextBoxColumn = GuiHelper.CreateDataGridViewTextBoxColumn("colmaxBytesSentDataGridViewTextBoxColumn");
            colmaxBytesSentDataGridViewTextBoxColumn.DataPropertyName = "MaxBytesSent";
            colmaxBytesSentDataGridViewTextBoxColumn.HeaderText = "Bytes out - Max";
            colmaxBytesSentDataGridViewTextBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            colmaxBytesSentDataGridViewTextBoxColumn.Width = 130;

            // Automatic column generation is turned off before LoadToGrid, as in the other grid
            // builders.
            aDataGridView.AutoGenerateColumns = false;
            // The argument order groups each min and max pair together. That order, not the
            // creation order above, is what LoadToGrid receives.
            aDataGridColumnInfos.LoadToGrid(aDataGridView,
                    colwebMethodNameDataGridViewTextBoxColumn
                    , colcallCountDataGridViewTextBoxColumn
                    , coltotalBytesReceivedDataGridViewTextBoxColumn
                    , coltotalBytesSentDataGridViewTextBoxColumn
                    , coltotalDurationDataGridViewTextBoxColumn
                    , colminBytesReceivedDataGridViewTextBoxColumn
                    , colmaxBytesReceivedDataGridViewTextBoxColumn
                    , colminBytesSentDataGridViewTextBoxColumn
                    , colmaxBytesSentDataGridViewTextBoxColumn
                    , colminDurationDataGridViewTextBoxColumn
                    , colmaxDurationDataGridViewTextBoxColumn
            );
        }

        /// <summary>
        /// Sets the text editor up as a read-only viewer. Markers for tabs, spaces, line ends and
        /// invalid lines are off, bracket matching is off, folding stays on, and text uses a
        /// fixed-width font on the background colour from Consts.
        /// </summary>
        public static void InitializeTextEditorControl(ICSharpCode.TextEditor.TextEditorControl aControl)
        {
            aControl.ShowMatchingBracket = false;
            aControl.IsReadOnly = true;
            aControl.BackColor = Consts.DEFAULT_TEXT_BOX_BACKCOLOR;
            aControl.ShowInvalidLines = false;
            aControl.ShowEOLMarkers = false;
            aControl.ShowTabs = false;
            aControl.ShowSpaces = false;
            aControl.EnableFolding = true;
            // A new Font object is created on each call, sized at 9.75 points.
            aControl.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        }

        /// <summary>
        /// Adds one menu item under aToolStripMenuItem for every column currently in the grid,
        /// hidden ones included, each checked according to the column's visibility. Existing
        /// drop-down items are not cleared, so calling it twice on the same menu adds a second set
        /// of items.
        /// </summary>
        public static void LoadVisibleColumnsInMenuStrip(DataGridView aDataGridView, ToolStripMenuItem aToolStripMenuItem)
        {
            foreach (DataGridViewColumn item in aDataGridView.Columns)
            {
                // The menu text is the header text at this moment. Changing a column's header
                // later does not update its menu item.
                ToolStripMenuItem tmpMenuItem = new ToolStripMenuItem(item.HeaderText);
                tmpMenuItem.Click += MenuColumnClick;
                tmpMenuItem.Checked = item.Visible;
                // Storing the column in Tag is how MenuColumnClick finds which column to toggle.
                // Without it the click handler ignores the item.
                tmpMenuItem.Tag = item;
                aToolStripMenuItem.DropDownItems.Add(tmpMenuItem);
            }
        }

        /// <summary>
        /// Passes null as the default name, which the other overload treats the same as an empty
        /// string and leaves the dialog's file name unset.
        /// </summary>
        public static string OpenFile(string aFilter)
        {
            return OpenFile(aFilter, null);
        }

        /// <summary>
        /// Shows a modal open dialog and returns the chosen path, or null for any result other than
        /// OK, so callers must check for null before using the path.
        /// </summary>
        public static string OpenFile(string aFilter, string aDefaultFileName)
        {
            using (OpenFileDialog tmpDialog = new OpenFileDialog())
            {
                // A null or empty default name leaves the dialog's file name at its default
                // instead of pre-filling it.
                if (!string.IsNullOrEmpty(aDefaultFileName))
                {
                    tmpDialog.FileName = aDefaultFileName;
                }
                tmpDialog.Filter = aFilter;
                tmpDialog.FilterIndex = 0;
                // The dialog title is the application's default form title from Consts, the same
                // title used by SaveFile and ShowValidationMessage.
                tmpDialog.Title = Consts.DEFAULT_FORM_TITLE;
                if (tmpDialog.ShowDialog() == DialogResult.OK)
                {
                    return tmpDialog.FileName;
                }

                return null;
            }
        }

        /// <summary>
        /// Shows a modal save dialog and returns the chosen path, or null when the user does not
        /// confirm. The dialog checks that the chosen folder exists, and it adds the selected
        /// filter's extension when the typed name has none.
        /// </summary>
        public static string SaveFile(string aFilter, string aDefaultFileName)
        {
            using (SaveFileDialog tmpDialog = new SaveFileDialog())
            {
                if (!string.IsNullOrEmpty(aDefaultFileName))
                {
                    tmpDialog.FileName = aDefaultFileName;
                }
                // With CheckPathExists on, the dialog itself warns about a folder that does not
                // exist instead of returning that path to the caller.
                tmpDialog.CheckPathExists = true;
                tmpDialog.AddExtension = true;
                tmpDialog.Filter = aFilter;
                tmpDialog.FilterIndex = 0;
                tmpDialog.Title = Consts.DEFAULT_FORM_TITLE;
                if (tmpDialog.ShowDialog() == DialogResult.OK)
                {
                    return tmpDialog.FileName;
                }
                return null;
            }
        }

        /// <summary>
        /// Shows a modal warning box with a single OK button and the application's title, and
        /// returns only after the user dismisses it.
        /// </summary>
        public static void ShowValidationMessage(string aMessage)
        {
            MessageBox.Show(aMessage, Consts.DEFAULT_FORM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
