/*
 * Holds a text event condition: a source string and a text string, beside the shared Path. It
 * supports copy, field compare, and XML read and write of Path, Source and Text in that order.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class TextEventCondition : MacroCondition, ITextEventCondition
	{
		public String		Source	{ get; set; }
		public String		Text	{ get; set; }

		public TextEventCondition()
		{
			Source = "";
			Text = "";
		}

		public TextEventCondition(ITextEventCondition cond) : base(cond)
		{
			Source = (String)cond.Source.Clone();
			Text = (String)cond.Text.Clone();
		}

		public override object Clone()
		{
			// Cloning reuses the interface copy constructor, which copies Path through the base
			// and clones both strings.
			return new TextEventCondition(this);
		}

		public override void TakeDataFromXml(XmlReader reader)
		{
			Path	= reader.ReadElementString("Path");
			Source	= reader.ReadElementString("Source");
			Text	= reader.ReadElementString("Text");
		}

		public override void DumpDataToXml(XmlWriter writer)
		{
			writer.WriteElementString("Path", Path);
			writer.WriteElementString("Source", Source);
			writer.WriteElementString("Text", Text);
		}

		public override bool Equals(MacroCondition other)
		{
			var textModel = other as TextEventCondition;
			if (textModel == null)
				return false;

			// Text must match exactly, since == on strings is ordinal and case-sensitive.
			return	Path == textModel.Path && 
						Source == textModel.Source &&
						Text == textModel.Text;
		}
	}
}
