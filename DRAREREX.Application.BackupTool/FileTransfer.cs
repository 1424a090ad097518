using System.IO;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.Application.BackupTool
{
    /// <summary>
    /// Copies the programs' settings files beside a backup and back (the user's settings, config.xml, the programs'
    /// *.exe.config): a file is overwritten where it stands, and one that is not there is skipped (logged).
    /// </summary>
    public static class FileTransfer
    {
        /// <summary>Copies the file (a path) into the folder.</summary>
        public static void CopyFile(string file, string toFolder)
        {
            CopyFile(Path.GetFileName(file), Path.GetDirectoryName(Path.GetFullPath(file)), toFolder);
        }

        /// <summary>Copies the file of that name from one folder into the other.</summary>
        public static void CopyFile(string fileName, string fromFolder, string toFolder)
        {
            string source = Path.Combine(fromFolder, fileName);
            if (!File.Exists(source))
            {
                Log.Info("[FileTransfer]: {0} is not there, not copied", source);
                return;
            }
            Directory.CreateDirectory(toFolder);
            File.Copy(source, Path.Combine(toFolder, fileName), true);
        }

        /// <summary>Copies the files the mask matches (e.g. "*.exe.config") from one folder into the other.</summary>
        public static void CopyFiles(string fromFolder, string toFolder, string mask)
        {
            foreach (string file in Directory.GetFiles(fromFolder, mask))
            {
                CopyFile(Path.GetFileName(file), fromFolder, toFolder);
            }
        }
    }
}
