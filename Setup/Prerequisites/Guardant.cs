/*
 * Describes the driver prerequisite modelled by Guardant; its x86 and amd64 subclasses choose a
 * platform-specific package folder and Id. The base class runs the package through msiexec with
 * quiet, no-restart install and repair lines. It leaves detection to
 * IsInstalledFunctions.IsInstalledByRegKey, passing the drivers key, its Version value, the
 * package path and the current platform.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Setup.Prerequisites
{
    public abstract class Guardant: IPrerequisite
    {
        private const string GuardantInstallRegKey = @"SOFTWARE\Aktiv\Guardant\Drivers";

        #region IPrerequisite Members
        public abstract string Id { get; }
        public abstract string DistrPath { get; }
        public abstract SetupOSInfo.Platform Platform { get; }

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
                // The package path is made absolute against the startup folder and quoted, so
                // folders with spaces stay one argument; e.g. GuardantX64 yields /i
                // "startup\Redist\Guardant\amd64\GrdDrivers.msi" /quiet /norestart.
                return "/i \"" + Path.Combine(System.Windows.Forms.Application.StartupPath, DistrPath) + "\" /quiet /norestart";
            }
        }

        public string RepairCommandLine
        {
            get
            {
                return "/famus \"" + Path.Combine(System.Windows.Forms.Application.StartupPath, DistrPath) + "\" /quiet /norestart";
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
            return IsInstalledFunctions.IsInstalledByRegKey(Guardant.GuardantInstallRegKey, "Version", pathToExe, Program.CurrentOsInfo.CurrentPlatform);
        }

        public Constants.InstallResult Install(string path, string cmdLine)
        {
            return InstallFunctions.InstallSingleProcess(path, cmdLine);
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
    /// Targets x86 systems with the x86 package folder; GuardantX64 mirrors it for amd64.
    /// </summary>
    public class GuardantX86 : Guardant
    {
        public override string Id
        {
            get { return "Guardant_x86"; }
        }

        public override string DistrPath
        {
            get { return @"Redist\Guardant\x86\GrdDrivers.msi"; }
        }

        public override SetupOSInfo.Platform Platform
        {
            get { return SetupOSInfo.Platform.x86; }
        }
    }

    public class GuardantX64 : Guardant
    {
        public override string Id
        {
            get { return "Guardant_amd64"; }
        }

        public override string DistrPath
        {
            get { return @"Redist\Guardant\amd64\GrdDrivers.msi"; }
        }

        public override SetupOSInfo.Platform Platform
        {
            get { return SetupOSInfo.Platform.amd64; }
        }
    }
}
