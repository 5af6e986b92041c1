/*
 * Small string helpers: case-insensitive comparison, GUID checking and parsing, quoting, and
 * joining arrays with a separator.
 */
using System;
using System.Text;

///
/// Add some useful functions for strings.
///
namespace Daldevel.Utils
{
    public static class StringUtils
    {
        public static bool AreCaseInsensitiveEquals(string aValue1, string aValue2)
        {
            // Uses the invariant culture, so the result does not depend on the current culture.
            // Two nulls compare equal, and null against "" does not.
            return string.Compare(aValue1, aValue2, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static bool IsGuid(string aValue)
        {
            try
            {
                // Any format the Guid constructor accepts counts, with or without braces and
                // hyphens. Null and malformed text both throw and so give false.
                new Guid(aValue);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string QuoteString(string aStr, string aQuote)
        {
            // A null aStr gives just the two quotes, because concatenation treats null as empty.
            return aQuote + aStr + aQuote;
        }

        public static string QuoteString(string aStr)
        {
            return QuoteString(aStr, "\"");
        }

        public static string QuoteDBString(string aStr)
        {
            // An embedded quote is doubled, so the text stays one SQL literal.
            return QuoteString(aStr?.Replace("'", "''"), "'");
        }

        /// <summary>
        /// Null or empty gives Guid.Empty, but malformed text throws FormatException, unlike
        /// IsGuid.
        /// </summary>
        public static Guid ToGuid(string aGuid)
        {
            if (string.IsNullOrEmpty(aGuid))
                return Guid.Empty;

            return new Guid(aGuid);
        }

        public static string ToString(string[] aStrings, string aSeparator)
        {
            if (aStrings == null) return null;

            if (aStrings.Length == 0) return string.Empty;

            if (aStrings.Length == 1) return aStrings[0];

            // The separator goes only between items: {"a","b","c"} with ", " gives "a, b, c". A
            // null item adds nothing but still gets its separator.
            int aCount = 0;
            StringBuilder aStringBuilder = new StringBuilder();

            foreach (string aString in aStrings)
            {
                aStringBuilder.Append(aString);
                aCount += 1;

                if (aCount < aStrings.Length)
                {
                    aStringBuilder.Append(aSeparator);
                }
            }

            return aStringBuilder.ToString();
        }

        public static string ToString(string[] aStrings)
        {
            return ToString(aStrings, "\r\n");
        }
    }
}
