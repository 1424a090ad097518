/*
 * Lets the user pick two whole-number limits for the license, a camera count and a storage size in
 * terabytes, each in an up-down box. The owner seeds each limit through its property, and the
 * seeded value also becomes the box minimum. The user can therefore only keep or raise a limit.
 * Reading a property returns the box value at that moment.
 */
namespace DRAREREX.Application.LicenseTool.Pages
{
    using System.Windows.Forms;

    using DRAREREX.Framework.UI.LocalizableResources;
    using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

    /// <summary>
    /// Contains UI for specifying obvetix smart start restrictions type.
    /// </summary>
    public class ObvetixStartLicenseRestrictionPage : BasePage
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ObvetixStartLicenseRestrictionPage"/> class.
        /// </summary>
        public ObvetixStartLicenseRestrictionPage()
        {
            // Runs first so the labels exist before their designer placeholder texts are replaced
            // with localized ones.
            this.InitializeComponent();
            
            this.Header = StringResources.LicenseTool_LanriNixStartLicenseRestrictionsPageHeader;
            this.HeaderDescription = StringResources.LicenseTool_LanriNixStartLicenseRestrictionsPageDescription;

            this._labelCountOfTerabytes.Text = StringResources.LicenseTool_LanriNixStartCountOfTerabytes;
            this._labelCountOfCameras.Text = StringResources.LicenseTool_LanriNixStartCountOfCameras;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets restriction in terabytes
        /// </summary>
        public int RestrictionInTerabytes
        {
            get
            {
                // The decimal box value is cast to int; the box keeps the default of zero decimal
                // places, so no fraction is lost.
                return (int)this._numericUpDownCountOfTerabytes.Value;
            }

            set
            {
                int restriction = value;
                // Values below 1 are raised to 1, so a zero or negative seed still gives a limit
                // of at least 1.
                if (restriction < 1)
                {
                    restriction = 1;
                }

                // Minimum is set before Value because NumericUpDown rejects a Value below Minimum
                // with ArgumentOutOfRangeException. If the seed exceeds Maximum (100 by default,
                // as the designer sets none), raising Minimum lifts Maximum with it. Example: a
                // seed of 5 gives a range starting at 5 with 5 selected.
                this._numericUpDownCountOfTerabytes.Minimum = restriction;
                this._numericUpDownCountOfTerabytes.Value = restriction;
            }
        }

        /// <summary>
        /// Gets or sets restriction in cameras
        /// </summary>
        public int RestrictionInCameras
        {
            get 
            {
                return (int)this._numericUpDownCountOfCameras.Value;
            }

            set
            {
                int restriction = value;
                // Same clamping and ordering as RestrictionInTerabytes: a seed of 0 becomes 1,
                // with 1 as both Minimum and Value.
                if (restriction < 1)
                {
                    restriction = 1;
                }

                this._numericUpDownCountOfCameras.Minimum = restriction;
                this._numericUpDownCountOfCameras.Value = restriction;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes form components.
        /// </summary>
        private void InitializeComponent()
        {
            this._numericUpDownCountOfTerabytes = new NumericUpDown();
            this._labelCountOfTerabytes = new Label();
            this._labelCountOfCameras = new Label();
            this._numericUpDownCountOfCameras = new NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownCountOfTerabytes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownCountOfCameras)).BeginInit();
            this.SuspendLayout();
            // 
            // _numericUpDownCountOfTerabytes
            // 
            this._numericUpDownCountOfTerabytes.Location = new System.Drawing.Point(17, 82);
            this._numericUpDownCountOfTerabytes.Name = "_numericUpDownCountOfTerabytes";
            this._numericUpDownCountOfTerabytes.Size = new System.Drawing.Size(90, 20);
            this._numericUpDownCountOfTerabytes.TabIndex = 0;
            // 
            // _labelCountOfTerabytes
            // 
            this._labelCountOfTerabytes.AutoSize = true;
            this._labelCountOfTerabytes.Location = new System.Drawing.Point(14, 59);
            this._labelCountOfTerabytes.Name = "_labelCountOfTerabytes";
            this._labelCountOfTerabytes.Size = new System.Drawing.Size(93, 13);
            this._labelCountOfTerabytes.TabIndex = 1;
            this._labelCountOfTerabytes.Text = "Count of terabytes";
            // 
            // _labelCountOfCameras
            // 
            this._labelCountOfCameras.AutoSize = true;
            this._labelCountOfCameras.Location = new System.Drawing.Point(14, 9);
            this._labelCountOfCameras.Name = "_labelCountOfCameras";
            this._labelCountOfCameras.Size = new System.Drawing.Size(73, 13);
            this._labelCountOfCameras.TabIndex = 3;
            this._labelCountOfCameras.Text = "Camera count";
            // 
            // _numericUpDownCountOfCameras
            // 
            this._numericUpDownCountOfCameras.Location = new System.Drawing.Point(17, 32);
            this._numericUpDownCountOfCameras.Name = "_numericUpDownCountOfCameras";
            this._numericUpDownCountOfCameras.Size = new System.Drawing.Size(90, 20);
            this._numericUpDownCountOfCameras.TabIndex = 2;
            // 
            // ObvetixStartLicenseRestrictionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._labelCountOfCameras);
            this.Controls.Add(this._numericUpDownCountOfCameras);
            this.Controls.Add(this._labelCountOfTerabytes);
            this.Controls.Add(this._numericUpDownCountOfTerabytes);
            this.Name = "ObvetixStartLicenseRestrictionPage";
            this.Size = new System.Drawing.Size(325, 150);
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownCountOfTerabytes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownCountOfCameras)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Fields

        /// <summary>
        /// Holds the components container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Countains count of terabytes.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _numericUpDownCountOfTerabytes;

        /// <summary>
        /// Countains label for terabytes.
        /// </summary>
        private System.Windows.Forms.Label _labelCountOfTerabytes;

        /// <summary>
        /// Countains lable for count of cameras.
        /// </summary>
        private System.Windows.Forms.Label _labelCountOfCameras;

        /// <summary>
        /// Countains contol for count of cameras.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _numericUpDownCountOfCameras;

        #endregion

        #endregion
    }
}
