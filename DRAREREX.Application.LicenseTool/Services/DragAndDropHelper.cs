/*
 * Supports dragging a file out of a control and reading a path dropped onto a control, using the
 * Windows Forms FileDrop format.
 */
using System.IO;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils;

namespace DRAREREX.Application.LicenseTool.Services
{
    internal static class DragAndDropHelper
    {
        public static void DoDragAndDrop(this Control ctrl, string pathToFile)
        {

            // A drag starts only for a file that exists; otherwise the call only logs, and nothing
            // is dragged.
            if (File.Exists(pathToFile))
            {
                var files = new[] {pathToFile};
                var data = new DataObject(DataFormats.FileDrop, files);
                // The same one-element path array is also offered in the string format, so drop
                // targets asking for that format get data too.
                data.SetData(DataFormats.StringFormat, files);
                ctrl.DoDragDrop(data, DragDropEffects.Copy);
            }
            else
            {
                Framework.BaseUtils.Logging.Log.Info(
                    "[DragAndDropHelper] : DoDragAndDrop - empty path passed to the drag and drop method");
            }
        }

        public static string GetDraggedPath(DragEventArgs e)
        {
            var result = string.Empty;
            // If the data is not a file drop, the cast yields null and an empty string is
            // returned; when several files are dropped, only the first path is used.
            var data = e.Data.GetData(DataFormats.FileDrop) as System.Array;
            if (data != null)
            {
                result = data.GetValue(0).ToString();
                
            }
            return result;
        }
    }
}
