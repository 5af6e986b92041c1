using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daldevel.TcpSpy.Helpers;
using Daldevel.Utils;

namespace Daldevel.TcpSpy.Forms
{
	/// <summary>
	/// Base of the program's forms: builds its controls in DoInitializeComponent, then takes the
	/// title, icon and font of the program.
	/// </summary>
	public class FrmTcpSpyBase : Form
	{
		public FrmTcpSpyBase()
		{
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				return;
			Font = new Font("Tahoma", 8.25F);
			DoInitializeComponent();
			Text = FormTitle;
			Icon = WinFormsUtils.ApplicationIcon;
		}

		protected virtual void DoInitializeComponent()
		{
		}

		protected virtual string FormTitle
		{
			get { return Consts.DEFAULT_FORM_TITLE; }
		}

		/// <summary>
		/// Makes the form a fixed dialog of that client size, centred on its owner.
		/// </summary>
		protected void InitializeDialog(int aWidth, int aHeight)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(aWidth, aHeight);
		}

		/// <summary>
		/// A button of the parent; a result other than None closes the dialog with it.
		/// </summary>
		protected static Button AddButton(Control aParent, string aName, string aText, DialogResult aResult, int aLeft, int aTop)
		{
			Button lButton = new Button();
			lButton.Name = aName;
			lButton.Text = aText;
			lButton.DialogResult = aResult;
			lButton.Location = new Point(aLeft, aTop);
			aParent.Controls.Add(lButton);
			return lButton;
		}

		/// <summary>
		/// A "..." button that asks for a file to save and puts the name chosen in the text box;
		/// cancelling keeps the text.
		/// </summary>
		protected static Button AddBrowseButton(Control aParent, TextBox aText, string aFilter, int aLeft, int aTop)
		{
			Button lButton = AddButton(aParent, "butBrowse", "...", DialogResult.None, aLeft, aTop);
			lButton.Width = 30;
			lButton.Click += delegate
			{
				string lFileName = GuiHelper.SaveFile(aFilter, aText.Text);
				if (!String.IsNullOrEmpty(lFileName))
					aText.Text = lFileName;
			};
			return lButton;
		}

		protected static void AddLabel(Control aParent, string aText, int aLeft, int aTop)
		{
			Label lLabel = new Label();
			lLabel.Text = aText;
			lLabel.Location = new Point(aLeft, aTop + 3);
			lLabel.AutoSize = true;
			aParent.Controls.Add(lLabel);
		}

		/// <summary>
		/// A label at aLabelLeft and a text box at aLeft, on the same row of the parent.
		/// </summary>
		protected static TextBox AddTextBox(Control aParent, string aName, string aLabel, int aLabelLeft, int aLeft, int aTop, int aWidth)
		{
			AddLabel(aParent, aLabel, aLabelLeft, aTop);
			TextBox lText = new TextBox();
			lText.Name = aName;
			lText.Location = new Point(aLeft, aTop);
			lText.Width = aWidth;
			aParent.Controls.Add(lText);
			return lText;
		}
	}
}
