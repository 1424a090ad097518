/*
 * Base for the registry steps: ExportData runs regedit /e to write one registry key and its
 * subkeys to a .reg file in the report folder, and returns the result of StartEx.
 */
using System;
using System.Diagnostics;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using Support;

namespace DRAREREX.LanriNix.Support.Operations.ReestrOperation
{
	public abstract class AbstractRegistryOperation : AbstractOperation
	{
		protected bool ExportData(string sectionName, string fileName)
		{
			// For example, ExportData(key, "hkcu.reg") runs regedit.exe /e "<report
			// folder>\hkcu.reg" key; only the file path is quoted.
			ProcessStartInfo pi = new ProcessStartInfo(
				"regedit.exe",
				String.Format(
					"/e \"{0}\" {1}",
					Path.Combine(
						DRAREREX.LanriNix.Support.Const.
							Locations.ReportFolder, fileName),
					sectionName));

			using (CurrentProcess = new ProcessEx(pi))
			// в 7-ке ключ сам собирается 30-40сек
			{
				return CurrentProcess.
					StartEx(Settings.PROCESS_EXECUTION_TIMEOUT);
			}
		}
	}
}
