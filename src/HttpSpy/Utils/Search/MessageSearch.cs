/*
 * Steps through an array of captured messages to find the next match in a chosen direction.
 * Matching within one message is left to ForwardSearch and BackwardSearch, which subclasses supply
 * and which return null for no match. The filter skips requests or responses, and wrap mode
 * carries on from the far end back to the start message. BeginSearch and EndSearch run Search on a
 * worker thread, and CancelSearch sets a flag that Search checks before each message.
 */
using System;
using System.Windows.Forms;
using System.Media;

using HttpSpy.Proxy;

namespace HttpSpy.Utils.Search
{
/// <summary>
/// Summary description for MessageSearch.
/// </summary>
public abstract class MessageSearch
{
	/// <summary>
	/// Shared between the searching thread and the caller: CancelSearch sets it and BeginSearch
	/// clears it.
	/// </summary>
	protected bool m_Cancel = false;

	public MessageSearch()
	{
	}

	public SearchFilter Filter 
	{
		get { return m_SearchFilter; }
		set { m_SearchFilter = value; }
	}

 protected SearchFilter m_SearchFilter = SearchFilter.ALL;

	public Direction SearchDirection 
	{
		get { return m_Direction; }
		set { m_Direction = value; }
	}

	protected Direction m_Direction = Direction.DOWN;

 public bool WrapSearch 
 {
  get { return m_WrapSearch; }
  set { m_WrapSearch = value; }
 }

 protected bool m_WrapSearch = false;

 public bool ShowAsHex
 {
  get { return m_ShowAsHex; }
  set { m_ShowAsHex = value; }
 }

 protected bool m_ShowAsHex = false;

 public bool ShowChunked
 {
  get { return m_ShowChunked; }
  set { m_ShowChunked = value; }
 }

 protected bool m_ShowChunked = false;

 protected abstract ResultPosition ForwardSearch(HttpMessage msg, int pos, int length);
 protected abstract ResultPosition BackwardSearch(HttpMessage msg, int pos, int length);


 /// <summary>
 /// An empty array returns a result with no match fields set, and in that case any messageIndex
 /// passes the range check; negative indices are clamped to 0. A cancelled run returns null rather
 /// than a result.
 /// </summary>
 public SearchResult Search(HttpMessage[] messages, int messageIndex, int charIndex)
 {
  if (messages == null) 
   throw new ArgumentException("null is not a valid argument", "messages");
  if (messages.Length > 0 && messageIndex >= messages.Length) 
   throw new ArgumentException("message index is greater the number of messages passed in", "messageIndex");
  if (messageIndex < 0) messageIndex = 0;
  if (charIndex < 0) charIndex = 0;

  SearchResult result = new SearchResult(messages);

  if (messages.Length > 0)
  {
   if (m_Direction == Direction.UP)
   {
    // With 5 messages and index 2, the order is 2, 1, 0, and with wrap then 4, 3, 2.
    int msgIdx;
    ResultPosition res;

    // search backwards from current selection
    for (msgIdx = messageIndex; msgIdx >= 0; msgIdx--)
    {
     if (m_Cancel) return null;
     if (messages[msgIdx] is HttpRequest && m_SearchFilter == SearchFilter.RESPONSES) continue;
     if (messages[msgIdx] is HttpResponse && m_SearchFilter == SearchFilter.REQUESTS) continue;

     // In the start message only its first charIndex characters, the text before the caret, are
     // searched; every other message gets length -1.
     res = BackwardSearch(messages[msgIdx], 0, msgIdx == messageIndex ? charIndex : -1);
     if (res != null)
     {
      result.m_MessageIndex = msgIdx;
      result.m_CharIndex = res.index;
      result.m_CharLength = res.length;
      return result;
     }
    }

    // wrap: search from end backwards to current message
    msgIdx = messages.Length;
    while (m_WrapSearch && --msgIdx >= messageIndex)
    {
     if (m_Cancel) return null;
     if (messages[msgIdx] is HttpRequest && m_SearchFilter == SearchFilter.RESPONSES) continue;
     if (messages[msgIdx] is HttpResponse && m_SearchFilter == SearchFilter.REQUESTS) continue;

     res = BackwardSearch(messages[msgIdx], 0, -1);
     if (res != null)
     {
      result.m_MessageIndex = msgIdx;
      result.m_CharIndex = res.index;
      result.m_CharLength = res.length;
      return result;
     }
    }
   }
   else
   {
    // With 5 messages and index 2, the order is 2, 3, 4, and with wrap then 0, 1, 2, the start
    // message again in full.
    int msgIdx;
    ResultPosition res;

    // search forwards from current selection
    for (msgIdx = messageIndex; msgIdx < messages.Length; msgIdx++)
    {
     if (m_Cancel) return null;
     if (messages[msgIdx] is HttpRequest && m_SearchFilter == SearchFilter.RESPONSES) continue;
     if (messages[msgIdx] is HttpResponse && m_SearchFilter == SearchFilter.REQUESTS) continue;

     // The start message is searched from charIndex onward, and the later ones from 0.
     res = ForwardSearch(messages[msgIdx], 
      msgIdx == messageIndex ? charIndex : 0, -1);

     if (res != null)
     {
      result.m_MessageIndex = msgIdx;
      result.m_CharIndex = res.index;
      result.m_CharLength = res.length;
      return result;
     }
    }

    // wrap: search from beginning to current message
    for (msgIdx = 0; m_WrapSearch && msgIdx <= messageIndex; msgIdx++)
    {
     if (m_Cancel) return null;
     if (messages[msgIdx] is HttpRequest && m_SearchFilter == SearchFilter.RESPONSES) continue;
     if (messages[msgIdx] is HttpResponse && m_SearchFilter == SearchFilter.REQUESTS) continue;

     res = ForwardSearch(messages[msgIdx], 0, -1);
     if (res != null)
     {
      result.m_MessageIndex = msgIdx;
      result.m_CharIndex = res.index;
      result.m_CharLength = res.length;
      return result;
     }
    }
   }
  }

  return result;
 }

 protected class ResultPosition
 {
  public ResultPosition(int index, int length)
  {
   this.index = index;
   this.length = length;
  }

  public int index;
  public int length;
 }



 /// <summary>
 /// Search runs on a thread-pool thread through the delegate's BeginInvoke; the flag is reset first
 /// so that an earlier cancel does not stop the new run.
 /// </summary>
 public IAsyncResult BeginSearch(HttpMessage[] messages, int messageIndex, int charIndex, AsyncCallback callback, object state)
 {
  m_Cancel = false;
  SearchCallback cb = new SearchCallback(Search);
  return cb.BeginInvoke(messages, messageIndex, charIndex, callback, state);
 }

 /// <summary>
 /// Gets the delegate back from the AsyncResult that BeginInvoke returned, then waits for the run
 /// to end and rethrows any exception Search threw, such as an ArgumentException.
 /// </summary>
 public SearchResult EndSearch(IAsyncResult asyncResult)
 {
  object asyncDelegate = ((System.Runtime.Remoting.Messaging.AsyncResult)asyncResult).AsyncDelegate;
  SearchCallback cb = (SearchCallback)asyncDelegate;
  return cb.EndInvoke(asyncResult);
 }

 /// <summary>
 /// The flag stops whichever search this instance is running, whatever asyncResult is passed.
 /// </summary>
 public void CancelSearch(IAsyncResult asyncResult)
 {
  m_Cancel = true;
 }

 public enum SearchFilter
 {
  ALL, REQUESTS, RESPONSES
 };

 public enum Direction
 {
  UP, DOWN
 };




}

}
