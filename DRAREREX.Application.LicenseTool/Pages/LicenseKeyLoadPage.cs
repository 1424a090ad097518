/*
 * Collects the path of a license key file, either dropped on the picture box or chosen with
 * Browse, into a read-only text box. DragEnter screens drops by file existence and extension, and
 * the text box's TextChanged handler enables Next whenever a path is present. LicensePath then
 * returns that text.
 */
namespace DRAREREX.Application.LicenseTool.Pages {
  using DRAREREX.Application.LicenseTool.Services;
  using DRAREREX.Framework.BaseUtils;
  using DRAREREX.Framework.UI.LocalizableResources;
  using DRAREREX.Framework.UI.GraphicControls;
  using System.IO;
  using System.Windows.Forms;
  using System;

  /// <summary>
  /// Page that allows to load electronic license key 
  /// </summary>
  public partial class LicenseKeyLoadPage: DRAREREX.Framework.UI.WinFormControls.LicenseTool.BasePage {

    public string LicensePath {
      get {
        return _pathToFileTextBox.Text;
      }
    }

    public LicenseKeyLoadPage() {
      InitializeComponent();
      // Enables the drag events that the designer wires to this picture box.
      _dropAreaPictureBox.AllowDrop = true;
      IsNextPageAvailable = false;
      _browseButton.Text = StringResources.LicenseTool_LicenseKeyLoadPage_browseButton;
      _chooseBrowseLabel.Text = StringResources.LicenseTool_LicenseKeyLoadPage_chooseBrowseLabel;
      _dragLabel.Text = StringResources.LicenseTool_LicenseKeyLoadPage_dragToAreaLabel;
      HeaderDescription = StringResources.LicenseTool_LicenseKeyLoadPage_HeaderDescription;
    }

    private void dropAreaPictureBox_DragEnter(object sender, DragEventArgs e) {
      try {
        if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
          var path = DragAndDropHelper.GetDraggedPath(e);
          if (!string.IsNullOrEmpty(path) && File.Exists(path)) {
            var fInfo = new FileInfo(path);
            // This is a substring test against the filter string: for example, a file ending in
            // .lic passes only if ".lic" appears somewhere in that text.
            if (StringResources.LicenseTool_KeyFilesFilter.Contains(fInfo.Extension)) {
              e.Effect = DragDropEffects.Copy;
              return;
            }
          }
        }
      }
      catch (Exception ex) {
        Guard.RegisterException(ex, "[LicenseKeyLoadPage] : dropAreaPictureBox_DragEnter - an error occurred in attempt to process dragged info");
      }

      // Reached for non-file data, missing or filtered-out files, and any exception, so the drop
      // is refused.
      e.Effect = DragDropEffects.None;
    }

    private void dropAreaPictureBox_DragDrop(object sender, DragEventArgs e) {
      try {
        // There is no re-check here, because a drop is only delivered when DragEnter set Copy.
        _pathToFileTextBox.Text = DragAndDropHelper.GetDraggedPath(e);
      }
      catch (Exception ex) {
        Guard.RegisterException(ex, "[LicenseKeyLoadPage] : dropAreaPictureBox_DragDrop - an error occurred in attempt to process dragged item");
      }
    }

    private void pathToFileTextBox_TextChanged(object sender, EventArgs e) {
      // Any empty value, including an empty result from Browse, turns Next off again.
      IsNextPageAvailable = !string.IsNullOrEmpty(_pathToFileTextBox.Text);
    }

    private void browseButton_Click(object sender, EventArgs e) {
      _pathToFileTextBox.Text = PathHelper.GetPathToLoadFile();
    }
  }
}
