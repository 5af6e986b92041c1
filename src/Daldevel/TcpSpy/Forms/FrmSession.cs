using System;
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
			InitializeDialog(400, 200);
			txtName = AddTextBox(this, "txtName", "Name:", 12, 110, 16, 278);
			txtDescription = AddTextBox(this, "txtDescription", "Description:", 12, 110, 46, 278);
			txtDescription.Multiline = true;
			txtDescription.Height = 60;
			txtFileName = AddTextBox(this, "txtFileName", "File:", 12, 110, 116, 240);
			Button butBrowse = AddBrowseButton(this, txtFileName, "Session (*.xml)|*.xml|All files (*.*)|*.*", 358, 115);
			txtFileName.Enabled = butBrowse.Enabled = !aPropertiesOnly;

			// The name shown ends with " *" while the session is modified; that mark is no part of it.
			string lName = aSession.Name ?? "";
			txtName.Text = aSession.Modified && lName.EndsWith(" *") ? lName.Substring(0, lName.Length - 2) : lName;
			txtDescription.Text = aSession.Description;
			txtFileName.Text = aSession.FileName;

			Button butOK = AddButton(this, "butOK", "OK", DialogResult.None, 232, 164);
			butOK.Click += butOK_Click;
			AcceptButton = butOK;
			CancelButton = AddButton(this, "butCancel", "Cancel", DialogResult.Cancel, 314, 164);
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
				return;
			}
			fSession.Name = txtName.Text;
			fSession.Description = txtDescription.Text;
			if (!fPropertiesOnly)
				fSession.FileName = txtFileName.Text.Trim();
			DialogResult = DialogResult.OK;
		}
	}
}
