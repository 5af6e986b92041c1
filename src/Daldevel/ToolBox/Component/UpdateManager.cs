using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace Daldevel.ToolBox.Component
{
    /// <summary>
    /// Updates the program from the update server named by the UpdateUrl setting of the exe's
    /// .config: "version.txt" there holds the latest version and "TcpSpy.zip" its files. The
    /// package is unpacked to a staging folder, whose exe is started with the install folder as
    /// its single argument to copy itself over the install.
    /// </summary>
    public static class UpdateManager
    {
        private const string VERSION_FILE = "version.txt";
        private const string PACKAGE_FILE = "TcpSpy.zip";

        private static string UpdateUrl
        {
            get
            {
                string lUrl = ConfigurationManager.AppSettings["UpdateUrl"];
                return lUrl.EndsWith("/") ? lUrl : lUrl + "/";
            }
        }

        private static string UpdateFolder
        {
            get { return Path.Combine(Path.GetTempPath(), "TcpSpyUpdate"); }
        }

        private static string PackageFileName
        {
            get { return Path.Combine(UpdateFolder, PACKAGE_FILE); }
        }

        private static string StagingFolder
        {
            get { return Path.Combine(UpdateFolder, "Files"); }
        }

        /// <summary>
        /// The server's version when it is newer than the running one, else null.
        /// </summary>
        public static Version CheckForUpdate()
        {
            using (WebClient lClient = new WebClient())
            {
                Version lLatest = new Version(lClient.DownloadString(UpdateUrl + VERSION_FILE).Trim());
                return lLatest > typeof(UpdateManager).Assembly.GetName().Version ? lLatest : null;
            }
        }

        public static void DownloadUpdate()
        {
            Directory.CreateDirectory(UpdateFolder);
            using (WebClient lClient = new WebClient())
            {
                lClient.DownloadFile(UpdateUrl + PACKAGE_FILE, PackageFileName);
            }
        }

        public static void UnzipUpdate()
        {
            if (Directory.Exists(StagingFolder))
                Directory.Delete(StagingFolder, true);
            ZipFile.ExtractToDirectory(PackageFileName, StagingFolder);
        }

        /// <summary>
        /// Starts the staged exe to finish the update and ends this process.
        /// </summary>
        public static void StartUpdate()
        {
            string lStagedExe = Path.Combine(StagingFolder, Path.GetFileName(Application.ExecutablePath));
            Process.Start(lStagedExe, "\"" + Path.GetDirectoryName(Application.ExecutablePath) + "\"");
            Environment.Exit(0);
        }

        /// <summary>
        /// Runs from the staging folder: copies its files over the install folder aArg, once the
        /// old process has released them, and starts the installed program.
        /// </summary>
        public static void CompleteUpdate(string aArg)
        {
            string lSource = Path.GetDirectoryName(Application.ExecutablePath);
            foreach (string lFile in Directory.GetFiles(lSource, "*", SearchOption.AllDirectories))
            {
                string lTarget = Path.Combine(aArg, lFile.Substring(lSource.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(lTarget));
                for (int lTry = 0; ; lTry++)
                {
                    try
                    {
                        File.Copy(lFile, lTarget, true);
                        break;
                    }
                    catch (IOException)
                    {
                        if (lTry >= 50)
                            throw;
                        Thread.Sleep(200);
                    }
                }
            }
            Process.Start(Path.Combine(aArg, Path.GetFileName(Application.ExecutablePath)));
        }

        /// <summary>
        /// Removes what an earlier update left behind.
        /// </summary>
        public static void CleanUpUpdate()
        {
            try
            {
                if (Directory.Exists(UpdateFolder))
                    Directory.Delete(UpdateFolder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
