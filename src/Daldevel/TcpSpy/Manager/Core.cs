/*
 * Acts as a static hub shared across the application: the open sessions, the options stored in a
 * file next to the executable, the main form, the pause, server and view state, and the
 * registration flags. Setting Paused, ServerState or View refreshes the main form's control
 * states, and FrmMain is created on first access. LoadOptions must run before Options is read,
 * because Options is null until then. Registration and trial flags are computed lazily by
 * CheckRegistration and cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Forms;
using Daldevel.Utils;
using Daldevel.Private.Licenses;
using Daldevel.TcpSpy.Frames;

namespace Daldevel.TcpSpy.Manager
{
    public static class Core
    {
        /// <summary>
        /// Index 0 is the monitoring session that MonitoringSession reads and replaces.
        /// </summary>
        static readonly List<ProfileSession> fSessions = new List<ProfileSession>();
        static readonly List<FreInspectors> fSessionInspectors = new List<FreInspectors>();
        static readonly List<FreStatistics> fSessionStatistics = new List<FreStatistics>();
        private static FrmMain fFrmMain;

        /// <summary>
        /// Null until CheckRegistration runs; the first read of IsRegistered or IsTrial triggers
        /// it.
        /// </summary>
        private static bool? fIsRegistered;
        private static bool? fIsTrial;
        private static bool fPaused;
        private static Option fOptions;
        private static ServerState fServerState;
        private static UIView fView;

        #region Public
        /// <summary>
        /// Builds other than Pro count as registered and never as trial. For Pro, the serial is
        /// either the trial marker or a key whose dashes are stripped before decoding and matching
        /// against the registration name, product and version; any other value leaves both flags
        /// false.
        /// </summary>
        public static void CheckRegistration()
        {
            if (Core.Version != VersionType.Pro)
            {
                fIsRegistered = true;
                fIsTrial = false;
                return;
            }
            fIsRegistered = false;
            fIsTrial = false;
            if (Options.RegistrationSerial == "Trial")
            {
                fIsTrial = true;
                return;
            }
            License lLicense = License.ExtractKey(Options.RegistrationSerial.Replace("-", ""));
            if (lLicense != null && lLicense.Match(Options.RegistrationName, "TCP Spy .Net", "2.0"))
                fIsRegistered = true;
        }
        
        /// <summary>
        /// Releases the file in the MRU list, drops the session and refreshes the form's controls.
        /// </summary>
        public static void CloseSession(ProfileSession aSession)
        {
            Options.MRU.CloseFile(aSession.FileName);
            fSessions.Remove(aSession);
            FrmMain.SetControlStates();
        }

        /// <summary>
        /// Any failure reading or deserializing the file, including a missing file, falls back to
        /// default options.
        /// </summary>
        public static void LoadOptions()
        {
            try
            {
                fOptions = (Option)SerializationUtils.LoadObjectFromFile(OptionFileName, typeof(Option), true);                
            }
            catch
            {
                fOptions = new Option();
            }
        }

        /// <summary>
        /// Shows the registration dialog only when not registered. Cancel exits the application
        /// when asked to; otherwise registration is checked again and the options holding the
        /// serial are saved.
        /// </summary>
        public static void RegisterVersion(Boolean aCloseOnCancel)
        {
            if (!Core.IsRegistered)
            {
                using (FrmRegistration lFrmRegistration = new FrmRegistration())
                {
                    if (lFrmRegistration.ShowDialog() == DialogResult.Cancel)
                    {
                        if (aCloseOnCancel)
                            Application.Exit();
                    }
                    else
                    {
                        CheckRegistration();
                        SaveOptions();
                    }
                }
            }
        }

        public static void SaveOptions()
        {   
            SerializationUtils.SaveObjectToFile(OptionFileName, fOptions);
        }

        #endregion

        public static ProfileSession MonitoringSession
        {
            // The List indexer throws ArgumentOutOfRangeException when no session has been added
            // yet.
            get { return fSessions[0]; }
            set { fSessions[0] = value; }
        }

        public static FrmMain FrmMain
        {
            get
            {
                if (fFrmMain == null)
                    fFrmMain = new FrmMain();
                return Core.fFrmMain;
            }
        }

        public static VersionType Version
        {
            get { return VersionType.Http; }
        }

        public static bool IsRegistered
        {
            get
            {
                if (fIsRegistered == null)
                    CheckRegistration();
                return fIsRegistered.Value;
            }
        }

        public static bool IsTrial
        {
            get 
            {
                if (fIsTrial == null)
                    CheckRegistration();
                return fIsTrial.Value;
            }
        }

        public static bool IsTrialExpired
        {
            get { return TrialRemaningDays <= 0; }
        }

        public static string OptionFileName
        {
            get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Options.config"); }
        }

        public static Option Options
        {
            get { return fOptions;}
        }

        public static bool Paused
        {
            get { return fPaused; }
            set
            {
                fPaused = value;
                FrmMain.SetControlStates();
            }
        }

        public static ServerState ServerState
        {
            get { return fServerState; }
            set
            {
                fServerState = value;
                FrmMain.SetControlStates();
            }
        }

        public static int TrialRemaningDays
        {
            get
            {
                // Counts from the later of the executable's creation and last-write times: written
                // 10 days ago gives 30 - 10 = 20, and a timestamp in the future gives 0. Past 30
                // days the result goes negative, which IsTrialExpired treats as expired.
                FileInfo lFileInfo = new FileInfo(Application.ExecutablePath);
                DateTime lDateTime;
                if (lFileInfo.LastWriteTime > lFileInfo.CreationTime)
                    lDateTime = lFileInfo.LastWriteTime;
                else
                    lDateTime = lFileInfo.CreationTime;

                if (DateTime.Now < lDateTime)
                    return 0;

                TimeSpan lTimeSpan = DateTime.Now - lDateTime;
                return 30 - lTimeSpan.Days;
            }
        }
        
        public static UIView View
        {
            get { return fView; }
            set
            {
                fView = value;
                FrmMain.SetControlStates();
            }
        }

        public static List<ProfileSession> Sessions
        {
            get { return fSessions; }
        }

        public static List<FreInspectors> SessionInspectors
        {
            get { return fSessionInspectors; }
        }

        public static List<FreStatistics> SessionStatistics
        {
            get { return fSessionStatistics; }
        }
    }
}
