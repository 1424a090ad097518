/*
 * Runs the Windows msinfo32 tool from the Common Files folder to write a system information
 * report, sysinfo.nfo, into the report folder, waiting on it through ProcessEx with a limit of
 * 600000.
 */
using System.Diagnostics;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
	public class SaveSysInfoOperation : AbstractOperation
	{
		public SaveSysInfoOperation()
		{
			Description = StringResources.SaveSysInfoOperation_Desc;
		}

		protected override bool ExecuteOperation()
		{
			ProcessStartInfo pi = new ProcessStartInfo(
				DecoratePathByQuoteIfNeeded(Path.Combine(Locations.CommonFilesDir,
					@"Microsoft Shared\MSInfo\msinfo32.exe")),
				createAtributesForMsInfo());

			using (CurrentProcess = new ProcessEx(pi))
			{
				return CurrentProcess.StartEx(Settings.PROCESS_EXECUTION_LONG_TIMEOUT);
			}
		}

		private static string createAtributesForMsInfo()
		{
			// /nfo saves the report to the given file. /categories starts from Components and
			// Resources, adds the software environment minus program groups, and adds Internet
			// settings.
			return @"/nfo " + DecoratePathByQuoteIfNeeded
					(Path.Combine(Locations.ReportFolder, "sysinfo.nfo"))
				   + @" /categories +Components+Resources+SWEnv-SWEnvProgramGroup+InternetSettings";
		}
	}
}
