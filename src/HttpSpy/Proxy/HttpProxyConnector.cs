using System;
using System.Net;
using System.Net.Sockets;

namespace HttpSpy.Proxy
{
	/// <summary>
	/// Connects to remote hosts through a plain HTTP proxy, unless the
  /// address is bypassed
	/// </summary>
	public class HttpProxyConnector : DirectConnector
	{
    protected WebProxy m_WebProxy;

    public HttpProxyConnector( String url )
    {
      m_WebProxy = new WebProxy( url );
    }

    public HttpProxyConnector( WebProxy proxy )
    {
      m_WebProxy = proxy;
    }

    public override Connector Clone()
    {
      return new HttpProxyConnector( m_WebProxy );
    }

    public override bool TryKeepConnection(Uri uri)
    {
      // A proxied connection goes to the proxy, so the proxy's end point is the one compared.
      EndPoint uriEndPoint = GetEndPoint( m_WebProxy.IsBypassed( uri ) ? uri : m_WebProxy.GetProxy( uri ) );
      // m_Socket is null until MakeConnection has run, so this is only valid after a first
      // connection.
      return m_Socket.Connected && uriEndPoint.Equals( m_Socket.RemoteEndPoint );
    }

    public override Socket MakeConnection(Uri uri)
    {
      // is this a local address? if not, we need to use the proxy server
      if (m_WebProxy.IsBypassed( uri) )
      {
        return base.MakeConnection( uri );
      }

      Uri proxyUri = m_WebProxy.GetProxy( uri );
      // The socket connects to the upstream proxy, and requests are then written in proxy form.
      m_Socket = base.MakeConnection( proxyUri );
      m_ConnectionType = CONNECTION_TYPE.PROXY;
      return m_Socket;
    }
	}
}
