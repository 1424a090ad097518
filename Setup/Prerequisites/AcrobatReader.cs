/*
 * Reports whether a suitable PDF reader is present and how to run the bundled reader setup.
 * IsInstalled reads the install folder from the 32-bit HKLM App Paths entry, takes the major
 * number of AcroRd32.exe's file version and compares it with AcrobatCurrentVersion. Any case it
 * cannot decide goes to the shared IsInstalledFunctions check.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Setup.Prerequisites
{
    public class AcrobatReader: IPrerequisite
    {
        private const string AcrobatInstallRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ACRORD32.EXE";
        private const int AcrobatCurrentVersion = 15;

        #region IPrerequisite Members

        public string Id
        {
            get
            {
                return "Acrobat";
            }
        }

        public Constants.InstallStatus IsInstalled(string pathToExe)
        {
            try
            {
                using (RegistryKey AcrobatKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                    .OpenSubKey(AcrobatInstallRegKey, false))
                {
                    // A missing key or Path value throws here and is caught below, so the shared
                    // check decides.
                    string path = AcrobatKey.GetValue("Path").ToString();
                    if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                    {
                        // Path and file name are joined without a separator, so the registry value
                        // must end with one.
                        string[] ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(path + @"AcroRd32.exe").FileVersion.Split('.');
                        if (ver.Length > 0)
                        {
                            int acrobatVer = int.Parse(ver[0]);
                            if ((acrobatVer >= 6) && (acrobatVer < AcrobatCurrentVersion))
                            {
                                return Constants.InstallStatus.Oldversion;
                            }
                            else
                                if (acrobatVer == AcrobatCurrentVersion)
                                {
                                    return Constants.InstallStatus.Installed;
                                }
                                else
                                    if (acrobatVer > AcrobatCurrentVersion)
                                    {
                                        return Constants.InstallStatus.Newerversion;
                                    }
                        }

                    }
                }
            }
            catch 
            {
                Program.Logger.Warn(string.Format("Can't open registry key {0}.", AcrobatInstallRegKey));
            }
            return IsInstalledFunctions.IsInstalledFunc(pathToExe);
        }

        public Constants.InstallResult Install(string path, string cmdLine)
        {
            return InstallFunctions.InstallPathProcess(path, cmdLine);
        }

        public string DistrPath
        {
            get
            {
                return Path.Combine(Constants.RedistExePath, "Redist", "Acrobat Reader", "Setup.exe");
            }
        }

        public string InstallCommandLine
        {
            get
            {
                return "/sAll /rs /l";
            }
        }

        /// <summary>
        /// The bundled setup program is started directly with InstallCommandLine, which
        /// RepairCommandLine reuses unchanged.
        /// </summary>
        public string StartExecutablePath
        {
            get
            {
                return DistrPath;
            }
        }

        public string RepairCommandLine
        {
            get
            {
                return InstallCommandLine;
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

        /// <summary>
        /// Nothing is removed; success is reported unconditionally.
        /// </summary>
        public Constants.InstallResult Uninstall()
        {
            return Constants.InstallResult.Succsess;
        }

        #endregion
    }
}
