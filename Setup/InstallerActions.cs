/*
 * Runs the non-interactive flows: silent install, silent repair and product uninstall. Install and
 * repair rebuild Program's working table, mark components in it and hand it to install or repair.
 * Uninstall instead appends MSI properties to the shared command line and runs the registered
 * uninstall command through msiexec.
 */
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Setup.Prerequisites;

namespace Setup
{
    class InstallerActions
    {
        /// <summary>
        /// Silent install behaviour
        /// </summary>
        public static void SilentInstall()
        {
            Program.InitWorkingTable();
            // The add list is applied before the remove list.
            Program.MainWorkingTable.SetIsToInstall(Program.CurrentAddComponents, true);
            Program.MainWorkingTable.SetIsToInstall(Program.CurrentRemoveComponents, false);
            Program.MainWorkingTable.InstallComponents(null);

            // A requested restart prompt takes precedence: the dialog is shown and the method
            // returns, so neither the automatic reboot nor the product launch runs.
            if (Program.CmdParams.PromptRestart && Program.BNeedReboot)
            {
                SetupHelpClass.ShowRestartDialog("");
                return;
            }
            // Without a prompt, a needed reboot happens unless /norestart was given.
            if(Program.BNeedReboot && !Program.CmdParams.NoRestart)
            {
                SetupHelpClass.RebootSystem();
            }
            
            if (Program.CmdParams.LaunchProduct)
            {
                new BaseProduct().Launch();
            }
        }

        /// <summary>
        /// Repair behavior
        /// </summary>
        public static void SilentRepair()
        {
            Program.InitWorkingTable();
            Program.MainWorkingTable.SetIsToInstallById(Program.MsiBaseProduct.Id, true, true);
            // The x86 driver pack is marked on every platform; on amd64 the x64 pack is marked as
            // well.
            Program.MainWorkingTable.SetIsToInstallById(Program.IpDriverPackX86.Id, true, true);
            if (Program.CurrentPlatform == SetupOSInfo.Platform.amd64)
            {
                Program.MainWorkingTable.SetIsToInstallById(Program.IpDriverPackX64.Id, true, true);
            }
            Program.MainWorkingTable.RepairComponents(null);
        }
    
        internal static void UninstallProduct()
        {
            // These lines append to Program.CurrentInstallCommandLine, so whatever it already held
            // stays at the front.
            if (!Program.IsToRemoveAll)
            {
                Program.CurrentInstallCommandLine += @" REMOVEALL=""no""";
            }
            else
            {
                Program.CurrentInstallCommandLine += @" REMOVEALL=""yes""";
            }
            // /quiet shows no UI and /passive only a progress bar; /norestart keeps msiexec from
            // rebooting on its own.
            if (Program.IsSilentInstall)
            {
                Program.CurrentInstallCommandLine += @" REMOVE=""ALL"" /quiet /norestart ";
            }
            else
            {
                Program.CurrentInstallCommandLine += @" REMOVE=""ALL"" /passive /norestart ";
            }

            try
            {
                string uninstallString;
                using (RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(Constants.ProductUninstallRegKey))
                {
                    uninstallString = uninstallKey.GetValue("UninstallString").ToString();
                }
                if (!string.IsNullOrEmpty(uninstallString))
                {
                    string uninstallProcessName = "msiexec.exe";
                    // TrimStart drops any leading run of characters from the set in "msiexec.exe "
                    // (in either case), not the exact prefix; for example, "msiexec.exe /X{id}"
                    // becomes "/X{id}".
                    string pathForUninstall = uninstallString.TrimStart((uninstallProcessName + uninstallProcessName.ToUpperInvariant() + " ").ToCharArray());
                    InstallFunctions.InstallSingleProcess(
                        uninstallProcessName, pathForUninstall + " " + Program.CurrentInstallCommandLine);
                }
            }
            catch (System.Exception e)
            {
                Program.Logger.Warn(e.Message);
            }
        }
    } //InstallerActions
}
