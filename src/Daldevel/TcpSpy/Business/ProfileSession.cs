/*
 * Keeps one capture session of proxied TCP connections and turns the stream of open, receive,
 * send, status and close events into connection views, per-request views and running statistics.
 * Each event handler finds or creates a ConnectionView by ID, moves its Status forward, and routes
 * data chunks into the latest RequestConnectionView. Receiving data after the connection was
 * opened, sending or closed starts a new request. IncludeConnectionView and ExcludeConnectionView
 * keep the byte and duration totals and the three StatInfo lists in step with the views. The
 * ConnectionViews array property is what the XML serializer saves and reloads, and every handler
 * reads the static Core options and Paused flag, so options must be loaded before events arrive.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

using Daldevel.Utils;
using Daldevel.Private.Business;
using Daldevel.TcpSpy.Manager;
using Daldevel.TcpSpy.Helpers;

namespace Daldevel.TcpSpy.Business
{
    public class ProfileSession
    {
        /// <summary>
        /// Connections not yet closed: ConnectionOpenned adds to it and ConnectionClosed removes
        /// from it, so it holds views that are also in fConnectionList.
        /// </summary>
        readonly SortableBindingList<ConnectionView> fActiveConnectionList = new SortableBindingList<ConnectionView>();
        readonly SortableBindingList<ConnectionView> fConnectionList = new SortableBindingList<ConnectionView>();
        private string fDescription;
        private string fFileName;
        private bool fModified;
        private string fName;
        private DateTime fSessionDate;
        /// <summary>
        /// Flat list of the requests of every connection, fed by IncludeRequest;
        /// IncludeConnectionView checks it with IndexOf so a request is not listed twice.
        /// </summary>
        readonly SortableBindingList<ConnectionView> fRequests = new SortableBindingList<ConnectionView>();        
        /// <summary>
        /// Totals are kept incrementally: IncludeConnectionView adds a view's bytes and duration
        /// and ExcludeConnectionView subtracts them, so nothing recomputes them from the lists.
        /// </summary>
        private long fSessionDuration;
        private long fSessionReceivedBytes;
        private long fSessionSentBytes;
        /// <summary>
        /// Statistics keyed by StatName (content type, HTTP method name and URL); an entry is
        /// created on its first call and removed by ExcludeRequestConnectionView once its Calls
        /// count falls to zero.
        /// </summary>
        readonly SortableBindingList<StatInfo> fWebContentInfoList = new SortableBindingList<StatInfo>();
        readonly SortableBindingList<StatInfo> fWebMethodRequestInfoList = new SortableBindingList<StatInfo>();
        readonly SortableBindingList<StatInfo> fWebUrlInfoList = new SortableBindingList<StatInfo>();
        
        public ProfileSession()
        {
            this.fSessionDate = DateTime.Now;
        }

        public ProfileSession(string aName)
            : this()
        {
            this.fName = aName;
        }
        
        /// <summary>
        /// Sums the Duration of every request on the connection, e.g. requests of 120 and 80 give
        /// 200; a connection with no requests gives 0.
        /// </summary>
        private static long CalculateDuration(ConnectionView aConnectionView)
        {
            long duration = 0;
            foreach (RequestConnectionView request in aConnectionView.Requests)
                duration = duration + request.Duration;

            return duration;
        }

        /// <summary>
        /// Linear search by exact string equality on StatName; returns null when absent so the
        /// caller creates the entry. The method and URL finders below work the same way on their
        /// own lists.
        /// </summary>
        private StatInfo FindWebContentInfo(string aWebContentName)
        {
            for (int i = 0; i < this.WebContentInfoList.Count; i++)
            {
                if (this.WebContentInfoList[i].StatName == aWebContentName)
                    return this.WebContentInfoList[i];
            }
            return null;
        }

        private StatInfo FindWebMethodRequestInfo(string aWebMethodName)
        {
            for (int i = 0; i < this.WebMethodRequestInfoList.Count; i++)
            {
                if (this.WebMethodRequestInfoList[i].StatName == aWebMethodName)
                    return this.WebMethodRequestInfoList[i];
            }
            return null;
        }

        private StatInfo FindWebUrlInfo(string aWebUrlName)
        {
            for (int i = 0; i < this.WebUrlInfoList.Count; i++)
            {
                if (this.WebUrlInfoList[i].StatName == aWebUrlName)
                    return this.WebUrlInfoList[i];
            }
            return null;
        }

        /// <summary>
        /// Removes closed views, the first one found on each pass, until the list is at most aCount
        /// long. Open views are never removed, so the list can stay above aCount. Example: five
        /// views, limit 3, closed at indices 1 and 3: the first pass removes index 1, the second
        /// finds the other closed view now at index 2, leaving three.
        /// </summary>
        private static void TrimConnections(SortableBindingList<ConnectionView> aConnections, int aCount)
        {
            while (aConnections.Count > aCount)
            {
                bool lRemoved = false;
                for (int i = 0; i < aConnections.Count; i++)
                {
                    if (aConnections[i].Status == ConnectionStatus.Closed)
                    {
                        lRemoved = true;
                        aConnections.RemoveAt(i);
                        break;
                    }
                }
                // No closed view is left to drop, so stop rather than loop forever.
                if (!lRemoved)
                    return;
            }
        }

        /// <summary>
        /// The live lists are excluded from XML; only the ConnectionViews array and the scalar
        /// properties are written.
        /// </summary>
        [XmlIgnore()]
        public SortableBindingList<ConnectionView> ActiveConnections
        {
            get { return this.fActiveConnectionList; }
        }

        [XmlIgnore()]
        public SortableBindingList<ConnectionView> Connections
        {
            get { return this.fConnectionList; }
        }
        
        /// <summary>
        /// Array form of Connections read and written by the XML serializer. Reading it calls
        /// Analyse on each view, so saving changes the views, and the array holds the same objects
        /// as the list.
        /// </summary>
        public ConnectionView[] ConnectionViews
        {
            get 
            {
                ConnectionView[] result = new ConnectionView[this.fConnectionList.Count];
                for (int i = 0; i < this.fConnectionList.Count; i++)
                {
                    result[i] = this.fConnectionList[i];
                    result[i].Analyse();
                }
                return result; 
            }
            set 
            {
                // Assigning replaces the connection list and runs each loaded view through
                // IncludeConnectionView, which adds its totals and its request statistics.
                // Analysed is reset so the view is analysed again on the next read.
                this.fConnectionList.Clear();
                this.fWebMethodRequestInfoList.Clear();
                foreach (ConnectionView connectionView in value)
                {
                    this.fConnectionList.Add(connectionView);                    
                    connectionView.Analysed = false;
                    IncludeConnectionView(connectionView);
                }
            }
        }
        
        public string Description
        {
            get { return this.fDescription; }
            set { this.fDescription = value; }
        }

        public string FileName
        {
            get { return this.fFileName; }
            set { this.fFileName = value; }
        }

        [XmlIgnore()]
        public bool Modified
        {
            get { return this.fModified; }
            set { this.fModified = value; }
        }

        public string Name
        {
            get
            {
                // Appends a marker for unsaved changes, e.g. "Capture" becomes "Capture *";
                // ToString returns this value, so displays of the session show the marker too.
                return Modified ? this.fName + " *" : this.fName;
            }
            set { this.fName = value; }
        }
        
        /// <summary>
        /// Registers a request in the flat list and in the method and URL statistics. Content
        /// statistics are added separately, by SentData on the first sent chunk or by
        /// IncludeConnectionView for requests not yet listed.
        /// </summary>
        private void IncludeRequest(RequestConnectionView aRequestConnectionView)
        {
            this.Requests.Add(aRequestConnectionView);
            IncludeConnectionViewInWebMethodRequestInfos(aRequestConnectionView);
            IncludeConnectionViewInWebUrlInfos(aRequestConnectionView);
        }

        [XmlIgnore()]
        public SortableBindingList<ConnectionView> Requests
        {
            get { return this.fRequests; }
        }

        public DateTime SessionDate
        {
            get { return this.fSessionDate; }
            set { this.fSessionDate = value; }
        }

        public long SessionDuration
        {
            get { return this.fSessionDuration; }
            set { this.fSessionDuration = value; }
        }

        public long SessionReceivedBytes
        {
            get { return this.fSessionReceivedBytes; }
            set { this.fSessionReceivedBytes = value; }
        }

        public long SessionSentBytes
        {
            get { return this.fSessionSentBytes; }
            set { this.fSessionSentBytes = value; }
        }

        [XmlIgnore()]
        public SortableBindingList<StatInfo> WebUrlInfoList
        {
            get { return fWebUrlInfoList; }
        }

        [XmlIgnore()]
        public SortableBindingList<StatInfo> WebContentInfoList
        {
            get { return fWebContentInfoList; }
        }

        [XmlIgnore()]
        public SortableBindingList<StatInfo> WebMethodRequestInfoList
        {
            get { return fWebMethodRequestInfoList; }
        }
        
        /// <summary>
        /// Resets captured data and totals but keeps Name, FileName, Description and SessionDate.
        /// </summary>
        public void Clear()
        {
            this.ActiveConnections.Clear();
            this.Requests.Clear();
            this.Connections.Clear();
            this.WebMethodRequestInfoList.Clear();
            this.WebContentInfoList.Clear();
            this.WebUrlInfoList.Clear();
            this.SessionReceivedBytes = 0;
            this.SessionSentBytes = 0;
            this.SessionDuration = 0;
        }
        
        /// <summary>
        /// Walks backwards because each ConnectionClosed call removes the view from
        /// ActiveConnections; a forward loop would skip the element that follows each removal.
        /// </summary>
        public void CloseAllConnections()
        {
            for (int i = fActiveConnectionList.Count - 1; i > -1; i--)
                ConnectionClosed(fActiveConnectionList[i]);
        }

        /// <summary>
        /// Reverses IncludeConnectionView: detaches the view, subtracts its bytes and duration,
        /// flags it Excluded and takes its request, or all its requests, out of the statistics. The
        /// view itself stays in whatever lists hold it.
        /// </summary>
        public void ExcludeConnectionView(ConnectionView aConnectionView)
        {
            if (aConnectionView == null) 
                return;

            aConnectionView.ProfileSession = null;
            this.fSessionReceivedBytes -= aConnectionView.BytesReceived;
            this.fSessionSentBytes -= aConnectionView.BytesSent;
            this.fSessionDuration -= aConnectionView.Duration;
            aConnectionView.Excluded = true;

            if (aConnectionView is RequestConnectionView)
                ExcludeRequestConnectionView(aConnectionView as RequestConnectionView);
            else
            {
                foreach (RequestConnectionView lRequestConnectionView in aConnectionView.Requests)
                    ExcludeRequestConnectionView(lRequestConnectionView);
            }
        }

        /// <summary>
        /// Removes the request from each of the three statistics it was counted in and drops any
        /// entry whose Calls count reaches zero; a name with no entry is skipped.
        /// </summary>
        private void ExcludeRequestConnectionView(RequestConnectionView aRequestConnectionView)
        {
            StatInfo lStatInfo = FindWebMethodRequestInfo(aRequestConnectionView.WebMethodName);
            if (lStatInfo != null)
            {
                lStatInfo.RemoveCall(aRequestConnectionView);
                if (lStatInfo.Calls.Count == 0)
                    WebMethodRequestInfoList.Remove(lStatInfo);
            }

            lStatInfo = FindWebContentInfo(aRequestConnectionView.WebContentType);
            if (lStatInfo != null)
            {
                lStatInfo.RemoveCall(aRequestConnectionView);
                if (lStatInfo.Calls.Count == 0)
                    WebContentInfoList.Remove(lStatInfo);
            }

            lStatInfo = FindWebUrlInfo(aRequestConnectionView.WebUrl);
            if (lStatInfo != null)
            {
                lStatInfo.RemoveCall(aRequestConnectionView);
                if (lStatInfo.Calls.Count == 0)
                    WebUrlInfoList.Remove(lStatInfo);
            }            
        }

        /// <summary>
        /// Linear scan by ID, run on nearly every event, so its cost grows with the number of
        /// retained connections. Returns null for an unknown ID.
        /// </summary>
        public ConnectionView FindConnectionView(Guid aConnectionID)
        {
            for (int i = 0; i < Connections.Count; i++)
            {
                if (Connections[i].ConnectionID == aConnectionID)
                    return Connections[i];
            }
            return null;
        }

        /// <summary>
        /// Attaches the view to this session, adds its bytes and duration to the session totals and
        /// clears Excluded. Requests already in the flat list, such as those added live by
        /// ReceivedData, are skipped, so only new ones are registered with all three statistics.
        /// </summary>
        public void IncludeConnectionView(ConnectionView aConnectionView)
        {
            if (aConnectionView == null) 
                return;

            aConnectionView.ProfileSession = this;
            this.fSessionReceivedBytes += aConnectionView.BytesReceived;
            this.fSessionSentBytes += aConnectionView.BytesSent;
            this.fSessionDuration += aConnectionView.Duration;
            aConnectionView.Excluded = false;

            foreach (RequestConnectionView lRequestConnectionView in aConnectionView.Requests)
            {
                if (this.Requests.IndexOf(lRequestConnectionView) < 0)
                {
                    IncludeRequest(lRequestConnectionView);
                    IncludeConnectionViewInWebContentInfos(lRequestConnectionView);  
                }
            }
        }
             
        /// <summary>
        /// Find-or-create by content type, then record the call; the method and URL variants below
        /// follow the same pattern on their own lists.
        /// </summary>
        private void IncludeConnectionViewInWebContentInfos(ConnectionView aConnectionView)
        {
            StatInfo lStatInfo = FindWebContentInfo(aConnectionView.WebContentType);
            if (lStatInfo == null)
            {
                lStatInfo = new StatInfo(aConnectionView.WebContentType);
                this.WebContentInfoList.Add(lStatInfo);
            }
            lStatInfo.AddCall(aConnectionView);
        }    
        
        private void IncludeConnectionViewInWebMethodRequestInfos(ConnectionView aConnectionView)
        {
            StatInfo lStatInfo = FindWebMethodRequestInfo(aConnectionView.WebMethodName);
            if (lStatInfo == null)
            {
                lStatInfo = new StatInfo(aConnectionView.WebMethodName);
                WebMethodRequestInfoList.Add(lStatInfo);
            }
            lStatInfo.AddCall(aConnectionView);
        }

        private void IncludeConnectionViewInWebUrlInfos(ConnectionView aConnectionView)
        {
            StatInfo lStatInfo = FindWebUrlInfo(aConnectionView.WebUrl);
            if (lStatInfo == null)
            {
                lStatInfo = new StatInfo(aConnectionView.WebUrl);
                WebUrlInfoList.Add(lStatInfo);
            }
            lStatInfo.AddCall(aConnectionView);
        }    
        
        /// <summary>
        /// Closes a view from the UI side by building event args from the view's own counters with
        /// an empty request ID, so the overload below takes the branch that recomputes Duration.
        /// </summary>
        public ConnectionView ConnectionClosed(ConnectionView aConnectionView)
        {
            if (aConnectionView == null) 
                return null;
            return ConnectionClosed(new ConnectionStatusEventArgs(aConnectionView.Source, aConnectionView.ConnectionID, Guid.Empty, aConnectionView.BytesReceived, aConnectionView.BytesSent, aConnectionView.StartTime, DateTime.Now));
        }

        /// <summary>
        /// Returns null when paused or when the ID is unknown. Otherwise it marks the view Closed,
        /// reads the first received and sent chunks as headers, closes the latest request, then
        /// adds the view's final totals to the session and drops it from ActiveConnections.
        /// </summary>
        public ConnectionView ConnectionClosed(ConnectionStatusEventArgs e)
        {
            if (Core.Paused) 
                return null;
            
            ConnectionView lConnectionView = FindConnectionView(e.ConnectionID);

            if (lConnectionView == null)
                return null;
            
            lConnectionView.Status = ConnectionStatus.Closed;
            lConnectionView.EndTime = e.EndTime;            
            List<Byte[]> lData = lConnectionView.ReceivedData;

            if (lData != null && lData.Count > 0)
                lConnectionView.AnalyseReceivedHeader(lData[0]);
            
            lData = lConnectionView.SentData;
            if (lData != null && lData.Count > 0)
                lConnectionView.AnalyseSentHeader(lData[0]);

            if (lConnectionView.Requests.Count > 0)
            {
                RequestConnectionView lRequestConnectionView = lConnectionView.Requests[lConnectionView.Requests.Count - 1];
                lRequestConnectionView.Close();

                // In Count refresh mode, once the connection count passes the limit, closed
                // requests are trimmed from the flat request list.
                if (Core.Options.RefreshMode == RefreshMode.Count && Connections.Count > Core.Options.RefreshMaxCount)
                    TrimConnections(Requests, Core.Options.RefreshMaxCount);
            }

            // Byte counts and duration are overwritten only when the event has no request ID. This
            // happens before IncludeConnectionView, so the session totals get the final values.
            if (e.RequestID == Guid.Empty)
            {
                lConnectionView.BytesReceived = e.ByteReceived;
                lConnectionView.BytesSent = e.ByteSent;
                lConnectionView.Duration = CalculateDuration(lConnectionView);                
            }

            IncludeConnectionView(lConnectionView);
            ActiveConnections.Remove(lConnectionView);

            // The same limit is applied to Connections after this view became Closed, so the view
            // just closed can itself be trimmed.
            if (Core.Options.RefreshMode == RefreshMode.Count && Connections.Count > Core.Options.RefreshMaxCount)
                TrimConnections(Connections, Core.Options.RefreshMaxCount);            

            return lConnectionView;
        }
                
        /// <summary>
        /// Creates and registers a view in the Openned state. KeepData is copied at open time, so
        /// later option changes do not affect this connection.
        /// </summary>
        public ConnectionView ConnectionOpenned(ConnectionStatusEventArgs e)
        {
            if (Core.Paused) 
                return null;
            
            ConnectionView lConnectionView = new ConnectionView();

            lConnectionView.KeepData = Core.Options.CurrentKeepData;
            lConnectionView.Source = e.Source;
            lConnectionView.ConnectionID = e.ConnectionID;
            lConnectionView.Status = ConnectionStatus.Openned;
            lConnectionView.StartTime = e.StartTime;            
            Connections.Add(lConnectionView);
            ActiveConnections.Add(lConnectionView);

            return lConnectionView;
        }

        /// <summary>
        /// Dispatches on the runtime type of the args: data events go to SentData or ReceivedData.
        /// Any other status event only refreshes the byte counters, creating the view if its open
        /// event was missed.
        /// </summary>
        public ConnectionView ConnectionStatusChanged(ConnectionStatusEventArgs e)
        {
            if (e == null || Core.Paused) 
                return null;

            SentDataEventArgs lSentDataEventArgs = e as SentDataEventArgs;
            if (lSentDataEventArgs != null) 
                return SentData(lSentDataEventArgs);
            
            ReceivedDataEventArgs lReceivedDataEventArgs = e as ReceivedDataEventArgs;
            if (lReceivedDataEventArgs != null) 
                return ReceivedData(lReceivedDataEventArgs);

            ConnectionView lConnectionView = FindConnectionView(e.ConnectionID);
            if (lConnectionView == null)
                lConnectionView = ConnectionOpenned(e);            
            lConnectionView.BytesReceived = e.ByteReceived;
            lConnectionView.BytesSent = e.ByteSent;
            return lConnectionView;
        }

        /// <summary>
        /// Handles data from the client side; nothing is recorded when paused or when KeepData is
        /// None. A chunk arriving while the connection is Openned, Sending or Closed begins a new
        /// request: the previous request is closed, and a new RequestConnectionView is built,
        /// header-analysed from this chunk and registered. Further chunks while Receiving are
        /// appended to the latest request.
        /// </summary>
        public ConnectionView ReceivedData(ReceivedDataEventArgs e)
        {
            if (Core.Paused || Core.Options.CurrentKeepData == KeepData.None) 
                return null;

            ConnectionView lConnectionView = FindConnectionView(e.ConnectionID);
            if (lConnectionView == null)
                lConnectionView = ConnectionOpenned(e);            
            
            RequestConnectionView lRequestConnectionView;
            if (lConnectionView.Status == ConnectionStatus.Openned || lConnectionView.Status == ConnectionStatus.Sending || lConnectionView.Status == ConnectionStatus.Closed)
            {
                if (lConnectionView.Requests.Count > 0)
                {
                    lRequestConnectionView = lConnectionView.Requests[lConnectionView.Requests.Count - 1];
                    lRequestConnectionView.Close();
                    if (Core.Options.RefreshMode == RefreshMode.Count && Connections.Count > Core.Options.RefreshMaxCount)
                        TrimConnections(Requests, Core.Options.RefreshMaxCount);
                }                
                lRequestConnectionView = new RequestConnectionView();
                lRequestConnectionView.ConnectionID = e.ConnectionID;
                lRequestConnectionView.RequestID = Guid.NewGuid();
                lRequestConnectionView.StartTime = DateTime.Now;
                lRequestConnectionView.Source = lConnectionView.Source;                
                lRequestConnectionView.Status = ConnectionStatus.Receiving;
                lRequestConnectionView.KeepData = lConnectionView.KeepData;
                lRequestConnectionView.Open();
                lRequestConnectionView.AnalyseReceivedHeader(e.DataBytes);
                lConnectionView.Requests.Add(lRequestConnectionView);
                IncludeRequest(lRequestConnectionView);
            }
            else if (lConnectionView.Status == ConnectionStatus.Receiving && lConnectionView.Requests.Count > 0)
                lRequestConnectionView = lConnectionView.Requests[lConnectionView.Requests.Count - 1];
            else 
                lRequestConnectionView = null;

            if (lRequestConnectionView != null)
            {
                // With RequestHeaderOnly, chunks are stored only while the request holds fewer
                // than 2048 bytes: after chunks of 1500 and 1000 bytes the second is stored (1500
                // < 2048) but a third is not (2500). KeepData.All stores every chunk, and the byte
                // count grows in every case.
                if ((Core.Options.CurrentKeepData == KeepData.RequestHeaderOnly && lRequestConnectionView.BytesReceived < 2048)
                    || lConnectionView.KeepData == KeepData.All)
                    lRequestConnectionView.AddReceivedData(e.DataBytes);                
                lRequestConnectionView.Status = ConnectionStatus.Receiving;
                lRequestConnectionView.BytesReceived += e.DataBytes.Length;
            }
            
            lConnectionView.Status = ConnectionStatus.Receiving;
            // e.ByteReceived is the connection's running total from the event, so it replaces the
            // value instead of adding to it.
            lConnectionView.BytesReceived = e.ByteReceived;
            return lConnectionView;
        }
        
        /// <summary>
        /// A request view is only taken out of the flat list. A connection view is taken out of
        /// every list together with its requests and then excluded, so the totals and statistics
        /// lose its contribution.
        /// </summary>
        public void RemoveConnectionView(ConnectionView aConnectionView)
        {
            if (aConnectionView == null) 
                return;

            if (aConnectionView is RequestConnectionView)
                Requests.Remove(aConnectionView);
            else
            {
                Connections.Remove(aConnectionView);
                ActiveConnections.Remove(aConnectionView);

                foreach (RequestConnectionView lRequestConnectionView in aConnectionView.Requests)
                    Requests.Remove(lRequestConnectionView);
                
                ExcludeConnectionView(aConnectionView);
            }
        }

        /// <summary>
        /// Handles data flowing back to the client; the chunk goes to the latest request when there
        /// is one. An HTTP 100 Continue reply is stored as received data instead and returns early
        /// without changing the connection's Status. The client's next body chunk then still finds
        /// Receiving and is appended to the same request instead of starting a new one.
        /// </summary>
        public ConnectionView SentData(SentDataEventArgs e)
        {
            if (Core.Paused || Core.Options.CurrentKeepData == KeepData.None) 
                return null;

            ConnectionView lConnectionView = FindConnectionView(e.ConnectionID);
            if (lConnectionView == null) 
                lConnectionView = ConnectionOpenned(e);
            
            RequestConnectionView lRequestConnectionView = null;
            if ((lConnectionView.Status == ConnectionStatus.Openned || lConnectionView.Status == ConnectionStatus.Receiving || lConnectionView.Status == ConnectionStatus.Closed) && !BusinessHelper.IsHttp100Continue(e.DataBytes) && lConnectionView.Requests.Count > 0)
                lRequestConnectionView = lConnectionView.Requests[lConnectionView.Requests.Count - 1];
            
            else if (lConnectionView.Status == ConnectionStatus.Sending && lConnectionView.Requests.Count > 0)
                lRequestConnectionView = lConnectionView.Requests[lConnectionView.Requests.Count - 1];
            else if (BusinessHelper.IsHttp100Continue(e.DataBytes) && lConnectionView.Requests.Count > 0)
            {
                lRequestConnectionView = lConnectionView.Requests[lConnectionView.Requests.Count - 1];
                lRequestConnectionView.AddReceivedData(e.DataBytes);
                lRequestConnectionView.BytesReceived += e.DataBytes.Length;

                return lConnectionView;
            }

            if (lRequestConnectionView != null)
            {
                if ((Core.Options.CurrentKeepData == KeepData.RequestHeaderOnly && lRequestConnectionView.BytesSent < 2048)
                     || lConnectionView.KeepData == KeepData.All)
                    lRequestConnectionView.AddSentData(e.DataBytes);
                
                // Looks for a response header only in early chunks, while under 2048 sent bytes
                // and until an HTTP code is known; an empty extraction keeps the previous header
                // value.
                if (lRequestConnectionView.BytesSent < 2048 && lRequestConnectionView.HttpCode == 0)
                {
                    String lHeader = BusinessHelper.ExtractHttpHeader(e.DataBytes);
                    if (lHeader.Length > 0)
                        lRequestConnectionView.SentHttpHeader.Value = lHeader;
                }                    

                // The content statistic gets the request once, with its first sent chunk.
                if (lRequestConnectionView.BytesSent == 0)
                    IncludeConnectionViewInWebContentInfos(lRequestConnectionView);
                lRequestConnectionView.Status = ConnectionStatus.Sending;
                lRequestConnectionView.BytesSent += e.DataBytes.Length;
            }

            lConnectionView.Status = ConnectionStatus.Sending;
            // e.ByteSent is the connection's running total from the event, so it replaces the
            // value instead of adding to it.
            lConnectionView.BytesSent = e.ByteSent;
            return lConnectionView;

        }            
        
        public override string ToString()
        {
            return Name;
        }
    }
}
