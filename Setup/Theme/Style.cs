/*
 * Provides the installer's color settings: StyleFactory builds a Style on the first GetStyle call,
 * caches it in a static field and returns that same instance on later calls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Setup.Theme
{
    public class Style : IStyle
    {
        public Color TitleForeColor { get; set; }
        public Style() : base()
        {
        }
    }

    public static class StyleFactory
    {
        private static Style style;
       
        public static IStyle GetStyle()
        {
            if (style == null)
            {
                style = MakeSuitableStyle();
            }

            return style;
        }

        private static Style MakeSuitableStyle()
        {
            return MakeLight();
        }

        private static Style MakeLight()
        {
            // Light style follows the system control text color, so titles match the user's
            // Windows color scheme.
            return new Style
            {
                TitleForeColor = SystemColors.ControlText,
            };
        }

        private static Style MakeDark()
        {
            return new Style
            {
                TitleForeColor = Color.White,
            };
        }
    }
}
