/*
 * Starts the application by installing crash handlers. It then either finishes a pending update
 * named by a single command-line argument and exits, or shows a splash screen and runs the main
 * form until it closes. Both handlers show the shared error dialog, and if that dialog itself
 * fails they fall back to a plain message box and exit.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Daldevel.TcpSpy.Forms;
using Daldevel.TcpSpy.Manager;
using Daldevel.ToolBox.Component;
using Daldevel.ToolBox.Gui;

namespace Daldevel.TcpSpy
{
    //Private
    static class Program
    {
        #region	Methods

        [STAThread]
        static void Main(string[] aArgs)
        {
            //Crashed Report
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;

            // Exactly one argument means update mode: no window is shown and Main returns without
            // starting a message loop.
            if (aArgs.Length == 1)
            {
                UpdateManager.CompleteUpdate(aArgs[0]);
                Application.Exit();
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FrmErrorDialog.DefaultText = "Unexpected error, contact us at www.vendor.example";
            FrmErrorDialog.DefaultTitle = Consts.DEFAULT_FORM_TITLE;
            // Leftovers of an earlier update are removed before the UI starts.
            UpdateManager.CleanUpUpdate();
            using (var frmSplashScreen = new FrmSplashScreen())
            {
                SplashScreenManager.ShowSplashScreen(frmSplashScreen);
                try
                {
                    // Be sure the splash screen is visible.
                    Thread.Sleep(1500);
                }
                finally
                {
                    SplashScreenManager.CloseSplashScreen();
                }
            }

            try
            {
                Application.Run(Core.FrmMain);
            }
            finally
            {
                // Disposal errors are swallowed so that shutdown finishes even if the sniffer
                // fails while releasing.
                try
                {
                    Core.FrmMain.HttpSniffer.Dispose();
                }
                catch
                {
                }
            }
        }

        private static void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is cast with as, so a thrown object that is not an Exception
                // reaches the dialog as null.
                FrmErrorDialog.ShowErrorDialog(e.ExceptionObject as Exception, FrmErrorDialog.DefaultText, FrmErrorDialog.DefaultTitle);
            }
            catch (Exception exception)
            {
                try
                {
                    MessageBox.Show("Fatal Error: " + exception + "\r\n\r\nStack Trace:\r\n" + exception.StackTrace, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Application.Exit();
                }
            }
        }

        //CrashedReport
        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                // Skips the dialog for the InvalidOperationException that the DataGridView raises
                // on a re-entrant current-cell change, matched by its message text.
                if (!(e.Exception is InvalidOperationException && e.Exception.Message.Contains("Operation is not valid because it results in a reentrant call to the SetCurrentCellAddressCore function.")))
                {
                    FrmErrorDialog.ShowErrorDialog(e.Exception, FrmErrorDialog.DefaultText, FrmErrorDialog.DefaultTitle);
                }
            }
            catch (Exception exception)
            {
                try
                {
                    MessageBox.Show("Fatal Error: " + exception + "\r\n\r\nStack Trace:\r\n" + exception.StackTrace, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Exit sits in finally, so the application closes even if the message box
                    // throws.
                    Application.Exit();
                }
            }
        }
        #endregion	Methods
    }
}
