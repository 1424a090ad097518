/*
 * Describes the Dotnet46 framework prerequisite. The bundled offline installer runs directly with
 * quiet, no-restart switches, and IsInstalled reads the framework's v4 Full setup key before
 * falling back to the shared check.
 */
using System.IO;
using Microsoft.Win32;

namespace Setup.Prerequisites
{
    public class DotNet46: IPrerequisite
    {
        private const string Dotnet46InstallRegKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";

        #region IPrerequisite Members

        public string Id
        {
            get
            {
                return "Dotnet46";
            }
        }

        /// <summary>
        /// The installer executable is itself the process started, with InstallCommandLine or
        /// RepairCommandLine as its arguments.
        /// </summary>
        public string StartExecutablePath
        {
            get
            {
                return DistrPath;
            }
        }

        public string InstallCommandLine
        {
            get
            {
                return "/q /norestart";
            }
        }
        /// <summary>
        /// Путь до дистрибутива
        /// </summary>
        public string DistrPath
        {
            get
            {
                return Path.Combine(Constants.RedistExePath, "Redist", "Dotnet4.6", "NDP461-KB3102436-x86-x64-AllOS-ENU.exe");
            }
        }

        public string RepairCommandLine
        {
            get
            {
                return "/q /norestart /repair";
            }
        }

        public string UninstallCommandLine
        {
            get
            {
                return "";
            }
        }
        /// <summary>
        /// Выводит тип платформы,на которую можно устанавливать
        /// </summary>
        public SetupOSInfo.Platform Platform
        {
            get
            {
                return SetupOSInfo.Platform.all;
            }
        }
        public Constants.InstallStatus IsInstalled(string pathToExe)
        {
            int release;
            // Reports Installed only when Install reads "1" and Release parses as an integer of at
            // least 394254. Release is read only after Install matches, and any other outcome goes
            // to the shared IsInstalledFunc check.
            if (RegistryHelper.GetRegStringValue(Dotnet46InstallRegKey, "Install", Program.CurrentOsInfo.CurrentPlatform) == "1"
                && int.TryParse(RegistryHelper.GetRegStringValue(Dotnet46InstallRegKey, "Release", Program.CurrentOsInfo.CurrentPlatform), out release)
                && release >= 394254)
            {
                return Constants.InstallStatus.Installed;
            }
            return IsInstalledFunctions.IsInstalledFunc(pathToExe);
        }

        public Constants.InstallResult Install(string path, string cmdLine)
        {
            return InstallFunctions.InstallPathProcess(path, cmdLine);
        }

        /// <summary>
        /// No uninstall is performed; success is reported unconditionally.
        /// </summary>
        public Constants.InstallResult Uninstall()
        {
            return Constants.InstallResult.Succsess;
        }

        #endregion
    }
}
