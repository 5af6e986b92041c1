/*
 * Dialog that edits the registration name and serial held in Core.Options. Both Register and Trial
 * write the trimmed values back before the dialog closes with OK.
 */
using System;
using System.Windows.Forms;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Forms
{
	/// <summary>
	/// Asks for the registration name and serial, or "Trial", and stores them in the options;
	/// Core checks them.
	/// </summary>
	public class FrmRegistration : FrmTcpSpyBase
	{
		private TextBox txtName;
		private TextBox txtSerial;

		protected override void DoInitializeComponent()
		{
			base.DoInitializeComponent();
			InitializeDialog(360, 130);
			txtName = AddTextBox(this, "txtName", "Name:", 12, 80, 16, 268);
			txtSerial = AddTextBox(this, "txtSerial", "Serial:", 12, 80, 46, 268);
			txtName.Text = Core.Options.RegistrationName;
			txtSerial.Text = Core.Options.RegistrationSerial;

			AddButton(this, "butTrial", "Trial", DialogResult.OK, 12, 90).Click += delegate
			{
				txtSerial.Text = "Trial";
				butOK_Click(null, EventArgs.Empty);
			};
			Button butOK = AddButton(this, "butOK", "Register", DialogResult.OK, 190, 90);
			butOK.Click += butOK_Click;
			AcceptButton = butOK;
			CancelButton = AddButton(this, "butCancel", "Cancel", DialogResult.Cancel, 272, 90);
		}

		protected override string FormTitle
		{
			get { return "Registration"; }
		}

		/// <summary>
		/// Trial also calls this after it sets the serial to "Trial".
		/// </summary>
		private void butOK_Click(object sender, EventArgs e)
		{
			Core.Options.RegistrationName = txtName.Text.Trim();
			Core.Options.RegistrationSerial = txtSerial.Text.Trim();
		}
	}
}
