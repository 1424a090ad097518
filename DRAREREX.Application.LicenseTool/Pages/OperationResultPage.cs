/*
 * Final wizard page that shows a status message and can optionally offer a button to launch the
 * product. The owner sets the text with SetStatus and decides with EnableProductRun whether the
 * launch button is visible. Clicking it starts an executable located in the same folder as this
 * assembly, then advances the wizard.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.OEM.Properties;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

namespace DRAREREX.Application.LicenseTool.Pages
{
    public partial class OperationResultPage : BasePage
    {
        public OperationResultPage()
        {
            InitializeComponent();
            // Replaces the designer caption with a localized one built from the product name.
            _runObvetixNextButton.Text = StringResources.TrayTool_GUIFormat("Fennevia");
        }
        #region Public Methods ...
        public void SetStatus(string status)
        {
            _statusLabel.Text = status;
        }
        public void EnableProductRun(bool enable)
        {
            _runObvetixNextButton.Visible = enable;
        }
        #endregion
        #region Private Methods ...
        /// <summary>
        /// Folder containing the running assembly, used to locate the executable to start.
        /// </summary>
        private string Path { get { return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); } }
        private void runObvetixNextButton_Click(object sender, EventArgs e)
        {
            string command = System.IO.Path.Combine(Path, "Arkiv.exe");
            runCommand(command, "");
            // The wizard advances whether or not the process started.
            ToNextPage();
        }
        /// <summary>
        /// With adminLevel, the process goes through the shell with the "runas" verb, which asks
        /// Windows for elevation, and its window is hidden. Otherwise, a non-empty param turns off
        /// shell execution and redirects standard output without a window. An empty param keeps the
        /// default start. Any exception from Process.Start is caught and reported as false.
        /// </summary>
        private bool runCommand(string command, string param, bool adminLevel = false)
        {
            ProcessStartInfo startInfo = null;
            if (adminLevel)
            {
                startInfo = new ProcessStartInfo(command, param)
                {
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };
            }
            else
            {
                startInfo = new ProcessStartInfo(command, param);
                if (param != string.Empty)
                {
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.CreateNoWindow = true;
                }
            }
            try
            {
                using (Process.Start(startInfo))
                {
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        private void okButton_Click(object sender, EventArgs e)
        {
            ToNextPage();
        }
        #endregion
        #region Disposable
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion
        #region Inner controls...
        private IContainer components;
        private Label _statusLabel;
        protected Button _runObvetixNextButton;

        /// <summary>
        /// The status label spans 80 px starting at y 10, and the button sits directly below at y
        /// 91. The button's icon is scaled to 0.7 × 30 = 21 px high.
        /// </summary>
        private void InitializeComponent()
        {
            int height = 80;
            int top = 10;
            int buttonHeight = 30;
            _statusLabel = new Label();
            _runObvetixNextButton = new Button();
            SuspendLayout();
            // 
            // _runObvetixNextButton
            // 
            _runObvetixNextButton.Image = System.Drawing.Bitmap.FromHicon(OemResources.AppIcon.Handle).ProportionalScaleByHeight(0.7 * buttonHeight);
            _runObvetixNextButton.FlatStyle = FlatStyle.Flat;
            _runObvetixNextButton.Location = new System.Drawing.Point(190, height + top + 1);
            _runObvetixNextButton.Name = "_runObvetixNextButton";
            _runObvetixNextButton.Size = new System.Drawing.Size(230, buttonHeight);
            _runObvetixNextButton.TabIndex = 3;
            _runObvetixNextButton.Text = "Запустить ObvetixNext";
            _runObvetixNextButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            _runObvetixNextButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            _runObvetixNextButton.UseVisualStyleBackColor = true;
            _runObvetixNextButton.Click += runObvetixNextButton_Click;
            // 
            // _statusLabel
            // 
            _statusLabel.Location = new System.Drawing.Point(22, top);
            _statusLabel.Name = "_statusLabel";
            _statusLabel.Size = new System.Drawing.Size(564, height);
            _statusLabel.TabIndex = 0;
            _statusLabel.Text = "label1";
            _statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OperationResultPage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(_runObvetixNextButton);
            Controls.Add(_statusLabel);
            Name = "OperationResultPage";
            Size = new System.Drawing.Size(604, 150);
            ResumeLayout(false);
        }
        #endregion

    }
}
