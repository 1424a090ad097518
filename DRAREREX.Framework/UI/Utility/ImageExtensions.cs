using System;
using System.Drawing;

namespace DRAREREX.Framework.UI.Utility
{
    public static class ImageExtensions
    {
        /// <summary>A copy of the image scaled to the height given, its proportions kept.</summary>
        public static Image ProportionalScaleByHeight(this Image image, double height)
        {
            var newHeight = Math.Max(1, (int)Math.Round(height));
            var newWidth = Math.Max(1, (int)Math.Round(image.Width * height / image.Height));
            return new Bitmap(image, newWidth, newHeight);
        }
    }
}
