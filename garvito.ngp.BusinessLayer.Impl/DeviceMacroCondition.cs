/*
 * Holds a device condition: a device name, an IP device state and an integer threshold, beside the
 * shared Path. It supports copy, field-by-field compare, and XML read and write in the order Path,
 * Device, State, Threshold.
 */
using System;
using System.Xml;
using garvito.ru.Equipment;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class DeviceMacroCondition : MacroCondition, IDeviceMacroCondition
	{
		public String		Device	{ get; set; }
		public EIpDeviceState	State	{ get; set; }
		public Int32			Threshold  { get; set; }

		public DeviceMacroCondition()
		{
			Device = "";
			State = EIpDeviceState.Unknown;
			Threshold = 0;
		}

		public DeviceMacroCondition(IDeviceMacroCondition cond) : base(cond)
		{
			Device = (String)cond.Device.Clone();
			State = cond.State;
			Threshold = cond.Threshold;
		}

		public override object Clone()
		{
			var dup = new DeviceMacroCondition();

			dup.Path = (String)this.Path.Clone();
			dup.Device = (String)this.Device.Clone();
			dup.State = this.State;
			dup.Threshold = this.Threshold;

			return dup;
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path			= reader.ReadElementString("Path");
			Device		= reader.ReadElementString("Device");
			State = (EIpDeviceState)System.Convert.ToInt16(reader.ReadElementString("State"));

			// Threshold is optional on read. If the element after State has another name, the
			// reader stays where it is and Threshold keeps its current value, which is 0 for a new
			// instance. DumpDataToXml always writes the element.
			if (reader.Name == "Threshold")
			{
				Threshold = System.Convert.ToInt32(reader.ReadElementString("Threshold"));
			}
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Device", Device);
			writer.WriteElementString("State", ((Int32)State).ToString());
			writer.WriteElementString("Threshold", Threshold.ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			var devModel = other as DeviceMacroCondition;
			if (devModel == null)
				return false;

			return	Path == devModel.Path && 
						Device == devModel.Device && 
						State == devModel.State &&
						Threshold == devModel.Threshold;
		}
	}
}
