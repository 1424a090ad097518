/*
 * Holds an audit condition: an event type and a string-to-string data map, beside the shared Path.
 * Both copy paths (the interface constructor and Clone) rebuild the map entry by entry, so the
 * copy never shares the source's dictionary. The XML holds Path and Event as elements, then the
 * map serialized as a BoostMap under a Data element, and TakeDataFromXml reads them in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using garvito.ngp.Common.Config;
using garvito.ru.Audit;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class AuditMacroCondition : MacroCondition, IAuditMacroCondition
	{
		public AuditEventType				Event	{ get; set; }
		public IDictionary<String, String>	Data		{ get; set; }

		public AuditMacroCondition()
		{
			Event = AuditEventType.Any;
			Data = new Dictionary<String, String>();
		}

		public AuditMacroCondition(IAuditMacroCondition cond) : base(cond)
		{
			Event = cond.Event;
			Data = new Dictionary<String, String>();
			foreach (var pair in cond.Data)
				Data.Add((String)pair.Key.Clone(), (String)pair.Value.Clone());
		}

		public override object Clone()
		{
			var dup = new AuditMacroCondition();

			dup.Path = (String)this.Path.Clone();
			dup.Event = this.Event;
			foreach (var pair in Data)
				dup.Data.Add((String)pair.Key.Clone(), (String)pair.Value.Clone());

			return dup;
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path	= reader.ReadElementString("Path");
			Event = (AuditEventType)System.Convert.ToInt16(reader.ReadElementString("Event"));
			// The serializer is taken from XmlSerializersStorage by type and by the root name
			// Data, the same pair DumpDataToXml uses, so reading and writing agree on the element
			// name.
			var serializer = XmlSerializersStorage.Get(typeof(BoostMap<String, String>), "Data");
			var dataAsMap = ((BoostMap<String, String>)serializer.Deserialize(reader));
			Data = dataAsMap.Data;
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Event", ((Int32)Event).ToString());
			var dataAsMap = new BoostMap<String, String>();
			dataAsMap.Data = (Dictionary<string, string>)Data;

			// Mapping the empty prefix to an empty namespace stops XmlSerializer from adding its
			// default xsi and xsd namespace declarations to the Data element.
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add("", "");
			var serializer = XmlSerializersStorage.Get(typeof(BoostMap<String, String>), "Data");
			serializer.Serialize(writer, dataAsMap, ns);
		}

		public override bool Equals(MacroCondition other)
		{
			var audModel = other as AuditMacroCondition;
			if (audModel == null)
				return false;
			// Map equality ignores order: the counts must match and every key must be found with
			// an equal value.
			if (Path != audModel.Path || Event != audModel.Event || Data.Count != audModel.Data.Count)
				return false;
			foreach (var pair in Data)
				if (!audModel.Data.ContainsKey(pair.Key) || audModel.Data[pair.Key] != pair.Value)
					return false;
			return true;
		}
	}
}
