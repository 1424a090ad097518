using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.Framework.UI.WinFormControls
{
    /// <summary>A window of the program, with its caption and icon; closing the main one ends the program (AppContext).</summary>
    public class TemplateForm : Form
    {
        public TemplateForm(string caption, Icon icon, bool mainForm)
        {
            Text = caption;
            Icon = icon;
        }
    }
}
