using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.Framework.UI.WinFormControls
{
    /// <summary>The notice of the demo mode. Nothing in the code says when it opens or what it says, so it holds its background only.</summary>
    public class DemoModeNoticeForm : Form
    {
        /// <param name="skinId">The skin of the window; the product has one look (ThemeManager), so it names no other.</param>
        /// <param name="overridedBackground">A background in place of the skin's, if any.</param>
        public DemoModeNoticeForm(string skinId, Bitmap overridedBackground)
        {
            if (overridedBackground != null)
                BackgroundImage = overridedBackground;
        }
    }
}
