/*
 * Holds four integers, zero by default, serialized under an XML configuration root.
 */
using System.Xml.Serialization;

namespace VMDA_UI
{
	[XmlRoot("configuration")]
	public class LayoutConfig
	{
		public int x = 0;
		public int y = 0;
		public int w = 0;
		public int h = 0;

		public LayoutConfig()
		{
		}
	}
}
