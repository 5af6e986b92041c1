/*
 * Edits one traffic highlight rule: its name, its regular expression, which message parts it
 * searches, and its font style and color. The constructor fills the controls from the given
 * highlight. The color button's handler stores a picked color on both the highlight and the
 * button. The OK handler validates the input, writes the values into m_Highlight and closes the
 * dialog, and the caller then reads the result through Highlight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace HttpSpy.Forms
{
	public class HighlightEditDialog : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Label m_Label1;
		protected System.Windows.Forms.Label m_Label2;
		protected System.Windows.Forms.Label m_Label3;
		protected System.Windows.Forms.Label m_Label4;
		protected GroupBox m_MatchGroupBox;
		protected TextBox m_RegexTextBox;
		protected CheckBox m_UrlCheckBox;
		protected CheckBox m_HeadersCheckBox;
		protected CheckBox m_BodyCheckBox;
		protected GroupBox m_FontGroupBox;
		protected CheckBox m_BoldCheckBox;
		protected CheckBox m_ItalicCheckBox;
		protected CheckBox m_UnderlineCheckBox;
		protected Button m_ColorButton;
		protected Button m_OKButton;
		protected Button m_CancelButton;
		protected ColorDialog m_ColorDialog;
		protected Label m_Label0;
		protected TextBox m_NameTextBox;

		/// <summary>
		/// The working highlight: the constructor fills the controls from it, and the two click
		/// handlers write edits back into it.
		/// </summary>
		protected TrafficHighlight m_Highlight;
		/// <summary>
		/// The designer's component container, disposed in Dispose only when it is non-null.
		/// </summary>
		private Container components = null;

		public HighlightEditDialog(TrafficHighlight highlight)
		{
			InitializeComponent();

			// A null argument gives a default highlight; otherwise a new instance is built from
			// the argument, so m_Highlight is never the caller's own reference.
			if (highlight == null)
				m_Highlight = new TrafficHighlight();
			else
				m_Highlight = new TrafficHighlight(highlight);

			// A null Name or Regex leaves the matching text box at the designer's empty text.
			if (m_Highlight.Name != null)
				m_NameTextBox.Text = m_Highlight.Name;

			if (m_Highlight.Regex != null)
				m_RegexTextBox.Text = m_Highlight.Regex.ToString();

			// Each checkbox mirrors one flag bit; for example, URL|BODY ticks URL and Text Body
			// and leaves Headers clear.
			m_UrlCheckBox.Checked =
				(m_Highlight.SearchFlags & TrafficSearchFlags.URL) != 0;
			m_HeadersCheckBox.Checked =
				(m_Highlight.SearchFlags & TrafficSearchFlags.HEADER) != 0;
			m_BodyCheckBox.Checked =
				(m_Highlight.SearchFlags & TrafficSearchFlags.BODY) != 0;

			m_BoldCheckBox.Checked =
				(m_Highlight.FontStyle & System.Drawing.FontStyle.Bold) != 0;
			m_ItalicCheckBox.Checked =
				(m_Highlight.FontStyle & System.Drawing.FontStyle.Italic) != 0;
			m_UnderlineCheckBox.Checked =
				(m_Highlight.FontStyle & System.Drawing.FontStyle.Underline) != 0;

			// The button shows the color twice, as its own text color and as the color's name.
			m_ColorButton.ForeColor = m_Highlight.Color;
			m_ColorButton.Text = m_Highlight.Color.Name;

			// Version 5.0 fails both tests, while 5.1 and any 6.x or later pass.
			if (Environment.OSVersion.Version.Major > 5
				|| (Environment.OSVersion.Version.Major > 4
					&& Environment.OSVersion.Version.Minor > 0))
			{
				// add XP flat style support
				m_MatchGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
				// m_ColorButton is left out here, so it keeps its designer Flat style.
				m_UrlCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
				m_HeadersCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
				m_BodyCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
				m_FontGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
				m_BoldCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
				m_ItalicCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
				m_UnderlineCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
				m_OKButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
				m_CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			}
		}

		// get the highlight after it has been edited in the dialog
		public TrafficHighlight Highlight
		{
			// Returns the same instance the dialog edited; OKButton_Click fills its fields only
			// after validation passes.
			get { return m_Highlight; }
		}

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		// event handler for color selection button
		private void ColorButton_Click(object sender, System.EventArgs e)
		{
			// The chosen color is stored right away and also mirrored on the button, because
			// OKButton_Click reads the button's ForeColor back as the final color.
			if (m_ColorDialog.ShowDialog(this) == DialogResult.OK)
			{
				m_Highlight.Color = m_ColorDialog.Color;
				m_ColorButton.ForeColor = m_ColorDialog.Color;
				m_ColorButton.Text = m_ColorDialog.Color.Name;
			}
		}

		// event handler for OK button, save values and close dialog only if OK
		protected void OKButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// An invalid pattern makes the Regex constructor throw ArgumentException, which
				// the catch below handles. The pattern is parsed first so that nothing is written
				// to m_Highlight when it fails.
				Regex regex = new Regex(m_RegexTextBox.Text);

				TrafficSearchFlags searchFlags = TrafficSearchFlags.NONE;
				FontStyle fontStyle = 0;
				Color color = System.Drawing.SystemColors.WindowText;

				if (m_UrlCheckBox.Checked) searchFlags |= TrafficSearchFlags.URL;
				if (m_HeadersCheckBox.Checked) searchFlags |= TrafficSearchFlags.HEADER;
				if (m_BodyCheckBox.Checked) searchFlags |= TrafficSearchFlags.BODY;

				if (m_BoldCheckBox.Checked) fontStyle |= System.Drawing.FontStyle.Bold;
				if (m_ItalicCheckBox.Checked) fontStyle |= System.Drawing.FontStyle.Italic;
				if (m_UnderlineCheckBox.Checked) fontStyle |= System.Drawing.FontStyle.Underline;

				color = m_ColorButton.ForeColor;

				// Regex.ToString returns the pattern text, so an empty regex box fails here;
				// searchFlags of zero means no message-part box was ticked.
				if (m_NameTextBox.Text.Length == 0
					|| regex.ToString().Length == 0
					|| searchFlags == 0)
				{
					MessageBox.Show(this, "You need to enter a filter Name, Regular Expression, and to specify at least one part of a messages to search.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					// OK's DialogResult is None, so the dialog stays open for the user to correct
					// the input.
				}
				else
				{
					// These fields are written only after every check has passed.
					m_Highlight.Name = m_NameTextBox.Text;
					m_Highlight.Regex = regex;
					m_Highlight.SearchFlags = searchFlags;
					m_Highlight.FontStyle = fontStyle;
					m_Highlight.Color = color;

					// The OK button's own DialogResult is None, so setting it here is the only
					// path that closes the dialog with OK.
					DialogResult = DialogResult.OK;
				}
			}
			catch (System.ArgumentException)
			{
				// After this error the dialog stays open with the user's input kept.
				MessageBox.Show(this, "The regular expression is invalid.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#region Windows Form Designer generated code
		// This method is required for Windows Forms designer support.
		// Do not change the method contents inside the source code editor. The Forms designer might
		// not be able to load this method if it was changed manually.
		private void InitializeComponent() {
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_MatchGroupBox = new System.Windows.Forms.GroupBox();
			this.m_Label2 = new System.Windows.Forms.Label();
			this.m_RegexTextBox = new System.Windows.Forms.TextBox();
			this.m_Label1 = new System.Windows.Forms.Label();
			this.m_UrlCheckBox = new System.Windows.Forms.CheckBox();
			this.m_BodyCheckBox = new System.Windows.Forms.CheckBox();
			this.m_HeadersCheckBox = new System.Windows.Forms.CheckBox();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_FontGroupBox = new System.Windows.Forms.GroupBox();
			this.m_ColorButton = new System.Windows.Forms.Button();
			this.m_Label4 = new System.Windows.Forms.Label();
			this.m_UnderlineCheckBox = new System.Windows.Forms.CheckBox();
			this.m_ItalicCheckBox = new System.Windows.Forms.CheckBox();
			this.m_BoldCheckBox = new System.Windows.Forms.CheckBox();
			this.m_Label3 = new System.Windows.Forms.Label();
			this.m_ColorDialog = new System.Windows.Forms.ColorDialog();
			this.m_Label0 = new System.Windows.Forms.Label();
			this.m_NameTextBox = new System.Windows.Forms.TextBox();
			this.m_MatchGroupBox.SuspendLayout();
			this.m_FontGroupBox.SuspendLayout();
			this.SuspendLayout();
			//
			// m_CancelButton
			//
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(160, 305);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.m_CancelButton.TabIndex = 3;
			this.m_CancelButton.Text = "Cancel";
			//
			// m_MatchGroupBox
			//
			this.m_MatchGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.m_Label2,
																						  this.m_RegexTextBox,
																						  this.m_Label1,
																						  this.m_UrlCheckBox,
																						  this.m_BodyCheckBox,
																						  this.m_HeadersCheckBox});
			this.m_MatchGroupBox.Location = new System.Drawing.Point(4, 60);
			this.m_MatchGroupBox.Name = "m_MatchGroupBox";
			this.m_MatchGroupBox.Size = new System.Drawing.Size(305, 120);
			this.m_MatchGroupBox.TabIndex = 0;
			this.m_MatchGroupBox.TabStop = false;
			this.m_MatchGroupBox.Text = "Highlight Match Settings";
			//
			// m_Label2
			//
			this.m_Label2.Location = new System.Drawing.Point(15, 75);
			this.m_Label2.Name = "m_Label2";
			this.m_Label2.Size = new System.Drawing.Size(275, 15);
			this.m_Label2.TabIndex = 4;
			this.m_Label2.Text = "Regular Expression";
			//
			// m_RegexTextBox
			//
			this.m_RegexTextBox.Location = new System.Drawing.Point(15, 90);
			this.m_RegexTextBox.Name = "m_RegexTextBox";
			this.m_RegexTextBox.Size = new System.Drawing.Size(275, 20);
			this.m_RegexTextBox.TabIndex = 5;
			this.m_RegexTextBox.Text = "";
			//
			// m_Label1
			//
			this.m_Label1.Location = new System.Drawing.Point(15, 25);
			this.m_Label1.Name = "m_Label1";
			this.m_Label1.Size = new System.Drawing.Size(95, 15);
			this.m_Label1.TabIndex = 0;
			this.m_Label1.Text = "Parts of Message";
			//
			// m_UrlCheckBox
			//
			this.m_UrlCheckBox.Location = new System.Drawing.Point(15, 40);
			this.m_UrlCheckBox.Name = "m_UrlCheckBox";
			this.m_UrlCheckBox.Size = new System.Drawing.Size(50, 20);
			this.m_UrlCheckBox.TabIndex = 1;
			this.m_UrlCheckBox.Text = "URL";
			//
			// m_BodyCheckBox
			//
			this.m_BodyCheckBox.Location = new System.Drawing.Point(175, 40);
			this.m_BodyCheckBox.Name = "m_BodyCheckBox";
			this.m_BodyCheckBox.Size = new System.Drawing.Size(80, 20);
			this.m_BodyCheckBox.TabIndex = 3;
			this.m_BodyCheckBox.Text = "Text Body";
			//
			// m_HeadersCheckBox
			//
			this.m_HeadersCheckBox.Location = new System.Drawing.Point(95, 40);
			this.m_HeadersCheckBox.Name = "m_HeadersCheckBox";
			this.m_HeadersCheckBox.Size = new System.Drawing.Size(80, 20);
			this.m_HeadersCheckBox.TabIndex = 2;
			this.m_HeadersCheckBox.Text = "Headers";
			//
			// m_OKButton
			//
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.m_OKButton.Location = new System.Drawing.Point(75, 305);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.TabIndex = 2;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.OKButton_Click);
			//
			// m_FontGroupBox
			//
			this.m_FontGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.m_ColorButton,
																						 this.m_Label4,
																						 this.m_UnderlineCheckBox,
																						 this.m_ItalicCheckBox,
																						 this.m_BoldCheckBox,
																						 this.m_Label3});
			this.m_FontGroupBox.Location = new System.Drawing.Point(5, 185);
			this.m_FontGroupBox.Name = "m_FontGroupBox";
			this.m_FontGroupBox.Size = new System.Drawing.Size(305, 105);
			this.m_FontGroupBox.TabIndex = 1;
			this.m_FontGroupBox.TabStop = false;
			this.m_FontGroupBox.Text = "Highlight Font Settings";
			//
			// m_ColorButton
			//
			this.m_ColorButton.BackColor = System.Drawing.SystemColors.Window;
			this.m_ColorButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_ColorButton.Location = new System.Drawing.Point(150, 35);
			this.m_ColorButton.Name = "m_ColorButton";
			this.m_ColorButton.Size = new System.Drawing.Size(95, 23);
			this.m_ColorButton.TabIndex = 5;
			this.m_ColorButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_ColorButton.Click += new System.EventHandler(this.ColorButton_Click);
			//
			// m_Label4
			//
			this.m_Label4.Location = new System.Drawing.Point(150, 20);
			this.m_Label4.Name = "m_Label4";
			this.m_Label4.Size = new System.Drawing.Size(95, 15);
			this.m_Label4.TabIndex = 4;
			this.m_Label4.Text = "Font Color";
			//
			// m_UnderlineCheckBox
			//
			this.m_UnderlineCheckBox.Location = new System.Drawing.Point(20, 75);
			this.m_UnderlineCheckBox.Name = "m_UnderlineCheckBox";
			this.m_UnderlineCheckBox.Size = new System.Drawing.Size(80, 20);
			this.m_UnderlineCheckBox.TabIndex = 3;
			this.m_UnderlineCheckBox.Text = "Underline";
			//
			// m_ItalicCheckBox
			//
			this.m_ItalicCheckBox.Location = new System.Drawing.Point(20, 55);
			this.m_ItalicCheckBox.Name = "m_ItalicCheckBox";
			this.m_ItalicCheckBox.Size = new System.Drawing.Size(80, 20);
			this.m_ItalicCheckBox.TabIndex = 2;
			this.m_ItalicCheckBox.Text = "Italic";
			//
			// m_BoldCheckBox
			//
			this.m_BoldCheckBox.Location = new System.Drawing.Point(20, 35);
			this.m_BoldCheckBox.Name = "m_BoldCheckBox";
			this.m_BoldCheckBox.Size = new System.Drawing.Size(80, 20);
			this.m_BoldCheckBox.TabIndex = 1;
			this.m_BoldCheckBox.Text = "Bold";
			//
			// m_Label3
			//
			this.m_Label3.Location = new System.Drawing.Point(15, 20);
			this.m_Label3.Name = "m_Label3";
			this.m_Label3.Size = new System.Drawing.Size(95, 15);
			this.m_Label3.TabIndex = 0;
			this.m_Label3.Text = "Font Styles";
			//
			// m_ColorDialog
			//
			this.m_ColorDialog.Color = System.Drawing.SystemColors.WindowText;
			this.m_ColorDialog.FullOpen = true;
			this.m_ColorDialog.SolidColorOnly = true;
			//
			// m_Label0
			//
			this.m_Label0.Location = new System.Drawing.Point(20, 10);
			this.m_Label0.Name = "m_Label0";
			this.m_Label0.Size = new System.Drawing.Size(275, 15);
			this.m_Label0.TabIndex = 8;
			this.m_Label0.Text = "Filter Name";
			//
			// m_NameTextBox
			//
			this.m_NameTextBox.Location = new System.Drawing.Point(20, 25);
			this.m_NameTextBox.Name = "m_NameTextBox";
			this.m_NameTextBox.Size = new System.Drawing.Size(275, 20);
			this.m_NameTextBox.TabIndex = 9;
			this.m_NameTextBox.Text = "";
			//
			// HighlightEditDialog
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 338);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_Label0,
																		  this.m_NameTextBox,
																		  this.m_FontGroupBox,
																		  this.m_CancelButton,
																		  this.m_OKButton,
																		  this.m_MatchGroupBox});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HighlightEditDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.m_MatchGroupBox.ResumeLayout(false);
			this.m_FontGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
