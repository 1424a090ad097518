using System;
using System.Windows.Forms;

namespace DRAREREX.Framework.UI.WinFormControls
{
    public static class ControlExtensions
    {
        /// <summary>Hides the control for good: a later Visible = true hides it again.</summary>
        public static void SetNotVisiblePermanently(this Control control)
        {
            control.Visible = false;
            control.VisibleChanged += hideAgain;
        }

        private static void hideAgain(object sender, EventArgs e)
        {
            var control = (Control)sender;
            if (control.Visible)
                control.Visible = false;
        }
    }
}
