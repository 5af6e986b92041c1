using System;
using System.Collections;

namespace HttpSpy.Proxy
{
	/// <summary>
  /// HttpMessageList implements a container for HttpMessage and derived
  /// classes. It implements IEnumerable to supply standard interation
  /// support. Note that there is no special support for the class
  /// DESIGN DECISION: To ensure that there will be only those two
  /// messages (request,response), there is no method like GetList().
  /// </summary>
  public class HttpMessageList : IEnumerable
  {
    // the container for the message-objects
    internal protected ArrayList m_Messages;

    public HttpMessageList()
    {
      m_Messages = new ArrayList();
    }

    public HttpMessageList( int capacity )
    {
      m_Messages = new ArrayList(capacity);
    }

    /// <summary>
    /// add a new message to the container
    /// </summary>
    /// <param name="msg">the message to be added</param>
    public void AddMessage( HttpMessage msg )
    {
      // Duplicates are allowed. Lookups and removal use the first occurrence.
      m_Messages.Add( msg );
    }

    /// <summary>
    /// remove a message from the container
    /// </summary>
    /// <param name="msg">the message to be removed</param>
    public void RemoveMessage( HttpMessage msg )
    {
      m_Messages.Remove( msg );
    }

    /// <summary>
    /// remove the message at the given position
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public HttpMessage RemoveAt( int pos )
    {
      HttpMessage msg = m_Messages[pos] as HttpMessage;
      m_Messages.RemoveAt( pos );
      return msg;
    }

    /// <summary>
    /// reset the container
    /// </summary>
    public void Clear()
    {
      m_Messages.Clear();
    }

    /// <summary>
    /// return the message with the given index
    /// </summary>
    public HttpMessage this[int index]
    {
      get
      {
        return m_Messages[index] as HttpMessage;
      }
    }

    /// <summary>
    /// returns the current number of messages
    /// </summary>
    public int Count
    {
      get
      {
        return m_Messages.Count;
      }
    }


    /// <summary>
    /// start searching at startIndex and search startIndex+n incices forward (respective backward if negative)
    /// </summary>
    /// <param name="msg">object to be searched for</param>
    /// <returns>message index</returns>
    public int IndexOf( HttpMessage msg )
    {
      return m_Messages.IndexOf( msg );
    }

    public int IndexOf( HttpMessage msg, int startIndex )
    {
      return m_Messages.IndexOf( msg, startIndex );
    }

    public int IndexOf( HttpMessage msg, int startIndex, int count )
    {
      return m_Messages.IndexOf( msg, startIndex, count );
    }

    public int LastIndexOf( HttpMessage msg )
    {
      return m_Messages.LastIndexOf( msg );
    }

    public int LastIndexOf( HttpMessage msg, int startIndex )
    {
      return m_Messages.LastIndexOf( msg, startIndex );
    }

    public int LastIndexOf( HttpMessage msg, int startIndex, int count )
    {
      return m_Messages.LastIndexOf( msg, startIndex, count );
    }


    /// <summary>
    /// Find the previous items in the list
    /// </summary>
    /// <param name="msg">message searched for</param>
    /// <returns>the previous message in the list, or null if not found</returns>
    public HttpMessage FindPrevious( HttpMessage msg )
    {
      // find last request in the messages
      int pos = IndexOf( msg );
      // A message that is missing or first in the list has no previous message.
      if ( pos <= 0 )
        return null;

      return m_Messages[ pos - 1 ] as HttpMessage;
    }

    /// <summary>
    /// Find the next item in the messages
    /// </summary>
    /// <param name="msg">message searched for</param>
    /// <returns>the next message in the list, or null if not found</returns>
    public HttpMessage FindNext( HttpMessage msg )
    {
      // find the message's first occurrence, as FindPrevious does
      int pos = IndexOf( msg );
      if (pos == -1 || pos == m_Messages.Count-1)
        return null;

      return m_Messages[ pos + 1 ] as HttpMessage;
    }


    /// <summary>
    /// Find the request/response of a response/request
    /// </summary>
    /// <param name="msg">the message to find the partner for</param>
    /// <returns></returns>
    public HttpMessage FindPartner( HttpMessage msg )
    {
      if (msg is HttpRequest)
      {
        HttpResponse response = ((HttpRequest)msg).Response;
        if (response != null && IndexOf( response ) != -1)
          return response;
      }
      else
      if (msg is HttpResponse)
      {
        HttpRequest request = ((HttpResponse)msg).Request;
        if (request != null && IndexOf( request ) != -1)
          return request;
      }

      return null;
    }

    /// <summary>
    /// implements IEnumerable and returns iterator of container
    /// </summary>
    /// <returns>IEnumerator interface of container</returns>
    public IEnumerator GetEnumerator()
    {
      return m_Messages.GetEnumerator();
    }


    public HttpMessage[] ToArray()
    {
      HttpMessage[] a = new HttpMessage[ m_Messages.Count ];
      m_Messages.CopyTo( a );
      return a;
    }
	}
}
