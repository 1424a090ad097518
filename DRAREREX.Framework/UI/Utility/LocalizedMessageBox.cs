using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility.DependencyInjector;

namespace DRAREREX.Framework.UI.Utility
{
    /// <summary>
    /// A message box in the program's language: its buttons take their texts from StringResources (the system's
    /// message box names them in the system's). Called off the UI thread, it shows itself on the owner's thread,
    /// or on the program's (the ISynchronizeInvoke registered in the ServiceLocator) when it has no owner.
    /// </summary>
    public static class LocalizedMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return Show(owner, text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var invoker = (owner as ISynchronizeInvoke) ?? ServiceLocator.GetInstanceOrDefault<ISynchronizeInvoke>();
            if (invoker != null && invoker.InvokeRequired)
                return (DialogResult)invoker.Invoke(new Func<DialogResult>(() => Show(owner, text, caption, buttons, icon)), null);

            using (var form = new MessageForm(text, caption, buttons, icon))
                return owner != null ? form.ShowDialog(owner) : form.ShowDialog();
        }

        /// <summary>A small fixed dialog, centred on its owner, that sizes itself to its content.</summary>
        internal static void SetDialogStyle(Form form, string caption)
        {
            form.Text = caption;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MinimizeBox = form.MaximizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.AutoSize = true;
            form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            form.Padding = new Padding(12);
        }

        private class MessageForm : Form
        {
            public MessageForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                SetDialogStyle(this, caption);

                var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 2, Dock = DockStyle.Fill };
                var image = iconOf(icon);
                if (image != null)
                    layout.Controls.Add(new PictureBox { Image = image.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
                layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(480, 0), Margin = new Padding(0, 6, 0, 12) }, 1, 0);

                var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
                foreach (var result in resultsOf(buttons))
                {
                    var button = new Button { Text = textOf(result), DialogResult = result, AutoSize = true, MinimumSize = new Size(80, 0) };
                    buttonPanel.Controls.Add(button);
                    if (AcceptButton == null)
                        AcceptButton = button;
                    if (result == DialogResult.Cancel || result == DialogResult.No || buttons == MessageBoxButtons.OK)
                        CancelButton = button;
                }
                layout.Controls.Add(buttonPanel, 0, 1);
                layout.SetColumnSpan(buttonPanel, 2);
                Controls.Add(layout);
            }

            // The buttons from right to left; the first is the default one.
            private static DialogResult[] resultsOf(MessageBoxButtons buttons)
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OKCancel: return new[] { DialogResult.Cancel, DialogResult.OK };
                    case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Ignore, DialogResult.Retry, DialogResult.Abort };
                    case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Cancel, DialogResult.No, DialogResult.Yes };
                    case MessageBoxButtons.YesNo: return new[] { DialogResult.No, DialogResult.Yes };
                    case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Cancel, DialogResult.Retry };
                    default: return new[] { DialogResult.OK };
                }
            }

            private static string textOf(DialogResult result)
            {
                switch (result)
                {
                    case DialogResult.Cancel: return StringResources.Global_CancelButton;
                    case DialogResult.Abort: return StringResources.Global_AbortButton;
                    case DialogResult.Retry: return StringResources.Global_RetryButton;
                    case DialogResult.Ignore: return StringResources.Global_IgnoreButton;
                    case DialogResult.Yes: return StringResources.Global_YesButton;
                    case DialogResult.No: return StringResources.Global_NoButton;
                    default: return StringResources.Global_OkButton;
                }
            }

            private static Icon iconOf(MessageBoxIcon icon)
            {
                switch (icon)
                {
                    case MessageBoxIcon.Error: return SystemIcons.Error;
                    case MessageBoxIcon.Warning: return SystemIcons.Warning;
                    case MessageBoxIcon.Question: return SystemIcons.Question;
                    case MessageBoxIcon.Information: return SystemIcons.Information;
                    default: return null;
                }
            }
        }
    }
}
