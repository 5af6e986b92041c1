using HttpSpy.Proxy;

namespace HttpSpy.Utils.Search
{
	/// <summary>
	/// Runs a search over messages from a message and character index.
	/// </summary>
	public delegate SearchResult SearchCallback(HttpMessage[] messages, int messageIndex, int charIndex);

	/// <summary>
	/// The searched messages and the hit: which message, and where in its text as the content
	/// viewer shows it. A result with no hit has a message index of -1.
	/// </summary>
	public class SearchResult
	{
		protected HttpMessage[] m_Messages;
		internal int m_MessageIndex = -1;
		internal int m_CharIndex = -1;
		internal int m_CharLength;

		public SearchResult(HttpMessage[] messages)
		{
			m_Messages = messages;
		}

		public bool Success
		{
			get { return m_MessageIndex >= 0; }
		}

		public HttpMessage Message
		{
			get { return Success ? m_Messages[m_MessageIndex] : null; }
		}

		public int CharIndex
		{
			get { return m_CharIndex; }
		}

		public int CharLength
		{
			get { return m_CharLength; }
		}
	}
}
