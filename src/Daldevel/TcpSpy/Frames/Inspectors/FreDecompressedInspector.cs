/*
 * Shows a connection's sent bytes after gzip or deflate decompression, with a status label giving
 * the compression ratio and both byte counts. The constructor is empty, so the controls exist only
 * after DoInitializeComponent builds them and adds the save menus to the context menu.
 * LoadConnectionView chooses what to display: blank for no view, a placeholder unless all data was
 * kept, or the decompressed text. A context-menu item toggles word wrap, and SetControlStates
 * resets it from Options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using static Daldevel.TcpSpy.Manager.Core;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    public class FreDecompressedInspector : FreBaseInspector
    {
        private System.ComponentModel.IContainer components;
        private Daldevel.Private.Controls.CustomRichTextBox txtSent;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblRatio;
        private System.Windows.Forms.ContextMenuStrip cmInspector;
        private System.Windows.Forms.ToolStripMenuItem mnuWordWrap;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

        #region Overrided methods

        protected override void Dispose(bool disposing)
        {
            // The null check skips disposal when InitializeComponent never ran, since components
            // is only created there.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.txtSent = new Daldevel.Private.Controls.CustomRichTextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblRatio = new System.Windows.Forms.ToolStripStatusLabel();
            this.cmInspector = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuWordWrap = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.statusStrip1.SuspendLayout();
            this.cmInspector.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtSent
            // 
            this.txtSent.ContextMenuStrip = this.cmInspector;
            this.txtSent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSent.Location = new System.Drawing.Point(0, 0);
            this.txtSent.Name = "txtSent";
            this.txtSent.ReadOnly = true;
            this.txtSent.Size = new System.Drawing.Size(423, 329);
            this.txtSent.TabIndex = 1;
            this.txtSent.Text = "";
            this.txtSent.WordWrap = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.ContextMenuStrip = this.cmInspector;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblRatio});
            this.statusStrip1.Location = new System.Drawing.Point(0, 307);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(423, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblRatio
            // 
            this.lblRatio.AutoSize = false;
            this.lblRatio.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.lblRatio.Name = "lblRatio";
            this.lblRatio.Size = new System.Drawing.Size(408, 17);
            this.lblRatio.Spring = true;
            this.lblRatio.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmInspector
            // 
            this.cmInspector.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuWordWrap,
            this.toolStripSeparator1});
            this.cmInspector.Name = "cmInspector";
            this.cmInspector.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.cmInspector.Size = new System.Drawing.Size(139, 32);
            this.cmInspector.Opening += new System.ComponentModel.CancelEventHandler(this.cmInspector_Opening);
            // 
            // mnuWordWrap
            // 
            this.mnuWordWrap.Name = "mnuWordWrap";
            this.mnuWordWrap.Size = new System.Drawing.Size(138, 22);
            this.mnuWordWrap.Text = "Word wrap";
            this.mnuWordWrap.Click += new System.EventHandler(this.mnuWordWrap_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(135, 6);
            // 
            // FreDecompressedInspector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.cmInspector;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.txtSent);
            this.Name = "FreDecompressedInspector";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.cmInspector.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public FreDecompressedInspector()
        {
        }

        private void cmInspector_Opening(object sender, CancelEventArgs e)
        {
            // The check mark is refreshed on every opening because SetControlStates can change
            // WordWrap without touching the menu item.
            this.mnuWordWrap.Checked = this.txtSent.WordWrap;
        }


        private void mnuWordWrap_Click(object sender, EventArgs e)
        {
            this.txtSent.WordWrap = !this.txtSent.WordWrap;
        }

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();

            InitializeComponent();
            txtSent.BackColor = Consts.DEFAULT_TEXT_BOX_BACKCOLOR;
            InitializeSaveMenus(cmInspector);
        }

        public override void LoadConnectionView(ConnectionView aConnectionView)
        {
            base.LoadConnectionView(aConnectionView);
            if (aConnectionView == null)
            {
                this.txtSent.Text = "";
                this.lblRatio.Text = "";
                return;
            }
            // Only views that kept all their data have sent bytes to decompress.
            if (aConnectionView.KeepData != KeepData.All)
            {
                this.txtSent.Text = DATA_NOT_AVAILABLE;
                this.lblRatio.Text = "";
                return;
            }

            // Analyse is called before DataHttpCompression and Sent are read below.
            aConnectionView.Analyse();
            // The label is cleared first so a failed or uncompressed load shows no ratio left from
            // the previous view.
            this.lblRatio.Text = "";

            try
            {
                // gzip
                if (aConnectionView.DataHttpCompression == HttpCompressionMode.GZip)
                {
                    string lText = BusinessHelper.GzipDecompressAsString(aConnectionView.Sent);
                    this.txtSent.Text = lText;
                    // The text box may change the line ends, so the bytes come from the decoded text.
                    CalculateRatio(Options.CurrentEncoding.GetByteCount(lText), aConnectionView.Sent.Length);
                }
                // deflate
                else if (aConnectionView.DataHttpCompression == HttpCompressionMode.Deflate)
                {
                    string lText = BusinessHelper.DeflateDecompressAsString(aConnectionView.Sent);
                    this.txtSent.Text = lText;
                    // The text box may change the line ends, so the bytes come from the decoded text.
                    CalculateRatio(Options.CurrentEncoding.GetByteCount(lText), aConnectionView.Sent.Length);
                }
                //not compressed
                else
                {
                    this.txtSent.Text = "Data is not compressed, or it's not compressed with GZip or Deflate";
                }
            }
            catch (Exception)
            {
                // Any exception from either decompressor ends here, and the ratio label stays
                // empty.
                this.txtSent.Text = "Unable to decompressed data";
            }
        }

        /// <summary>
        /// Gives the space saved as a share of the decompressed size; for example 250 compressed
        /// and 1000 decompressed bytes give (1000 - 250) / 1000 * 100 = 75.00 %.
        /// </summary>
        private void CalculateRatio(double aDecompressedLength,double aCompressedLength)
        {
            // (decompressedLength - compressedLength) / decompressedLength
            this.lblRatio.Text = string.Format("Ratio: {0} % - {1} bytes - {2} bytes",
                                               ( ((aDecompressedLength - aCompressedLength) / aDecompressedLength )* 100).ToString("f2"),
                                               aCompressedLength ,
                                               aDecompressedLength);
        }

        public override void SetControlStates()
        {
            // This overwrites any word-wrap choice made through the context menu.
            this.txtSent.WordWrap = Options.WordWrap;
        }

    }
}
