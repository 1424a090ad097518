/*
 * The PostgreSQL server a server install needs. It counts as installed when its installer has
 * registered an installation; otherwise its unattended installer runs with the port and the admin
 * account that BaseProduct then hands on to product.msi.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Setup.Prerequisites
{
    public class Postgres : IPrerequisite
    {
        public const string PgBdport = "49998";

        public const string PgAdminBdUser = "postgres";

        public const string PgAdminBdPassword = "<pg-admin-password>";

        /// <summary>
        /// Free space the database needs on the drive it goes to, in megabytes.
        /// </summary>
        public const long RequiredFreeSpaceMb = 1024;

        public string Id
        {
            get { return "Postgres"; }
        }

        public string DistrPath
        {
            get { return @"Redist\PostgreSQL\postgresql-windows-x64.exe"; }
        }

        public string StartExecutablePath
        {
            get { return DistrPath; }
        }

        public string InstallCommandLine
        {
            get
            {
                return "--mode unattended --unattendedmodeui none --superaccount " + PgAdminBdUser +
                       " --superpassword \"" + PgAdminBdPassword + "\" --serverport " + PgBdport +
                       " --prefix \"" + GetInstallPath() + "\" --datadir \"" + Path.Combine(GetInstallPath(), "data") + "\"";
            }
        }

        public string RepairCommandLine
        {
            get { return InstallCommandLine; }
        }

        public string UninstallCommandLine
        {
            get { return ""; }
        }

        public SetupOSInfo.Platform Platform
        {
            get { return SetupOSInfo.Platform.all; }
        }

        /// <summary>
        /// The folder given by /postgresinstalldir=, else the installed one, else PostgreSQL under
        /// Program Files.
        /// </summary>
        public string GetInstallPath()
        {
            if (Program.CmdParams != null && !string.IsNullOrEmpty(Program.CmdParams.PostgresInstallDir))
                return Program.CmdParams.PostgresInstallDir;
            string installed = getInstalledPath();
            if (!string.IsNullOrEmpty(installed))
                return installed;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "PostgreSQL");
        }

        /// <summary>
        /// The base folder of the first PostgreSQL installation its installer registered, or "".
        /// </summary>
        private static string getInstalledPath()
        {
            using (RegistryKey installations = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PostgreSQL\Installations"))
            {
                foreach (string name in installations == null ? new string[0] : installations.GetSubKeyNames())
                {
                    using (RegistryKey installation = installations.OpenSubKey(name))
                        return installation.GetValue("Base Directory", "").ToString();
                }
            }
            return "";
        }

        public Constants.InstallStatus IsInstalled(string pathToExe)
        {
            if (!string.IsNullOrEmpty(getInstalledPath()))
                return Constants.InstallStatus.Installed;
            return IsInstalledFunctions.IsInstalledFunc(pathToExe);
        }

        public Constants.InstallResult Install(string path, string cmdLine)
        {
            return InstallFunctions.InstallPathProcess(path, cmdLine);
        }

        public Constants.InstallResult Uninstall()
        {
            return Constants.InstallResult.Succsess;
        }
    }
}
