using System.Linq;
using log4net;
using log4net.Appender;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.Framework.Utility.Logging
{
    /// <summary>
    /// The log4net logger of 045 (garvito.ngp.Common.Logging), one configuration for both, as the framework's ILogger.
    /// </summary>
    public class Log4NetLogger : garvito.ngp.Common.Logging.Log4NetLogger, ILogger
    {
        public static readonly Log4NetLogger Instace = new Log4NetLogger();

        public string CurrentLogDirectory => CurrentLogPath;

        public string CurrentLogFile => LogManager.GetRepository().GetAppenders().OfType<FileAppender>().FirstOrDefault()?.File;
    }
}
