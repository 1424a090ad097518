using System;
using System.Reflection;
using System.Windows.Forms;

namespace DRAREREX.Application.Common
{
    public static class RadioButtonHelper
    {
        private static readonly MethodInfo _onClick = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Selects the radio button as a click does: it is checked and its Click handlers run (also while the
        /// form is not shown yet, where PerformClick does nothing). Null selects nothing.
        /// </summary>
        public static void Select(RadioButton radioButton)
        {
            if (radioButton == null)
                return;
            radioButton.Checked = true;
            _onClick.Invoke(radioButton, new object[] { EventArgs.Empty });
        }
    }
}
