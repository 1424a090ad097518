/*
 * Shows Windows Forms file dialogs for choosing where to save a license key or an activation
 * request, and which key file to load. Each method returns the chosen full path, or an empty
 * string when the dialog is closed without OK, so callers test for empty rather than null.
 */
using System.Windows.Forms;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool.State.ItemType;

namespace DRAREREX.Application.LicenseTool.Services
{
    internal static class PathHelper
    {
        public static string GetPathToSaveLicneseFile(string defaultName="",string defaultExt = "")
        {
            // Uses the key-file filter; defaultName prefills the file name and defaultExt is the
            // extension the dialog adds when the user types a name without one.
            return GetPathToSaveFile(StringResources.LicenseTool_SaveKeyDialogTitle, StringResources.LicenseTool_KeyFilesFilter, defaultName, defaultExt);
        }

        public static string GetPathToSaveActivationRequestFile(string defaultName="",string defaultExt = "")
        {
            // A null filter gives the dialog no file-type list, so any name and extension can be
            // chosen.
            return GetPathToSaveFile(StringResources.LicenseTool_SaveActivationRequestDialogTitle, null, defaultName, defaultExt);
        }

        public static string GetPathToSaveFile(string windowTitle, string fileFilter, string defaultName="", string defaultExt="")
        {
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so the relative ".." start folder resolves the same way on later calls.
            var fileDialog = new SaveFileDialog
                                 {
                                     InitialDirectory = "..",
                                     Filter = fileFilter,
                                     RestoreDirectory = true,
                                     Title = windowTitle,
                                     DefaultExt = defaultExt,
                                     FileName = defaultName
                                 };

            if (fileDialog.ShowDialog() == DialogResult.OK)
                return fileDialog.FileName;
            return string.Empty;
        }
        
        public static string GetPathToLoadFile()
        {
            // The load dialog uses the same key-file filter as saving a license file, with the
            // load title.
            var fileDialog = new OpenFileDialog
                                 {
                                     InitialDirectory = "..",
                                     Filter = StringResources.LicenseTool_KeyFilesFilter,
                                     RestoreDirectory = true,
                                     Title = StringResources.LicenseTool_LoadKeyDialogTitle
                                 };

            if (fileDialog.ShowDialog() == DialogResult.OK)
                return fileDialog.FileName;
            return string.Empty;
        }
    }
}
