/*
 * Holds a condition on a camera name and a control state change, beside the shared Path. It
 * supports copy, field compare, and XML read and write of Path, Camera and State in that order.
 */
using System;
using System.Xml;
using garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class WriteMacroCondition : MacroCondition, IWriteMacroCondition
	{
		public String			Camera { get; set; }
		public EStateControlChange	State  { get; set; }

		public WriteMacroCondition()
		{
			Camera = "";
			State = EStateControlChange.Begin;
		}

		public WriteMacroCondition(IWriteMacroCondition cond) : base(cond)
		{
			Camera = (String)cond.Camera.Clone();
			State = cond.State;
		}

		public override object Clone()
		{
			// Clone starts from the default constructor and sets every field, Path included, so it
			// does not depend on the base copy constructor.
			var dup = new WriteMacroCondition();

			dup.Path = (String)this.Path.Clone();
			dup.Camera = (String)this.Camera.Clone();
			dup.State = this.State;

			return dup;
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
                Path		= reader.ReadElementString("Path");
                Camera      = reader.ReadElementString("Camera");
                // State is read as Int16 from the integer text that DumpDataToXml writes. The
                // elements must come in this order or ReadElementString throws.
                State = (EStateControlChange)System.Convert.ToInt16(reader.ReadElementString("State"));
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Camera", Camera);
			writer.WriteElementString("State", ((Int32)State).ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			var writeModel = other as WriteMacroCondition;
			if (writeModel == null)
				return false;

			return	Path == writeModel.Path && 
                            Camera == writeModel.Camera && 
						State == writeModel.State;
		}
	}
}
