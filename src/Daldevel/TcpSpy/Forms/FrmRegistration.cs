using System;
using System.Drawing;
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
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 130);
			txtName = AddField("Name:", 16);
			txtSerial = AddField("Serial:", 46);
			txtName.Text = Core.Options.RegistrationName;
			txtSerial.Text = Core.Options.RegistrationSerial;

			Button butTrial = new Button();
			butTrial.Text = "Trial";
			butTrial.Location = new Point(12, 90);
			butTrial.Click += delegate
			{
				txtSerial.Text = "Trial";
				butOK_Click(null, EventArgs.Empty);
				DialogResult = DialogResult.OK;
			};
			Button butOK = new Button();
			butOK.Text = "Register";
			butOK.DialogResult = DialogResult.OK;
			butOK.Location = new Point(190, 90);
			butOK.Click += butOK_Click;
			Button butCancel = new Button();
			butCancel.Text = "Cancel";
			butCancel.DialogResult = DialogResult.Cancel;
			butCancel.Location = new Point(272, 90);
			Controls.AddRange(new Control[] { butTrial, butOK, butCancel });
			AcceptButton = butOK;
			CancelButton = butCancel;
		}

		private TextBox AddField(string aLabel, int aTop)
		{
			Label lLabel = new Label();
			lLabel.Text = aLabel;
			lLabel.Location = new Point(12, aTop + 3);
			lLabel.AutoSize = true;
			TextBox lText = new TextBox();
			lText.Location = new Point(80, aTop);
			lText.Width = 268;
			Controls.Add(lLabel);
			Controls.Add(lText);
			return lText;
		}

		protected override string FormTitle
		{
			get { return "Registration"; }
		}

		private void butOK_Click(object sender, EventArgs e)
		{
			Core.Options.RegistrationName = txtName.Text.Trim();
			Core.Options.RegistrationSerial = txtSerial.Text.Trim();
		}
	}
}
