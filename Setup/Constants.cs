/*
 * Holds the shared enums, Windows Installer exit codes, log file locations and registry paths used
 * throughout setup. Static readonly fields are set in textual order when the class is first used,
 * so fields built from TEMP_DIR must stay below it. Const fields can be referenced from anywhere.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace Setup
{
    public static class Constants
    {
        public enum InstallResult
        {
            Succsess = 0,
            Failure = 1
        }

        public enum InstallStatus
        {
            Installed = 0,
            Absent = 1,
            Oldversion = 2,
            Newerversion = 3,
            Nodistr = 4,
            Reinstall = 5,
            Noinfo = 6
        }

        public enum InstallType
        {
            Client,
            ServerClient,
            RaftServer,
            No
        }

        public enum InstallationAction
        {
            Install,
            Repair,
            Delete,
            UpgradeOldVersion,
            Help,
            No,
        }

        public enum UpgradeVersionType
        {
            None,
            Major,
            Minor,
            Build,
            Revision
        }

        /// <summary>
        /// Windows Installer exit codes. InstallSingleProcess treats all three as success, while
        /// InstallPathProcess accepts only 0 and the reboot code; the reboot code also sets
        /// Program.BNeedReboot.
        /// </summary>
        public const int MsiReturnOk = 0;
        public const int MsiReturnRebootNeed = 3010;
        public const int MsiAlreadyInstalled = 1638;

        public const string DebugLogOptions = "/Liwrmo!vepacux+";

        public const string DefaultLogOptions = "/Li";

        public const string DefaultCultureName = "en";

        public const string LanguagesFolderName = @"Languages";

        public const string ResourceName = "Redist";

        public static readonly string RedistExePath = Application.StartupPath;

        /// <summary>
        /// The TEMP variable, or the system's temp folder when it is missing.
        /// </summary>
        public static readonly string TEMP_DIR = Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath();

        public static readonly string ResourceFolderName = Path.Combine(LanguagesFolderName, "Setup");

        public static readonly string InstallLogFilePath = Path.Combine(TEMP_DIR, "Arkiv install.log");

        public static readonly string UnInstallLogFilePath = Path.Combine(TEMP_DIR, "Arkiv uninstall.log");

        public static readonly string InstallRaftLauncherLogFilePath = Path.Combine(TEMP_DIR, "Arkiv RaftLauncher install.log");

        public static readonly string MasterInstallerLog = Path.Combine(TEMP_DIR, "Arkiv setup.log");

        public const string TransformFileExtension = ".mst";

        public const string ExeName = "setup.exe";


        /// <summary>
        /// WindowsUninstallRegKey ends in a backslash, so Path.Combine simply appends the product
        /// key name. UninstallProduct reads UninstallString from this key under HKEY_LOCAL_MACHINE.
        /// </summary>
        public static readonly string ProductUninstallRegKey
            = Path.Combine(WindowsUninstallRegKey, "Arkiv");

        /// <summary>
        /// Taken from the registry helper's product key definition rather than spelled out here.
        /// </summary>
        public static readonly string ProductRegKey = DRAREREX.Framework.BaseUtils.WindowsRegistry.RegistryHelper.LANRINIX_REGKEY.SubPath;

        public static readonly
            string ProductSetupPropertyRegKey = DRAREREX.Framework.BaseUtils.WindowsRegistry.RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY.SubPath;

        public static readonly string ProductSetupRegKey
            = DRAREREX.Framework.BaseUtils.WindowsRegistry.RegistryHelper.LANRINIX_REGKEY.ChildRegKey("Setup").SubPath;

        /// <summary>
        /// Joined with a backslash, as registry paths are (Path.Combine would use '/' under Mono),
        /// giving Software\Microsoft\Windows\CurrentVersion\RunOnce.
        /// </summary>
        public static readonly string RunOnceRegKey = RunOnceParentRegKey + @"\" + RunOnceKeyName;

        public static readonly string MutexName = @"ArkivDRAREREXSetupExeRunOnce_{CD0DC218-A26C-4BD9-9313-0B8C39CD1147}";


        public const string WindowsUninstallRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        public const string PendingFileRenameOperationsRegKey
            = @"System\CurrentControlSet\Control\Session Manager\PendingFileRenameOperations";


        public const string RunOnceParentRegKey = @"Software\Microsoft\Windows\CurrentVersion";

        public const string RunOnceKeyName = "RunOnce";

        public const string WindowsPoliciesRegKey = @"SOFTWARE\Policies\Microsoft\Windows";

        public const string ProductCurrentVer = "4.0.0";
    }
}
