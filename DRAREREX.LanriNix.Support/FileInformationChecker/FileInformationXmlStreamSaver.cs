/*
 * Serializes a file list to a stream that the caller owns. The sequence is copied into a List
 * first because the serializer is built for List<FileInformation>, the type the parser expects.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class FileInformationXmlStreamSaver
	{
		private readonly Stream _outputStream;

		public FileInformationXmlStreamSaver(Stream outputStream)
		{
			_outputStream = outputStream;
		}

		public void Save(IEnumerable<FileInformation> files)
		{
			List<FileInformation> filesList = new List<FileInformation>(files);
			XmlSerializer serializer = new XmlSerializer(typeof (List<FileInformation>));

			serializer.Serialize(_outputStream, filesList);
		}
	}
}
