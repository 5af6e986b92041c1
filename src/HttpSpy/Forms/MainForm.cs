using System.Windows.Forms;

namespace HttpSpy.Forms
{
	/// <summary>
	/// The main window of the traffic views.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Empties every traffic viewer and content viewer on the form.
		/// </summary>
		public void ClearTraffic()
		{
			ClearTraffic(this);
		}

		private static void ClearTraffic(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				if (control is TrafficViewer)
					((TrafficViewer)control).Clear();
				else if (control is ContentViewer)
					((ContentViewer)control).Message = null;
				else
					ClearTraffic(control);
			}
		}
	}
}
