/*
 * Removes the report and utility folders with all their contents once collection is done; the temp
 * folder itself is not deleted here.
 */
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class DeleteTempFilesOperation : AbstractOperation
    {
        public DeleteTempFilesOperation()
        {
            Description = StringResources.DeleteTempFilesOperation_Desc;
        }

        protected override bool ExecuteOperation()
        {
            // The existence checks let the operation return true when a folder was never created,
            // since Directory.Delete throws on a missing directory.
            if (Directory.Exists(Locations.ReportFolder))
            {
                Directory.Delete(Locations.ReportFolder, true);
            }

            if (Directory.Exists(Locations.UtilityFolder))
            {
                Directory.Delete(Locations.UtilityFolder, true);
            }

            return true;
        }
    }
}
