using System.Text.RegularExpressions;

namespace HttpSpy.Utils.Search
{
	/// <summary>
	/// Finds a literal text, optionally as a whole word only.
	/// </summary>
	public class TextSearch : RegexSearch
	{
		public TextSearch(string text, bool matchCase, bool matchWholeWord)
			: base(matchWholeWord ? @"\b" + Regex.Escape(text) + @"\b" : Regex.Escape(text), matchCase)
		{
		}
	}
}
