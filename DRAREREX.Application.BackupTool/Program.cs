using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.Common;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls.BackupTool;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Contracts;
using DRAREREX.Framework.Utility.DependencyInjector;
using DRAREREX.Framework.Utility.Logging;

namespace DRAREREX.Application.BackupTool
{
	/// <summary>
	/// The backup tool's start (054's tray menu runs BackupTool.exe): the user's settings and language, the wizard
	/// window (registered for the progress window and the message boxes), the list of servers (a discovery started
	/// at once), and the wizard from its login state; on exit the facade left signed in is disposed.
	/// </summary>
	public static class Program
	{
		[STAThread]
		private static void Main()
		{
			Log.ConfigureWithLogger(Log4NetLogger.Instace);
			Log.Info(@"==================================================");
			Log.Info(@"[Program]: Backup tool started");

			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.ThreadException += (s, e) => Log.Fatal(e.Exception, @"[UnhandledExceptionHook]: Thread exception occurred.");

			var settingStorage = AppRunInitializer.InitConfigurationStorage(false);
			AppRunInitializer.InitializeLocalization(settingStorage);
			var themeManager = AppRunInitializer.InitThemeManager(settingStorage);
			var appearanceSetter = new WinFormControlAppearanceSetter(themeManager, @"{5D1B7C3E-2A64-4F0B-9C58-0E7A1D3F6B92}");

			var view = new BackupWizardView(themeManager, @"{8C2E4A71-93D5-4B6E-A0F2-57D1E8C3B9A4}", appearanceSetter);
			ServiceLocator.RegisterInstance<IWizardView>(view);
			ServiceLocator.RegisterInstance<ISynchronizeInvoke>(view);
			ServiceLocator.RegisterInstance(TaskScheduler.FromCurrentSynchronizationContext());

			using (var hostNames = new HostNamesList())
			{
				ServiceLocator.RegisterInstance(hostNames);
				hostNames.Refresh();

				var controller = new WizardController(view, new StatesFactory(appearanceSetter).GetLoginState());
				System.Windows.Forms.Application.Run(view);

				var businessLayerFacade = ServiceLocator.GetInstanceOrDefault<IBackupBusinessLayerFacade>();
				if (businessLayerFacade != null)
				{
					ServiceLocator.UnregisterInstance(businessLayerFacade);
					businessLayerFacade.Dispose();
				}
			}

			Log.Info(@"[Program]: Backup tool exited");
			Log.Shutdown();
		}
	}
}
