/*
 * Compares the installed program files with the snapshot that -s saved (InstalledFileVersionsSaver)
 * and writes, in the report's FileVersionsChecking folder, each file changed or removed since then
 * (NotAppropriateFileVersions.txt, a line a file, empty when all match) and the snapshot itself.
 */
using System.IO;
using System.Linq;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.Support.FileInformationChecker;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.LanriNix.Support
{
    internal class InstalledFileVersionsChecker
    {
        /// <summary>
        /// False when there is no snapshot to compare with.
        /// </summary>
        public bool CheckInstalledFiles()
        {
            var originalFilePath = InstalledFileVersionsSaver.OriginalVersionsFilePath;
            if (!File.Exists(originalFilePath))
            {
                Log.Warn("[InstalledFileVersionsChecker] No snapshot of the installed files: '{0}'.", originalFilePath);
                return false;
            }

            var expectedFiles = new FileInformationXmlFileParser(originalFilePath).Parse();
            var differences = FileInformationComparer.Compare(expectedFiles, InstalledFileVersionsSaver.CollectInstalledFiles());

            File.WriteAllLines(
                Path.Combine(Locations.SupportFileVersionsCheckingFolder, FileNames.CHANGED_VERSIONS_FILENAME),
                differences.Select(difference => difference.GetFormattedDifferences()).ToArray());
            File.Copy(originalFilePath, Path.Combine(Locations.SupportFileVersionsCheckingFolder, FileNames.ORIGINAL_VERSIONS_FILENAME), true);
            return true;
        }
    }
}
