/*
 * Reads and writes single registry values under a subkey of a given RegistryKey. Each call opens
 * and closes the subkey itself, so no handle outlives the method. Reads go through GetValue, which
 * turns a missing key, a missing value or any exception into null. The typed getters then cast, so
 * a value of another registry type also gives null. Writes go through SetValue, which creates the
 * subkey path if needed and, unlike the reads, lets exceptions propagate.
 */
using System;
using Microsoft.Win32;

namespace Daldevel.Utils
{
    ///
    /// This class provides some helper methods for registry `SubKey`, `SetValue`, `GetValue`. 
    ///
    public static class RegistryUtils
    {
        public static byte[] GetBytesValue(RegistryKey aRegistryKey, string aSubKey, string aName)
        {
            return GetValue(aRegistryKey, aSubKey, aName) as byte[];
        }

        public static int? GetIntegerValue(RegistryKey aRegistryKey, string aSubKey, string aName)
        {
            object aValue = GetValue(aRegistryKey, aSubKey, aName);

            // Only a boxed int matches, which is what a DWord value gives. A QWord value comes
            // back as long and a String value as string, so both give null.
            if (aValue is int)
            {
                return (int)aValue;
            }

            return null;
        }

        public static string GetStringValue(RegistryKey aRegistryKey, string aSubKey, string aName)
        {
            return GetValue(aRegistryKey, aSubKey, aName) as string;
        }

        /// <param name="aSubKey">The SubKey string must not start with a Slash</param>
        public static object GetValue(RegistryKey aRegistryKey, string aSubKey, string aName)
        {
            if (aRegistryKey == null)
            {
                return null;
            }

            RegistryKey aActiveRegistryKey = null;

            try
            {
                // Opens the subkey read-only, and a subkey that does not exist gives null.
                aActiveRegistryKey = aRegistryKey.OpenSubKey(aSubKey);

                if (aActiveRegistryKey == null)
                {
                    return null;
                }

                // A name that is not present gives null, and a null or empty name reads the key's
                // default value.
                return aActiveRegistryKey.GetValue(aName, null);
            }
            catch
            {
                return null;
            }
            finally
            {
                if (aActiveRegistryKey != null)
                {
                    aActiveRegistryKey.Close();
                }
            }
        }

        public static void SetBinaryValue(RegistryKey aRegistryKey, string aSubKey, string aName, byte[] aValue)
        {
            SetValue(aRegistryKey, aSubKey, aName, aValue, RegistryValueKind.Binary);
        }

        public static void SetIntegerValue(RegistryKey aRegistryKey, string aSubKey, string aName, int aValue)
        {
            SetValue(aRegistryKey, aSubKey, aName, aValue, RegistryValueKind.DWord);
        }

        public static void SetStringValue(RegistryKey aRegistryKey, string aSubKey, string aName, string aValue)
        {
            SetValue(aRegistryKey, aSubKey, aName, aValue, RegistryValueKind.String);
        }

        public static void SetValue(RegistryKey aRegistryKey, string aSubKey, string aName, object aValue, RegistryValueKind aRegistryValueKind)
        {
            if (aRegistryKey == null)
            {
                // Unlike GetValue, a null root key is an error here rather than a null result.
                throw (new ArgumentNullException("aRegistryKey"));
            }

            RegistryKey aActiveRegistryKey = null;

            try
            {
                // CreateSubKey makes every missing level of the path. Its handle is closed at
                // once, and the path is reopened writable below.
                aActiveRegistryKey = aRegistryKey.CreateSubKey(aSubKey, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (aActiveRegistryKey != null)
                    aActiveRegistryKey.Close();

                aActiveRegistryKey = aRegistryKey.OpenSubKey(aSubKey, true);

                // A null here means the subkey cannot be opened, and nothing is written.
                if (aActiveRegistryKey == null)
                    return;

                // A value that does not fit the kind, such as non-numeric text with DWord, throws
                // ArgumentException.
                aActiveRegistryKey.SetValue(aName, aValue, aRegistryValueKind);
            }
            finally
            {
                if (aActiveRegistryKey != null)
                {
                    aActiveRegistryKey.Close();
                }
            }
        }
    }
}
