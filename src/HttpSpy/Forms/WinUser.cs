/*
 * Declares user32 functions and marshaled layouts for window placement, window styles, window
 * scrolling and the scroll bars that EmbeddedScrollBar drives.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace HttpSpy.Forms
{
	/// <summary>
	/// The user32 calls of the forms.
	/// </summary>
	public class WinUser
	{
		/// <summary>
		/// A class, so it is passed by reference without ref. The constructor fills length, as the
		/// native calls require.
		/// </summary>
		[Serializable]
		[StructLayout(LayoutKind.Sequential)]
		public class WINDOWPLACEMENT
		{
			public int length;
			public int flags;
			public int showCmd;
			public Point ptMin;
			public Point ptMax;
			/// <summary>
			/// Rectangle's four ints map onto the native left, top, right and bottom, so Width and
			/// Height here hold right and bottom.
			/// </summary>
			public Rectangle rcNormal;

			public WINDOWPLACEMENT()
			{
				length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SCROLLINFO
		{
			public int cbSize;
			/// <summary>
			/// Selects which fields SetScrollInfo reads or GetScrollInfo fills, using the SIF flags
			/// below.
			/// </summary>
			public int fMask;
			public int nMin;
			public int nMax;
			public int nPage;
			public int nPos;
			public int nTrackPos;
		}

		public const int SIF_RANGE = 0x1;
		public const int SIF_PAGE = 0x2;
		public const int SIF_POS = 0x4;
		public const int SIF_TRACKPOS = 0x10;

		[DllImport("user32.dll")]
		public static extern bool SetWindowPlacement(IntPtr hWnd, [In] WINDOWPLACEMENT lpwndpl);

		/// <summary>
		/// [In, Out] copies the filled fields back into the passed object.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool GetWindowPlacement(IntPtr hWnd, [In, Out] WINDOWPLACEMENT lpwndpl);

		[DllImport("user32.dll")]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32.dll")]
		public static extern int ScrollWindow(IntPtr hWnd, int XAmount, int YAmount, int lpRect, int lpClipRect);

		/// <summary>
		/// With fRedraw true the bar is redrawn at once.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int SetScrollInfo(IntPtr hWnd, int fnBar, ref SCROLLINFO lpsi, bool fRedraw);

		[DllImport("user32.dll")]
		public static extern bool GetScrollInfo(IntPtr hWnd, int fnBar, ref SCROLLINFO lpsi);
	}
}
