/*
 * Collects the server, an optional cluster node, a user name and a password for the wizard. The
 * host combo is filled from a collection of ConnectionNode entries, and the cluster combo from a
 * second list that the owner supplies after a discovery started through the DiscoveryCluster
 * event. While discovery runs, IsSearching shows a wait image that a 50 ms timer animates.
 * SetClusterNodes ends the search and shows the cluster combo again. Url then resolves the chosen
 * cluster node or host to its address.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.OEM;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.UI.WinFormControls.AnimatedImage;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;
using Timer = System.Windows.Forms.Timer;

namespace DRAREREX.Application.LicenseTool.Pages
{
    public partial class LoginPage : BasePage
    {
        #region Fields...
        /// <summary>
        /// Drives the wait image's animation while IsSearching is true; one frame step per tick.
        /// </summary>
        private Timer _searchingTimer;
        /// <summary>
        /// Last collection passed to SetHostNames; Url searches it when no cluster node matches.
        /// </summary>
        private ICollection<ConnectionNode> _hostCollections;
        /// <summary>
        /// Last list passed to SetClusterNodes; Url checks it before the host collection.
        /// </summary>
        private IList<ConnectionNode> _clusterNodeCollections;
        #endregion

        #region Constructor...
        public LoginPage()
        {
            InitializeComponent();

            Header = StringResources.LicenseTool_LoginPageHeader;
            HeaderDescription = StringResources.LicenseTool_LoginPageDescription;
            _hostLabel.Text = StringResources.LicenseTool_HostLabel;
            _loginLabel.Text = StringResources.LicenseTool_UserNameLabel;
            _passwordLabel.Text = StringResources.LicenseTool_PasswordLabel;

            _password.KeyDown += password_KeyDown;
            _hosts.TextChanged += hosts_TextChanged;
            // Upper-cases letters as they are typed, so typed host names come out as capitals;
            // pasted text is not changed.
            _hosts.KeyPress += (s, e) =>
                                   {
                                       if (char.IsLetter(e.KeyChar))
                                           e.KeyChar = char.ToUpper(e.KeyChar);
                                   };
            // Suggestions are drawn from the combo's own items, which SetHostNames keeps current.
            _hosts.AutoCompleteSource = AutoCompleteSource.ListItems;
            _hosts.AutoCompleteMode = AutoCompleteMode.SuggestAppend;

            _searchingTimer = new Timer {Interval = 50};
            _searchingTimer.Tick += searchingTimer_Tick;
        }
        #endregion

        #region Public Methods...
        /// <summary>
        /// Updates the host list in place instead of clearing it, so the typed text and caret
        /// survive a refresh. For example, old items [A, B] and new names [B, C] remove A and
        /// append C, giving [B, C]. Names are sorted first, and the local machine name, matched
        /// ignoring case, is moved to the front. Names that are new to the list are appended after
        /// the kept ones. Item checks use exact string equality.
        /// </summary>
        public void SetHostNames(ICollection<ConnectionNode> hostCollections, bool hostname = false)
        {
            _hostCollections = hostCollections;
            // Item changes can reset the edit selection, so it is saved here and restored after
            // EndUpdate.
            var selectionStart = _hosts.SelectionStart;
            var selectionLength = _hosts.SelectionLength;
            var newItems =
                (from o in hostCollections
                 select o.HostName).OrderBy(o => o).ToList();
            var localHiostItem = newItems.Find(o => o.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));
            if (localHiostItem != null)
            {
                newItems.Remove(localHiostItem);
                newItems.Insert(0, localHiostItem);
            }
            var oldItems = _hosts.Items.OfType<string>().ToArray();
            _hosts.BeginUpdate();
            foreach (var oldItem in oldItems)
            {
                if (!newItems.Contains(oldItem))
                    _hosts.Items.Remove(oldItem);
            }
            foreach (var newItem in newItems.Where(newItem => oldItems.All(item => item != newItem)))
                _hosts.Items.Add(newItem);
            _hosts.EndUpdate();
            _hosts.SelectionStart = selectionStart;
            _hosts.SelectionLength = selectionLength;
        }
        /// <summary>
        /// Ends any running search, then refills the cluster combo with sorted node names. The node
        /// named by selectedNode is selected if one matches ignoring case. Otherwise, including
        /// when selectedNode is empty, the first entry is selected. The combo is shown only when it
        /// has entries, so an empty list leaves it hidden.
        /// </summary>
        public void SetClusterNodes(IList<ConnectionNode> hostCollections, string selectedNode)
        {
            IsSearching = false;
            _clusterNodeCollections = hostCollections;
            _comboClusterNodes.Items.Clear();
            _comboClusterNodes.Items.AddRange((from o in hostCollections
                                               select o.ClusterNodeName).OrderBy(o => o).ToArray());
            ConnectionNode foundNode = null;
            if (selectedNode != string.Empty)
                foundNode =
                    hostCollections.
                        FirstOrDefault(o => string.Equals(o.ClusterNodeName, selectedNode,
                                                          StringComparison.OrdinalIgnoreCase));
            if (foundNode != null)
                _comboClusterNodes.SelectedItem = foundNode.ClusterNodeName;
            else
                if (hostCollections.Any())
                    _comboClusterNodes.SelectedIndex = 0;
            _comboClusterNodes.Visible = _comboClusterNodes.Items.Count > 0;
        }
        #endregion

        #region Properties...
        /// <summary>
        /// Cluster node names are tried first, then host names, both with exact ordinal equality.
        /// If neither matches, or no collections have been set, the result is an empty string.
        /// </summary>
        public string Url
        {
            get
            {
                if (_clusterNodeCollections != null && _clusterNodeCollections.Any())
                {
                    ConnectionNode found =
                        _clusterNodeCollections.FirstOrDefault(o => o.ClusterNodeName == ClusterNodeName);
                    if (found != null)
                        return found.Url;
                }
                ConnectionNode foundNode = _hostCollections != null
                                               ? _hostCollections.FirstOrDefault(o => o.HostName == HostName)
                                               : null;
                if (foundNode != null)
                    return foundNode.Url;
                return string.Empty;
            }
        }
        public string HostName 
        { 
            get 
            { 
                return _hosts.Text; 
            } 
            set
            {
                _hosts.Text = value;
            }
        }
        public string UserName
        {
            get
            {
                return _login.Text;
            }
            set
            {
                _login.Text = value;
            }
        }
        public string Password
        {
            get { return _password.Text; }
            set
            {
                _password.Text = value;
            }
        }
        /// <summary>
        /// Forwards subscriptions straight to the discovery button's Click, so handlers receive the
        /// button as sender.
        /// </summary>
        public event EventHandler DiscoveryCluster
        {
            add { _buttonDiscoveryCluster.Click += value; }
            remove { _buttonDiscoveryCluster.Click -= value; }
        }
        /// <summary>
        /// Set-only. Passing true shows the wait image, starts the animation timer and hides the
        /// cluster combo. Passing false does not show the combo again; SetClusterNodes does that
        /// when results arrive.
        /// </summary>
        public bool IsSearching
        {
            set
            {
                _animatedWaitImage.Visible = value;
                _searchingTimer.Enabled = value;
                if (value)
                    _comboClusterNodes.Visible = false;
            }
        }
        public string ClusterNodeName
        {
            get
            {
                return _comboClusterNodes.Text;
            }
            set
            {
                _comboClusterNodes.Text = value;
            }
        }
        #endregion

        #region Private method...
        /// <summary>
        /// Any edit to the host invalidates the previously found cluster nodes. The discovery
        /// button shows only while no list item is selected, for example when a host name is typed
        /// by hand.
        /// </summary>
        private void hosts_TextChanged(object sender, EventArgs e)
        {
            _comboClusterNodes.Items.Clear();
            _clusterNodeCollections = null;
            _buttonDiscoveryCluster.Visible = _hosts.SelectedItem == null;
        }
        /// <summary>
        /// Enter in the password box advances the wizard, the same way as pressing the login
        /// button.
        /// </summary>
        private void password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                OnNextPageRequested();
        }
        private void loginButton_Click(object sender, EventArgs e)
        {
            OnNextPageRequested();
        }
        private void searchingTimer_Tick(object sender, EventArgs e)
        {
            _animatedWaitImage.ProcessAnimation();
        }
        #endregion

        #region Disposable
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            if (disposing && (_searchingTimer != null))
                _searchingTimer.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Inner controls...
        private System.ComponentModel.IContainer components;
        private ComboBoxWithBorder _hosts;
        private ComboBoxWithBorder _comboClusterNodes;
        private Button _buttonDiscoveryCluster;
        private TextBox _login;
        private TextBox _password;
        private Label _hostLabel;
        private Label _loginLabel;
        private Label _passwordLabel;
        private AnimatedImageBox _animatedWaitImage;

        /// <summary>
        /// After the controls are added, every one of them is shifted vertically by an offset read
        /// from OemLicenseWizard. This moves the whole form block without changing the fixed
        /// positions below.
        /// </summary>
        private void InitializeComponent()
        {
            _hosts = new ComboBoxWithBorder();
            _buttonDiscoveryCluster = new Button();
            _comboClusterNodes = new ComboBoxWithBorder();
            _login = new TextBox();
            _password = new TextBox();
            _hostLabel = new Label();
            _loginLabel = new Label();
            _passwordLabel = new Label();
            SuspendLayout();
            // 
            // _animatedWaitImage
            // 
            _animatedWaitImage = new AnimatedImageBox("{48f082af-6228-4dfa-957b-be8e68f10198}", true);
            _animatedWaitImage.Margin = new Padding(1);
            _animatedWaitImage.Visible = false;
            _animatedWaitImage.Location = new System.Drawing.Point(519, 46);
            // 
            // _comboClusterNodes
            // 
            _comboClusterNodes.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
            _comboClusterNodes.BorderStyle = ButtonBorderStyle.Solid;
            _comboClusterNodes.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(12F);
            _comboClusterNodes.FormattingEnabled = true;
            _comboClusterNodes.Location = new System.Drawing.Point(514, 50);
            _comboClusterNodes.Name = "_comboClusterNodes";
            _comboClusterNodes.Size = new System.Drawing.Size(100, 28);
            _comboClusterNodes.TabIndex = 4;
            _comboClusterNodes.Visible = false;
            // 
            // _buttonDiscoveryCluster
            // 
            _buttonDiscoveryCluster.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(14.11765F, null, FontStyle.Regular, GraphicsUnit.Pixel);
            _buttonDiscoveryCluster.Location = new System.Drawing.Point(475, 49);
            _buttonDiscoveryCluster.Name = "_buttonDiscoveryCluster";
            _buttonDiscoveryCluster.Size = new System.Drawing.Size(35, 23);
            _buttonDiscoveryCluster.TabIndex = 5;
            _buttonDiscoveryCluster.Text = ">>";
            _buttonDiscoveryCluster.Visible = false;
            _buttonDiscoveryCluster.UseVisualStyleBackColor = true;
            _hosts.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
            _hosts.BorderStyle = ButtonBorderStyle.Solid;
            _hosts.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(12F);
            _hosts.FormattingEnabled = true;
            _hosts.Location = new System.Drawing.Point(232, 50);
            _hosts.Name = "_hosts";
            _hosts.Size = new System.Drawing.Size(239, 28);
            _hosts.TabIndex = 0;
            // 
            // _login
            // 
            _login.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(12F);
            _login.Location = new System.Drawing.Point(232, 93);
            _login.Name = "_login";
            _login.Size = new System.Drawing.Size(239, 26);
            _login.TabIndex = 1;
            // 
            // _password
            // 
            _password.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(12F);
            _password.Location = new System.Drawing.Point(232, 136);
            _password.Name = "_password";
            _password.PasswordChar = '*';
            _password.Size = new System.Drawing.Size(239, 26);
            _password.TabIndex = 2;
            // 
            // _hostLabel
            // 
            _hostLabel.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(12F);
            _hostLabel.Location = new System.Drawing.Point(44, 48);
            _hostLabel.Name = "_hostLabel";
            _hostLabel.Size = new System.Drawing.Size(180, 23);
            _hostLabel.TabIndex = 3;
            _hostLabel.Text = "Host";
            _hostLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _loginLabel
            // 
            _loginLabel.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(12F);
            _loginLabel.Location = new System.Drawing.Point(44, 92);
            _loginLabel.Name = "_loginLabel";
            _loginLabel.Size = new System.Drawing.Size(180, 21);
            _loginLabel.TabIndex = 4;
            _loginLabel.Text = "Login";
            _loginLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _passwordLabel
            // 
            _passwordLabel.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(12F);
            _passwordLabel.Location = new System.Drawing.Point(44, 135);
            _passwordLabel.Name = "_passwordLabel";
            _passwordLabel.Size = new System.Drawing.Size(180, 20);
            _passwordLabel.TabIndex = 5;
            _passwordLabel.Text = "Password";
            _passwordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LoginPage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(_passwordLabel);
            Controls.Add(_loginLabel);
            Controls.Add(_hostLabel);
            Controls.Add(_password);
            Controls.Add(_login);
            Controls.Add(_hosts);
            Controls.Add(_comboClusterNodes);
            Controls.Add(_buttonDiscoveryCluster);
            Controls.Add(_animatedWaitImage);
            foreach (var control in Controls)
            {
                var each = (Control)control;
                each.Location = new System.Drawing.Point(each.Location.X, each.Location.Y + OemLicenseWizard.LoginPageNegativeOffsent.WhereDefaultValue(0));
            }
            Name = "LoginPage";
            Size = new System.Drawing.Size(623, 213);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
