/*
 * The RAFT launcher a RaftServer install adds after the product. It counts as installed when its
 * uninstall entry has a version, and is installed quietly by msiexec with its own log file.
 */
using System.IO;
using System.Windows.Forms;

namespace Setup.Prerequisites.RaftLauncher
{
    public abstract class RaftLauncher : IPrerequisite
    {
        public abstract string Id { get; }

        public abstract SetupOSInfo.Platform Platform { get; }

        public string DistrPath
        {
            get { return @"Redist\RaftLauncher\RaftLauncher.msi"; }
        }

        public string MsiexecCommandParams
        {
            get
            {
                return " \"" + Path.Combine(Application.StartupPath, DistrPath) + "\" " + Program.LogOptions +
                       " \"" + Constants.InstallRaftLauncherLogFilePath + "\" /norestart /quiet";
            }
        }

        public string StartExecutablePath
        {
            get { return "msiexec.exe"; }
        }

        public string InstallCommandLine
        {
            get { return "/i" + MsiexecCommandParams; }
        }

        public string RepairCommandLine
        {
            get { return "/famus" + MsiexecCommandParams; }
        }

        public string UninstallCommandLine
        {
            get { return ""; }
        }

        public Constants.InstallStatus IsInstalled(string pathToExe)
        {
            return IsInstalledFunctions.IsInstalledByRegKey(Constants.WindowsUninstallRegKey + "RaftLauncher", "DisplayVersion", pathToExe, Platform);
        }

        public Constants.InstallResult Install(string path, string cmdLine)
        {
            return InstallFunctions.InstallSingleProcess(path, cmdLine);
        }

        public Constants.InstallResult Uninstall()
        {
            return InstallFunctions.InstallSingleProcess(StartExecutablePath, "/x" + MsiexecCommandParams);
        }
    }

    public class RaftLauncherX86 : RaftLauncher
    {
        public override string Id
        {
            get { return "RaftLauncher_x86"; }
        }

        public override SetupOSInfo.Platform Platform
        {
            get { return SetupOSInfo.Platform.x86; }
        }
    }

    public class RaftLauncherX64 : RaftLauncher
    {
        public override string Id
        {
            get { return "RaftLauncher_x64"; }
        }

        public override SetupOSInfo.Platform Platform
        {
            get { return SetupOSInfo.Platform.amd64; }
        }
    }
}
