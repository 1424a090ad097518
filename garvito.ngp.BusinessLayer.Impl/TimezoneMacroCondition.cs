/*
 * Holds a timezone condition: a timezone Guid and a boundary case, beside the shared Path. It
 * supports copy, field compare, and XML read and write of Path, TimezoneId and BoundaryCase in
 * that order.
 */
using System;
using System.Xml;
using garvito.ru.NVRBL;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class TimezoneMacroCondition : MacroCondition, ITimezoneMacroCondition
	{
		public Guid					TimezoneId	{ get; set; }
		public TimezonesBoundary	BoundaryCase	{ get; set; }

		public TimezoneMacroCondition()
		{
			TimezoneId	= Guid.Empty;
			BoundaryCase= TimezonesBoundary.Any;
		}

		public TimezoneMacroCondition(ITimezoneMacroCondition cond) : base(cond)
		{
			// Guid is a value type, so the round trip through ToByteArray yields the same value
			// that a plain assignment would.
			TimezoneId	= new Guid(cond.TimezoneId.ToByteArray());
			BoundaryCase = cond.BoundaryCase;
		}

		public override object Clone()
		{
			var dup = new TimezoneMacroCondition();

			dup.Path = (String)this.Path.Clone();
			dup.TimezoneId = new Guid(this.TimezoneId.ToByteArray());
			dup.BoundaryCase = this.BoundaryCase;

			return dup;
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
				Path		= reader.ReadElementString("Path");
				// The id is written with Guid.ToString, the hyphenated 32-digit form, which this
				// Guid constructor parses back. Any other text throws FormatException.
				TimezoneId	= new Guid(reader.ReadElementString("TimezoneId"));
				// BoundaryCase is parsed as UInt16, so a negative number in the XML throws
				// OverflowException.
				BoundaryCase= (TimezonesBoundary)System.Convert.ToUInt16(reader.ReadElementString("BoundaryCase"));
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("TimezoneId", TimezoneId.ToString());
			writer.WriteElementString("BoundaryCase", ((Int32)BoundaryCase).ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			var macroTz = other as TimezoneMacroCondition;
			if (macroTz == null)
				return false;

			return	Path == macroTz.Path && 
						TimezoneId.Equals(macroTz.TimezoneId) && 
						BoundaryCase == macroTz.BoundaryCase;
		}
	}
}
