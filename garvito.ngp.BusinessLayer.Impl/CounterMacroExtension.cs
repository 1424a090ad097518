/*
 * Macro extension of a counter's configuration, holding three maps from ulong to Guid: Incs, Decs
 * and Difs. The copy constructor and Clone copy every entry into new Dictionary instances. Equals
 * treats each map as a set of key–value pairs, ignoring order. XML handles the three maps one
 * after another, in the order Incs, Decs, Difs, each under its own serializer name. Reading and
 * writing must keep that order for a written element to be read back correctly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common.Config;
using System.Xml;
using System.Xml.Serialization;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class CounterMacroExtension : CounterExtension, ICounterMacroExtension
    {
        public IDictionary<ulong, Guid> Incs { get; set; }
        public IDictionary<ulong, Guid> Decs { get; set; }
        public IDictionary<ulong, Guid> Difs { get; set; }

        public CounterMacroExtension()
        {
            Incs = new Dictionary<ulong, Guid>();
            Decs = new Dictionary<ulong, Guid>();
            Difs = new Dictionary<ulong, Guid>();
        }

        public CounterMacroExtension(ICounterMacroExtension other)
        {
            Incs = new Dictionary<ulong, Guid>();
            foreach (KeyValuePair<ulong, Guid> pair in other.Incs)
            {
                Incs.Add(pair.Key, pair.Value);
            }
            Decs = new Dictionary<ulong, Guid>();
            foreach (KeyValuePair<ulong, Guid> pair in other.Decs)
            {
                Decs.Add(pair.Key, pair.Value);
            }
            Difs = new Dictionary<ulong, Guid>();
            foreach (KeyValuePair<ulong, Guid> pair in other.Difs)
            {
                Difs.Add(pair.Key, pair.Value);
            }
        }

        public override object Clone()
        {
            return new CounterMacroExtension(this);
        }

        /// <summary>
        /// Any ICounterMacroExtension can compare equal, not only this class. Contains checks key
        /// and value together, so {1: g} and {1: h} differ. Equal counts plus containment give set
        /// equality of each map.
        /// </summary>
        public override bool Equals(object other)
        {
            ICounterMacroExtension counter = other as ICounterMacroExtension;
            if (counter != null
                && Incs.Count == counter.Incs.Count && Incs.All(counter.Incs.Contains)
                && Decs.Count == counter.Decs.Count && Decs.All(counter.Decs.Contains)
                && Difs.Count == counter.Difs.Count && Difs.All(counter.Difs.Contains))
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void ReadFromXml(XmlReader reader)
        {
            // The reads follow the write order Incs, Decs, Difs, because each serializer consumes
            // the next element from the same reader.
            XmlSerializer serializer = XmlSerializersStorage.Get(typeof(BoostMap<UInt64, Guid>), "Incs");
            BoostMap<UInt64, Guid> incs = (BoostMap<UInt64, Guid>)serializer.Deserialize(reader);
            Incs = incs.Data;
            serializer = XmlSerializersStorage.Get(typeof(BoostMap<UInt64, Guid>), "Decs");
            BoostMap<UInt64, Guid> decs = (BoostMap<UInt64, Guid>)serializer.Deserialize(reader);
            Decs = decs.Data;
            serializer = XmlSerializersStorage.Get(typeof(BoostMap<UInt64, Guid>), "Difs");
            BoostMap<UInt64, Guid> difs = (BoostMap<UInt64, Guid>)serializer.Deserialize(reader);
            Difs = difs.Data;
        }

        public override void WriteToXml(XmlWriter writer)
        {
            // A single BoostMap instance is reused for all three writes, with only its Data
            // swapped. The casts throw InvalidCastException if a property holds an IDictionary
            // that is not a Dictionary.
            BoostMap<UInt64, Guid> incs = new BoostMap<UInt64, Guid>();
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            XmlSerializer serializer = XmlSerializersStorage.Get(typeof(BoostMap<UInt64, Guid>),"Incs");
            incs.Data = (Dictionary<UInt64, Guid>)Incs;
            serializer.Serialize(writer, incs, ns);
            serializer = XmlSerializersStorage.Get(typeof(BoostMap<UInt64, Guid>), "Decs");
            incs.Data = (Dictionary<UInt64, Guid>)Decs;
            serializer.Serialize(writer, incs, ns);
            serializer = XmlSerializersStorage.Get(typeof(BoostMap<UInt64, Guid>), "Difs");
            incs.Data = (Dictionary<UInt64, Guid>)Difs;
            serializer.Serialize(writer, incs, ns);
        }

        public override ECounterExtensionType GetExtensionType()
        {
            return ECounterExtensionType.CE_MACRO;
        }
    };
}
