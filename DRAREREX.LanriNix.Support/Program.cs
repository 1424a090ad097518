/*
 * Starts the support tool: sets up logging, configuration, localization and theme, then lets only
 * one instance run through a named mutex. With the single argument -s it saves installed file
 * versions without a window; otherwise it runs the wizard starting at the system-information
 * state. On exit it always releases the mutex, copies the log to the temp folder, shuts logging
 * down and deletes temp files.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;

using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.Support.Operations;
using DRAREREX.LanriNix.Support.Wizard;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.UI.Utility.Wizard;
using DRAREREX.Application.Common;
using Support;

namespace DRAREREX.LanriNix.Support
{
    internal static class Program
    {
		private const string COMMAND_LINE_ARG_FOR_INSTALLED_FILE_VERSION_SAVER = "-s";

        /// <summary>
        /// Точка входа в приложение.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Log.ConfigureWithLogger(DRAREREX.Framework.Utility.Logging.Log4NetLogger.Instace);
            var configStorage = AppRunInitializer.InitConfigurationStorage(false);
            AppRunInitializer.InitializeLocalization(configStorage);
            AppRunInitializer.InitThemeManager(configStorage);
            
            var mutex = new Mutex(false, "SUPPORT {C404FDFB-6CCE-4561-8E38-C7EC9D8F8ADE}");
            // A zero timeout tests without waiting; a second instance returns here, before the
            // try, so its finally never releases a mutex it does not own.
            if (!mutex.WaitOne(0, false))
            {
                return;
            }

		    try
		    {
		        UnhandledExceptionHook.Init();

                if (checkIfToLaunchInstalledFilesVersionSaver(args))
		        {
                    executeInstalledFilesVersionSaver();
		        }
		        else
		        {
                    System.Windows.Forms.Application.EnableVisualStyles();
                    System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                    var view = new WizardView();
                    var stateFactory = new StateFactory();
                    new WizardController(view, stateFactory.CreateSystemInformationState(null));
                    // Blocks until the wizard window closes.
                    System.Windows.Forms.Application.Run(view);
                }
		    }
			finally
			{
			    mutex.ReleaseMutex();
                copyLogFile();
                Log.Shutdown();
                new DeleteTempFilesOperation().Execute();
			}
        }

        private static bool checkIfToLaunchInstalledFilesVersionSaver(string[] args)
        {
            // Needs exactly one argument, compared case-insensitively: "-S" qualifies, "-s x" does
            // not.
            return args.Length == 1 && 
                   String.Compare(args[0], COMMAND_LINE_ARG_FOR_INSTALLED_FILE_VERSION_SAVER, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

	    private static void executeInstalledFilesVersionSaver()
        {
            new InstalledFileVersionsSaver().Save();
        }

        private static void copyLogFile()
        {
            // Errors are swallowed so the remaining cleanup in Main's finally still runs.
            try
            {
                var logFileInfo = new FileInfo(Log.GetCurrentLogFile());
                if(logFileInfo.Exists)
                {
                    // Overwrites any earlier copy of the same name.
                    File.Copy(logFileInfo.FullName, System.IO.Path.Combine(Locations.TempFolder, logFileInfo.Name), true);
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }
    }
}
