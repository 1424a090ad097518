/*
 * Collects the host, user name and password for the wizard and turns the chosen host or cluster
 * node into a connection URL. SetHostNames fills the host combo, and SetClusterNodes fills the
 * node combo after a discovery that callers start through the DiscoveryCluster event. Url prefers
 * a matching cluster node over the host. Editing the host text clears the node list, and the
 * discovery button is shown only when the text is not a selected list item. While IsSearching is
 * true, a timer drives the wait animation, and pressing Return in the password box requests the
 * next page.
 */
namespace DRAREREX.Application.BackupTool.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using DRAREREX.Framework.UI.LocalizableResources;
    using DRAREREX.Framework.UI.Utility;
    using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;

    using DRAREREX.Framework.Utility;

    /// <summary>
    /// Login page in application
    /// </summary>
    public partial class LoginPage : BasePage
    {
        private Timer _searchingTimer;
        private ICollection<ConnectionNode> _hostCollections;
        private IList<ConnectionNode> _clusterNodeCollections;

    /// <summary>
    /// Initializes a new instance of the <see cref="LoginPage"/> class.
    /// </summary>
    public LoginPage()
    {
        this.InitializeComponent();

        this.Header = StringResources.LicenseTool_LoginPageHeader;
        this.HeaderDescription = StringResources.LicenseTool_LoginPageDescription;

        this._hostLabel.Text = StringResources.LicenseTool_HostLabel;
        this._loginLabel.Text = StringResources.LicenseTool_UserNameLabel;
        this._passwordLabel.Text = StringResources.LicenseTool_PasswordLabel;

        this._password.KeyDown += this.password_KeyDown;

        this._hosts.TextChanged += this.hosts_TextChanged;
        // Typed letters are upper-cased as they are entered. Text set through HostName or picked
        // from the list keeps its own casing.
        this._hosts.KeyPress += (s, e) =>
        {
            if (char.IsLetter(e.KeyChar))
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        };
        // Suggestions come from the combo's own items, so only hosts already passed to
        // SetHostNames are offered.
        this._hosts.AutoCompleteSource = AutoCompleteSource.ListItems;
        this._hosts.AutoCompleteMode = AutoCompleteMode.SuggestAppend;

        this._searchingTimer = new Timer();
        // Each 50 ms tick calls ProcessAnimation on the wait image, but only while IsSearching has
        // enabled the timer.
        this._searchingTimer.Interval = 50;
        this._searchingTimer.Tick += this.searchingTimer_Tick;
    }
    /// <summary>
    /// Keeps the collection for later Url lookups and updates the combo items in place instead of
    /// clearing them, so the text being typed and its caret survive the refresh.
    /// </summary>
    public void SetHostNames(ICollection<ConnectionNode> hostCollections, bool hostname = false)
    {
        this._hostCollections = hostCollections;
        int oldSelectionStart = this._hosts.SelectionStart;
        int oldSelectionLength = this._hosts.SelectionLength;
        // Names are sorted with the default string comparer before the local machine is moved to
        // the front. For example, hosts B, A and the local C give C, A, B.
        List<string> orderedHostCollection = hostCollections.Select(o => o.HostName).OrderBy(o => o).ToList();

        // The machine name is matched case-insensitively, and the entry keeps the casing from the
        // collection.
        var localHost = orderedHostCollection.Find(o => o.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));
        if (localHost != null)
        {
            orderedHostCollection.Remove(localHost);
            orderedHostCollection.Insert(0, localHost);
        }

        // The old items are copied first, because items are removed from the combo inside the loop
        // below.
        string[] oldItems = this._hosts.Items.OfType<string>().ToArray();

        this._hosts.BeginUpdate();
        foreach (string oldItem in oldItems)
        {
            if (!orderedHostCollection.Contains(oldItem))
            {
                                this._hosts.Items.Remove(oldItem);
            }
        }

        // Only names not already present are added, and they are appended at the end. With A and B
        // already listed and the new order C, A, B, D, the combo shows A, B, C, D.
        foreach (string newItem in orderedHostCollection.Where(newItem => oldItems.All(item => item != newItem)))
        {
            this._hosts.Items.Add(newItem);
        }

        this._hosts.EndUpdate();

        // Puts back the caret and selection that were captured before the item changes.
        this._hosts.SelectionStart = oldSelectionStart;
        this._hosts.SelectionLength = oldSelectionLength;
    }

    /// <summary>
    /// Ends the searching state and replaces the whole node list, sorted by node name.
    /// hostCollections must not be null.
    /// </summary>
    public void SetClusterNodes(IList<ConnectionNode> hostCollections, string selectedNode)
    {
        this.IsSearching = false;
        this._clusterNodeCollections = hostCollections;
        this._comboClusterNodes.Items.Clear();
        this._comboClusterNodes.Items.AddRange(
            hostCollections.Select(o => o.ClusterNodeName).OrderBy(o => o).ToArray());

        ConnectionNode selectedConnectionNode = null;
        if (selectedNode != string.Empty)
        {
            selectedConnectionNode = hostCollections.FirstOrDefault(o => string.Equals(o.ClusterNodeName, selectedNode, StringComparison.OrdinalIgnoreCase));
        }

        if (selectedConnectionNode != null)
        {
            this._comboClusterNodes.SelectedItem = selectedConnectionNode.ClusterNodeName;
        }
        else if (hostCollections.Any())
        {
            // If no node matches selectedNode, the first node in sorted order is chosen.
            this._comboClusterNodes.SelectedIndex = 0;
        }

        // The node combo is visible only when discovery returned at least one node.
        this._comboClusterNodes.Visible = this._comboClusterNodes.Items.Count > 0;
    }

    /// <summary>
    /// Gets the Url.
    /// </summary>
    public string Url
    {
        get
        {
            // A node is matched by exact, case-sensitive name against the combo text. If none
            // matches, the lookup falls back to the host list, and if that also fails the result
            // is an empty string.
            if (this._clusterNodeCollections != null && this._clusterNodeCollections.Any())
            {
                ConnectionNode connection = this._clusterNodeCollections.FirstOrDefault(o => o.ClusterNodeName == this.ClusterNodeName);
                if (connection != null)
                {
                    return connection.Url;
                }
            }

            // Host names are matched exactly against the combo text, so typed text that differs in
            // case from the collection gives no URL.
            ConnectionNode node = this._hostCollections != null ? this._hostCollections.FirstOrDefault(o => o.HostName == this.HostName) : null;
            return node != null ? node.Url : string.Empty;
        }
    }

    /// <summary>
    /// Gets or sets the value for the ComputerTextBox.
    /// </summary>
    public string HostName
    {
        get
        {
            return this._hosts.Text;
        }

        set
        {
            this._hosts.Text = value;
        }
    }

    /// <summary>
    /// Gets or sets the value for the UserNameTextBox.
    /// </summary>
    public string UserName
    {
        get
        {
            return this._login.Text;
        }

        set
        {
            this._login.Text = value;
        }
    }

    /// <summary>
    /// Gets or sets the value for the PasswordTextBox.
    /// </summary>
    public string Password
    {
        get
        {
            return this._password.Text;
        }

        set
        {
            this._password.Text = value;
        }
    }

    /// <summary>
    /// Occurs when cluster discovery is requested.
    /// </summary>
    public event EventHandler DiscoveryCluster
    {
        add
        {
            // Subscriptions are passed straight to the button's Click event, so handlers receive
            // the button as the sender.
            this._buttonDiscoveryCluster.Click += value;
        }

        remove
        {
            this._buttonDiscoveryCluster.Click -= value;
        }
    }

    /// <summary>
    /// Sets a value indicating whether IsSearching.
    /// </summary>
    public bool IsSearching
    {
        // Setting false stops the animation but does not show the node combo again. Its visibility
        // is set later by SetClusterNodes.
        set
        {
            this._animatedWaitImage.Visible = value;
            this._searchingTimer.Enabled = value;
            if (value)
            {
                this._comboClusterNodes.Visible = false;
            }
        }
    }

    /// <summary>
    /// Gets or sets the _cluster node.
    /// </summary>
    public string ClusterNodeName
    {
        get
        {
            // The node combo uses the DropDownList style, so this text is the selected node's name
            // or empty.
            return this._comboClusterNodes.Text;
        }

        set
        {
            this._comboClusterNodes.Text = value;
        }
    }

    /// <summary>
    /// The hosts_ text changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void hosts_TextChanged(object sender, EventArgs e)
    {
        // Any edit to the host invalidates the discovered nodes. Only the combo items are cleared,
        // while _clusterNodeCollections keeps the last result.
        this._comboClusterNodes.Items.Clear();
        this._buttonDiscoveryCluster.Visible = this._hosts.SelectedItem == null;
    }

    /// <summary>
    /// The password_ key down.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void password_KeyDown(object sender, KeyEventArgs e)
    {
        // Return in the password box acts like moving to the next page, so the user can log in
        // from the keyboard.
        if (e.KeyCode == Keys.Return)
        {
            this.OnNextPageRequested();
        }
    }

    /// <summary>
    /// The login_button_ click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void loginButton_Click(object sender, EventArgs e)
    {
        this.OnNextPageRequested();
    }

    /// <summary>
    /// The searching timer_ tick.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void searchingTimer_Tick(object sender, EventArgs e)
    {
        // Advances the wait image animation on each timer tick.
        this._animatedWaitImage.ProcessAnimation();
    }
}
}
