/*
 * Shows a boolean as one of two images in a grid column. The column holds the true and false
 * images, and each cell picks between them when it formats its value. Rows bound to marker
 * connection views get light blue in every color slot.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;

using Daldevel.TcpSpy.Business;

namespace Daldevel.TcpSpy.Controls
{
    public class DataGridViewBoolAsImageColumn : DataGridViewColumn
    {
        #region Fields
        private System.Drawing.Image fImageTrue;
        private System.Drawing.Image fImageFalse;
        #endregion

        public DataGridViewBoolAsImageColumn()
            : base(new DataGridViewBoolAsImageCell())
        {
        }

        #region Properties
        public override object Clone()
        {
            // The base clone does not know about the two image fields, so they are copied here to
            // make the copy render the same way.
            DataGridViewBoolAsImageColumn column = base.Clone() as DataGridViewBoolAsImageColumn;
            column.ImageTrue = this.ImageTrue;
            column.ImageFalse = this.ImageFalse;
            return column;
        }
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // Every cell must be this cell type, because its formatting reads the images from
                // the owning column.
                if (value == null || !(value is DataGridViewBoolAsImageCell))
                    throw new ArgumentException(
                        "Invalid cell type, DataGridViewBoolAsImageColumn can only contain DataGridViewBoolAsImageCells");

                base.CellTemplate = value;
            }
        }
        public System.Drawing.Image ImageTrue
        {
            get { return fImageTrue; }
            set { fImageTrue = value; }
        }
        public System.Drawing.Image ImageFalse
        {
            get { return fImageFalse; }
            set { fImageFalse = value; }
        }
        #endregion

    }

    public class DataGridViewBoolAsImageCell : DataGridViewImageCell
    {
        public DataGridViewBoolAsImageCell()
        {
            // Zoom scales each image to fit the cell while keeping its aspect ratio.
            this.ImageLayout = DataGridViewImageCellLayout.Zoom;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref System.Windows.Forms.DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.Windows.Forms.DataGridViewDataErrorContexts context)
        {
            DataGridViewBoolAsImageColumn col = (this.OwningColumn as DataGridViewBoolAsImageColumn);

            // colorize Marker session
            if (this.OwningRow.DataBoundItem is MarkerConnectionView || this.OwningRow.DataBoundItem is MarkerRequestConnectionView)
            {
                // Foreground, background and both selection colors all get the same value, so the
                // whole cell stays light blue even when selected.
                Color color = Color.LightBlue;
                cellStyle.ForeColor = color;
                cellStyle.BackColor = color;
                cellStyle.SelectionBackColor = color;
                cellStyle.SelectionForeColor = color;
            }

            if (value is bool)
            {
                if ((bool)value)
                {
                    // With no image set for that value, the raw bool is returned instead.
                    if (col.ImageTrue == null)
                        return value;
                    return col.ImageTrue;
                }
                if (col.ImageFalse == null)
                    return value;
                return col.ImageFalse;
            }
            // Any value that is not a bool, including null, shows no image.
            return null;
        }
    }
}
