/*
 * List counterpart of VarietyDictionary's format: a count, an item_version string, then one item
 * element per value. Each value is written and read by a TAdapter created with Activator and cast
 * to IValueXmlAdapter. Reading appends to the existing contents rather than replacing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class VarietyList<TValue, TAdapter> : List<TValue>, IEquatable<VarietyList<TValue, TAdapter>>, IXmlSerializable
    {
        public VarietyList(): base() { }
        public VarietyList(IEnumerable<TValue> collection): base(collection) { }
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
            // The version is read only to step past it.
            string version = reader.ReadElementString("item_version");

            // Runs exactly count times; a count of 0 skips the body, and the unsigned wrap after
            // the final test is never used.
            while (count-- != 0)
            {
                reader.ReadStartElement("item");
                IValueXmlAdapter adapter = (IValueXmlAdapter)Activator.CreateInstance(typeof(TAdapter));
                TValue value = (TValue)adapter.Deserialize(reader);
                reader.ReadEndElement();
                this.Add(value);
            }

            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("count", Count.ToString());
            writer.WriteElementString("item_version", "0");

            // Iterates over a copy made by ToArray rather than the list's own enumerator.
            foreach (TValue value in this.ToArray())
            {
                writer.WriteStartElement("item");
                IValueXmlAdapter adapter = (IValueXmlAdapter)Activator.CreateInstance(typeof(TAdapter));
                adapter.Serialize(writer, value);
                writer.WriteEndElement();
            }
        }
        #endregion
        #region IEquatable members
        /// <summary>
        /// Unlike the dictionary, this comparison is positional, so the same values in a different
        /// order are unequal.
        /// </summary>
        public bool Equals(VarietyList<TValue, TAdapter> other)
        {
            if (this.Count != other.Count) { return false; }

            IValueXmlAdapter adapter = (IValueXmlAdapter)Activator.CreateInstance(typeof(TAdapter));

            for(int i = 0; i < this.Count; ++i)
            {
                if (!adapter.IsEquals(this[i], other[i])) { return false; }
            }
            return true;
        }
        #endregion
    }
}
