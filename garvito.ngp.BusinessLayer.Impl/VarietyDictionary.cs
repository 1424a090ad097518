/*
 * Dictionary that serializes to XML as a count, a version string, then one item element per entry.
 * The key is written by a cached XmlSerializer under the root name first. The value is written
 * inside a second element by a TAdapter, which also decides value equality in Equals. TAdapter is
 * created with Activator and cast to IValueXmlAdapter, so it needs a public parameterless
 * constructor, and a wrong type only fails at run time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class VarietyDictionary<TKey, TValue, TAdapter> : Dictionary<TKey, TValue>,
        IEquatable<VarietyDictionary<TKey, TValue, TAdapter>>, IXmlSerializable
    {
        #region IXmlSerializable members
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            bool wasEmpty = reader.IsEmptyElement;

            if (wasEmpty) { return; }

            reader.ReadStartElement();

            uint count = Convert.ToUInt32(reader.ReadElementString("count"));
            // The version is read only to move past it; its value isn't checked.
            string version = reader.ReadElementString("item_version");

            // The loop runs exactly count times: with 2 the test sees 2 and then 1, and 0 ends it.
            // The unsigned wrap after the last test is never used.
            while (count-- != 0)
            {
                reader.ReadStartElement("item");
                //read key
                XmlSerializer uintSerializer = XmlSerializersStorage.Get(typeof(TKey), "first");
                TKey key = (TKey)uintSerializer.Deserialize(reader);
                //read value
                reader.ReadStartElement("second");
                IValueXmlAdapter adapter = (IValueXmlAdapter)Activator.CreateInstance(typeof(TAdapter));
                TValue value = (TValue)adapter.Deserialize(reader);

                // The first call closes second and the next closes item, matching the writer's
                // nesting.
                reader.ReadEndElement();
                reader.ReadEndElement();

                // Add throws if the XML holds the same key twice.
                this.Add(key, value);
            }
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("count", Count.ToString());
            writer.WriteElementString("item_version", "0");

            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");
                //write key
                XmlSerializer serializer = XmlSerializersStorage.Get(typeof(TKey), "first");
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // its default xmlns attributes to each key element.
                ns.Add("", "");
                serializer.Serialize(writer, key, ns);
                //write value
                writer.WriteStartElement("second");
                IValueXmlAdapter adapter = (IValueXmlAdapter)Activator.CreateInstance(typeof(TAdapter));
                adapter.Serialize(writer, this[key]);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion
        #region IEquatable members
        public bool Equals(VarietyDictionary<TKey, TValue, TAdapter> other)
        {
            if (this.Count != other.Count) { return false; }

            IValueXmlAdapter adapter = (IValueXmlAdapter)Activator.CreateInstance(typeof(TAdapter));

            // Equal counts plus every key of this being found in other means the key sets match,
            // so entry order doesn't matter.
            foreach (TKey key in this.Keys)
            {
                TValue valOther;
                if (other.TryGetValue(key, out valOther))
                {
                    if (!adapter.IsEquals(this[key], valOther)) {return false; }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
