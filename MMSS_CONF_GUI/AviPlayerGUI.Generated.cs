/*
 * AVI player settings stored as XML elements; path starts empty, decode at 1 and play_option at 0.
 */
using ConfiguratorInterface;
using garvito.ngp.Common.Config;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MMSS_CONF_GUI
{
	public class AviPlayerConfig : BoostConfig
	{
		[XmlElement("path")]
		public string Path = string.Empty;

		[XmlElement("decode")]
		public int Decode = 1;

		[XmlElement("play_option")]
		public int PlayOption = 0;
	}
}
