/*
 * Describes the main product package for the installer: detecting an installed copy, building
 * msiexec arguments for install and repair, and reading the installed type, language, version and
 * folder from the registry. IsInstalled compares the uninstall entry's version with the version
 * encoded in the package's summary Subject, and it records which component lags for
 * IsRevisionUpgrade. MsiexecCommandParams assembles the property list from Program and Postgres
 * state at the moment it is read. InstallCommandLine and RepairCommandLine wrap that list with
 * msiexec switches for StartExecutablePath.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Setup.Prerequisites
{
    /// <summary>
    /// Базовый продукт
    /// </summary>
    public class BaseProduct : IPrerequisite
    {
        /// <summary>
        /// Written only when IsInstalled finds an older installed version; otherwise it keeps its
        /// previous or default value, so IsRevisionUpgrade is meaningful only after that call.
        /// </summary>
        private Constants.UpgradeVersionType _upgradeType;

        public string MsiexecCommandParams
        {
            get
            {
                string distPath = Path.Combine(Path.Combine(System.Windows.Forms.Application.StartupPath, Constants.ResourceFolderName), Program.CurrentLanguage);
                // Example: language "de" gives startup\ResourceFolderName\de\de.mst, which is
                // passed as TRANSFORMS; for "en" no transform is added.
                distPath = Path.Combine(distPath, Program.CurrentLanguage + ".mst");
                string mstPath = Program.CurrentLanguage == "en" ? string.Empty : " TRANSFORMS=\"" + distPath + "\"";
                string enableRaft = "0";
                string bdPass = Postgres.PgAdminBdPassword;
                Constants.InstallType instalType = Program.CurrentInstallType;
                // A RaftServer install reaches the package as ServerClient with RAFT_FEATURE=1 and
                // an empty admin database password. Every other type passes unchanged with
                // RAFT_FEATURE=0 and the Postgres admin password.
                if (instalType == Constants.InstallType.RaftServer)
                {
                    instalType = Constants.InstallType.ServerClient;
                    enableRaft = "1";
                    bdPass = string.Empty;
                }
                var pgBinPath = Program.Postgres.GetInstallPath() + "\\bin";
                // The result starts and ends with a space, which InstallCommandLine and
                // RepairCommandLine rely on when they attach "/i", "/famus" and "/quiet" directly
                // to it.
                return " \"" + Path.Combine(System.Windows.Forms.Application.StartupPath, DistrPath) + "\"" + mstPath +
                       " " + Program.LogOptions + " \"" + Constants.InstallLogFilePath + "\" /norestart" +
                       " CMD_INSTALLTYPE=\"" + instalType + "\" RAFT_FEATURE=\"" + enableRaft + "\" OBVETIX_PG_BIN_PATH=\"" +
                       pgBinPath + "\" PG_BDPORT=\"" + Postgres.PgBdport + "\" PG_ADMIN_BDUSER=\"" +
                       Postgres.PgAdminBdUser + "\" PG_ADMIN_BDPASSWORD=\"" + bdPass + "\" LOGOPTIONS=\"" + Program.LogOptions +
                       "\" " + Program.CurrentInstallCommandLine + " ";
            }
        }

        public Constants.InstallStatus IsInstalled(string pathToExe)
        {
            try
        {
                string productInstalledVersion = GetInstalledVersion();
                // With no version in the uninstall entry, the comparison is skipped and the shared
                // check decides.
                if (!string.IsNullOrEmpty(productInstalledVersion))
                {
                    string requiredProductVer = "4.0.0";
                    try
                    {
                        string entryVersion;
                        using (var msiDatabase = new Database(pathToExe))
                            entryVersion = msiDatabase.SummaryInfo.Subject;
                        entryVersion = entryVersion.IndexOf("v.") < 0 ? string.Empty : entryVersion.Substring(entryVersion.IndexOf("v.") + 2);
                        if (!string.IsNullOrEmpty(entryVersion))
                            requiredProductVer = entryVersion;
                    }
                    catch (Exception e)
                    {
                        Program.Logger.Error("Unable to get need base product version. Exception: " + e.Message);
                    }

                    Version ver = new Version(requiredProductVer);
                    Version installVer = new Version(productInstalledVersion);
                    int compareRes = installVer.CompareTo(ver);
                if (compareRes < 0)
                    {
                        if (installVer.Major < ver.Major)
                            _upgradeType = Constants.UpgradeVersionType.Major;
                        else if (installVer.Minor < ver.Minor)
                            _upgradeType = Constants.UpgradeVersionType.Minor;
                        else if (installVer.Build < ver.Build)
                            _upgradeType = Constants.UpgradeVersionType.Build;
                        else if (installVer.Revision < ver.Revision)
                            _upgradeType = Constants.UpgradeVersionType.Revision;

                    return Constants.InstallStatus.Oldversion;
                }
                    else if (compareRes > 0)
                    {
                        return Constants.InstallStatus.Newerversion;
                    }
                    else if (compareRes == 0)
                    {
                    return Constants.InstallStatus.Installed;
                }
            }
            }
            catch (Exception e)
            {
                // Also reached when Version cannot parse either string.
                Program.Logger.Warn("Unable to determine is base product installed. Exception: " + e.Message);
            }
            return IsInstalledFunctions.IsInstalledFunc(pathToExe);
        }

        /// <summary>
        /// является ли продукт апгрейдом
        /// </summary>
        /// <returns></returns>
        public bool IsRevisionUpgrade()
        {
            return _upgradeType == Constants.UpgradeVersionType.Revision;
        }

        /// <summary>
        /// Возвращает тип установки продукта
        /// </summary>
        /// <returns></returns>
        public static Constants.InstallType GetInstallType()
        {
            Constants.InstallType result = Constants.InstallType.No;
            try
            {
                // A missing key yields No with an info message. A missing InstallType value, or a
                // name Enum.Parse does not recognize, throws and also yields No.
                using (RegistryKey productSetupPropertyKey = Registry.LocalMachine.OpenSubKey(Constants.ProductSetupPropertyRegKey))
                {
                    if (productSetupPropertyKey == null)
                        Program.Logger.Info(string.Format("Registry key {0} is not exist.", Constants.ProductSetupPropertyRegKey));
                    else
                    {
                        string instalType = productSetupPropertyKey.GetValue("InstallType").ToString();
                        result = (Constants.InstallType)Enum.Parse(typeof(Constants.InstallType), instalType);
            }
                }
            }
            catch
            {
                Program.Logger.Warn(string.Format("Can't open registry key {0}.", Constants.ProductRegKey));
            }
            Program.Logger.Info(string.Format("Get product install type from {0}. Return value: {1}", Constants.ProductSetupPropertyRegKey, result.ToString()));
            return result;
        }

        public static string GetInstalledLanguage()
        {
            // Remains null when the key or the Language value is missing.
            string result = null;
            try
            {
                using (RegistryKey productSetupPropertyKey = Registry.LocalMachine.OpenSubKey(Constants.ProductSetupPropertyRegKey))
                {
                    if (productSetupPropertyKey == null)
                        Program.Logger.Info(string.Format("Registry key {0} is not exist.", Constants.ProductSetupPropertyRegKey));
                    else
                    {
                        result = productSetupPropertyKey.GetValue("Language").ToString();
            }
                }
            }
            catch
            {
                Program.Logger.Warn(string.Format("Can't open registry key {0}.", Constants.ProductRegKey));
            }
            Program.Logger.Info(string.Format("Get product install language from {0}. Return value: {1}", Constants.ProductSetupPropertyRegKey, result));
            return result;
        }
        
        public static string GetInstalledVersion()
        {
            // Empty when the uninstall entry or its DisplayVersion is missing; IsInstalled reads
            // empty as not found by this route.
            string result = "";
            try
            {
                using (RegistryKey productUninstall = Registry.LocalMachine.OpenSubKey(Constants.ProductUninstallRegKey))
                {
                    if (productUninstall == null)
                        Program.Logger.Info(string.Format("Registry key {0} was not found.", Constants.ProductUninstallRegKey));
                    else
                    {
                        result = productUninstall.GetValue("DisplayVersion").ToString();
                }
            }
            }
            catch
            {
                Program.Logger.Warn(string.Format("Can't open registry key {0}.", Constants.ProductUninstallRegKey));
            }
            return result;
        }

        public static string GetInstallationDir()
        {
            // Empty when the entry or InstallLocation is missing, in which case Launch ends up
            // with the relative path bin\Arkiv.exe.
            string result = "";
            try
            {
                using (RegistryKey productUninstall = Registry.LocalMachine.OpenSubKey(Constants.ProductUninstallRegKey))
                {
                    if (productUninstall == null)
                        Program.Logger.Info(string.Format("Registry key {0} was not found.", Constants.ProductUninstallRegKey));
                    else
                    {
                        result = productUninstall.GetValue("InstallLocation").ToString();
                }
            }
            }
            catch
            {
                Program.Logger.Warn(string.Format("Can't open registry key {0}.", Constants.ProductUninstallRegKey));
            }
            return result;
        }
        #region IPrerequisite Members

        public Constants.InstallResult Install(string path, string cmdLine)
        {
            // Both branches start the same single process. The interactive branch first sets the
            // TransformsSecure installer policy, so the language transform in the command line can
            // be applied.
            if (Program.IsSilentInstall)
            {
                return InstallFunctions.InstallSingleProcess(path, cmdLine);
            }

            // Разрешить использование преобразований (MST-файлов)
            RegistryParams.SetWinInstallerPolicy("TransformsSecure", 0);

            return InstallFunctions.InstallSingleProcess(path, cmdLine);
        }

        public string Id
        {
            get
            {
                return "BaseProduct";
            }
        }

        public string DistrPath
        {
            get
            {
                return Path.Combine(Constants.RedistExePath, "product.msi");
            }
        }

        public string InstallCommandLine
        {
            get
            {
                if (!Program.IsSilentInstall)
                {
                    return "/i" + Program.MsiBaseProduct.MsiexecCommandParams;
                }
                // Silent mode appends /quiet to the same parameters.
                return "/i" + Program.MsiBaseProduct.MsiexecCommandParams + "/quiet";
            }
        }

        public string StartExecutablePath
        {
            get
            {
                return "msiexec.exe";
            }
        }

        public string RepairCommandLine
        {
            get
            {
                // Repair runs with /quiet in every install mode.
                return "/famus" + Program.MsiBaseProduct.MsiexecCommandParams + "/quiet";
            }
        }

        public string UninstallCommandLine
        {
            get
            {
                return "/passive";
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

        public Constants.InstallResult Uninstall()
        {
            return Constants.InstallResult.Succsess;
        }

        #endregion

        /// <summary>
        /// Запускает клиентское приложение.
        /// </summary>       
        public void Launch()
        {
            // Starts InstallLocation\bin\Arkiv.exe without arguments; a start failure is logged as
            // a warning and not rethrown.
            string pathToExe = Path.Combine(Path.Combine(GetInstallationDir(), "bin"), "Arkiv.exe");
            Program.Logger.Info("Try to launch the product from " + pathToExe);
            try
            {
                Process.Start(new ProcessStartInfo(pathToExe, ""));
            }
            catch (Exception e)
            {
                Program.Logger.Warn(String.Format("Can't start client process {0}. Exception: {1}", pathToExe, e.Message));
            }

        }
    }
}
