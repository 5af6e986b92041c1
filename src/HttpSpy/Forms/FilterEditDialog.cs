/*
 * Lays out a small fixed dialog in code with two labeled text boxes, three check boxes and OK and
 * Cancel buttons, and loads them from a TrafficFilter. The OK button carries no dialog result, so
 * its click handler decides what happens. It parses the expression and gathers the check boxes
 * into TrafficSearchFlags. It then either shows a message and keeps the dialog open, or stores the
 * values in the filter and sets DialogResult to OK, which closes the dialog. Callers read the
 * result from Filter.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace HttpSpy.Forms
{
	/// <summary>
	/// Edits a copy of an include or exclude filter: its name, regular expression and the parts
	/// of a message it searches. OK requires all three and a valid expression.
	/// </summary>
	public class FilterEditDialog : Form
	{
		protected TextBox m_NameTextBox;
		protected TextBox m_RegexTextBox;
		protected CheckBox m_UrlCheckBox;
		protected CheckBox m_HeadersCheckBox;
		protected CheckBox m_BodyCheckBox;
		protected TrafficFilter m_Filter;

		public FilterEditDialog(TrafficFilter filter)
		{
			// A null filter starts from a new TrafficFilter. Otherwise the dialog works on one
			// constructed from the given filter, and Filter returns that object.
			m_Filter = filter == null ? new TrafficFilter() : new TrafficFilter(filter);

			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 170);
			m_NameTextBox = AddTextBox("Name:", 12);
			m_RegexTextBox = AddTextBox("Regular expression:", 40);
			m_UrlCheckBox = AddCheckBox("URL", 12);
			m_HeadersCheckBox = AddCheckBox("Headers", 112);
			m_BodyCheckBox = AddCheckBox("Body", 212);
			Button okButton = new Button();
			okButton.Text = "OK";
			// None keeps a click from closing the dialog before the handler has validated the
			// input.
			okButton.DialogResult = DialogResult.None;
			okButton.Location = new Point(192, 132);
			okButton.Click += new EventHandler(OKButton_Click);
			Button cancelButton = new Button();
			cancelButton.Text = "Cancel";
			// Cancel closes the dialog without writing to the filter, and Escape presses it
			// through CancelButton.
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(274, 132);
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			AcceptButton = okButton;
			CancelButton = cancelButton;

			if (m_Filter.Name != null)
				m_NameTextBox.Text = m_Filter.Name;
			if (m_Filter.Regex != null)
				m_RegexTextBox.Text = m_Filter.Regex.ToString();
			// Each box is checked when its bit is set; EVERYTHING sets all three.
			m_UrlCheckBox.Checked = (m_Filter.SearchFlags & TrafficSearchFlags.URL) != 0;
			m_HeadersCheckBox.Checked = (m_Filter.SearchFlags & TrafficSearchFlags.HEADER) != 0;
			m_BodyCheckBox.Checked = (m_Filter.SearchFlags & TrafficSearchFlags.BODY) != 0;
		}

		public TrafficFilter Filter
		{
			get { return m_Filter; }
		}

		private TextBox AddTextBox(string label, int top)
		{
			Label caption = new Label();
			caption.Text = label;
			// The label sits 3 pixels below the top of its box to line up with the box's text.
			caption.Location = new Point(12, top + 3);
			caption.AutoSize = true;
			TextBox textBox = new TextBox();
			textBox.Location = new Point(130, top);
			textBox.Width = 218;
			Controls.Add(caption);
			Controls.Add(textBox);
			return textBox;
		}

		private CheckBox AddCheckBox(string text, int left)
		{
			CheckBox check = new CheckBox();
			check.Text = text;
			check.Location = new Point(left, 80);
			check.AutoSize = true;
			Controls.Add(check);
			return check;
		}

		protected void OKButton_Click(object sender, EventArgs e)
		{
			try
			{
				// An invalid pattern throws ArgumentException here and lands in the catch. An
				// empty pattern is valid and is rejected by the length check below.
				Regex regex = new Regex(m_RegexTextBox.Text);
				TrafficSearchFlags searchFlags = TrafficSearchFlags.NONE;
				if (m_UrlCheckBox.Checked) searchFlags |= TrafficSearchFlags.URL;
				if (m_HeadersCheckBox.Checked) searchFlags |= TrafficSearchFlags.HEADER;
				// For example, URL and Body checked give 1 | 4 = 5. None checked leaves NONE,
				// which fails the check below.
				if (m_BodyCheckBox.Checked) searchFlags |= TrafficSearchFlags.BODY;

				if (m_NameTextBox.Text.Length == 0 || regex.ToString().Length == 0 || searchFlags == 0)
				{
					MessageBox.Show(this, "You need to enter a filter Name, Regular Expression, and to specify at least one part of a messages to search.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					m_Filter.Name = m_NameTextBox.Text;
					m_Filter.Regex = regex;
					m_Filter.SearchFlags = searchFlags;
					// Setting DialogResult on a modal form closes it with OK.
					DialogResult = DialogResult.OK;
				}
			}
			catch (ArgumentException)
			{
				MessageBox.Show(this, "The regular expression is invalid.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
