/*
 * Parses a response's status line, VERSION CODE PHRASE, and takes its URL from the paired request,
 * so Url is null until Request is set. StreamBody copies the body from reader to writer, using
 * whichever end-of-body rule the headers select.
 */
namespace HttpSpy.Proxy
{

using System;
using System.Net;
using System.Globalization;

/// <summary>
/// Summary description for HttpResponse.
/// </summary>
public class HttpResponse : HttpMessage
{
 protected internal HttpRequest m_Request;

 public HttpResponse()
 {
  m_Request = null;
 }

 override public string Url
 {
  get 
  {
   if (m_Request == null)
    return null;
   else
    return m_Request.Url;
  }
 }

 public int StatusCode
 {
  get 
  {
   int pos = m_TopLine.IndexOf(' ') + 1;
   if (pos == -1) return 200;
   int pos2 = m_TopLine.IndexOf(' ', pos);
   // A status line with a code but no phrase ends with the code.
   if (pos2 == -1) pos2 = m_TopLine.Length;
   // The code is the text between the first and second spaces: "HTTP/1.1 404 Not Found" gives 404,
   // and "HTTP/1.1 204" gives 204.
   return Convert.ToInt32(m_TopLine.Substring(pos, pos2 - pos));
  }
 }

 public string StatusPhrase
 {
  get 
  {
   int pos = m_TopLine.IndexOf(' ') + 1;
   if (pos == 0) return "";
   pos = m_TopLine.IndexOf(' ', pos) + 1;
   if (pos == 0) return "";
   return(m_TopLine.Substring(pos));
  }
 }

 public string HttpVersion
 {
  get 
  {
   int pos = m_TopLine.IndexOf(' ');
   if (pos == -1) return "";
   return(m_TopLine.Substring(0, pos));
  }
 }


 /// <summary>
 /// Substring(5) drops the five characters before the number and parses the rest with invariant
 /// culture, so "HTTP/1.0" gives 1.0 in any locale; an empty version counts as 0.9.
 /// </summary>
 public float ProtocolVersion
 {
  get 
  {
   string ver;

   ver = HttpVersion;

   if (ver.Length == 0)
    return 0.9f;
   else
    return(Convert.ToSingle(ver.Substring(5), CultureInfo.InvariantCulture));
  }
 }

 public HttpRequest Request
 {
  get
  {
   return m_Request;
  }
  set
  {
   m_Request = value;
  }
 }

 /// <summary>
 /// Content-Length comes first, then chunked coding, and reading to end of stream is used only for
 /// pre-1.1 responses or a "close" in either connection header; when none of these applies, no body
 /// is copied. A -1 from GetValueInt is taken as no Content-Length.
 /// </summary>
 public override void StreamBody(HttpStreamReader reader, HttpStreamWriter writer)
 {
  int ctLength = m_Headers.GetValueInt("content-length");
  string transferEncoding = m_Headers.GetValue("transfer-encoding");
  string proxyConnection = m_Headers.GetValue("proxy-connection");
  string connection = m_Headers.GetValue("connection");

  // http://www.faqs.org/rfcs/rfc2616.html has good information
  // about how to search for end of HTTP message
  if (ctLength != -1)
  {
   m_Body.StreamContentLengthBody(reader, writer, ctLength);
  }
  else if (m_Headers.GetValue("transfer-encoding") == "chunked")
  {
   m_Body.StreamChunkedBody(reader, writer);
  }
  else if (ProtocolVersion < 1.1F || (proxyConnection != null && proxyConnection.ToLower().Equals("close"))
    || (connection != null && connection.ToLower().Equals("close")))
  {
   m_Body.StreamEndOfFileBody(reader, writer);
  }
 }





}
}
