/*
 * Keeps a scrolling list of HTTP messages and draws one top line per row. AddRequest and
 * AddResponse run each message through the include, exclude and highlight filters, store a style
 * entry in m_StyleAndColors beside it in m_Messages, and drop the oldest message once MaxMessages
 * is exceeded. Selecting a row gathers the list indices of every message in that message's thread
 * into m_SelectedIndexSiblings, and OnPaint uses them to draw linking brackets in the left margin.
 * The scrollbar value is the index of the top visible row, and painting, hit testing and scrolling
 * all turn indices into pixels by multiplying by Font.Height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using HttpSpy.Proxy;
using HttpSpy.Utils;

namespace HttpSpy.Forms
{
	public class TrafficViewer : ScrollableControl2
	{
		// Constructor
		public TrafficViewer()
		{
			InitializeComponent();
			// m_Messages and m_StyleAndColors are kept index-aligned: every add and remove touches
			// both lists.
			m_Messages = new HttpMessageList(100);
			m_StyleAndColors = new ArrayList(100);
			m_IncludeFilters = new ArrayList();
			m_ExcludeFilters = new ArrayList();
			m_HighlightFilters = new ArrayList();
			VScroll = true;
			VScrollBar.Maximum = 0;
			VScrollBar.AutoShow = true;
			VScrollBar.Scroll += new ScrollEventHandler(OnScrollEvent);
			WheelChange = 3;
			// -1 means no row is selected.
			m_SelectedIndex = -1;
			m_SelectedIndexSiblings = new ArrayList();			
			m_AutoScroll = true;
			SetStyle(ControlStyles.ContainerControl, false);
			SetStyle(ControlStyles.DoubleBuffer |
					ControlStyles.UserPaint |
					ControlStyles.Selectable |
					ControlStyles.AllPaintingInWmPaint, true);
			m_MaxMessages = 10000;
			ContextMenu = new ContextMenu();
			ContextMenu.Popup += new EventHandler(ContextMenuPopupEventHandler);
			ContextMenu.MenuItems.Add(new MenuItem("Copy", new EventHandler(CopyEventHandler)));
			ContextMenu.MenuItems.Add(new MenuItem("Copy URL", new EventHandler(CopyURLEventHandler)));
			ContextMenu.MenuItems.Add(new MenuItem("-"));
			ContextMenu.MenuItems.Add(new MenuItem("Clear", new EventHandler(ClearEventHandler)));
			// AddItem rejects any message that matches no include filter, so this default keeps
			// every message whose URL has at least one character.
			m_IncludeFilters.Add(new TrafficFilter("Include All", TrafficSearchFlags.URL, new System.Text.RegularExpressions.Regex(".")));
			// Request lines end in HTTP/1.0 or HTTP/1.1 and are drawn dark red. Status lines,
			// which start with that version, are drawn dark blue by the next filter.
			m_HighlightFilters.Add(new TrafficHighlight("Highlight Requests", TrafficSearchFlags.HEADER, new System.Text.RegularExpressions.Regex(" HTTP/1\\.[0-1]$"), Color.DarkRed));
			m_HighlightFilters.Add(new TrafficHighlight("Highlight Responses", TrafficSearchFlags.HEADER, new System.Text.RegularExpressions.Regex("^HTTP/1\\.[0-1] "), Color.DarkBlue));
		}
		// AutoScroll
		public bool AutoScroll
		{
			get { return m_AutoScroll; }
			set { m_AutoScroll = value; }
		}
		// MaxMessages
		public int MaxMessages
		{
			get { return m_MaxMessages; }
			set
			{
				m_MaxMessages = value;
				int removed = 0;
				// The oldest messages are trimmed from the front until the count fits the new
				// limit.
				while (m_Messages.Count > m_MaxMessages)
				{
					m_Messages.RemoveAt(0);
					if (m_StyleAndColors.Count > 0)
						m_StyleAndColors.RemoveAt(0);
					removed++;
				}
				if (removed == 0)
					return;
				VScrollBar.Maximum = Math.Max(0, m_Messages.Count - 1);
				// The selection follows its message, and is cleared when its message was dropped.
				int selected = m_SelectedIndex - removed;
				// Resetting the field first makes the SelectedIndex setter rebuild the sibling
				// indices for their shifted positions. For example, selection 5 with 3 removed
				// becomes 2, and selection 1 with 3 removed becomes -1.
				m_SelectedIndex = -1;
				m_SelectedIndexSiblings.Clear();
				SelectedIndex = Math.Max(-1, selected);
				Invalidate();
			}
		}
		// Selected Message
		[Browsable(false)]
		public HttpMessage SelectedMessage
		{
			get
			{
				if (m_SelectedIndex >= 0)
					return m_Messages[m_SelectedIndex];
				else
					return null;
			}
			set
			{
				SelectedIndex = m_Messages.IndexOf(value);
			}
		}
		// Messages
		[Browsable(false)]
		public HttpMessageList Messages
		{
			get { return m_Messages; }
		}
		// Filters
		[Browsable(false), ReadOnly(true)]
		public IList IncludeFilters
		{
			get { return m_IncludeFilters; }
			// The items are copied into the existing list rather than replacing it, so a list
			// obtained from the getter stays live.
			set { m_IncludeFilters.Clear(); m_IncludeFilters.AddRange(value); }
		}
		[Browsable(false), ReadOnly(true)]
		public IList ExcludeFilters
		{
			get { return m_ExcludeFilters; }
			set { m_ExcludeFilters.Clear(); if (value != null) m_ExcludeFilters.AddRange(value); }
		}
		[Browsable(false), ReadOnly(true)]
		public IList HighlightFilters
		{
			get { return m_HighlightFilters; }
			set { m_HighlightFilters.Clear(); m_HighlightFilters.AddRange(value); }
		}
		// Load/Save options
		public void LoadOptions(Options options)
		{
			// The keys must match those in SaveOptions. A loaded limit does not trim messages
			// already held, unlike the MaxMessages setter.
			options.Load("TrafficViewer.MaxMessage", ref m_MaxMessages);
			options.Load("TrafficViewer.AutoScroll", ref m_AutoScroll);
			ArrayList filters;
			// A stored filter list replaces the list instance. If nothing is stored, or it is not
			// an ArrayList, the current filters are kept.
			if ((filters = options.LoadObject("TrafficViewer.IncludeFilters") as ArrayList) != null)
				m_IncludeFilters = filters;
			if ((filters = options.LoadObject("TrafficViewer.ExcludeFilters") as ArrayList) != null)
				m_ExcludeFilters = filters;
			if ((filters = options.LoadObject("TrafficViewer.HighlightFilters") as ArrayList) != null)
				m_HighlightFilters = filters;

		}
		public void SaveOptions(Options options)
		{
			options.Save("TrafficViewer.MaxMessage", m_MaxMessages);
			options.Save("TrafficViewer.AutoScroll", m_AutoScroll);
			options.SaveObject("TrafficViewer.IncludeFilters", m_IncludeFilters);
			options.SaveObject("TrafficViewer.ExcludeFilters", m_ExcludeFilters);
			options.SaveObject("TrafficViewer.HighlightFilters", m_HighlightFilters);
		}
		// Add a request to the dump
		public bool AddRequest(HttpRequest request)
		{
			return AddItem(request);
		}
		public bool AddResponse(HttpResponse response)
		{
			return AddItem(response);
		}
		protected bool AddItem(HttpMessage message)
		{
			bool bInclude = false;
			foreach (TrafficFilter filter in m_IncludeFilters)
			{
				if (filter.Match(message))
				{
					bInclude = true;
					break;
				}
			}
			if (!bInclude)
				return false;
			foreach (TrafficFilter filter in m_ExcludeFilters)
			{
				if (filter.Match(message))
					return false;
			}
			StyleAndColor sac = new StyleAndColor();
			// Font styles from all matching highlights are OR-ed together. The colour comes from
			// the last match whose colour differs from WindowText, so a bold WindowText highlight
			// plus a red one yields bold red.
			foreach (TrafficHighlight highlight in m_HighlightFilters)
			{
				if (highlight.Match(message))
				{
					sac.style |= highlight.FontStyle;
					if (highlight.Color != SystemColors.WindowText)
						sac.color = highlight.Color;
				}
			}
			m_StyleAndColors.Add(sac);
			// Add message
			m_Messages.AddMessage(message);
			// Check end of buffer
			bool bScrolled = false;
			// Evicting the front row shifts the selection and every sibling index down by one.
			if (m_Messages.Count > m_MaxMessages)
			{
				m_Messages.RemoveAt(0);
				m_StyleAndColors.RemoveAt(0);
				if (m_SelectedIndex != -1)
					m_SelectedIndex--;
				// At the top of the view, the rows themselves move up one line, so the window is
				// scrolled. Otherwise lowering the value keeps the same messages on screen.
				if (VScrollBar.Value == 0)
					bScrolled = true;
				else
					VScrollBar.Value--;
				if (m_SelectedIndex < 0)
					m_SelectedIndexSiblings.Clear();
				else
				{
					for (int i = 0; i < m_SelectedIndexSiblings.Count; i++)
						m_SelectedIndexSiblings[i] = ((int)m_SelectedIndexSiblings[i]) - 1;
				}
			}
			// Update scrollbar
			VScrollBar.Maximum = m_Messages.Count - 1;
			// Auto scroll
			if (m_AutoScroll &&
				VScrollBar.Value == VScrollBar.Maximum - VScrollBar.LargeChange)
			{
				VScrollBar.Value = VScrollBar.Maximum - VScrollBar.LargeChange + 1;
				bScrolled = true;
			}
			if (bScrolled)
				WinUser.ScrollWindow(Handle, 0, -Font.Height, 0, 0);
			// Update node siblings
			Rectangle rect = GetItemRectangle(m_Messages.Count - 1);
			// A new message in the selected thread extends the bracket. The area from the previous
			// last sibling down to the new row is invalidated.
			if (m_SelectedIndex != -1 &&
				SelectedMessage.Thread == message.Thread)
			{
				rect = Rectangle.Union(rect, GetItemRectangle((int)m_SelectedIndexSiblings[m_SelectedIndexSiblings.Count - 1]));
				m_SelectedIndexSiblings.Add(m_Messages.Count - 1);
			}
			// Update display
			rect.Intersect(ClientRectangle);
			if (!rect.IsEmpty)
				Invalidate(rect);
			Update();
			return true;
		}
		public void Clear()
		{
			m_Messages.Clear();
			m_StyleAndColors.Clear();
			VScrollBar.Maximum = 0;
			m_SelectedIndexSiblings.Clear();
			// Going through the setter raises SelectedValueChanged when a row was selected.
			SelectedIndex = -1;
			Invalidate();
			Update();
		}
		public void SaveTrafficListAs()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*" ;
			dlg.Title = "Save Traffic List";
			dlg.FilterIndex = 0;
			dlg.RestoreDirectory = true;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				Stream stream;
				if ((stream = dlg.OpenFile()) != null)
				{
					StreamWriter writer = new StreamWriter(stream);
					// Writes the top line of every retained message, including rows scrolled out
					// of view, in list order.
					foreach (HttpMessage message in m_Messages)
					{
						writer.WriteLine(message.TopLine);
					}
					writer.Flush();
					stream.Close();
				}
			}
		}
		// Initialization
		private void InitializeComponent()
		{
			m_ContextMenu = new ContextMenu();			
			BackColor = SystemColors.Window;
			return;
		}
		// Drawing methods
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			int iItemHeight = Font.Height;
			// The clip rectangle is turned into row indices. With a font height of 16, scroll
			// value 40 and clip top 35, iStart is 42 and yPos is 32, the top of screen row 2.
			int iStart = VScrollBar.Value + e.ClipRectangle.Top / iItemHeight;
			int iEnd = VScrollBar.Value + (int)Math.Ceiling((double)(e.ClipRectangle.Bottom / iItemHeight)) + 1;
			float yPos = e.ClipRectangle.Top - e.ClipRectangle.Top % Font.Height;
			
			Color color = SystemColors.WindowText;
			System.Drawing.FontStyle style = 0;
			// The brush and font are rebuilt only when the style changes between consecutive rows,
			// and both are disposed after the loop.
			Brush br = new SolidBrush(color);
			Font f = new Font(Font, 0);

			HttpMessage message;
			for (int i = iStart; i < iEnd && i < m_Messages.Count; i++)
			{
				message = m_Messages[i];
				StyleAndColor sac = (StyleAndColor)m_StyleAndColors[i];
				if (sac.color != color)
				{
					color = sac.color;
					br.Dispose();
					br = new SolidBrush(color);
				}
				if (sac.style != style)
				{
					style = sac.style;
					f.Dispose();
					f = new Font(Font, style);
				}
				
				if (m_SelectedIndex == i)				
				{
					// The fill starts at x = 10 like the text, leaving a 10-pixel margin for the
					// thread brackets.
					e.Graphics.FillRectangle(SystemBrushes.ActiveCaption,
						10, yPos, ClientRectangle.Width - 10, Font.Height + 1);
				}

				e.Graphics.DrawString(message.TopLine, f,
					m_SelectedIndex == i? SystemBrushes.ActiveCaptionText: br,
					10, yPos);
				yPos += iItemHeight;
			}
			br.Dispose();
			f.Dispose();
			// Draw links between nodes
			if (m_SelectedIndexSiblings.Count > 0)
			{
				// A six-point bracket runs left from x=9 to x=5, down to the next sibling, then
				// back out to x=9.
				Point[] pts = { new Point(9, 0),
								new Point(7, 0),
							    new Point(5, 0),
								new Point(5, 0),
								new Point(7, 0),
								new Point(9, 0) };
				for (int i = 1; i < m_SelectedIndexSiblings.Count; i++)
				{
					// Sibling indices are absolute list indices, so subtracting the scroll value
					// gives screen rows.
					int index1 = ((int)m_SelectedIndexSiblings[i - 1]) - VScrollBar.Value;
					int index2 = ((int)m_SelectedIndexSiblings[i]) - VScrollBar.Value;
					if (index2 < iStart && index1 >= iEnd)
						continue;
					// The line leaves 2 px below the middle of the upper row and ends at the
					// middle of the lower row.
					int pos1 = index1 * Font.Height + Font.Height / 2 + 2;
					int pos2 = index2 * Font.Height + Font.Height / 2;
					pts[0].Y = pos1;
					pts[1].Y = pos1;
					pts[2].Y = pos1 + 2;
					pts[3].Y = pos2 - 2;
					pts[4].Y = pos2;
					pts[5].Y = pos2;
					e.Graphics.DrawLines(SystemPens.WindowText, pts);
				}
			}
		}
		protected Rectangle GetItemRectangle(int index)
		{
			// Y is measured from the top visible row, so rows above the view get a negative Y.
			return new Rectangle(0, (index - m_VScrollBar.Value) * Font.Height, ClientRectangle.Width, Font.Height);
		}
		// Selected index
		public int SelectedIndex
		{
			get { return m_SelectedIndex; }
			set
			{
				// Setting the current value again raises no event.
				if (m_SelectedIndex == value)
					return;
				m_SelectedIndex = value;
				m_SelectedIndexSiblings.Clear();
				if (m_SelectedIndex != -1)
				{
					HttpMessageList thread = m_Messages[m_SelectedIndex].Thread;
					// Siblings are added in thread order, and AddItem treats the last entry as the
					// bottom of the bracket.
					for (int i = 0; i < thread.Count; i++)
						m_SelectedIndexSiblings.Add(m_Messages.IndexOf(thread[i]));
					// Scrolls just enough to show the selection. With LargeChange 20 and value 10,
					// selecting 35 sets the value to 16, showing rows 16 to 35.
					if (VScrollBar.Value > m_SelectedIndex)
						VScrollBar.Value = m_SelectedIndex;
					else if (m_SelectedIndex >= VScrollBar.Value + VScrollBar.LargeChange)
						VScrollBar.Value = m_SelectedIndex - VScrollBar.LargeChange + 1;
				}
				Invalidate();
				Update();
				OnSelectedValueChanged(EventArgs.Empty);
			}
		}
		protected internal virtual void OnSelectedValueChanged(EventArgs e)
		{
			if (SelectedValueChanged != null)
				SelectedValueChanged(this, e);
		}
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			Focus();
			// Converts the click's Y to a row index. A click below the last row gives -1 and
			// clears the selection.
			int index = e.Y / Font.Height + m_VScrollBar.Value;
			if (index < 0 || index >= m_Messages.Count)
				index = -1;
			SelectedIndex = index;
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// LargeChange is the number of whole rows that fit, which the auto scroll and
			// selection paging rely on.
			VScrollBar.LargeChange = ClientRectangle.Height / Font.Height;
		}
		public void OnScrollEvent(object sender, ScrollEventArgs e)
		{
			// The pixel shift is the difference between the old and new top rows. Moving 3 rows
			// down with a 16-pixel font gives -48.
			int yMove =	(VScrollBar.Value - e.NewValue) * Font.Height;
			int yScroll = ClientRectangle.Height;
			// A move shorter than the client height reuses the existing pixels, and anything
			// larger repaints everything.
			if (Math.Abs(yMove) < yScroll)
			{				
				WinUser.ScrollWindow(Handle, 0, yMove, 0, 0);
			}
			else
				Invalidate();
		}
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x200; // WS_EX_CLIENTEDGE
				return cp;
			}
		}
		// Menu
		protected void ContextMenuPopupEventHandler(object sender, EventArgs e)
		{
			HttpMessage message = SelectedMessage;
			// Items are addressed by position, so this depends on the order the constructor adds
			// them. Copy URL is enabled for requests, and for responses whose thread has a partner
			// request.
			ContextMenu.MenuItems[0].Enabled = (message != null);
			ContextMenu.MenuItems[1].Enabled = (message != null) &&
				(message is HttpRequest || message.Thread.FindPartner(message) != null);
			
		}
		protected void CopyEventHandler(object sender, EventArgs e)
		{
			HttpMessage message = SelectedMessage;
			if (message != null)
				Clipboard.SetDataObject(message.TopLine);
		}
		protected void CopyURLEventHandler(object sender, EventArgs e)
		{
			HttpMessage message = SelectedMessage;
			if (message != null)
			{
				// For a response, the URL comes from its partner request in the same thread.
				HttpRequest request = message as HttpRequest;
				if (request == null)
					request = message.Thread.FindPartner(message) as HttpRequest;
				if (request != null)
				{
					Clipboard.SetDataObject(request.Url);
				}
			}
		}
		protected void ClearEventHandler(object sender, EventArgs e)
		{
			// Walks up the parent chain to the hosting MainForm and lets it clear the traffic.
			// Without one, nothing happens.
			Control parent = this;
			do
			{
				if (parent is MainForm)
				{
					((MainForm)parent).ClearTraffic();
					break;
				}
				else
					parent = parent.Parent;
			}
			while (parent != null);
		}

		// Events
		public event EventHandler SelectedValueChanged;

		// Fields
		protected bool m_AutoScroll;
		protected HttpMessageList m_Messages;
		protected ArrayList m_StyleAndColors;
		protected ArrayList m_IncludeFilters;
		protected ArrayList m_ExcludeFilters;
		protected ArrayList m_HighlightFilters;
		protected int m_SelectedIndex;
		/// <summary>
		/// Absolute indices into m_Messages of the selected message's thread, kept in step with
		/// evictions in AddItem.
		/// </summary>
		protected ArrayList m_SelectedIndexSiblings;
		protected ContextMenu m_ContextMenu;
		/// <summary>
		/// Upper bound on retained messages. AddItem evicts one message per add once it is
		/// exceeded.
		/// </summary>
		protected int m_MaxMessages;
	}
}
