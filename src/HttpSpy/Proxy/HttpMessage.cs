namespace HttpSpy.Proxy
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Base class for a HTTP message
    /// </summary>
    public abstract class HttpMessage
    {
        /// <summary>
        /// The fisrt line of the HTTP header (the one containing command, status, etc.).
        /// For HTTP Requests this is the command line (e.x., m_TopLine = GET http://www.site.example/images/title2.gif HTTP/1.1).
        /// For HTTP Responses this is the status line (e.x., m_TopLine = HTTP/1.1 200 OK).
        /// </summary>
        protected string m_TopLine;

        /// <summary>
        /// Name/value headers for the HTTP Request/Response(i.e. User-Agent: Mozilla/5.0 (X11; U; Linux i686;
        /// en-US; rv:1.4) Gecko/20030624)
        /// </summary>
        protected HttpMessageHeader m_Headers;

        /// <summary>
        /// Content of the HTTP (if available)
        /// </summary>
        protected HttpMessageBody m_Body;

        /// <summary>
        /// Thread of messages
        /// </summary>
        protected HttpMessageList m_Thread;

        public HttpMessage()
        {
            m_TopLine = null;
            m_Headers = new HttpMessageHeader();
            m_Body = new HttpMessageBody();
            m_Thread = null;
        }

        /// <summary>
        /// The topline of the message
        /// </summary>
        public string TopLine
        {
            get
            {
                return m_TopLine;
            }

            set
            {
                m_TopLine = value;
            }
        }

        /// <summary>
        /// A link up the thread of messages
        /// </summary>
        public HttpMessageList Thread
        {
            get
            {
                return m_Thread;
            }

            set
            {
                m_Thread = value;
            }
        }

        /// <summary>
        /// Get the headers of the message
        /// </summary>
        public HttpMessageHeader Header
        {
            get
            {
                return m_Headers;
            }
        }

        /// <summary>
        /// Get the body of the message
        /// </summary>
        public HttpMessageBody Body
        {
            get
            {
                return m_Body;
            }
        }

        /// <summary>
        /// Get the URL of the message
        /// </summary>
        public abstract string Url { get; }

        /// <summary>
        /// Read the message from a stream
        /// </summary>
        /// <param name="reader">Stream reader</param>
        public virtual void ReadHeader(HttpStreamReader reader)
        {
            // Null means the stream ended before any line arrived; an empty line is a valid top
            // line and skips header parsing.
            m_TopLine = reader.ReadLine();

            // EOF Reached?
            if (m_TopLine == null)
            {
                throw new EndOfStreamException("End of Stream while reading in the Http Request/Response Line");
            }

            // With an empty top line no headers are read, leaving the header collection empty.
            if (m_TopLine.Length > 0)
            {
                // ReadRequest the Http Message Headers
                m_Headers.Read(reader);
            }
        }

        /// <summary>
        /// Write the message to a stream
        /// </summary>
        /// <param name="writer">Stream writer</param>
        public virtual void WriteHeader(HttpStreamWriter writer, bool isThroughProxy)
        {
            // Writes the top line unchanged whether or not the message goes through a proxy.
            writer.WriteLine(m_TopLine);
            m_Headers.Write(writer);
            // Flushing sends the header out before any body is streamed.
            writer.Flush();
        }

        public virtual void StreamBody(HttpStreamReader reader, HttpStreamWriter writer)
        {
            // Parse content-length header to get content length.
            int contentLength = m_Headers.GetValueInt("content-length");

            // -1 signals a missing Content-Length; in that case the body is not forwarded here.
            if (-1 != contentLength)
            {
                // Read content (if present - some msgs (200 OK) doesn't have it)
                if (contentLength > 0)
                {
                    // Exactly contentLength bytes are copied from reader to writer.
                    m_Body.StreamContentLengthBody(reader, writer, contentLength);
                }

                return;
            }
        }

        public override string ToString()
        {
            StringBuilder HTTPHeader = new StringBuilder();
            // Header text follows the CRLF; its own line endings come from the header collection.
            HTTPHeader.Append(m_TopLine);
            HTTPHeader.Append("\r\n");

            HTTPHeader.Append(m_Headers.ToString());

            return HTTPHeader.ToString();
        }
    }
}
