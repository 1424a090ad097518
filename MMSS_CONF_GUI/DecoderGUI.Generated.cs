/*
 * Decoder settings stored as XML: a nested endpoint_config element and an origin string defaulting
 * to a dash.
 */
using ConfiguratorInterface;
using garvito.ngp.Common.Config;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MMSS_CONF_GUI
{
	public class DecoderConfig : BoostConfig
	{
		[XmlElement("endpoint_config")]
		public SourceEndpointConfig endpointConfig = new SourceEndpointConfig();

		[XmlElement("origin")]
		public string sSource = "-";
	}
}
