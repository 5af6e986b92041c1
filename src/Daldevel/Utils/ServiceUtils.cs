/*
 * Queries and controls Windows services by name with ServiceController, and reads or writes their
 * start mode as the Start value under the service's registry key. Every method catches all
 * exceptions and reports failure as false or ServiceStart.Error.
 */
using System;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Daldevel.Utils
{
	public static class ServiceUtils
	{		
		/// <summary>
		/// Numbers match the registry Start values read and written below; Error is also what
		/// ServiceStartMode returns on failure.
		/// </summary>
		public enum ServiceStart
		{
		    Boot      = 0,
		    System    = 1,
		    Automatic = 2,
		    Manual    = 3,
		    Disabled  = 4,
		    Error     = 5
		}
		
		public static bool ServiceIsRunning(string aName)
		{
			try
			{
				using (ServiceController SC = new ServiceController(aName))
					return (SC.Status == ServiceControllerStatus.Running);
			}
			catch
			{
				return false;
			}
		}
		
		public static bool ServiceIsInstalled(string aName)
		{
			try
			{
				// Constructing the controller does not check the name; reading DisplayName throws
				// for an unknown service, which becomes false.
				using (ServiceController SC = new ServiceController(aName))
					return !String.IsNullOrEmpty(SC.DisplayName);
			}
			catch
			{
				return false;
			}
		}
		
		public static ServiceStart ServiceStartMode(string aName)
		{
			try
			{
				RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + aName);
				// A missing key gives null and a non-integer value fails the cast; both end in
				// Error.
				ServiceStart Mode = (ServiceStart)Key.GetValue("Start");
				Key.Close();
				return Mode;
			}
			catch
			{
				return ServiceStart.Error;
			}
		}
		
		public static bool SetServiceStartMode(string aName, ServiceStart aStartMode)
		{
			try
			{
				RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + aName, true);
				Key.SetValue("Start", (int)aStartMode);
				Key.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}
			
		public static bool StartService(string aName)
		{
			try
			{
				// Start returns without waiting for Running; starting an already running service
				// throws, so false covers that too.
				using (ServiceController SC = new ServiceController(aName))
					SC.Start();
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		public static bool StopService(string aName)
		{
			try
			{
				using (ServiceController SC = new ServiceController(aName))
					SC.Stop();
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
