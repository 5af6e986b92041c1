using System;
using System.Windows.Forms;

namespace HttpSpy.Forms
{
	/// <summary>
	/// A scrollable control with embedded scroll bars that are always enabled
	/// </summary>
	public class ScrollableControl2 : Control
	{
		#region Members

		/// <summary>
		/// The horizontal embedded scroll bar
		/// </summary>
		protected EmbeddedScrollBar m_HScrollBar;
		/// <summary>
		/// The vertical embedded scroll bar
		/// </summary>
		protected EmbeddedScrollBar m_VScrollBar;

		/// <summary>
		/// How many positions does the scroll bar change when the wheel is moved one notch
		/// </summary>
		protected int m_WheelChange;

		#endregion // Members

		#region Constructors

		/// <summary>
		/// Constructor.
		/// No scroll bars are added initially.
		/// </summary>
		public ScrollableControl2()
		{
			// Scroll bars stay null until HScroll or VScroll is set to true, so every member below
			// checks for null before use.
			m_HScrollBar = null;
			m_VScrollBar = null;
			m_WheelChange = 1;

			// Selectable lets the control take focus, which it needs to receive mouse wheel
			// messages at all.
			this.SetStyle(ControlStyles.Selectable | ControlStyles.StandardClick, true);
		}

		#endregion // Constructors

		#region Properties

		/// <summary>
		/// Gets/sets how many positions the scroll bar changes when the wheel is moved one notch
		/// </summary>
		public int WheelChange
		{
			get { return m_WheelChange; }
			set { m_WheelChange = value; }
		}

		/// <summary>
		/// Gets/sets if the horizontal scroll bar is visible
		/// </summary>
		public bool HScroll
		{
			get { return (m_HScrollBar != null); }
			set
			{
				// Only acts when the requested state differs from the current one: a null bar with
				// value true, or a present bar with value false.
				if ((m_HScrollBar == null) == value)
				{
					if (value)
						m_HScrollBar = new EmbeddedScrollBar(this, EmbeddedScrollBar.SB_HORZ);
					else
						m_HScrollBar = null;
					// Update the windows style of the control
					UpdateStyles();
				}
			}
		}
		/// <summary>
		/// Gets/sets if the vertical scroll bar is visible
		/// </summary>
		public bool VScroll
		{
			get { return (m_VScrollBar != null); }
			set
			{
				if ((m_VScrollBar == null) == value)
				{
					if (value)
						m_VScrollBar = new EmbeddedScrollBar(this, EmbeddedScrollBar.SB_VERT);
					else
						m_VScrollBar = null;
					// Update the windows style of the control
					UpdateStyles();
				}
			}
		}

		/// <summary>
		/// Gets the horizontal embedded scroll bar
		/// </summary>
		public EmbeddedScrollBar HScrollBar
		{
			get { return m_HScrollBar; }
		}
		/// <summary>
		/// Gets the vertical embedded scroll bar
		/// </summary>
		public EmbeddedScrollBar VScrollBar
		{
			get { return m_VScrollBar; }
		}

		#endregion // Properties

		#region Event Handling

		/// <summary>
		/// Handles mouse wheel events
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			EmbeddedScrollBar sb = null;
			// The vertical bar takes the wheel first; the horizontal bar scrolls only when no
			// vertical bar is present and visible.
			if (m_VScrollBar != null && m_VScrollBar.Visible)
				sb = m_VScrollBar;
			else if (m_HScrollBar != null && m_HScrollBar.Visible)
				sb = m_HScrollBar;

			if (sb != null)
			{
				int newVal = sb.Value;
				// A negative delta (wheel toward the user) moves forward, capped so the last page
				// stays full: Maximum 100, LargeChange 10 stops at 91.
				if (e.Delta < 0)
					newVal = Math.Min(sb.Value + m_WheelChange,
										sb.Maximum - sb.LargeChange + 1);
				else if (e.Delta > 0)
					newVal = Math.Max(sb.Value - m_WheelChange, sb.Minimum);

				if (sb.Value != newVal)
				{
					// Handlers see the new position first and may change NewValue, and the bar
					// takes whichever value they leave.
					ScrollEventArgs args = new ScrollEventArgs(ScrollEventType.ThumbPosition, newVal);
					sb.OnScroll(args);
					sb.Value = args.NewValue;
				}
			}
		}

		/// <summary>
		/// Handles messages
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// Scroll messages go to the embedded bar and are not passed to the base control;
				// without a bar they fall through and are dropped, since the default case is the
				// only one that calls the base.
				case EmbeddedScrollBar.WM_HSCROLL:
					if (m_HScrollBar != null)
					{
						m_HScrollBar.WmScroll(ref m);
						return;
					}
					break;
				case EmbeddedScrollBar.WM_VSCROLL:
					if (m_VScrollBar != null)
					{
						m_VScrollBar.WmScroll(ref m);
						return;
					}
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}
		/// <summary>
		/// Gets the creation params.
		/// Used to set the desired window styles.
		/// </summary>
		///
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// A bar that exists but is hidden adds no style, so Windows draws only visible
				// bars.
				if (m_HScrollBar != null && m_HScrollBar.Visible)
					cp.Style |= 0x00100000; // WS_HSCROLL
				if (m_VScrollBar != null && m_VScrollBar.Visible)
					cp.Style |= EmbeddedScrollBar.WS_VSCROLL;
				return cp;
			}
		}

		/// <summary>
		/// Called when scroll bars change.
		/// Recalculates the styles.
		/// </summary>
		internal void UpdateScrollBars()
		{
			UpdateStyles();
		}

		#endregion // Event Handling
	}
}
