/*
 * Collects the serial number, either typed by the user or copied from an existing serial. Each
 * edit of the text box strips every character except ASCII letters, digits, spaces and hyphens.
 * The next page is enabled only while something remains after that filtering. When the owner sets
 * CurrentSerialNumber to a non-empty value, a check box appears that copies that serial into the
 * box and locks it. SerialNumber returns the filtered box text.
 */
namespace DRAREREX.Application.LicenseTool.Pages
{
    using System;
    using System.Windows.Forms;

    using DRAREREX.Framework.UI.LocalizableResources;
    using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

    /// <summary>
    /// The page of enter serial number.
    /// </summary>
    public class SerialNumberEnterPage : BasePage
    {
        #region Constants and Fields

        /// <summary>
        /// Contains regular expression pattern matches all not allowed symbols
        /// </summary>
        private const string NOT_ALLOWED_SYMBOLS_REGEX = "[^a-zA-Z0-9 -]";

        /// <summary>
        /// Holds the serial supplied by the owner through CurrentSerialNumber; a null or empty
        /// value keeps the reuse check box hidden.
        /// </summary>
        private string _currentSerialNumber;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialNumberEnterPage"/> class.
        /// </summary>
        public SerialNumberEnterPage()
        {
            this.InitializeComponent();

            this._enterSerialLabel.Text =
                StringResources.LicenseTool_SerialNumberEnterPage_enterSerialLabel;
            this.HeaderDescription = StringResources.LicenseTool_SerialNumberEnterPage_HeaderDescription;
            // Next stays disabled until the text box holds at least one allowed character.
            this.IsNextPageAvailable = false;
        }

        #endregion

        #region  Public properties

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this._serialNumberTextBox.Text;
            }
        }

        /// <summary>
        /// Gets or sets current serial number.
        /// </summary>
        public string CurrentSerialNumber
        {
            get
            {
                return this._currentSerialNumber;
            }

            set
            {
                this._currentSerialNumber = value;
                // An empty or null value hides the panel and, with it, the check box, so no empty
                // serial can be offered for reuse.
                this._currentSerialNumberPanel.Visible = !string.IsNullOrEmpty(value);
                // The localized caption gets the serial appended in parentheses; for example, a
                // value of AB-12 yields the caption followed by " (AB-12)".
                this._useCurrentSerialCheckBox.Text =
                    String.Format(
                        StringResources.LicenseTool_SerialNumberEnterPage_UseCurrentSerialNumberCheckBox +
                        " ({0})", value);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called when serial number text changed
        /// </summary>
        /// <param name="sender">
        /// Parameter is not used
        /// </param>
        /// <param name="e">
        /// Parameter is not used
        /// </param>
        private void serialNumberTextBox_TextChanged(object sender, EventArgs e)
        {
            // Example: typing "AB#12 -x!" leaves "AB12 -x", while a text made only of "###" is
            // cleared to empty, which then disables Next below.
            if (!string.IsNullOrEmpty(this._serialNumberTextBox.Text))
            {
                var regex = new System.Text.RegularExpressions.Regex(NOT_ALLOWED_SYMBOLS_REGEX);
                this._serialNumberTextBox.Text = regex.Replace(this._serialNumberTextBox.Text, "");
            }

            // This is evaluated after filtering, so input made only of disallowed symbols never
            // enables Next.
            this.IsNextPageAvailable = !string.IsNullOrEmpty(this._serialNumberTextBox.Text);
        }

        /// <summary>
        /// Executes when pressed OK button.
        /// </summary>
        /// <param name="sender">Parameter is not used.</param>
        /// <param name="e">Parameter is not used.</param>
        private void activateButton_Click(object sender, EventArgs e)
        {
            this.ToNextPage();
        }

        /// <summary>
        /// Executes when use current serial number checkbox changed
        /// </summary>
        /// <param name="sender">Parameter is not used</param>
        /// <param name="e">Parameter is not used</param>
        private void useCurrentSerialCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Assigning the text runs the filtering handler, so the copied serial is cleaned and
            // Next is re-evaluated; the box is then disabled so the copied value stays unchanged
            // while the check box is checked.
            if (this._useCurrentSerialCheckBox.Checked)
            {
                this._serialNumberTextBox.Text = this._currentSerialNumber;
                this._serialNumberTextBox.Enabled = false;
            }
            else
            {
                // Unchecking only re-enables editing; the copied serial stays in the box.
                this._serialNumberTextBox.Enabled = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call; the base call afterwards
            // disposes the child controls.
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
            this._enterSerialLabel = new System.Windows.Forms.Label();
            this._serialNumberTextBox = new System.Windows.Forms.TextBox();
            this._currentSerialNumberPanel = new System.Windows.Forms.Panel();
            this._useCurrentSerialCheckBox = new System.Windows.Forms.CheckBox();
            this._currentSerialNumberPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _enterSerialLabel
            // 
            this._enterSerialLabel.AutoSize = true;
            this._enterSerialLabel.Location = new System.Drawing.Point(55, 59);
            this._enterSerialLabel.Name = "_enterSerialLabel";
            this._enterSerialLabel.Size = new System.Drawing.Size(112, 13);
            this._enterSerialLabel.TabIndex = 0;
            this._enterSerialLabel.Text = "<Enter serial number:>";
            // 
            // _serialNumberTextBox
            // 
            this._serialNumberTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._serialNumberTextBox.Location = new System.Drawing.Point(58, 77);
            this._serialNumberTextBox.Name = "_serialNumberTextBox";
            this._serialNumberTextBox.Size = new System.Drawing.Size(424, 20);
            this._serialNumberTextBox.TabIndex = 1;
            this._serialNumberTextBox.TextChanged += new System.EventHandler(this.serialNumberTextBox_TextChanged);
            // 
            // _currentSerialNumberPanel
            // 
            this._currentSerialNumberPanel.Controls.Add(this._useCurrentSerialCheckBox);
            this._currentSerialNumberPanel.Location = new System.Drawing.Point(45, 104);
            this._currentSerialNumberPanel.Name = "_currentSerialNumberPanel";
            this._currentSerialNumberPanel.Size = new System.Drawing.Size(462, 44);
            this._currentSerialNumberPanel.TabIndex = 3;
            this._currentSerialNumberPanel.Visible = false;
            // 
            // _useCurrentSerialCheckBox
            // 
            this._useCurrentSerialCheckBox.AutoSize = true;
            this._useCurrentSerialCheckBox.Location = new System.Drawing.Point(13, 15);
            this._useCurrentSerialCheckBox.Name = "_useCurrentSerialCheckBox";
            this._useCurrentSerialCheckBox.Size = new System.Drawing.Size(188, 17);
            this._useCurrentSerialCheckBox.TabIndex = 0;
            this._useCurrentSerialCheckBox.Text = "<Use current serial number (###)>";
            this._useCurrentSerialCheckBox.UseVisualStyleBackColor = true;
            this._useCurrentSerialCheckBox.CheckedChanged += new System.EventHandler(this.useCurrentSerialCheckBox_CheckedChanged);
            // 
            // SerialNumberEnterPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._currentSerialNumberPanel);
            this.Controls.Add(this._serialNumberTextBox);
            this.Controls.Add(this._enterSerialLabel);
            this.Name = "SerialNumberEnterPage";
            this.Size = new System.Drawing.Size(623, 213);
            this._currentSerialNumberPanel.ResumeLayout(false);
            this._currentSerialNumberPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Fields
        
        /// <summary>
        /// Contains components container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Contains enterSerial label.
        /// </summary>
        private Label _enterSerialLabel;

        /// <summary>
        /// Contains serial number textbox. 
        /// </summary>
        private TextBox _serialNumberTextBox;
        
        /// <summary>
        /// Contains current serial panel. 
        /// </summary>
        private Panel _currentSerialNumberPanel;
       
        /// <summary>
        /// Contains use current serial checkbox. 
        /// </summary>
        private CheckBox _useCurrentSerialCheckBox;
        #endregion
        #endregion
    }
}
