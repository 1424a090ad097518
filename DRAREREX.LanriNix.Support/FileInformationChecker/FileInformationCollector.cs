/*
 * Builds a snapshot of installed files: every file matching any mask anywhere below the given
 * folders. Files are keyed by full path in a SortedList, so CollectedFiles comes out ordered by
 * path and each file appears once.
 */
using System.Collections.Generic;
using System.IO;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class FileInformationCollector
	{
		private readonly SortedList<string, FileInformation> _files =
			new SortedList<string, FileInformation>();

		/// <summary>
		/// A missing folder throws DirectoryNotFoundException. With the list overload, folders read
		/// before it stay collected and later ones are skipped.
		/// </summary>
		public void AppendToCollection(string directory, string[] fileMasks)
		{
			if (!Directory.Exists(directory))
			{
				throw new DirectoryNotFoundException(
					string.Format(
						"[FileInformationCollector]: Directory not found: '{0}", directory));
			}

			DirectoryInfo directoryInfo = new DirectoryInfo(directory);
			foreach (var fileMask in fileMasks)
			{
				foreach (FileInfo fileInfo in directoryInfo.GetFiles(fileMask, SearchOption.AllDirectories))
				{
					// A file matched by two masks, such as *.dll and *.*, is kept once, with its
					// first entry.
					if (!_files.ContainsKey(fileInfo.FullName))
					{
						_files.Add(fileInfo.FullName, createFileInformationObject(fileInfo));
					}
				}
			}
		}

		private static FileInformation createFileInformationObject(FileInfo file)
		{
			return new FileInformation(
				file.FullName, getFileVersion(file), file.Length, file.CreationTimeUtc);
		}

		public void AppendToCollection(IEnumerable<string> directories, string[] fileMasks)
		{
			foreach (var directory in directories)
			{
				AppendToCollection(directory, fileMasks);
			}
		}

		public IEnumerable<FileInformation> CollectedFiles
		{
			get { return _files.Values; }
		}

		private static string getFileVersion(FileInfo file)
		{
			// Files without a version resource get an empty string rather than null, since
			// FileInformation.CompareTo calls Version.CompareTo.
			return System.Diagnostics.FileVersionInfo.GetVersionInfo(file.FullName).FileVersion ?? string.Empty;
		}
	}
}
