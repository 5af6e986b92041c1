using System;
using System.Drawing;
using System.Text.RegularExpressions;

namespace HttpSpy.Forms
{
	/// <summary>
	/// Class that can match a message and highlight it in the traffic view if it's matches
	/// </summary>
	[Serializable()]
	public class TrafficHighlight : TrafficFilter
	{
		#region Members

		/// <summary>
		/// Font style to use when highlighting
		/// </summary>
		protected FontStyle m_FontStyle;
		/// <summary>
		/// Color to use when highlighting
		/// </summary>
		protected Color m_Color;

		#endregion // Members

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the highlight</param>
		/// <param name="searchFlags">Bitflag that controls in what parts of the http message does the highlight search in.</param>
		/// <param name="regex">The regular expression to apply to the http message</param>
		/// <param name="fontStyle">Font style to use when highlighting</param>
		/// <param name="color">Color to use when highlighting</param>
		public TrafficHighlight(string name, TrafficSearchFlags searchFlags, Regex regex, FontStyle fontStyle, Color color) : base(name, searchFlags, regex)
		{
			// The style and color are applied on top of the base filter's name, flags and regex;
			// Enabled starts true.
			m_FontStyle = fontStyle;
			m_Color = color;
		}
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="highlight">The highlight to copy</param>
		public TrafficHighlight(TrafficHighlight highlight)
			: base(highlight)
		{
			// Font style and Color are value types, so the copy holds its own values, while the
			// Regex is still shared through the base copy.
			m_FontStyle = highlight.m_FontStyle;
			m_Color = highlight.m_Color;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public TrafficHighlight()
		{
			// Style 0 is FontStyle.Regular, and WindowText is the normal text color, so an unset
			// highlight draws like plain text.
			m_FontStyle = 0;
			m_Color = SystemColors.WindowText;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the highlight</param>
		/// <param name="searchFlags">Bitflag that controls in what parts of the http message does the highlight search in.</param>
		/// <param name="regex">The regular expression to apply to the http message</param>
		/// <param name="fontStyle">Font style to use when highlighting</param>
		public TrafficHighlight(string name, TrafficSearchFlags searchFlags, Regex regex, FontStyle fontStyle)
			: this(name, searchFlags, regex, fontStyle, SystemColors.WindowText)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the highlight</param>
		/// <param name="searchFlags">Bitflag that controls in what parts of the http message does the highlight search in.</param>
		/// <param name="regex">The regular expression to apply to the http message</param>
		/// <param name="color">Color to use when highlighting</param>
		public TrafficHighlight(string name, TrafficSearchFlags searchFlags, Regex regex, Color color)
			: this(name, searchFlags, regex, 0, color)
		{
		}

		#endregion // Constructors

		#region Properties

		/// <summary>
		/// Gets/sets the font style
		/// </summary>
		public FontStyle FontStyle
		{
			get { return m_FontStyle; }
			set { m_FontStyle = value; }
		}
		/// <summary>
		/// Gets/sets the text color
		/// </summary>
		public Color Color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		#endregion // Properties
	}
}
