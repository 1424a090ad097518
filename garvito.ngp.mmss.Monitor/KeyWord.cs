/*
 * A highlight rule for overlay text, with colors and match flags; the text deserializer fills it
 * in two passes.
 */
using System.Drawing;


namespace garvito.ngp.mmss.Monitor
{
    public struct KeyWord
    {
        public string text;
        public Color color;
        public Color colorBackground;
        public bool colorBackgroundEnabled;
        public bool isCaseSensitive;
        public bool isForFullString;
    }
}
