/*
 * Declares Win32 functions, structs and constants for P/Invoke: flashing and focusing windows,
 * reading window text and class icons, locking redraws, and getting file icons. The structs are
 * laid out sequentially to match their native counterparts, and callers fill the size fields
 * themselves before passing them. The one piece of logic, GetClassLongPtr, picks the 32- or 64-bit
 * user32 entry point by pointer size.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// Windows user32/shell32 declarations used by WindowUtils and ImageUtils.
    /// </summary>
    public static class WinAPI
    {
        /// <summary>
        /// Indices for GetClassLongPtr that read a window class's large and small icon handles.
        /// </summary>
        public const int GCLP_HICON = -14;
        public const int GCLP_HICONSM = -34;

        [StructLayout(LayoutKind.Sequential)]
        public struct FLASHWINFO
        {
            /// <summary>
            /// Must hold Marshal.SizeOf of the struct before FlashWindowEx is called.
            /// </summary>
            public UInt32 cbSize;
            public IntPtr hwnd;
            public UInt32 dwFlags;
            public UInt32 uCount;
            public UInt32 dwTimeout;
        }

        /// <summary>
        /// CharSet.Auto marshals the two strings as Unicode on Windows NT, matching the Auto entry
        /// point of SHGetFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            /// <summary>
            /// Fixed-length inline buffers, as in the native struct, so the marshaled size matches
            /// cbFileInfo.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// Combined with |; for example, SHGFI_ICON | SHGFI_SMALLICON asks for a small icon handle
        /// in hIcon.
        /// </summary>
        [Flags]
        public enum SHGFI : uint
        {
            SHGFI_SMALLICON = 0x1,
            SHGFI_OPENICON = 0x2,
            SHGFI_ICON = 0x100
        }

        public enum WindowShowStyle
        {
            /// <summary>
            /// Values of the native ShowWindow commands.
            /// </summary>
            Show = 5,
            Restore = 9
        }

        [DllImport("user32.dll")]
        public static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessagePtr(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetClassLong")]
        private static extern uint GetClassLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetClassLongPtr")]
        private static extern IntPtr GetClassLong64(IntPtr hWnd, int nIndex);

        /// <summary>
        /// user32 exports GetClassLongPtr only on 64-bit Windows, while a 32-bit process must call
        /// GetClassLong. An IntPtr.Size of 8 therefore takes the first call, and a size of 4 takes
        /// the second, whose result is wrapped in an IntPtr.
        /// </summary>
        public static IntPtr GetClassLongPtr(IntPtr hWnd, int nIndex)
        {
            if (IntPtr.Size > 4)
                return GetClassLong64(hWnd, nIndex);
            return new IntPtr(GetClassLong32(hWnd, nIndex));
        }

        /// <summary>
        /// Frees the icon handles that SHGetFileInfo with SHGFI_ICON and ExtractIconEx hand to the
        /// caller.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Copies at most nMaxCount - 1 characters plus a terminator into the builder, whose
        /// capacity should be at least nMaxCount.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// Passing IntPtr.Zero lifts the lock again.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool LockWindowUpdate(IntPtr hWndLock);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        /// <summary>
        /// Fills up to nIcons handles into each array that is not null and returns the number
        /// extracted.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern uint ExtractIconEx(string szFileName, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);
    }
}
