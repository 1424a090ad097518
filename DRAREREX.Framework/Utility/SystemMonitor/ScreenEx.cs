using System.Windows.Forms;

namespace DRAREREX.Framework.Utility.SystemMonitor
{
    /// <summary>A monitor a program's windows open on.</summary>
    public class ScreenEx
    {
        public Screen Screen { get; }

        public ScreenEx(Screen screen)
        {
            Screen = screen;
        }

        public static ScreenEx GetPrimaryMonitor()
        {
            return new ScreenEx(Screen.PrimaryScreen);
        }
    }
}
