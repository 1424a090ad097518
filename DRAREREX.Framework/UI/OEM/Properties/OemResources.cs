using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;

namespace DRAREREX.Framework.UI.OEM.Properties
{
    /// <summary>The product's (OEM) images and icons (OemResources.resx).</summary>
    public static class OemResources
    {
        public static ResourceManager ResourceManager { get; } =
            new ResourceManager("DRAREREX.Framework.UI.OEM.Properties.OemResources", typeof(OemResources).Assembly);

        private static T get<T>([CallerMemberName] string name = null)
        {
            return (T)ResourceManager.GetObject(name);
        }

        public static Icon WatermarkChecker => get<Icon>();
        public static Bitmap WatermarkFormBackground => get<Bitmap>();
        public static Bitmap tray_launch => get<Bitmap>();
        public static Bitmap tray_stopped => get<Bitmap>();
        public static Bitmap tray_error => get<Bitmap>();
        public static Bitmap ToolSplashTall => get<Bitmap>();
        public static Icon Support => get<Icon>();

        // 030 LicenseTool; AppIcon also 001's: the product's icon, the key page's buttons and drag image.
        public static Icon AppIcon => get<Icon>();
        public static Bitmap Save => get<Bitmap>();
        public static Bitmap Folder => get<Bitmap>();
        public static Bitmap DragNdrop => get<Bitmap>();
    }
}
