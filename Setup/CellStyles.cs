/*
 * Supplies the cell styles a DataGridView uses to mark component rows as errors, read-only or
 * already installed. Each property builds a fresh DataGridViewCellStyle on every get, sharing one
 * immutable Font per style, so a caller can change the returned style without affecting any other
 * cell that uses it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Setup
{
    class CellStyles
    {
        private static readonly Font ReadOnlyFont = new Font(new FontFamily("Tahoma"), 8);
        private static readonly Font InstalledFont = new Font(new FontFamily("Tahoma"), 8, FontStyle.Italic);
        public static DataGridViewCellStyle ErrorStyle
        {
            get
            {
                // Red text that stays red when the row is selected, left-aligned on a single line.
                return new DataGridViewCellStyle()
                           {
                               ForeColor = Color.Red,
                               SelectionForeColor = Color.Red,
                               Alignment = DataGridViewContentAlignment.MiddleLeft,
                               WrapMode = DataGridViewTriState.False
                           };
            }
        }

        public static DataGridViewCellStyle ReadOnlyStyle
        {
            get
            {
                return new DataGridViewCellStyle()
                           {
                               ForeColor = Color.Gray,
                               SelectionForeColor = Color.Gray,
                               Alignment = DataGridViewContentAlignment.MiddleLeft,
                               WrapMode = DataGridViewTriState.False,
                               Font = ReadOnlyFont
                           };
            }
        }

        public static DataGridViewCellStyle InstalledStyle
        {
            get
            {
                // Only the font is set, so colour and alignment come from the style the grid would
                // otherwise inherit.
                return new DataGridViewCellStyle()
                           {
                               Font = InstalledFont
                           };
            }
        }
    }
}
