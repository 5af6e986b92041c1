/*
 * Borderless, topmost 360×140 window centred on the screen and kept out of the taskbar. It shows
 * the product title and the running application's product version in white on a blue background.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.TcpSpy.Forms
{
	/// <summary>
	/// The borderless start-up splash: product name and version.
	/// </summary>
	public class FrmSplashScreen : Form
	{
		/// <summary>
		/// Derives from Form, not FrmTcpSpyBase, so it takes none of the base title, icon or font.
		/// </summary>
		public FrmSplashScreen()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			TopMost = true;
			ClientSize = new Size(360, 140);
			BackColor = Color.FromArgb(129, 169, 226);

			Label lblProduct = new Label();
			lblProduct.Text = Consts.DEFAULT_FORM_TITLE;
			lblProduct.Font = new Font("Tahoma", 18F, FontStyle.Bold);
			lblProduct.ForeColor = Color.White;
			lblProduct.Location = new Point(24, 36);
			lblProduct.AutoSize = true;
			Label lblVersion = new Label();
			lblVersion.Text = "Version " + Application.ProductVersion;
			lblVersion.ForeColor = Color.White;
			lblVersion.Location = new Point(28, 84);
			lblVersion.AutoSize = true;
			Controls.Add(lblProduct);
			Controls.Add(lblVersion);
		}
	}
}
