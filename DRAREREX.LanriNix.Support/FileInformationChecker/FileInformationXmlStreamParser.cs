/*
 * Deserializes a List<FileInformation> from a stream that the caller owns and closes. It uses the
 * same type as FileInformationXmlStreamSaver so that it can read that class's output.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class FileInformationXmlStreamParser
	{
		private readonly Stream _inputStream;

		public FileInformationXmlStreamParser(Stream inputStream)
		{
			_inputStream = inputStream;
		}

		public IEnumerable<FileInformation> Load()
		{
			XmlSerializer serializer = new XmlSerializer(typeof (List<FileInformation>));
			return (List<FileInformation>) serializer.Deserialize(_inputStream);
		}
	}
}
