/*
 * Holds an alert condition, a zone name and an alert case, beside the shared Path. It can copy
 * itself, compare itself field by field, and write or read itself as Path, Zone and Case XML
 * elements in that order.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class AlertMacroCondition : MacroCondition, IAlertMacroCondition
	{
		public String		Zone	{ get; set; }
		public AlertCase	Case	{ get; set; }

		public AlertMacroCondition()
		{
			Zone  = "";
			Case = AlertCase.Any;
		}

		public AlertMacroCondition(IAlertMacroCondition cond) : base(cond)
		{
			Zone  = (String)cond.Zone.Clone();
			Case = cond.Case;
		}

		public override object Clone()
		{
			var dup = new AlertMacroCondition();

			dup.Path = (String)this.Path.Clone();
			dup.Zone = (String)this.Zone.Clone();
			dup.Case = this.Case;

			return dup;
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path	= reader.ReadElementString("Path");
			Zone  = reader.ReadElementString("Zone");
			// Case is read back from the integer text that DumpDataToXml writes. Text that is not
			// numeric, or lies outside the Int16 range, makes Convert throw.
			Case = (AlertCase)System.Convert.ToInt16(reader.ReadElementString("Case"));
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Zone", Zone);
			writer.WriteElementString("Case", ((Int32)Case).ToString());
		}

		public override bool Equals(MacroCondition other)
		{
			var alertModel = other as AlertMacroCondition;
			if (alertModel == null)
				return false;

			return	Path == alertModel.Path && 
						Zone == alertModel.Zone && 
						Case == alertModel.Case;
		}
	}
}
