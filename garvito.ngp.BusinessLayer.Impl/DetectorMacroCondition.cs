/*
 * Holds a detector condition: an event type, a source, an alert state and an array of special
 * filters, beside the shared Path. Clone goes through the copy constructor, which rebuilds each
 * filter as a new SpecialFilter. In the XML the four simple fields come first as elements. Details
 * follows as a serialized BoostVector, but only when the array is non-empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using garvito.ngp.Common.Config;
using garvito.ru.MMSS;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class DetectorMacroCondition : MacroCondition, IDetectorMacroCondition
	{
		public String			EventType	{ get; set; }
		public String			Source		{ get; set; }

		public EAlertState		State		{ get; set; }
		public ISpecialFilter[]	Details		{ get; set; }

		public DetectorMacroCondition()
		{
			EventType = "";
			Source = "";
			State = EAlertState.Begin;
			Details = new SpecialFilter[0];
		}

		public DetectorMacroCondition(IDetectorMacroCondition cond) : base(cond)
		{
			EventType = (String)cond.EventType.Clone();
			Source = (String)cond.Source.Clone();
			State = cond.State;

			var details = new List<SpecialFilter>();
			foreach(var iDetail in cond.Details)
				details.Add(new SpecialFilter(iDetail));

			Details = details.ToArray();
		}

		public override object Clone()
		{
			return new DetectorMacroCondition(this);
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path			= reader.ReadElementString("Path");
			EventType	= reader.ReadElementString("EventType");
			Source		= reader.ReadElementString("Source");
			State		= (EAlertState)System.Convert.ToInt16(reader.ReadElementString("State"));

			// IsStartElement skips whitespace to the next content node. For a condition saved
			// without filters it finds the closing tag, not a start element, so Details keeps its
			// current value, an empty array for a new instance.
			if (reader.IsStartElement())
			{
				if (reader.Name == "Details")
				{
					var serializer = XmlSerializersStorage.Get(typeof(BoostVector<SpecialFilter>), "Details");
					var valuesAsVector = (BoostVector<SpecialFilter>)serializer.Deserialize(reader);
					Details = valuesAsVector.Data;
				}
			}
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("EventType", EventType);
			writer.WriteElementString("Source", Source);
			writer.WriteElementString("State", ((Int32)State).ToString());

			if (Details.Length > 0)
			{
			    // The array is viewed as SpecialFilter[] because BoostVector is built from that
			    // concrete element type.
			    var filters = Details as SpecialFilter[];
				var detailsVector = new BoostVector<SpecialFilter>(filters);

				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				ns.Add("", "");
				var serializer = XmlSerializersStorage.Get(typeof(BoostVector<SpecialFilter>), "Details");
				serializer.Serialize(writer, detailsVector, ns);
			}
		}

		public override bool Equals(MacroCondition other)
		{
			var detCond = other as DetectorMacroCondition;
			if (detCond == null)
				return false;

			// Filters compare in order. The lengths must be equal, then each pair must match by
			// Key and by Value using object.Equals, so the same filters in another order are
			// unequal.
			return	Path == detCond.Path && 
						EventType == detCond.EventType &&
						Source == detCond.Source &&
						State == detCond.State &&
						Details.Length == detCond.Details.Length &&
						Details.Zip(detCond.Details, (a, b) => a.Key == b.Key && object.Equals(a.Value, b.Value)).All(same => same);
		}
	}
}
