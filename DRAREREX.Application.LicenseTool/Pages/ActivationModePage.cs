/*
 * Lets the user pick one licensing action from a column of radio buttons. The constructor
 * localizes the captions, hides buttons according to the product type and preselects the first
 * button that is still visible. Each button's click handler then stores a TypeOfAction and swaps
 * the header description to match, and the wizard reads the choice through Action.
 */
namespace DRAREREX.Application.LicenseTool.Pages {
  using DRAREREX.Application.Common;
  using DRAREREX.Application.LicenseTool.Contracts;
  using DRAREREX.BusinessLayer.Contracts;
  using DRAREREX.Framework.UI.LocalizableResources;
  using System.Linq;
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Contains available actions
  /// </summary>
  public partial class ActivationModePage: DRAREREX.Framework.UI.WinFormControls.LicenseTool.BasePage {
    public ActivationModePage(ProductType productType) {
      InitializeComponent();
      HeaderDescription = StringResources.LicenseTool_AdvancedModePageDescription;
      Header = StringResources.LicenseTool_ActivationModePageHeader;
      _loadActivationKeyButton.Text = StringResources.LicenseTool_AdvancedMode_loadActivationKeyButtonTitle;
      _enterSerialButton.Text = StringResources.LicenseTool_ChooseLicenseUtilityMode_enterSerialButtonTitle;
      _startActivationButton.Text = StringResources.LicenseTool_ChooseLicenseUtilityMode_DemoActivateButtonTitle;
      _requestActivationButton.Text = StringResources.LicenseTool_ChooseLicenseUtilityMode_ObvetixStartActivateButtonTitle;
      _upgradeActivationButton.Text = StringResources.LicenseTool_ChooseLicenseUtilityMode_LanriNixActivateButtonTitle;

      _startActivationButton.Visible = true;
      // Only two groups of product types are handled, and any other type keeps every button
      // visible. _upgradeActivationButton is never hidden here.
      switch (productType) {
        case ProductType.Unknown:
          _requestActivationButton.Visible = false;
          break;
        // These four product types leave only the upgrade option.
        case ProductType.OpenServer32:
        case ProductType.OpenServer64:
        case ProductType.ObvetixIntellect4x32:
        case ProductType.ObvetixIntellect4x64:
          _loadActivationKeyButton.Visible = false;
          _enterSerialButton.Visible = false;
          _startActivationButton.Visible = false;
          _requestActivationButton.Visible = false;
          break;
      }
      // The search follows panel order (load key, serial, start, request, upgrade). Unknown and
      // unlisted types select the load-key button, while the four server types hide the first four
      // buttons, so the upgrade button is chosen. Because upgrade is never hidden, FirstOrDefault
      // does not return null here.
      RadioButtonHelper.Select(_flowLayoutPanel.Controls.OfType<RadioButton>().FirstOrDefault(rb => rb.Visible));

      // This later assignment replaces the description set at the top of the constructor, so the
      // page opens showing the load-key text.
      HeaderDescription = StringResources.LicenseTool_AdvancedMode_loadActivationKeyButtonDescription;
    }

    /// <summary>
    /// Holds only what a click handler stored; until a handler runs it is the field's default
    /// value.
    /// </summary>
    public TypeOfAction Action {
      get { return _selectedAction; }
    }

    private TypeOfAction _selectedAction;

    private void loadActivationKeyButton_Click(object sender, EventArgs e) {
      _selectedAction = TypeOfAction.LoadActivationKey;
      HeaderDescription = StringResources.LicenseTool_AdvancedMode_loadActivationKeyButtonDescription;
    }


    private void enterSerialButton_Click(object sender, EventArgs e) {
      _selectedAction = TypeOfAction.SerialNumberEnterMode;
      HeaderDescription = StringResources.LicenseTool_ChooseLicenseUtilityMode_enterSerialButtonDescription;
    }
    private void startActivationButton_Click(object sender, EventArgs e) {
      _selectedAction = TypeOfAction.StartActivationMode;
      HeaderDescription = StringResources.LicenseTool_ChooseLicenseUtilityMode_DemoActivateButtonDescription;
    }

    /// <summary>
    /// This button maps to StartUpgradeActivationMode.
    /// </summary>
    private void requestActivationButton_Click(object sender, EventArgs e) {
      _selectedAction = TypeOfAction.StartUpgradeActivationMode;
      HeaderDescription = StringResources.LicenseTool_ChooseLicenseUtilityMode_ObvetixStartActivateButtonDescription;
    }

    private void upgradeActivationButton_Click(object sender, EventArgs e) {
      _selectedAction = TypeOfAction.SmartUpgradeActivationMode;
      HeaderDescription = StringResources.LicenseTool_ChooseLicenseUtilityMode_LanriNixActivateButtonDescription;
    }
  }
}
