using System;
using System.Text.RegularExpressions;

namespace DRAREREX.Framework.BaseUtils
{
    /// <summary>The log levels of the infrastructure servers, as their --debug-level option names them.</summary>
    public enum ELogLevel
    {
        OFF,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        TRACE,
        ALL
    }

    /// <summary>How a log rolls over: backups kept and file size.</summary>
    public class LogRollingSettings
    {
        public int MaxSizeRollBackups { get; }
        public int MaxFileSize { get; }

        public LogRollingSettings(int maxSizeRollBackups, int maxFileSize)
        {
            MaxSizeRollBackups = maxSizeRollBackups;
            MaxFileSize = maxFileSize;
        }

        /// <summary>For a log whose configuration holds no rolling settings.</summary>
        public static LogRollingSettings Dummy => new LogRollingSettings(0, 0);
    }

    /// <summary>Reads and changes the log configuration of an infrastructure server, wherever it is kept.</summary>
    public abstract class InfraLogConfigurator
    {
        private const string LEVEL_OPTION = "--debug-level=";
        private static readonly Regex _levelOption = new Regex(LEVEL_OPTION + @"(\S*)");

        protected readonly string _configFilePath;

        protected InfraLogConfigurator(string configFilePath)
        {
            _configFilePath = configFilePath;
        }

        public string ConfigFilePath => _configFilePath;

        public ELogLevel ReadLogLevel() { return DoReadLogLevel(); }
        public void SetLogLevel(ELogLevel logLevel) { DoSetLogLevel(logLevel); }
        public LogRollingSettings GetRollingSettings() { return DoGetRollingSettings(); }

        protected abstract ELogLevel DoReadLogLevel();
        protected abstract void DoSetLogLevel(ELogLevel logLevel);
        protected abstract LogRollingSettings DoGetRollingSettings();
        protected abstract void DoSetMaxSizeRollBackups(int maxSizeRollBackups);
        protected abstract void DoSetMaxFileSize(int maxFileSize);

        /// <summary>The level in a server's options (--debug-level=LEVEL, any case); INFO when they name none, as setup does.</summary>
        protected static ELogLevel GetLogLevelFromString(string serviceOpts)
        {
            var match = _levelOption.Match(serviceOpts);
            return match.Success ? (ELogLevel)Enum.Parse(typeof(ELogLevel), match.Groups[1].Value, true) : ELogLevel.INFO;
        }

        /// <summary>The options with their --debug-level set to the level; options without one stay as they are.</summary>
        protected static string ChangeLogLevelIfItPresentInString(string serviceOpts, ELogLevel logLevel)
        {
            return _levelOption.Replace(serviceOpts, LEVEL_OPTION + logLevel);
        }
    }
}
