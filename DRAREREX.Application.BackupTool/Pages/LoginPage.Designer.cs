namespace DRAREREX.Application.BackupTool.Pages
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using DRAREREX.Framework.UI.OEM;
    using DRAREREX.Framework.UI.WinFormControls;
    using DRAREREX.Framework.UI.WinFormControls.AnimatedImage;
    using DRAREREX.Framework.UI.GraphicControls;

    /// <summary>
    /// Login page in application
    /// </summary>
    public partial class LoginPage
    {
        /// <summary>
        /// The components.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Font defaultFont = FontFactory.MakeCurrentThemeShortSpaceFont(12);
            Color _borderColor = Color.FromArgb(100, 100, 100);
            this._hosts = new ComboBoxWithBorder();

            this._animatedWaitImage = new AnimatedImageBox("{48f082af-6228-4dfa-957b-be8e68f10198}", true)
            {
                Margin = new System.Windows.Forms.Padding(1),
                Visible = false,
                Location = new System.Drawing.Point(519, 46),
            };

            this._buttonDiscoveryCluster = new System.Windows.Forms.Button();
            this._comboClusterNodes = new ComboBoxWithBorder();
            this._login = new System.Windows.Forms.TextBox();
            this._password = new System.Windows.Forms.TextBox();
            this._hostLabel = new System.Windows.Forms.Label();
            this._loginLabel = new System.Windows.Forms.Label();
            this._passwordLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _comboClusterNodes
            // 
            this._comboClusterNodes.BorderColor = _borderColor;
            this._comboClusterNodes.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            this._comboClusterNodes.Font = defaultFont;
            this._comboClusterNodes.FormattingEnabled = true;
            this._comboClusterNodes.Location = new System.Drawing.Point(514, 50);
            this._comboClusterNodes.Name = "_comboClusterNodes";
            this._comboClusterNodes.Size = new System.Drawing.Size(100, 28);
            this._comboClusterNodes.TabIndex = 4;
            this._comboClusterNodes.Visible = false;
            this._comboClusterNodes.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // _buttonDiscoveryCluster
            // 
            this._buttonDiscoveryCluster.Font = FontFactory.MakeCurrentThemeShortSpaceFont(14.117647F, null, FontStyle.Regular, GraphicsUnit.Pixel);
            this._buttonDiscoveryCluster.Location = new System.Drawing.Point(475, 49);
            this._buttonDiscoveryCluster.Name = "_buttonDiscoveryCluster";
            this._buttonDiscoveryCluster.Size = new System.Drawing.Size(35, 23);
            this._buttonDiscoveryCluster.TabIndex = 5;
            this._buttonDiscoveryCluster.Text = ">>";
            this._buttonDiscoveryCluster.Visible = false;
            this._buttonDiscoveryCluster.UseVisualStyleBackColor = true;
            // 
            // _hosts
            // 
            this._hosts.BorderColor = _borderColor;
            this._hosts.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            this._hosts.Font = defaultFont;
            this._hosts.FormattingEnabled = true;
            this._hosts.Location = new System.Drawing.Point(232, 50);
            this._hosts.Name = "_hosts";
            this._hosts.Size = new System.Drawing.Size(239, 28);
            this._hosts.TabIndex = 0;
            // 
            // _login
            // 
            this._login.Font = defaultFont;
            this._login.Location = new System.Drawing.Point(232, 93);
            this._login.Name = "_login";
            this._login.Size = new System.Drawing.Size(239, 26);
            this._login.TabIndex = 1;
            // 
            // _password
            // 
            this._password.Font = defaultFont;
            this._password.Location = new System.Drawing.Point(232, 136);
            this._password.Name = "_password";
            this._password.PasswordChar = '*';
            this._password.Size = new System.Drawing.Size(239, 26);
            this._password.TabIndex = 2;
            // 
            // _hostLabel
            // 
            this._hostLabel.Font = defaultFont;
            this._hostLabel.Location = new System.Drawing.Point(44, 48);
            this._hostLabel.Name = "_hostLabel";
            this._hostLabel.Size = new System.Drawing.Size(180, 23);
            this._hostLabel.TabIndex = 3;
            this._hostLabel.Text = "Host";
            this._hostLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _loginLabel
            // 
            this._loginLabel.Font = defaultFont;
            this._loginLabel.Location = new System.Drawing.Point(44, 92);
            this._loginLabel.Name = "_loginLabel";
            this._loginLabel.Size = new System.Drawing.Size(180, 21);
            this._loginLabel.TabIndex = 4;
            this._loginLabel.Text = "Login";
            this._loginLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _passwordLabel
            // 
            this._passwordLabel.Font = defaultFont;
            this._passwordLabel.Location = new System.Drawing.Point(44, 135);
            this._passwordLabel.Name = "_passwordLabel";
            this._passwordLabel.Size = new System.Drawing.Size(180, 20);
            this._passwordLabel.TabIndex = 5;
            this._passwordLabel.Text = "Password";
            this._passwordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LoginPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._passwordLabel);
            this.Controls.Add(this._loginLabel);
            this.Controls.Add(this._hostLabel);
            this.Controls.Add(this._password);
            this.Controls.Add(this._login);
            this.Controls.Add(this._hosts);
            this.Controls.Add(this._comboClusterNodes);
            this.Controls.Add(this._buttonDiscoveryCluster);
            this.Controls.Add(this._animatedWaitImage);
            foreach (Control _control in this.Controls)
            {
                _control.Location = new Point(_control.Location.X, _control.Location.Y + OemBackupWizard.LoginPageNegativeOffsent.WhereDefaultValue());
            }
            this.Name = "LoginPage";
            this.Size = new System.Drawing.Size(623, 213);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// The _login.
        /// </summary>
        private TextBox _login;

        /// <summary>
        /// The _password.
        /// </summary>
        private TextBox _password;

        /// <summary>
        /// The _host.
        /// </summary>
        private ComboBoxWithBorder _hosts;

        /// <summary>
        /// The _host label.
        /// </summary>
        private Label _hostLabel;

        /// <summary>
        /// The _login label.
        /// </summary>
        private Label _loginLabel;

        /// <summary>
        /// The _password label.
        /// </summary>
        private Label _passwordLabel;

        /// <summary>
        /// The _button discovery cluster.
        /// </summary>
        private Button _buttonDiscoveryCluster;

        /// <summary>
        /// The _combo cluster nodes.
        /// </summary>
        private ComboBoxWithBorder _comboClusterNodes;

        /// <summary>
        /// The _animated wait image.
        /// </summary>
        private AnimatedImageBox _animatedWaitImage;
    }
}
