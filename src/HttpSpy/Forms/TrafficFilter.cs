using System;
using System.Text;
using HttpSpy.Proxy;

namespace HttpSpy.Forms
{
	/// <summary>
	/// Class that can match a message and hide it from the traffic view if it's matches
	/// </summary>
	[Serializable()]
	public class TrafficFilter
	{
		#region Members

		/// <summary>
		/// Is the filter enabled
		/// </summary>
		protected bool m_Enabled;
		/// <summary>
		/// The name of the filter
		/// </summary>
		protected string m_Name;
		/// <summary>
		/// Bitflag that controls in what parts of the http message does the filter search in.
		/// </summary>
		protected TrafficSearchFlags m_SearchFlags;

		/// <summary>
		/// The regular expression to apply to the http message
		/// </summary>
		protected System.Text.RegularExpressions.Regex m_Regex;

		#endregion // Members

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the filter</param>
		/// <param name="searchFlags">Bitflag that controls in what parts of the http message does the filter search in.</param>
		/// <param name="regex">The regular expression to apply to the http message</param>
		public TrafficFilter(string name, TrafficSearchFlags searchFlags, System.Text.RegularExpressions.Regex regex)
		{
			// A new filter is enabled at once; only a filter whose Enabled flag is set can match.
			m_Enabled = true;
			m_Name = name;
			m_SearchFlags = searchFlags;
			m_Regex = regex;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="filter">The filter to copy</param>
		public TrafficFilter(TrafficFilter filter)
		{
			// The Regex is shared, not cloned, so the copy and the source use the same pattern
			// object.
			m_Enabled = filter.Enabled;
			m_Name = filter.Name;
			m_SearchFlags = filter.SearchFlags;
			m_Regex = filter.Regex;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public TrafficFilter()
		{
			m_Enabled = true;
			m_Name = null;
			m_SearchFlags = TrafficSearchFlags.NONE;
			// MatchLine calls m_Regex directly, so a filter built this way must be given a Regex
			// before Match runs on it.
			m_Regex = null;
		}

		#endregion // Constructors

		#region Properties

		/// <summary>
		/// Gets/sets if the filter is enabled
		/// </summary>
		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
		/// <summary>
		/// Gets/sets the name of the filter
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}
		/// <summary>
		/// Gets/sets the bitflag that controls in what parts of the http message does the filter search in.
		/// </summary>
		public TrafficSearchFlags SearchFlags
		{
			get { return m_SearchFlags; }
			set { m_SearchFlags = value; }
		}
		/// <summary>
		/// Gets/sets the regular expressionto applying to http message
		/// </summary>
		public System.Text.RegularExpressions.Regex Regex
		{
			get { return m_Regex; }
			set { m_Regex = value; }
		}

		#endregion // Properties


		/// <summary>
		/// Returns true if the given http message match the filter
		/// </summary>
		/// <param name="msg">The http message</param>
		/// <returns>true if message matches</returns>
		internal bool Match(HttpMessage msg)
		{
			// A disabled filter never matches, whatever its flags.
			if (!m_Enabled)
				return false;

			// Parts are tested URL, then top line and headers, then body, and the first hit
			// returns; the body is decoded only when nothing earlier matched.
			if ((m_SearchFlags & TrafficSearchFlags.URL) != 0 && MatchLine(msg.Url))
				return true;

			if ((m_SearchFlags & TrafficSearchFlags.HEADER) != 0)
			{
				if (MatchLine(msg.TopLine))
					return true;
				foreach (string s in msg.Header)
					if (MatchLine(s))
						return true;
			}

			// The body is searched only when the content counts as text, and as ASCII, so
			// non-ASCII bytes cannot match their intended characters.
			if ((m_SearchFlags & TrafficSearchFlags.BODY) != 0 &&
				Utils.MessageUtils.ContentIsText(msg))
				return MatchLine(Encoding.ASCII.GetString(msg.Body.GetData(false)));

			return false;
		}

		/// <summary>
		/// Returns true if the given string match the filter
		/// </summary>
		/// <param name="s">The string to check</param>
		/// <returns>true if string matches</returns>
		internal bool MatchLine(string s)
		{
			// A match anywhere in the string counts.
			return m_Regex.Match(s).Success;
		}
	}
}
