using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAREREX.Framework.UI.Contracts.WinFormsControls;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Framework.UI.WinFormControls
{
    /// <summary>
    /// The connection window: a server from the known hosts or typed by hand, a user name and a password. Connect asks
    /// for the connection once a server is named; an empty one is refused with a message.
    /// </summary>
    public class ConnectionForm : Form, IConnectionForm
    {
        private ICollection<ConnectionNode> _hostNames;

        private ComboBox _hosts;
        private TextBox _login;
        private TextBox _password;
        private Label _hostLabel;
        private Label _loginLabel;
        private Label _passwordLabel;
        private Button _connectButton;
        private Button _cancelButton;

        /// <param name="skinId">The skin of the window; the product has one look (ThemeManager), so it names no other.</param>
        /// <param name="overridedBackground">A background in place of the skin's, if any.</param>
        public ConnectionForm(string skinId, Bitmap overridedBackground)
        {
            InitializeComponent();
            if (overridedBackground != null)
                BackgroundImage = overridedBackground;

            Text = StringResources.ConnectionForm_FormCaptionText;
            _hostLabel.Text = StringResources.ConnectionForm_HostLabel;
            _loginLabel.Text = StringResources.ConnectionForm_UserNameLabel;
            _passwordLabel.Text = StringResources.ConnectionForm_PasswordLabel;
            _connectButton.Text = StringResources.ConnectionForm_ConnectButton;
            _cancelButton.Text = StringResources.Global_CancelButton;
        }

        public event EventHandler ConnectRequested;

        public string HostName
        {
            get { return _hosts.Text.Trim(); }
            set { _hosts.Text = value; }
        }

        public string UserName
        {
            get { return _login.Text; }
            set { _login.Text = value; }
        }

        public string Password
        {
            get { return _password.Text; }
            set { _password.Text = value; }
        }

        public string Url
        {
            get { return _hostNames?.FirstOrDefault(o => o.HostName == HostName)?.Url ?? string.Empty; }
        }

        public bool IsConnecting
        {
            set
            {
                foreach (Control control in Controls)
                    control.Enabled = !value;
                UseWaitCursor = value;
            }
        }

        public void SetHostNames(ICollection<ConnectionNode> hostNames)
        {
            _hostNames = hostNames;
            var text = _hosts.Text;
            _hosts.BeginUpdate();
            _hosts.Items.Clear();
            _hosts.Items.AddRange(hostNames.Select(o => o.HostName).Distinct().OrderBy(o => o).ToArray<object>());
            _hosts.EndUpdate();
            _hosts.Text = text;
        }

        public void ShowError(string message)
        {
            LocalizedMessageBox.Show(this, message, StringResources.ConnectionForm_FormCaptionText, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void connectButton_Click(object sender, EventArgs e)
        {
            if (HostName == string.Empty)
            {
                ShowError(StringResources.ConnectionForm_EmptyHostName);
                _hosts.Focus();
                return;
            }
            ConnectRequested?.Invoke(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            _hostLabel = new Label();
            _loginLabel = new Label();
            _passwordLabel = new Label();
            _hosts = new ComboBox();
            _login = new TextBox();
            _password = new TextBox();
            _connectButton = new Button();
            _cancelButton = new Button();
            SuspendLayout();
            // 
            // _hostLabel
            // 
            _hostLabel.Location = new Point(12, 20);
            _hostLabel.Name = "_hostLabel";
            _hostLabel.Size = new Size(120, 23);
            _hostLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // _loginLabel
            // 
            _loginLabel.Location = new Point(12, 56);
            _loginLabel.Name = "_loginLabel";
            _loginLabel.Size = new Size(120, 23);
            _loginLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // _passwordLabel
            // 
            _passwordLabel.Location = new Point(12, 92);
            _passwordLabel.Name = "_passwordLabel";
            _passwordLabel.Size = new Size(120, 23);
            _passwordLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // _hosts
            // 
            _hosts.Location = new Point(140, 20);
            _hosts.Name = "_hosts";
            _hosts.Size = new Size(220, 23);
            _hosts.TabIndex = 0;
            // 
            // _login
            // 
            _login.Location = new Point(140, 56);
            _login.Name = "_login";
            _login.Size = new Size(220, 23);
            _login.TabIndex = 1;
            // 
            // _password
            // 
            _password.Location = new Point(140, 92);
            _password.Name = "_password";
            _password.PasswordChar = '*';
            _password.Size = new Size(220, 23);
            _password.TabIndex = 2;
            // 
            // _connectButton
            // 
            _connectButton.Location = new Point(164, 136);
            _connectButton.Name = "_connectButton";
            _connectButton.Size = new Size(95, 27);
            _connectButton.TabIndex = 3;
            _connectButton.Click += connectButton_Click;
            // 
            // _cancelButton
            // 
            _cancelButton.Location = new Point(265, 136);
            _cancelButton.Name = "_cancelButton";
            _cancelButton.Size = new Size(95, 27);
            _cancelButton.TabIndex = 4;
            _cancelButton.Click += (s, e) => Close();
            // 
            // ConnectionForm
            // 
            AcceptButton = _connectButton;
            CancelButton = _cancelButton;
            ClientSize = new Size(384, 181);
            Controls.Add(_hostLabel);
            Controls.Add(_loginLabel);
            Controls.Add(_passwordLabel);
            Controls.Add(_hosts);
            Controls.Add(_login);
            Controls.Add(_password);
            Controls.Add(_connectButton);
            Controls.Add(_cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConnectionForm";
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
