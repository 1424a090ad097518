/*
 * Starts the license wizard and keeps it alive until its window closes. It sets up logging,
 * registers shared services in the ServiceLocator, loads settings, localization and theme, then
 * builds the wizard view and a controller that begins at the login state. The order matters: the
 * theme manager feeds the resource manager, the appearance setter and the view, and the view must
 * exist before the UI-thread services that depend on it are registered. After the message loop
 * ends, any business-layer facade registered during the run is unregistered and disposed, and
 * logging is shut down last.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DRAREREX.Application.Common;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Services;
using DRAREREX.BusinessLayer.Contracts;
using DRAREREX.BusinessLayer.NGP;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Component;
using DRAREREX.Framework.UI.Contracts;
using DRAREREX.Framework.UI.Contracts.ThemeManagement;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.Contracts;
using DRAREREX.Framework.Utility.DependencyInjector;
using DRAREREX.Framework.Utility.Logging;
using garvito.ngp.BusinessLayer.Impl;
using AppContext = DRAREREX.Application.Common.AppContext;

namespace DRAREREX.Application.LicenseTool
{
	public static class Program
	{
		#region Methods

		[STAThread]
		private static void Main()
		{
            // Logging is configured before anything else so that every later step, including
            // failures during startup, can be logged.
            Log.ConfigureWithLogger(Log4NetLogger.Instace);

			ServiceLocator.RegisterInstance<IApplicationEnvironment>(new LicenseToolEnvironment());			

			Log.Info(@"==================================================");
			Log.Info(@"[Program]: License tool started");
			
			System.Windows.Forms.Application.EnableVisualStyles();

			// Both hooks only log. ThreadException covers exceptions escaping UI-thread event
			// handlers during the message loop, and UnhandledException covers other threads.
			subscribeToProcessingUnhandledExceptions();

			AppContext.RenameCurrentThread();

			ServiceLocator.RegisterInstance(new AsyncCommandProcessor(string.Empty));

			var settingStorage = AppRunInitializer.InitConfigurationStorage(false);

			// Process priority is raised only when the loaded settings ask for it.
			if (settingStorage.EnableHighProcessPriority)
			{
				AppContext.SetCurrentProcessHighPriority();
			}

			AppRunInitializer.InitializeLocalization(settingStorage);

			var themeManager = AppRunInitializer.InitThemeManager(settingStorage);
			AppRunInitializer.InitResourceManager(themeManager);

			var wizardAppearanceSetter = initAppearanceSetter(themeManager);
			var view = new LicenseWizardView(themeManager, @"{EE2C24FB-104D-4bbf-8AD3-B14DE21ACBEA}", wizardAppearanceSetter);
			ServiceLocator.RegisterInstance<IObjectNamingService>(new ObjectNamingService());
			ServiceLocator.RegisterInstance<ISynchronizeInvoke>(view);
			ServiceLocator.RegisterInstance<IWizardView>(view);
			// Creating the view installs the WinForms synchronization context on this thread, so
			// the scheduler captured here runs its tasks on the UI thread. It must come after the
			// view is constructed.
			ServiceLocator.RegisterInstance(TaskScheduler.FromCurrentSynchronizationContext());
			ServiceLocator.RegisterInstance<SerializationBinder>(new OldVersionDeserializationBinder());
			// The host name list stays registered for the whole wizard run and is unregistered
			// just before the using block disposes it.
			using (IDisposable initializer = new HostNamesList())
			{
				ServiceLocator.RegisterInstance(initializer as HostNamesList);

				var statesFactory = new StatesFactory(wizardAppearanceSetter);

				var controller = new WizardController(view, statesFactory.GetLoginState());

				// Blocks until the wizard view closes.
				System.Windows.Forms.Application.Run(view);

				// A facade is present only if something registered it while the wizard ran. It is
				// unregistered before disposal so no later lookup can return a disposed object.
				var businessLayerFacade = ServiceLocator.GetInstanceOrDefault<ILicenseBusinessLayerFacade>();
				if (businessLayerFacade != null)
				{
					Log.Info(@"[Program]: Disposing bussiness layer");
					ServiceLocator.UnregisterInstance(businessLayerFacade);
					businessLayerFacade.Dispose();
					Log.Info(@"[Program]: Bussiness layer disposed");
				}
				ServiceLocator.UnregisterInstance(initializer);
			}

			Log.Info(@"[Program]: License tool exited");
			Log.Info(@"==================================================");
			Log.Shutdown();
		}		

		private static void subscribeToProcessingUnhandledExceptions()
		{
			System.Windows.Forms.Application.ThreadException += application_OnThreadException;
			AppDomain.CurrentDomain.UnhandledException += currentDomain_OnUnhandledException;			
		}

		private static void application_OnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Log.Fatal(e.Exception, @"[UnhandledExceptionHook]: Thread exception occurred.");
		}

		private static void currentDomain_OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject may be something other than an Exception; such objects are not
			// logged.
			var ex = e.ExceptionObject as Exception;
			if (ex != null)
			{
				Log.Fatal(ex, @"[UnhandledExceptionHook]: Unhandled exception occurred (IsTerminating = {0})", e.IsTerminating);
			}
		}

		private static IWinFormControlAppearanceSetter initAppearanceSetter(IThemeManager themeManager)
		{
			return new WinFormControlAppearanceSetter(themeManager, @"{748B38EA-C896-4101-98BF-2137D99CE36C}");
		}
		#endregion
	}
}
