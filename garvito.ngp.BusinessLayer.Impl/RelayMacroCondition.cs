/*
 * Holds a relay condition: a relay name and a control state change, beside the shared Path. It
 * supports copy, field compare, and XML read and write of Path, Relay and State in that order.
 */
using System;
using System.Xml;
using garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class RelayMacroCondition : MacroCondition, IRelayMacroCondition
	{
		public String			Relay { get; set; }
		public EStateControlChange	State  { get; set; }

		public RelayMacroCondition()
		{
			Relay = "";
			State = EStateControlChange.Begin;
		}

		public RelayMacroCondition(IRelayMacroCondition cond) : base(cond)
		{
			Relay = (String)cond.Relay.Clone();
			State = cond.State;
		}

		public override object Clone()
		{
			var dup = new RelayMacroCondition();

			dup.Path = (String)this.Path.Clone();
			dup.Relay = (String)this.Relay.Clone();
			dup.State = this.State;

			return dup;
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path		= reader.ReadElementString("Path");
			Relay		= reader.ReadElementString("Relay");
			// ReadElementString checks each element name, so this order must match DumpDataToXml.
			// A reordered or missing element throws XmlException.
			State = (EStateControlChange)System.Convert.ToInt16(reader.ReadElementString("State"));
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Relay", Relay);
			writer.WriteElementString("State", ((Int32)State).ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			var relayModel = other as RelayMacroCondition;
			if (relayModel == null)
				return false;

			// String fields compare by value with the ordinal, case-sensitive == operator.
			return	Path == relayModel.Path && 
						Relay == relayModel.Relay && 
						State == relayModel.State;
		}
	}
}
