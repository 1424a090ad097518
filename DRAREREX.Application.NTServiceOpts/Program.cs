/*
 * Starts the options window for the service. It configures logging, registers a
 * ConfigurationStorage with the service locator and applies the stored culture to the current
 * thread. It then runs Form1 on the message loop until the form closes. Logging is configured
 * first so every later step, including failures, is recorded, and it is shut down last in the
 * finally block.
 */
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using DRAREREX.Framework.Utility.Logging;
using System;
using System.Windows.Forms;

namespace DRAREREX.Application.NTServiceOpts
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Log.ConfigureWithLogger(Log4NetLogger.Instace);
                Log.Info("==================================================");
                Log.Info("[Program]: NTServiceOpts started");

                // Must be registered before initializeThreadLocalization, which resolves this
                // instance to read the culture name and calendar type.
                ServiceLocator.RegisterInstance(new ConfigurationStorage(false));
                initializeThreadLocalization();

                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                System.Windows.Forms.Application.Run(new Form1());
           }
           catch (Exception ex)
           {
                Log.Error(ex, "[Program]: Unexpected error");
                // Rethrows after logging so the failure still ends the process, while the finally
                // block still logs the exit and shuts logging down.
                throw;
           }
            finally
            {
                Log.Info("[Program]: NTServiceOpts exited");
                Log.Info("==================================================");

                Log.Shutdown();
            }
        }

        private static void initializeThreadLocalization()
        {
            Log.Info("[Program]: Initialize Thread Localization");
            try
            {
                var configuration = ServiceLocator.GetInstance<ConfigurationStorage>();
                LocalizationManager.InitThreadLocalization(configuration.CultureName, configuration.CalendarType);
                LocalizationManager.ApplyDateTimeCultureFormat(StringResources.Global_DateFormat, StringResources.Global_TimeFormat, StringResources.Global_MonthDayFormat);
            }
            catch (ArgumentException e)
            {
                // Only an ArgumentException is recorded and swallowed here, so startup continues
                // and the form still opens; any other exception reaches the handler in Main.
                Guard.RegisterException(e, "[Program]: Initialization of specific culture was unsuccessful.");
                Log.Error(e, "[Program]: Initialization of specific culture was unsuccessful.");
            }
        }
    }
}
