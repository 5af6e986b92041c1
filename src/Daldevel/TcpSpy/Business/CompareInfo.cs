/*
 * Builds the rows of a side-by-side view of two sessions. CompareInfo.Compare pairs per-name
 * statistics from two lists, and CompareSummaryInfo.Compare turns five session totals into rows.
 * Both row types compute difference and percent on each read, using DiffPercent.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.TcpSpy.Business
{
    /// <summary>
    /// One statistic of two sessions side by side: each value of session 2 less that of session
    /// 1, and that difference in percent of session 1.
    /// </summary>
    public class CompareInfo
    {
        private readonly string fStatName;
        /// <summary>
        /// Either statistic is null when its name is found in only one list, and the getters then
        /// read 0.
        /// </summary>
        private readonly StatInfo fStat1;
        private readonly StatInfo fStat2;

        public CompareInfo(string aStatName, StatInfo aStat1, StatInfo aStat2)
        {
            fStatName = aStatName;
            fStat1 = aStat1;
            fStat2 = aStat2;
        }

        /// <summary>
        /// One row per name found in either list, in the order first met.
        /// </summary>
        public static List<CompareInfo> Compare(IList<StatInfo> aStats1, IList<StatInfo> aStats2)
        {
            // lNames holds the row order, while the dictionaries only serve the lookups.
            List<string> lNames = new List<string>();
            Dictionary<string, StatInfo> lStats1 = new Dictionary<string, StatInfo>();
            Dictionary<string, StatInfo> lStats2 = new Dictionary<string, StatInfo>();
            foreach (StatInfo lStat in aStats1)
            {
                // A null name is stored under the empty string. A name repeated in the first list
                // adds a row each time, and every one of those rows shows the last entry with that
                // name.
                lStats1[lStat.StatName ?? ""] = lStat;
                lNames.Add(lStat.StatName ?? "");
            }
            foreach (StatInfo lStat in aStats2)
            {
                lStats2[lStat.StatName ?? ""] = lStat;
                // A name from the second list adds a row only when the first list lacks it; a name
                // repeated only in the second list still adds a row each time.
                if (!lStats1.ContainsKey(lStat.StatName ?? ""))
                    lNames.Add(lStat.StatName ?? "");
            }
            List<CompareInfo> lResult = new List<CompareInfo>();
            foreach (string lName in lNames)
            {
                StatInfo lStat1, lStat2;
                // TryGetValue leaves the out value null when the name is missing.
                lStats1.TryGetValue(lName, out lStat1);
                lStats2.TryGetValue(lName, out lStat2);
                lResult.Add(new CompareInfo(lName, lStat1, lStat2));
            }
            return lResult;
        }

        /// <summary>
        /// The difference in percent of the first value, rounded to two decimals; 0 when the
        /// first value is 0.
        /// </summary>
        public static double DiffPercent(long aValue1, long aValue2)
        {
            // The 100.0 makes the division floating point. For example, 200 to 250 gives 25, 3 to
            // 4 gives 33.33, and 0 to 5 gives 0.
            return aValue1 == 0 ? 0 : Math.Round((aValue2 - aValue1) * 100.0 / aValue1, 2);
        }

        public string StatName { get { return fStatName; } }

        /// <summary>
        /// A missing side counts as 0, so a statistic with 5 calls found only in session 2 gives
        /// CallDiff 5 and CallDiffPercent 0.
        /// </summary>
        public long Call1 { get { return fStat1 == null ? 0 : fStat1.CallCount; } }
        public long Call2 { get { return fStat2 == null ? 0 : fStat2.CallCount; } }
        public long CallDiff { get { return Call2 - Call1; } }
        public double CallDiffPercent { get { return DiffPercent(Call1, Call2); } }

        public long Duration1 { get { return fStat1 == null ? 0 : fStat1.TotalDuration; } }
        public long Duration2 { get { return fStat2 == null ? 0 : fStat2.TotalDuration; } }
        public long DurationDiff { get { return Duration2 - Duration1; } }
        public double DurationDiffPercent { get { return DiffPercent(Duration1, Duration2); } }

        public long BytesReceived1 { get { return fStat1 == null ? 0 : fStat1.TotalBytesReceived; } }
        public long BytesReceived2 { get { return fStat2 == null ? 0 : fStat2.TotalBytesReceived; } }
        public long BytesReceivedDiff { get { return BytesReceived2 - BytesReceived1; } }
        public double BytesReceivedDiffPercent { get { return DiffPercent(BytesReceived1, BytesReceived2); } }

        public long BytesSent1 { get { return fStat1 == null ? 0 : fStat1.TotalBytesSent; } }
        public long BytesSent2 { get { return fStat2 == null ? 0 : fStat2.TotalBytesSent; } }
        public long BytesSentDiff { get { return BytesSent2 - BytesSent1; } }
        public double BytesSentDiffPercent { get { return DiffPercent(BytesSent1, BytesSent2); } }
    }

    /// <summary>
    /// One total of two sessions side by side.
    /// </summary>
    public class CompareSummaryInfo
    {
        private readonly string fTitle;
        private readonly long fValue1;
        private readonly long fValue2;

        public CompareSummaryInfo(string aTitle, long aValue1, long aValue2)
        {
            fTitle = aTitle;
            fValue1 = aValue1;
            fValue2 = aValue2;
        }

        /// <summary>
        /// Always returns five rows in this fixed order, each with session 1's value first.
        /// </summary>
        public static List<CompareSummaryInfo> Compare(ProfileSession aSession1, ProfileSession aSession2)
        {
            List<CompareSummaryInfo> lResult = new List<CompareSummaryInfo>();
            lResult.Add(new CompareSummaryInfo("Connections", aSession1.Connections.Count, aSession2.Connections.Count));
            lResult.Add(new CompareSummaryInfo("Requests", aSession1.Requests.Count, aSession2.Requests.Count));
            lResult.Add(new CompareSummaryInfo("Duration (ms)", aSession1.SessionDuration, aSession2.SessionDuration));
            lResult.Add(new CompareSummaryInfo("Bytes in", aSession1.SessionReceivedBytes, aSession2.SessionReceivedBytes));
            lResult.Add(new CompareSummaryInfo("Bytes out", aSession1.SessionSentBytes, aSession2.SessionSentBytes));
            return lResult;
        }

        public string Title { get { return fTitle; } }
        public long Value1 { get { return fValue1; } }
        public long Value2 { get { return fValue2; } }
        /// <summary>
        /// The difference is positive when session 2 has the larger value.
        /// </summary>
        public long Difference { get { return fValue2 - fValue1; } }
        public double DifferencePercent { get { return CompareInfo.DiffPercent(fValue1, fValue2); } }
    }
}
