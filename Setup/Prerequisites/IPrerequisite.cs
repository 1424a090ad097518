namespace Setup.Prerequisites
{
    /// <summary>
    /// A component setup can check and install: its Id in the working table, its installer and
    /// the command lines to install, repair and remove it.
    /// </summary>
    public interface IPrerequisite
    {
        string Id { get; }

        string DistrPath { get; }

        string StartExecutablePath { get; }

        string InstallCommandLine { get; }

        string RepairCommandLine { get; }

        string UninstallCommandLine { get; }

        SetupOSInfo.Platform Platform { get; }

        Constants.InstallStatus IsInstalled(string pathToExe);

        Constants.InstallResult Install(string path, string cmdLine);

        Constants.InstallResult Uninstall();
    }
}
