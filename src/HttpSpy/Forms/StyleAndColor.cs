using HttpSpy.Proxy;
using System.Drawing;

namespace HttpSpy.Forms
{
	/// <summary>
	/// Holds a font style and a color
	/// </summary>
	class StyleAndColor {
		/// <summary>
		/// Style to be used in case the styles are combined (Gets All)
		/// </summary>
		public FontStyle style;
		/// <summary>
		/// Color to be used in case the styles are combined (Gets All)
		/// </summary>
		public Color color;

		/// <summary>
		/// Constructor
		/// </summary>
		public StyleAndColor() {
			// Defaults match plain text, regular style and WindowText, so combining starts from no
			// visible highlight.
			style = 0;
			color = SystemColors.WindowText;
		}
	}
}
