/*
 * Defines the XML-serialized settings for an audio encoder, and a factory tagged with the object
 * type name AudioEncoder that builds an AudioEncoderGUI for a given manager and uid.
 */
using ConfiguratorInterface;
using garvito.ngp.Common.Config;
using System.Windows.Forms;
using System.Xml.Serialization;
using garvito.ngp.Component.Encoder;
using garvito.ngp.Common.Net;
using garvito.ngp.Component;


namespace MMSS_CONF_GUI
{
    public class AudioEncoderConfig : BoostConfig
    {
        [XmlElement("endpoint_config")]
        public SourceEndpointConfig endpointConfig = new SourceEndpointConfig();
        [XmlElement("origin")]
        public string sSource = "-";
        [XmlElement("codec")]
        public string codec = "AAC";
        [XmlElement("compression")]
        public int compression = 0;
    }

    [ConfiguratorFactory(ObjectTypeName = "AudioEncoder")]
    public class AudioEncoderConfiguratorFactory : IConfiguratorFactory
    {
        /// <summary>
        /// Each call builds a new AudioEncoderGUI and passes mgr and uid to it unchanged.
        /// </summary>
        public IConfigurator CreateConfigurator(IManager mgr, string uid)
        {
            return new AudioEncoderGUI(mgr, uid);
        }
    }

};
