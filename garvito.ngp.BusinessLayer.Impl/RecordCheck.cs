/*
 * Macro check holding a camera, an archive and a time depth. It compares all three values and
 * reads or writes them as Camera, Archive and Depth elements in that fixed order.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using System;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class RecordCheck : RuleCheck, IRecordCheck
	{
		public string Camera { get; set; }
		public string Archive { get; set; }
		public TimeSpan Depth { get; set; }

		public RecordCheck()
		{
			Camera = string.Empty;
			Archive = string.Empty;
			Depth = new TimeSpan();
		}

		public RecordCheck(IRecordCheck check)
		{
			// Needs non-null Camera and Archive on the source check.
			Camera = (String)check.Camera.Clone();
			Archive = (String)check.Archive.Clone();
			Depth = new TimeSpan(check.Depth.Ticks);
		}

		public override bool Equals(RuleCheck other)
		{
            RecordCheck check = other as RecordCheck;
			if (check == null)
				return false;

			if (Camera != check.Camera)
				return false;
			if (Archive != check.Archive)
				return false;
			if (!Depth.Equals(check.Depth))
				return false;

			return true;
		}

		public override Object Clone()
		{
			return new RecordCheck(this);
		}

		/// <summary>
		/// Reads sequentially, so the elements must appear in the order DumpDataToXml writes them.
		/// Depth uses TimeSpan text, such as 01:00:00 for one hour.
		/// </summary>
		public override void TakeDataFromXml(System.Xml.XmlReader reader)
		{
			Camera = reader.ReadElementString("Camera");
			Archive = reader.ReadElementString("Archive");
			Depth = TimeSpan.Parse(reader.ReadElementString("Depth"));
		}

		public override void DumpDataToXml(System.Xml.XmlWriter writer)
		{
			writer.WriteElementString("Camera", Camera);
			writer.WriteElementString("Archive", Archive);
			writer.WriteElementString("Depth", Depth.ToString());
		}
	}
}
