/*
 * Builds the capture settings dialog in code and fills it from Core.Options. Only the group of the
 * selected mode is enabled. OK has no DialogResult of its own, so a failed check leaves the dialog
 * open; only when every check passes are the fields written back to Core.Options and the dialog
 * closed with OK. Combo positions stand for enum values in both directions, so item order must
 * follow the order of the enum members.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Forms
{
	/// <summary>
	/// The capture settings: native relay or web site proxy, their addresses and filters, the data
	/// kept and where it goes. OK checks the fields and stores them in the options; Cancel
	/// changes nothing.
	/// </summary>
	public class FrmConnection : FrmTcpSpyBase
	{
		private RadioButton rbWebSite;
		private RadioButton rbNative;
		private TextBox txtSourceIP;
		private TextBox txtSourcePort;
		private TextBox txtDestinationIP;
		private TextBox txtDestinationPort;
		private TextBox txtWebListenPort;
		private ComboBox cbWebProfileType;
		private TextBox txtIncludedWebSites;
		private TextBox txtExcludedWebSites;
		private CheckBox chkDisableWebCache;
		private ComboBox cbKeepData;
		private ComboBox cbLogType;
		private TextBox txtOutputFileName;
		private CheckBox chkStartImmediatly;
		private GroupBox gbNative;
		private GroupBox gbWebSite;
		/// <summary>
		/// fTop is the next free row inside the web site group for AddSiteList. It starts at 76 and
		/// each call adds 76: labels at 76 and 152, boxes at 96 and 172, and the check box at 230.
		/// </summary>
		private int fTop;

		/// <summary>
		/// LoadOptions runs last because it needs every control to exist. One CheckedChanged
		/// handler covers both radio buttons, since checking one clears the other in the same
		/// container.
		/// </summary>
		protected override void DoInitializeComponent()
		{
			base.DoInitializeComponent();
			InitializeDialog(440, 580);

			rbWebSite = new RadioButton();
			rbWebSite.Name = "rbWebSite";
			rbWebSite.Text = "Web site: local HTTP proxy";
			rbWebSite.Location = new Point(12, 10);
			rbWebSite.AutoSize = true;
			rbNative = new RadioButton();
			rbNative.Name = "rbNative";
			rbNative.Text = "Native: relay a TCP port";
			rbNative.Location = new Point(220, 10);
			rbNative.AutoSize = true;
			rbWebSite.CheckedChanged += delegate { SetControlStates(); };
			Controls.Add(rbWebSite);
			Controls.Add(rbNative);

			gbNative = AddGroup("Native", 36, 80);
			txtSourceIP = AddTextBox(gbNative, "txtSourceIP", "Source IP:", 20, 0);
			txtSourcePort = AddTextBox(gbNative, "txtSourcePort", "Port:", 20, 1);
			txtDestinationIP = AddTextBox(gbNative, "txtDestinationIP", "Destination IP:", 48, 0);
			txtDestinationPort = AddTextBox(gbNative, "txtDestinationPort", "Port:", 48, 1);

			gbWebSite = AddGroup("Web site", 122, 250);
			txtWebListenPort = AddTextBox(gbWebSite, "txtWebListenPort", "Listen port:", 20, 0);
			cbWebProfileType = AddComboBox(gbWebSite, "Show:", 48, "All web sites", "All but the excluded web sites", "Only the included web sites");
			fTop = 76;
			txtIncludedWebSites = AddSiteList(gbWebSite, "Included web sites (one a line):");
			txtExcludedWebSites = AddSiteList(gbWebSite, "Excluded web sites (one a line):");
			chkDisableWebCache = new CheckBox();
			chkDisableWebCache.Text = "Disable the web cache";
			chkDisableWebCache.Location = new Point(10, fTop + 2);
			chkDisableWebCache.AutoSize = true;
			gbWebSite.Controls.Add(chkDisableWebCache);

			GroupBox gbData = AddGroup("Data", 378, 150);
			cbKeepData = AddComboBox(gbData, "Keep data:", 20, "None", "Request header only", "All");
			cbLogType = AddComboBox(gbData, "Log to:", 48, "Memory", "File", "Both");
			txtOutputFileName = AddTextBox(gbData, "txtOutputFileName", "Log file:", 76, 0);
			txtOutputFileName.Width = 250;
			AddBrowseButton(gbData, txtOutputFileName, "Log (*.log)|*.log|All files (*.*)|*.*", 370, 74);
			chkStartImmediatly = new CheckBox();
			chkStartImmediatly.Text = "Start the spy now";
			chkStartImmediatly.Location = new Point(10, 108);
			chkStartImmediatly.AutoSize = true;
			gbData.Controls.Add(chkStartImmediatly);

			Button butOK = AddButton(this, "butOK", "OK", DialogResult.None, 270, 544);
			butOK.Click += butOK_Click;
			AcceptButton = butOK;
			CancelButton = AddButton(this, "butCancel", "Cancel", DialogResult.Cancel, 352, 544);

			LoadOptions();
		}

		protected override string FormTitle
		{
			get { return "Connection"; }
		}

		private GroupBox AddGroup(string aText, int aTop, int aHeight)
		{
			GroupBox lGroup = new GroupBox();
			lGroup.Text = aText;
			lGroup.Location = new Point(12, aTop);
			lGroup.Size = new Size(416, aHeight);
			Controls.Add(lGroup);
			return lGroup;
		}

		/// <summary>
		/// A labelled text box in the left (column 0) or right (column 1) half of a row.
		/// </summary>
		private static TextBox AddTextBox(GroupBox aGroup, string aName, string aLabel, int aTop, int aColumn)
		{
			// Column 0 puts its label at x 10 and a 160-wide box at x 110; column 1 puts its label
			// at 290 and a 70-wide box at 330.
			return AddTextBox(aGroup, aName, aLabel, aColumn == 0 ? 10 : 290, aColumn == 0 ? 110 : 330, aTop, aColumn == 0 ? 160 : 70);
		}

		private static ComboBox AddComboBox(GroupBox aGroup, string aLabel, int aTop, params string[] aItems)
		{
			AddLabel(aGroup, aLabel, 10, aTop);
			ComboBox lCombo = new ComboBox();
			// The list only allows its own items, so the selected index is always an item position
			// that can be cast to an enum; for example, "Request header only" at index 1 is
			// KeepData.RequestHeaderOnly.
			lCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			lCombo.Location = new Point(110, aTop);
			lCombo.Width = 290;
			lCombo.Items.AddRange(aItems);
			aGroup.Controls.Add(lCombo);
			return lCombo;
		}

		private TextBox AddSiteList(GroupBox aGroup, string aLabel)
		{
			AddLabel(aGroup, aLabel, 10, fTop);
			TextBox lText = new TextBox();
			lText.Multiline = true;
			lText.ScrollBars = ScrollBars.Vertical;
			lText.AcceptsReturn = true;
			lText.Location = new Point(10, fTop + 20);
			lText.Size = new Size(390, 50);
			aGroup.Controls.Add(lText);
			fTop += 76;
			return lText;
		}

		private void LoadOptions()
		{
			Option lOptions = Core.Options;
			rbWebSite.Checked = lOptions.ProfileType == ProfileType.WebSite;
			rbNative.Checked = lOptions.ProfileType == ProfileType.NativeObject;
			txtSourceIP.Text = lOptions.SourceIP;
			txtSourcePort.Text = lOptions.SourcePort.ToString();
			txtDestinationIP.Text = lOptions.DestinationIP;
			txtDestinationPort.Text = lOptions.DestinationPort.ToString();
			txtWebListenPort.Text = lOptions.WebListenPort.ToString();
			// These casts take the enum's value as the item index, so the enum order must match
			// the combo item order.
			cbWebProfileType.SelectedIndex = (int)lOptions.WebProfileType;
			txtIncludedWebSites.Lines = lOptions.IncludedWebSites;
			txtExcludedWebSites.Lines = lOptions.ExcludedWebSites;
			chkDisableWebCache.Checked = lOptions.DisableWebCache;
			cbKeepData.SelectedIndex = (int)lOptions.CurrentKeepData;
			cbLogType.SelectedIndex = (int)lOptions.CurrentLogType;
			txtOutputFileName.Text = lOptions.OutputFileName;
			chkStartImmediatly.Checked = lOptions.StartImmediatly;
			// Called directly because setting Checked raises no event when rbWebSite does not
			// change, which happens when native mode is loaded.
			SetControlStates();
		}

		private void SetControlStates()
		{
			gbNative.Enabled = rbNative.Checked;
			gbWebSite.Enabled = rbWebSite.Checked;
		}

		/// <summary>
		/// A port from 1 to 65535; otherwise the message is shown and false returned.
		/// </summary>
		private static bool CheckPort(TextBox aText, string aName, out int aPort)
		{
			// A port passes only from 1 through 65535; "0" or "70000" fails with the message.
			if (BusinessHelper.TryIntParse(aText.Text, out aPort) && aPort > 0 && aPort <= 65535)
				return true;
			GuiHelper.ShowValidationMessage(String.Format("The {0} must be a number from 1 to 65535!", aName));
			aText.Focus();
			return false;
		}

		private static bool CheckAddress(TextBox aText, string aName)
		{
			// The trimmed text passes only when GetIPAddress returns an address.
			if (BusinessHelper.GetIPAddress(aText.Text.Trim()) != null)
				return true;
			GuiHelper.ShowValidationMessage(String.Format("The {0} is not a known address!", aName));
			aText.Focus();
			return false;
		}

		private static string[] GetSites(TextBox aText)
		{
			// Blank lines are dropped, but kept lines are not trimmed.
			return Array.FindAll(aText.Lines, delegate(string s) { return s.Trim().Length > 0; });
		}

		private void butOK_Click(object sender, EventArgs e)
		{
			int lSourcePort = 0, lDestinationPort = 0, lWebListenPort = 0;
			// The && chain stops at the first field that fails, so only one message shows and
			// focus goes to that field. The ports are filled only when they parse.
			if (rbNative.Checked && !(CheckAddress(txtSourceIP, "source IP") && CheckPort(txtSourcePort, "source port", out lSourcePort)
				&& CheckAddress(txtDestinationIP, "destination IP") && CheckPort(txtDestinationPort, "destination port", out lDestinationPort)))
				return;
			if (rbWebSite.Checked && !CheckPort(txtWebListenPort, "listen port", out lWebListenPort))
				return;
			// A log file name is needed unless the log goes to memory only. A bare file name has
			// no directory part, so no directory check applies to it.
			string lDirectory = Path.GetDirectoryName(txtOutputFileName.Text);
			if (cbLogType.SelectedIndex != (int)LogType.Memory && (txtOutputFileName.Text.Trim().Length == 0 || (!String.IsNullOrEmpty(lDirectory) && !Directory.Exists(lDirectory))))
			{
				GuiHelper.ShowValidationMessage("Invalid log filename directory!");
				return;
			}

			Option lOptions = Core.Options;
			// Only the addresses and ports of the chosen mode are stored; the other mode keeps its
			// saved values. The site lists and filters are stored either way.
			lOptions.ProfileType = rbNative.Checked ? ProfileType.NativeObject : ProfileType.WebSite;
			if (rbNative.Checked)
			{
				lOptions.SourceIP = txtSourceIP.Text.Trim();
				lOptions.SourcePort = lSourcePort;
				lOptions.DestinationIP = txtDestinationIP.Text.Trim();
				lOptions.DestinationPort = lDestinationPort;
			}
			else
			{
				lOptions.WebListenPort = lWebListenPort;
			}
			lOptions.WebProfileType = (WebProfileType)cbWebProfileType.SelectedIndex;
			lOptions.IncludedWebSites = GetSites(txtIncludedWebSites);
			lOptions.ExcludedWebSites = GetSites(txtExcludedWebSites);
			lOptions.DisableWebCache = chkDisableWebCache.Checked;
			lOptions.CurrentKeepData = (KeepData)cbKeepData.SelectedIndex;
			lOptions.CurrentLogType = (LogType)cbLogType.SelectedIndex;
			lOptions.OutputFileName = txtOutputFileName.Text;
			lOptions.StartImmediatly = chkStartImmediatly.Checked;
			// Setting DialogResult is what closes the modal dialog with OK.
			DialogResult = DialogResult.OK;
		}
	}
}
