/*
 * Extracts the chipset tool that matches the system's bitness from the packed tools file. It runs
 * the tool from the report folder with cpu_info there as the -html target, then deletes the
 * extracted program. The step's result is StartEx's result, or false when the archiver or the
 * tools file is missing.
 */
using System.Diagnostics;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CollectChipsetInfoOperation : AbstractOperation
    {
        const string PROCESS_PARAMS = "-html={0}";
        const string CPUZ_X32_PROCESS_NAME = "cpuz_x32.exe";
        const string CPUZ_X64_PROCESS_NAME = "cpuz_x64.exe";

        public CollectChipsetInfoOperation()
        {
            Description = StringResources.CollectChipsetInfoOperation_Desc;
        }

        protected override bool ExecuteOperation()
        {
            var isProcessExecuted = false;
            // A 64-bit Windows gets the x64 build, even when this process itself runs as 32-bit.
            var processName = System.Environment.Is64BitOperatingSystem ? CPUZ_X64_PROCESS_NAME : CPUZ_X32_PROCESS_NAME;
            var fullFileName = Path.Combine(Locations.UtilityFolder, processName);
            if (CreateFileFromResource(fullFileName))
            {
                var processStartInfo = new ProcessStartInfo
                {
                    WorkingDirectory = Locations.ReportFolder,
                    Arguments = string.Format(PROCESS_PARAMS, "\"" + Path.Combine(Locations.ReportFolder, "cpu_info") + "\""),
                    FileName = fullFileName
                };
                using (CurrentProcess = new ProcessEx(processStartInfo))
                    isProcessExecuted = CurrentProcess.StartEx(Settings.PROCESS_EXECUTION_TIMEOUT);

                // The extracted program is deleted whatever StartEx returned, leaving only the
                // report output behind.
                if (File.Exists(fullFileName))
                    File.Delete(fullFileName);
            }
            return isProcessExecuted;
        }
    }
}
