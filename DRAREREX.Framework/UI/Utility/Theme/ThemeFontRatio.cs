namespace DRAREREX.Framework.UI.Utility.Theme
{
    /// <summary>How much a font is scaled beyond the size the caller names (1 keeps the size).</summary>
    public class ThemeFontRatio
    {
        public float Value { get; }

        public ThemeFontRatio(float value)
        {
            Value = value;
        }
    }
}
