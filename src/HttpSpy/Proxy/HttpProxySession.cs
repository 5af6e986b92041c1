using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Security.Cryptography;

using HttpSpy;
using System.Collections;
using System.Collections.Specialized;


namespace HttpSpy.Proxy
{
  /// <summary>
  /// ProxySession implements a session manageing a client-server connection.
  /// In particular, this implements NTLM/Kerberos pass-through-authentication
  /// relaying the protocoll request-headers to the server and back.
  /// Overall this is a quite straighforward relaying with accounting
  /// operations.
  /// </summary>
  public class HttpProxySession
  {
    protected Thread m_Thread;                   // async thread handling the transfer
    protected HttpProxy m_Proxy;                 // the proxy owning the session
    protected Socket m_ClientSocket;             // the socket used to communicate with IE via this proxy
    protected Socket m_ServerSocket;                  // the socket of the currentm_ConnectionDescriptor;
    
    public HttpProxySession( HttpProxy proxy, Socket socket )
    {
      m_Proxy = proxy;
      m_ClientSocket = socket;
      m_ServerSocket = null;
    }

    public void Start()
    {
      m_Thread = new Thread( new ThreadStart( Run ) );
      m_Thread.Name = "Session ID: " + this.GetHashCode();
      m_Thread.Start();
    }

    /// <summary>
    /// Stop this proxy session and close sockets etc. This operations
    /// waits only for 5 seconds and then kills the thread;
    /// </summary>
    public void Stop()
    {
      if (m_Thread != null)
      {
        // is thread still alive?
        if (!m_Thread.Join( 5000 ))
        {
          // kill thread, we can not help it anymore
          m_Thread.Abort();
          m_Proxy.SessionClosed( this );
        }

        m_Thread = null;
      }
    }

  
    
    protected void Run()
    {
      // inform the proxy about this session
      m_Proxy.SessionOpened( this );

      // set the timeout to 60 seconds, e.g. Firefox and other browsers use
      // this timeout: if we expire before the browser, this might (and has)
      // result in the browser seeing an EOF-condition saying the server
      // closed the connection
      m_ClientSocket.SetSocketOption(  SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 60000 );

      // socket and stream based reader/writer for the browser connection
      HttpMessageList requests = null;            // the original requests used to get the response
      Stream clientStream = new FlowControlStream( m_ClientSocket );
      HttpStreamReader clientReader = new HttpStreamReader( clientStream );
      HttpStreamWriter clientWriter   = new HttpStreamWriter( clientStream );

      Stream serverStream = null;                                           // server-stream-reader
      HttpStreamReader serverReader = null;                                 // the socket and stream based reader/writer for
      HttpStreamWriter serverWriter = null;                                 // server writer

      Connector connector = m_Proxy.GetConnector();                         // connection to use to forward request to server
      
      Uri uri = null;

      // loop over requests until client
      try
      {
        // incoming requests might be pipelined on to of authentication, so
        // keep connection alive as long as possible
        for ( bool keepAlive = true; keepAlive && m_ClientSocket.Connected; )
        {
          uri = null; // safety: avoid accidential use in subsequent loop iterations
           
          // read the next request from the client
          HttpRequest request = new HttpRequest();
          // The count is reset before each request, so it reports only this request's header and
          // body bytes.
          clientReader.Count = 0;
          request.ReadHeader( clientReader );

          // create absolute URI for persitent connections later-on
          // HTTPS requests only return the target server part form of
          // the URI which is insufficient for checking for persistent
          // connections: Note: the URI may be empty, i.e., CONNECT
          if (request.Method == "CONNECT")
            uri = new Uri( "https://" + request.Url );
          else
            uri = new Uri( request.Url );          

          // if we don't reuse a persistent connection make the connection
          // here; The condition will be false if we can assume to use the
          if (!connector.TryKeepAlive( uri ))
          {
            requests = new HttpMessageList();

            // check if we need a new set of connections at all: this is the case, if the server-socket is
            // still active, connected and the request URI equal the URI used for establishing the server connection; 
            if (!connector.TryKeepConnection( uri ))
            {
              try
              {
                // The previous server socket is closed before another is made.
                if (m_ServerSocket != null)
                  m_ServerSocket.Close();
                m_ServerSocket = connector.MakeConnection( uri );
                m_ServerSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 60000 );
                serverStream = new NetworkStream( m_ServerSocket, true );
                serverReader = new HttpStreamReader( serverStream );
                serverWriter = new HttpStreamWriter( serverStream );
              }
              catch ( SocketException ex )
              {
                // These codes are ignored. The session then goes on without a server stream, so
                // later use of it throws, which ends the session.
                switch (ex.ErrorCode)
                {
                  case 10060:    // no proxy running
                  case 11001:    // no host found
                    // silently go on with the request
                    serverReader = null;
                    serverWriter = null;
                    break;

                  default:
                    throw ex;
                }
              }
            }
          }

  
          if (request.Method == "CONNECT")
          {        
            // for CONNECT we ignore all errors as they are likely due to the client

            requests.AddMessage( request );
            request.Thread = requests;
            m_Proxy.AddRequest( request, clientReader.Count );

            HttpResponse response = new HttpResponse();
            // Through an upstream proxy, the CONNECT is replayed and its real answer is relayed.
            // Direct connections receive a synthesized 200.
            if (connector.ConnectionType == Connector.CONNECTION_TYPE.PROXY)
            {
              // if we are connecting to a "real" proxy replay the connect and wait for proxy to establish
              // the connection
              request.WriteHeader( serverWriter, true );
              response.ReadHeader( serverReader );
            }
            else
            {
              response.TopLine = request.HttpVersion + " 200 OK";
            }

            // Version+Via Header
            if (response.ProtocolVersion >= 1.0f)
              response.Header.AddLine( "Via: 1.1 HttpSpy" );
          
            clientWriter.Count = 0;
            response.WriteHeader( clientWriter, false );
            clientWriter.Flush();

            requests.AddMessage( response );
            response.Request = request;
            request.Response = response;
            response.Thread = requests;
            m_Proxy.AddResponse( response, clientWriter.Count );

            // transfer data until the socket closes; waiting till the socket is closed
            // is improper as a arbiltrary many of sockets would use up resources, thus
            // we use a finite timeout and loop;
            byte[] buffer = new byte[ 4096 ];
            bool forward = true;
            while (forward)
            {
              // check which socket has more data sent
              ArrayList list = new ArrayList(2);
              list.Add( m_ClientSocket );
              list.Add( m_ServerSocket );
              // Select takes microseconds, so 250 is a quarter of a millisecond. After it returns,
              // the list holds only the readable sockets.
              Socket.Select( list, null, null, 250 );         // time-out in microseconds

              foreach (Socket s in list)
              {
                // forward data read from client to server
                if (s == m_ClientSocket)
                {
                  int count = clientStream.Read( buffer, 0, buffer.Length );
                  
                  // exit if client is finished
                  if (count == 0)
                  {
                    forward = false;
                    break;
                  }

                  serverStream.Write( buffer, 0, count );
                }
                else
                {
                  int count = serverStream.Read( buffer, 0, buffer.Length );

                  // exit if server is finished
                  if (count == 0)
                  {
                    forward = false;
                    break;
                  }                  

                  clientStream.Write( buffer, 0, count );
                }
              }
            }

            // NOTE: sockets are closed below in the finalizing part
            keepAlive = false;
          }
          else // other commands 
          {
            // replace any proxy header by the non-proxy counterpart
            request.Header.ReplaceKeys( "Proxy-Connection", "Connection" );

            // remove the conditional headers so the server does not answer
            // with cached contents
            if ( !m_Proxy.AllowCache )
            {
              request.Header.RemoveKeys( "If-Modified-Since" );
              request.Header.RemoveKeys( "If-Unmodified-Since" );
              request.Header.RemoveKeys( "If-None-Match" );
            }

            // do not accept Content-Encoding
            if ( !m_Proxy.AllowEncoding )
            {
              request.Header.RemoveKeys( "Accept-Encoding" );
            }

            // connection keep alive loop
            for (bool resend = false; ; resend = true)
            {
              // write request to server
              request.WriteHeader( serverWriter, connector.ConnectionType == Connector.CONNECTION_TYPE.PROXY );
              // The body is relayed before the server is probed. If the server has closed, the
              // request is sent again on a new connection, with the body kept from the client.
              if (resend)
              {
                byte[] body = request.Body.GetData( true );
                if (body != null)
                  serverWriter.Write( body, 0, body.Length );
              }
              else
                request.StreamBody( clientReader, serverWriter );

              // flush body (required?)
              serverWriter.Flush();

              // test whether the Peek fails , i.e.,
              // the server has already closed the connection
              // in this case we reopen a new connection.
              if (serverReader.Peek() != -1)
                break;

              // reopen new connection
              m_ServerSocket.Close();
              m_ServerSocket = connector.MakeConnection( uri );
              m_ServerSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 60000 );
              serverStream = new NetworkStream( m_ServerSocket, true );
              serverReader = new HttpStreamReader( serverStream );
              serverWriter = new HttpStreamWriter( serverStream );
              
              // temporary!
              requests = new HttpMessageList();
            }

            // store the request
            requests.AddMessage( request );
            request.Thread = requests;
            m_Proxy.AddRequest( request, clientReader.Count );


            // if connection type is "close", we will not attempt to re-use the connection
            // NOTE: there might be HTTP/1.1 support that is expecting us to tell the client 
            // that we are doing this, so probably, we should forward the "close" header too...
            if (request.Header.HasKeyWithValue( "Connection", "Close" ) ||
                request.Header.HasKeyWithValue( "Connection", "Close" ))
            {
              keepAlive = false;
            }

            // expect script-proxies to answer with multiple requests: sometimes the server informs us that it
            // needs proxy authentication, then we ask the script to provide us with credentials for HTTP-1.0
            // like so, the requests must be "terminated" so the requests() do not get mixed-up. Messing this
            // up results in misinterpretation of the client request, since only the first answer-response will
            // actually be read: So, this is REQUIRED
            bool waitForMoreResponse = false;
            // 100 Continue responses are relayed and recorded, and the loop keeps reading until a
            // final response arrives.
            do
            {
              // read the response
              HttpResponse response = new HttpResponse();
              response.ReadHeader( serverReader );

              // replace the connection keep alive header from server-to-proxy to proxy-to-client
              response.Header.ReplaceKeys( "Connection", "Proxy-Connection" );

              // remove header entries indicating that the response is cacheable
              // NOTE: some options are harmless: e.g. NO-TRANSPROXY or PUBLIC and
              // "max-age=0" but still we force requests from the client invariantly
              if ( !m_Proxy.AllowCache )
              {
                response.Header.RemoveKeys( "Last-Modified" );
              }
              
              // Note: the Keep-Alive header might be independent from the Connection header

              // extract timeout and number of allowed requests from keep-alive
              // Since the server might specify a very large time-out for the
              // keep-alive option, we set our socket to this timeout
              StringDictionary keepAliveDictionary = response.Header.GetValueSet( "Keep-Alive", true );
              // The server's keep-alive timeout replaces the 60-second client receive timeout. A
              // non-numeric value throws and ends the session.
              if (keepAliveDictionary != null)
              {
                string secs = keepAliveDictionary[ "timeout" ];
                if (secs != null)
                  m_ClientSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, Convert.ToInt32( secs ) * 1000 );
              }

              // Version+Via Header
              if (response.ProtocolVersion >= 1.0f)
                response.Header.AddLine( "Via: 1.1 HttpSpy" );

              // write response to client
              clientWriter.Count = 0;
              response.WriteHeader( clientWriter, connector.ConnectionType == Connector.CONNECTION_TYPE.PROXY );
              // HEAD, 1xx, 204 and 304 responses have no body, so trying to read one would block
              // on the next response.
              if (request.Method != "HEAD" &&
                  response.StatusCode >= 200 &&
                  response.StatusCode != 204 && response.StatusCode != 304)
              {
                response.StreamBody( serverReader, clientWriter );
              }

              // store the response
              requests.AddMessage( response );
              response.Request = request;
              request.Response = response;
              response.Thread = requests;
              m_Proxy.AddResponse( response, clientWriter.Count );

              if (response.StatusCode == 100)
                waitForMoreResponse = true;
              else
                waitForMoreResponse = false;

              // if connection type is "close", we will not attempt to re-use the connection
              // NOTE: there might be HTTP/1.1 support that is expecting us to tell the client 
              // that we are doing this, so probably, we should forward the "close" header too...
              if (response.ProtocolVersion < 1.1f || 
                  response.Header.HasKeyWithValue( "Connection", "Close" ) ||
                  response.Header.HasKeyWithValue( "Proxy-Connection", "Close" ))
              {
                keepAlive = false;
              }
            } while (m_ServerSocket.Connected && waitForMoreResponse != false);


            // actively try to find an already closed client connection 
            if (m_ClientSocket.Connected)
            {
              // test whether a client has requested a further part
              keepAlive = keepAlive && (clientReader.Peek() != -1);

              // this makes sure that pipelined responses are forwarded to IE
              // before we try to read the next request and before finishing the
              // session.
              clientWriter.Flush();
              clientStream.Flush();
            }
            else
            {
              keepAlive = false;
            }
          }
        }
      }
      catch ( Exception )
      {
        // normal on shutting-down...
      }

      // close all sockets if not yet done in the finalizing part above

      // close client socket
      try
      {
        m_ClientSocket.Close();
      }
      catch { }

      // close server socket
      try
      {
        if (m_ServerSocket != null)
          m_ServerSocket.Close();
      }
      catch { }


      // inform the proxy
      m_Proxy.SessionClosed( this );
    }
  }
}
