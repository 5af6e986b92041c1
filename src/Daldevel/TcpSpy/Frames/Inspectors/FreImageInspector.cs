/*
 * Shows the response body as a picture, with its own context menu that holds Save as.
 * LoadConnectionView clears the previous picture and message, then either explains why nothing is
 * shown or decodes the body. SetControlStates applies the size mode and back color from the
 * options. GetShownData depends on the picture, so after a failed decode Save as has nothing to
 * write.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// The response body as a picture, sized and backed as the options say.
    /// </summary>
    public class FreImageInspector : FreBaseInspector
    {
        private PictureBox picImage;
        private Label lblMessage;
        private ContextMenuStrip cmInspector;

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            cmInspector = new ContextMenuStrip();
            picImage = new PictureBox();
            picImage.Dock = DockStyle.Fill;
            picImage.ContextMenuStrip = cmInspector;
            lblMessage = new Label();
            lblMessage.Dock = DockStyle.Top;
            lblMessage.AutoSize = true;
            Controls.Add(picImage);
            Controls.Add(lblMessage);
            ContextMenuStrip = cmInspector;
            InitializeSaveMenus(cmInspector);
        }

        /// <summary>
        /// The bytes of the picture shown, null when none is.
        /// </summary>
        protected override byte[] GetShownData()
        {
            return picImage.Image == null ? null : ConnectionView.Sent;
        }

        public override void LoadConnectionView(ConnectionView aConnectionView)
        {
            // The base stores the row first, so that a later Save as reads the body of this row.
            base.LoadConnectionView(aConnectionView);
            // The old image is taken out of the box before it is disposed, which frees its
            // resources without leaving the box pointing at it.
            Image lOld = picImage.Image;
            picImage.Image = null;
            if (lOld != null)
                lOld.Dispose();
            lblMessage.Text = "";
            if (aConnectionView == null)
                return;
            // The notice goes in the label and the picture stays empty.
            if (aConnectionView.KeepData != KeepData.All)
            {
                lblMessage.Text = DATA_NOT_AVAILABLE;
                return;
            }
            aConnectionView.Analyse();
            try
            {
                // Image.FromStream throws ArgumentException for bytes in no known image format,
                // and that leaves the picture null with the message set.
                picImage.Image = Image.FromStream(new MemoryStream(aConnectionView.Sent));
            }
            catch (ArgumentException)
            {
                lblMessage.Text = "The data is not an image";
            }
        }

        public override void SetControlStates()
        {
            picImage.SizeMode = Core.Options.ImageSizeMode;
            picImage.BackColor = Core.Options.ImageBackColor;
        }
    }
}
