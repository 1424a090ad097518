using System;
using System.Drawing;
using System.Windows.Forms;
using DRAREREX.BusinessLayer.Contracts.Security;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;

namespace DRAREREX.Framework.UI.WinFormControls
{
    /// <summary>
    /// Asks the signed-in user for a new password (typed twice) and, where allowed, a new login name; it shows
    /// why the change is asked for. OK is allowed once the name is not empty and both passwords are the same and
    /// not empty. The caller applies the change (ISecurityManager.Rename/SetPassword).
    /// </summary>
    public class ChangePasswordDialog : Form
    {
        private readonly TextBox _userName;
        private readonly TextBox _password;
        private readonly TextBox _confirmation;
        private readonly Label _error;
        private readonly Button _ok;

        public ChangePasswordDialog(ISecurityManager securityManager, string description, bool changeUserName)
        {
            Guard.ArgumentNotNull(securityManager, "securityManager");

            LocalizedMessageBox.SetDialogStyle(this, StringResources.ChangePasswordDialog_Caption);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
            var descriptionLabel = new Label { Text = description ?? string.Empty, AutoSize = true, MaximumSize = new Size(420, 0), Margin = new Padding(0, 0, 0, 12) };
            layout.Controls.Add(descriptionLabel, 0, 0);
            layout.SetColumnSpan(descriptionLabel, 2);

            _userName = addField(layout, 1, StringResources.ChangePasswordDialog_UserNameLabel, false);
            _userName.Text = securityManager.CurrentUser == null ? string.Empty : securityManager.CurrentUser.Name;
            _userName.ReadOnly = !changeUserName;
            _password = addField(layout, 2, StringResources.ChangePasswordDialog_PasswordLabel, true);
            _confirmation = addField(layout, 3, StringResources.ChangePasswordDialog_ConfirmationLabel, true);

            _error = new Label { AutoSize = true, ForeColor = Color.Red, Margin = new Padding(0, 6, 0, 6) };
            layout.Controls.Add(_error, 0, 4);
            layout.SetColumnSpan(_error, 2);

            _ok = new Button { Text = StringResources.Global_OkButton, DialogResult = DialogResult.OK, AutoSize = true };
            var cancel = new Button { Text = StringResources.Global_CancelButton, DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(_ok);
            layout.Controls.Add(buttons, 0, 5);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            AcceptButton = _ok;
            CancelButton = cancel;

            _userName.TextChanged += (s, e) => validate();
            _password.TextChanged += (s, e) => validate();
            _confirmation.TextChanged += (s, e) => validate();
            validate();
        }

        public string UserName => _userName.Text.Trim();

        public string Password => _password.Text;

        private static TextBox addField(TableLayoutPanel layout, int row, string caption, bool isPassword)
        {
            layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(0, 6, 12, 0) }, 0, row);
            var textBox = new TextBox { Width = 240, UseSystemPasswordChar = isPassword };
            layout.Controls.Add(textBox, 1, row);
            return textBox;
        }

        private void validate()
        {
            var passwordsDiffer = _password.Text != _confirmation.Text;
            _error.Text = passwordsDiffer && _confirmation.Text.Length > 0 ? StringResources.ChangePasswordDialog_PasswordsDiffer : string.Empty;
            _ok.Enabled = UserName.Length > 0 && _password.Text.Length > 0 && !passwordsDiffer;
        }
    }
}
