/*
 * Exercises three helper features end to end against real side effects: the update manager talking
 * to a local HTTP server, the cache helper deleting files from a temporary directory, and the main
 * form's menu item launching an external program. Each test builds its own fixture under the temp
 * folder or a stub directory and points the code at it through a fixed port or an environment
 * variable. Every environment variable a test changes is restored in a finally block so later
 * tests see the normal settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Daldevel.TcpSpy.Forms;
using Daldevel.TcpSpy.Helpers;
using Daldevel.ToolBox.Component;
using System.Windows.Forms;
using Xunit;

namespace TcpSpy.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void UpdatesComeFromTheUpdateServerWhenItHasANewerVersion()
        {
            // The server's version answer is built from this variable, and the lambda captures the
            // variable rather than its value, so reassigning it below changes what later requests
            // receive.
            string lVersion = typeof(UpdateManager).Assembly.GetName().Version.ToString();
            string lPackageFolder = Path.Combine(Path.GetTempPath(), "tcpspy-package-" + Guid.NewGuid());
            Directory.CreateDirectory(lPackageFolder);
            File.WriteAllText(Path.Combine(lPackageFolder, "readme.txt"), "new version");
            string lZip = lPackageFolder + ".zip";
            ZipFile.CreateFromDirectory(lPackageFolder, lZip);
            // Requests whose line mentions /version.txt get the version text plus CRLF, and every
            // other request gets the zip bytes; the test relies on the update manager reaching
            // port 8765.
            using (new TestHttpServer((l, b) => new KeyValuePair<string, byte[]>("text/plain",
                l.Contains("/version.txt") ? Encoding.ASCII.GetBytes(lVersion + "\r\n") : File.ReadAllBytes(lZip)), 8765))
            {
                // The server reports the running version itself, so no update may be offered.
                Assert.Null(UpdateManager.CheckForUpdate());
                Version lRunning = new Version(lVersion);
                lVersion = new Version(lRunning.Major, lRunning.Minor + 1, 0).ToString();
                Assert.Equal(new Version(lVersion), UpdateManager.CheckForUpdate());

                UpdateManager.DownloadUpdate();
                UpdateManager.UnzipUpdate();
            }
            // Unzipping is expected to stage the package's files under this temp folder, where
            // cleanup must delete them.
            string lStaged = Path.Combine(Path.GetTempPath(), "TcpSpyUpdate", "Files", "readme.txt");
            Assert.Equal("new version", File.ReadAllText(lStaged));
            UpdateManager.CleanUpUpdate();
            Assert.False(File.Exists(lStaged));
        }

        [Fact]
        public void ClearsCookiesAndCacheEntriesOfTheUrlCache()
        {
            string lCache = Path.Combine(Path.GetTempPath(), "tcpspy-cache-" + Guid.NewGuid());
            Directory.CreateDirectory(lCache);
            // Two entries start with a cookie header and one holds a plain URL, so the assertions
            // can tell cookie entries apart from other cache entries by content.
            File.WriteAllText(Path.Combine(lCache, "1"), "Cookie:user@shop.example/\nid=1");
            File.WriteAllText(Path.Combine(lCache, "2"), "http://shop.example/logo.png\n");
            File.WriteAllText(Path.Combine(lCache, "3"), "Cookie:user@news.example/\nid=2");
            Environment.SetEnvironmentVariable("WININET_CACHE_DIR", lCache);
            try
            {
                WinINETCacheHelper.ClearCookies();
                // Only the non-cookie entry may survive ClearCookies; ClearCacheFiles then has to
                // remove it as well.
                Assert.Equal(new[] { "2" }, Array.ConvertAll(Directory.GetFiles(lCache), Path.GetFileName));
                WinINETCacheHelper.ClearCacheFiles();
                Assert.Empty(Directory.GetFiles(lCache));
            }
            finally
            {
                // Unset so later tests fall back to the real cache location.
                Environment.SetEnvironmentVariable("WININET_CACHE_DIR", null);
            }
        }

        [Fact]
        public void OpenInternetOptionsStartsTheControlPanelOfInternetOptions()
        {
            string lStubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/bin"));
            string lLog = Path.Combine(Path.GetTempPath(), "tcpspy-stub-" + Guid.NewGuid() + ".log");
            string lPath = Environment.GetEnvironmentVariable("PATH");
            // Prepending the stub folder makes its programs win the PATH lookup over system ones,
            // and the stub writes the arguments it got to the file named by STUB_LOG.
            Environment.SetEnvironmentVariable("PATH", lStubs + Path.PathSeparator + lPath);
            Environment.SetEnvironmentVariable("STUB_LOG", lLog);
            try
            {
                // The menu item is a private field, read by reflection and clicked directly, so no
                // window has to be shown.
                using (FrmMain lForm = new FrmMain())
                    ((ToolStripMenuItem)typeof(FrmMain).GetField("mnuOpenInternetOptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lForm)).PerformClick();
                // The program is started without waiting for it, so the log file is polled for.
                Assert.True(TestSupport.WaitFor(() => File.Exists(lLog)));
                Assert.Equal("shell32.dll,Control_RunDLL inetcpl.cpl", File.ReadAllText(lLog).Trim());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", lPath);
                Environment.SetEnvironmentVariable("STUB_LOG", null);
            }
        }
    }
}
