/*
 * Records the raw byte chunks sent and received over one request and times them with a stopwatch
 * that Open starts. Each added chunk clears the analysed flag and stamps the elapsed time. Close
 * turns the last stamp into the duration, marks the connection closed and derives the sent byte
 * count from the sent HTTP header.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Daldevel.TcpSpy.Business
{
    //Public class
    public class RequestConnectionView : ConnectionView
    {
        #region	Member

        private readonly List<byte[]> 	fReceivedData 			= new List<byte[]>();
        private readonly Stopwatch 		fRequestStopwatch 		= new Stopwatch();
        private readonly List<byte[]>	fSentData 				= new List<byte[]>();
        private long 					fLastTransmissionTick;
        private Guid 					fRequestID;

        #endregion	Member

        #region	Public Methods

        public void AddReceivedData(byte[] aReceivedData)
        {
            Analysed = false;
            // The stamp is taken on every chunk, so Duration ends as the time of the last
            // transmission rather than the time of Close. Before Open the stopwatch reads 0.
            fLastTransmissionTick = fRequestStopwatch.ElapsedMilliseconds;
            fReceivedData.Add(aReceivedData);
        }

        public void AddSentData(byte[] aSentData)
        {
            Analysed = false;
            fLastTransmissionTick = fRequestStopwatch.ElapsedMilliseconds;
            fSentData.Add(aSentData);
        }

        /// <summary>
        /// If no chunk arrived after Open, Duration stays 0. BytesSent is replaced only when both
        /// lengths are non-negative: header 200 and content 1000 give 1200. Otherwise the previous
        /// value is kept.
        /// </summary>
        public void Close()
        {
            fRequestStopwatch.Stop();
            Duration = fLastTransmissionTick;
            Status = ConnectionStatus.Closed;
            EndTime = DateTime.Now;

            if (SentHttpHeader.ContentLength >= 0 && SentHttpHeader.HeaderLength >= 0)
            {
                BytesSent = SentHttpHeader.HeaderLength + SentHttpHeader.ContentLength;
            }
        }

        public void Open()
        {
            fRequestStopwatch.Start();
        }

        /// <summary>
        /// Returning true keeps both byte lists in serialized output, even when they are empty.
        /// </summary>
        public override bool ShouldSerializeReceivedData()
        {
            return true;
        }

        public override bool ShouldSerializeSentData()
        {
            return true;
        }

        #endregion	Public Methods

        #region	Properties

        public override List<byte[]> ReceivedData
        {
            get
            {
                return fReceivedData;
            }
        }

        public Guid RequestID
        {
            get
            {
                return fRequestID;
            }
            set
            {
                fRequestID = value;
            }
        }

        public override List<byte[]> SentData
        {
            get
            {
                return fSentData;
            }
        }

        #endregion	Properties
    }
}
