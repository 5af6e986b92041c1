using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace Daldevel.Utils
{
	public static class ImageUtils
	{
		/// <summary>
		/// The returned Icon is a copy that owns its handle; the shell's icon handle is destroyed.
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

			Icon _icon = (Icon)Icon.FromHandle(_shinfo.hIcon).Clone();
			WinAPI.DestroyIcon(_shinfo.hIcon);
			return _icon;
		}

		public static Bitmap IconToBitmap(Icon aIcon)
		{
			if (aIcon == null)
			{
				return null;
			}
			
			// Bitmap matches the icon size, and the icon is drawn at the origin.
			Bitmap ReturnBitmap = new Bitmap(aIcon.Size.Width, aIcon.Size.Height);

			using (Graphics g = Graphics.FromImage(ReturnBitmap))
			{
				g.DrawIcon(aIcon, 0, 0);
			}
			
			return ReturnBitmap;
		}
		
		public static Icon DesktopIcon
		{
			get
			{
				IntPtr[] Large = new IntPtr[1];
				IntPtr[] small = new IntPtr[1];
			
				// Both sizes are extracted on every read, and only a copy of the small icon is
				// returned; both extracted handles are destroyed.
				WinAPI.ExtractIconEx(Environment.SystemDirectory + @"\shell32.dll", 34, Large, small, 1);
				WinAPI.DestroyIcon(Large[0]);
				Icon _icon = (Icon)Icon.FromHandle(small[0]).Clone();
				WinAPI.DestroyIcon(small[0]);
				return _icon;
			}
		}
	}
}
