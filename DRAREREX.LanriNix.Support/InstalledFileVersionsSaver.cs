/*
 * The -s option: takes a snapshot of the installed program files (path, version, size, creation
 * time of each .exe and .dll under the install folder and the add-on folders) and saves it as XML
 * beside the support tool (OriginalFileVersions.xml), where InstalledFileVersionsChecker later
 * compares the files found then with it.
 */
using System.Collections.Generic;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.Support.FileInformationChecker;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.LanriNix.Support
{
    internal class InstalledFileVersionsSaver
    {
        /// <summary>
        /// The snapshot's file; the checker reads the same one.
        /// </summary>
        public static string OriginalVersionsFilePath
        {
            get { return Path.Combine(Locations.AppPath, FileNames.ORIGINAL_VERSIONS_FILENAME); }
        }

        /// <summary>
        /// The installed files as they are now; a folder that does not exist throws.
        /// </summary>
        public static IEnumerable<FileInformation> CollectInstalledFiles()
        {
            var collector = new FileInformationCollector();
            collector.AppendToCollection(Locations.InstallPath, Settings.INSTALLED_FILE_MASK);
            collector.AppendToCollection(AddonPathObtainer.Obtain(), Settings.INSTALLED_FILE_MASK);
            return collector.CollectedFiles;
        }

        public void Save()
        {
            Log.Info("[InstalledFileVersionsSaver] Saving the installed file versions of '{0}' to '{1}'.", Locations.InstallPath, OriginalVersionsFilePath);
            new FileInformationXmlFileSaver(OriginalVersionsFilePath).Save(CollectInstalledFiles());
        }
    }
}
