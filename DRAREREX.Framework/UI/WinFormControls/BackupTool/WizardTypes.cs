// Compiled by the backup tool's project (002), not by Core: the wizard types that 002 names in
// DRAREREX.Framework.UI.WinFormControls.BackupTool(.Contracts/.Pages) are the framework's one set, which the
// licence and support tools use too.
global using IPage = DRAREREX.Framework.UI.Utility.Wizard.Contracts.IPage;
global using IWizardView = DRAREREX.Framework.UI.Utility.Wizard.Contracts.IWizardView;
global using BasePage = DRAREREX.Framework.UI.WinFormControls.LicenseTool.BasePage;

namespace DRAREREX.Framework.UI.WinFormControls.BackupTool.Contracts
{
}

namespace DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages
{
}
