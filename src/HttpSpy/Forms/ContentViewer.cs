using System;
using System.Windows.Forms;
using HttpSpy.Proxy;
using HttpSpy.Utils;

namespace HttpSpy.Forms
{
	/// <summary>
	/// Shows one http message as text: its top line, headers and body, the body as text or as
	/// a hex dump, decoded or with its chunk framing. ContentChanged is raised after each new
	/// content is shown.
	/// </summary>
	public class ContentViewer : RichTextBox
	{
		protected HttpMessage m_Message;
		protected bool m_ShowAsHex;
		protected bool m_ShowChunked;

		public event EventHandler ContentChanged;

		public ContentViewer()
		{
			ReadOnly = true;
			WordWrap = false;
			HideSelection = false;
		}

		public HttpMessage Message
		{
			get { return m_Message; }
			set { m_Message = value; ShowContent(); }
		}

		public bool ShowAsHex
		{
			get { return m_ShowAsHex; }
			set { m_ShowAsHex = value; ShowContent(); }
		}

		public bool ShowChunked
		{
			get { return m_ShowChunked; }
			set { m_ShowChunked = value; ShowContent(); }
		}

		protected void ShowContent()
		{
			Text = m_Message == null ? "" : MessageUtils.GetText(m_Message, m_ShowAsHex, m_ShowChunked);
			if (ContentChanged != null)
				ContentChanged(this, EventArgs.Empty);
		}
	}
}
