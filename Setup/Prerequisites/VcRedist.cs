/*
 * The Visual C++ runtimes setup installs. Each one is found by the registry value its installer
 * writes and installed from its redistributable under Redist\vcredist. The 2008 and 2010
 * packages take the old switches; 2013 and 2017 take /install or /repair with /quiet.
 */
namespace Setup.Prerequisites
{
    public abstract class VcRedist : IPrerequisite
    {
        private readonly string _regKey;
        private readonly string _regValue;
        private readonly bool _isBundle;

        protected VcRedist(string id, string distrPath, string regKey, string regValue, SetupOSInfo.Platform platform, bool isBundle)
        {
            Id = id;
            DistrPath = distrPath;
            Platform = platform;
            _regKey = regKey;
            _regValue = regValue;
            _isBundle = isBundle;
        }

        public string Id { get; }

        public string DistrPath { get; }

        public SetupOSInfo.Platform Platform { get; }

        public string StartExecutablePath
        {
            get { return DistrPath; }
        }

        public string InstallCommandLine
        {
            get { return _isBundle ? "/install /quiet /norestart" : "/q /norestart"; }
        }

        public string RepairCommandLine
        {
            get { return _isBundle ? "/repair /quiet /norestart" : InstallCommandLine; }
        }

        public string UninstallCommandLine
        {
            get { return ""; }
        }

        public Constants.InstallStatus IsInstalled(string pathToExe)
        {
            return IsInstalledFunctions.IsInstalledByRegKey(_regKey, _regValue, pathToExe, Platform);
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

    public class VcRedist2008X86 : VcRedist
    {
        public VcRedist2008X86() : base("Redist2008_x86", @"Redist\vcredist\2008\vcredist_x86.exe",
            @"SOFTWARE\Microsoft\DevDiv\VC\Servicing\9.0\RED\1033", "Install", SetupOSInfo.Platform.x86, false) { }
    }

    public class VcRedist2008X64 : VcRedist
    {
        public VcRedist2008X64() : base("Redist2008_x64", @"Redist\vcredist\2008\vcredist_x64.exe",
            @"SOFTWARE\Microsoft\DevDiv\VC\Servicing\9.0\RED\1033", "Install", SetupOSInfo.Platform.amd64, false) { }
    }

    public class VcRedist2010 : VcRedist
    {
        public VcRedist2010() : base("Redist2010_x86", @"Redist\vcredist\2010\vcredist_x86.exe",
            @"SOFTWARE\Microsoft\VisualStudio\10.0\VC\VCRedist\x86", "Installed", SetupOSInfo.Platform.x86, false) { }
    }

    public class VcRedist2010X64 : VcRedist
    {
        public VcRedist2010X64() : base("Redist2010_x64", @"Redist\vcredist\2010\vcredist_x64.exe",
            @"SOFTWARE\Microsoft\VisualStudio\10.0\VC\VCRedist\x64", "Installed", SetupOSInfo.Platform.amd64, false) { }
    }

    public class VcRedist2013X86 : VcRedist
    {
        public VcRedist2013X86() : base("vcredist2013_x86", @"Redist\vcredist\2013\vcredist_x86.exe",
            @"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\x86", "Installed", SetupOSInfo.Platform.x86, true) { }
    }

    public class VcRedist2013X64 : VcRedist
    {
        public VcRedist2013X64() : base("vcredist2013_x64", @"Redist\vcredist\2013\vcredist_x64.exe",
            @"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\x64", "Installed", SetupOSInfo.Platform.amd64, true) { }
    }

    public class VcRedist2017X86 : VcRedist
    {
        public VcRedist2017X86() : base("vcredist2017_x86", @"Redist\vcredist\2017\VC_redist.x86.exe",
            @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x86", "Installed", SetupOSInfo.Platform.x86, true) { }
    }

    public class VcRedist2017X64 : VcRedist
    {
        public VcRedist2017X64() : base("vcredist2017_x64", @"Redist\vcredist\2017\VC_redist.x64.exe",
            @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64", "Installed", SetupOSInfo.Platform.amd64, true) { }
    }
}
