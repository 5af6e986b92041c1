/*
 * Event data types for the connection events. ConnectionStatusEventArgs holds a connection's
 * source, ids, byte totals and times. DataEventArgs and its two direction subclasses add the raw
 * bytes of one chunk, so a handler can test the runtime type to tell client-to-server data from
 * server-to-client data. WriteMessageEventArgs carries a single text message. All values are set
 * once in constructors and are read-only afterwards.
 */
using System;

namespace Daldevel.TcpSpy.Manager
{
    /// <summary>
    /// State of a connection: ByteReceived and ByteSent are the connection's totals so far.
    /// RequestID is Guid.Empty for an event about the whole connection.
    /// </summary>
    public class ConnectionStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Every field is readonly and set only in the constructor, so no handler can change what
        /// another handler sees in these fields.
        /// </summary>
        private readonly string fSource;
        private readonly Guid fConnectionID;
        private readonly Guid fRequestID;
        private readonly long fByteReceived;
        private readonly long fByteSent;
        private readonly DateTime fStartTime;
        private readonly DateTime fEndTime;

        /// <summary>
        /// Stores the values as given, with no checks: a null source, a zero or negative count, or
        /// an EndTime before StartTime all pass through unchanged.
        /// </summary>
        public ConnectionStatusEventArgs(string aSource, Guid aConnectionID, Guid aRequestID, long aByteReceived, long aByteSent, DateTime aStartTime, DateTime aEndTime)
        {
            fSource = aSource;
            fConnectionID = aConnectionID;
            fRequestID = aRequestID;
            fByteReceived = aByteReceived;
            fByteSent = aByteSent;
            fStartTime = aStartTime;
            fEndTime = aEndTime;
        }

        public string Source
        {
            get { return fSource; }
        }

        public Guid ConnectionID
        {
            get { return fConnectionID; }
        }

        public Guid RequestID
        {
            get { return fRequestID; }
        }

        public long ByteReceived
        {
            get { return fByteReceived; }
        }

        public long ByteSent
        {
            get { return fByteSent; }
        }

        public DateTime StartTime
        {
            get { return fStartTime; }
        }

        public DateTime EndTime
        {
            get { return fEndTime; }
        }
    }

    /// <summary>
    /// A chunk of data of a connection.
    /// </summary>
    public abstract class DataEventArgs : ConnectionStatusEventArgs
    {
        private readonly byte[] fDataBytes;

        /// <summary>
        /// A chunk never belongs to a single request, so RequestID is fixed to Guid.Empty. EndTime
        /// is the local clock at the moment the object is built, not a value from the caller.
        /// </summary>
        protected DataEventArgs(string aSource, Guid aConnectionID, long aByteReceived, long aByteSent, DateTime aStartTime, byte[] aDataBytes)
            : base(aSource, aConnectionID, Guid.Empty, aByteReceived, aByteSent, aStartTime, DateTime.Now)
        {
            // The array is kept by reference, not copied, so a caller that later changes it also
            // changes what handlers read.
            fDataBytes = aDataBytes;
        }

        public byte[] DataBytes
        {
            get { return fDataBytes; }
        }
    }

    /// <summary>
    /// A chunk going from the server back to the client.
    /// </summary>
    public class SentDataEventArgs : DataEventArgs
    {
        public SentDataEventArgs(string aSource, Guid aConnectionID, long aByteReceived, long aByteSent, DateTime aStartTime, byte[] aDataBytes)
            : base(aSource, aConnectionID, aByteReceived, aByteSent, aStartTime, aDataBytes)
        {
        }
    }

    /// <summary>
    /// A chunk going from the client to the server.
    /// </summary>
    public class ReceivedDataEventArgs : DataEventArgs
    {
        public ReceivedDataEventArgs(string aSource, Guid aConnectionID, long aByteReceived, long aByteSent, DateTime aStartTime, byte[] aDataBytes)
            : base(aSource, aConnectionID, aByteReceived, aByteSent, aStartTime, aDataBytes)
        {
        }
    }

    public class WriteMessageEventArgs : EventArgs
    {
        private readonly string fMessage;

        public WriteMessageEventArgs(string aMessage)
        {
            fMessage = aMessage;
        }

        public string Message
        {
            get { return fMessage; }
        }
    }
}
