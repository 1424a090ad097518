/*
 * Declares two XML root types, both named configuration: one with a single user element, and one
 * whose objects element is serialized through ConfigDictionary.
 */
using System.Xml.Serialization;

namespace LAYOUT_CONFIGURATOR
{
    [System.Xml.Serialization.XmlRoot("configuration")]
    public class LayoutUserConfig
    {
        [XmlElement("user")]
        public string user;
    }

    [System.Xml.Serialization.XmlRoot("configuration")]
    public class LayoutConfig
    {
        [XmlElement("objects")]
        public ConfigDictionary configDictionary;

        public LayoutConfig()
        {
            configDictionary = new ConfigDictionary();
        }
    }
}
