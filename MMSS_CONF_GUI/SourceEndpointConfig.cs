/*
 * Describes a source endpoint's settings as XML elements: a client limit, and a list of allowed
 * transports that each wrap one integer transport code.
 */
using System.Xml.Serialization;
using garvito.ngp.Common.Config;

namespace MMSS_CONF_GUI
{
	public class SourceEndpointConfig
	{
		[XmlElement("max_clients")]
		public int maxClients = 0;
		[XmlElement("allowed_transports")]
		public BoostVector<TransportConfig> transports = new BoostVector<TransportConfig>();
	}

	public class TransportConfig
	{
		[XmlElement("transport")]
		public int transportCode = 0;
	}
}
