/*
 * Shows the key-removal page on top of the inherited saving page, and a constructor flag decides
 * which header text appears and whether the saving controls are shown.
 */
namespace DRAREREX.Application.LicenseTool.Pages
{
  using DRAREREX.Framework.UI.LocalizableResources;
  using System.Windows.Forms;

  /// <summary>
  /// Page that allows to delete obtained key
  /// </summary>
  public partial class LicenseKeyDeletePage: LicenseKeySavingPage
  {
    public LicenseKeyDeletePage(bool isSaveableKey)
    {
      InitializeComponent();
      HeaderDescription = isSaveableKey
                            ? StringResources.LicenseTool_LicenseKeyDeletePage_youCouldSaveLabel
                            : StringResources.LicenseTool_LicenseKeyDeletePage_HeaderDescription;

      // The chained assignment gives all five controls the same visibility as the flag.
      _saveButton.Visible = _goToFolderLabel.Visible = _dragImageLabel.Visible = _dragPictureBox.Visible = _goToFolderButton.Visible = isSaveableKey;
      _pressButtonToSaveLicenseLabel.Visible = isSaveableKey;
    }
  }
}
