using DRAREREX.Framework.Utility.SystemMonitor;

namespace DRAREREX.Framework.Utility.Contracts
{
    /// <summary>What a program tells the framework about itself and its command line.</summary>
    public interface IApplicationEnvironment
    {
        IConnectionCmdOptions ConnectionCmdOptions { get; }
        string ApplicationName { get; }
        string ApplicationSuffix { get; }
        bool IsTrayIconSupported { get; }
        bool IsStartedWithMonitorParameter { get; }
        int StartMonitorIndex { get; }
        int RestApiPort { get; }
        int AnimationTimerInterval { get; }
        ScreenEx StartApplicationScreen { get; }
        bool IsHardwareAcceleration { get; }

        /// <summary>Prepares the program's environment; false when the program must not run.</summary>
        bool InitializeEnvironment();
    }

    /// <summary>The command-line options that say where and as whom to connect.</summary>
    public interface IConnectionCmdOptions
    {
        string Login { get; }
        string Password { get; }
        /// <summary>The server: a host name or address, with ":port" where it is not the default.</summary>
        string Server { get; }
    }
}
