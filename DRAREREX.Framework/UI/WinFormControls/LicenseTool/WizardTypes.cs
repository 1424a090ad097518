// Compiled by the licence tool's project (030), not by Core: the wizard contracts that 030 names in
// DRAREREX.Framework.UI.WinFormControls.LicenseTool.Contracts are the framework's one set
// (DRAREREX.Framework.UI.Utility.Wizard.Contracts), which the backup and support tools use too.
global using IPage = DRAREREX.Framework.UI.Utility.Wizard.Contracts.IPage;
global using IWizardView = DRAREREX.Framework.UI.Utility.Wizard.Contracts.IWizardView;

namespace DRAREREX.Framework.UI.WinFormControls.LicenseTool.Contracts
{
}

namespace DRAREREX.Framework.UI.WinFormControls.LicenseTool.State.ItemType
{
}
