using System;
using System.IO;
using System.DirectoryServices;
using System.Diagnostics;

namespace Daldevel.Utils
{
	/// <summary>
	/// Helpers over the IIS metabase, addressed by ADSI paths like the one in
	/// DEFAULT_IIS_ROOT_FOLDER.
	/// </summary>
	public static class IISUtils
	{
		private const string DIR_BROWSE_FLAGS = "DirBrowseFlags";
		/// <summary>
		/// Written to DirBrowseFlags by SetDirectoryBrowsing when browsing is enabled; disabling
		/// writes zero.
		/// </summary>
		private const uint MD_DIRBROW_ENABLED = 0x80000000;
		
		private const string VD_HTTP_REDIRECT = "HttpRedirect";
		/// <summary>
		/// Appended to a redirect target. Because its presence is found by a case-sensitive
		/// substring test, a target that already holds it is left unchanged.
		/// </summary>
		private const string VD_CLIENT_SENT_TO_EXACT_URL = "EXACT_DESTINATION";

		public const string ASP_NET_WP_PROCESS = "aspnet_wp.exe";
		public const string IIS_SERVICE_NAME = "W3SVC";
		public const string W3WP_PROCESS = "w3wp.exe";
		/// <summary>
		/// Root of site 1. The overloads without a root folder use it, and SetDirectoryBrowsing
		/// builds the same path itself.
		/// </summary>
		public const string DEFAULT_IIS_ROOT_FOLDER = "IIS://localhost/W3SVC/1/Root";

		/// <summary>
		/// Never throws. Empty arguments, an unreachable root and a missing child all give false,
		/// so false does not tell "absent" apart from "could not check".
		/// </summary>
		public static bool VirtualDirectoryExists(string aRootFolder, string aVirtualDirectoryName)
		{
			try
			{
				if (String.IsNullOrEmpty(aRootFolder) || String.IsNullOrEmpty(aVirtualDirectoryName))
				{
					throw new ArgumentException(String.Format("aRootFolder or aVirtualDirectoryName are not supplied"));
				}
				
				using (DirectoryEntry DE = new DirectoryEntry(aRootFolder))
				{
					DE.RefreshCache();
					// Find throws when no child matches, so a missing directory reaches the catch and
					// never returns null.
					using (DirectoryEntry VD = DE.Children.Find(aVirtualDirectoryName, DE.SchemaClassName))
						return (VD != null);
				}
			}
			catch
			{
				return false;
			}	        
		}

		/// <summary>
		/// Adds an IIsWebVirtualDir child and makes it an application. No argument checks: an
		/// existing name or a bad root throws from the metabase calls.
		/// </summary>
		public static void CreateVirtualDirectory(string aRootFolder, string aVirtualDirectoryName, string aDirectory)
		{
			string VD_SCHEMA_CLASS = "IIsWebVirtualDir";
			using (DirectoryEntry DE = new DirectoryEntry(aRootFolder))
			{
				DE.RefreshCache();
				
				DirectoryEntry VD = DE.Children.Add(aVirtualDirectoryName, VD_SCHEMA_CLASS);
				// Path is committed before AppCreate so the application is created on a stored
				// entry.
				VD.Properties["Path"].Insert(0, aDirectory);
				VD.CommitChanges();
				DE.CommitChanges();
				
				// AppCreate with true requests an in-process application. The commits after it
				// persist what it set.
				VD.Invoke("AppCreate", new object[] {true} );
				VD.CommitChanges();
				DE.CommitChanges();
				
				VD.Close();
				DE.Close();
			}
		}
		
		/// <summary>
		/// Queries the service on every read; a missing or inaccessible service also reads as
		/// false.
		/// </summary>
		public static bool IsIISServiceRunning
		{
			get { return ServiceUtils.ServiceIsRunning(IIS_SERVICE_NAME); }
		}
        
		/// <summary>
		/// Returns the child entry or throws ArgumentException. Empty arguments throw directly.
		/// DirectoryServicesCOMException derives from COMException, so a failed Find is reported
		/// through the second handler.
		/// </summary>
		public static DirectoryEntry GetVirtualDirectory(string aRootFolder, string aVirtualDirectoryName)
		{
			try
			{
				if (String.IsNullOrEmpty(aRootFolder) || String.IsNullOrEmpty(aVirtualDirectoryName))
				{
					throw new ArgumentException(String.Format("aRootFolder or aVirtualDirectoryName are not supplied"));
				}
				
				using (DirectoryEntry DE = new DirectoryEntry(aRootFolder))
				{
					DE.RefreshCache();
					DirectoryEntry VD = DE.Children.Find(aVirtualDirectoryName, DE.SchemaClassName);
					return VD;
				}
			}
			catch(DirectoryNotFoundException)
			{
				throw new ArgumentException(String.Format("Unable to find virtual directory. \nRoot:{0} \nVirtualDirectoryName:{1}", aRootFolder, aVirtualDirectoryName));
			}
			catch(System.Runtime.InteropServices.COMException)
			{
				throw new ArgumentException(String.Format("The path ({0}) for the root folder is invalid", aRootFolder));
			}
		}

		public static void OpenIISManager()
		{
			// Process.Start throws if the console file is not present.
			ProcessStartInfo PSI = new ProcessStartInfo(Environment.SystemDirectory + @"\inetsrv\iis.msc");
			Process.Start(PSI);
		}
		
		/// <summary>
		/// Text dump of the virtual directory's properties. Errors from GetVirtualDirectory
		/// propagate. A property with no value prints empty, and a multi-valued one prints its
		/// array type name.
		/// </summary>
		public static string ReadAllProperties(string aRootFolder, string aDirectoryName)
		{
			DirectoryEntry VD = GetVirtualDirectory(aRootFolder, aDirectoryName);
			string LoL = "";
			LoL += "/n AccessExecute: "  + VD.Properties["AccessExecute"].Value;
			LoL += "/n AccessFlags: "  + VD.Properties["AccessFlags"].Value;
			LoL += "/n AccessNoRemoteExecute: "  + VD.Properties["AccessNoRemoteExecute"].Value;
			LoL += "/n AccessNoRemoteRead: "  + VD.Properties["AccessNoRemoteRead"].Value;
			LoL += "/n AccessNoRemoteScript: "  + VD.Properties["AccessNoRemoteScript"].Value;
			LoL += "/n AccessNoRemoteWrite: "  + VD.Properties["AccessNoRemoteWrite"].Value;
			LoL += "/n AccessRead: "  + VD.Properties["AccessRead"].Value;
			LoL += "/n AccessSource: "  + VD.Properties["AccessSource"].Value;
			LoL += "/n AccessScript: "  + VD.Properties["AccessScript"].Value;
			LoL += "/n AccessSSL: "  + VD.Properties["AccessSSL"].Value;
			LoL += "/n AccessSSL128: "  + VD.Properties["AccessSSL128"].Value;
			LoL += "/n AccessSSLFlags: "  + VD.Properties["AccessSSLFlags"].Value;
			LoL += "/n AccessSSLMapCert: "  + VD.Properties["AccessSSLMapCert"].Value;
			LoL += "/n AccessSSLNegotiateCert: "  + VD.Properties["AccessSSLNegotiateCert"].Value;
			LoL += "/n AccessSSLRequireCert: "  + VD.Properties["AccessSSLRequireCert"].Value;
			LoL += "/n AccessWrite: "  + VD.Properties["AccessWrite"].Value;
			LoL += "/n AnonymousPasswordSync: "  + VD.Properties["AnonymousPasswordSync"].Value;
			LoL += "/n AnonymousUserName: "  + VD.Properties["AnonymousUserName"].Value;
			LoL += "/n AnonymousUserPass: "  + VD.Properties["AnonymousUserPass"].Value;
			LoL += "/n AppAllowClientDebug: "  + VD.Properties["AppAllowClientDebug"].Value;
			LoL += "/n AppAllowDebugging: "  + VD.Properties["AppAllowDebugging"].Value;
			LoL += "/n AppFriendlyName: "  + VD.Properties["AppFriendlyName"].Value;
			LoL += "/n AppIsolated: "  + VD.Properties["AppIsolated"].Value;
			LoL += "/n AppOopRecoverLimit: "  + VD.Properties["AppOopRecoverLimit"].Value;
			LoL += "/n AppPackageID: "  + VD.Properties["AppPackageID"].Value;
			LoL += "/n AppPackageName: "  + VD.Properties["AppPackageName"].Value;
			LoL += "/n AppRoot: "  + VD.Properties["AppRoot"].Value;
			LoL += "/n AppWamClsID: "  + VD.Properties["AppWamClsID"].Value;
			LoL += "/n AspAllowOutOfProcComponents: "  + VD.Properties["AspAllowOutOfProcComponents"].Value;
			LoL += "/n AspAllowSessionState: "  + VD.Properties["AspAllowSessionState"].Value;
			LoL += "/n AspBufferingOn: "  + VD.Properties["AspBufferingOn"].Value;
			LoL += "/n AspCodepage: "  + VD.Properties["AspCodepage"].Value;
			LoL += "/n AspEnableApplicationRestart: "  + VD.Properties["AspEnableApplicationRestart"].Value;
			LoL += "/n AspEnableAspHtmlFallback: "  + VD.Properties["AspEnableAspHtmlFallback"].Value;
			LoL += "/n AspEnableChunkedEncoding: "  + VD.Properties["AspEnableChunkedEncoding"].Value;
			LoL += "/n AspEnableParentPaths: "  + VD.Properties["AspEnableParentPaths"].Value;
			LoL += "/n AspEnableTypelibCache: "  + VD.Properties["AspEnableTypelibCache"].Value;
			LoL += "/n AspErrorsToNTLog: "  + VD.Properties["AspErrorsToNTLog"].Value;
			LoL += "/n AspExceptionCatchEnable: "  + VD.Properties["AspExceptionCatchEnable"].Value;
			LoL += "/n AspLogErrorRequests: "  + VD.Properties["AspLogErrorRequests"].Value;
			LoL += "/n AspProcessorThreadMax: "  + VD.Properties["AspProcessorThreadMax"].Value;
			LoL += "/n AspQueueConnectionTestTime: "  + VD.Properties["AspQueueConnectionTestTime"].Value;
			LoL += "/n AspQueueTimeout: "  + VD.Properties["AspQueueTimeout"].Value;
			LoL += "/n AspRequestQueueMax: "  + VD.Properties["AspRequestQueueMax"].Value;
			LoL += "/n AspScriptEngineCacheMax: "  + VD.Properties["AspScriptEngineCacheMax"].Value;
			LoL += "/n AspScriptErrorMessage: "  + VD.Properties["AspScriptErrorMessage"].Value;
			LoL += "/n AspScriptErrorSentToBrowser: "  + VD.Properties["AspScriptErrorSentToBrowser"].Value;
			LoL += "/n AspScriptFileCacheSize: "  + VD.Properties["AspScriptFileCacheSize"].Value;
			LoL += "/n AspScriptLanguage: "  + VD.Properties["AspScriptLanguage"].Value;
			LoL += "/n AspScriptTimeout: "  + VD.Properties["AspScriptTimeout"].Value;
			LoL += "/n AspSessionMax: "  + VD.Properties["AspSessionMax"].Value;
			LoL += "/n AspSessionTimeout: "  + VD.Properties["AspSessionTimeout"].Value;
			LoL += "/n AspThreadGateEnabled: "  + VD.Properties["AspThreadGateEnabled"].Value;
			LoL += "/n AspThreadGateLoadHigh: "  + VD.Properties["AspThreadGateLoadHigh"].Value;
			LoL += "/n AspThreadGateLoadLow: "  + VD.Properties["AspThreadGateLoadLow"].Value;
			LoL += "/n AspThreadGateSleepDelay: "  + VD.Properties["AspThreadGateSleepDelay"].Value;
			LoL += "/n AspThreadGateSleepMax: "  + VD.Properties["AspThreadGateSleepMax"].Value;
			LoL += "/n AspThreadGateTimeSlice: "  + VD.Properties["AspThreadGateTimeSlice"].Value;
			LoL += "/n AspTrackThreadingModel: "  + VD.Properties["AspTrackThreadingModel"].Value;
			LoL += "/n AuthAnonymous: "  + VD.Properties["AuthAnonymous"].Value;
			LoL += "/n AuthBasic: "  + VD.Properties["AuthBasic"].Value;
			LoL += "/n AuthFlags: "  + VD.Properties["AuthFlags"].Value;
			LoL += "/n AuthNTLM: "  + VD.Properties["AuthNTLM"].Value;
			LoL += "/n AuthPersistence: "  + VD.Properties["AuthPersistence"].Value;
			LoL += "/n AuthPersistSingleRequest: "  + VD.Properties["AuthPersistSingleRequest"].Value;
			LoL += "/n AuthPersistSingleRequestIfProxy: "  + VD.Properties["AuthPersistSingleRequestIfProxy"].Value;
			LoL += "/n AuthPersistSingleRequestAlwaysIfProxy: "  + VD.Properties["AuthPersistSingleRequestAlwaysIfProxy"].Value;
			LoL += "/n CacheControlCustom: "  + VD.Properties["CacheControlCustom"].Value;
			LoL += "/n CacheControlMaxAge: "  + VD.Properties["CacheControlMaxAge"].Value;
			LoL += "/n CacheControlNoCache: "  + VD.Properties["CacheControlNoCache"].Value;
			LoL += "/n CacheISAPI: "  + VD.Properties["CacheISAPI"].Value;
			LoL += "/n ContentIndexed: "  + VD.Properties["ContentIndexed"].Value;
			LoL += "/n CpuAppEnabled: "  + VD.Properties["CpuAppEnabled"].Value;
			LoL += "/n CpuCgiEnabled: "  + VD.Properties["CpuCgiEnabled"].Value;
			LoL += "/n CreateCGIWithNewConsole: "  + VD.Properties["CreateCGIWithNewConsole"].Value;
			LoL += "/n CreateProcessAsUser: "  + VD.Properties["CreateProcessAsUser"].Value;
			LoL += "/n DefaultDoc: "  + VD.Properties["DefaultDoc"].Value;
			LoL += "/n DefaultDocFooter: "  + VD.Properties["DefaultDocFooter"].Value;
			LoL += "/n DefaultLogonDomain: "  + VD.Properties["DefaultLogonDomain"].Value;
			LoL += "/n DirBrowseFlags: "  + VD.Properties["DirBrowseFlags"].Value;
			LoL += "/n DirBrowseShowDate: "  + VD.Properties["DirBrowseShowDate"].Value;
			LoL += "/n DirBrowseShowExtension: "  + VD.Properties["DirBrowseShowExtension"].Value;
			LoL += "/n DirBrowseShowLongDate: "  + VD.Properties["DirBrowseShowLongDate"].Value;
			LoL += "/n DirBrowseShowSize: "  + VD.Properties["DirBrowseShowSize"].Value;
			LoL += "/n DirBrowseShowTime: "  + VD.Properties["DirBrowseShowTime"].Value;
			LoL += "/n DontLog: "  + VD.Properties["DontLog"].Value;
			LoL += "/n EnableDefaultDoc: "  + VD.Properties["EnableDefaultDoc"].Value;
			LoL += "/n EnableDirBrowsing: "  + VD.Properties["EnableDirBrowsing"].Value;
			LoL += "/n EnableDocFooter: "  + VD.Properties["EnableDocFooter"].Value;
			LoL += "/n EnableReverseDns: "  + VD.Properties["EnableReverseDns"].Value;
			LoL += "/n HttpCustomHeaders: "  + VD.Properties["HttpCustomHeaders"].Value;
			LoL += "/n HttpExpires: "  + VD.Properties["HttpExpires"].Value;
			LoL += "/n HttpRedirect: "  + VD.Properties["HttpRedirect"].Value;
			LoL += "/n IPSecurity: "  + VD.Properties["IPSecurity"].Value;
			LoL += "/n LogonMethod: "  + VD.Properties["LogonMethod"].Value;
			LoL += "/n Path: "  + VD.Properties["Path"].Value;
			LoL += "/n PoolIDCTimeout: "  + VD.Properties["PoolIDCTimeout"].Value;
			LoL += "/n PutReadSize: "  + VD.Properties["PutReadSize"].Value;
			LoL += "/n Realm: "  + VD.Properties["Realm"].Value;
			LoL += "/n RedirectHeaders: "  + VD.Properties["RedirectHeaders"].Value;
			LoL += "/n ScriptMaps: "  + VD.Properties["ScriptMaps"].Value;
			LoL += "/n SSIExecDisable: "  + VD.Properties["SSIExecDisable"].Value;
			LoL += "/n UNCAuthenticationPassthrough: "  + VD.Properties["UNCAuthenticationPassthrough"].Value;
			LoL += "/n UNCPassword: "  + VD.Properties["UNCPassword"].Value;
			LoL += "/n UNCUserName: "  + VD.Properties["UNCUserName"].Value;
			LoL += "/n UploadReadAheadSize: "  + VD.Properties["UploadReadAheadSize"].Value;
			VD.Dispose();
			return LoL;	
		}
		
		/// <summary>
		/// Always targets site 1. Leading slashes are trimmed, so "/app" and "app" address the same
		/// entry. An empty name throws ArgumentNullException as well as a null one.
		/// </summary>
		public static void SetDirectoryBrowsing(string aDirName, bool aEnabled)
		{
			if (string.IsNullOrEmpty(aDirName))
			{
				throw new ArgumentNullException("aDirName");
			}
			
			using (DirectoryEntry dirEntry = new DirectoryEntry("IIS://localhost/W3SVC/1/Root/" + aDirName.TrimStart('/')))
			{
				// Both branches replace the whole DirBrowseFlags value, so other bits previously
				// set in it are not kept.
				if (aEnabled)
				{
					dirEntry.Properties[DIR_BROWSE_FLAGS].Value = MD_DIRBROW_ENABLED;
				}
				else
				{
					dirEntry.Properties[DIR_BROWSE_FLAGS].Value = 0;
				}
				
				dirEntry.CommitChanges();
				dirEntry.Close();
			}
		}

		/// <summary>
		/// Returns false for a null entry or a property that the entry neither holds nor may hold
		/// (an optional property of its schema class that was never set may be written). On
		/// success the entry is committed and refreshed; it is closed on every path.
		/// </summary>
		public static bool SetVirtualDirectoryProperty(DirectoryEntry aVirtualDirectory, string aPropertyName, object aValue)
		{
			if (aVirtualDirectory == null) { return false; }
			try
			{
				if (aVirtualDirectory.Properties.Contains(aPropertyName) || aVirtualDirectory.SchemaEntry.Properties["OptionalProperties"].Contains(aPropertyName))
				{
					aVirtualDirectory.Properties[aPropertyName].Value = aValue;
					aVirtualDirectory.CommitChanges();
					aVirtualDirectory.RefreshCache();
					return true;
				}

				return false;
			}
			finally
			{
				aVirtualDirectory.Close();
			}
		}
		
		/// <summary>
		/// The result of StartService is discarded, so a failed start is not reported here.
		/// </summary>
		public static void StartIIS()
		{
			ServiceUtils.StartService(IIS_SERVICE_NAME);
		}

		/// <summary>
		/// The result of StopService is discarded, so a failed stop is not reported here.
		/// </summary>
		public static void StopIIS()
		{
			ServiceUtils.StopService(IIS_SERVICE_NAME);
		}

		public static bool SwitchVirtualDirectoryToADirectory(string aVirtualDirectoryName)
		{
			return SwitchVirtualDirectoryToADirectory(DEFAULT_IIS_ROOT_FOLDER, aVirtualDirectoryName);
		}
        
		public static bool SwitchVirtualDirectoryToADirectory(string aRootFolder, string aVirtualDirectoryName)
		{
			DirectoryEntry VirtualDirectory = GetVirtualDirectory(aRootFolder, aVirtualDirectoryName);
			// Writing null to HttpRedirect stops the redirect so the directory serves its content
			// again.
			return ((VirtualDirectory != null) && SetVirtualDirectoryProperty(VirtualDirectory, VD_HTTP_REDIRECT, null));
		}

		public static bool SwitchVirtualDirectoryToARedirection(string aVirtualDirectoryName, string aRedirectionURL)
		{
			return SwitchVirtualDirectoryToARedirection(DEFAULT_IIS_ROOT_FOLDER, aVirtualDirectoryName, aRedirectionURL);
		}
		
		public static bool SwitchVirtualDirectoryToARedirection(string aRootFolder, string aVirtualDirectoryName, string aRedirectionURL)
		{
			DirectoryEntry virtualDirectory = GetVirtualDirectory(aRootFolder, aVirtualDirectoryName);
			
			if (virtualDirectory != null)
			{
				// A null or empty target is written unchanged, which clears the redirect just like
				// SwitchVirtualDirectoryToADirectory. Example: "target/page" becomes "target/page,
				// EXACT_DESTINATION".
				if (!String.IsNullOrEmpty(aRedirectionURL) && aRedirectionURL.IndexOf(VD_CLIENT_SENT_TO_EXACT_URL) < 0)
				{
					aRedirectionURL += ", " + VD_CLIENT_SENT_TO_EXACT_URL;
				}
				return SetVirtualDirectoryProperty(virtualDirectory, VD_HTTP_REDIRECT, aRedirectionURL);
			}

			return false;
		}
		
		/// <summary>
		/// Short-circuit: w3wp.exe is only terminated when terminating aspnet_wp.exe returns false.
		/// </summary>
		public static bool TerminateAspWorkerProcess()
		{
			return (SystemUtils.TerminateProcess(IISUtils.ASP_NET_WP_PROCESS) || SystemUtils.TerminateProcess(IISUtils.W3WP_PROCESS));
		}
	}
}
