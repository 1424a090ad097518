/*
 * Holds a PTZ condition: a camera name, an event reason and a preset number, beside the shared
 * Path. It supports copy, field compare, and XML elements written and read in the order Path,
 * Camera, Reason, Preset.
 */
using System;
using System.Xml;
using garvito.ru.Equipment;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class PtzMacroCondition : MacroCondition, IPtzMacroCondition
	{
		public String			Camera		{ get; set; }
		public PtzEventReason	Reason		{ get; set; }
		public Int32			Preset	{ get; set; }

		public PtzMacroCondition()
		{
			Camera		= String.Empty;
			Reason		= PtzEventReason.PresetChanged;
			// The default preset is -1. It is written and read back as a signed Int32, so the
			// value survives the XML round trip.
			Preset	= -1;
		}

		public PtzMacroCondition(IPtzMacroCondition cond) : base(cond)
		{
			Camera		= (String)cond.Camera.Clone();
			Reason		= cond.Reason;
			Preset	= cond.Preset;
		}

		public override object Clone()
		{
			var dup = new PtzMacroCondition();

			dup.Path = (String)this.Path.Clone();
			dup.Camera = (String)this.Camera.Clone();
			dup.Reason = this.Reason;
			dup.Preset = this.Preset;

			return dup;
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path	= reader.ReadElementString("Path");
			Camera	= reader.ReadElementString("Camera");
			// Reason is written as Int32 text but parsed as Int16, so a stored value must fit in
			// Int16 or Convert throws.
			Reason	= (PtzEventReason)System.Convert.ToInt16(reader.ReadElementString("Reason"));
			Preset	= System.Convert.ToInt32(reader.ReadElementString("Preset"));
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Camera", Camera);
			writer.WriteElementString("Reason", ((Int32)Reason).ToString());
			writer.WriteElementString("Preset", Preset.ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			PtzMacroCondition ptzModel = other as PtzMacroCondition;
			if (ptzModel == null)
				return false;

			return	Path == ptzModel.Path && 
						Camera == ptzModel.Camera && 
						Reason == ptzModel.Reason &&
						Preset == ptzModel.Preset;
		}
	}
}
