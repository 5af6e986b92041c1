/*
 * A modal options dialog that copies the shared Options values into its controls when it is built,
 * and writes them back only when OK passes validation. DoInitializeComponent creates the controls
 * first and then loads Options into them. butOK_Click checks the log filename and makes a bare
 * name absolute. It then stores every field and sets DialogResult to close the dialog. Cancel
 * closes without writing anything, and the Pro-only controls are hidden in other versions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using static Daldevel.TcpSpy.Manager.Core;
using Daldevel.TcpSpy.Helpers;

namespace Daldevel.TcpSpy.Forms
{
	public class FrmOption : FrmTcpSpyBase
	{
		#region Designer Generated Code

		/// <summary>
		/// InitializeComponent must run before the Options copy, because the controls do not exist
		/// until then. An encoding string not found in cbEncoding gives IndexOf -1, which leaves
		/// the list with no selection. A NumericUpDown throws if a stored value is outside its
		/// Minimum and Maximum, for example a HexSize of 0.
		/// </summary>
		protected override void DoInitializeComponent()
		{
			base.DoInitializeComponent();

			//This call is required by the Windows Form Designer.
			InitializeComponent();

			this.chkCheckForUpdateAtStartup.Checked = Options.CheckForUpdateAtStartup;
			this.chkFlattenWebMethod.Checked = Options.FlattenWebMethodName;
			this.neMaxConnection.Value = Options.MaxConnection;
			this.txtOutputFileName.Text = Options.OutputFileName;
			this.chkForceGarbageCollectOnClear.Checked = Options.ForceGCOnClear;
			this.chkShowMemUsage.Checked = Options.ShowMemUsage;
			this.cbEncoding.SelectedIndex = this.cbEncoding.Items.IndexOf(Options.CurrentEncodingString);
            this.chkWordWrap.Checked = Options.WordWrap;
            this.nudXmlIndent.Value = Options.XmlIndentation;
            this.nudHexSize.Value = Options.HexSize;

            this.nudXmlIndent.Visible = (Daldevel.TcpSpy.Manager.Core.Version == VersionType.Pro);
            this.nudHexSize.Visible = (Daldevel.TcpSpy.Manager.Core.Version == VersionType.Pro);
            this.lblHexView.Visible = (Daldevel.TcpSpy.Manager.Core.Version == VersionType.Pro);
            this.lblHexViewBytes.Visible = (Daldevel.TcpSpy.Manager.Core.Version == VersionType.Pro);
            this.lblXmlIndent.Visible = (Daldevel.TcpSpy.Manager.Core.Version == VersionType.Pro);

        }

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabPage tpGeneral;
		private System.Windows.Forms.NumericUpDown neMaxConnection;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.Button butSelectFilename;
		private System.Windows.Forms.TextBox txtOutputFileName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chkFlattenWebMethod;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.Button butOK;
		private System.Windows.Forms.CheckBox chkForceGarbageCollectOnClear;
		private System.Windows.Forms.CheckBox chkShowMemUsage;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chkWordWrap;
		private System.Windows.Forms.TabPage tpInspector;
		private System.Windows.Forms.NumericUpDown nudXmlIndent;
		private System.Windows.Forms.Label lblXmlIndent;
		private System.Windows.Forms.Label lblEncoding;
		internal System.Windows.Forms.ComboBox cbEncoding;
        private System.Windows.Forms.Label lblHexViewBytes;
        private System.Windows.Forms.NumericUpDown nudHexSize;
        private System.Windows.Forms.Label lblHexView;
        private System.Windows.Forms.CheckBox chkCheckForUpdateAtStartup;
        private Daldevel.TcpSpy.Frames.FreWizardHeader freWizardHeader1;

		private void butOK_Click(object sender, System.EventArgs e)
		{
			// For a bare name such as "log.xml", GetDirectoryName returns an empty string, so only
			// a path with a folder part gets the existence check.
			string lDirectory = String.IsNullOrEmpty(this.txtOutputFileName.Text) ? "" : System.IO.Path.GetDirectoryName(this.txtOutputFileName.Text);
			if(String.IsNullOrEmpty(this.txtOutputFileName.Text) || (!String.IsNullOrEmpty(lDirectory) && !System.IO.Directory.Exists(lDirectory)))
			{
                // Returning without setting DialogResult keeps the dialog open, because butOK's
                // DialogResult is None.
                GuiHelper.ShowValidationMessage("Invalid log filename directory!");
			    return;
			}
			if(String.IsNullOrEmpty(lDirectory))
			{
				// For example, "log.xml" becomes the current working directory joined with
				// "log.xml".
				this.txtOutputFileName.Text = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), this.txtOutputFileName.Text);
			}
			Options.OutputFileName = this.txtOutputFileName.Text;

			Options.CheckForUpdateAtStartup = this.chkCheckForUpdateAtStartup.Checked;
			Options.FlattenWebMethodName = this.chkFlattenWebMethod.Checked;
			Options.MaxConnection = (int)this.neMaxConnection.Value;
			Options.ForceGCOnClear = this.chkForceGarbageCollectOnClear.Checked;
			Options.ShowMemUsage = this.chkShowMemUsage.Checked;
			Options.CurrentEncodingString = this.cbEncoding.Text;
            Options.WordWrap = chkWordWrap.Checked;
            Options.XmlIndentation = (int)this.nudXmlIndent.Value;
            Options.HexSize = (int)this.nudHexSize.Value;
			// Setting DialogResult here closes the modal dialog only after every option has been
			// written.
			DialogResult = DialogResult.OK;
		}

		private void butSelectFilename_Click(object sender, System.EventArgs e)
		{
            string fileName = GuiHelper.SaveFile("Session (*.xml)|*.xml|All files (*.*)|*.*",
                                                this.txtOutputFileName.Text);
			// An empty result, as from a cancelled dialog, keeps the existing filename.
			if(!String.IsNullOrEmpty(fileName))
			{
				this.txtOutputFileName.Text = fileName;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{           
			this.tpGeneral = new System.Windows.Forms.TabPage();
			this.chkFlattenWebMethod = new System.Windows.Forms.CheckBox();
			this.chkCheckForUpdateAtStartup = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.chkShowMemUsage = new System.Windows.Forms.CheckBox();
			this.chkForceGarbageCollectOnClear = new System.Windows.Forms.CheckBox();
			this.butSelectFilename = new System.Windows.Forms.Button();
			this.txtOutputFileName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.neMaxConnection = new System.Windows.Forms.NumericUpDown();
			this.chkWordWrap = new System.Windows.Forms.CheckBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpInspector = new System.Windows.Forms.TabPage();
            this.lblHexViewBytes = new System.Windows.Forms.Label();
            this.nudHexSize = new System.Windows.Forms.NumericUpDown();
            this.lblHexView = new System.Windows.Forms.Label();
			this.nudXmlIndent = new System.Windows.Forms.NumericUpDown();
			this.lblXmlIndent = new System.Windows.Forms.Label();
			this.lblEncoding = new System.Windows.Forms.Label();
			this.cbEncoding = new System.Windows.Forms.ComboBox();
			this.butCancel = new System.Windows.Forms.Button();
			this.butOK = new System.Windows.Forms.Button();
            this.freWizardHeader1 = new Daldevel.TcpSpy.Frames.FreWizardHeader();
			this.tpGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.neMaxConnection)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tpInspector.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudHexSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudXmlIndent)).BeginInit();
			this.SuspendLayout();
			// 
			// tpGeneral
			// 
			this.tpGeneral.Controls.Add(this.chkFlattenWebMethod);
			this.tpGeneral.Controls.Add(this.chkCheckForUpdateAtStartup);
			this.tpGeneral.Controls.Add(this.label4);
			this.tpGeneral.Controls.Add(this.label3);
			this.tpGeneral.Controls.Add(this.chkShowMemUsage);
			this.tpGeneral.Controls.Add(this.chkForceGarbageCollectOnClear);
			this.tpGeneral.Controls.Add(this.butSelectFilename);
			this.tpGeneral.Controls.Add(this.txtOutputFileName);
			this.tpGeneral.Controls.Add(this.label2);
			this.tpGeneral.Controls.Add(this.label1);
			this.tpGeneral.Controls.Add(this.neMaxConnection);
			this.tpGeneral.Location = new System.Drawing.Point(4, 22);
			this.tpGeneral.Name = "tpGeneral";
			this.tpGeneral.Padding = new System.Windows.Forms.Padding(3);
			this.tpGeneral.Size = new System.Drawing.Size(459, 235);
			this.tpGeneral.TabIndex = 1;
			this.tpGeneral.Text = "General";
			this.tpGeneral.UseVisualStyleBackColor = true;
            // 
            // chkFlattenWebMethod
            // 
            this.chkFlattenWebMethod.Location = new System.Drawing.Point(14, 42);
            this.chkFlattenWebMethod.Name = "chkFlattenWebMethod";
            this.chkFlattenWebMethod.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkFlattenWebMethod.Size = new System.Drawing.Size(131, 23);
            this.chkFlattenWebMethod.TabIndex = 2;
            this.chkFlattenWebMethod.Text = "Shorten Web Method";
            this.chkFlattenWebMethod.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkFlattenWebMethod.UseVisualStyleBackColor = true;
            // 
            // chkCheckForUpdateAtStartup
            // 
            this.chkCheckForUpdateAtStartup.Location = new System.Drawing.Point(17, 9);
            this.chkCheckForUpdateAtStartup.Name = "chkCheckForUpdateAtStartup";
            this.chkCheckForUpdateAtStartup.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkCheckForUpdateAtStartup.Size = new System.Drawing.Size(128, 31);
            this.chkCheckForUpdateAtStartup.TabIndex = 10;
            this.chkCheckForUpdateAtStartup.Text = "Check for update at startup";
            this.chkCheckForUpdateAtStartup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkCheckForUpdateAtStartup.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(165, 60);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Short: GetData";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(165, 43);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(197, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Long: http://www.tempuri.org/GetData";
            // 
            // chkShowMemUsage
            // 
            this.chkShowMemUsage.Location = new System.Drawing.Point(128, 152);
            this.chkShowMemUsage.Name = "chkShowMemUsage";
            this.chkShowMemUsage.Size = new System.Drawing.Size(190, 25);
            this.chkShowMemUsage.TabIndex = 9;
            this.chkShowMemUsage.Text = "Show memory usage in status bar";
            this.chkShowMemUsage.UseVisualStyleBackColor = true;
            // 
            // chkForceGarbageCollectOnClear
            // 
            this.chkForceGarbageCollectOnClear.Location = new System.Drawing.Point(128, 131);
            this.chkForceGarbageCollectOnClear.Name = "chkForceGarbageCollectOnClear";
            this.chkForceGarbageCollectOnClear.Size = new System.Drawing.Size(185, 25);
            this.chkForceGarbageCollectOnClear.TabIndex = 8;
            this.chkForceGarbageCollectOnClear.Text = "Force Garbage Collect on clear";
            this.chkForceGarbageCollectOnClear.UseVisualStyleBackColor = true;
            // 
            // butSelectFilename
            // 
            this.butSelectFilename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butSelectFilename.Location = new System.Drawing.Point(408, 86);
            this.butSelectFilename.Name = "butSelectFilename";
            this.butSelectFilename.Size = new System.Drawing.Size(29, 23);
            this.butSelectFilename.TabIndex = 7;
            this.butSelectFilename.Text = "...";
            this.butSelectFilename.UseVisualStyleBackColor = true;
            this.butSelectFilename.Click += new System.EventHandler(this.butSelectFilename_Click);
            // 
            // txtOutputFileName
            // 
            this.txtOutputFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOutputFileName.Location = new System.Drawing.Point(128, 86);
            this.txtOutputFileName.Name = "txtOutputFileName";
            this.txtOutputFileName.Size = new System.Drawing.Size(273, 21);
            this.txtOutputFileName.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 88);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(67, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Log filename";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 187);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Max connection";
            this.label1.Visible = false;
            // 
            // neMaxConnection
            // 
            this.neMaxConnection.Location = new System.Drawing.Point(128, 183);
            this.neMaxConnection.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.neMaxConnection.Name = "neMaxConnection";
            this.neMaxConnection.Size = new System.Drawing.Size(73, 21);
            this.neMaxConnection.TabIndex = 1;
            this.neMaxConnection.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.neMaxConnection.Visible = false;
            // 
            // chkWordWrap
            // 
            this.chkWordWrap.AutoSize = true;
            this.chkWordWrap.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkWordWrap.Location = new System.Drawing.Point(242, 21);
            this.chkWordWrap.Name = "chkWordWrap";
            this.chkWordWrap.Size = new System.Drawing.Size(162, 17);
            this.chkWordWrap.TabIndex = 7;
            this.chkWordWrap.Text = "Word wrap in inspector view";
            this.chkWordWrap.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tpGeneral);
            this.tabControl1.Controls.Add(this.tpInspector);
            this.tabControl1.Location = new System.Drawing.Point(8, 70);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(467, 261);
            this.tabControl1.TabIndex = 0;
            // 
            // tpInspector
            // 
            this.tpInspector.Controls.Add(this.lblHexViewBytes);
            this.tpInspector.Controls.Add(this.nudHexSize);
            this.tpInspector.Controls.Add(this.lblHexView);
            this.tpInspector.Controls.Add(this.nudXmlIndent);
            this.tpInspector.Controls.Add(this.lblXmlIndent);
            this.tpInspector.Controls.Add(this.lblEncoding);
            this.tpInspector.Controls.Add(this.cbEncoding);
            this.tpInspector.Controls.Add(this.chkWordWrap);
            this.tpInspector.Location = new System.Drawing.Point(4, 22);
            this.tpInspector.Name = "tpInspector";
            this.tpInspector.Padding = new System.Windows.Forms.Padding(3);
            this.tpInspector.Size = new System.Drawing.Size(459, 224);
            this.tpInspector.TabIndex = 2;
            this.tpInspector.Text = "Inspectors";
            this.tpInspector.UseVisualStyleBackColor = true;
            // 
            // lblHexViewBytes
            // 
            this.lblHexViewBytes.AutoSize = true;
            this.lblHexViewBytes.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblHexViewBytes.Location = new System.Drawing.Point(180, 95);
            this.lblHexViewBytes.Name = "lblHexViewBytes";
            this.lblHexViewBytes.Size = new System.Drawing.Size(34, 13);
            this.lblHexViewBytes.TabIndex = 6;
            this.lblHexViewBytes.Text = "bytes";
            // 
            // nudHexSize
            // 
            this.nudHexSize.Location = new System.Drawing.Point(101, 87);
            this.nudHexSize.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nudHexSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudHexSize.Name = "nudHexSize";
            this.nudHexSize.Size = new System.Drawing.Size(73, 21);
            this.nudHexSize.TabIndex = 5;
            this.nudHexSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblHexView
            // 
            this.lblHexView.AutoSize = true;
            this.lblHexView.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblHexView.Location = new System.Drawing.Point(14, 92);
            this.lblHexView.Name = "lblHexView";
            this.lblHexView.Size = new System.Drawing.Size(72, 13);
            this.lblHexView.TabIndex = 4;
            this.lblHexView.Text = "Hex view size";
            // 
            // nudXmlIndent
            // 
            this.nudXmlIndent.Location = new System.Drawing.Point(101, 51);
            this.nudXmlIndent.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.nudXmlIndent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudXmlIndent.Name = "nudXmlIndent";
            this.nudXmlIndent.Size = new System.Drawing.Size(73, 21);
            this.nudXmlIndent.TabIndex = 3;
            this.nudXmlIndent.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblXmlIndent
            // 
            this.lblXmlIndent.AutoSize = true;
            this.lblXmlIndent.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblXmlIndent.Location = new System.Drawing.Point(14, 56);
            this.lblXmlIndent.Name = "lblXmlIndent";
            this.lblXmlIndent.Size = new System.Drawing.Size(80, 13);
            this.lblXmlIndent.TabIndex = 2;
            this.lblXmlIndent.Text = "Xml indentation";
            // 
            // lblEncoding
            // 
            this.lblEncoding.AutoSize = true;
            this.lblEncoding.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEncoding.Location = new System.Drawing.Point(14, 21);
            this.lblEncoding.Name = "lblEncoding";
            this.lblEncoding.Size = new System.Drawing.Size(50, 13);
            this.lblEncoding.TabIndex = 0;
            this.lblEncoding.Text = "Encoding";
            // 
            // cbEncoding
            // 
            this.cbEncoding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEncoding.FormattingEnabled = true;
            this.cbEncoding.Items.AddRange(new object[] {
            "Default",
            "ASCII",
            "BigEndianUnicode",
            "Unicode",
            "UTF8",
            "UTF7",
            "UTF32"});
            this.cbEncoding.Location = new System.Drawing.Point(101, 18);
            this.cbEncoding.Name = "cbEncoding";
            this.cbEncoding.Size = new System.Drawing.Size(95, 21);
            this.cbEncoding.TabIndex = 1;
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.Location = new System.Drawing.Point(397, 335);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(75, 23);
            this.butCancel.TabIndex = 2;
            this.butCancel.Text = "Cancel";
            this.butCancel.UseVisualStyleBackColor = true;
            // 
            // butOK
            // 
            this.butOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butOK.DialogResult = System.Windows.Forms.DialogResult.None;
            this.butOK.Location = new System.Drawing.Point(316, 335);
            this.butOK.Name = "butOK";
            this.butOK.Size = new System.Drawing.Size(75, 23);
            this.butOK.TabIndex = 1;
            this.butOK.Text = "OK";
            this.butOK.UseVisualStyleBackColor = true;
            this.butOK.Click += new System.EventHandler(this.butOK_Click);
            // 
            // freWizardHeader1
            // 
            this.freWizardHeader1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.freWizardHeader1.Dock = System.Windows.Forms.DockStyle.Top;
            this.freWizardHeader1.Location = new System.Drawing.Point(0, 0);
            this.freWizardHeader1.Name = "freWizardHeader1";
            this.freWizardHeader1.Size = new System.Drawing.Size(482, 61);
            this.freWizardHeader1.SubTitle = "Application options";
            this.freWizardHeader1.TabIndex = 4;
            this.freWizardHeader1.Title = "TCP Spy .NET";
            // 
            // FrmOption
            // 
            this.AcceptButton = this.butOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ClientSize = new System.Drawing.Size(482, 364);
            this.Controls.Add(this.freWizardHeader1);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOK);
            this.Controls.Add(this.tabControl1);
            this.Name = "FrmOption";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.tpGeneral.ResumeLayout(false);
            this.tpGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.neMaxConnection)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tpInspector.ResumeLayout(false);
            this.tpInspector.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudHexSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudXmlIndent)).EndInit();
            this.ResumeLayout(false);
		}
		#endregion
	}
}
