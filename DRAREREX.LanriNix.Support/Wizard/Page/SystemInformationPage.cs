/*
 * Shows the installed product, driver and detector versions with support text, and offers four
 * opt-in checkboxes whose live state the wizard reads through read-only properties. The
 * constructor builds the page from the designer layout, then replaces the placeholder texts with
 * localized resource strings filled with the given versions. A button opens a separate process
 * list window; its presenter is created lazily on the first click, started each time the window
 * becomes visible and stopped when it is closing.
 */
using System;
using System.Windows.Forms;
using DRAREREX.Framework.UI.GraphicControls;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.UI.Utility.Wizard;

namespace DRAREREX.LanriNix.Support.Wizard.Page
{
    /// <summary>
    /// A wizard page that owns one process list window for its whole lifetime. The constructor
    /// wires the window's VisibleChanged and FormClosing events to handlers that start and stop a
    /// presenter. The show button creates that presenter once and then shows the window. Dispose
    /// stops a presenter that is still running before it disposes the window. The presenter field
    /// is the only state these handlers share, and each checks it for null because the window
    /// events can fire before any click. The four Allow properties hold no state of their own; all
    /// four checkboxes start checked in the designer layout, so the wizard reads true for each
    /// until the user clears one.
    /// </summary>
    public class SystemInformationPage : AbstractPage
    {
        #region Fields

        /// <summary>
        /// Stays null until the first click on the show button, so the view handlers skip it until
        /// then.
        /// </summary>
        private ProcessInformationPresenter _processInformationPresenter;
        /// <summary>
        /// Created once per page and reused, so every click shows the same window and the presenter
        /// attached to it.
        /// </summary>
        private readonly ProcessListView _processView;

        #endregion

        #region Public methods

        /// <summary>
        /// InitializeComponent must run first, because the controls whose texts are set below only
        /// exist after it.
        /// </summary>
        public SystemInformationPage(string productVersion, string driversVersion, string detectorsVersion)
        {
            InitializeComponent();
            
            _processView = new ProcessListView();
            // The handlers are subscribed only here, so repeated clicks on the show button never
            // add extra subscriptions or extra Start calls per visibility change.
            _processView.VisibleChanged += processView_VisibleChanged;
            _processView.FormClosing += processView_FormClosing;

            // All twelve designer placeholder texts, including the support label's resource text,
            // are overwritten below, so none of the bracketed texts from InitializeComponent stay
            // on screen.
            _headerLabel.Text = StringResources.SystemInformationPage_Header;
            // The support text is filled from two fixed literals, not from constructor input.
            _supportInformationLabel.Text = StringResources.SystemInformationPage_SupportInformationFormat("Example Vendor", "support@vendor.example");
            // The dump checkbox and the product version line take the same fixed product name
            // literal.
            _checkObvetixProcessDumpCollection.Text = StringResources.SystemInformationPage_AllowDumpsFormat("VideoVault");
            _checkObvetixSystemEventLogCollection.Text = StringResources.SystemInformationPage_AllowCollectEventDatabase;
            _checkAllowSecurityLogCollection.Text = StringResources.SystemInformationPage_AllowLogs;
            _checkAllowSelfAnalyzeCollection.Text = StringResources.SystemInformationPage_AllowSelfAnalyze;            
            _processToolLabel.Text = StringResources.SystemInformationPage_ProcessTool_Description;
            _showProcessForm.Text = StringResources.SystemInformationPage_ProcessTool_Starter;
            _modulesDescLabel.Text = StringResources.SystemInformationPage_Modules;
            // The resource format methods are called with the constructor arguments as given and
            // do no other checks.
            _productVersion.Text = StringResources.SystemInformationPage_SmartVersionFormat(productVersion, "VideoVault");
            // Unlike the product line, the driver and detector lines are filled from their version
            // argument alone.
            _driverVersion.Text = StringResources.SystemInformationPage_DriverVersionFormat(driversVersion);
            _detectorsVersion.Text = StringResources.SystemInformationPage_DetectorsFormat(detectorsVersion);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Reads the checkbox when called, so the value reflects what the user last ticked, not a
        /// value cached when the page was built.
        /// </summary>
        public bool AllowObvetixProcessDumpCollection
        {
            get { return _checkObvetixProcessDumpCollection.Checked; }
        }

        /// <summary>
        /// This getter and the two below read their checkbox live in the same way; each box starts
        /// checked in the designer layout.
        /// </summary>
        public bool AllowObvetixSystemEventLogCollection
        {
            get { return _checkObvetixSystemEventLogCollection.Checked; }
        }

        public bool AllowSecurityLogCollection
        {
            get { return _checkAllowSecurityLogCollection.Checked; }
        }

        public bool AllowSelfAnalyzeDataCollection
        {
            get { return _checkAllowSelfAnalyzeCollection.Checked; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The presenter is built before Show, so the VisibleChanged raised by Show already finds
        /// it and starts it.
        /// </summary>
        private void showProcessForm_Click(object sender, EventArgs e)
        {            
            // Only the first click creates the presenter. On later clicks, Show on an already
            // visible window leaves Visible unchanged, so VisibleChanged does not fire and Start
            // is not called a second time.
            if (_processInformationPresenter == null)
            {
                // Process data comes from a WMI-backed source, and the presenter is bound to the
                // shared view.
                _processInformationPresenter = new ProcessInformationPresenter(new WmiProcessInformationObtainer(),
                                                                              _processView);
            }
            // On the first click this Show raises VisibleChanged, which calls Start on the
            // presenter created just above.
            _processView.Show();
        }

        /// <summary>
        /// Runs on both showing and hiding, so Visible is checked to start only on show; before the
        /// first click the null check keeps it from doing anything.
        /// </summary>
        private void processView_VisibleChanged(object sender, EventArgs e)
        {
            if (_processInformationPresenter != null && _processView.Visible)
            {
                _processInformationPresenter.Start();
            }
        }

        /// <summary>
        /// Stops the presenter when the window is closing, so it does not keep updating a window
        /// the user has closed.
        /// </summary>
        private void processView_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_processInformationPresenter != null)
            {
                _processInformationPresenter.Stop();
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The designer container and the process window are disposed here; the base class then
        /// releases the page itself.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            if( disposing )
            {
                // Stop runs here only while the window is still visible; if the user closed it,
                // FormClosing has already stopped the presenter.
                if( _processInformationPresenter != null && _processView.Visible )
                {
                    _processInformationPresenter.Stop();
                }
                // The process window is never added to this page's Controls, so the base Dispose
                // would not release it; it is disposed explicitly here.
                _processView.Dispose();
            }
            // The base runs on both paths, including when disposing is false, when only the base
            // cleanup applies and the managed objects above are left alone.
            base.Dispose( disposing );
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemInformationPage));
            this._headerLabel = new System.Windows.Forms.Label();
            this._supportInformationLabel = new System.Windows.Forms.Label();
            this._showProcessForm = new System.Windows.Forms.Button();
            this._checkObvetixProcessDumpCollection = new System.Windows.Forms.CheckBox();
            this._checkObvetixSystemEventLogCollection = new System.Windows.Forms.CheckBox();
            this._checkAllowSecurityLogCollection = new System.Windows.Forms.CheckBox();
            this._checkAllowSelfAnalyzeCollection = new System.Windows.Forms.CheckBox();
            this._processToolLabel = new System.Windows.Forms.Label();
            this._modulesDescLabel = new System.Windows.Forms.Label();
            this._driverVersion = new System.Windows.Forms.Label();
            this._detectorsVersion = new System.Windows.Forms.Label();
            this._productVersion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _headerLabel
            // 
            this._headerLabel.AutoSize = true;
            this._headerLabel.Font = FontFactory.MakeCurrentThemeShortSpaceFont(11.9F, null, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(1)));
            this._headerLabel.Location = new System.Drawing.Point(6, 19);
            this._headerLabel.Name = "_headerLabel";
            this._headerLabel.Size = new System.Drawing.Size(319, 24);
            this._headerLabel.TabIndex = 0;
            this._headerLabel.Text = "[Installed software info:]";
            // 
            // _supportInformationLabel
            // 
            this._supportInformationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._supportInformationLabel.Location = new System.Drawing.Point(7, 152);
            this._supportInformationLabel.Name = "_supportInformationLabel";
            this._supportInformationLabel.Size = new System.Drawing.Size(450, 82);
            this._supportInformationLabel.TabIndex = 1;
            this._supportInformationLabel.Text = resources.GetString("_supportInformationLabel.Text");
            //
            // _showProcessForm
            //
            this._showProcessForm.Location = new System.Drawing.Point(10, 361);
            this._showProcessForm.Name = "_showProcessForm";
            this._showProcessForm.Size = new System.Drawing.Size(198, 23);
            this._showProcessForm.TabIndex = 3;
            this._showProcessForm.Text = "[Show]";
            this._showProcessForm.UseVisualStyleBackColor = true;
            this._showProcessForm.Click += new System.EventHandler(this.showProcessForm_Click);
            // 
            // _checkObvetixProcessDumpCollection
            // 
            this._checkObvetixProcessDumpCollection.AutoSize = true;
            this._checkObvetixProcessDumpCollection.Checked = true;
            this._checkObvetixProcessDumpCollection.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkObvetixProcessDumpCollection.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._checkObvetixProcessDumpCollection.Location = new System.Drawing.Point(10, 237);
            this._checkObvetixProcessDumpCollection.Name = "_checkObvetixProcessDumpCollection";
            this._checkObvetixProcessDumpCollection.Size = new System.Drawing.Size(75, 17);
            this._checkObvetixProcessDumpCollection.TabIndex = 12;
            this._checkObvetixProcessDumpCollection.Text = "<Dumps>";
            this._checkObvetixProcessDumpCollection.UseVisualStyleBackColor = true;
            // 
            // _checkObvetixSystemEventLogCollection
            // 
            this._checkObvetixSystemEventLogCollection.AutoSize = true;
            this._checkObvetixSystemEventLogCollection.Checked = true;
            this._checkObvetixSystemEventLogCollection.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkObvetixSystemEventLogCollection.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._checkObvetixSystemEventLogCollection.Location = new System.Drawing.Point(10, 260);
            this._checkObvetixSystemEventLogCollection.Name = "_checkObvetixSystemEventLogCollection";
            this._checkObvetixSystemEventLogCollection.Size = new System.Drawing.Size(75, 17);
            this._checkObvetixSystemEventLogCollection.TabIndex = 13;
            this._checkObvetixSystemEventLogCollection.Text = "<Events>";
            this._checkObvetixSystemEventLogCollection.UseVisualStyleBackColor = true;
            // 
            // _checkAllowSecurityLogCollection
            // 
            this._checkAllowSecurityLogCollection.AutoSize = true;
            this._checkAllowSecurityLogCollection.Checked = true;
            this._checkAllowSecurityLogCollection.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkAllowSecurityLogCollection.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._checkAllowSecurityLogCollection.Location = new System.Drawing.Point(10, 283);
            this._checkAllowSecurityLogCollection.Name = "_checkAllowSecurityLogCollection";
            this._checkAllowSecurityLogCollection.Size = new System.Drawing.Size(63, 17);
            this._checkAllowSecurityLogCollection.TabIndex = 11;
            this._checkAllowSecurityLogCollection.Text = "<Logs>";
            this._checkAllowSecurityLogCollection.UseVisualStyleBackColor = true;
            // 
            // _checkAllowSelfAnalyzeCollection
            // 
            this._checkAllowSelfAnalyzeCollection.AutoSize = true;
            this._checkAllowSelfAnalyzeCollection.Checked = true;
            this._checkAllowSelfAnalyzeCollection.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkAllowSelfAnalyzeCollection.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._checkAllowSelfAnalyzeCollection.Location = new System.Drawing.Point(10, 306);
            this._checkAllowSelfAnalyzeCollection.Name = "_checkAllowSelfAnalyzeCollection";
            this._checkAllowSelfAnalyzeCollection.Size = new System.Drawing.Size(63, 17);
            this._checkAllowSelfAnalyzeCollection.TabIndex = 15;
            this._checkAllowSelfAnalyzeCollection.Text = "<Analyze>";
            this._checkAllowSelfAnalyzeCollection.UseVisualStyleBackColor = true;
            // 
            // _processToolLabel
            // 
            this._processToolLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._processToolLabel.AutoSize = true;
            this._processToolLabel.Location = new System.Drawing.Point(7, 336);
            this._processToolLabel.Name = "_processToolLabel";
            this._processToolLabel.Size = new System.Drawing.Size(146, 13);
            this._processToolLabel.TabIndex = 1;
            this._processToolLabel.Text = "<Detailed analysis>";
            // 
            // _modulesDescLabel
            // 
            this._modulesDescLabel.AutoSize = true;
            this._modulesDescLabel.Font = FontFactory.MakeCurrentThemeShortSpaceFont(8.5F, null, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
            ((byte)(1)));
            this._modulesDescLabel.Location = new System.Drawing.Point(7, 58);
            this._modulesDescLabel.Name = "_modulesDescLabel";
            this._modulesDescLabel.Size = new System.Drawing.Size(26, 17);
            this._modulesDescLabel.TabIndex = 14;
            this._modulesDescLabel.Text = "<>";
            //
            // _driverVersion
            //
            this._driverVersion.AutoSize = true;
            this._driverVersion.Font = FontFactory.MakeCurrentThemeShortSpaceFont(8.5F, null, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(1)));
            this._driverVersion.Location = new System.Drawing.Point(22, 92);
            this._driverVersion.Name = "_driverVersion";
            this._driverVersion.Size = new System.Drawing.Size(24, 17);
            this._driverVersion.TabIndex = 14;
            this._driverVersion.Text = "<>";
            //
            // _detectorsVersion
            //
            this._detectorsVersion.AutoSize = true;
            this._detectorsVersion.Font = FontFactory.MakeCurrentThemeShortSpaceFont(8.5F, null, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(1)));
            this._detectorsVersion.Location = new System.Drawing.Point(22, 109);
            this._detectorsVersion.Name = "_detectorsVersion";
            this._detectorsVersion.Size = new System.Drawing.Size(24, 17);
            this._detectorsVersion.TabIndex = 14;
            this._detectorsVersion.Text = "<>";
            //
            // _productVersion
            //
            this._productVersion.AutoSize = true;
            this._productVersion.Font = FontFactory.MakeCurrentThemeShortSpaceFont(8.5F, null, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(1)));
            this._productVersion.Location = new System.Drawing.Point(22, 75);
            this._productVersion.Name = "_productVersion";
            this._productVersion.Size = new System.Drawing.Size(24, 17);
            this._productVersion.TabIndex = 14;
            this._productVersion.Text = "<>";
            // 
            // SystemInformationPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._productVersion);
            this.Controls.Add(this._detectorsVersion);
            this.Controls.Add(this._driverVersion);
            this.Controls.Add(this._modulesDescLabel);
            this.Controls.Add(this._checkObvetixProcessDumpCollection);
            this.Controls.Add(this._checkObvetixSystemEventLogCollection);
            this.Controls.Add(this._checkAllowSecurityLogCollection);
            this.Controls.Add(this._checkAllowSelfAnalyzeCollection);
            this.Controls.Add(this._showProcessForm);
            this.Controls.Add(this._processToolLabel);
            this.Controls.Add(this._supportInformationLabel);
            this.Controls.Add(this._headerLabel);
            this.Name = "SystemInformationPage";
            this.Size = new System.Drawing.Size(460, 399);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Fields

        /// <summary>
        /// These controls are created in InitializeComponent and added to the page's Controls, so
        /// the base Dispose releases them along with the page.
        /// </summary>
        private System.Windows.Forms.Label _headerLabel;
        private System.Windows.Forms.Label _supportInformationLabel;
        private System.Windows.Forms.Button _showProcessForm;
        private System.Windows.Forms.CheckBox _checkObvetixProcessDumpCollection;
        private System.Windows.Forms.CheckBox _checkObvetixSystemEventLogCollection;
        private System.Windows.Forms.CheckBox _checkAllowSecurityLogCollection;
        private System.Windows.Forms.CheckBox _checkAllowSelfAnalyzeCollection;
        private System.Windows.Forms.Label _processToolLabel;
        private System.Windows.Forms.Label _modulesDescLabel;
        private System.Windows.Forms.Label _driverVersion;
        private System.Windows.Forms.Label _detectorsVersion;
        private System.Windows.Forms.Label _productVersion;
        /// <summary>
        /// Designer container for components; the Dispose override releases it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion
    }
}
