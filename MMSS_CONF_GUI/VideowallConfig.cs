/*
 * Adds an event_consumer XML setting that is empty by default.
 */
using System.Xml.Serialization;

namespace MMSS_CONF_GUI
{
    public class VideowallConfig : garvito.ngp.Common.Config.BoostConfig
    {
        [XmlElement("event_consumer")]
        public string event_consumer = "";
    }
}
