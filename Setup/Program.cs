using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils.Logging;
using Microsoft.Win32;
using Setup.Dialogs;
using Setup.LocalizationForm;
using Setup.Prerequisites;
using Setup.Prerequisites.IpDriverPack;
using Setup.Prerequisites.RaftLauncher;
using Setup.Properties;
using Setup.Theme;

namespace Setup
{
    public static class Program
    {
        /// <summary>
        /// the localizer to be used for showing current culture strings
        /// </summary>
        public static LocalizableForm FormLocalizer = new LocalizableForm("Redist", PackageStructFolders.ResourcePath);

        /// <summary>
        /// a reference to the commandline parameters
        /// </summary>
        public static CommandParams CmdParams;

        /// <summary>
        /// current command-line
        /// this argument is taken from command line "CMD" propery, registry property or parameter after file name in registry
        /// it is added to all install calls
        /// </summary>
        public static string CurrentInstallCommandLine = "";

        /// <summary>
        /// Installation type (Server-Client, Client (BestShot) or Server (BestShot).
        /// this argument is taken from command line "INSTALLTYPE" propery or in the first time only determined as Client or Server-Client, then it is stored in registry
        /// </summary>
        public static Constants.InstallType CurrentInstallType = Constants.InstallType.ServerClient;

        /// <summary>
        /// components that should be installed, despite MasterInstaller offer to install or not (Add="...")
        /// should be a list with components with id separated by space ' '
        /// </summary>
        public static string CurrentAddComponents = "";

        /// <summary>
        /// components to remove despite MasterInstaller offer or not (Remove="...")
        /// should be a list with components with id separated by space ' '
        /// </summary>
        public static string CurrentRemoveComponents = "";

        /// <summary>
        /// action to be done while installing: first time install, repair, upgrade to new program version
        /// when launched regularly by windows or with the silen install parameter, current action is "install"
        /// </summary>
        public static Constants.InstallationAction InstallationAction = Constants.InstallationAction.Install;

        /// <summary>
        /// set language for installer, it's changed when the user selects another language
        /// this prop is used in our resources manager
        /// </summary>
        public static string CurrentLanguage;

        /// <summary>
        /// set current culture for installer, it's changed when the user selects another language
        /// this prop is used in standart resources manager
        /// </summary>
        public static System.Globalization.CultureInfo CurrentCulture;

        //current OS info class
        public static SetupOSInfo CurrentOsInfo;

        //current platform - 32 or 64 bit
        public static SetupOSInfo.Platform CurrentPlatform;

        /// <summary>
        /// is our installer works silently?
        /// </summary>
        public static bool IsSilentInstall;

        /// <summary>
        /// are all components to be removed?
        /// </summary>
        public static bool IsToRemoveAll;

        /// <summary>
        /// is master installler debug mode set?
        /// </summary>
        public static bool IsDebug;

        /// <summary>
        /// if on 64 bit machine we can set run programs in 32-bit mode, so we run this setup process again from registry RunOnce.
        /// Variable is set to true when we set new launch from registry, counter work when it is false, so there're no launches more than one.
        /// </summary>
        public static bool BNeedReboot;

        //logger class
        public static LogClass Logger = new LogClass(Constants.MasterInstallerLog);

        //these classes represent information about components we can install or update
        public static IpDriverPackX86 IpDriverPackX86 = new IpDriverPackX86();
        public static IpDriverPackX64 IpDriverPackX64 = new IpDriverPackX64();
        public static DetectorPack DetectorPackX86 = new DetectorPackX86();
        public static DetectorPack DetectorPackX64 = new DetectorPackX64();
        public static BaseProduct MsiBaseProduct = new BaseProduct();
        public static AcrobatReader AcrobatReader = new AcrobatReader();
        public static VcRedist2008X86 VcRedist2008X86 = new VcRedist2008X86();
        public static VcRedist2008X64 VcRedist2008X64 = new VcRedist2008X64();
        public static VcRedist2013X86 VcRedist2013X86 = new VcRedist2013X86();
        public static VcRedist2013X64 VcRedist2013X64 = new VcRedist2013X64();
        public static VcRedist2017X86 VcRedist2017X86 = new VcRedist2017X86();
        public static VcRedist2017X64 VcRedist2017X64 = new VcRedist2017X64();
        public static GuardantX86 GuardantX86 = new GuardantX86();
        public static GuardantX64 GuardantX64 = new GuardantX64();
        public static Postgres Postgres = new Postgres();
        public static VcRedist2010 VcRedist2010 = new VcRedist2010();
        public static VcRedist2010X64 VcRedist2010X64 = new VcRedist2010X64();

        public static RaftLauncherX86 RaftLauncherX86 = new RaftLauncherX86();
        public static RaftLauncherX64 RaftLauncherX64 = new RaftLauncherX64();

        /// <summary>
        /// working table class, includes informaion about components we offer to install
        /// </summary>
        public static WorkingTable MainWorkingTable;

        /// <summary>
        /// initializes main working table, which contains all installed components
        /// </summary>
        public static void InitWorkingTable()
        {
            MainWorkingTable = new WorkingTable(CurrentInstallType, CurrentPlatform);
            MainWorkingTable.CheckIfComponentsInstalled();
        }

        /// <summary>
        /// LogOptions defines the logging output level
        /// </summary>
        public static string LogOptions
        {
            get { return IsDebug ? "/Liwrmo!vepacux+" : "/Li"; }
        }

        public static bool IsRaftEnabled
        {
            get { return CurrentInstallType == Constants.InstallType.RaftServer; }
        }

        /// <summary>
        /// entry point to master installer
        /// </summary>
        /// <param name="args">command line arguments</param>
        [STAThread]
        private static void Main(string[] args)
        {
            Log.ConfigureWithLogger(Logger);

            if (!CheckSingleRun())
            {
                SetupHelpClass.ActivateFirstInstance();
                return; // Exit the application
            }

            //working with operation system version and language information
            CurrentOsInfo = new SetupOSInfo();
            CurrentPlatform = CurrentOsInfo.CurrentPlatform;
            Logger.Info(CurrentOsInfo.Print());

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //working with command line
            CmdParams = new CommandParams(args);
            IsSilentInstall = (CmdParams.Action == Constants.InstallationAction.Install);

            // Set UI language for setup
            if (!SetLanguage())
            {
                Logger.Shutdown();
                return; // Exit the application
            }

            //check OS for components compatibility
            bool bOSInfoOk = CurrentOsInfo.CheckOSInfo();
            if (!bOSInfoOk)
            {
                if (!CmdParams.noOSCheck)
                {
                    Logger.Shutdown();
                    return; // Exit the application
                }

                CurrentInstallCommandLine += " NOOSCHECK=\"1\"";
            }

            //calling help window if param is "help"
            if (CmdParams.Action == Constants.InstallationAction.Help)
            {
                Application.Run(new HelpDialog());
                Logger.Shutdown();
                return; // Exit the application
            }

            RegistryParams.CreateRunOnce();

            IsToRemoveAll = CmdParams.IsToRemoveAll;

            // Determine if setup is in debug mode or not
            IsDebug = (CmdParams.Debug || RegistryParams.Get("DEBUG") == "1");

            // Determine current install command line
            // First, set CurrentInstallCommandLine from command line
            if (!String.IsNullOrEmpty(CmdParams.CMD))
            {
                CurrentInstallCommandLine += " " + CmdParams.CMD;
                Logger.Info("Add to CurrentInstallCommandLine CMD value from command line. CurrentInstallCommandLine = " +
                            CurrentInstallCommandLine);
            }
            else
            {
                // Second, set CurrentInstallCommandLine from registry
                CurrentInstallCommandLine += " " + RegistryParams.Get("CMD");
                Logger.Info("Add to CurrentInstallCommandLine CMD value from registry. CurrentInstallCommandLine = " +
                            CurrentInstallCommandLine);
            }

            //working with installed info
            Constants.InstallStatus installStatus = MsiBaseProduct.IsInstalled(MsiBaseProduct.DistrPath);
            bool isInstalled = (installStatus == Constants.InstallStatus.Installed);

            // Determine setup's install type
            // First, set CurrentInstallType from command line (used for silent installation)
            if (CmdParams.INSTALLTYPE != Constants.InstallType.No)
            {
                CurrentInstallType = CmdParams.INSTALLTYPE;
                CurrentInstallCommandLine += " INSTALLTYPE=\"" + CurrentInstallType + "\"";
                Logger.Info("Add to CurrentInstallCommandLine INSTALLTYPE value from command line. CurrentInstallCommandLine = " +
                            CurrentInstallCommandLine);
            }
            else
            {
                // If BestShot server is not installed, install Client-Server
                if (!isInstalled)
                    CurrentInstallType = Constants.InstallType.ServerClient;
                else
                {
                    // Second, set CurrentInstallType from installed Install Type
                    // (used for repair)
                    CurrentInstallType = BaseProduct.GetInstallType();
                }
            }

            // Determine setup's current action
            // This can be set to Install if no BestShot server installed, else it will be set
            // to Repair (Not Installed) or UpgradeNewVersion (installed)
            if (installStatus == Constants.InstallStatus.Oldversion)
            {
                InstallationAction = Constants.InstallationAction.UpgradeOldVersion;
            }
            else
            {
                InstallationAction = ((installStatus == Constants.InstallStatus.Installed) ||
                                            (installStatus == Constants.InstallStatus.Newerversion))
                                                ? Constants.InstallationAction.Repair
                                                : Constants.InstallationAction.Install;
            }

            // Determine whether to Add and/or Remove certain components
            // First, set add and remove lists from command line
            CurrentAddComponents = String.IsNullOrEmpty(CmdParams.AddList) ? RegistryParams.Get("ADD") : CmdParams.AddList;

            CurrentRemoveComponents = String.IsNullOrEmpty(CmdParams.RemoveList) ? RegistryParams.Get("REMOVE") : CmdParams.RemoveList;


            //actions for calling dieololg or installer depend on params and registry
            //silent install
            if (!isInstalled && IsSilentInstall)
            {
                RegistryParams.RemoveParamsFromRegistry();
                InstallerActions.SilentInstall();
            }
            //uninstall
            else if (isInstalled && (CmdParams.Action == Constants.InstallationAction.Delete))
            {
                InstallationAction = Constants.InstallationAction.Delete;
                InstallerActions.UninstallProduct();
            }
            //silent repair
            else if (isInstalled && (CmdParams.Action == Constants.InstallationAction.Repair))
            {
                InstallerActions.SilentRepair();
            }
            else //dialog ui
            {
                Application.Run(new ChooseLanguage());
            }

            Logger.Shutdown();
        }

        /// <summary>
        /// a simple GetString using CurrentCulture
        /// </summary>
        /// <param name="stringName">a resource string name</param>
        /// <returns>the value matching stringName in the current culture or null if there is no matching value</returns>
        public static string GetString(string stringName)
        {
            return FormLocalizer.getStrResource(stringName);
        }

        public static void Exit()
        {
            new ExitDialog(false).Show();
        }

        /// <summary>
        /// Checks if resources for selected culture present in directory.
        /// </summary>
        /// <param name="cultureName">Culture name string as 'en-US'</param>
        /// <returns>true if there is a sattelite resourse assembly for the culture name</returns>
        public static bool IsCultureFilesExist(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName)) return false;
            var cultureFilesPath = Path.Combine(PackageStructFolders.ResourcePath, cultureName);
            var pathFile = Path.Combine(cultureFilesPath, cultureName + ".mst");
            var redistmasterInstallerResources = Path.Combine(cultureFilesPath, @"Redist.resources.dll");
            return (File.Exists(pathFile)|| cultureName =="en") && File.Exists(redistmasterInstallerResources);
        }

        private static bool SetLanguage()
        {
            // If command line specifies a language, use it
            // Else, if already installed, use installed language
            // Otherwise use OS language id (default behaviour)
            string currentLanguageId = null;

            if (CmdParams.LANG != null)
            {
                currentLanguageId = CmdParams.LANG;
            }
            else
            {
                string installedLanguage = BaseProduct.GetInstalledLanguage();
                if (installedLanguage != null)
                {
                    // IETF language name "en-US" or ISO language name "en" can be used
                    // We want ISO language name
                    bool isIetf = IsCultureFilesExist(installedLanguage);
                    currentLanguageId = (isIetf ? installedLanguage :
                        System.Globalization.CultureInfo.CreateSpecificCulture(installedLanguage).TwoLetterISOLanguageName);
                }
            }

            if (!IsCultureFilesExist(currentLanguageId))
            {
                currentLanguageId = null;
            }

            if (currentLanguageId != null)
            {
                //set language from command line
                try
                {
                    CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(currentLanguageId);
                    CurrentLanguage = currentLanguageId;
                    if (IsCultureFilesExist(currentLanguageId))
                    {
                        System.Threading.Thread.CurrentThread.CurrentCulture = CurrentCulture;
                        System.Threading.Thread.CurrentThread.CurrentUICulture = CurrentCulture;
                    }
                    else
                    {
                        MessageBox.Show(
                            GetString("ErrorFindMstFiles") + PackageStructFolders.ResourcePath,
                            "Redist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                catch
                {
                    MessageBox.Show(Resources.Program_SetLanguage_Invalid_language_parameter, "Redist",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else
            {
                //set default current culture
                //Current UI culture - for detecting system culture, Windows installed language
                string currentSystemCultureTwoLetter = System.Threading.Thread.CurrentThread.CurrentUICulture.
                    TwoLetterISOLanguageName;

                string currentRegistryLanguageStringTwoLetter = "";

                if (!string.IsNullOrEmpty(currentRegistryLanguageStringTwoLetter) && IsCultureFilesExist(currentRegistryLanguageStringTwoLetter))
                {
                    CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(currentRegistryLanguageStringTwoLetter);
                    CurrentLanguage = currentRegistryLanguageStringTwoLetter;
                }
                else if (IsCultureFilesExist(currentSystemCultureTwoLetter))
                {
                    CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    CurrentLanguage = CurrentCulture.TwoLetterISOLanguageName;
                }
                else if(IsCultureFilesExist("en"))
                {
                    CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en");
                    CurrentLanguage = "en";
                    
                }
                else
                {
                    MessageBox.Show(GetString("ErrorFindMstFiles") + PackageStructFolders.ResourcePath,
                            "Redist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            return true;
        }

        private static System.Threading.Mutex _mutex;

        private static bool CheckSingleRun()
        {
            _mutex = new System.Threading.Mutex(false, Constants.MutexName);
            return _mutex.WaitOne(0, false);
        }

        private const string PendingFileRenameRegKey = @"System\CurrentControlSet\Control\Session Manager";
        private const string PendingFileRenameValue = "PendingFileRenameOperations";

        internal static bool IsRestartPending()
        {
            try
            {
                using (RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                    .OpenSubKey(PendingFileRenameRegKey, false))
                {
                    string[] pendingRenames = subKey.GetValue(PendingFileRenameValue) as string[];
                    if (pendingRenames != null && pendingRenames.Length != 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                Logger.Warn(@"Can't open registry key " + PendingFileRenameRegKey);
            }

            try
            {
                using (RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                    .OpenSubKey(Setup.Constants.RunOnceRegKey, false))
                {
                    if (subKey.GetValueNames().Length != 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                Logger.Warn(@"Can't open registry key " + Setup.Constants.RunOnceRegKey);
            }

            return false;
        }

        public static void ShowDlg()
        {
            new WaitDialog().ShowDialog();
        }

        internal static void SetRunAfterRestart()
        {
            RegistryParams.SaveAll();

            RegistryParams.SetRunOnce("setup.exe", CommandParams.Get());
            BNeedReboot = true;
        }
    }

    public class WorkingTable : InstallationTable
    {
        readonly ComponentsInfo _componentsInfoTbl;

        public WorkingTable(Constants.InstallType installType, SetupOSInfo.Platform platform) : base(installType, platform)
        {
            _componentsInfoTbl = new ComponentsInfo();

            InstallationTbl.Columns.Add("InstallStatus", typeof(Constants.InstallStatus));
            InstallationTbl.Columns.Add("InstallResult", typeof(Constants.InstallStatus));
        }

        // search for installed components and change IsToInstall flag accordingly
        public void CheckIfComponentsInstalled()
        {
            Program.Logger.Info("");
            Program.Logger.Info("START COMPONENTS SEARCH");

            foreach (DataRow row in InstallationTbl.Rows)
            {
                if (!(bool)row["IsDistributive"]) continue;

                Prerequisites.IPrerequisite component = _componentsInfoTbl.GetDataById(row["ID"].ToString());

                if (component == null) continue;

                Program.Logger.Info("Start checking " + row["ID"]);

                Constants.InstallStatus status = component.IsInstalled(component.DistrPath);

                row["InstallStatus"] = status;

                switch (status)
                {
                    case Constants.InstallStatus.Absent:
                    case Constants.InstallStatus.Noinfo:
                        break;
                    default:
                        row["IsToInstall"] = false;
                        break;
                }

                //install new version only if old or absent
                if ((status == Constants.InstallStatus.Oldversion) && (bool)row["IsToInstallIfOldVersion"])
                {
                    row["IsToInstall"] = true;
                }

                if(status == Constants.InstallStatus.Reinstall)
                {
                    row["IsToInstall"] = true;
                }

                Program.Logger.Info(row["ID"] + @": Status " + status + @" IsToInstall: " + row["IsToInstall"]);
            }

            Program.Logger.Info("STOP COMPONENTS SEARCH");
        }

        // installs each component in the working table
        // while doing so changes data in work table
        public string InstallComponents(WaitDialog dlg)
        {
            Program.Logger.Info("");
            Program.Logger.Info("START COMPONENTS INSTALL");

            string errorStrId = "";

            foreach (DataRow row in InstallationTbl.Rows)
            {
                Prerequisites.IPrerequisite component = _componentsInfoTbl.GetDataById(row["ID"].ToString());

                if (component == null || !(bool)row["IsToInstall"]) continue;


                // Set wait dialog text
                Program.Logger.Info("Start installing " + row["ID"]);

                string componentName = Program.GetString(row["ID"].ToString());
                if (String.IsNullOrEmpty(componentName))
                {
                    componentName = row["DisplayName"].ToString();
                }

                if (String.IsNullOrEmpty(componentName))
                {
                    componentName = row["ID"].ToString();
                }

                if (dlg != null)
                {
                    dlg.SetText(Program.GetString("Installing") + " " + String.Format(componentName, "Arkiv"));
                }

                // Install component
                Constants.InstallStatus installStatus = (Constants.InstallStatus) row["InstallStatus"];

                if (installStatus == Constants.InstallStatus.Reinstall)
                {
                    component.Uninstall();
                }

                Constants.InstallResult result = component.Install(component.StartExecutablePath, component.InstallCommandLine);

                row["InstallResult"] = result;

                if (result == Constants.InstallResult.Failure)
                {
                    // If component is considered 'necessary' and
                    // this is a brand new installation (not an upgrade), exit.
                    if ((bool)row["Need"] && ((installStatus == Constants.InstallStatus.Absent) ||
                                            (installStatus == Constants.InstallStatus.Oldversion)))
                    {
                        errorStrId = row["ID"].ToString();
                        Program.Logger.Error("Error installing " + row["ID"]);
                        break;
                    }
                }

                // If install failed, but component not marked as "Need", just report error and continue
                // with next component.
                if (result == Constants.InstallResult.Failure)
                {
                    Program.Logger.Error(String.Format("Error installing {0}, but will continue because this element is not marked as necessary", row["ID"]));
                }
            }

            Program.Logger.Info("STOP COMPONENTS INSTALL");

            return errorStrId;
        }

        public string RepairComponents(WaitDialog dlg)
        {
            Program.Logger.Info("");
            Program.Logger.Info("START COMPONENTS REPAIR");

            foreach (DataRow row in InstallationTbl.Rows)
            {
                Prerequisites.IPrerequisite component = _componentsInfoTbl.GetDataById(row["ID"].ToString());

                if (component == null || !(bool)row["IsToInstall"]) continue;

                string installCommandLine = "";

                Constants.InstallStatus componentInstallStatus = (Constants.InstallStatus)row["InstallStatus"];

                if (componentInstallStatus == Constants.InstallStatus.Reinstall)
                    component.Uninstall();

                if ((componentInstallStatus == Constants.InstallStatus.Absent) ||
                    (componentInstallStatus == Constants.InstallStatus.Oldversion) ||
                    (componentInstallStatus == Constants.InstallStatus.Reinstall) ||
                    (componentInstallStatus == Constants.InstallStatus.Noinfo))
                    installCommandLine = component.InstallCommandLine;
                else if (componentInstallStatus == Constants.InstallStatus.Installed)
                    installCommandLine = component.RepairCommandLine;

                Constants.InstallResult result = component.Install(component.StartExecutablePath, installCommandLine);

                row["InstallResult"] = result;
            }

            Program.Logger.Info("STOP COMPONENTS REPAIR");

            return "";
        }

        public void SetIsToInstallById(string idStr, bool isToInstall, bool setIfInstalled)
        {
            foreach (DataRow row in InstallationTbl.Rows)
            {
                if (!(string.Compare((string) row["ID"], idStr) == 0)) continue;

                if (setIfInstalled)
                {
                    row["IsToInstall"] = isToInstall;
                    break;
                }

                if (!((bool)row["IsDistributive"]) || ((Constants.InstallStatus)row["InstallStatus"]) == Constants.InstallStatus.Installed)
                    break;

                row["IsToInstall"] = isToInstall;

                break;
            }
        }

        public void SetIsToInstall(string componentIdList, bool isToInstall)
        {
            var componentIds = componentIdList.Split(' ');
            foreach (var componentId in componentIds)
            {
                SetIsToInstallById(componentId, isToInstall, false);
            }
        }

        public void GetAddRemoveList(ref string AddComponents, ref string RemoveComponents)
        {
            AddComponents = "";
            RemoveComponents = "";

            foreach (DataRow row in InstallationTbl.Rows)
            {
                if ((bool)row["IsToInstall"])
                    AddComponents += row["ID"] + " ";
                else
                    RemoveComponents += row["ID"] + " ";
            }
        }
    }
}
