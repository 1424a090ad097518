/*
 * Contract for a button that draws a title and a description, each with its own font, padding and
 * colour, plus a settable title height.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.Application.LicenseTool.Contracts
{
	public interface ICustomFontsButton
	{
		string Title { get; set; }

		string Description { get; set; }

		Font TitleFont { get; set; }

		Font DescriptionFont { get; set; }

		Padding TitlePadding { get; set; }

		Padding DescriptionPadding { get; set; }

		Color TitleForeColor { get; set; }

		Color DescriptionForeColor { get; set; }

		int TitleHeight { get; set; }
	}
}
