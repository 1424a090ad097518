/*
 * Writes the text from DrivesReport.GetReport to drives_defrag_info.txt in the report folder,
 * replacing any earlier file, and returns true once it is written.
 */
using System;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CollectDiskInfoOperation : AbstractOperation
    {
        public CollectDiskInfoOperation()
        {
            Description = StringResources.CollectDefragInfoOperation_Desc;
        }

        protected override bool ExecuteOperation()
        {
            var fileName = Path.Combine(Locations.ReportFolder, "drives_defrag_info.txt");
            // Exceptions are caught here, so they never reach Execute. Even an
            // UnauthorizedAccessException gives false with this step's own warning, rather than
            // the base class's success.
            try
            {
                using (var streamWriter = new StreamWriter(fileName, false) { AutoFlush = true })
                {
                    streamWriter.WriteLine(DrivesReport.GetReport());
                    streamWriter.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "[CollectDiskInfoOperation] Can not collect info about drives.");
            }
            return false;
        }
    }
}
