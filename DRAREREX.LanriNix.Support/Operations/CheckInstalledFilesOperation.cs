/*
 * A hidden step whose result is whatever InstalledFileVersionsChecker.CheckInstalledFiles returns;
 * unlike the other steps, it sets no Description.
 */
namespace DRAREREX.LanriNix.Support.Operations
{
    class CheckInstalledFilesOperation : AbstractOperation
    {
        public CheckInstalledFilesOperation()
        {
            IsHidden = true;
        }

        protected override bool ExecuteOperation()
        {
            return new InstalledFileVersionsChecker().CheckInstalledFiles();
        }
    }
}
