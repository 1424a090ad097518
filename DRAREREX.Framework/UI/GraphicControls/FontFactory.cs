using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using DRAREREX.Framework.UI.Utility.Theme;

namespace DRAREREX.Framework.UI.GraphicControls
{
    /// <summary>The fonts of the product's theme.</summary>
    public static class FontFactory
    {
        /// <summary>The families the theme's narrow ("short space") font is taken from, in order; else the system's sans serif.</summary>
        private static readonly string[] _shortSpaceFamilies = { "Arial Narrow", "Liberation Sans Narrow", "Nimbus Sans Narrow", "DejaVu Sans Condensed", "Arial", "Liberation Sans" };

        private static FontFamily _shortSpaceFamily;

        public static FontFamily ShortSpaceFontFamily
        {
            get
            {
                if (_shortSpaceFamily == null)
                {
                    using (var installed = new InstalledFontCollection())
                    {
                        var name = _shortSpaceFamilies.FirstOrDefault(n => installed.Families.Any(f => f.Name == n));
                        _shortSpaceFamily = name != null ? new FontFamily(name) : FontFamily.GenericSansSerif;
                    }
                }
                return _shortSpaceFamily;
            }
        }

        /// <summary>The theme's narrow font of the size given (scaled by the ratio, where one is given).</summary>
        public static Font MakeCurrentThemeShortSpaceFont(float size, ThemeFontRatio ratio = null,
            FontStyle style = FontStyle.Regular, GraphicsUnit unit = GraphicsUnit.Point, byte gdiCharSet = 1)
        {
            return new Font(ShortSpaceFontFamily, ratio == null ? size : size * ratio.Value, style, unit, gdiCharSet);
        }
    }
}
