using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.TcpSpy.Forms
{
	/// <summary>
	/// The product, its version and its vendor.
	/// </summary>
	public class FrmAbout : FrmTcpSpyBase
	{
		protected override void DoInitializeComponent()
		{
			base.DoInitializeComponent();
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 150);

			Label lblProduct = new Label();
			lblProduct.Text = Consts.DEFAULT_FORM_TITLE;
			lblProduct.Font = new Font("Tahoma", 12F, FontStyle.Bold);
			lblProduct.Location = new Point(16, 16);
			lblProduct.AutoSize = true;
			Label lblVersion = new Label();
			lblVersion.Name = "lblVersion";
			lblVersion.Text = "Version " + Application.ProductVersion;
			lblVersion.Location = new Point(18, 48);
			lblVersion.AutoSize = true;
			LinkLabel lnkVendor = new LinkLabel();
			lnkVendor.Text = "www.vendor.example";
			lnkVendor.Location = new Point(18, 72);
			lnkVendor.AutoSize = true;
			lnkVendor.LinkClicked += delegate { System.Diagnostics.Process.Start("http://" + lnkVendor.Text); };
			Button butOK = new Button();
			butOK.Text = "OK";
			butOK.DialogResult = DialogResult.OK;
			butOK.Location = new Point(228, 112);
			Controls.AddRange(new Control[] { lblProduct, lblVersion, lnkVendor, butOK });
			AcceptButton = butOK;
			CancelButton = butOK;
		}

		protected override string FormTitle
		{
			get { return "About " + Consts.DEFAULT_FORM_TITLE; }
		}
	}
}
