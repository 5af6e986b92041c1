using System;
using System.IO;

namespace HttpSpy.Proxy
{
  public class HttpMessageBody
  {
    /// <summary>
    /// Make sure that the body stream does not exceed this number of bytes to avoid memory
    /// overflow Exceptions
    /// </summary>
    protected static int s_MaxBodySize = 500000; //bytes

    public static int MaxBodySize
    {
      get
      {
        return s_MaxBodySize;
      }
      set
      {
        s_MaxBodySize = value;
      }
    }

    // customized MemoryStream class to restrict the number of bytes that can be read,
    // mainly used to avoid memory overflow
    protected class MaxMemoryStream : MemoryStream
    {
      protected int m_MaxSize;

      /// <summary>
      /// Get/Set the maximum number of bytes that can be written to the stream
      /// </summary>
      public int MaxSize
      {
        get
        {
          return m_MaxSize;
        }
        set
        {
          m_MaxSize = value;
        }
      }

      public MaxMemoryStream(int maxSize)
      {
        m_MaxSize = maxSize;        
      }

      // write at most count bytes from buffer
      public override void Write(byte[] buffer, int offset, int count)
      {
        // Bytes past the cap are silently dropped instead of throwing, so relaying keeps going.
        // With a cap of 500000, 499000 bytes stored and a 4096-byte write, only 1000 bytes are
        // kept.
        if (base.Length < m_MaxSize)
          base.Write(buffer, offset, (int)Math.Min((long)count, m_MaxSize - base.Length));
      }

      // write only if stream size does not exceed MaxSize yet
      public override void WriteByte(byte value)
      {
        if (base.Length < m_MaxSize)
          base.WriteByte(value);
      }
    }

    protected byte[] m_BodyData;
    protected int m_ContentLength;
    protected bool m_Chunked;

    public HttpMessageBody()
    {
      m_BodyData = null;
      m_Chunked = false;
    }

    /// <summary>
    /// Get the raw, i.e, unparsed body-data
    /// </summary>
    public byte[] RawData
    {
      get
      {
        return m_BodyData;
      }
    }


    /// <summary>
    /// Returns whether the body was chunked
    /// </summary>
    public bool Chunked
    {
      get
      {
        return m_Chunked;
      }
    }

    /// <summary>
    /// Returns the Content-Length of the body in bytes
    /// </summary>
    public int ContentLength
    {
      get
      {
        return m_ContentLength;
      }
    }

    /// <summary>
    /// Allrow for easier memory reclaimation by dropping the body
    /// </summary>
    public void Clear()
    {
      m_BodyData = null;
      m_Chunked = false;
    }

    /// <summary>
    /// Get the data parsed from the body. Unchunk the data if <c>raw</c> is set to false.
    /// </summary>
    /// <param name="raw">whether to return the raw data</param>
    /// <returns></returns>
    public byte[] GetData(bool raw)
    {
      // Unchunked bodies and raw requests return the stored array itself, which may be null if no
      // body was streamed.
      if (!m_Chunked || raw)
        return m_BodyData;

      // This parses the copy that was capped at MaxBodySize, so a chunked body larger than the cap
      // ends early and throws EndOfStreamException.
      HttpStreamReader reader = new HttpStreamReader(new MemoryStream(m_BodyData));
      MemoryStream stream = new MemoryStream();
      HttpStreamWriter writer = new HttpStreamWriter(stream);

      // read the hex-coded length of the chunk, then transfer the contents to
      // to into main content. Repeat until we have a zero length chunk

      for (; ; )
      {
        string chunk = reader.ReadLine();
        if (chunk == null)
          throw new EndOfStreamException("unexpected end-of-stream while reading chunked body");

        string[] lines = chunk.Split(new char[1] { ' ' });
        if (lines.Length < 1)
          throw new FormatException("invalid format while reading chunked body");

        // Chunk sizes are hex, so "1a" gives 26. Anything after the first space is ignored, and a
        // bad size throws FormatException.
        int length = Convert.ToInt32(lines[0], 16);
        if (length == 0)
          break;

        while (length > 0)
        {
          byte[] buffer = new byte[4096];
          int count = reader.Read(buffer, 0, Math.Min(buffer.Length, length));
          if (count == 0)
            throw new EndOfStreamException("unexpected end-of-stream while reading chunked body");

          writer.Write(buffer, 0, count);
          length -= count;
        }

        // The CRLF that ends the chunk is framing, not data.
        if (reader.ReadLine() == null)
          throw new EndOfStreamException("unexpected end-of-stream while reading chunked body");
      }

      writer.Flush();
      stream.Close();

      return stream.ToArray();
    }

    public void StreamChunkedBody(HttpStreamReader reader, HttpStreamWriter writer)
    {
      // For chunked bodies the length is unknown, so ContentLength stays 0.
      m_ContentLength = 0;
      m_Chunked = true;

      // we throw away the original chunking when storing the body for simplicity
      MaxMemoryStream stream = new MaxMemoryStream(s_MaxBodySize);
      HttpStreamWriter bodyWriter = new HttpStreamWriter(stream);

      // read the hex-coded length of the chunk, then transfer the contents to
      // to into main content. Repeat until we have a zero length chunk
      string chunk = null;
      for (; ; )
      {
        chunk = reader.ReadLine();
        if (chunk == null)
          throw new EndOfStreamException("unexpected end-of-stream while reading chunked body");

        string[] lines = chunk.Split(new char[1] { ' ' });
        if (lines.Length < 1)
          throw new FormatException("invalid format while reading chunked body");

        // Each chunk-size line goes to the destination unchanged before its data, keeping the
        // original chunk framing.
        writer.WriteLine(chunk);
        bodyWriter.WriteLine(chunk);

        int length = Convert.ToInt32(lines[0], 16);
        if (length == 0)
          break;

        while (length > 0)
        {
          byte[] buffer = new byte[4 * 1024];
          int count = reader.Read(buffer, 0, Math.Min(buffer.Length, length));
          // A read of zero means the peer closed in the middle of a chunk.
          if (count == 0)
            throw new EndOfStreamException();

          bodyWriter.Write(buffer, 0, count);
          writer.Write(buffer, 0, count);

          length -= count;
        }

        chunk = reader.ReadLine();
        if (chunk == null)
          throw new EndOfStreamException("unexpected end-of-stream while reading chunked body");

        // the terminating "CRLF" should be followed by another "CRLF"
        bodyWriter.WriteLine(chunk);
        writer.WriteLine(chunk);
      }

      // there might be chunk-extensions an a tailer for this chunked-body
      // for the body, simply add the data to sessionBuffer, for the writer,
      // copy the data directly without storing it
      do
      {
        chunk = reader.ReadLine();
        if (chunk == null)
          break;	// be tolerant and simply ignore missing data

        bodyWriter.WriteLine(chunk);
        writer.WriteLine(chunk);

      } while (chunk.Length > 0);

      bodyWriter.Flush();
      writer.Flush();

      stream.Close();
      m_BodyData = stream.ToArray();
    }

    public void StreamContentLengthBody(HttpStreamReader reader, HttpStreamWriter writer, int length)
    {
      m_Chunked = false;

      MaxMemoryStream stream = new MaxMemoryStream(s_MaxBodySize);

      // Each read asks for no more than the bytes left of the body, so the next message on the
      // connection stays unread.
      byte[] buffer = new byte[8192];
      int bodyPos = 0;
      int count;

      while (length > bodyPos)
      {
        count = reader.Read(buffer, 0, Math.Min(buffer.Length, length - bodyPos));
        if (count < 1)
          throw new EndOfStreamException("unexpected end-of-stream while reading fixed length body");

        try
        {
          // An IOException here is swallowed, so the body is still read to its end even if the
          // destination has failed.
          stream.Write(buffer, 0, count);
          writer.Write(buffer, 0, count);          
        }
        catch (IOException) { }
                
        bodyPos += count;
      }

      try
      {
        writer.Flush();
      }
      catch { }

      // This records the bytes relayed, the declared length. The stored copy is still capped.
      m_ContentLength = bodyPos;
      m_BodyData = stream.ToArray();
    }

    public void StreamEndOfFileBody(HttpStreamReader reader, HttpStreamWriter writer)
    {
      m_Chunked = false;

      m_ContentLength = 0;
      MaxMemoryStream stream = new MaxMemoryStream(s_MaxBodySize);

      byte[] buffer = new byte[8192];
      int count;

      // The body ends only when the source reaches end of stream, so the writer is closed
      // afterwards.
      while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
      {
        stream.Write(buffer, 0, count);
        try
        {
          writer.Write(buffer, 0, count);
        }
        catch { }
        
        m_ContentLength += count;
      }

      stream.Close();
      m_BodyData = stream.ToArray();
      
      writer.Flush();
      writer.Close();
    }
  }
}
