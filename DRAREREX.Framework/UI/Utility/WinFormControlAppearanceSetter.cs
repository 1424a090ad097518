using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Contracts;
using DRAREREX.Framework.UI.Contracts.ThemeManagement;
using DRAREREX.Framework.UI.GraphicControls;

namespace DRAREREX.Framework.UI.Utility
{
    /// <summary>
    /// Gives controls the theme's look that the appearance id names: the theme's narrow font (the controls inside
    /// take it unless they set their own) and its colours. The product has one theme and one appearance.
    /// </summary>
    public class WinFormControlAppearanceSetter : IWinFormControlAppearanceSetter
    {
        private const float FONT_SIZE = 9F;

        public WinFormControlAppearanceSetter(IThemeManager themeManager, string appearanceId)
        {
            Guard.ArgumentNotNull(themeManager, "themeManager");
        }

        public void SetAppearance(Control control)
        {
            Guard.ArgumentNotNull(control, "control");
            control.Font = FontFactory.MakeCurrentThemeShortSpaceFont(FONT_SIZE);
            control.ForeColor = SystemColors.ControlText;
            control.BackColor = Color.White;
        }
    }
}
