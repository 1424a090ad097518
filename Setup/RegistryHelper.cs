/*
 * Reads keys and values under HKEY_LOCAL_MACHINE in the registry view chosen from a platform
 * value, so callers can target the 32-bit or 64-bit registry. Both readers catch errors, log a
 * warning and return a negative result instead of throwing.
 */
using Microsoft.Win32;

namespace Setup
{
    internal class RegistryHelper
    {
        /// <summary>
        /// True when the key exists and no value name is given, or when the named value exists and
        /// its text is not empty; a missing value makes GetValue return null, ToString throws, and
        /// the catch logs and returns false.
        /// </summary>
        public static bool IsRegKeyExists(string regKeyName, string regKeyValueName, SetupOSInfo.Platform platform)
        {
            RegistryView registryView = GetRegistryView(platform);

            RegistryKey regKey =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);

            try
            {
                using (RegistryKey subKey = regKey.OpenSubKey(regKeyName, false))
                {
                    if (string.IsNullOrEmpty(regKeyValueName) && subKey != null)
                        return true;
                    if (subKey != null && (!string.IsNullOrEmpty(regKeyValueName) && !string.IsNullOrEmpty(subKey.GetValue(regKeyValueName).ToString())))
                        return true;
                }
            }
            catch 
            {
                // The base key object is formatted here and prints as its hive name;
                // GetRegStringValue formats the view instead.
                Program.Logger.Warn(string.Format("Can't open registry key {0}. Registry type = {1}", regKeyName, regKey));
            }

            return false;
        }

        /// <summary>
        /// Returns the named value as text, or an empty string when the value name is empty or when
        /// the key or value is missing, since the null access throws into the catch.
        /// </summary>
        public static string GetRegStringValue(string regKeyName, string regKeyValueName, SetupOSInfo.Platform platform)
        {
            RegistryView registryView = GetRegistryView(platform);

            RegistryKey regKey =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);

            try
            {
                using (RegistryKey subKey = regKey.OpenSubKey(regKeyName, false))
                {
                    if (!string.IsNullOrEmpty(regKeyValueName))
                        return subKey.GetValue(regKeyValueName).ToString();
                }
            }
            catch 
            {
                Program.Logger.Warn(string.Format("Can't open registry key {0}. Registry type = {1}", regKeyName, registryView));
            }

            return string.Empty;
        }

        /// <summary>
        /// amd64 maps to the 64-bit view and x86 to the 32-bit view; all and any other value use
        /// the view that matches the running process.
        /// </summary>
        public static RegistryView GetRegistryView(SetupOSInfo.Platform platform)
        {
            switch (platform)
            {
                case SetupOSInfo.Platform.all:
                    return RegistryView.Default;
                case SetupOSInfo.Platform.amd64:
                    return RegistryView.Registry64;
                case SetupOSInfo.Platform.x86:
                    return RegistryView.Registry32;
                default:
                    return RegistryView.Default;
            }
        }
    }
}
