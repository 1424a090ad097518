/*
 * Starts an installer process, waits for it to exit and turns its exit code into success or
 * failure. Both methods store the code in the shared LastExitCode, set Program.BNeedReboot when
 * the installer returns the reboot code, and log the start and the finish. Any exception while
 * starting or waiting is logged and reported as failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Setup
{
    public class InstallFunctions
    {
        public static SetupOSInfo CurrentOsInfo = new SetupOSInfo();

        /// <summary>
        /// Every started process overwrites this value. A missing file in InstallPathProcess
        /// returns before the value is touched, so it then keeps the previous code.
        /// </summary>
        public static int LastExitCode = 0;

        public static Constants.InstallResult InstallSingleProcess(string path, string cmdLine)
        {
            Constants.InstallResult installRes = Constants.InstallResult.Succsess;
            Program.Logger.Info(String.Format("Start installing component {0}. Command line: {1}.", path, cmdLine));
            try
            {
                // path goes straight to Process.Start, so a bare name such as "msiexec.exe" is
                // found by the system's usual search for executables.
                ProcessStartInfo procStartInfo = new ProcessStartInfo(path, cmdLine);
                Process pr = Process.Start(procStartInfo);
                pr.WaitForExit();
                LastExitCode = pr.ExitCode;
                // Exit codes 0, 3010 and 1638 count as success here; for example, 1638 gives
                // Success, while InstallPathProcess reports it as Failure.
                if (LastExitCode != Constants.MsiReturnOk && LastExitCode != Constants.MsiReturnRebootNeed && LastExitCode != Constants.MsiAlreadyInstalled)
                    installRes = Constants.InstallResult.Failure;
                if (LastExitCode == Constants.MsiReturnRebootNeed)
                {
                    Program.BNeedReboot = true;
                    Program.Logger.Info("Set bNeedReboot to true. Program needs restart.");
                }
                pr.Close();
                Program.Logger.Info("Installation finished. Return code = " + LastExitCode);
            }
            catch (System.Exception e)
            {
                installRes = Constants.InstallResult.Failure;
                Program.Logger.Error("Installation failed. Exception: " + e.Message);
            }
            return installRes;
        }

        public static Constants.InstallResult InstallPathProcess(string path, string cmdLine)
        {
            Constants.InstallResult installRes = Constants.InstallResult.Succsess;

            Program.Logger.Info(String.Format("Start installing component {0}. Command line: {1}.", path, cmdLine));

            // A relative path is resolved from the setup folder; Path.Combine keeps an absolute
            // path unchanged.
            path = Path.Combine(Application.StartupPath, path);
            if (!File.Exists(path))
            {
                return Constants.InstallResult.Failure;
            }

            string dirPath = Path.GetDirectoryName(path) + "\\";

            try
            {
                // Only the file name is passed, with the working directory set to its folder;
                // under the default shell execute of .NET Framework, the working directory is
                // where the executable is looked up.
                ProcessStartInfo procStartInfo = new ProcessStartInfo(Path.GetFileName(path), cmdLine);
                procStartInfo.WorkingDirectory = dirPath;
                Process pr = Process.Start(procStartInfo);
                pr.WaitForExit();
                LastExitCode = pr.ExitCode;
                if (LastExitCode != Constants.MsiReturnOk && LastExitCode != Constants.MsiReturnRebootNeed)
                {
                    installRes = Constants.InstallResult.Failure;
                }
                if (LastExitCode == Constants.MsiReturnRebootNeed)
                {
                    Program.BNeedReboot = true;
                    Program.Logger.Info("Set bNeedReboot to true. Program needs restart.");
                }
                pr.Close();
                Program.Logger.Info("Installation finished. Return code = " + LastExitCode);
            }
            catch (System.Exception e)
            {
                installRes = Constants.InstallResult.Failure;
                Program.Logger.Error("Installation failed. Exception: " + e.Message);
            }
            return installRes;
        }
    } //InstallFunctions
}
