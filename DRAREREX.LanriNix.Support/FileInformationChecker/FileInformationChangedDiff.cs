/*
 * Describes a file whose recorded properties differ from the current ones, rendered as one
 * tab-separated line.
 */
using System;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class FileInformationChangedDiff : IFileInformationDiff
	{
		/// <summary>
		/// For example: File changed: FileName='C:\a.dll';&lt;tab&gt; ExpectedProperties:
		/// 'CreationTimeUtc=...; Version='1.0'; Size=10';&lt;tab&gt; ActualProperties: '...'.
		/// </summary>
		private const string FILE_CHANGED_FORMAT =
			@"File changed: FileName='{0}';" + "\t" +
			@" ExpectedProperties: '{1}';" + "\t" +
			@" ActualProperties: '{2}'";

		private readonly FileInformation _expectedFile;
		private readonly FileInformation _actualFile;

		public FileInformationChangedDiff(
			FileInformation expectedFile,
			FileInformation actualFile)
		{
			_expectedFile = expectedFile;
			_actualFile = actualFile;
		}

		public string GetFormattedDifferences()
		{
			return String.Format(FILE_CHANGED_FORMAT,
				_expectedFile.FullPath,
				_expectedFile.GetFormattedProperties(),
				_actualFile.GetFormattedProperties());
		}
	}
}
