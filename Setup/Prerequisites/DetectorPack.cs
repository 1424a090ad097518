/*
 * Shared installer logic for the detector pack prerequisite; the two subclasses differ only in Id
 * and Platform and point at the same package. The base class builds quiet msiexec install and
 * repair lines that log to a fixed file under Constants.TEMP_DIR. IsInstalled compares the version
 * reported by the registry helper with the one encoded in the package's summary Subject.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using WindowsRegistry = DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace Setup.Prerequisites
{
    public abstract class DetectorPack : IPrerequisite
    {
        /// <summary>
        /// Passed after Program.LogOptions in every install and repair line of this package.
        /// </summary>
        private readonly string
            _installLogFilePath = Path.Combine(Constants.TEMP_DIR, "DetectorPack install.log");
        public abstract string Id { get; }
        public abstract string DistrPath { get; }
        public abstract SetupOSInfo.Platform Platform { get; }

        #region IPrerequisite Members
        public string MsiexecCommandParams
        {
            get
            {
                // Carries /quiet and /norestart itself, so install and repair both run without UI,
                // whatever the program's install mode.
                return " \"" + Path.Combine(System.Windows.Forms.Application.StartupPath, DistrPath) + "\" " + Program.LogOptions  + " \"" + _installLogFilePath + "\" /norestart /quiet";
            }
        }
        private string DetectorPackRegKey
        {
            get { return WindowsRegistry.RegistryHelper.DETECTORPACK_REGKEY.SubPath; }
        }

        public string StartExecutablePath
        {
            get
            {
                return "msiexec.exe";
            }
        }

        public string InstallCommandLine
        {
            get
            {
                return "/i " + MsiexecCommandParams;
            }
        }

        public string RepairCommandLine
        {
            get
            {
                return "/famus" + MsiexecCommandParams;
            }
        }

        public string UninstallCommandLine
        {
            get
            {
                return "";
            }
        }

        public Constants.InstallStatus IsInstalled(string pathToExe)
        {
            string requiredDetectorPackVer = string.Empty;
            try
            {
                string dpVer;
                using (Database msiDatabase = new Database(pathToExe))
                    dpVer = msiDatabase.SummaryInfo.Subject;
                // Example: Subject "Detectors v.2.3.0" gives "2.3.0".
                dpVer = dpVer.Substring(dpVer.IndexOf("v.") + 2);
                if (!string.IsNullOrEmpty(dpVer))
                    requiredDetectorPackVer = dpVer;
            }
            catch (Exception e)
            {
                Program.Logger.Error("Unable to get need detector pack version. Exception: " + e.Message);
            }
            // If the package could not be read, the required version stays empty and the Version
            // constructor throws, so the shared check below decides; an unparsable installed
            // version takes the same route.
            try
            {
                string installedDetectorPackVer = getInstalledVersion();
                // An empty installed version skips the comparison. Otherwise lower, higher and
                // equal map to Oldversion, Newerversion and Installed, e.g. installed 2.2.9
                // against 2.3.0 gives Oldversion.
                if (!string.IsNullOrEmpty(installedDetectorPackVer))
                {
                    var installVersion = new Version(installedDetectorPackVer);
                    var requiredVersion = new Version(requiredDetectorPackVer);
                    int compareRes = installVersion.CompareTo(requiredVersion);
                    if (compareRes < 0)
                        return Constants.InstallStatus.Oldversion;
                    else
                        if (compareRes > 0)
                            return Constants.InstallStatus.Newerversion;
                        else
                            return Constants.InstallStatus.Installed;
                }
            }
            catch (Exception e)
            {
                Program.Logger.Warn("Error comparing installed and need detector Pack version. Exception: " + e.Message);
            }
            return IsInstalledFunctions.IsInstalledFunc(pathToExe);
        }

        public Constants.InstallResult Install(string path, string cmdLine)
        {
            return InstallFunctions.InstallSingleProcess(path, cmdLine);
        }

        private string getInstalledVersion()
        {
            // An empty string from the helper is read as no pack found; the keys in
            // DetpackVendorSpecidifcKeys are logged first to help diagnosis.
            string detpackVersion = WindowsRegistry.RegistryHelper.GetDetectorsVersion();
            string detPackKeys = String.Join(", ", WindowsRegistry.RegistryHelper.DetpackVendorSpecidifcKeys);
            Program.Logger.Info("We are going to look for " + detPackKeys);

            if (detpackVersion == string.Empty)
                Program.Logger.Warn("Can't find installed Driver Pack.");
            else
                Program.Logger.Info("Driver Pack is installed, ver.=" + detpackVersion + ".");

            return detpackVersion;
        }

        /// <summary>
        /// Nothing is removed; success is reported unconditionally.
        /// </summary>
        public Constants.InstallResult Uninstall()
        {
            return Constants.InstallResult.Succsess;
        }

        #endregion
    }

    /// <summary>
    /// Uses the same package path as DetectorPackX64; only Id and Platform tell them apart.
    /// </summary>
    public class DetectorPackX86 : DetectorPack
    {
        public override string DistrPath
        {
            get { return @"Redist\DetectorPack\DetectorPackInstaller.msi"; }
        }

        public override string Id
        {
            get { return "DetectorPack_x86"; }
        }

        public override SetupOSInfo.Platform Platform
        {
            get { return SetupOSInfo.Platform.x86; }
        }
    }

    public class DetectorPackX64 : DetectorPack
    {
        public override string DistrPath
        {
            get { return @"Redist\DetectorPack\DetectorPackInstaller.msi"; }
        }

        public override string Id
        {
            get { return "DetectorPack_x64"; }
        }

        public override SetupOSInfo.Platform Platform
        {
            get { return SetupOSInfo.Platform.amd64; }
        }
    }
}
