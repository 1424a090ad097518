/*
 * Asks for a new domain name and checks it on every edit with the DomainNameValidator passed in.
 * Any returned error is shown in a red label, and the next page is enabled only when the validator
 * returns no error. The current domain name appears only in the header description; the text box
 * starts empty.
 */
namespace DRAREREX.Application.LicenseTool.Pages
{
    using System;
    using System.Windows.Forms;
    using DRAREREX.Framework.BaseUtils;
    using DRAREREX.Framework.UI.GraphicControls;
    using DRAREREX.Framework.UI.LocalizableResources;
    using DRAREREX.Framework.UI.Utility;
    using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

    /// <summary>
    /// The page of rename the domain.
    /// </summary>
    public class RenameDomainPage : BasePage
    {
        /// <summary>
        /// Its result is treated as an error message: any non-empty text blocks the next page.
        /// </summary>
        private readonly DomainNameValidator _domainNameValidator;

        public RenameDomainPage(DomainNameValidator domainNameValidator, string domainName)
        {
            // Checked before any control exists, so a null validator fails the constructor rather
            // than the first keystroke.
            _domainNameValidator = Guard.ArgumentNotNull(domainNameValidator, "domainNameValidator");
            InitializeComponent();
            // Clears the designer's "[error]" placeholder.
            _errorTextBox.Text = String.Empty;

            _domainNameTextBox.TextChanged += domainNameTextBox_TextChanged;

            this.Header = StringResources.LicenseTool_RenameDomainPage_Header;
            this.HeaderDescription = StringResources.LicenseTool_RenameDomainPage_Description +
                                     " " + domainName;

            _domainNameLabel.Text = StringResources.LicenseTool_RenameDomainLabel;

            // Runs once so the page starts in a consistent state: the empty box disables Next
            // before the user types.
            validateNameOfDomain();
        }

        /// <summary>
        /// Gets the domain name.
        /// </summary>
        public string DomainName
        {
            get { return _domainNameTextBox.Text; }
        }

        private void domainNameTextBox_TextChanged(object sender, EventArgs e)
        {
            validateNameOfDomain();
        }

        private void validateNameOfDomain()
        {
            // An empty box is not sent to the validator; it shows no error but still blocks Next.
            if (String.IsNullOrEmpty(_domainNameTextBox.Text))
            {
                _errorTextBox.Text = String.Empty;
                IsNextPageAvailable = false;
                return;
            }

            // A name the validator rejects yields its message, shown in red, and Next is disabled;
            // a null or empty result clears the label and enables Next.
            var errorText = _domainNameValidator.Validate(
                _domainNameTextBox.Text, StringResources.Validator_IncorrectDomainName);

            _errorTextBox.Text = errorText;
            IsNextPageAvailable = String.IsNullOrEmpty(errorText);
        }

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
        /// Designer support method.
        /// </summary>
        private void InitializeComponent()
        {
            this._domainNameTextBox = new System.Windows.Forms.TextBox();
            this._domainNameLabel = new System.Windows.Forms.Label();
            this._errorTextBox = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _domainNameTextBox
            // 
            this._domainNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._domainNameTextBox.Location = new System.Drawing.Point(149, 55);
            this._domainNameTextBox.Name = "_domainNameTextBox";
            this._domainNameTextBox.Size = new System.Drawing.Size(347, 20);
            this._domainNameTextBox.TabIndex = 0;
            // 
            // _domainNameLabel
            // 
            this._domainNameLabel.AutoSize = true;
            this._domainNameLabel.Font = FontFactory.MakeCurrentThemeShortSpaceFont(8.25F);
            this._domainNameLabel.Location = new System.Drawing.Point(147, 33);
            this._domainNameLabel.Name = "_domainNameLabel";
            this._domainNameLabel.Size = new System.Drawing.Size(101, 13);
            this._domainNameLabel.TabIndex = 1;
            this._domainNameLabel.Text = "Enter domain name:";
            // 
            // _errorTextBox
            // 
            this._errorTextBox.AutoSize = true;
            this._errorTextBox.ForeColor = System.Drawing.Color.Red;
            this._errorTextBox.Location = new System.Drawing.Point(147, 78);
            this._errorTextBox.Name = "_errorTextBox";
            this._errorTextBox.Size = new System.Drawing.Size(34, 13);
            this._errorTextBox.TabIndex = 2;
            this._errorTextBox.Text = "[error]";
            // 
            // RenameDomainPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._errorTextBox);
            this.Controls.Add(this._domainNameLabel);
            this.Controls.Add(this._domainNameTextBox);
            this.Name = "RenameDomainPage";
            this.Size = new System.Drawing.Size(623, 136);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Fields

        /// <summary>
        /// Holds the components container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Contains domain name textbox.
        /// </summary>
        private System.Windows.Forms.TextBox _domainNameTextBox;

        /// <summary>
        /// Contains domain name label.
        /// </summary>
        private Label _domainNameLabel;

        /// <summary>
        /// Conatains error textbox.
        /// </summary>
        private Label _errorTextBox;

        #endregion

        #endregion
    }
}
