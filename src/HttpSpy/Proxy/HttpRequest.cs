/*
 * Parses a request's top line, METHOD URL VERSION, at its first two spaces, and writes the header
 * for either a proxy or an origin server. m_Response links to the paired response, and setting it
 * does not set that response's own Request.
 */
namespace HttpSpy.Proxy
{
using System;
using System.Globalization;

/// <summary>
/// Summary description for HttpRequest.
/// </summary>
public class HttpRequest : HttpMessage
{
 protected internal HttpResponse m_Response;

 public HttpRequest()
 {
  m_Response = null;
 }

 public string Method
 {
  get 
  {
   int pos = m_TopLine.IndexOf(' ');
   return(m_TopLine.Substring(0, pos).ToUpper());
  }
 }

 override public string Url
 {
  get 
  {
   int pos = m_TopLine.IndexOf(' ') + 1;
   int pos2 = m_TopLine.IndexOf(' ', pos);
   // A line with no version, such as "GET /", ends with the URL.
   if (pos2 == -1) pos2 = m_TopLine.Length;
   return(m_TopLine.Substring(pos, pos2 - pos));
  }
 }

 public string HttpVersion
 {
  get 
  {
   int pos = m_TopLine.IndexOf(' ') + 1;
   pos = m_TopLine.IndexOf(' ', pos) + 1;
   if (pos == 0)
	return "";
   else
    return(m_TopLine.Substring(pos));
  }
 }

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

 public HttpResponse Response
 {
  get
  {
   return m_Response;
  }
  set
  {
   m_Response = value;
  }
 }


 public override void WriteHeader(HttpStreamWriter writer, bool isThroughProxy)
 {
  if (isThroughProxy)
   writer.WriteLine(TopLine);
  else
   writer.WriteLine(Method + " " + new Uri(Url).PathAndQuery + " " + HttpVersion);
  m_Headers.Write(writer);
 }



}

}
