using System.Windows.Forms;

namespace DRAREREX.Framework.UI.WinFormControls
{
    /// <summary>The window that locks the program. Nothing in the code says when it opens or what it asks, so it holds nothing.</summary>
    public class AppLockForm : Form
    {
        /// <param name="skinId">The skin of the window; the product has one look (ThemeManager), so it names no other.</param>
        public AppLockForm(string skinId)
        {
        }
    }
}
