/*
 * A string-to-string dictionary that XmlSerializer can write and read back. Each entry becomes an
 * object element holding a name element with the key and a config element with the value. WriteXml
 * and ReadXml use this same shape, so a change to one needs the same change to the other.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace LAYOUT_CONFIGURATOR
{
    // To use configuration dictionary:
    // ConfigDictionary config = new ConfigDictionary();
    // config.Add("key", "value");

    public class ConfigDictionary : Dictionary<string, string>, IXmlSerializable
    {
        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        public void ReadXml(XmlReader reader)
        {
            // An empty element has no end tag, so one Read consumes it and the dictionary gets no
            // entries.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.ReadStartElement();

            while (reader.NodeType == XmlNodeType.Element && reader.Name == "object")
            {
                // Moves past the object start tag. The key and value are then taken by position,
                // without checking their element names.
                reader.Read();

                string key = reader.ReadElementContentAsString();
                string value = reader.ReadElementContentAsString();

                reader.ReadEndElement();

                // Add throws on a duplicate key.
                this.Add(key, value);
            }

            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (string key in this.Keys)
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

        #endregion
    }
}
