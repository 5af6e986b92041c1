/*
 * Shows a request and its resent answer in one 640×480 window centred on its parent. The window is
 * split horizontally, with the request in the upper pane and the answer in the lower. Each pane is
 * a read-only text box. Title and icon come from the base constructor through the FormTitle
 * override.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.TcpSpy.Forms
{
	/// <summary>
	/// A request as it was sent, and the raw answer to sending it again.
	/// </summary>
	public class FrmRawData : FrmTcpSpyBase
	{
		public FrmRawData(string aOriginalRequest, string aResubmitResponse)
		{
			ClientSize = new Size(640, 480);
			StartPosition = FormStartPosition.CenterParent;
			SplitContainer scRaw = new SplitContainer();
			scRaw.Dock = DockStyle.Fill;
			scRaw.Orientation = Orientation.Horizontal;
			scRaw.Panel1.Controls.Add(CreateText("txtRequest", aOriginalRequest));
			scRaw.Panel2.Controls.Add(CreateText("txtResponse", aResubmitResponse));
			Controls.Add(scRaw);
		}

		/// <summary>
		/// Uses Courier New with no word wrap and scroll bars both ways, so each raw line keeps its
		/// column layout instead of being reflowed.
		/// </summary>
		private static TextBox CreateText(string aName, string aText)
		{
			TextBox lText = new TextBox();
			lText.Name = aName;
			lText.Multiline = true;
			lText.ReadOnly = true;
			lText.ScrollBars = ScrollBars.Both;
			lText.WordWrap = false;
			lText.Dock = DockStyle.Fill;
			lText.BackColor = Consts.DEFAULT_TEXT_BOX_BACKCOLOR;
			lText.Font = new Font("Courier New", 9F);
			lText.Text = aText;
			return lText;
		}

		/// <summary>
		/// The base constructor reads this to set the window text.
		/// </summary>
		protected override string FormTitle
		{
			get { return "Resend request"; }
		}
	}
}
