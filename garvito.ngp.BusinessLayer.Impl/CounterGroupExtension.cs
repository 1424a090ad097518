/*
 * Group extension of a counter's configuration, holding an ordered list of tag arrays. The copy
 * constructor and Clone copy each array, so a copy never shares arrays with its source. Equals
 * compares the lists entry by entry in order, and the hash is just the list length. XML goes
 * through a BoostVector<BoostVector<string>> serializer fetched under the name "Tags", with the
 * nesting matching the list of arrays.
 */
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common.Config;
using System.Xml;
using System.Xml.Serialization;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class CounterGroupExtension : CounterExtension, ICounterGroupExtension
    {
        public IList<string[]> Tags { get; set; }

        public CounterGroupExtension()
        {
            Tags = new List<string[]>();
        }

        /// <summary>
        /// Each inner array is cloned, so later edits to the copy's arrays do not touch the source.
        /// A null entry in other.Tags would throw on Clone.
        /// </summary>
        public CounterGroupExtension(ICounterGroupExtension other)
        {
            Tags = new List<string[]>();
            foreach (string[] tags in other.Tags)
            {
                Tags.Add((string[])tags.Clone());
            }
        }

        public override object Clone()
        {
            return new CounterGroupExtension(this);
        }

        /// <summary>
        /// Order matters: [["a"],["b"]] is not equal to [["b"],["a"]]. A null entry equals only a
        /// null entry at the same position.
        /// </summary>
        public override bool Equals(object obj)
        {
            CounterGroupExtension other = obj as CounterGroupExtension;
            if (other == null || Tags.Count != other.Tags.Count)
            {
                return false;
            }
            for (int i = 0; i < Tags.Count; i++)
            {
                string[] a = Tags[i];
                string[] b = other.Tags[i];
                if (a == null ? b != null : (b == null || !a.SequenceEqual(b)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The count keeps the hash consistent with Equals, because equal lists always have equal
        /// lengths.
        /// </summary>
        public override int GetHashCode()
        {
            return Tags.Count;
        }

        public override void ReadFromXml(XmlReader reader)
        {
            XmlSerializer serializer = XmlSerializersStorage.Get(typeof(BoostVector<BoostVector<string>>),"Tags");
            BoostVector<BoostVector<string>> tags = (BoostVector<BoostVector<string>>)serializer.Deserialize(reader);
            // The deserialized inner arrays are used directly, and the previous Tags list is
            // replaced rather than merged.
            Tags = tags.Data.Select((BoostVector<string> arr) => { return arr.Data; }).ToList();
        }

        public override void WriteToXml(XmlWriter writer)
        {
            XmlSerializer serializer = XmlSerializersStorage.Get(typeof(BoostVector<BoostVector<string>>),"Tags");
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from writing xsi
            // and xsd namespace declarations.
            ns.Add("", "");
            BoostVector<BoostVector<string>> tags =
                new BoostVector<BoostVector<string>>(Tags.
                                                     Select((string[] arr) => 
                                                         { return new BoostVector<string>(arr); }).ToArray());
            serializer.Serialize(writer, tags, ns);
        }

        public override ECounterExtensionType GetExtensionType()
        {
            return ECounterExtensionType.CE_GROUP;
        }
    };
}
