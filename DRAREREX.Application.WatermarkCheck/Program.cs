/*
 * Starts the watermark checker: sets up logging, hooks handlers that log unhandled exceptions,
 * registers the configuration and applies its culture to the GUI thread, then runs the main window
 * until it closes. Logging is configured first so every later step can log. The configuration must
 * be registered before initializeThreadLocalization, which reads it back from the service locator.
 */
namespace DRAREREX.Application.WatermarkCheck
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using DRAREREX.Framework.BaseUtils;
    using DRAREREX.Framework.BaseUtils.Logging;
    using DRAREREX.Framework.UI.Utility;
    using DRAREREX.Framework.Utility.DependencyInjector;
    using DRAREREX.Framework.Utility.Logging;

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Log.ConfigureWithLogger(Log4NetLogger.Instace);
            Log.Info("==================================================");
            Log.Info("[Program]: Watermark checker started");

            // Once Application.ThreadException has a handler, Windows Forms passes UI-thread
            // exceptions to it instead of showing its default error dialog, so the window stays
            // open after logging.
            subscribeToProcessingUnhandledExceptions();

            ServiceLocator.RegisterInstance(new ConfigurationStorage(false));
            initializeThreadLocalization();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());

            Log.Info("[Program]: Watermark checker exited");
            Log.Info("==================================================");
        }

        /// <summary>
        /// Автоматическое перехватывание необработанных исключений.
        /// </summary>
        private static void subscribeToProcessingUnhandledExceptions()
        {
            Application.ThreadException += application_OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += currentDomain_OnUnhandledException;
        }

        private static void application_OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Log.Fatal(e.Exception, "[UnhandledExceptionHook]: Thread exception occurred.");
        }

        private static void currentDomain_OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object; anything thrown that is not an Exception is
            // skipped and not logged.
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
                Log.Fatal(ex, "[UnhandledExceptionHook]: Unhandled exception occurred (IsTerminating = {0})",
                    e.IsTerminating);
        } 

        /// <summary>Синхронизирует локализацию текущей нити (GUI) из конфигурационного файла.</summary>
        private static void initializeThreadLocalization()
        {
            try
            {
                var configuration = ServiceLocator.GetInstance<ConfigurationStorage>();
                LocalizationManager.InitThreadLocalization(configuration.CultureName, configuration.CalendarType);
            }
            catch (ArgumentException e)
            {
                // Only ArgumentException is caught here; other exception types propagate out of
                // Main before the window is shown.
                Guard.RegisterException(e, "[Program]: Initialization of specific culture was unsuccessful.");
            }
        }
    }
}
