/*
 * Compares a recorded file list with the current one and returns a diff for each expected file
 * that changed or disappeared. Files found only in the current list produce no entry.
 */
using System.Collections.Generic;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class FileInformationComparer
	{
		public static IEnumerable<IFileInformationDiff> Compare(
			IEnumerable<FileInformation> expectedFiles,
			IEnumerable<FileInformation> actualFiles)
		{
			IDictionary<string, FileInformation> actualFileDictionary =
				createActualFileDictionary(actualFiles);

			IList<IFileInformationDiff> differences = new List<IFileInformationDiff>();
			foreach (var expectedFile in expectedFiles)
			{
				FileInformation actualFile;
				// Lookup by FullPath is case-sensitive. A match that differs in version, size or
				// creation time becomes a changed diff.
				if (actualFileDictionary.TryGetValue(expectedFile.FullPath, out actualFile))
				{
					if (!actualFile.Equals(expectedFile))
					{
						differences.Add(
							new FileInformationChangedDiff(expectedFile, actualFile));
					}
				}
				else
				{
					differences.Add(new FileInformationRemovedDiff(expectedFile));
				}
			}

			return differences;
		}

		private static IDictionary<string,
			FileInformation> createActualFileDictionary(IEnumerable<FileInformation> actualFiles)
		{
			IDictionary<string, FileInformation> actualFileDictionary =
				new Dictionary<string, FileInformation>();
			foreach (var actualFile in actualFiles)
			{
				// Assigning through the indexer lets a later entry with the same path replace an
				// earlier one instead of throwing.
				actualFileDictionary[actualFile.FullPath] = actualFile;
			}
			return actualFileDictionary;
		}
	}
}
