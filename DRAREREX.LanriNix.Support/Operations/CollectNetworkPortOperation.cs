/*
 * Extracts portqry.exe, runs it to list local ports verbosely into ports.txt in the report folder,
 * then deletes the program. The result is StartEx's result, or false if extraction was not
 * possible.
 */
using System.Diagnostics;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CollectNetworkPortOperation : AbstractOperation
    {
        public CollectNetworkPortOperation()
        {
            Description = StringResources.CollectNetworkPortOperation_Desc;
        }

        protected override bool ExecuteOperation()
        {
            var isProcessExecuted = false;
            var fullName = Path.Combine(Locations.UtilityFolder, "portqry.exe");
            if (CreateFileFromResource(fullName))
            {
                // The program path is quoted here by hand, and the -l target is quoted inside the
                // argument string, so paths with spaces stay whole.
                var processStartInfo = new ProcessStartInfo("\"" + fullName + "\"", string.Format("-local -l \"{0}\" -v", Path.Combine(Locations.ReportFolder, "ports.txt")));
                using (CurrentProcess = new ProcessEx(processStartInfo))
                    isProcessExecuted = CurrentProcess.StartEx(Settings.PROCESS_EXECUTION_TIMEOUT);

                if (File.Exists(fullName))
                    File.Delete(fullName);
            }
            return isProcessExecuted;
        }
    }
}
