/*
 * Configuration type that stores hardware details as a string-to-string multimap under the
 * HardwareInfo XML element.
 */
using System.Xml.Serialization;
using garvito.ru.InfraServer;
using garvito.ngp.Common;
using garvito.ngp.Common.Config;

namespace ManagementConsole
{
	public class THardwareInfo : BoostConfig
	{
		[XmlElement("HardwareInfo")]
		public BoostMultimap<string, string> HardwareInfo = new BoostMultimap<string, string>();
	}
}
