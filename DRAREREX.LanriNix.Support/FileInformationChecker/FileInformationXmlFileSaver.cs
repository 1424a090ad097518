/*
 * Writes a file list as XML to the named file, creating or overwriting it.
 */
using System.Collections.Generic;
using System.IO;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class FileInformationXmlFileSaver
	{
		private readonly string _outputXmlFileName;

		public FileInformationXmlFileSaver(string outputXmlFileName)
		{
			_outputXmlFileName = outputXmlFileName;
		}

		public void Save(IEnumerable<FileInformation> files)
		{
			// The serializer writes straight to the writer's BaseStream, and disposing the
			// StreamWriter closes the file.
			using (StreamWriter outputStreamWriter = new StreamWriter(_outputXmlFileName))
			{
				FileInformationXmlStreamSaver saver = new FileInformationXmlStreamSaver(outputStreamWriter.BaseStream);
				saver.Save(files);
			}
		}
	}
}
