using System;
using System.Drawing;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;

namespace Daldevel.TcpSpy.Forms
{
	/// <summary>
	/// Edits a session's name and description. Unless it only shows the properties, it also asks
	/// for the file the session is saved to, which OK requires.
	/// </summary>
	public class FrmSession : FrmTcpSpyBase
	{
		private readonly ProfileSession fSession;
		private readonly bool fPropertiesOnly;
		private TextBox txtName;
		private TextBox txtDescription;
		private TextBox txtFileName;

		public FrmSession(ProfileSession aSession)
			: this(aSession, false)
		{
		}

		public FrmSession(ProfileSession aSession, bool aPropertiesOnly)
		{
			fSession = aSession;
			fPropertiesOnly = aPropertiesOnly;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(400, 200);
			txtName = AddField("txtName", "Name:", 16, 20);
			txtDescription = AddField("txtDescription", "Description:", 46, 60);
			txtDescription.Multiline = true;
			txtFileName = AddField("txtFileName", "File:", 116, 20);
			txtFileName.Width = 240;
			Button butBrowse = new Button();
			butBrowse.Text = "...";
			butBrowse.Location = new Point(358, 115);
			butBrowse.Width = 30;
			butBrowse.Click += delegate
			{
				string lFileName = GuiHelper.SaveFile("Session (*.xml)|*.xml|All files (*.*)|*.*", txtFileName.Text);
				if (!String.IsNullOrEmpty(lFileName))
					txtFileName.Text = lFileName;
			};
			Controls.Add(butBrowse);
			txtFileName.Enabled = butBrowse.Enabled = !aPropertiesOnly;

			// The name shown ends with " *" while the session is modified; that mark is no part of it.
			string lName = aSession.Name ?? "";
			txtName.Text = aSession.Modified && lName.EndsWith(" *") ? lName.Substring(0, lName.Length - 2) : lName;
			txtDescription.Text = aSession.Description;
			txtFileName.Text = aSession.FileName;

			Button butOK = new Button();
			butOK.Name = "butOK";
			butOK.Text = "OK";
			butOK.DialogResult = DialogResult.OK;
			butOK.Location = new Point(232, 164);
			butOK.Click += butOK_Click;
			Button butCancel = new Button();
			butCancel.Text = "Cancel";
			butCancel.DialogResult = DialogResult.Cancel;
			butCancel.Location = new Point(314, 164);
			Controls.Add(butOK);
			Controls.Add(butCancel);
			AcceptButton = butOK;
			CancelButton = butCancel;
		}

		private TextBox AddField(string aName, string aLabel, int aTop, int aHeight)
		{
			Label lLabel = new Label();
			lLabel.Text = aLabel;
			lLabel.Location = new Point(12, aTop + 3);
			lLabel.AutoSize = true;
			TextBox lText = new TextBox();
			lText.Name = aName;
			lText.Location = new Point(110, aTop);
			lText.Size = new Size(278, aHeight);
			Controls.Add(lLabel);
			Controls.Add(lText);
			return lText;
		}

		protected override string FormTitle
		{
			get { return "Session"; }
		}

		private void butOK_Click(object sender, EventArgs e)
		{
			if (!fPropertiesOnly && txtFileName.Text.Trim().Length == 0)
			{
				GuiHelper.ShowValidationMessage("Please choose the file of the session!");
				DialogResult = DialogResult.None;
				return;
			}
			fSession.Name = txtName.Text;
			fSession.Description = txtDescription.Text;
			if (!fPropertiesOnly)
				fSession.FileName = txtFileName.Text.Trim();
		}
	}
}
