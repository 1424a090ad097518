/*
 * Supplies the cell styles a DataGridView uses to mark component rows as errors, read-only or
 * already installed. Each property builds a fresh DataGridViewCellStyle and a new Font on every
 * get, so a caller can change the returned style without affecting any other cell that uses it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Setup
{
    class CellStyles
    {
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
                               Font = new Font(new FontFamily("Tahoma"), 8)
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
                               Font = new Font(new FontFamily("Tahoma"), 8, FontStyle.Italic)
                           };
            }
        }
    }
}
