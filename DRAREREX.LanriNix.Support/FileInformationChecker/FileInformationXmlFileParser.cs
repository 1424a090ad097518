/*
 * Reads a file list saved by FileInformationXmlFileSaver. FileMode.Open throws
 * FileNotFoundException when the file is missing.
 */
using System.Collections.Generic;
using System.IO;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class FileInformationXmlFileParser
	{
		private readonly string _inputFileName;

		public FileInformationXmlFileParser(string inputFileName)
		{
			_inputFileName = inputFileName;
		}

		public IEnumerable<FileInformation> Parse()
		{
			using (FileStream inputFileStream = new FileStream(_inputFileName, FileMode.Open, FileAccess.Read))
			{
				FileInformationXmlStreamParser parser = new FileInformationXmlStreamParser(inputFileStream);
				// Deserialize builds the whole List before the using closes the stream, so the
				// result does not depend on the open file.
				return parser.Load();
			}
		}
	}
}
