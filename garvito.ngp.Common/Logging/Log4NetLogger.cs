/*
 * Sets up log4net once per process and routes the application's log calls through a single chosen
 * log4net logger. The constructor configures the repository first, from an XML file beside the
 * executable or, failing that, with a built-in console and rolling-file setup. It then picks which
 * logger to use. The level and path properties read back from that repository and its appenders.
 * Shutdown closes the whole log4net repository, not just this instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common.Logging
{
    public class Log4NetLogger : ILogger
    {
        /// <summary>
        /// Name of the logger to prefer when it already exists among the configured loggers.
        /// </summary>
        private const string OBVETIX_NEXT_LOGGER_NAME = "DRAREREX";
        private const string DEFAULT_LOGGER_NAME = "NGP";
        private const string DEFAULT_LOG_LEVEL = "ERROR";
        private const string DEFAULT_CONFIG_FILE = "ngp.log4net.xml";

        /// <summary>
        /// %property{processid} resolves to the value that configureLogger stores in the global
        /// context.
        /// </summary>
        private const string DEFAULT_PATTERN = "~#[%property{processid}:%t]; %d{yyyy-MM-dd}; %d{HH:mm:ss:fff}; %p; %logger; %m%n";

        #region Fields

        private readonly ILog _logger;

        #endregion

        public Log4NetLogger()
        {
            // Must run before GetCurrentLoggers so that loggers declared by the XML config already
            // exist.
            configureLogger();

            var loggers = LogManager.GetCurrentLoggers();
            // Prefers the logger with the constant name, then the first existing logger, then a
            // new logger named "NGP" when none exist.
            _logger = loggers.Cast<LogImpl>().FirstOrDefault(logger => logger.Logger.Name == OBVETIX_NEXT_LOGGER_NAME);
            if (_logger != null)
                return;

            if (loggers.Any())
                _logger = loggers.First();
            else
                _logger = LogManager.GetLogger(DEFAULT_LOGGER_NAME);
        }

        #region ILogger implementation

        public string ConfigFileName => DEFAULT_CONFIG_FILE;

        public void Shutdown()
        {
            LogManager.Shutdown();
        }

        public string CurrentLogLevel
        {
            get
            {
                // Reports the hierarchy root level, not this logger's own level, and falls back to
                // "ERROR" when the logger is not a hierarchy Logger.
                var logger = _logger.Logger as Logger;
                if (logger == null)
                    return DEFAULT_LOG_LEVEL;

                return logger.Hierarchy.Root.Level.ToString();
            }
        }

        public Level LogLevel
        {
            get
            {
                var logger = _logger.Logger as Logger;
                if (logger == null)
                    return Level.Error;

                // EffectiveLevel walks up to the nearest ancestor with a level set, so this can
                // differ from CurrentLogLevel when this logger has its own level.
                return logger.EffectiveLevel;
            }
        }

        public string CurrentLogPath
        {
            get
            {
                var appenders = LogManager.GetRepository().GetAppenders();
                // Only the first rolling file appender counts; with none, the per-user local
                // application data folder is returned.
                var fileAppender = appenders.OfType<RollingFileAppender>().FirstOrDefault();
                if (fileAppender != null)
                {
                    var fileInfo = new FileInfo(fileAppender.File);
                    return fileInfo.DirectoryName;
                }

                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
        }

        public void Trace(string logEntry)
        {
            // ILog has no Trace method, so the call goes through the underlying logger with
            // Level.Trace, passing this type as the boundary for caller location.
            _logger.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, Level.Trace, logEntry, null );
        }

        public void Debug(string logEntry)
        {
            _logger.Debug(logEntry);
        }

        public void Debug(Exception t, string logEntry)
        {
            _logger.Debug(logEntry, t);
        }

        public void Info(string logEntry)
        {
            _logger.Info(logEntry);
        }

        public void Info(Exception t, string logEntry)
        {
            _logger.Info(logEntry, t);
        }

        public void Warn(string logEntry)
        {
            _logger.Warn(logEntry);
        }

        public void Warn(Exception t, string logEntry)
        {
            _logger.Warn(logEntry, t);
        }

        public void Error(string logEntry)
        {
            _logger.Error(logEntry);
        }

        public void Error(Exception t, string logEntry)
        {
            _logger.Error(logEntry, t);
        }

        public void Fatal(string logEntry)
        {
            _logger.Fatal(logEntry);
        }

        public void Fatal(Exception t, string logEntry)
        {
            _logger.Fatal(logEntry, t);
        }

        #endregion

        #region Private methods

        private void initDefaultLogger(Hierarchy hierarchy,string logFileName)
        {
            // The built-in setup passes everything from Trace upward to both appenders.
            var logLevel = Level.Trace;

            var consoleAppender = new ConsoleAppender
            {
                Layout = new PatternLayout(DEFAULT_PATTERN),
                Threshold = logLevel
            };
            consoleAppender.ActivateOptions();
            hierarchy.Root.AddAppender(consoleAppender);

            // Rolls by size into at most 10 backups of 10 MB each; MinimalLock opens the file only
            // for each write so other processes can also write to it.
            var roller = new RollingFileAppender
            {
                Layout = new PatternLayout(DEFAULT_PATTERN),
                File = Path.Combine(Environment.CurrentDirectory, logFileName),
                AppendToFile = true,
                StaticLogFileName = true,
                MaxFileSize = 10 * 1024 * 1024,//MB
                MaxSizeRollBackups = 10,
                CountDirection = -1,
                Threshold = logLevel,                    
                #pragma warning disable 612
                RollingStyle = RollingFileAppender.RollingMode.Size,
                #pragma warning restore 612
                LockingModel = new FileAppender.MinimalLock()
            };            
            roller.ActivateOptions();
            hierarchy.Root.AddAppender(roller);
            // Marking the hierarchy configured makes later constructors return early from
            // configureLogger.
            hierarchy.Configured = true;
            hierarchy.Threshold = hierarchy.Root.Level = logLevel;
        }

        private string getDefaultLogFileName()
        {
            // For example, a domain named "App.exe" gives "App.log".
            return Path.ChangeExtension(AppDomain.CurrentDomain.FriendlyName, ".log");
        }

        private void configureLogger()
        {
            var hierarchy = LogManager.GetRepository() as Hierarchy;
            // Only the first instance configures; a non-Hierarchy repository is left as it is.
            if (hierarchy == null || hierarchy.Configured)
                return;

            var logFileName = getDefaultLogFileName();
            // Set before reading the XML so the config and the patterns can use
            // %property{processid} and %property{logfile}.
            log4net.GlobalContext.Properties["processid"] = Process.GetCurrentProcess().Id;
            log4net.GlobalContext.Properties["logfile"] = logFileName;

            // The config file is looked up in the Windows Forms executable's folder.
            var curPathFileInfo = new FileInfo(System.Windows.Forms.Application.ExecutablePath);
            if (curPathFileInfo.DirectoryName != null)
            {
                var cfgPath = Path.Combine(curPathFileInfo.DirectoryName, ConfigFileName);
                XmlConfigurator.Configure(new FileInfo(cfgPath));
            }

            // если не сконфигурировано (не найден указанный конфиг/не умеем его найти) устанавливаем дефолтный конфиг

            if (!hierarchy.Configured)
                initDefaultLogger(hierarchy, logFileName);
        }

        #endregion


    }
}
