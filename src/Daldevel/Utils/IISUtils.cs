/*
 * Manages IIS virtual directories through their ADSI metabase paths with System.DirectoryServices:
 * checking, creating, fetching and dumping them, toggling directory browsing, and switching a
 * directory between plain content and an HTTP redirect. The switch methods fetch the entry with
 * GetVirtualDirectory and hand it to SetVirtualDirectoryProperty, which writes HttpRedirect,
 * commits and closes the entry, so that entry is not usable afterwards. Service start, stop and
 * status go through ServiceUtils with the W3SVC name, and worker-process termination goes through
 * SystemUtils. Overloads without a root folder use site 1 on the local machine.
 */
using System;
using System.IO;
using System.DirectoryServices;
using System.Diagnostics;

namespace Daldevel.Utils
{
	public static class IISUtils
	{
		/// <summary>
		/// Metabase property name whose whole value SetDirectoryBrowsing overwrites.
		/// </summary>
		private const string DIR_BROWSE_FLAGS = "DirBrowseFlags";
		/// <summary>
		/// Value written to DirBrowseFlags when browsing is enabled; disabling writes 0, so any
		/// other flag bits are dropped either way.
		/// </summary>
		private const uint MD_DIRBROW_ENABLED = 0x80000000;
		
		/// <summary>
		/// Metabase property holding a virtual directory's redirect; writing null to it clears the
		/// redirect.
		/// </summary>
		private const string VD_HTTP_REDIRECT = "HttpRedirect";
		/// <summary>
		/// Appended to a redirect target by SwitchVirtualDirectoryToARedirection unless the target
		/// already contains it.
		/// </summary>
		private const string VD_CLIENT_SENT_TO_EXACT_URL = "EXACT_DESTINATION";

		/// <summary>
		/// Process names tried in this order by TerminateAspWorkerProcess.
		/// </summary>
		public const string ASP_NET_WP_PROCESS = "aspnet_wp.exe";
		public const string IIS_SERVICE_NAME = "W3SVC";
		public const string W3WP_PROCESS = "w3wp.exe";
		/// <summary>
		/// ADSI path of the root of site 1 on localhost, used by the overloads that take no root
		/// folder; SetDirectoryBrowsing builds the same path from its own literal.
		/// </summary>
		public const string DEFAULT_IIS_ROOT_FOLDER = "IIS://localhost/W3SVC/1/Root";

		/// <summary>
		/// Every failure, including the ArgumentException thrown for empty arguments and an
		/// unreachable root, is swallowed and reported as false.
		/// </summary>
		public static bool VirtualDirectoryExists(string aRootFolder, string aVirtualDirectoryName)
		{
			try
			{
				if (String.IsNullOrEmpty(aRootFolder) || String.IsNullOrEmpty(aVirtualDirectoryName))
				{
					throw new ArgumentException("aRootFolder or aVirtualDirectoryName are not supplied");
				}
				
				using (DirectoryEntry DE = new DirectoryEntry(aRootFolder))
				{
					DE.RefreshCache();
					// Find only matches a child whose schema class equals the root's own; the
					// found entry is disposed at once because only its presence matters.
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
		/// Creates a child of class IIsWebVirtualDir pointing at aDirectory and makes it an
		/// application; arguments are not checked and any DirectoryServices error reaches the
		/// caller.
		/// </summary>
		public static void CreateVirtualDirectory(string aRootFolder, string aVirtualDirectoryName, string aDirectory)
		{
			string VD_SCHEMA_CLASS = "IIsWebVirtualDir";
			using (DirectoryEntry DE = new DirectoryEntry(aRootFolder))
			{
				DE.RefreshCache();
				
				DirectoryEntry VD = DE.Children.Add(aVirtualDirectoryName, VD_SCHEMA_CLASS);
				VD.Properties["Path"].Insert(0, aDirectory);
				// Both entries are committed before AppCreate so the new directory is stored when
				// that method runs; the later commits save what AppCreate changed.
				VD.CommitChanges();
				DE.CommitChanges();
				
				// Calls the metabase AppCreate method with the single argument true, turning the
				// new directory into an application.
				VD.Invoke("AppCreate", new object[] {true} );
				VD.CommitChanges();
				DE.CommitChanges();
				
				VD.Close();
				DE.Close();
			}
		}
		
		/// <summary>
		/// Also false when W3SVC is absent or its status can't be read, because ServiceIsRunning
		/// swallows every exception.
		/// </summary>
		public static bool IsIISServiceRunning
		{
			get { return ServiceUtils.ServiceIsRunning(IIS_SERVICE_NAME); }
		}
        
		/// <summary>
		/// Returns the child whose name and schema class match the root's; the caller owns the
		/// returned entry and should close or dispose it.
		/// </summary>
		public static DirectoryEntry GetVirtualDirectory(string aRootFolder, string aVirtualDirectoryName)
		{
			try
			{
				// This ArgumentException is not one of the caught types, so it reaches the caller
				// unchanged.
				if (String.IsNullOrEmpty(aRootFolder) || String.IsNullOrEmpty(aVirtualDirectoryName))
				{
					throw new ArgumentException("aRootFolder or aVirtualDirectoryName are not supplied");
				}
				
				using (DirectoryEntry DE = new DirectoryEntry(aRootFolder))
				{
					DE.RefreshCache();
					return DE.Children.Find(aVirtualDirectoryName, DE.SchemaClassName);
				}
			}
			catch(DirectoryNotFoundException)
			{
				// Both caught errors are re-thrown as ArgumentException with the root or name in
				// the message; other exception types pass through unchanged.
				throw new ArgumentException(String.Format("Unable to find virtual directory. \nRoot:{0} \nVirtualDirectoryName:{1}", aRootFolder, aVirtualDirectoryName));
			}
			catch(System.Runtime.InteropServices.COMException)
			{
				throw new ArgumentException(String.Format("The path ({0}) for the root folder is invalid", aRootFolder));
			}
		}

		public static void OpenIISManager()
		{
			// Opens the IIS management console from the inetsrv folder under the system directory;
			// Process.Start throws if the file cannot be started.
			ProcessStartInfo PSI = new ProcessStartInfo(Environment.SystemDirectory + @"\inetsrv\iis.msc");
			Process.Start(PSI);
		}
		
		/// <summary>
		/// Inherits GetVirtualDirectory's exceptions; each listed metabase property is appended as
		/// its label and value, and a property with no value adds only its label because
		/// concatenating null adds empty text.
		/// </summary>
		public static string ReadAllProperties(string aRootFolder, string aDirectoryName)
		{
			DirectoryEntry VD = GetVirtualDirectory(aRootFolder, aDirectoryName);
			string lProperties = "";
			lProperties += "/n AccessExecute: "  + VD.Properties["AccessExecute"].Value;
			lProperties += "/n AccessFlags: "  + VD.Properties["AccessFlags"].Value;
			lProperties += "/n AccessNoRemoteExecute: "  + VD.Properties["AccessNoRemoteExecute"].Value;
			lProperties += "/n AccessNoRemoteRead: "  + VD.Properties["AccessNoRemoteRead"].Value;
			lProperties += "/n AccessNoRemoteScript: "  + VD.Properties["AccessNoRemoteScript"].Value;
			lProperties += "/n AccessNoRemoteWrite: "  + VD.Properties["AccessNoRemoteWrite"].Value;
			lProperties += "/n AccessRead: "  + VD.Properties["AccessRead"].Value;
			lProperties += "/n AccessSource: "  + VD.Properties["AccessSource"].Value;
			lProperties += "/n AccessScript: "  + VD.Properties["AccessScript"].Value;
			lProperties += "/n AccessSSL: "  + VD.Properties["AccessSSL"].Value;
			lProperties += "/n AccessSSL128: "  + VD.Properties["AccessSSL128"].Value;
			lProperties += "/n AccessSSLFlags: "  + VD.Properties["AccessSSLFlags"].Value;
			lProperties += "/n AccessSSLMapCert: "  + VD.Properties["AccessSSLMapCert"].Value;
			lProperties += "/n AccessSSLNegotiateCert: "  + VD.Properties["AccessSSLNegotiateCert"].Value;
			lProperties += "/n AccessSSLRequireCert: "  + VD.Properties["AccessSSLRequireCert"].Value;
			lProperties += "/n AccessWrite: "  + VD.Properties["AccessWrite"].Value;
			lProperties += "/n AnonymousPasswordSync: "  + VD.Properties["AnonymousPasswordSync"].Value;
			lProperties += "/n AnonymousUserName: "  + VD.Properties["AnonymousUserName"].Value;
			lProperties += "/n AnonymousUserPass: "  + VD.Properties["AnonymousUserPass"].Value;
			lProperties += "/n AppAllowClientDebug: "  + VD.Properties["AppAllowClientDebug"].Value;
			lProperties += "/n AppAllowDebugging: "  + VD.Properties["AppAllowDebugging"].Value;
			lProperties += "/n AppFriendlyName: "  + VD.Properties["AppFriendlyName"].Value;
			lProperties += "/n AppIsolated: "  + VD.Properties["AppIsolated"].Value;
			lProperties += "/n AppOopRecoverLimit: "  + VD.Properties["AppOopRecoverLimit"].Value;
			lProperties += "/n AppPackageID: "  + VD.Properties["AppPackageID"].Value;
			lProperties += "/n AppPackageName: "  + VD.Properties["AppPackageName"].Value;
			lProperties += "/n AppRoot: "  + VD.Properties["AppRoot"].Value;
			lProperties += "/n AppWamClsID: "  + VD.Properties["AppWamClsID"].Value;
			lProperties += "/n AspAllowOutOfProcComponents: "  + VD.Properties["AspAllowOutOfProcComponents"].Value;
			lProperties += "/n AspAllowSessionState: "  + VD.Properties["AspAllowSessionState"].Value;
			lProperties += "/n AspBufferingOn: "  + VD.Properties["AspBufferingOn"].Value;
			lProperties += "/n AspCodepage: "  + VD.Properties["AspCodepage"].Value;
			lProperties += "/n AspEnableApplicationRestart: "  + VD.Properties["AspEnableApplicationRestart"].Value;
			lProperties += "/n AspEnableAspHtmlFallback: "  + VD.Properties["AspEnableAspHtmlFallback"].Value;
			lProperties += "/n AspEnableChunkedEncoding: "  + VD.Properties["AspEnableChunkedEncoding"].Value;
			lProperties += "/n AspEnableParentPaths: "  + VD.Properties["AspEnableParentPaths"].Value;
			lProperties += "/n AspEnableTypelibCache: "  + VD.Properties["AspEnableTypelibCache"].Value;
			lProperties += "/n AspErrorsToNTLog: "  + VD.Properties["AspErrorsToNTLog"].Value;
			lProperties += "/n AspExceptionCatchEnable: "  + VD.Properties["AspExceptionCatchEnable"].Value;
			lProperties += "/n AspLogErrorRequests: "  + VD.Properties["AspLogErrorRequests"].Value;
			lProperties += "/n AspProcessorThreadMax: "  + VD.Properties["AspProcessorThreadMax"].Value;
			lProperties += "/n AspQueueConnectionTestTime: "  + VD.Properties["AspQueueConnectionTestTime"].Value;
			lProperties += "/n AspQueueTimeout: "  + VD.Properties["AspQueueTimeout"].Value;
			lProperties += "/n AspRequestQueueMax: "  + VD.Properties["AspRequestQueueMax"].Value;
			lProperties += "/n AspScriptEngineCacheMax: "  + VD.Properties["AspScriptEngineCacheMax"].Value;
			lProperties += "/n AspScriptErrorMessage: "  + VD.Properties["AspScriptErrorMessage"].Value;
			lProperties += "/n AspScriptErrorSentToBrowser: "  + VD.Properties["AspScriptErrorSentToBrowser"].Value;
			lProperties += "/n AspScriptFileCacheSize: "  + VD.Properties["AspScriptFileCacheSize"].Value;
			lProperties += "/n AspScriptLanguage: "  + VD.Properties["AspScriptLanguage"].Value;
			lProperties += "/n AspScriptTimeout: "  + VD.Properties["AspScriptTimeout"].Value;
			lProperties += "/n AspSessionMax: "  + VD.Properties["AspSessionMax"].Value;
			lProperties += "/n AspSessionTimeout: "  + VD.Properties["AspSessionTimeout"].Value;
			lProperties += "/n AspThreadGateEnabled: "  + VD.Properties["AspThreadGateEnabled"].Value;
			lProperties += "/n AspThreadGateLoadHigh: "  + VD.Properties["AspThreadGateLoadHigh"].Value;
			lProperties += "/n AspThreadGateLoadLow: "  + VD.Properties["AspThreadGateLoadLow"].Value;
			lProperties += "/n AspThreadGateSleepDelay: "  + VD.Properties["AspThreadGateSleepDelay"].Value;
			lProperties += "/n AspThreadGateSleepMax: "  + VD.Properties["AspThreadGateSleepMax"].Value;
			lProperties += "/n AspThreadGateTimeSlice: "  + VD.Properties["AspThreadGateTimeSlice"].Value;
			lProperties += "/n AspTrackThreadingModel: "  + VD.Properties["AspTrackThreadingModel"].Value;
			lProperties += "/n AuthAnonymous: "  + VD.Properties["AuthAnonymous"].Value;
			lProperties += "/n AuthBasic: "  + VD.Properties["AuthBasic"].Value;
			lProperties += "/n AuthFlags: "  + VD.Properties["AuthFlags"].Value;
			lProperties += "/n AuthNTLM: "  + VD.Properties["AuthNTLM"].Value;
			lProperties += "/n AuthPersistence: "  + VD.Properties["AuthPersistence"].Value;
			lProperties += "/n AuthPersistSingleRequest: "  + VD.Properties["AuthPersistSingleRequest"].Value;
			lProperties += "/n AuthPersistSingleRequestIfProxy: "  + VD.Properties["AuthPersistSingleRequestIfProxy"].Value;
			lProperties += "/n AuthPersistSingleRequestAlwaysIfProxy: "  + VD.Properties["AuthPersistSingleRequestAlwaysIfProxy"].Value;
			lProperties += "/n CacheControlCustom: "  + VD.Properties["CacheControlCustom"].Value;
			lProperties += "/n CacheControlMaxAge: "  + VD.Properties["CacheControlMaxAge"].Value;
			lProperties += "/n CacheControlNoCache: "  + VD.Properties["CacheControlNoCache"].Value;
			lProperties += "/n CacheISAPI: "  + VD.Properties["CacheISAPI"].Value;
			lProperties += "/n ContentIndexed: "  + VD.Properties["ContentIndexed"].Value;
			lProperties += "/n CpuAppEnabled: "  + VD.Properties["CpuAppEnabled"].Value;
			lProperties += "/n CpuCgiEnabled: "  + VD.Properties["CpuCgiEnabled"].Value;
			lProperties += "/n CreateCGIWithNewConsole: "  + VD.Properties["CreateCGIWithNewConsole"].Value;
			lProperties += "/n CreateProcessAsUser: "  + VD.Properties["CreateProcessAsUser"].Value;
			lProperties += "/n DefaultDoc: "  + VD.Properties["DefaultDoc"].Value;
			lProperties += "/n DefaultDocFooter: "  + VD.Properties["DefaultDocFooter"].Value;
			lProperties += "/n DefaultLogonDomain: "  + VD.Properties["DefaultLogonDomain"].Value;
			lProperties += "/n DirBrowseFlags: "  + VD.Properties["DirBrowseFlags"].Value;
			lProperties += "/n DirBrowseShowDate: "  + VD.Properties["DirBrowseShowDate"].Value;
			lProperties += "/n DirBrowseShowExtension: "  + VD.Properties["DirBrowseShowExtension"].Value;
			lProperties += "/n DirBrowseShowLongDate: "  + VD.Properties["DirBrowseShowLongDate"].Value;
			lProperties += "/n DirBrowseShowSize: "  + VD.Properties["DirBrowseShowSize"].Value;
			lProperties += "/n DirBrowseShowTime: "  + VD.Properties["DirBrowseShowTime"].Value;
			lProperties += "/n DontLog: "  + VD.Properties["DontLog"].Value;
			lProperties += "/n EnableDefaultDoc: "  + VD.Properties["EnableDefaultDoc"].Value;
			lProperties += "/n EnableDirBrowsing: "  + VD.Properties["EnableDirBrowsing"].Value;
			lProperties += "/n EnableDocFooter: "  + VD.Properties["EnableDocFooter"].Value;
			lProperties += "/n EnableReverseDns: "  + VD.Properties["EnableReverseDns"].Value;
			lProperties += "/n HttpCustomHeaders: "  + VD.Properties["HttpCustomHeaders"].Value;
			lProperties += "/n HttpExpires: "  + VD.Properties["HttpExpires"].Value;
			lProperties += "/n HttpRedirect: "  + VD.Properties["HttpRedirect"].Value;
			lProperties += "/n IPSecurity: "  + VD.Properties["IPSecurity"].Value;
			lProperties += "/n LogonMethod: "  + VD.Properties["LogonMethod"].Value;
			lProperties += "/n Path: "  + VD.Properties["Path"].Value;
			lProperties += "/n PoolIDCTimeout: "  + VD.Properties["PoolIDCTimeout"].Value;
			lProperties += "/n PutReadSize: "  + VD.Properties["PutReadSize"].Value;
			lProperties += "/n Realm: "  + VD.Properties["Realm"].Value;
			lProperties += "/n RedirectHeaders: "  + VD.Properties["RedirectHeaders"].Value;
			lProperties += "/n ScriptMaps: "  + VD.Properties["ScriptMaps"].Value;
			lProperties += "/n SSIExecDisable: "  + VD.Properties["SSIExecDisable"].Value;
			lProperties += "/n UNCAuthenticationPassthrough: "  + VD.Properties["UNCAuthenticationPassthrough"].Value;
			lProperties += "/n UNCPassword: "  + VD.Properties["UNCPassword"].Value;
			lProperties += "/n UNCUserName: "  + VD.Properties["UNCUserName"].Value;
			lProperties += "/n UploadReadAheadSize: "  + VD.Properties["UploadReadAheadSize"].Value;
			// The entry is disposed only after every property has been read into the string.
			VD.Dispose();
			return lProperties;	
		}
		
		/// <summary>
		/// Null or empty aDirName throws ArgumentNullException; errors from DirectoryServices
		/// propagate.
		/// </summary>
		public static void SetDirectoryBrowsing(string aDirName, bool aEnabled)
		{
			if (string.IsNullOrEmpty(aDirName))
			{
				throw new ArgumentNullException("aDirName");
			}
			
			// Leading slashes are trimmed, so "/docs" and "docs" both resolve to the docs child of
			// the default site root.
			using (DirectoryEntry dirEntry = new DirectoryEntry("IIS://localhost/W3SVC/1/Root/" + aDirName.TrimStart('/')))
			{
				if (aEnabled)
				{
					// The whole flag value is replaced, so enabling sets only this bit and clears
					// any others already stored.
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
		/// The bool from ServiceUtils.StartService is not passed on, so a failed start raises
		/// nothing here.
		/// </summary>
		public static void StartIIS()
		{
			ServiceUtils.StartService(IIS_SERVICE_NAME);
		}

		/// <summary>
		/// As with StartIIS, a failed stop is not reported to the caller.
		/// </summary>
		public static void StopIIS()
		{
			ServiceUtils.StopService(IIS_SERVICE_NAME);
		}

		/// <summary>
		/// Uses the default site root.
		/// </summary>
		public static bool SwitchVirtualDirectoryToADirectory(string aVirtualDirectoryName)
		{
			return SwitchVirtualDirectoryToADirectory(DEFAULT_IIS_ROOT_FOLDER, aVirtualDirectoryName);
		}
        
		public static bool SwitchVirtualDirectoryToADirectory(string aRootFolder, string aVirtualDirectoryName)
		{
			DirectoryEntry VirtualDirectory = GetVirtualDirectory(aRootFolder, aVirtualDirectoryName);
			// Writing null to HttpRedirect clears the redirect; SetVirtualDirectoryProperty runs
			// only for a non-null entry and closes it.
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
				// The flag is appended once: target "X" becomes "X, EXACT_DESTINATION", while a
				// target already containing the text (case-sensitive match) is kept as is. Null or
				// empty is written unchanged, and null matches what
				// SwitchVirtualDirectoryToADirectory writes.
				if (!String.IsNullOrEmpty(aRedirectionURL) && aRedirectionURL.IndexOf(VD_CLIENT_SENT_TO_EXACT_URL) < 0)
				{
					aRedirectionURL += ", " + VD_CLIENT_SENT_TO_EXACT_URL;
				}
				return SetVirtualDirectoryProperty(virtualDirectory, VD_HTTP_REDIRECT, aRedirectionURL);
			}

			// Reached only when the lookup returned null; lookup errors throw from
			// GetVirtualDirectory instead.
			return false;
		}
		
		public static bool TerminateAspWorkerProcess()
		{
			// Short-circuit: w3wp.exe is tried only when terminating aspnet_wp.exe returned false;
			// true means either call reported success.
			return (SystemUtils.TerminateProcess(ASP_NET_WP_PROCESS) || SystemUtils.TerminateProcess(W3WP_PROCESS));
		}
	}
}
