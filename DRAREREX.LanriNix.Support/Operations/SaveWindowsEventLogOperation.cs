/*
 * Exports the System and Application event logs, and Security when allowed, as .evt files by
 * running psloglist.exe with -g once per log. The utility is first written to the utility folder
 * from resources and is deleted at the end. A failure in one export is logged and the next export
 * is still tried, while cancellation is checked between exports.
 */
using System;
using System.Diagnostics;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.Logging;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
	public class SaveWindowsEventLogOperation : AbstractOperation
	{
		private const string WINDOWS_SYSTEM_EVENT_LOG_BACKUP_FILE_NAME = "WindowsSystemEventLog.dmp";
		private const int MAX_SAVING_LOG_EVENTS_COUNT = 10000;

		private bool _allowSecurityLogCollection;

		public SaveWindowsEventLogOperation(bool allowSecurityLogCollection)
		{
			_allowSecurityLogCollection = allowSecurityLogCollection;
			Description = StringResources.SaveWindowsEventLogOperation_Desc;
		}


		protected override bool ExecuteOperation()
		{
			string exeFilename = Path.Combine(Locations.UtilityFolder, "psloglist.exe");

			// If the utility cannot be created, the step ends as successful with nothing exported.
			if (!CreateFileFromResource(exeFilename))
			{
				return true;
			}
			bool isSuccessful = true;
			//пытаемся сохранить журнал System
			executeOperation(exeFilename, @"-g  System.evt System");

			if (Canceled)
			{
				deleteUtility(exeFilename);
				return false;
			}
			//пытаемся сохранить журнал Application
			executeOperation(exeFilename, @"-g  Appevent.evt Application");

			if (Canceled)
			{
				deleteUtility(exeFilename);
				return false;
			}

			//пытаемся сохранить журнал Security
			if (_allowSecurityLogCollection)
			{
				executeOperation(exeFilename, @"-g Security.evt Security");
			}

			deleteUtility(exeFilename);

			// isSuccessful is never changed, so apart from cancellation the step reports success.
			return isSuccessful;
		}

		private void deleteUtility(string exeFilename)
		{
			try
			{
				File.Delete(exeFilename);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "[SaveWindowsEventLogOperation]File can not delete.");
			}
		}

		private void executeOperation(string filename, string arguments)
		{
			try
			{
				// The working directory is the report folder, so the relative .evt names in the
				// arguments are written there.
				var processStartInfo = new ProcessStartInfo()
				{
					WorkingDirectory = Locations.ReportFolder,
					Arguments = arguments,
					FileName  = filename
				};

				using (CurrentProcess = new ProcessEx(processStartInfo))
				{
					CurrentProcess.StartEx(Settings.PROCESS_EXECUTION_LONG_TIMEOUT);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "[SaveWindowsEventLogOperation] Can't save journal with parameter - '{0};", arguments);
			}
		}
	}
}
