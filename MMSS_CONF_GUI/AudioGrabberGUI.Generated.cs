/*
 * Audio grabber settings serialized as XML elements; field initializers stay as the defaults for
 * elements absent on load.
 */
using ConfiguratorInterface;
using garvito.ngp.Common.Config;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MMSS_CONF_GUI
{
	public class AudioGrabberConfig : BoostConfig
	{
		[XmlElement("dev_num")]
		public int DeviceNumber = 0;

		[XmlElement("channels")]
		public int Channels = 2;

		[XmlElement("volume")]
		public int Volume = 100;
	}
}
