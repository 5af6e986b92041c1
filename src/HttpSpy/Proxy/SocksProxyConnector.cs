/*
 * A Connector whose Clone returns a fresh instance and whose MakeConnection throws a
 * SocketException for every URI.
 */
using System;
using System.Net.Sockets;

namespace HttpSpy.Proxy
{
/// <summary>
/// Summary description for SocksProxyConnector.
/// </summary>
public class SocksProxyConnector : Connector
{
	public SocksProxyConnector(string url)
	{
	}

 public override Connector Clone()
 {
  return new SocksProxyConnector(null);
 }

 public override Socket MakeConnection(Uri uri)
 {
  throw new SocketException(-1);
 }

}

}
