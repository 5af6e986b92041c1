/*
 * Holds the state of one captured connection (byte counts, timing, status, flags and HTTP header
 * details) and raises PropertyChanged for each bindable value it changes. Payload bytes live in
 * the child RequestConnectionView list: ReceivedData and SentData join their chunks, and Analyse
 * splits that joined data into header text and body once the status is Closed. Timing is linked
 * across setters: setting StartTime starts a stopwatch, and setting EndTime stops it and fills
 * Duration if none was given. For XmlSerializer, the ShouldSerialize methods decide which members
 * are written, and the requests are saved as a nested serialized string through RequestString.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldevel.TcpSpy.Helpers;
using System.Diagnostics;
using Daldevel.Utils;
using System.ComponentModel;
using System.IO;

namespace Daldevel.TcpSpy.Business
{
    /// <summary>
    /// Lets XmlSerializer read and write MarkerConnectionView instances wherever a ConnectionView
    /// is expected.
    /// </summary>
    [XmlInclude(typeof(MarkerConnectionView))]
    public class ConnectionView : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by Analyse so the header and body split runs only once per connection; the Analysed
        /// setter can reset it.
        /// </summary>
        private bool fAnalysed;
        private long fBytesIn;
        private long fBytesOut;
        private string fComment;
        /// <summary>
        /// Starts as an empty array, so Received and Sent are never null before Analyse runs.
        /// </summary>
        private byte[] fReceived = new byte[0];
        /// <summary>
        /// Readonly: the setters change this header object in place instead of replacing it.
        /// </summary>
        private readonly HttpHeader fReceivedHttpHeader = new HttpHeader();
        private long fConnectionDuration;
        private long fDuration;
        private DateTime? fEndTime;
        private bool fExcluded;
        private bool fFlagged;
        private KeepData fKeepData;
        private ProfileSession fProfileSession;
        private readonly List<RequestConnectionView> fRequests = new List<RequestConnectionView>();
        private byte[] fSent = new byte[0];
        /// <summary>
        /// Readonly like the received header; HttpCode, WebContentLength and WebContentType all
        /// read and write through it.
        /// </summary>
        private readonly HttpHeader fSentHttpHeader = new HttpHeader();
        private Guid fConnectionID;
        private string fSource;
        private DateTime fStartTime;
        private ConnectionStatus fStatus;
        /// <summary>
        /// Started by the StartTime setter and stopped by the EndTime and Duration setters; EndTime
        /// reads its elapsed time.
        /// </summary>
        private readonly Stopwatch fStopWatch = new Stopwatch();

        public ConnectionView()
        {
            // Only the sent header is watched, so changes on the received header raise no event
            // from here.
            fSentHttpHeader.PropertyChanged += SentHttpHeader_PropertyChanged;
        }

        private void SentHttpHeader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two names are forwarded, under the header's own names, so the event says
            // "ContentType" and not "WebContentType".
            if (e.PropertyName == "HttpCode" || e.PropertyName == "ContentType")
            {
                NotifyPropertyChanged(e.PropertyName);
            }
        }

        private void AnalyseReceivedData()
        {
            // The ReceivedData getter builds a new list from every request each time it is read.
            List<byte[]> lArray = ReceivedData;
            // An empty or null header value means no header was found, and the branch below keeps
            // all bytes as body.
            fReceivedHttpHeader.Value = HttpHeader.ExtractHeader(lArray);
            var lBytes = BusinessHelper.GetData(lArray, 0, 0);
            if (string.IsNullOrEmpty(fReceivedHttpHeader.Value))
            {
                fReceived = lBytes;
            }
            else
            {
                // Skips a number of bytes equal to the header string's length. For example, 200
                // joined bytes with a 150-character header give a 50-byte body taken from offset
                // 150.
                fReceived = BusinessHelper.SubByteArray(lBytes, fReceivedHttpHeader.Value.Length, lBytes.Length - fReceivedHttpHeader.Value.Length);
            }
        }

        private void AnalyseSentData()
        {
            List<byte[]> lArray = SentData;
            fSentHttpHeader.Value = HttpHeader.ExtractHeader(lArray);

            var lBytes = BusinessHelper.GetData(lArray, 0, 0);
            if (string.IsNullOrEmpty(fSentHttpHeader.Value))
            {
                fSent = lBytes;
            }
            else
            {
                fSent = BusinessHelper.SubByteArray(lBytes, fSentHttpHeader.Value.Length, lBytes.Length - fSentHttpHeader.Value.Length);
            }
        }

        private void NotifyPropertyChanged(string aPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
        }

        public void Analyse()
        {
            // Does nothing until the connection is Closed, and does nothing after one run unless
            // Analysed is set back to false.
            if (Status != ConnectionStatus.Closed || fAnalysed)
                return;
            AnalyseReceivedData();
            AnalyseSentData();
            fAnalysed = true;
        }

        public void AnalyseReceivedHeader(byte[] aData)
        {
            // The method name and URL are stored on the received header; the URL also feeds
            // Extension.
            var lHeaders = BusinessHelper.PrepareHttpHeader(aData);
            WebMethodName = BusinessHelper.ExtractWebMethodName(lHeaders);
            WebUrl = BusinessHelper.ExtractWebUrl(lHeaders);
        }

        public void AnalyseSentHeader(byte[] aData)
        {
            var lHeaders = BusinessHelper.PrepareHttpHeader(aData);
            var lContentType = BusinessHelper.ExtractWebContentType(lHeaders);
            // An empty content type is skipped, so a later header without one keeps the earlier
            // value.
            if (!string.IsNullOrEmpty(lContentType))
            {
                WebContentType = lContentType;
            }
        }

        /// <summary>
        /// XmlSerializer calls ShouldSerialize methods by name pattern and leaves the member out
        /// when they return false; here Excluded is written only when true.
        /// </summary>
        public bool ShouldSerializeExcluded()
        {
            return fExcluded;
        }

        /// <summary>
        /// Flagged is written only when true, which keeps XML short for unflagged connections.
        /// </summary>
        public bool ShouldSerializeFlagged()
        {
            return fFlagged;
        }

        /// <summary>
        /// Virtual and false here, so the joined chunks are not written; a subclass can override
        /// this to include them.
        /// </summary>
        public virtual bool ShouldSerializeReceivedData()
        {
            return false;
        }

        public virtual bool ShouldSerializeSentData()
        {
            return false;
        }

        /// <summary>
        /// Requests are written through RequestString only for exact ConnectionView instances, not
        /// for subclasses such as MarkerConnectionView.
        /// </summary>
        public bool ShouldSerializeRequestString()
        {
            return GetType() == typeof(ConnectionView);
        }

        /// <summary>
        /// Leaves the method name out of the XML when none was parsed.
        /// </summary>
        public bool ShouldSerializeWebMethodName()
        {
            return !string.IsNullOrEmpty(WebMethodName);
        }

        /// <summary>
        /// Data is taken from the requests each time; the list returned is new, so adding to it
        /// changes nothing here.
        /// </summary>
        public virtual List<byte[]> ReceivedData
        {
            get
            {
                List<byte[]> lArray = new List<byte[]>();
                foreach (RequestConnectionView lRequestConnectionView in Requests)
                {
                    foreach (var lArr in lRequestConnectionView.ReceivedData)
                    {
                        lArray.Add(lArr);
                    }
                }

                return lArray;
            }
            // Assigned values are thrown away, including during XML reading; change the data
            // through Requests instead.
            set
            {
            }
        }

        /// <summary>
        /// Works like ReceivedData, joining each request's sent chunks in request order.
        /// </summary>
        public virtual List<byte[]> SentData
        {
            get
            {
                List<byte[]> lArray = new List<byte[]>();
                foreach (RequestConnectionView lRequestConnectionView in Requests)
                {
                    foreach (var lArr in lRequestConnectionView.SentData)
                    {
                        lArray.Add(lArr);
                    }
                }

                return lArray;
            }
            // Assigned values are thrown away here too.
            set
            {
            }
        }

        [XmlIgnore]
        public bool Analysed
        {
            get { return fAnalysed; }
            set { fAnalysed = value; }
        }

        public long BytesReceived
        {
            get { return fBytesIn; }
            set
            {
                if (fBytesIn != value)
                {
                    fBytesIn = value;
                    NotifyPropertyChanged("BytesReceived");
                }
            }
        }

        public long BytesSent
        {
            get { return fBytesOut; }
            set
            {
                if (fBytesOut != value)
                {
                    fBytesOut = value;
                    NotifyPropertyChanged("BytesSent");
                }
            }
        }

        [XmlIgnore]
        public string Comment
        {
            get { return fComment; }
            set
            {
                if (fComment != value)
                {
                    fComment = value;
                    NotifyPropertyChanged("Comment");
                }
            }
        }

        public HttpCompressionMode DataHttpCompression
        {
            get
            {
                // Gzip is checked before deflate, so a header that names both gives GZip. IndexOf
                // > 0 ignores a match at position 0; "Content-Encoding: gzip" matches at a later
                // index and gives GZip.
                if (!string.IsNullOrEmpty(SentHeaders))
                {
                    if (SentHeaders.IndexOf("gzip", StringComparison.InvariantCultureIgnoreCase) > 0)
                    {
                        return HttpCompressionMode.GZip;
                    }
                    if (SentHeaders.IndexOf("deflate", StringComparison.InvariantCultureIgnoreCase) > 0)
                    {
                        return HttpCompressionMode.Deflate;
                    }
                }
                return HttpCompressionMode.None;
            }
        }

        public long ConnectionDuration
        {
            get { return fConnectionDuration; }
            set
            {
                if (fConnectionDuration != value)
                {
                    fConnectionDuration = value;
                    NotifyPropertyChanged("ConnectionDuration");
                    // Each child request is given the same connection duration, so they stay in
                    // step with the parent.
                    foreach (RequestConnectionView lView in this.Requests)
                    {
                        lView.ConnectionDuration = value;
                    }
                }
            }
        }

        public long Duration
        {
            get { return fDuration; }
            set
            {
                if (fDuration != value)
                {
                    fDuration = value;
                    // Stops the stopwatch so a later EndTime does not replace this explicit value.
                    fStopWatch.Stop();
                    NotifyPropertyChanged("Duration");
                }
            }
        }

        public DateTime? EndTime
        {
            get { return fEndTime; }
            set
            {
                if (fEndTime != value)
                {
                    fEndTime = value;
                    // If Duration is still 0, the stopwatch's elapsed milliseconds are used; if
                    // StartTime was never set, the stopwatch never ran and Duration stays 0.
                    fStopWatch.Stop();
                    if (Duration == 0)
                        Duration = fStopWatch.ElapsedMilliseconds;
                    NotifyPropertyChanged("EndTime");
                }
            }
        }

        public bool Excluded
        {
            get { return fExcluded; }
            set
            {
                if (fExcluded != value)
                {
                    fExcluded = value;
                    NotifyPropertyChanged("Excluded");
                }
            }
        }

        public string Extension
        {
            get
            {
                // Path.GetExtension keeps the leading dot, so "/img/logo.png" gives ".png".
                if (string.IsNullOrEmpty(WebUrl))
                    return string.Empty;
                else
                    return Path.GetExtension(WebUrl);
            }
        }

        public bool Flagged
        {
            get { return fFlagged; }
            set
            {
                if (fFlagged != value)
                {
                    fFlagged = value;
                    NotifyPropertyChanged("Flagged");
                }
            }
        }

        public bool HasData
        {
            // True only for KeepData.All; any other setting counts as having no data.
            get { return KeepData == KeepData.All; }
        }

        public KeepData KeepData
        {
            get { return fKeepData; }
            set
            {
                if (fKeepData != value)
                {
                    fKeepData = value;
                    NotifyPropertyChanged("KeepData");
                }
            }
        }

        public int HttpCode
        {
            get
            {
                // Zero or negative codes on the header read as 0, meaning no status code.
                if (fSentHttpHeader.HttpCode <= 0)
                {
                    return 0;
                }

                return fSentHttpHeader.HttpCode;
            }
            set
            {
                // Negative values are ignored and do not change the header.
                if (value < 0) return;
                if (SentHttpHeader.HttpCode != value)
                {
                    SentHttpHeader.HttpCode = value;
                    NotifyPropertyChanged("HttpCode");
                }
            }
        }

        [XmlIgnore]
        public ProfileSession ProfileSession
        {
            get { return fProfileSession; }
            set { fProfileSession = value; }
        }

        [XmlIgnore]
        public byte[] Received
        {
            get { return fReceived; }
            set { fReceived = value; }
        }

        [XmlIgnore]
        public HttpHeader ReceivedHttpHeader
        {
            get { return fReceivedHttpHeader; }
        }

        [XmlIgnore]
        public string ReceivedHeaders
        {
            get
            {
                return fReceivedHttpHeader.Value;
            }
        }

        [XmlIgnore]
        public List<RequestConnectionView> Requests
        {
            get { return fRequests; }
        }

        public string RequestString
        {
            get
            {
                // Serializes a copy of the request list as an array into one string, which is
                // stored as a single XML member.
                return SerializationUtils.SaveObjectToString(Requests.ToArray());
            }
            set
            {
                // Clears first, so an empty string or a failed load leaves no requests.
                fRequests.Clear();
                if (string.IsNullOrEmpty(value)) return;
                var lRequests = (RequestConnectionView[])SerializationUtils.LoadObjectFromString(value, typeof(RequestConnectionView[]), false);
                if (lRequests != null) fRequests.AddRange(lRequests);
            }
        }

        [XmlIgnore]
        public byte[] Sent
        {
            get { return fSent; }
            set { fSent = value; }
        }

        [XmlIgnore]
        public HttpHeader SentHttpHeader
        {
            get { return fSentHttpHeader; }
        }

        [XmlIgnore]
        public string SentHeaders
        {
            get
            {
                return fSentHttpHeader.Value;
            }
        }

        public Guid ConnectionID
        {
            get { return fConnectionID; }
            set
            {
                if (fConnectionID != value)
                {
                    fConnectionID = value;
                    NotifyPropertyChanged("ConnectionID");
                }
            }
        }

        public string Source
        {
            get { return fSource; }
            set
            {
                if (fSource != value)
                {
                    fSource = value;
                    NotifyPropertyChanged("Source");
                }
            }
        }

        public string StatusText
        {
            get
            {
                // Closed and any other status give an empty string.
                if (Status == ConnectionStatus.Openned)
                {
                    return "Opening";
                }
                if (Status == ConnectionStatus.Receiving)
                {
                    return "Receiving...";
                }
                if (Status == ConnectionStatus.Sending)
                {
                    return "Sending...";
                }
                if (Status == ConnectionStatus.Closed)
                {
                    return "";
                }
                return "";
            }
        }

        public ConnectionStatus Status
        {
            get { return fStatus; }
            set
            {
                // Once Closed, a connection cannot go back to another status; a late update cannot
                // reopen it.
                if (Status == ConnectionStatus.Closed && value != ConnectionStatus.Closed)
                {
                    return;
                }

                if (fStatus != value)
                {
                    fStatus = value;
                    NotifyPropertyChanged("Status");
                    // StatusText depends on Status, so listeners are also told it changed.
                    NotifyPropertyChanged("StatusText");
                }
            }
        }

        public DateTime StartTime
        {
            get { return fStartTime; }
            set
            {
                if (fStartTime != value)
                {
                    fStartTime = value;
                    // Each change to a new value starts the stopwatch; Start resumes without
                    // resetting, so the time keeps adding up.
                    fStopWatch.Start();
                    NotifyPropertyChanged("StartTime");
                }
            }
        }

        public int WebContentLength
        {
            get
            {
                return SentHttpHeader.ContentLength;
            }
            set
            {
                // Negative lengths are ignored.
                if (value < 0) return;

                if (SentHttpHeader.ContentLength != value)
                {

                    SentHttpHeader.ContentLength = value;
                    NotifyPropertyChanged("WebContentLength");
                }
            }
        }

        public string WebContentType
        {
            get
            {
                return SentHttpHeader.ContentType;
            }
            set
            {
                // Null or empty values are ignored, so the content type cannot be cleared through
                // this setter.
                if (string.IsNullOrEmpty(value)) return;

                if (SentHttpHeader.ContentType != value)
                {
                    SentHttpHeader.ContentType = value;
                    NotifyPropertyChanged("WebContentType");
                }
            }
        }

        public string WebMethodName
        {
            // Method name and URL are stored on the received header, while code, length and
            // content type are stored on the sent header.
            get { return ReceivedHttpHeader.WebMethodName; }
            set
            {
                if (ReceivedHttpHeader.WebMethodName != value)
                {
                    ReceivedHttpHeader.WebMethodName = value;
                    NotifyPropertyChanged("WebMethodName");
                }
            }
        }

        public string WebUrl
        {
            get { return ReceivedHttpHeader.Url; }
            set
            {
                if (ReceivedHttpHeader.Url != value)
                {
                    ReceivedHttpHeader.Url = value;
                    NotifyPropertyChanged("WebUrl");
                }
            }
        }

        /// <summary>
        /// Raised by NotifyPropertyChanged on the thread that changes the property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
