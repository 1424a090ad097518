/*
 * Extracts a copy of dxdiag.exe into the utility folder and runs it from the report folder with
 * the text-report switch and the quoted path of DxDiag.txt as its arguments, then deletes the copy. The result is StartEx's result,
 * or false when the archiver or the tools file is missing.
 */
using System.Diagnostics;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CollectDxDiagInfoOperation : AbstractOperation
    {
        const string PROCESS_NAME = "dxdiag.exe";

        public CollectDxDiagInfoOperation()
        {
            Description = StringResources.CollectDxDiagInfoOperation_Desc;
        }

        protected override bool ExecuteOperation()
        {
            var isProcessExecuted = false;
            var fileName = Path.Combine(Locations.ReportFolder, "DxDiag.txt");
            var fullFileName = Path.Combine(Locations.UtilityFolder, PROCESS_NAME);
            if (CreateFileFromResource(fullFileName))
            {
                var processStartInfo = new ProcessStartInfo
                {
                    WorkingDirectory = Locations.ReportFolder,
                    Arguments = "/t \"" + fileName + "\"",
                    FileName = fullFileName
                };
                using (CurrentProcess = new ProcessEx(processStartInfo))
                    isProcessExecuted = CurrentProcess.StartEx(Settings.PROCESS_EXECUTION_TIMEOUT);

                // The copy is deleted whatever the process result was; the report file in the
                // report folder stays.
                if (File.Exists(fullFileName))
                    File.Delete(fullFileName);
            }
            return isProcessExecuted;
        }
    }
}
