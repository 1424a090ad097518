/*
 * Lets the operator choose which user objects a layout includes and stores the choice as XML. The
 * choice is a map from each object's URI, taken from the Tag of its name cell, to a driver string.
 * The grid's checkbox column drives the rest: ProcessSelection enables the two action buttons
 * while any row is ticked, and DoSaveConfiguration turns the ticked rows into a fresh LayoutConfig
 * that keeps the drivers already known. Configure builds a layout from that map and opens its
 * editor; Hide reads the editor's settings back and merges the non-empty drivers into the stored
 * map. View As instead starts the layout for the user picked in the combo box. Both buttons share
 * the single layout field and switch state by their own Text, and they lock the other controls
 * while a layout is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using garvito.ngp.Common.Logging;
using ConfiguratorInterface;

namespace LAYOUT_CONFIGURATOR
{
    public class LayoutConfigurator : UserControl, IConfigurator
    {
        /// <summary>
        /// Each serializer is built once and shared, because constructing an XmlSerializer is
        /// costly; this one reads and writes LayoutConfig for loading, saving and the layout
        /// editor's settings stream.
        /// </summary>
        static System.Xml.Serialization.XmlSerializer xml =
            new System.Xml.Serialization.XmlSerializer(typeof(LayoutConfig));
        
        /// <summary>
        /// Writes the LayoutUserConfig that tells a viewing layout which user to show; only the
        /// View As path uses it.
        /// </summary>
        static System.Xml.Serialization.XmlSerializer xmlUser =
            new System.Xml.Serialization.XmlSerializer(typeof(LayoutUserConfig));

        /// <summary>
        /// Creates layout instances from layoutUid in both button handlers.
        /// </summary>
        private IManager manager = null;
        /// <summary>
        /// The one live layout instance, or null when none is shown; every path disposes the old
        /// one before creating a new one, and every failure path disposes it and sets it to null so
        /// the next click starts clean.
        /// </summary>
        private IUserObject layout = null;
        /// <summary>
        /// Last loaded, saved or merged settings; DoSaveConfiguration reads drivers from it, and
        /// the Hide path writes the editor's drivers back into it.
        /// </summary>
        private LayoutConfig configuration = new LayoutConfig();
        private String layoutUid = "";
        /// <summary>
        /// Combo entry that stands for no particular user; it is sent as an empty user name.
        /// </summary>
        private const string defaultUser = "Default User";

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Button buttonLayoutConfigure;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn CheckedStatus;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn ObjectName;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.Button buttonView;
        private System.Windows.Forms.ComboBox comboUsers;

        public LayoutConfigurator(IManager manager, string uid)
        {
            this.manager = manager;
            layoutUid = uid;
            InitializeComponent();
            // One unticked row a user object of the layout's role, the layout itself aside (it would
            // hold itself); the name cell's Tag is the object's name in the role, which LayoutUI
            // prefixes with "roles/<role>/".
            foreach (IObjectInfo info in manager.FindObjectsForRole(garvito.ngp.Common.CorbaHelpers.GetObjectOwnerFromUID(uid)))
            {
                if (info.uid == uid)
                    continue;
                int row = dataGridView.Rows.Add(false, info.name);
                dataGridView[1, row].Tag = garvito.ngp.Common.CorbaHelpers.GetLocalName(info.uid);
            }
            comboUsers.Items.Add(defaultUser);
            comboUsers.SelectedIndex = 0;
            dataGridView.CellValueChanged += OnChanged;
            ProcessSelection();
        }

        public event ConfigChangedEventHandler ConfigChanged;

        #region IConfigurator Members
        /// <summary>
        /// Returns the control to be plugged into the ConfigurationUI.
        /// </summary>
        public Control Control
        {
            // The panel itself is the hosted control.
            get { return this; }
        }

        public System.Windows.Forms.TabControl.TabPageCollection TabPages
        {
            // The panel adds no extra tab pages.
            get { return null; }
        }

        public Boolean IsValid
        {
            get { return true; }
        }

        public void ResetConfiguration()
        {
            // Nothing is cleared here; only listeners are told, with a true flag.
            if (ConfigChanged != null)
            {
                ConfigChanged(this, new ConfigChangedEventArgs(true));
            }
        }
        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="stream">Stream</param>
        public void LoadConfiguration(Stream stream)
        {
            // XmlSerializer throws InvalidOperationException on malformed XML, and the field is
            // assigned only after a successful read, so the old map survives a bad stream; the
            // rows of the objects in the map are ticked, the others unticked.
            configuration = (LayoutConfig)xml.Deserialize(stream);
            for (int i = 0; i < dataGridView.Rows.Count; ++i)
            {
                dataGridView[0, i].Value = configuration.configDictionary.ContainsKey((string)dataGridView[1, i].Tag);
            }
            ProcessSelection();
            if (ConfigChanged != null)
            {
                ConfigChanged(this, new ConfigChangedEventArgs(true));
            }
        }

        /// <summary>
        /// Any ticked row enables both actions. With rows A unticked and B ticked, the loop returns
        /// at B with both buttons on; with no row ticked, or no rows at all, both buttons are
        /// turned off. Every checkbox cell must hold a bool, because a null Value fails the cast.
        /// </summary>
        private void ProcessSelection()
        {
            for (int i = 0; i < dataGridView.Rows.Count; ++i)
            {
                if ((bool)dataGridView[0, i].Value)
                {
                    buttonView.Enabled = buttonLayoutConfigure.Enabled = true;
                    return;
                }
            }
            
            buttonView.Enabled = buttonLayoutConfigure.Enabled = false;
        }

        public void SaveConfiguration(Stream stream, out string[] dependencies, out ServiceOffer[] offers, out Dictionary<string, int> licensedFeatures)
        {
            // Rebuilds the map from the grid before writing, so unticked objects drop out of the
            // stored map.
            configuration = DoSaveConfiguration();
            dependencies = new string[0];
            offers = new ServiceOffer[0];
            // The layout declares no dependencies, no service offers and no licensed features.
            licensedFeatures = null;
            xml.Serialize(stream, configuration);
            if (ConfigChanged != null)
            {
                // The flag is false here, after writing, while the load, reset and edit paths pass
                // true.
                ConfigChanged(this, new ConfigChangedEventArgs(false));
            }
        }

        /// <summary>
        /// Builds a new map from the ticked rows only and leaves the configuration field untouched.
        /// For example, A ticked with stored driver "d1", B ticked with no entry and C unticked
        /// give {A:"d1", B:""}. Add throws on a repeated key, so the URIs in the Tags must be
        /// unique.
        /// </summary>
        private LayoutConfig DoSaveConfiguration()
        {
            LayoutConfig config = new LayoutConfig();
            for (int i = 0; i < dataGridView.Rows.Count; ++i)
            {
                if ((bool)dataGridView[0, i].Value)
                {
                    String uri = (string)dataGridView[1, i].Tag;

                    String driver;
                    if (configuration.configDictionary.TryGetValue(uri, out driver))
                    {
                        config.configDictionary.Add(uri, driver);
                    }
                    else
                    {
                        config.configDictionary.Add(uri, "");
                    }
                }
            }

            return config;
        }

        private void OnShowUI(object sender, EventArgs e)
        {
            // The button label doubles as state: "Configure" means no editor is open, and any
            // other text means the click is a Hide.
            if (buttonLayoutConfigure.Text == "Configure")
            {
                // The grid and both buttons are locked while the layout starts, so the ticked set
                // can't change under it; Refresh repaints the status at once because the work
                // below runs on the UI thread.
                dataGridView.Enabled = false;
                statusLabel.Text = "Initializing Layout...";
                statusStrip.Refresh();
                buttonLayoutConfigure.Enabled = false;
                buttonView.Enabled = false;
                if (layout != null)
                {
                    try
                    {
                        layout.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                    layout = null;
                }

                // The layout is built from the current ticks rather than the saved configuration,
                // so ticks not yet saved are edited too.
                MemoryStream configStream = new MemoryStream();
                try
                {
                    LayoutConfig config = DoSaveConfiguration();
                    xml.Serialize(configStream, config);
                }
                catch (Exception ex)
                {
                    // On a serialization failure the controls are unlocked and the label stays
                    // "Configure", so the operator can simply retry.
                    Log.Error(ex);
                    statusLabel.Text = "Layout initialization failed: Bad configuration";
                    statusStrip.Refresh();
                    buttonLayoutConfigure.Enabled = true;
                    buttonView.Enabled = true;
                    dataGridView.Enabled = true;
                    return;
                }
                // Rewinds to the start so the layout reads the XML that was just written.
                configStream.Position = 0;
                try
                {
                    layout = manager.CreateUserObject(layoutUid, configStream);
                    layout.InitAdmin(null, configStream);
                    configStream.Close();
                    layout.ShowForm(this.ParentForm);
                    statusLabel.Text = "Layout initialized";
                    statusStrip.Refresh();    
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    // Any half-created layout is disposed, and the panel returns to its closed
                    // state with the label still "Configure".
                    if (layout != null)
                    {
                        try
                        {
                            layout.Dispose();
                        }
                        catch (Exception ex2)
                        {
                            Log.Error(ex2);
                        }
                        layout = null;
                    }
                    statusLabel.Text = "Layout initialization failed";
                    statusStrip.Refresh();
                    buttonLayoutConfigure.Enabled = true;
                    buttonView.Enabled = true;
                    dataGridView.Enabled = true;
                    return;
                }
                // Only Configure is re-enabled, so it can act as Hide; the grid and View As stay
                // locked until the editor is closed.
                buttonLayoutConfigure.Enabled = true;
                buttonLayoutConfigure.Text = "Hide";
                statusLabel.Text = "Layout initialized";
                statusStrip.Refresh();
            }
            else
            {
                statusLabel.Text = "Deinitializing Layout...";
                statusStrip.Refresh();
                // Disabled so a second click can't start a Hide while this one runs.
                buttonLayoutConfigure.Enabled = false;
                try
                {
                    MemoryStream configStream = new MemoryStream();
                    try
                    {
                        // The layout writes its edited settings as LayoutConfig XML, which is read
                        // back after rewinding.
                        layout.SaveLayoutConfiguration(configStream);
                        configStream.Position = 0;
                        LayoutConfig config = (LayoutConfig)xml.Deserialize(configStream);

                        bool changed = false;

                        foreach (KeyValuePair<string, string> kvp in config.configDictionary)
                        {
                            // Null or empty drivers from the editor are skipped, so they never
                            // overwrite a stored driver. For example, stored {A:"d1"} and editor
                            // output {A:"d2", B:"", C:"d3"} give {A:"d2", C:"d3"}, and the event
                            // fires because A differed.
                            if (kvp.Value != null && kvp.Value.Length > 0)
                            {
                                string driver;
                                if (configuration.configDictionary.TryGetValue(kvp.Key, out driver))
                                {
                                    if (driver != kvp.Value)
                                    {
                                        changed = true;
                                        configuration.configDictionary[kvp.Key] = kvp.Value;
                                    }
                                }
                                else
                                {
                                    changed = true;
                                    configuration.configDictionary.Add(kvp.Key, kvp.Value);
                                }
                            }
                        }

                        // Listeners are told once, after the whole merge.
                        if (changed && ConfigChanged != null)
                        {
                            ConfigChanged(this, new ConfigChangedEventArgs(true));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in reading the settings back is only logged; the layout is
                        // still hidden and disposed below, so those edits are dropped but the
                        // panel recovers.
                        Log.Error(ex);
                    }
                    layout.HideForm();
                    layout.Dispose();
                    layout = null;
                }
                catch (Exception ex)
                {
                    // If HideForm or Dispose threw, disposal is tried once more and the field
                    // cleared before the panel is reset to its closed state.
                    if (layout != null)
                    {
                        try
                        {
                            layout.Dispose();
                        }
                        catch (Exception ex2)
                        {
                            Log.Error(ex2);
                        }
                        layout = null;
                    }
                    Log.Error(ex);
                    statusLabel.Text = "Error in Monitor deinitialization";
                    statusStrip.Refresh();
                    buttonLayoutConfigure.Text = "Configure";
                    buttonLayoutConfigure.Enabled = true;
                    buttonView.Enabled = true;
                    dataGridView.Enabled = true;
                    return;
                }
                // The normal close restores every control and the Configure label.
                buttonLayoutConfigure.Text = "Configure";
                buttonLayoutConfigure.Enabled = true;
                buttonView.Enabled = true;
                dataGridView.Enabled = true;
                statusLabel.Text = "Layout successfully deinitialized";
                statusStrip.Refresh();
            }
        }

        /// <summary>
        /// A checkbox cell keeps a new tick as an uncommitted edit until the cell loses focus;
        /// committing as soon as it turns dirty puts the tick into Value at once, which the bool
        /// casts in this class read.
        /// </summary>
        private void OnDirtyChanged(object sender, EventArgs e)
        {
            if (dataGridView.IsCurrentCellDirty)
            {
                dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void buttonView_Click(object sender, EventArgs e)
        {
            // Same text-as-state toggle as Configure, switching between "View As:" and "Hide".
            if (buttonView.Text == "View As:")
            {
                if (layout != null)
                {
                    try
                    {
                        layout.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                    layout = null;
                }

                dataGridView.Enabled = false;
                buttonView.Enabled = false;
                buttonLayoutConfigure.Enabled = false;
                statusLabel.Text = "Initializing Layout...";
                statusStrip.Refresh();
                try
                {
                    MemoryStream configStream = new MemoryStream();
                    LayoutUserConfig config = new LayoutUserConfig();
                    // The combo is a DropDownList, so SelectedItem is one of its entries, or null
                    // when nothing is selected.
                    config.user = (string)comboUsers.SelectedItem;
                    // Choosing "Default User" sends an empty user name, while any other entry is
                    // sent by its name.
                    if (config.user == defaultUser)
                    {
                        config.user = "";
                    }
                    xmlUser.Serialize(configStream, config);
                    configStream.Position = 0;

                    // Unlike Configure, the layout is created without the selected-object map and
                    // started with Init and the user setting only.
                    layout = manager.CreateUserObject(layoutUid);
                    layout.Init(null, null, configStream);
                    layout.ShowForm(this.ParentForm);
                    statusLabel.Text = "Layout initialized";
                    statusStrip.Refresh();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    if (layout != null)
                    {
                        try
                        {
                            layout.Dispose();
                        }
                        catch (Exception ex2)
                        {
                            Log.Error(ex2);
                        }
                        layout = null;
                    }
                    statusLabel.Text = "Layout initialization failed";
                    statusStrip.Refresh();
                    buttonView.Enabled = true;
                    buttonLayoutConfigure.Enabled = true;
                    dataGridView.Enabled = true;
                    return;
                }
                // Only View As is re-enabled so it can close the view; Configure and the grid stay
                // locked until then.
                buttonView.Text = "Hide";
                buttonView.Enabled = true;
                statusLabel.Text = "Layout initialized";
                statusStrip.Refresh();
            }
            else
            {
                // Both buttons are locked while the view closes.
                buttonView.Enabled = false;
                buttonLayoutConfigure.Enabled = false;
                statusLabel.Text = "Deinitializing Layout...";
                statusStrip.Refresh();
                try
                {
                    layout.HideForm();
                    layout.Dispose();
                    layout = null;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    statusLabel.Text = "Error in Monitor deinitialization";
                    statusStrip.Refresh();
                    buttonView.Text = "View As:";
                    buttonView.Enabled = true;
                    buttonLayoutConfigure.Enabled = true;
                    dataGridView.Enabled = true;
                    // After the failing HideForm or Dispose, disposal is tried once more and the
                    // field cleared, so the next View As starts fresh.
                    if (layout != null)
                    {
                        try
                        {
                            layout.Dispose();
                        }
                        catch (Exception ex2)
                        {
                            Log.Error(ex2);
                        }
                        layout = null;
                    }
                    return;
                }
                // The normal close restores the label and unlocks every control.
                buttonView.Text = "View As:";
                buttonView.Enabled = true;
                buttonLayoutConfigure.Enabled = true;
                dataGridView.Enabled = true;
                statusLabel.Text = "Layout successfully deinitialized";
                statusStrip.Refresh();
            }
        }

        /// <summary>
        /// Reacts only to the checkbox column, which it does by updating the buttons and reporting
        /// a change; the name column is read-only and other columns are ignored.
        /// </summary>
        private void OnChanged(object sender, DataGridViewCellEventArgs e)
        {
            if(e.ColumnIndex == 0)
            {
                ProcessSelection();
                if (ConfigChanged != null)
                {
                    ConfigChanged(this, new ConfigChangedEventArgs(true));
                }
            }
        }

        #endregion

        /// <summary>
        /// Host start and stop need no work in this panel.
        /// </summary>
        public void OnStop() {}
        public void OnStart() { }

        /// <summary>
        /// Hides and disposes any open layout, then does the standard designer cleanup of the
        /// component container, followed by the base control's disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && layout != null)
            {
                try
                {
                    layout.HideForm();
                    layout.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                layout = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.CheckedStatus = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ObjectName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.buttonLayoutConfigure = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonView = new System.Windows.Forms.Button();
            this.comboUsers = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ColumnHeadersVisible = false;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CheckedStatus,
            this.ObjectName});
            this.tableLayoutPanel1.SetColumnSpan(this.dataGridView, 3);
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView.Size = new System.Drawing.Size(335, 369);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.OnDirtyChanged);
            // 
            // CheckedStatus
            // 
            this.CheckedStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.CheckedStatus.HeaderText = "";
            this.CheckedStatus.Name = "CheckedStatus";
            this.CheckedStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.CheckedStatus.Width = 5;
            // 
            // ObjectName
            // 
            this.ObjectName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ObjectName.HeaderText = "User Object";
            this.ObjectName.Name = "ObjectName";
            this.ObjectName.ReadOnly = true;
            this.ObjectName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // statusStrip
            // 
            this.statusStrip.AllowMerge = false;
            this.statusStrip.AutoSize = false;
            this.tableLayoutPanel1.SetColumnSpan(this.statusStrip, 3);
            this.statusStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip.Location = new System.Drawing.Point(0, 404);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(341, 23);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.Stretch = false;
            this.statusStrip.TabIndex = 16;
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(0, 18);
            // 
            // buttonLayoutConfigure
            // 
            this.buttonLayoutConfigure.Location = new System.Drawing.Point(3, 378);
            this.buttonLayoutConfigure.Name = "buttonLayoutConfigure";
            this.buttonLayoutConfigure.Size = new System.Drawing.Size(60, 23);
            this.buttonLayoutConfigure.TabIndex = 17;
            this.buttonLayoutConfigure.Text = "Configure";
            this.buttonLayoutConfigure.UseVisualStyleBackColor = true;
            this.buttonLayoutConfigure.Click += new System.EventHandler(this.OnShowUI);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.statusStrip, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonLayoutConfigure, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonView, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.comboUsers, 2, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(341, 427);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // buttonView
            // 
            this.buttonView.Location = new System.Drawing.Point(155, 378);
            this.buttonView.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.buttonView.Name = "buttonView";
            this.buttonView.Size = new System.Drawing.Size(60, 23);
            this.buttonView.TabIndex = 18;
            this.buttonView.Text = "View As:";
            this.buttonView.UseVisualStyleBackColor = true;
            this.buttonView.Click += new System.EventHandler(this.buttonView_Click);
            // 
            // comboUsers
            // 
            this.comboUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboUsers.FormattingEnabled = true;
            this.comboUsers.Location = new System.Drawing.Point(217, 378);
            this.comboUsers.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
            this.comboUsers.Name = "comboUsers";
            this.comboUsers.Size = new System.Drawing.Size(121, 21);
            this.comboUsers.TabIndex = 19;
            // 
            // LayoutConfigurator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "LayoutConfigurator";
            this.Size = new System.Drawing.Size(341, 427);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
