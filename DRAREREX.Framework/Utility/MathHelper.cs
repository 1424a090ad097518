namespace DRAREREX.Framework.Utility
{
    public static class MathHelper
    {
        /// <summary>The value where it lies between min and max, else the bound it passes.</summary>
        public static int FitToInterval(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
