/*
 * Decides a component's install status from a registry entry or, failing that, from whether its
 * installer file is present; IsInstalledFunc never reports Installed.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Setup
{
    public class IsInstalledFunctions
    {
        public static Constants.InstallStatus IsInstalledFunc(string pathToExe)
        {
            // A null or empty path yields Absent, not Nodistr.
            if (!String.IsNullOrEmpty(pathToExe) && !File.Exists(Path.Combine(Application.StartupPath, pathToExe)))
            {
                return Constants.InstallStatus.Nodistr;
            }

            return Constants.InstallStatus.Absent;
        }

        public static Constants.InstallStatus IsInstalledByRegKey(
            string regKeyName, string regKeyValueName, string pathToExe, SetupOSInfo.Platform platform)
        {
            if (RegistryHelper.IsRegKeyExists(regKeyName, regKeyValueName, platform))
            {
                return Constants.InstallStatus.Installed;
            }

            return IsInstalledFunc(pathToExe);
        }
    }
}
