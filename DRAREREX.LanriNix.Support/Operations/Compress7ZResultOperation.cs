/*
 * Packs the whole report folder, recursively and with fast compression (-mx1), into the archive at
 * the given path, using 7za from the utility folder. Success needs both a true StartEx and the
 * archive file present afterwards; otherwise the exit code is logged.
 */
using System.Diagnostics;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class Compress7ZResultOperation : AbstractOperation
    {
        readonly string _filePath;
        public Compress7ZResultOperation(string filePath)
        {
            _filePath = Guard.ArgumentNotNullOrEmpty(filePath, "filePath");
            Description = StringResources.Compress7ZResultOperation_Desc;
        }

        protected override bool ExecuteOperation()
        {
            var isProcessExecuted = false;
            // An old archive is removed first, because the a command would otherwise add to it
            // rather than build a new one.
            if (File.Exists(_filePath))
                File.Delete(_filePath);

            var fullArcherPath = Path.Combine(Locations.UtilityFolder, "7za.exe");
            // The archiver is not extracted here; without it the step returns false without
            // running anything.
            if (File.Exists(fullArcherPath))
            {
                var processStartInfo = new ProcessStartInfo(fullArcherPath, string.Format("a \"{0}\" \"{1}\" -mx1 -r", _filePath, Locations.ReportFolder));
                using (CurrentProcess = new ProcessEx(processStartInfo))
                {
                    // int.MaxValue is passed as the limit, unlike the 60000 used by the other
                    // steps.
                    isProcessExecuted = CurrentProcess.StartEx(int.MaxValue) && File.Exists(_filePath);
                    if (!isProcessExecuted)
                    {
                        Log.Error("The compressing operation was completed with result code: {0}", CurrentProcess.ProcessExitCode);
                    }
                }
            }
            return isProcessExecuted;
        }
    }
}
