/*
 * Presents the activation-request saving page: it reuses the inherited key-saving page and
 * overrides GetPathToSaveFile so the target comes from PathHelper with base name ActivationRequest
 * and a txt extension.
 */
namespace DRAREREX.Application.LicenseTool.Pages
{
  using DRAREREX.Application.LicenseTool.Services;
  using DRAREREX.Framework.UI.LocalizableResources;
  using System.Diagnostics;
  using System.Windows.Forms;


  public partial class ActivationRequestSavePage : LicenseKeySavingPage
  {
    public ActivationRequestSavePage(string descriptionText)
    {
      InitializeComponent();
      _pressButtonToSaveLicenseLabel.Text = StringResources.LicenseTool_ActivationRequestSavePage_pressButtonToSaveLicenseLabel;
      HeaderDescription = descriptionText;
    }

    protected override string GetPathToSaveFile()
    {
      return PathHelper.GetPathToSaveActivationRequestFile("ActivationRequest","txt");
    }

    private void _descriptionRichTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
    {
      // Hands the clicked link text to the shell, which opens it with its default handler.
      Process.Start(e.LinkText);
    }
  }
}
