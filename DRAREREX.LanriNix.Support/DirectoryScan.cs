/*
 * Finds the files of a folder that match its masks and copies or lists them for the report.
 * GetAllFilesAndCopy puts the matching files of a folder (and its subfolders, unless told
 * otherwise) side by side in the target; CopyDirectoryWithContent keeps their subfolders under the
 * target; CollectAllFiles adds them to Files. A file matched by two masks counts once. The static
 * CopyDirectoryStructure copies a whole folder tree, every file, but for the subfolders excluded.
 * A folder that does not exist (or an empty path) gives nothing, so a product part that is not
 * installed leaves no gap in the report and no error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.LanriNix.Support
{
    public class DirectoryScan : IDisposable
    {
        private readonly List<string> _masks = new List<string>();
        private readonly List<FileInfo> _files = new List<FileInfo>();

        /// <summary>The files CollectAllFiles found.</summary>
        public List<FileInfo> Files
        {
            get { return _files; }
        }

        public void AddMask(string mask)
        {
            _masks.Add(mask);
        }

        public void CollectAllFiles(string directory, SearchOption searchOption = SearchOption.AllDirectories)
        {
            _files.AddRange(findFiles(directory, searchOption));
        }

        public void CollectAllFiles(IEnumerable<string> directories)
        {
            foreach (var directory in directories)
            {
                CollectAllFiles(directory);
            }
        }

        /// <summary>
        /// Copies the matching files into destination, side by side; a file of the same name is
        /// overwritten.
        /// </summary>
        public void GetAllFilesAndCopy(string source, string destination, SearchOption searchOption = SearchOption.AllDirectories)
        {
            foreach (var file in findFiles(source, searchOption))
            {
                Directory.CreateDirectory(destination);
                file.CopyTo(Path.Combine(destination, file.Name), true);
            }
        }

        /// <summary>
        /// Copies the matching files into destination, each under the subfolders it has in source.
        /// </summary>
        public void CopyDirectoryWithContent(string source, string destination)
        {
            foreach (var file in findFiles(source, SearchOption.AllDirectories))
            {
                var target = Path.Combine(destination, relativePath(source, file.FullName));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                file.CopyTo(target, true);
            }
        }

        /// <summary>
        /// Copies the folder tree source into destination with all its files; a file already there
        /// is kept unless overwrite. excludedDirectories name subfolders (by the end of their path,
        /// e.g. RaFT\Update) that are left out with all under them.
        /// </summary>
        public static void CopyDirectoryStructure(string source, string destination, bool overwrite = false, string[] excludedDirectories = null)
        {
            if (!exists(source))
            {
                return;
            }
            if (isExcluded(source, excludedDirectories))
            {
                Log.Debug("[DirectoryScan] '{0}' is left out.", source);
                return;
            }

            Directory.CreateDirectory(destination);
            foreach (var file in Directory.GetFiles(source))
            {
                var target = Path.Combine(destination, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, true);
                }
            }
            foreach (var directory in Directory.GetDirectories(source))
            {
                CopyDirectoryStructure(directory, Path.Combine(destination, Path.GetFileName(directory)), overwrite, excludedDirectories);
            }
        }

        public void Dispose()
        {
            _masks.Clear();
            _files.Clear();
        }

        private IEnumerable<FileInfo> findFiles(string directory, SearchOption searchOption)
        {
            if (!exists(directory))
            {
                return Enumerable.Empty<FileInfo>();
            }

            var directoryInfo = new DirectoryInfo(directory);
            return _masks
                .SelectMany(mask => directoryInfo.GetFiles(mask, searchOption))
                .GroupBy(file => file.FullName)
                .Select(group => group.First())
                .ToList();
        }

        private static bool exists(string directory)
        {
            if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
            {
                return true;
            }
            Log.Debug("[DirectoryScan] '{0}' not found.", directory);
            return false;
        }

        private static bool isExcluded(string directory, string[] excludedDirectories)
        {
            if (excludedDirectories == null)
            {
                return false;
            }
            var path = normalize(directory);
            return excludedDirectories.Any(excluded => path.EndsWith(
                Path.DirectorySeparatorChar + excluded.Replace('\\', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar),
                StringComparison.OrdinalIgnoreCase));
        }

        private static string relativePath(string directory, string file)
        {
            return normalize(file).Substring(normalize(directory).Length).TrimStart(Path.DirectorySeparatorChar);
        }

        // Backslashes as the callers write them become this machine's separator.
        private static string normalize(string path)
        {
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
