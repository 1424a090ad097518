/*
 * Fixed names of the version, file version comparison and installed program files used in a
 * support report.
 */
namespace DRAREREX.LanriNix.Support.Const
{
    internal class FileNames
    {
        public const string MODULES_VERSION_FILE = "modules_version.csv";
        public const string PRODUCT_VERSION_FILE = "product_version.txt";
        public const string ORIGINAL_VERSIONS_FILENAME = "OriginalFileVersions.xml";
        public const string CHANGED_VERSIONS_FILENAME = "NotAppropriateFileVersions.txt";
        public const string INSTALLED_PROGRAMS_FILENAME = "InstalledProgramsInformation.csv";
    }
}
