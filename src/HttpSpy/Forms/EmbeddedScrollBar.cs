using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace HttpSpy.Forms
{
	/// <summary>
	/// Drives the window's own scroll bar (WS_HSCROLL or WS_VSCROLL) of a ScrollableControl2 with
	/// the semantics of a ScrollBar: the highest value reachable is Maximum - LargeChange + 1.
	/// </summary>
	public class EmbeddedScrollBar
	{
		public const int SB_HORZ = 0;
		public const int SB_VERT = 1;
		public const int WM_HSCROLL = 0x114;
		public const int WM_VSCROLL = 0x115;
		public const int WS_VSCROLL = 0x00200000;

		private const int SB_LINEUP = 0;
		private const int SB_LINEDOWN = 1;
		private const int SB_PAGEUP = 2;
		private const int SB_PAGEDOWN = 3;
		private const int SB_THUMBPOSITION = 4;
		private const int SB_THUMBTRACK = 5;
		private const int SB_TOP = 6;
		private const int SB_BOTTOM = 7;

		private readonly ScrollableControl2 m_Owner;
		private readonly int m_Bar;
		private int m_Minimum;
		private int m_Maximum = 100;
		private int m_LargeChange = 10;
		private int m_Value;
		private bool m_Visible = true;
		private bool m_AutoShow;

		public event ScrollEventHandler Scroll;

		public EmbeddedScrollBar(ScrollableControl2 owner, int bar)
		{
			m_Owner = owner;
			m_Bar = bar;
			owner.HandleCreated += delegate { Update(); };
		}

		public int Minimum
		{
			get { return m_Minimum; }
			set { m_Minimum = value; Update(); }
		}

		public int Maximum
		{
			get { return m_Maximum; }
			set { m_Maximum = value; Update(); }
		}

		public int LargeChange
		{
			get { return m_LargeChange; }
			set { m_LargeChange = Math.Max(1, value); Update(); }
		}

		/// <summary>
		/// Kept from Minimum to Maximum - LargeChange + 1.
		/// </summary>
		public int Value
		{
			get { return m_Value; }
			set { m_Value = Clamp(value); Update(); }
		}

		public bool Visible
		{
			get { return m_Visible; }
			set
			{
				if (m_Visible == value)
					return;
				m_Visible = value;
				m_Owner.UpdateScrollBars();
			}
		}

		/// <summary>
		/// Shows the bar only while the range is larger than a page.
		/// </summary>
		public bool AutoShow
		{
			get { return m_AutoShow; }
			set { m_AutoShow = value; Update(); }
		}

		private int Clamp(int value)
		{
			return Math.Max(m_Minimum, Math.Min(value, Math.Max(m_Minimum, m_Maximum - m_LargeChange + 1)));
		}

		/// <summary>
		/// Keeps the value in range and hands the state to the window's bar.
		/// </summary>
		private void Update()
		{
			m_Value = Clamp(m_Value);
			if (m_AutoShow)
				Visible = m_Maximum - m_Minimum + 1 > m_LargeChange;
			if (!m_Owner.IsHandleCreated)
				return;
			WinUser.SCROLLINFO info = new WinUser.SCROLLINFO();
			info.cbSize = Marshal.SizeOf(info);
			info.fMask = WinUser.SIF_RANGE | WinUser.SIF_PAGE | WinUser.SIF_POS;
			info.nMin = m_Minimum;
			info.nMax = m_Maximum;
			info.nPage = m_LargeChange;
			info.nPos = m_Value;
			WinUser.SetScrollInfo(m_Owner.Handle, m_Bar, ref info, true);
		}

		public void OnScroll(ScrollEventArgs e)
		{
			if (Scroll != null)
				Scroll(m_Owner, e);
		}

		/// <summary>
		/// Turns a scroll message into the new value; Scroll is raised while Value still holds
		/// the old one, and the value the handlers leave is taken.
		/// </summary>
		public void WmScroll(ref Message m)
		{
			int code = (int)((long)m.WParam & 0xFFFF);
			int newValue;
			switch (code)
			{
				case SB_LINEUP: newValue = m_Value - 1; break;
				case SB_LINEDOWN: newValue = m_Value + 1; break;
				case SB_PAGEUP: newValue = m_Value - m_LargeChange; break;
				case SB_PAGEDOWN: newValue = m_Value + m_LargeChange; break;
				case SB_THUMBPOSITION:
				case SB_THUMBTRACK:
					WinUser.SCROLLINFO info = new WinUser.SCROLLINFO();
					info.cbSize = Marshal.SizeOf(info);
					info.fMask = WinUser.SIF_TRACKPOS;
					WinUser.GetScrollInfo(m_Owner.Handle, m_Bar, ref info);
					newValue = info.nTrackPos;
					break;
				case SB_TOP: newValue = m_Minimum; break;
				case SB_BOTTOM: newValue = m_Maximum; break;
				default: return;
			}
			ScrollEventArgs args = new ScrollEventArgs((ScrollEventType)code, m_Value, Clamp(newValue),
				m_Bar == SB_VERT ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll);
			OnScroll(args);
			Value = args.NewValue;
		}
	}
}
