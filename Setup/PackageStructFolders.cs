/*
 * Builds the paths of the resource folder and the Languages folder beside the running executable,
 * recomputing each from Application.StartupPath on every access.
 */
using System.IO;
using System.Windows.Forms;

namespace Setup
{
    class PackageStructFolders
    {
        public static string ResourcePath
        {
            get
            {
                return Path.Combine(Application.StartupPath, Constants.ResourceFolderName);
            }
        }
        public static string LanguagesPath
        {
            get
            {
                return Path.Combine(Application.StartupPath, "Languages");
            }
        }

    }
}
