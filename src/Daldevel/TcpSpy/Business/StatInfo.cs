/*
 * Collects connection views under a name and reports the count, minimum, maximum and total of
 * bytes received, bytes sent and duration across them. AddCall and RemoveCall change the list and
 * only mark the figures stale. Each statistic getter calls Calculate, which rebuilds every figure
 * in one pass over the list when stale and otherwise returns the cached fields. With an empty list
 * every figure is 0.
 */
using System;
using Daldevel.Private.Business;

namespace Daldevel.TcpSpy.Business
{
    //Public class
    public class StatInfo
    {
        #region	Member
        private int fCallCount;

        //Cached Data
        private long fMinBytesReceived;
        private long fMinBytesSent;
        private long fMinDuration;

        private long fMaxBytesReceived;
        private long fMaxBytesSent;
        private long fMaxDuration;

        /// <summary>
        /// AddCall and RemoveCall set this flag and Calculate clears it at the end. Items added or
        /// removed straight through Calls leave it unchanged, so the cached figures then stay as
        /// they were until the next AddCall or RemoveCall.
        /// </summary>
        private bool fNeedCalculate;

        private long fTotalBytesReceived;
        private long fTotalBytesSent;
        private long fTotalDuration;

        private readonly SortableBindingList<ConnectionView> fCalls = new SortableBindingList<ConnectionView>();
        private readonly string fStatName;
        #endregion	Member

        #region	Constructor

        public StatInfo(string aStatName)
        {
            fStatName = aStatName;
        }

        #endregion	Constructor

        #region	Private Methods

        /// <summary>
        /// This must run before fCallCount is incremented for the same call, because a count of 0
        /// is what marks the first call.
        /// </summary>
        private void SetMinMax(ConnectionView aConnectionView)
        {
            // The first call counted sets the minima. Example: durations 0, 5, 3 give a minimum
            // of 0.
            if (fCallCount == 0)
                fMinBytesReceived = aConnectionView.BytesReceived;
            else
                fMinBytesReceived = Math.Min(aConnectionView.BytesReceived, fMinBytesReceived);

            if (fCallCount == 0)
                fMinBytesSent = aConnectionView.BytesSent;
            else
                fMinBytesSent = Math.Min(aConnectionView.BytesSent, fMinBytesSent);

            if (fCallCount == 0)
                fMinDuration = aConnectionView.Duration;
            else
                fMinDuration = Math.Min(aConnectionView.Duration, fMinDuration);

            // Maxima need no first-call case because Calculate resets them to 0 beforehand.
            // Durations 4, 2, 9 give a maximum of 9.
            fMaxBytesReceived = Math.Max(aConnectionView.BytesReceived, fMaxBytesReceived);
            fMaxBytesSent = Math.Max(aConnectionView.BytesSent, fMaxBytesSent);
            fMaxDuration = Math.Max(aConnectionView.Duration, fMaxDuration);
        }

        #endregion	Private Methods

        #region	Public Methods

        //Update
        public void AddCall(ConnectionView aConnectionView)
        {
            //Verifications
            if (aConnectionView == null)
                return;

            // A reference that is already present is added again and counted twice in every
            // figure.
            fCalls.Add(aConnectionView);
            fNeedCalculate = true;
        }

        /// <summary>
        /// Everything is rebuilt rather than updated step by step, so a removal is handled exactly
        /// like an addition. Example: durations 4, 2, 9 give count 3, minimum 2, maximum 9 and
        /// total 15.
        /// </summary>
        private void Calculate()
        {
            //Verifications
            if (!fNeedCalculate)
                return;

            //Reset
            fCallCount = 0;
            fMinBytesReceived = 0;
            fMinBytesSent = 0;
            fMinDuration = 0;

            fMaxBytesReceived = 0;
            fMaxBytesSent = 0;
            fMaxDuration = 0;

            fTotalBytesReceived = 0;
            fTotalBytesSent = 0;
            fTotalDuration = 0;

            //Stat
            foreach (var vCall in fCalls)
            {
                // This is called before the increment so that the first call seeds the minima
                // instead of comparing against the reset 0.
                SetMinMax(vCall);

                fCallCount++;

                fTotalBytesReceived += vCall.BytesReceived;
                fTotalBytesSent += vCall.BytesSent;
                fTotalDuration += vCall.Duration;
            }

            fNeedCalculate = false;
        }
        #endregion	Public Methods

        #region	Public Methods

        public void RemoveCall(ConnectionView aConnectionView)
        {
            //Verifications
            if (aConnectionView == null)
                return;

            // The figures are marked stale whether or not the view was in the list.
            fCalls.Remove(aConnectionView);
            fNeedCalculate = true;
        }

        #endregion	Public Methods
        #region	Properties
        //Read-Only

        public int CallCount
        {
            get
            {
                Calculate();
                return fCallCount;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; see fNeedCalculate on changing it directly.
        /// </summary>
        public SortableBindingList<ConnectionView> Calls
        {
            get
            {
                return fCalls;
            }
        }

        public long MinBytesReceived
        {
            get
            {
                Calculate();
                return fMinBytesReceived;
            }
        }

        public long MinBytesSent
        {
            get
            {
                Calculate();
                return fMinBytesSent;
            }
        }

        public long MinDuration
        {
            get
            {
                Calculate();
                return fMinDuration;
            }
        }

        public long MaxBytesReceived
        {
            get
            {
                Calculate();
                return fMaxBytesReceived;
            }
        }

        public long MaxBytesSent
        {
            get
            {
                Calculate();
                return fMaxBytesSent;
            }
        }

        public long MaxDuration
        {
            get
            {
                Calculate();
                return fMaxDuration;
            }
        }

        public long TotalBytesReceived
        {
            get
            {
                Calculate();
                return fTotalBytesReceived;
            }
        }

        public long TotalBytesSent
        {
            get
            {
                Calculate();
                return fTotalBytesSent;
            }
        }

        public long TotalDuration
        {
            get
            {
                Calculate();
                return fTotalDuration;
            }
        }

        public string StatName
        {
            get
            {
                return fStatName;
            }
        }
        #endregion	Properties
    }
}
