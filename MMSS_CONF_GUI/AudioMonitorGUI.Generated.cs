/*
 * Audio monitor settings stored as XML elements; device and source default to a dash, volume to
 * 100.
 */
using ConfiguratorInterface;
using garvito.ngp.Common.Config;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MMSS_CONF_GUI
{
	public class AudioMonitorConfig : BoostConfig
	{
		[XmlElement("device")]
		public string Device = "-";

		[XmlElement("source")]
		public string sSource = "-";

		[XmlElement("volume")]
		public int Volume = 100;
	}
}
