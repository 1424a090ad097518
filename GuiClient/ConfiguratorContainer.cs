/*
 * Hosts a plug-in configurator inside a user control and connects it to this object's
 * configuration in the repository. The constructor places the plug-in's UI, gets the configuration
 * handle through ReconnectConfiguration, loads the current document and meta-configuration for one
 * revision, and only then subscribes to the plug-in's change event. The Load handler fills the
 * General tab and afterwards hooks its edit events. Every edit goes through ConfigChanged, which
 * toggles Save and marks the title with an asterisk. Save serializes the plug-in's document,
 * merges the General-tab values into the meta-configuration and writes both with the current
 * revision, retrying once after reconnecting on a TRANSIENT error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using omg.org.CORBA;
using omg.org.CosNaming;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using SMainConfig = garvito.ru.InfraServer._New.SMainConfig;
using StartupType = garvito.ru.InfraServer.StartupType;
using SLicensedFeature = garvito.ru.InfraServer.SLicensedFeature;

namespace GuiClient
{
    public class ConfiguratorContainer : UserControl
    {

        ManagerImpl _manager;
        ConfiguratorInterface.IConfigurator _configurator;
        ObjectName _objectName;
        /// <summary>
        /// Repository handle for this object's configuration. ReconnectConfiguration replaces it,
        /// so after a reconnect later calls go to the new instance.
        /// </summary>
        Configuration _configuration;
        /// <summary>
        /// Revision the shown document was loaded from. It is passed by ref to PutConfigDocument on
        /// save, and picking a revision replaces it.
        /// </summary>
        RevisionInfo _currentRevision;
        /// <summary>
        /// Meta-configuration of _currentRevision. UpdateMetaConfig changes this same instance in
        /// place before it is sent.
        /// </summary>
        MetaConfig _metaConfig;
        System.ComponentModel.IContainer components;
        Button buttonReset;
        Button buttonRevisions;
        Label labelName;
        Button buttonSave;
        TableLayoutPanel tableLayoutPanel1;
        TabControl tabControl;
        TabPage tabConfigPage;
        TabPage tabGeneralPage;
        Label label1;
        ComboBox comboStartupType;
        TextBox editLauncherID;
        Label label2;
        ErrorProvider errorProvider;
        private static XmlSerializer _xmlSerializer = new XmlSerializer(typeof(MetaConfig));
        /// <summary>
        /// A single formatter whose ShortFriendlyName several methods overwrite before each Format
        /// call, so a result depends on which method set it last.
        /// </summary>
        private FriendlyNameFormatter _fnameFormatter;
        Button buttonEditLong;
        TextBox tbFriendlyNameLong;
        Label label4;
        Button buttonEditShort;
        TextBox tbFriendlyNameShort;
        Label label3;
        /// <summary>
        /// Format strings for the short and long names. Empty means not set, and Save refuses while
        /// either one is empty.
        /// </summary>
        private string m_shortFormat = string.Empty;
        private string m_longFormat = string.Empty;
        private Robust<GuiManagerNew> _guiManager;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="manager">менеджер объекта</param>
        /// <param name="configurator">загрузчик конфигурации</param>
        /// <param name="uid">UID объекта</param>
        public ConfiguratorContainer(ManagerImpl manager, ConfiguratorInterface.IConfigurator configurator, string uid)
        {
            _manager = manager;
            _configurator = configurator;
            // Parsed first because InitFormatter, the title and ReconnectConfiguration all read
            // its parts.
            _objectName = ObjectName.Parse(uid);

            InitializeComponent();

            InitFormatter();

            TabControl.TabPageCollection pages = configurator.TabPages;

            // Null pages means the plug-in gives one control, which is placed in the Configuration
            // tab. Otherwise the plug-in's own pages replace both built-in tabs, and General is
            // added back after them.
            if (pages == null) // simple common configurator
            {

                tabConfigPage.Controls.Add(configurator.Control);
                tabConfigPage.HandleDestroyed += Control_HandleDestroyed;
            }
            else
            {
                tabControl.TabPages.Remove(tabConfigPage);
                tabControl.TabPages.Remove(tabGeneralPage);
                tabControl.HandleDestroyed += Control_HandleDestroyed;
                try
                {

                    //adding all configurator tabs
                    int n = pages.Count;
                    // Each pass takes index 0 because RemoveAt shifts the rest down. A page is
                    // removed from the plug-in's collection before it is added here. With 3 pages,
                    // n goes 3, 2, 1 and each pass moves the current first page.
                    while (n > 0)
                    {
                        TabPage tb = pages[0];
                        pages.RemoveAt(0);
                        tabControl.TabPages.Add(tb);
                        tb.AutoScroll = true;
                        n--;
                    }
                    // Re-added last so General always follows the plug-in's pages.
                    tabControl.TabPages.Add(tabGeneralPage);// generalPage at end
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    MessageBox.Show(this.ParentForm, e.ToString());
                }
            }

            configurator.Control.Dock = DockStyle.Fill;

            labelName.Text = manager.GetFriendlyName(_objectName.ToString(), true);

            // The factory builds a GuiManagerNew from the manager's root container, transaction
            // and batch loader. It must exist before ReconnectConfiguration, whose CORBA_OBJECT
            // branch uses it.
            _guiManager = new Robust<GuiManagerNew>(() => new GuiManagerNew(_manager.RootContainer, manager.Transaction, manager.BatchLoader));

            ReconnectConfiguration();

            string format = string.Format("{0}.{1}.{2}.", _objectName.ObjectParent, _objectName.ObjectType, _objectName.ObjectId);

            SMainConfig document;
            // The document and its revision come from one call, so the meta-configuration loaded
            // below and a later save both refer to that same revision.
            _configuration.GetConfigDocument(out document, out _currentRevision);

            try
            {
                Stream stream = new MemoryStream(document.Data);
                configurator.LoadConfiguration(stream);
                stream.Close();
            }
            catch (Exception e)
            {
                // A parse failure becomes an ApplicationException that carries only the inner
                // message, so the constructor fails rather than showing a half-loaded plug-in.
                throw new ApplicationException("Could not parse the configuration document: "+e.Message);
            }

            _metaConfig = _configuration.GetMetaConfigByRevision(_currentRevision);

            // ShortFormat and LongFormat are still empty here, so the title comes from the
            // meta-configuration's forms. The subscription follows so plug-in events only arrive
            // after this first state is set.
            ConfigChanged(false);
            configurator.ConfigChanged += configurator_ConfigChanged;
        }

        /// <summary>
        /// Fills the formatter with the object's host, domain, parent, type, id and readable name.
        /// The access point gets the literal "[can't use]" text.
        /// </summary>
        private void InitFormatter()
        {
            _fnameFormatter = new FriendlyNameFormatter();
            _fnameFormatter.HostName = _manager.Node;
            _fnameFormatter.DomainName = _manager.GetDomain();
            _fnameFormatter.ObjectParent = _objectName.ObjectParent;
            _fnameFormatter.ObjectType = _objectName.ObjectType;
            _fnameFormatter.ObjectId = _objectName.ObjectId;
            _fnameFormatter.AccessPointId = "[can't use]";
            _fnameFormatter.ObjectHumanReadableName = _manager.GetHumanReadableName(_objectName);
        }


        /// <summary>
        /// Picks how to get _configuration from the name type. Configuration names build a
        /// ConfigurationNew directly. CORBA object names and a role's objects ask the configuration
        /// repository of the object's parent (the role) through _guiManager. Any other type throws.
        /// </summary>
        void ReconnectConfiguration()
        {
            switch (_objectName.NameType)
            {
                case ENameType.MAIN_CONFIGURATION:
                case ENameType.CHILD_CONFIGURATION:
                {
                    _configuration = new ConfigurationNew(_objectName, _manager.RootContainer, _manager.Transaction,
                        _manager.BatchLoader);
                    return;
                }
                case ENameType.CORBA_OBJECT:
                case ENameType.Role:
                {
                    // The error callback keeps the message, and a failure is thrown after the call
                    // so the old _configuration is not used.
                    string error = null;
                    _guiManager.ExecuteMethod(manager =>
                        {
                            _configuration = manager.GetConfigRepository(_objectName.ObjectParent).
                                GetConfig(_objectName.ToCosName());
                        },
                        e =>
                        {
                            error = e.Message; 
                        });
                    if (error != null)
                        throw new Exception("Could not get object configuration: " + error);
                    return;
                }
                default:
                    {
                        throw new Exception("Unsupported object name type: " + _objectName.NameType);
                    }
            }

        }

        void Control_HandleDestroyed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards the plug-in's changed flag to the shared handler.
        /// </summary>
        void configurator_ConfigChanged(object sender, ConfiguratorInterface.ConfigChangedEventArgs args)
        {
            ConfigChanged(args.IsChanged);
        }

        /// <summary>
        /// Save is enabled exactly when isChanged is true. When unchanged, it rebuilds the short
        /// name in the formatter and the title from the long format, and prefers the formats set
        /// here over the meta-configuration's.
        /// </summary>
        void ConfigChanged(bool isChanged)
        {
            buttonSave.Enabled = isChanged;

            if (!isChanged)
            {
                // The short name is stored in the formatter before the long form is formatted, so
                // a long format that refers to it sees the current value. Example: ShortFormat
                // empty and meta ShortForm set means the meta form is used.
                string shortForm = (string.Empty == this.ShortFormat) ? _metaConfig.name.ShortForm : this.ShortFormat;
                if (string.Empty != shortForm)
                {
                    _fnameFormatter.ShortFriendlyName = _fnameFormatter.Format(shortForm);
                }

                string longForm = (string.Empty == this.LongFormat) ? _metaConfig.name.LongForm : this.LongFormat;
                if (string.Empty != longForm)
                {
                    labelName.Text = _fnameFormatter.Format(longForm);
                }
            }
            else
            {
                // The check stops repeated change events from stacking markers: "Name *" stays
                // "Name *".
                if (!labelName.Text.EndsWith(" *"))
                    labelName.Text += " *";
            }
        }

        /// <summary>
        /// A new short format refreshes both read-only boxes, because the long name is built with
        /// the short one. Setting the same value does nothing.
        /// </summary>
        private string ShortFormat
        {
            get { return m_shortFormat; }
            set
            {
                if (value == m_shortFormat)
                    return;
                m_shortFormat = value;
                this.tbFriendlyNameShort.Text = this.GetShortFriendlyName();
                this.tbFriendlyNameLong.Text = this.GetLongFriendlyName();
            }
        }

        /// <summary>
        /// Only the long box depends on the long format, so only it is refreshed.
        /// </summary>
        private string LongFormat
        {
            get { return m_longFormat; }
            set
            {
                if (value == m_longFormat)
                    return;
                m_longFormat = value;
                this.tbFriendlyNameLong.Text = this.GetLongFriendlyName();
            }
        }

        /// <summary>
        /// The formatter's short name is set to the placeholder first, so any reference to the
        /// short name inside the short format shows that text. Returns empty when no format is set.
        /// </summary>
        string GetShortFriendlyName()
        {
            string shortname = string.Empty;
            _fnameFormatter.ShortFriendlyName = "[can't use]";

            if (string.Empty != ShortFormat)
            {
                shortname = _fnameFormatter.Format(ShortFormat);
            }
            return shortname;
        }

        /// <summary>
        /// Calls GetShortFriendlyName first so the long format sees a freshly formatted short name.
        /// An empty LongFormat returns empty and leaves the formatter as it was.
        /// </summary>
        string GetLongFriendlyName()
        {
            string longname = string.Empty;

            if (string.Empty != LongFormat)
            {
                _fnameFormatter.ShortFriendlyName = GetShortFriendlyName();

                longname = _fnameFormatter.Format(LongFormat);
            }
            return longname;
        }

        /// <summary>
        /// An empty stored form falls back to the formatter's short default and marks the page
        /// changed, which enables Save so the default can be stored.
        /// </summary>
        private void LoadShortFriendlyName(MetaConfig metaConfig)
        {

            if (string.Empty == metaConfig.name.ShortForm)
            {
                ShortFormat = _fnameFormatter.GetDefault(true);

                ConfigChanged(true);
                return;
            }
            ShortFormat = metaConfig.name.ShortForm;
        }

        /// <summary>
        /// Same fallback as the short name, using the long default.
        /// </summary>
        private void LoadLongFriendlyName(MetaConfig metaConfig)
        {
            if (string.Empty == metaConfig.name.LongForm)
            {
                LongFormat = _fnameFormatter.GetDefault(false);

                ConfigChanged(true);
                return;
            }
            LongFormat = metaConfig.name.LongForm;
        }

        /// <summary>
        /// Selects the combo entry by its text. A startup type outside the three cases leaves the
        /// selection as it was. Short is loaded before long so the long box is formatted with the
        /// new short format.
        /// </summary>
        void LoadMetaConfig()
        {
            switch (_metaConfig.eStartupType)
            {
                case (StartupType.AUTOMATIC):
                    comboStartupType.SelectedIndex = comboStartupType.Items.IndexOf("Automatic");
                    break;
                case (StartupType.MANUAL):
                    comboStartupType.SelectedIndex = comboStartupType.Items.IndexOf("Manual");
                    break;
                case (StartupType.DISABLED):
                    comboStartupType.SelectedIndex = comboStartupType.Items.IndexOf("Disabled");
                    break;
            }
            editLauncherID.Text = _metaConfig.sLauncherID;

            LoadShortFriendlyName(_metaConfig);        
            LoadLongFriendlyName(_metaConfig);        
        }

        /// <summary>
        /// Edit handlers are attached after LoadMetaConfig, so filling the controls here is not
        /// counted as an edit. Later calls from the Revisions button do run with these handlers
        /// attached.
        /// </summary>
        private void ConfiguratorContainer_Load(object sender, EventArgs e)
        {
            LoadMetaConfig();
            editLauncherID.TextChanged += editLauncherID_TextChanged;
            comboStartupType.SelectedIndexChanged += comboStartupType_SelectedIndexChanged;
            bool isValid = _configurator.IsValid;
        }

        void comboStartupType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ConfigChanged(true);
        }

        /// <summary>
        /// Lists every revision (int.MaxValue as the limit) and retries once after reconnecting on
        /// TRANSIENT. Any other failure, including a failed retry, is logged and shown, and the
        /// handler returns. After the operator picks a revision, both the plug-in document and the
        /// meta-configuration of that revision are loaded.
        /// </summary>
        void buttonRevisions_Click(object sender, EventArgs e)
        {
            RevisionInfo[] revisions;
            try
            {
                try
                {
                    revisions = _configuration.EnumerateRevisions(int.MaxValue);
                }
                catch (omg.org.CORBA.TRANSIENT)
                {
                    ReconnectConfiguration();
                    revisions = _configuration.EnumerateRevisions(int.MaxValue);
                }

            }
            catch (Exception err)
            {
                Log.Error(err);
                MessageBox.Show("Can't load revisions list. Try again later", "Config service error", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }
            using (RevisionDialog dialog = new RevisionDialog())
            {
                dialog.AddRevisions(revisions);
                dialog.AddTags(_configuration.EnumerateTags(int.MaxValue));
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                _currentRevision = dialog.Revision;
            }

            SMainConfig document;
            _configuration.GetConfigDocumentByRevision(_currentRevision, out document);
            _configurator.LoadConfiguration(new MemoryStream(document.Data));

            _metaConfig = _configuration.GetMetaConfigByRevision(_currentRevision);
            LoadMetaConfig();

            // Changed unless the chosen revision equals the last listed entry, so Save stays
            // available to store an older revision anew. Example: revisions 1 to 5 listed, picking
            // 3 gives changed and picking 5 gives unchanged.
            ConfigChanged(revisions.Length == 0 || _currentRevision.nRevision != revisions[revisions.Length - 1].nRevision);
        }

        /// <summary>
        /// Delegates to the plug-in. The General-tab fields and formats are not touched here.
        /// </summary>
        void buttonReset_Click(object sender, EventArgs e)
        {
            _configurator.ResetConfiguration();
        }

        /// <summary>
        /// Writes the plug-in's outputs and the General-tab values into _metaConfig in place. A
        /// null dependencies or licensedFeatures keeps the previous values, while an empty one
        /// clears them. Each dependency string is turned into a naming-service name and then into a
        /// service name.
        /// </summary>
        void UpdateMetaConfig(string[] dependencies, Dictionary<string, int> licensedFeatures)
        {

            if (dependencies != null)
            {
                _metaConfig.theDependencies = new NameComponent[dependencies.Length][];
                for (uint u = 0; u < dependencies.Length; u++)
                {
                    _metaConfig.theDependencies[u] = CorbaHelpers.GetServiceName(CorbaHelpers.StringToCosName(dependencies[u]));
                }
            }

            _metaConfig.sLauncherID = editLauncherID.Text;
            if (licensedFeatures != null)
            {
                _metaConfig.licensedFeatures = new SLicensedFeature[licensedFeatures.Count];
                int i = 0;
                foreach (var licensedFeature in licensedFeatures)
                {
                    _metaConfig.licensedFeatures[i++] = new SLicensedFeature(licensedFeature.Key, licensedFeature.Value);
                }
            }
            // Matches the selected index to each item's position. With no selection (-1) none
            // match and the previous startup type stays.
            if (comboStartupType.SelectedIndex == comboStartupType.Items.IndexOf("Automatic"))
                _metaConfig.eStartupType = StartupType.AUTOMATIC;
            else if (comboStartupType.SelectedIndex == comboStartupType.Items.IndexOf("Manual"))
                _metaConfig.eStartupType = StartupType.MANUAL;
            else if (comboStartupType.SelectedIndex == comboStartupType.Items.IndexOf("Disabled"))
                _metaConfig.eStartupType = StartupType.DISABLED;

            _metaConfig.name.ShortForm = ShortFormat;
            _metaConfig.name.LongForm = LongFormat;
        }

        /// <summary>
        /// Both name formats must be set. The plug-in's own IsValid is checked separately in
        /// buttonSave_Click.
        /// </summary>
        private bool IsValid()
        {
            return (LongFormat != string.Empty) && (ShortFormat != string.Empty);
        }

        /// <summary>
        /// Order: both validity checks, plug-in serialization, meta-configuration update, then the
        /// repository write. A failure before the write shows a message, and nothing is sent.
        /// </summary>
        void buttonSave_Click(object sender, EventArgs e)
        {
            if (_configurator.IsValid == false || this.IsValid() == false)
            {
                MessageBox.Show(this.ParentForm,"Невозможно сохранить конфигурацию", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            MemoryStream stream = new MemoryStream();
            ConfiguratorInterface.ServiceOffer[] serviceOffers;
            try
            {
                string[] dependencies;
                Dictionary<string, int> licensedFeatures;

                _configurator.SaveConfiguration(stream, out dependencies, out serviceOffers, out licensedFeatures);

                UpdateMetaConfig(dependencies, licensedFeatures);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                stream.Close();
                MessageBox.Show("An internal error in configurator has occured while saving configuration. \n" + ex.Message + "\nPlease see log for details.",
                    "Could not save configuration.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;

            }
            stream.Close();
            // MemoryStream.ToArray still returns the data after Close, so the stream can be closed
            // first.
            byte[] data = stream.ToArray();


            // The document is always labelled as XML in UTF-8, whatever the plug-in wrote.
            SMainConfig document = new SMainConfig("text/xml", "utf-8", data);

            OfferInfo[] offers = null;
            if (serviceOffers != null)
            {
                // The plug-in's service offers become names relative to this object. With no
                // offers, null is sent.
                offers = _manager.GetRelativeNames(_objectName.ToString(), serviceOffers);
            }

            try
            {
                try
                {
                    // The revision goes by ref so the repository can return the revision after the
                    // write. A stale revision is caught below and shown as a change on the server.
                    _configuration.PutConfigDocument(document, _metaConfig, offers, ref _currentRevision);
                }
                catch (omg.org.CORBA.TRANSIENT)
                {
                    ReconnectConfiguration();
                    _configuration.PutConfigDocument(document, _metaConfig, offers, ref _currentRevision);
                }
            }
            catch (garvito.ru.InfraServer.Configuration_package.RevisionExpiredUpdateNeeded e2)
            {
                Log.Error(e2);
                MessageBox.Show("The configuration cannot be saved because it has changed on the server.\nYou have to update, redo your modifications and try to save it again.\nSorry for inconvenience.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Save stays enabled after a failed write so the operator can try again.
                ConfigChanged(true);
                return;
            }
            catch (Exception err)
            {
                Log.Error(err);
                MessageBox.Show("Could not save object configuration due to a runtime error.\nPlease see log for details",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ConfigChanged(true);
                return;
            }

            // On success the title is rebuilt and Save is disabled.
            ConfigChanged(false);

        }

        private void editLauncherID_TextChanged(object sender, EventArgs e)
        {
            ConfigChanged(true);
        }

        /// <summary>
        /// Wraps a value in a CORBA Any. Strings get an unbounded string TypeCode (bound 0), and
        /// other types get a TypeCode the ORB builds from their CLR type. A null value throws at
        /// GetType.
        /// </summary>
        Any ConvertToAny(object value)
        {
            omg.org.CORBA.TypeCode type;
            Type t = value.GetType();
            if (t.Equals(typeof(string)))
            {
                type = OrbServices.GetSingleton().create_string_tc(0);
            }
            else
            {
                type = OrbServices.GetSingleton().create_tc_for_type(t);
            }
            return new Any(value, type);
        }

        /// <summary>
        /// Puts the formatted short name, or empty, into the formatter so the dialog can use it
        /// with the long format. Only OK applies the result and marks the page changed.
        /// </summary>
        private void buttonEditLong_Click(object sender, EventArgs e)
        {
            _fnameFormatter.ShortFriendlyName = string.Empty;

            if (string.Empty != ShortFormat)
            {
                _fnameFormatter.ShortFriendlyName = _fnameFormatter.Format(ShortFormat);
            }

            using (FriendlyNameDialog dlg = new FriendlyNameDialog(LongFormat, _fnameFormatter))
            {
                dlg.DefaultFormat = _fnameFormatter.GetDefault(false);

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    LongFormat = dlg.Format;
                    ConfigChanged(true);
                }
            }
        }

        private void buttonEditShort_Click(object sender, EventArgs e)
        {
            // Set to the placeholder as in GetShortFriendlyName while the short format itself is
            // edited.
            _fnameFormatter.ShortFriendlyName = "[can't use]";

            using (FriendlyNameDialog dlg = new FriendlyNameDialog(ShortFormat, _fnameFormatter))
            {
                dlg.DefaultFormat = _fnameFormatter.GetDefault(true);

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    ShortFormat = dlg.Format;
                    ConfigChanged(true);
                }
            }
        }


        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the ErrorProvider made in InitializeComponent. Controls still in
            // this control's tree are disposed by the base call.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonReset = new System.Windows.Forms.Button();
            this.buttonRevisions = new System.Windows.Forms.Button();
            this.labelName = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabConfigPage = new System.Windows.Forms.TabPage();
            this.tabGeneralPage = new System.Windows.Forms.TabPage();
            this.buttonEditShort = new System.Windows.Forms.Button();
            this.tbFriendlyNameShort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonEditLong = new System.Windows.Forms.Button();
            this.tbFriendlyNameLong = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.editLauncherID = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboStartupType = new System.Windows.Forms.ComboBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabGeneralPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(3, 3);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(75, 23);
            this.buttonReset.TabIndex = 1;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // buttonRevisions
            // 
            this.buttonRevisions.Location = new System.Drawing.Point(84, 3);
            this.buttonRevisions.Name = "buttonRevisions";
            this.buttonRevisions.Size = new System.Drawing.Size(75, 23);
            this.buttonRevisions.TabIndex = 2;
            this.buttonRevisions.Text = "Revisions";
            this.buttonRevisions.UseVisualStyleBackColor = true;
            this.buttonRevisions.Click += new System.EventHandler(this.buttonRevisions_Click);
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelName.Location = new System.Drawing.Point(0, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(136, 25);
            this.labelName.TabIndex = 3;
            this.labelName.Text = "Object.Name";
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.buttonSave.Location = new System.Drawing.Point(367, 3);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 0;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.buttonReset, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonSave, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonRevisions, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 350);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(445, 29);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabConfigPage);
            this.tabControl.Controls.Add(this.tabGeneralPage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 25);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(445, 325);
            this.tabControl.TabIndex = 8;
            // 
            // tabConfigPage
            // 
            this.tabConfigPage.AutoScroll = true;
            this.tabConfigPage.Location = new System.Drawing.Point(4, 22);
            this.tabConfigPage.Name = "tabConfigPage";
            this.tabConfigPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabConfigPage.Size = new System.Drawing.Size(437, 299);
            this.tabConfigPage.TabIndex = 0;
            this.tabConfigPage.Text = "Configuration";
            this.tabConfigPage.UseVisualStyleBackColor = true;
            // 
            // tabGeneralPage
            // 
            this.tabGeneralPage.AutoScroll = true;
            this.tabGeneralPage.Controls.Add(this.buttonEditShort);
            this.tabGeneralPage.Controls.Add(this.tbFriendlyNameShort);
            this.tabGeneralPage.Controls.Add(this.label3);
            this.tabGeneralPage.Controls.Add(this.buttonEditLong);
            this.tabGeneralPage.Controls.Add(this.tbFriendlyNameLong);
            this.tabGeneralPage.Controls.Add(this.label4);
            this.tabGeneralPage.Controls.Add(this.editLauncherID);
            this.tabGeneralPage.Controls.Add(this.label2);
            this.tabGeneralPage.Controls.Add(this.label1);
            this.tabGeneralPage.Controls.Add(this.comboStartupType);
            this.tabGeneralPage.Location = new System.Drawing.Point(4, 22);
            this.tabGeneralPage.Name = "tabGeneralPage";
            this.tabGeneralPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabGeneralPage.Size = new System.Drawing.Size(437, 299);
            this.tabGeneralPage.TabIndex = 1;
            this.tabGeneralPage.Text = "General";
            this.tabGeneralPage.UseVisualStyleBackColor = true;
            // 
            // buttonEditShort
            // 
            this.buttonEditShort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEditShort.Location = new System.Drawing.Point(405, 62);
            this.buttonEditShort.Name = "buttonEditShort";
            this.buttonEditShort.Size = new System.Drawing.Size(24, 20);
            this.buttonEditShort.TabIndex = 3;
            this.buttonEditShort.Text = "...";
            this.buttonEditShort.UseVisualStyleBackColor = true;
            this.buttonEditShort.Click += new System.EventHandler(this.buttonEditShort_Click);
            // 
            // tbFriendlyNameShort
            // 
            this.tbFriendlyNameShort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFriendlyNameShort.Location = new System.Drawing.Point(121, 62);
            this.tbFriendlyNameShort.Name = "tbFriendlyNameShort";
            this.tbFriendlyNameShort.ReadOnly = true;
            this.tbFriendlyNameShort.Size = new System.Drawing.Size(280, 20);
            this.tbFriendlyNameShort.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Short friendly name:";
            // 
            // buttonEditLong
            // 
            this.buttonEditLong.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEditLong.Location = new System.Drawing.Point(405, 88);
            this.buttonEditLong.Name = "buttonEditLong";
            this.buttonEditLong.Size = new System.Drawing.Size(24, 20);
            this.buttonEditLong.TabIndex = 5;
            this.buttonEditLong.Text = "...";
            this.buttonEditLong.UseVisualStyleBackColor = true;
            this.buttonEditLong.Click += new System.EventHandler(this.buttonEditLong_Click);
            // 
            // tbFriendlyNameLong
            // 
            this.tbFriendlyNameLong.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFriendlyNameLong.Location = new System.Drawing.Point(121, 88);
            this.tbFriendlyNameLong.Name = "tbFriendlyNameLong";
            this.tbFriendlyNameLong.ReadOnly = true;
            this.tbFriendlyNameLong.Size = new System.Drawing.Size(280, 20);
            this.tbFriendlyNameLong.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 91);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(99, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Long friendly name:";
            // 
            // editLauncherID
            // 
            this.editLauncherID.Location = new System.Drawing.Point(121, 36);
            this.editLauncherID.Name = "editLauncherID";
            this.editLauncherID.Size = new System.Drawing.Size(121, 20);
            this.editLauncherID.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Launcher ID:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Startup Type:";
            // 
            // comboStartupType
            // 
            this.comboStartupType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboStartupType.FormattingEnabled = true;
            this.comboStartupType.Items.AddRange(new object[] {
            "Automatic",
            "Manual",
            "Disabled"});
            this.comboStartupType.Location = new System.Drawing.Point(121, 9);
            this.comboStartupType.Name = "comboStartupType";
            this.comboStartupType.Size = new System.Drawing.Size(121, 21);
            this.comboStartupType.TabIndex = 0;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ConfiguratorContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.labelName);
            this.Name = "ConfiguratorContainer";
            this.Size = new System.Drawing.Size(445, 379);
            this.Load += new System.EventHandler(this.ConfiguratorContainer_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabGeneralPage.ResumeLayout(false);
            this.tabGeneralPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
