/*
 * Holds a storage volume health condition: storage and volume names plus a health case, beside the
 * shared Path. It supports copy through the interface constructor, field compare, and XML read and
 * write of Path, Storage, Volume and Health in that order.
 */
using System;
using System.Xml;
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class VolumeHealthCondition : MacroCondition, IVolumeHealthCondition
	{
		public String						Storage	{ get; set; }
		public String						Volume	{ get; set; }
		public VolumeInformation.VolumeHealthCase	Health	{ get; set; }

		public VolumeHealthCondition()
		{
			Storage = "";
			Volume  = "";
			Health = VolumeInformation.VolumeHealthCase.Any;
		}

		public VolumeHealthCondition(IVolumeHealthCondition cond) : base(cond)
		{
			Storage = (String)cond.Storage.Clone();
			Volume = (String)cond.Volume.Clone();
			Health = cond.Health;
		}

		public override object Clone()
		{
			return new VolumeHealthCondition(this);
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path	= reader.ReadElementString("Path");
			Storage	= reader.ReadElementString("Storage");
			Volume  = reader.ReadElementString("Volume");
			// Health is written as Int32 text but parsed back as Int16, so the stored value must
			// fit in Int16 or Convert throws.
			Health = (VolumeInformation.VolumeHealthCase)System.Convert.ToInt16(reader.ReadElementString("Health"));
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Storage", Storage);
			writer.WriteElementString("Volume", Volume);
			writer.WriteElementString("Health", ((Int32)Health).ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			var volModel = other as VolumeHealthCondition;
			if (volModel == null)
				return false;

			// The storage name must match as well as the volume name, so the same volume under
			// another storage is a different condition.
			return	Path == volModel.Path && 
						Storage == volModel.Storage &&
						Volume == volModel.Volume &&
						Health == volModel.Health;
		}
	}
}
