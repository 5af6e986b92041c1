/*
 * Provides a byte-level reader and writer over a Stream that treat each byte as one character and
 * keep a running count of the bytes passed through them. The reader serves single characters and
 * byte blocks from one shared buffer, so header lines and raw body bytes can be read in turn from
 * the same stream without skipping data.
 */
using System;
using System.Text;
using System.IO;

namespace HttpSpy.Proxy
{
/// <summary>
/// Summary description for HttpStream.
/// </summary>
public class HttpStreamReader : TextReader
{
 protected Stream m_Stream;

 protected int m_Count;

 // buffer handling
 protected byte[] m_Buffer;
 protected int m_BufferPos;
 protected int m_BufferLen;

 public HttpStreamReader(Stream stream) : this(stream, 8192)
 {
 }

 public HttpStreamReader(Stream stream, int bufferSize)
 {
  m_Stream = stream;
  m_Buffer = new byte[bufferSize];
  m_BufferPos = 0;
  m_BufferLen = 0;
 }

 public override void Close()
 {
  m_Stream.Close();
 }

 // The next character from the input stream, 
 // or -1 if no more characters are available.
 public override int Peek()
 {
  try
  {
   return FillBuffer() > 0 ? m_Buffer[m_BufferPos] : -1;
  }
  catch (IOException)
  {
   return -1;
  }
 }

 public override int Read()
 {
  int ch;

  if (FillBuffer() <= 0)
   return -1;
  ch = m_Buffer[m_BufferPos++];

  m_BufferLen--;
  m_Count++;

  return ch;
 }

 /// <summary>
 /// Refills only once every buffered byte has been consumed, and returns 0 at end of stream, which
 /// Read and Peek turn into -1.
 /// </summary>
 protected int FillBuffer()
 {
  if (m_BufferLen <= 0)
  {
   m_BufferPos = 0;
   m_BufferLen = m_Stream.Read(m_Buffer, 0, m_Buffer.Length);
  }
  return m_BufferLen;
 }

 public virtual int Read(byte[] buffer, int index, int count)
 {
  // A small read fills the buffer first so that bytes stay in order. A read as large as the buffer
  // skips the refill and, when the buffer is empty, goes straight to the stream. Buffered bytes
  // are returned on their own: with 100 buffered and 10000 asked for, 100 come back.
  if (count < m_Buffer.Length)
   FillBuffer(); // don't throw away existing data

  if (m_BufferLen > 0)
  {
   count = Math.Min(m_BufferLen, count);
   Array.Copy(m_Buffer, m_BufferPos, buffer, index, count);
   m_BufferPos += count;
   m_BufferLen -= count;
  }
  else
  {
   count = m_Stream.Read(buffer, index, count);
  }

  if (count > 0)
   m_Count += count;

  return count;
 }

 public virtual int Read(byte[] buffer)
 {
  return Read(buffer, 0, buffer.Length);
 }

 public override int Read(char[] buffer, int index, int count)
 {
  // ASCII decoding turns bytes above 127 into '?', whereas Read() returns the raw byte value.
  byte[] byteBuffer = new byte[count];
  count = Read(byteBuffer, 0, count);
  // Encoding.Convert is better but does not exist in .NET CF
  return Encoding.ASCII.GetChars(byteBuffer, 0, count, buffer, index);
 }

 // Returns next line, stripping all [cr]lf characters
 public override String ReadLine()
 {
  StringBuilder buffer = new StringBuilder();
  int ch = -1;

  while (true)
  {
   ch = Read();
   if (ch == -1 || ch == '\n')
   {
    break;
   }
   else if (ch == '\r')
   {
    // The \r is dropped only when \n or end of stream follows it; otherwise it is kept together
    // with the character after it.
    ch = Read();
    if (ch == -1 || ch == '\n')
    {
     break;
    }

    buffer.Append('\r');
   }
   buffer.Append((char)ch);
  }

  // A last line with no newline is still returned; null means end of stream with nothing read.
  if (ch == -1 && buffer.Length <= 0)
   return null;
  else
   return buffer.ToString();
 }

 public Stream BaseStream
 {
  get 
  {
   return m_Stream;
  }
 }

 public int Count
 {
  get 
  {
   return m_Count;
  }
  set 
  {
   m_Count = 0;
  }
 }
}

/// <summary>
/// Summary description for HttpStream.
/// </summary>
public class HttpStreamWriter : TextWriter
{
 protected Stream m_Stream;

 protected int m_Count;

 public HttpStreamWriter(Stream stream)
 {
  m_Stream = stream;
 }

 override public Encoding Encoding
 {
  get 
  {
   return Encoding.ASCII;
  }
 }

 public override void Close()
 {
  m_Stream.Flush();  // https://bugzilla.mozilla.org/show_bug.cgi?id=235681
  m_Stream.Close();
 }

 public override void Flush()
 {
  base.Flush();
  m_Stream.Flush();
 }

 public override void Write(char value)
 {
  // The cast keeps the low 8 bits, so each char becomes one byte and counts as one.
  m_Stream.WriteByte((byte)value);
  m_Count++;
 }

 public virtual void Write(byte[] buffer, int offset, int length)
 {
  m_Stream.Write(buffer, offset, length);
  m_Count += length;
 }

 public override void Write(char[] buffer, int index, int count)
 {
  // Encoding.Convert is better but does not exist in .NET CF
  byte[] bytes = Encoding.ASCII.GetBytes(buffer, index, count);
  Write(bytes, 0, bytes.Length);
 }

 public virtual void Write(byte[] buffer)
 {
  Write(buffer, 0, buffer.Length);
 }

 public Stream BaseStream
 {
  get 
  {
   return m_Stream;
  }
 }

 public int Count
 {
  get 
  {
   return m_Count;
  }
  set 
  {
   m_Count = 0;
  }
 }

}

}
