using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Daldevel.Utils
{
    public static class SystemUtils
    {
        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr hProcess, IntPtr dwMinimumWorkingSetSize, IntPtr dwMaximumWorkingSetSize);

        /// <summary>
        /// Collects garbage and, with aTrimWorkingSet on Windows, gives the freed pages back to
        /// the system so that the working set shrinks.
        /// </summary>
        public static void FlushMemory(bool aTrimWorkingSet)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            if (aTrimWorkingSet && Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, new IntPtr(-1), new IntPtr(-1));
        }

        /// <summary>
        /// Kills every process with that image name ("w3wp.exe" or "w3wp"); true when at least
        /// one was killed.
        /// </summary>
        public static bool TerminateProcess(string aProcessName)
        {
            bool lTerminated = false;
            foreach (Process lProcess in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(aProcessName)))
            {
                try
                {
                    lProcess.Kill();
                    lTerminated = true;
                }
                catch (Exception)
                {
                }
            }
            return lTerminated;
        }
    }
}
