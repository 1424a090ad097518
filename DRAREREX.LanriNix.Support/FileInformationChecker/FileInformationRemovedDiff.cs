/*
 * Describes a recorded file with no current match, rendered as File removed: FileName='<full
 * path>'.
 */
using System;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class FileInformationRemovedDiff : IFileInformationDiff
	{
		private const string FILE_REMOVED_FORMAT =
			@"File removed: FileName='{0}'";

		private readonly FileInformation _removedFile;

		public FileInformationRemovedDiff(FileInformation removedFile)
		{
			_removedFile = removedFile;
		}

		public string GetFormattedDifferences()
		{
			return String.Format(FILE_REMOVED_FORMAT, _removedFile.FullPath);
		}
	}
}
