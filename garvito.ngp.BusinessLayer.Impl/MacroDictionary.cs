/*
 * Dictionary that writes and reads itself as XML through IXmlSerializable: a count element, an
 * item_version element, then one item element per entry with the key under first and the value
 * under second. Keys pass through the XmlSerializer that XmlSerializersStorage returns for TKey.
 * Values are handed to a new TAdapter cast to IMapValueXmlAdapter, so TAdapter must implement that
 * interface and have a public parameterless constructor. Equality also compares values through the
 * adapter rather than through TValue's own Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;


namespace garvito.ngp.BusinessLayer.Impl
{

    public class MacroDictionary<TKey, TValue, TAdapter> : Dictionary<TKey, TValue>, IEquatable<MacroDictionary<TKey, TValue, TAdapter>>, IXmlSerializable
    {
		public XmlSchema GetSchema ()
		{
			return null;
		}
		
		public void ReadXml (XmlReader reader)
		{
			if (reader.IsEmptyElement) {
				return;
			}
			reader.ReadStartElement ();

			// The loop relies on this number rather than scanning for item elements, so the
			// written count must match the entries that follow.
			uint count = Convert.ToUInt32 (reader.ReadElementString("count"));
			reader.ReadElementString ("item_version");

			// Post-decrement tests before subtracting: a count of 3 runs the body three times, and
			// a count of 0 runs it not at all.
			while (count-- != 0) {
				reader.ReadStartElement("item");
				TKey key = (TKey)XmlSerializersStorage.Get(typeof(TKey), "first").Deserialize (reader);
				reader.ReadStartElement ("second");
				TValue recieve = (TValue)((IMapValueXmlAdapter)Activator.CreateInstance(typeof(TAdapter))).Deserialize (reader);
				reader.ReadEndElement ();
				reader.ReadEndElement ();
				Add(key, recieve);										
			}
			
			reader.ReadEndElement ();
		}

		public void WriteXml (XmlWriter writer)
		{
			writer.WriteElementString("count", Count.ToString());
			writer.WriteElementString("item_version", "0");
			
			foreach (TKey i in Keys){
				writer.WriteStartElement("item");		
				XmlSerializer serialize_first = XmlSerializersStorage.Get(typeof(TKey), "first");
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces ();
				// An empty prefix and namespace keep the serializer from adding the usual xsi and
				// xsd namespace declarations to every key element.
				ns.Add("", "");
				serialize_first.Serialize(writer, i, ns);
				writer.WriteStartElement("second");
				((IMapValueXmlAdapter)(Activator.CreateInstance(typeof(TAdapter)))).Serialize(writer, this[i]);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}			
		}
		
		
        public bool Equals(MacroDictionary<TKey, TValue, TAdapter> other)
        {
			// With equal counts, finding each key of this in other with an adapter-equal value is
			// enough to show both hold the same entries.
			if (Count != other.Count)
			{
				return false;
			}
			
			IMapValueXmlAdapter adapter = (IMapValueXmlAdapter)(Activator.CreateInstance(typeof(TAdapter)));
			foreach (TKey i in Keys) {
				TValue val;
				if (other.TryGetValue(i, out val))
				{
					if (!adapter.IsEquals(this[i], val))
					{
						return false;
					}	
				}
				else
				{
					return false;
				}
			}
			return true;
        }
    }

}
