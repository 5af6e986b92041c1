/*
 * Shows the product title, the running version and a vendor link opened with Process.Start; OK is
 * both accept and cancel button.
 */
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
			InitializeDialog(320, 150);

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
			Controls.AddRange(new Control[] { lblProduct, lblVersion, lnkVendor });
			AcceptButton = CancelButton = AddButton(this, "butOK", "OK", DialogResult.OK, 228, 112);
		}

		protected override string FormTitle
		{
			get { return "About " + Consts.DEFAULT_FORM_TITLE; }
		}
	}
}
