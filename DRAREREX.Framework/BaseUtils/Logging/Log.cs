using System;
using DRAREREX.Framework.Utility.Logging;

namespace DRAREREX.Framework.BaseUtils.Logging
{
    /// <summary>
    /// The programs' log: writes to the logger set by ConfigureWithLogger, by default the log4net one.
    /// </summary>
    public static class Log
    {
        private static ILogger _logger;

        private static ILogger Logger => _logger ?? (_logger = Log4NetLogger.Instace);

        public static void ConfigureWithLogger(ILogger logger)
        {
            _logger = logger;
        }

        public static void Shutdown()
        {
            Logger.Shutdown();
        }

        public static string GetCurrentLogFile()
        {
            return Logger.CurrentLogFile;
        }

        public static void Debug(string format, params object[] args) { Logger.Debug(format_(format, args)); }
        public static void Debug(Exception e, string format, params object[] args) { Logger.Debug(e, format_(format, args)); }
        public static void Info(string format, params object[] args) { Logger.Info(format_(format, args)); }
        public static void Info(Exception e, string format, params object[] args) { Logger.Info(e, format_(format, args)); }
        public static void Warn(string format, params object[] args) { Logger.Warn(format_(format, args)); }
        public static void Warn(Exception e, string format, params object[] args) { Logger.Warn(e, format_(format, args)); }
        public static void Error(string format, params object[] args) { Logger.Error(format_(format, args)); }
        public static void Error(Exception e, string format, params object[] args) { Logger.Error(e, format_(format, args)); }
        public static void Fatal(string format, params object[] args) { Logger.Fatal(format_(format, args)); }
        public static void Fatal(Exception e, string format, params object[] args) { Logger.Fatal(e, format_(format, args)); }

        // A message without arguments is taken as it is, so braces in it need no escaping.
        private static string format_(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }
    }
}
