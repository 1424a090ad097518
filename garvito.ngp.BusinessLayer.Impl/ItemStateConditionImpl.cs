/*
 * Defines two macro conditions: one on a server state keyed by Subject, and one on a zone arm
 * state keyed by Zone. Each supports copying, XML round-tripping and equality. Both write Path,
 * the name and State (as integer text) in that order, and read them back in that same order.
 * Equality compares only Path, the name and State.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class ServerStateCondition : MacroCondition, IServerStateCondition
	{
		public String		Subject	{ get; set; }
		public ServerState	State	{ get; set; }

		public ServerStateCondition()
		{
			Subject = "";
			State = ServerState.Online;
		}

		public ServerStateCondition(IServerStateCondition cond) : base(cond)
		{
			// Expects cond.Subject to be non-null, because Clone is called on it directly.
			Subject = (String)cond.Subject.Clone();
			State = cond.State;
		}

		public override object Clone()
		{
			return new ServerStateCondition(this);
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path	= reader.ReadElementString("Path");
			Subject	= reader.ReadElementString("Subject");
			// Reads the integer text that DumpDataToXml writes, so "3" becomes (ServerState)3.
			// Non-numeric text makes Convert.ToInt16 throw a FormatException.
			State = (ServerState)System.Convert.ToInt16(reader.ReadElementString("State"));
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Subject", Subject);
			// The number is written rather than the enum name, so the reader can turn it back into
			// the enum with a numeric conversion.
			writer.WriteElementString("State", ((Int32)State).ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			var stateModel = other as ServerStateCondition;
			if (stateModel == null)
				return false;

			return	Path == stateModel.Path && 
						Subject == stateModel.Subject &&
						State == stateModel.State;
		}
	}

	public class ArmStateCondition : MacroCondition, IArmStateCondition
	{
		public String	Zone	{ get; set; }
		public EZoneState	State	{ get; set; }

		public ArmStateCondition()
		{
			Zone = "";
			State = EZoneState.ArmForced;
		}

		public ArmStateCondition(IArmStateCondition cond) : base(cond)
		{
			// Expects cond.Zone to be non-null, because Clone is called on it directly.
			Zone = (String)cond.Zone.Clone();
			State = cond.State;
		}

		public override object Clone()
		{
			return new ArmStateCondition(this);
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			// The elements must arrive in the order Path, Zone, State. ReadElementString throws an
			// XmlException if the current element has a different name.
			Path	= reader.ReadElementString("Path");
			Zone	= reader.ReadElementString("Zone");
			State = (EZoneState)System.Convert.ToInt16(reader.ReadElementString("State"));
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Zone", Zone);
			writer.WriteElementString("State", ((Int32)State).ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			var stateModel = other as ArmStateCondition;
			if (stateModel == null)
				return false;

			return	Path == stateModel.Path && 
						Zone == stateModel.Zone &&
						State == stateModel.State;
		}
	}
}
