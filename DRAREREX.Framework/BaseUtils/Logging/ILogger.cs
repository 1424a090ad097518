using System;

namespace DRAREREX.Framework.BaseUtils.Logging
{
    /// <summary>
    /// A log that Log writes to: the log4net one (Log4NetLogger.Instace) or a program's own (046's LogClass).
    /// </summary>
    public interface ILogger
    {
        void Debug(string logEntry);
        void Debug(Exception t, string logEntry);

        void Info(string logEntry);
        void Info(Exception t, string logEntry);

        void Warn(string logEntry);
        void Warn(Exception t, string logEntry);

        void Error(string logEntry);
        void Error(Exception t, string logEntry);

        void Fatal(string logEntry);
        void Fatal(Exception t, string logEntry);

        void Shutdown();

        string CurrentLogLevel { get; }
        string CurrentLogDirectory { get; }
        string CurrentLogFile { get; }
    }
}
