/*
 * Offers three ways to get the license key file out of the wizard: a save button, a go-to-folder
 * button and a picture that starts a drag. The page writes no file itself. The save button asks
 * GetPathToSaveFile for a destination and passes it out through the SavePath event. The folder
 * button raises GoToFolder, and the drag hands KeyPath to DragAndDropHelper. The owner must
 * therefore set KeyPath before the user presses on the picture.
 */
namespace DRAREREX.Application.LicenseTool.Pages
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using DRAREREX.Application.LicenseTool.Services;
    using DRAREREX.Framework.UI.LocalizableResources;
    using DRAREREX.Framework.UI.OEM.Properties;
    using DRAREREX.Framework.UI.WinFormControls.LicenseTool;
    using DRAREREX.Framework.Utility;

    /// <summary>
    /// The page of saving the license key file to a file system.
    /// </summary>
    public class LicenseKeySavingPage : BasePage
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseKeySavingPage"/> class.
        /// </summary>
        public LicenseKeySavingPage()
        {
            // Must run before the text assignments below because it creates the labels they write
            // to; the designer placeholder texts are then replaced with localized strings.
            this.InitializeComponent();

            this._dragImageLabel.Text = StringResources.LicenseTool_LicenseKeySavingPage_dragImageLabel;
            this._goToFolderLabel.Text = StringResources.LicenseTool_LicenseKeySavingPage_goToFolderLabel;
            this._pressButtonToSaveLicenseLabel.Text = 
                StringResources.LicenseTool_LicenseKeySavingPage_pressButtonToSaveLicenseLabel;
            this.HeaderDescription = StringResources.LicenseTool_LicenseKeySavingPage_HeaderDescription;
        }

        #endregion

        #region Public Events 

        /// <summary>
        /// Raised when the path to save the license is selected.
        /// </summary>
        public event DataEventHandler<string> SavePath;

        /// <summary>
        /// Raised when GoToFolder.
        /// </summary>
        public event EventHandler GoToFolder;

        #endregion

        #region Public Properties 

        /// <summary>
        /// Gets or sets the license path
        /// </summary>
        public string KeyPath { get; set; }

        #endregion

        #region Methods 

        /// <summary>
        /// Executes when pressed OK button.
        /// </summary>
        /// <param name="sender">Parameter is not used.</param>
        /// <param name="e">Parameter is not used.</param>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.OnNextPageRequested();
        }

        /// <summary>
        /// Executes when required to copy file.
        /// </summary>
        /// <param name="sender">Contains sender component.</param>
        /// <param name="e">Contains event arguments.</param>
        private void dragPictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            // The drag starts on a press of any mouse button, and KeyPath is read at that moment,
            // so the owner may set it at any time before the press.
            DragAndDropHelper.DoDragAndDrop(this, this.KeyPath);
        }

        /// <summary>
        /// Executes when saving button is pressed
        /// </summary>
        /// <param name="sender">Parameter is not used.</param>
        /// <param name="e">Parameter is not used.</param>
        private void saveButton_Click(object sender, EventArgs e)
        {
            // GetPathToSaveFile is virtual, so a derived page can replace how the destination is
            // obtained; a null or empty result ends the click without raising SavePath.
            string path = this.GetPathToSaveFile();
            if (!string.IsNullOrEmpty(path))
            {
                this.onSavePath(path);
            }
        }

        /// <summary>
        /// Gets path to save file.
        /// </summary>
        /// <returns>Destination path.</returns>
        protected virtual string GetPathToSaveFile()
        {
            // Both strings go to the helper unchanged, and its result is returned as is, including
            // null or empty.
            return PathHelper.GetPathToSaveLicneseFile("license", "key");
        }

        /// <summary>
        /// Executes when savepath event occured.
        /// </summary>
        /// <param name="path">Destination path..</param>
        private void onSavePath(string path)
        {
            // The handler list is copied to a local first, so a subscriber removed between the
            // null check and the call cannot leave a null delegate to invoke.
            var eh = this.SavePath;

            if (eh != null)
            {
                // Whatever handles SavePath receives the chosen path in DataEventArgs and does the
                // actual saving.
                eh.Invoke(this, new DataEventArgs<string>(path));
            }
        }

        /// <summary>
        /// Executes when go to folder button is pressed
        /// </summary>
        /// <param name="sender">Parameter is not used.</param>
        /// <param name="e">Parameter is not used.</param>
        private void goToFolderButton_Click(object sender, EventArgs e)
        {
            this.onGoToFolder();
        }

        /// <summary>
        /// Executes when go to folder event occured.
        /// </summary>
        private void onGoToFolder()
        {
            // Same local-copy pattern as onSavePath; the event carries no data, so the subscriber
            // must know the key file location itself.
            var eh = this.GoToFolder;
            if (eh != null)
            {
                eh.Invoke(this, EventArgs.Empty);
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
            // components is disposed only when disposing is true, that is, from an explicit
            // Dispose call rather than a finalizer.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            // Runs in both cases and last, so the child controls added in InitializeComponent are
            // disposed by the base control.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer support method.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = 
                new System.ComponentModel.ComponentResourceManager(
                    typeof(LicenseKeySavingPage));
            this._pressButtonToSaveLicenseLabel = new System.Windows.Forms.Label();
            this._saveButton = new System.Windows.Forms.Button();
            this._goToFolderLabel = new System.Windows.Forms.Label();
            this._dragImageLabel = new System.Windows.Forms.Label();
            this._goToFolderButton = new System.Windows.Forms.Button();
            this._dragPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this._dragPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _pressButtonToSaveLicenseLabel
            // 
            this._pressButtonToSaveLicenseLabel.Location = new System.Drawing.Point(116, 30);
            this._pressButtonToSaveLicenseLabel.Name = "_pressButtonToSaveLicenseLabel";
            this._pressButtonToSaveLicenseLabel.Size = new System.Drawing.Size(288, 43);
            this._pressButtonToSaveLicenseLabel.TabIndex = 0;
            this._pressButtonToSaveLicenseLabel.Text = "<Press button to save license file:>";
            this._pressButtonToSaveLicenseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _saveButton
            // 
            this._saveButton.Image = OemResources.Save;
            this._saveButton.Location = new System.Drawing.Point(410, 30);
            this._saveButton.Name = "_saveButton";
            this._saveButton.Size = new System.Drawing.Size(48, 43);
            this._saveButton.TabIndex = 1;
            this._saveButton.UseVisualStyleBackColor = true;
            this._saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // _goToFolderLabel
            // 
            this._goToFolderLabel.Location = new System.Drawing.Point(116, 78);
            this._goToFolderLabel.Name = "_goToFolderLabel";
            this._goToFolderLabel.Size = new System.Drawing.Size(288, 43);
            this._goToFolderLabel.TabIndex = 4;
            this._goToFolderLabel.Text = "<or go to the folder contains license file for copying:>";
            this._goToFolderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _dragImageLabel
            // 
            this._dragImageLabel.Location = new System.Drawing.Point(116, 126);
            this._dragImageLabel.Name = "_dragImageLabel";
            this._dragImageLabel.Size = new System.Drawing.Size(288, 43);
            this._dragImageLabel.TabIndex = 5;
            this._dragImageLabel.Text = "Drag Image";
            this._dragImageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _goToFolderButton
            // 
            this._goToFolderButton.Image = OemResources.Folder;
            this._goToFolderButton.Location = new System.Drawing.Point(410, 78);
            this._goToFolderButton.Name = "_goToFolderButton";
            this._goToFolderButton.Size = new System.Drawing.Size(48, 43);
            this._goToFolderButton.TabIndex = 3;
            this._goToFolderButton.UseVisualStyleBackColor = true;
            this._goToFolderButton.Click += new System.EventHandler(this.goToFolderButton_Click);
            // 
            // _dragPictureBox
            // 
            this._dragPictureBox.Image = OemResources.DragNdrop;
            this._dragPictureBox.Location = new System.Drawing.Point(417, 126);
            this._dragPictureBox.Name = "_dragPictureBox";
            this._dragPictureBox.Size = new System.Drawing.Size(33, 49);
            this._dragPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._dragPictureBox.TabIndex = 2;
            this._dragPictureBox.TabStop = false;
            this._dragPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dragPictureBox_MouseDown);
            // 
            // LicenseKeySavingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._dragPictureBox);
            this.Controls.Add(this._dragImageLabel);
            this.Controls.Add(this._goToFolderButton);
            this.Controls.Add(this._goToFolderLabel);
            this.Controls.Add(this._saveButton);
            this.Controls.Add(this._pressButtonToSaveLicenseLabel);
            this.Name = "LicenseKeySavingPage";
            this.Size = new System.Drawing.Size(623, 218);
            ((System.ComponentModel.ISupportInitialize)(this._dragPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Fields

        /// <summary>
        /// Holds the components container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Contains press button to save license label.
        /// </summary>
        protected Label _pressButtonToSaveLicenseLabel;

        /// <summary>
        /// Contains save button.
        /// </summary>
        protected Button _saveButton;

        /// <summary>
        /// Contains drag picture box.
        /// </summary>
        protected PictureBox _dragPictureBox;

        /// <summary>
        /// Contains go to folder button.
        /// </summary>
        protected Button _goToFolderButton;

        /// <summary>
        /// Contains go to folder label.
        /// </summary>
        protected Label _goToFolderLabel;

        /// <summary>
        /// Contains dragNdDropLabel.
        /// </summary>
        protected Label _dragImageLabel;
        #endregion

        #endregion
    }
}
