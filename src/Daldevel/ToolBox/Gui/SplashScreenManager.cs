using System.Threading;
using System.Windows.Forms;

namespace Daldevel.ToolBox.Gui
{
    /// <summary>
    /// Runs a splash form on a thread of its own, so that it paints while the main thread works.
    /// </summary>
    public static class SplashScreenManager
    {
        private static Form fSplash;
        private static Thread fThread;
        private static readonly ManualResetEvent fShown = new ManualResetEvent(false);

        public static void ShowSplashScreen(Form aSplash)
        {
            fSplash = aSplash;
            fShown.Reset();
            aSplash.Shown += delegate { fShown.Set(); };
            fThread = new Thread(delegate() { Application.Run(aSplash); });
            fThread.SetApartmentState(ApartmentState.STA);
            fThread.IsBackground = true;
            fThread.Start();
        }

        public static void CloseSplashScreen()
        {
            if (fSplash == null)
                return;
            // Waits for the form to be up, so that Invoke has a handle to post to.
            if (fShown.WaitOne(5000) && !fSplash.IsDisposed)
                fSplash.Invoke(new MethodInvoker(fSplash.Close));
            fThread.Join(5000);
            fSplash = null;
        }
    }
}
