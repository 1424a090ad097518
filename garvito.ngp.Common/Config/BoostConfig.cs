/*
 * Reads and writes XML in the layout of a Boost serialization archive using XmlSerializer.
 * BoostConfig is the base for archive roots: Serialize writes the declaration, doctype and a
 * boost_serialization root with fixed signature and version attributes, and Deserialize maps such
 * a root back onto a caller-chosen subclass. BoostVector, BoostMap and BoostMultimap turn arrays
 * and key/value collections into the count, item_version and item element sequence the archive
 * uses, with Pair as one item. Serializers are cached per type in a shared, locked dictionary.
 */
#region Imports
using System.Xml.Serialization;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
#endregion

namespace garvito.ngp.Common.Config
{
    public class XmlTextWriterFull : XmlTextWriter
    {
        public XmlTextWriterFull(Stream s, Encoding e) : base(s, e) { }
        /// <summary>
        /// Writing an empty raw string while the start tag is still open forces the writer to close
        /// it, so an element with no content comes out as an open and close tag pair instead of a
        /// self-closing tag.
        /// </summary>
        public override void WriteEndElement()
        {
            if (WriteState == WriteState.Element)
            {
                WriteRaw(string.Empty);
            }
            base.WriteEndElement();
        }
    }
    public class BoostConfig
    {
        /// <summary>
        /// Cache keyed by runtime type. The framework does not cache serializers built with a root
        /// override, so creating one per call would generate a new serializer each time; all access
        /// goes through the lock.
        /// </summary>
        static Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();
        static XmlSerializer GetSerializer(Type type)
        {
            lock (serializers)
            {
                XmlSerializer ser;
                if (serializers.TryGetValue(type, out ser))
                    return ser;
                XmlRootAttribute root = new XmlRootAttribute("boost_serialization");
                root.IsNullable = false;
                root.Namespace = "";
                ser = new XmlSerializer(type, root);
                serializers.Add(type, ser);
                return ser;
            }
        }
        [XmlAttribute("signature")]
        public string signature = "serialization::archive";
        [XmlAttribute("version")]
        public string version = "14";
        public void Serialize(Stream s)
        {
            using (XmlTextWriterFull writer = new XmlTextWriterFull(s, new UTF8Encoding()))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument(true);
                writer.WriteDocType("boost_serialization", null, null, null);

                XmlSerializerNamespaces nsp = new XmlSerializerNamespaces();
                // An empty prefix mapped to an empty namespace stops the serializer from adding
                // its default xsi and xsd declarations.
                nsp.Add("", "");
                var ser = GetSerializer(GetType());
                ser.Serialize(writer, this, nsp);
            }
        }
        public static BoostConfig Deserialize(Stream s, Type type)
        {
            return GetSerializer(type).Deserialize(s) as BoostConfig;
        }
        public static T Deserialize<T>(Stream s) where T : BoostConfig
        {
            return (T)Deserialize(s, typeof(T));
        }
        /// <summary>
        /// Load reads the whole document, so a stream passed here must be rewound before it goes to
        /// Deserialize. The resolver is cleared so loading does not fetch external resources; a
        /// document without the root or its version attribute throws.
        /// </summary>
        public static string DeserializeVersion(Stream s)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(s);
            var nav = doc.SelectSingleNode("descendant::boost_serialization");
            return nav.Attributes["version"].InnerText;
        }
    }
    public class BoostVector<T>
    {
        [XmlElement("item_version", Order = 1)]
        public string[] version = new string[] { "0" };
        /// <summary>
        /// XmlSerializer writes only properties with both accessors, so count has an empty setter
        /// that drops the value read from XML; count is always derived from Data, so three items
        /// give count 3. Order writes count first, then item_version, then the items.
        /// </summary>
        [XmlElement(Order = 0)]
        public int count 
        {
            get { return Data != null ? Data.Length : 0; }
            set { }
        }
        [XmlIgnore]
        public T[] Data
        {
            get
            {
                // Never returns null, even after Data is set to null; the serialized field _Data
                // may still hold null.
                return (_Data != null) ? _Data : new T[0];
            }
            set
            {
                _Data = value;
            }
        }
        [XmlElement("item", Order = 2)]
        public T[] _Data = new T[0];
        [XmlAnyAttribute]
        public System.Xml.XmlAttribute[] attributes;
        public BoostVector() { }
        public BoostVector(T[] data) { Data = data; }
    }
    public class Pair<TKey, TValue>
    {
        [XmlElement]
        public TKey first;
        [XmlElement]
        public TValue second;
        [XmlAnyAttribute]
        public System.Xml.XmlAttribute[] attributes;
        public Pair() { }
        public Pair(KeyValuePair<TKey, TValue> kvp)
        {
            first = kvp.Key;
            second = kvp.Value;
        }
    }
    public abstract class BoostGenericMap<TKey, TValue, TContainer> where TContainer : ICollection<KeyValuePair<TKey, TValue>>, new()
    {
        [XmlElement("item_version", Order = 1)]
        public string[] version = new string[] { "0" };
        [XmlElement(Order = 0)]
        public int count
        {
            get { return Data != null ? Data.Count : 0; }
            set { }
        }
        [XmlIgnore]
        public TContainer Data = new TContainer();
        [XmlElement("item", Order = 2)]
        public Pair<TKey, TValue>[] internal_items
        {
            get
            {
                if (Data == null)
                {
                    return new Pair<TKey, TValue>[0];
                }
                Pair<TKey, TValue>[] items = new Pair<TKey, TValue>[Data.Count];
                int i = 0;
                foreach(var kvp in Data)
                {
                    items[i++] = new Pair<TKey, TValue>(kvp);
                }
                return items;
            }
            // XmlSerializer assigns the finished item array through this setter. Pairs are
            // appended to whatever Data already holds rather than replacing it, while a null value
            // clears Data.
            set
            {
                if (Data == null)
                    Data = new TContainer();
                if (value == null)
                {
                    Data.Clear();
                    return;
                }
                foreach (Pair<TKey, TValue> p in value)
                {
                    AppendKVP(p.first, p.second);
                }
            }
        }
        [XmlAnyAttribute]
        public System.Xml.XmlAttribute[] attributes;
        protected abstract void AppendKVP(TKey key, TValue value);
    }
    public class BoostMap<TKey, TValue> : BoostGenericMap<TKey, TValue, Dictionary<TKey, TValue>>
    {
        /// <summary>
        /// Dictionary.Add throws ArgumentException when a key repeats, so duplicate keys in the XML
        /// make deserialization fail.
        /// </summary>
        protected override void AppendKVP(TKey key, TValue value)
        {
            this.Data.Add(key, value);
        }
    }
    public class BoostMultimap<TKey, TValue> : BoostGenericMap<TKey, TValue, List<KeyValuePair<TKey, TValue>>>
    {
        /// <summary>
        /// Keeps duplicate keys and their order, unlike BoostMap.
        /// </summary>
        protected override void AppendKVP(TKey key, TValue value)
        {
            this.Data.Add(new KeyValuePair<TKey, TValue>(key, value));
        }
    }
}
