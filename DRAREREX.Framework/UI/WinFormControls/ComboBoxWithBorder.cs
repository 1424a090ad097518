using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.Framework.UI.WinFormControls
{
    /// <summary>A combo box that draws a border of its own colour and style around itself.</summary>
    public class ComboBoxWithBorder : ComboBox
    {
        private const int WM_PAINT = 0x000F;

        private Color _borderColor = SystemColors.ControlDark;
        private ButtonBorderStyle _borderStyle = ButtonBorderStyle.Solid;

        [DefaultValue(typeof(Color), "ControlDark")]
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        [DefaultValue(ButtonBorderStyle.Solid)]
        public ButtonBorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; Invalidate(); }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && _borderStyle != ButtonBorderStyle.None)
                using (var graphics = CreateGraphics())
                    ControlPaint.DrawBorder(graphics, ClientRectangle, _borderColor, _borderStyle);
        }
    }
}
