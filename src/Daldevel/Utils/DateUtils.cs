/*
 * Static helpers for day bounds, interval tests and detecting whether a culture writes times on a
 * 24-hour clock.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Daldevel.Utils
{
	public static class DateUtils
	{
		public static DateTime GetEndOfDay(DateTime aDateTime)
		{
			// The end is 23:59:59.000, so a time such as 23:59:59.5 on the same day lies after it.
			return aDateTime.Date.Add(new TimeSpan(0, 23, 59, 59));
		}

		public static DateTime GetStartOfDay(DateTime aDateTime)
		{
			return aDateTime.Date;
		}

		public static bool IsBetween(DateTime aMinInterval, DateTime aMaxInterval, DateTime aValue)
		{
			// Defaults to exclusive bounds: a value equal to either end returns false.
			return IsBetween(aMinInterval, aMaxInterval, aValue, false);
		}

		public static bool IsBetween(DateTime aMinInterval, DateTime aMaxInterval, DateTime aValue, bool aIncludeMinMax)
		{
			if (aIncludeMinMax)
			{
				return (aValue >= aMinInterval) && (aValue <= aMaxInterval);
			}

			return (aValue > aMinInterval) && (aValue < aMaxInterval);
		}

		public static bool UseTwentyFourHoursFormat()
		{
			return DateUtils.UseTwentyFourHoursFormat(null);
		}

		public static bool UseTwentyFourHoursFormat(CultureInfo aCultureInfo)
		{
			// The thread culture is swapped only for the format test and restored in finally; a
			// null argument tests the current culture.
			CultureInfo LastCultureInfo = Thread.CurrentThread.CurrentCulture;
			
			try
			{
				if (aCultureInfo != null)
				{
					Thread.CurrentThread.CurrentCulture = aCultureInfo;
				}
				
				DateTime VerificationDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 0, 0, 0);
				// Formats 23:00 with the long time pattern: a 24-hour pattern gives 23:00:00
				// (true), a 12-hour one 11:00:00 PM (false).
				return (VerificationDate.ToLongTimeString().StartsWith("23"));
			}
			finally
			{
				if (LastCultureInfo != null)
				{
					Thread.CurrentThread.CurrentCulture = LastCultureInfo;
				}
			}
		}
	}
}
