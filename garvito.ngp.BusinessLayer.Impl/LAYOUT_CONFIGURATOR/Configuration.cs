/*
 * Defines the XML shapes for layout settings. LayoutConfig, the "configuration" root, holds a
 * ConfigDictionary under "objects". The dictionary maps object names to config strings and
 * serializes each entry as an object element with a name child followed by a config child. ReadXml
 * reads the same layout that WriteXml writes.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using garvito.ngp.Common.Sponsor;
using garvito.ngp.Common;
using garvito.ngp.Common.Configuration;
using Newtonsoft.Json;

namespace LAYOUT_CONFIGURATOR
{
    public class ConfigDictionary : Dictionary<string, string>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // For an empty element such as <objects/>, the reader only moves past it and the
            // dictionary is left as it was.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.ReadStartElement();
            // The loop stops at the first node that is not an "object" element, so any other
            // element ends the reading.
            while (reader.NodeType == XmlNodeType.Element && reader.Name == "object")
            {
                reader.Read();
                // The name element must come before the config element; reading them in the other
                // order would swap key and value.
                string name = reader.ReadElementContentAsString();
                string config = reader.ReadElementContentAsString();
                reader.ReadEndElement();
                // Add throws if the same name appears twice.
                Add(name, config);
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// No wrapper element is written here, because the serializer writes the enclosing
        /// "objects" element itself.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            foreach (var key in this.Keys)
            {
                writer.WriteStartElement("object");
                writer.WriteStartElement("name");
                writer.WriteString(key);
                writer.WriteEndElement();
                writer.WriteStartElement("config");
                writer.WriteString(this[key]);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }

    [XmlRoot("user_configuration")]
    public class LayoutUserConfig
    {
        [XmlElement("user")]
        public string user;
    }

    [XmlRoot("configuration")]
    public class LayoutConfig
    {
        [XmlElement("objects")]
        public ConfigDictionary configDictionary;
        /// <summary>
        /// Creating the dictionary here means a LayoutConfig built in code is never left with a
        /// null configDictionary.
        /// </summary>
        public LayoutConfig()
        {
            configDictionary = new ConfigDictionary();
        }
    }
}
