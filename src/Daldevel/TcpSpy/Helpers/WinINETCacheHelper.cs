/*
 * Clears entries of the WinINet URL cache through its ANSI enumeration API. Both public methods
 * call one walk, which lists every entry, tests the cookie bit of its type and deletes the entries
 * on the chosen side. The walk reuses one unmanaged buffer for every entry and grows it when an
 * entry does not fit.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.TcpSpy.Helpers
{
    /// <summary>
    /// Deletes entries of the WinINet URL cache: the cookies, or every other entry.
    /// </summary>
    public static class WinINETCacheHelper
    {
        /// <summary>
        /// The Win32 code for "buffer too small". The size the call needs is written back through
        /// its size argument.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_NO_MORE_ITEMS = 259;
        /// <summary>
        /// The entry-type bit that marks a cookie entry.
        /// </summary>
        private const int COOKIE_CACHE_ENTRY = 0x00100000;

        /// <summary>
        /// Only the leading fields of the native entry are declared. PtrToStructure reads just
        /// these, and the two pointers point at strings elsewhere in the same buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct INTERNET_CACHE_ENTRY_INFO
        {
            public int dwStructSize;
            public IntPtr lpszSourceUrlName;
            public IntPtr lpszLocalFileName;
            public int CacheEntryType;
        }

        [DllImport("wininet.dll", EntryPoint = "FindFirstUrlCacheEntryA", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr FindFirstUrlCacheEntry(string lpszUrlSearchPattern, IntPtr lpFirstCacheEntryInfo, ref int lpdwFirstCacheEntryInfoBufferSize);

        [DllImport("wininet.dll", EntryPoint = "FindNextUrlCacheEntryA", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool FindNextUrlCacheEntry(IntPtr hFind, IntPtr lpNextCacheEntryInfo, ref int lpdwNextCacheEntryInfoBufferSize);

        [DllImport("wininet.dll", EntryPoint = "DeleteUrlCacheEntryA", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool DeleteUrlCacheEntry(string lpszUrlName);

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool FindCloseUrlCache(IntPtr hEnumHandle);

        public static void ClearCookies()
        {
            DeleteEntries(true);
        }

        public static void ClearCacheFiles()
        {
            DeleteEntries(false);
        }

        /// <summary>
        /// Walks the cache and deletes the cookie entries, or the others.
        /// </summary>
        private static void DeleteEntries(bool aCookies)
        {
            int lSize = 0;
            // With no buffer this call fails on purpose and writes the size the first entry needs
            // into lSize.
            IntPtr lHandle = FindFirstUrlCacheEntry(null, IntPtr.Zero, ref lSize);
            // Any other failure ends here before anything is allocated. That includes an empty
            // cache, which reports ERROR_NO_MORE_ITEMS.
            if (lHandle == IntPtr.Zero && Marshal.GetLastWin32Error() != ERROR_INSUFFICIENT_BUFFER)
                return;
            IntPtr lBuffer = Marshal.AllocHGlobal(lSize);
            try
            {
                // The same first call, now with a buffer of the reported size. It returns the
                // handle that the rest of the walk uses.
                lHandle = FindFirstUrlCacheEntry(null, lBuffer, ref lSize);
                bool lFound = lHandle != IntPtr.Zero;
                while (lFound)
                {
                    INTERNET_CACHE_ENTRY_INFO lEntry = (INTERNET_CACHE_ENTRY_INFO)Marshal.PtrToStructure(lBuffer, typeof(INTERNET_CACHE_ENTRY_INFO));
                    // The entry is deleted when its cookie bit matches the request: with aCookies
                    // true only cookie entries go, and with false every entry without the bit
                    // goes.
                    if (((lEntry.CacheEntryType & COOKIE_CACHE_ENTRY) != 0) == aCookies)
                        DeleteUrlCacheEntry(Marshal.PtrToStringAnsi(lEntry.lpszSourceUrlName));
                    lFound = FindNextUrlCacheEntry(lHandle, lBuffer, ref lSize);
                    // An entry larger than the buffer fails with ERROR_INSUFFICIENT_BUFFER and a
                    // new size in lSize. The buffer then grows and the same entry is fetched
                    // again.
                    if (!lFound && Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                    {
                        // ReAllocHGlobal may move the block, so lBuffer is updated and the finally
                        // block frees the current block.
                        lBuffer = Marshal.ReAllocHGlobal(lBuffer, new IntPtr(lSize));
                        lFound = FindNextUrlCacheEntry(lHandle, lBuffer, ref lSize);
                    }
                }
            }
            finally
            {
                // The handle is closed only if the first call opened one; the buffer is freed in
                // every case.
                if (lHandle != IntPtr.Zero)
                    FindCloseUrlCache(lHandle);
                Marshal.FreeHGlobal(lBuffer);
            }
        }
    }
}
