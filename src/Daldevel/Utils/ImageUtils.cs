using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace Daldevel.Utils
{
	public static class ImageUtils
	{
		/// <summary>
		/// Icon.FromHandle does not take ownership of the shell's icon handle, so disposing the
		/// returned Icon does not release it.
		/// </summary>
		public static Icon GetIcon(string aPath, bool aSelected, bool aSmall)
		{
			WinAPI.SHFILEINFO _shinfo = new WinAPI.SHFILEINFO();

			WinAPI.SHGFI Flags = WinAPI.SHGFI.SHGFI_ICON;
			
			if (aSelected)
			{
				Flags = Flags | WinAPI.SHGFI.SHGFI_OPENICON;
			}

			if (aSmall)
			{
				Flags = Flags | WinAPI.SHGFI.SHGFI_SMALLICON;
			}

			WinAPI.SHGetFileInfo(aPath, 0, out _shinfo, (uint) Marshal.SizeOf(_shinfo), Flags);

			return Icon.FromHandle(_shinfo.hIcon);
		}

		public static Bitmap IconToBitmap(Icon aIcon)
		{
			if (aIcon == null)
			{
				return null;
			}
			
			// Bitmap matches the icon size, and the icon is drawn at the origin.
			Bitmap ReturnBitmap = new Bitmap(aIcon.Size.Width, aIcon.Size.Height);

			Graphics g = Graphics.FromImage(ReturnBitmap);

			g.DrawIcon(aIcon, 0, 0);
			
			return ReturnBitmap;
		}
		
		public static Icon DesktopIcon
		{
			get
			{
				IntPtr[] Large = new IntPtr[1];
				IntPtr[] small = new IntPtr[1];
			
				// Both sizes are extracted on every read, and only the small icon is returned.
				WinAPI.ExtractIconEx(Environment.SystemDirectory + @"\shell32.dll", 34, Large, small, 1);
				return Icon.FromHandle(small[0]);
			}
		}
	}
}
