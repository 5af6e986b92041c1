using System;
using System.Text.RegularExpressions;
using HttpSpy.Proxy;

namespace HttpSpy.Utils.Search
{
	/// <summary>
	/// Finds a regular expression in the text of the messages as the content viewer shows it.
	/// An invalid expression finds nothing.
	/// </summary>
	public class RegexSearch : MessageSearch
	{
		protected Regex m_Regex;

		public RegexSearch(string pattern, bool matchCase)
		{
			try
			{
				m_Regex = new Regex(pattern, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
			}
			catch (ArgumentException)
			{
				m_Regex = null;
			}
		}

		protected string GetText(HttpMessage msg)
		{
			return MessageUtils.GetText(msg, m_ShowAsHex, m_ShowChunked);
		}

		/// <summary>
		/// The first hit from pos on; a length of -1 means to the end of the text.
		/// </summary>
		protected override ResultPosition ForwardSearch(HttpMessage msg, int pos, int length)
		{
			if (m_Regex == null)
				return null;
			string text = GetText(msg);
			if (pos > text.Length)
				return null;
			int end = length < 0 ? text.Length : Math.Min(text.Length, pos + length);
			for (Match match = m_Regex.Match(text, pos); match.Success && match.Index < end; match = match.NextMatch())
			{
				if (match.Length > 0)
					return new ResultPosition(match.Index, match.Length);
			}
			return null;
		}

		/// <summary>
		/// The last hit that starts from pos on and before the end of the range, less one: the
		/// dialog starts one character past the hit it shows, which is not found again. A length
		/// of -1 means the whole text.
		/// </summary>
		protected override ResultPosition BackwardSearch(HttpMessage msg, int pos, int length)
		{
			if (m_Regex == null)
				return null;
			string text = GetText(msg);
			int end = length < 0 ? text.Length + 1 : pos + length;
			ResultPosition last = null;
			for (Match match = m_Regex.Match(text, Math.Min(pos, text.Length)); match.Success && match.Index < end - 1; match = match.NextMatch())
			{
				if (match.Length > 0)
					last = new ResultPosition(match.Index, match.Length);
			}
			return last;
		}
	}
}
