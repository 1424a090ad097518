using DRAREREX.Framework.UI.Contracts;
using DRAREREX.Framework.UI.Contracts.ThemeManagement;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

namespace DRAREREX.Framework.UI.WinFormControls.BackupTool
{
    /// <summary>
    /// The backup tool's wizard window: the licence tool's (the page's header and description above it, Back,
    /// Next, Finish and Cancel below), under the name the tray menu gives the tool.
    /// </summary>
    public class BackupWizardView : LicenseWizardView
    {
        public BackupWizardView(IThemeManager themeManager, string viewId, IWinFormControlAppearanceSetter appearanceSetter)
            : base(themeManager, viewId, appearanceSetter)
        {
            Text = StringResources.TrayTool_BackupRestore;
        }
    }
}
