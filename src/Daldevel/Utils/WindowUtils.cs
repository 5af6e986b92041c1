/*
 * Win32 window helpers called through WinAPI. They flash a window's taskbar button, force a window
 * to the foreground, fetch its icon and title, and suspend a form's redrawing. Each method passes
 * the given window handle straight through. LockWindowUpdate and UnlockWindowUpdate must be
 * paired: unlocking passes a zero handle and releases whatever window is locked, and Win32 allows
 * only one locked window at a time.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.Utils
{
    public static class WindowUtils
    {
        public static void FlashWindow(IntPtr hWnd)
        {
            WinAPI.FLASHWINFO info = new WinAPI.FLASHWINFO();

            // FlashWindowEx needs cbSize set to the marshalled size of the struct.
            info.cbSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(info);
            info.hwnd = hWnd;
            info.dwFlags = 0x0E; // FLASHW_TRAY | FLASHW_TIMERNOFG
            // A zero count and timeout flash at the default cursor blink rate until the window
            // comes to the foreground.
            info.uCount = 0;
            info.dwTimeout = 0;

            WinAPI.FlashWindowEx(ref info);
        }

        public static bool ForceForegroundWindow(IntPtr hWnd)
        {
            IntPtr foregroundWindow = WinAPI.GetForegroundWindow();

            if (hWnd == foregroundWindow)
            {
                return true;
            }

            // Only the thread ids are used; the process id output is ignored.
            uint dummyProcessId;

            uint currentForegroundWindowThreadId = WinAPI.GetWindowThreadProcessId(foregroundWindow, out dummyProcessId);
            uint targetWindowThreadId = WinAPI.GetWindowThreadProcessId(hWnd, out dummyProcessId);

            // When the target window belongs to a thread other than the current foreground one,
            // the two input queues are attached around SetForegroundWindow and detached right
            // after. Attaching them shares input state between the threads.
            if (currentForegroundWindowThreadId != targetWindowThreadId)
            {
                WinAPI.AttachThreadInput(currentForegroundWindowThreadId, targetWindowThreadId, true);
                WinAPI.SetForegroundWindow(hWnd);
                WinAPI.AttachThreadInput(currentForegroundWindowThreadId, targetWindowThreadId, false);
            }
            else
            {
                // On the same thread, the SetForegroundWindow result is returned directly, with no
                // restore or show.
                return WinAPI.SetForegroundWindow(hWnd);
            }

            // Only the cross-thread path reaches here. A minimised window is restored, any other
            // is shown, and true is returned either way.
            if (WinAPI.IsIconic(hWnd))
            {
                WinAPI.ShowWindow(hWnd, WinAPI.WindowShowStyle.Restore);
            }
            else
            {
                WinAPI.ShowWindow(hWnd, WinAPI.WindowShowStyle.Show);
            }

            return true;
        }

        /// <summary>
        /// Takes the first non-zero icon handle from four sources in turn. Two message queries go
        /// first, with a second argument of 1 and then 0. The class's large and then small icon
        /// follow. The result is null when all four give zero.
        /// </summary>
        public static Icon GetWindowIcon(IntPtr aHandle)
        {
            IntPtr handle = WinAPI.SendMessagePtr(aHandle, 0x007F, new IntPtr(1), IntPtr.Zero);

            if (handle == IntPtr.Zero)
            {
                handle = WinAPI.SendMessagePtr(aHandle, 0x007F, IntPtr.Zero, IntPtr.Zero);
            }

            if (handle == IntPtr.Zero)
            {
                handle = WinAPI.GetClassLongPtr(aHandle, WinAPI.GCLP_HICON);
            }

            if (handle == IntPtr.Zero)
            {
                handle = WinAPI.GetClassLongPtr(aHandle, WinAPI.GCLP_HICONSM);
            }

            if (handle != IntPtr.Zero)
            {
                // The clone owns a copy of the icon, which its Dispose destroys; the window's own
                // icon handle is left alone.
                return (Icon)Icon.FromHandle(handle).Clone();
            }

            return null;
        }

        public static string GetWindowText(IntPtr hWnd)
        {
            StringBuilder lpText = new StringBuilder(256);

            // Length is set from the count GetWindowText returns, so the result holds only the
            // copied characters, and 0 gives an empty string.
            lpText.Length = WinAPI.GetWindowText(hWnd, lpText, lpText.Capacity + 1);

            return lpText.ToString();
        }

        public static void LockWindowUpdate(Form aForm)
        {
            // Reading aForm.Handle creates the form's window handle if it does not exist yet.
            WinAPI.LockWindowUpdate(aForm.Handle);
        }

        public static void UnlockWindowUpdate()
        {
            WinAPI.LockWindowUpdate(IntPtr.Zero);
        }
    }
}
