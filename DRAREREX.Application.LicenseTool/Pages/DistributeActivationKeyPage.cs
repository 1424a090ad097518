/*
 * Holds no controls of its own and only sets the header and localized description that the base
 * page shows for the activation key step.
 */
namespace DRAREREX.Application.LicenseTool.Pages
{
    using DRAREREX.Framework.UI.LocalizableResources;
    using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

    /// <summary>
    /// Contains UI for distribute activation key page.
    /// </summary>
    public class DistributeActivationKeyPage : BasePage
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DistributeActivationKeyPage"/> class.
        /// </summary>
        public DistributeActivationKeyPage()
        {
            this.InitializeComponent();

            // Uses the general license tool header rather than a page-specific one.
            this.Header = StringResources.LicenseTool_Header;
            this.HeaderDescription = StringResources.LicenseTool_DistributeActivationKeyPageDescription;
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
            // Managed components are disposed only from an explicit Dispose call; the base call
            // then releases the base page's resources.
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
            this.SuspendLayout();
            // 
            // DistributeActivationKeyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "DistributeActivationKeyPage";
            this.Size = new System.Drawing.Size(603, 323);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Fields

        /// <summary>
        /// Holds the components container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #endregion
    }
}
