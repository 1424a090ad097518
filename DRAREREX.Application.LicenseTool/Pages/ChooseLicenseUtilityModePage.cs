/*
 * Lets the user pick the licence utility's working mode (activation, deactivation or advanced) and
 * exposes the pick through GetWorkingMode. The wizard calls SetProductType before showing the
 * page. That call fills in localized texts and the tooltip, hides deactivation when there is no
 * key, and resets the mode to activation to match the button checked by default. Click handlers
 * then overwrite the mode as the user chooses, and the guide link tries to open a PDF, logging any
 * failure.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.BusinessLayer.Contracts;
using DRAREREX.BusinessLayer.Contracts.Activation;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

namespace DRAREREX.Application.LicenseTool.Pages
{
    public class ChooseLicenseUtilityModePage : BasePage
    {
        /// <summary>
        /// Starts as AdvancedMode and stays so until SetProductType or a click changes it, even
        /// though the activate button is checked from the start.
        /// </summary>
        WorkingMode _workingMode = WorkingMode.AdvancedMode;
        Boolean _isNoKey;
        ProductType _productType;
        readonly String _productTypeString;

        IContainer components;
        ToolTip _toolTip;
        LinkLabel _labelActivationGuide;
        RadioButton _activateButton;
        RadioButton _deactivateButton;
        RadioButton _advancedModeButton;
        FlowLayoutPanel flowLayoutPanel1;

        public ChooseLicenseUtilityModePage(String productType)
        {
            InitializeComponent();
            
            _productTypeString = productType;
            _labelActivationGuide.SetNotVisiblePermanently();
         }

        public WorkingMode GetWorkingMode()
        {
            return _workingMode;
        }

        public void SetProductType(Boolean isNoKey, ProductType productType)
        {
            _isNoKey = isNoKey;
            _productType = productType;
            setControlsText();
            setToolTipsText();
            // Brings the mode in line with _activateButton, which InitializeComponent checks by
            // default; without this the page would report AdvancedMode while activate is selected.
            _workingMode = WorkingMode.ActivationMode;
        }

        void setControlsText()
        {
            _activateButton.Text = String.Format(StringResources.LicenseTool_ChooseLicenseUtilityMode_ActivateButtonTitle, "");
            _labelActivationGuide.Text = StringResources.LicenseTool_ActivationGuide;
            _deactivateButton.Text = StringResources.LicenseTool_ChooseLicenseUtilityMode_DeactivateButtonTitle;
            _deactivateButton.Visible = !_isNoKey;
            _advancedModeButton.Text = StringResources.LicenseTool_ChooseLicenseUtilityMode_advancedModeButtonTitle;
            HeaderDescription = "\n" + getCurrentLicenseTypeDescription(_productType);
        }

        String getCurrentLicenseTypeDescription(ProductType type)
        {
            // The text is the localized prefix, then ": ", then the string given to the
            // constructor; for "Server" it ends in ": Server", and the type argument has no effect
            // on the result.
            return String.Format(StringResources.LicenseTool_CurrentLicenseText + ": {0}", _productTypeString);
        }

        void setToolTipsText()
        {
 	        _toolTip.SetToolTip(_labelActivationGuide, StringResources.LicenseTool_ActivationGuideTooltip);
        }

        void labelActivationGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The relative path is resolved against the process's current directory, and the
                // default shell start opens the PDF with the associated viewer.
                new System.Diagnostics.Process
                {
                    StartInfo =
                    {
                        FileName = "..\\Help\\ActivationGuide.pdf"
                    }
                }.Start();
            }
            catch (Win32Exception ex)
            {
                Guard.RegisterException(ex, "[ChooseLicenseUtilityModePage]: Can't open activation guide.");

                // An error box appears only on Windows version 6.2 or later with UAC not active;
                // in every other case the failure is only logged.
                if (Environment.OSVersion.Version >= new Version(6, 2, 0, 0) && !Framework.Utility.ShellManager.IsUACActive)
                {
                    Framework.UI.Utility.LocalizedMessageBox.Show(
                        this, 
                        StringResources.ChooseLicenseUtilityModePage_ErrorOpeningPdf,
                        StringResources.Global_ErrorCaption,
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged without telling the user.
                Guard.RegisterException(ex, "[ChooseLicenseUtilityModePage]: Can't open activation guide.");
            }
        }

        /// <summary>
        /// The mode follows Click, not CheckedChanged, so setting Checked in code leaves
        /// _workingMode unchanged.
        /// </summary>
        private void activateButton_Click(object sender, EventArgs e)
        {
            _workingMode = WorkingMode.ActivationMode;
        }

        private void deactivateButton_Click(object sender, EventArgs e)
        {
            _workingMode = WorkingMode.DeactivationMode;
        }

        private void advancedModeButton_Click(object sender, EventArgs e)
        {
            _workingMode = WorkingMode.AdvancedMode;
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // components owns _toolTip, so this also disposes the tooltip.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            components = new Container();
            _toolTip = new ToolTip(components);
            _labelActivationGuide = new LinkLabel();
            _activateButton = new RadioButton();
            _deactivateButton = new RadioButton();
            _advancedModeButton = new RadioButton();
            flowLayoutPanel1 = new FlowLayoutPanel();
            flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            //
            // _labelActivationGuide
            //
            _labelActivationGuide.Location = new Point(3, 95);
            _labelActivationGuide.Margin = new Padding(3, 5, 3, 0);
            _labelActivationGuide.Name = "_labelActivationGuide";
            _labelActivationGuide.Size = new Size(447, 17);
            _labelActivationGuide.TabIndex = 3;
            _labelActivationGuide.TabStop = true;
            _labelActivationGuide.Text = "Activation guide";
            _labelActivationGuide.LinkClicked += labelActivationGuide_LinkClicked;
            //
            // _activateButton
            //
            _activateButton.Checked = true;
            _activateButton.Location = new Point(0, 0);
            _activateButton.Margin = new Padding(0);
            _activateButton.Name = "_activateButton";
            _activateButton.Size = new Size(277, 30);
            _activateButton.TabIndex = 4;
            _activateButton.TabStop = true;
            _activateButton.Text = "Activate";
            _activateButton.UseVisualStyleBackColor = true;
            _activateButton.Click += activateButton_Click;
            //
            // _deactivateButton
            //
            _deactivateButton.Location = new Point(0, 30);
            _deactivateButton.Margin = new Padding(0);
            _deactivateButton.Name = "_deactivateButton";
            _deactivateButton.Size = new Size(332, 30);
            _deactivateButton.TabIndex = 5;
            _deactivateButton.Text = "Deactivate";
            _deactivateButton.UseVisualStyleBackColor = true;
            _deactivateButton.Click += deactivateButton_Click;
            //
            // _advancedModeButton
            //
            _advancedModeButton.Location = new Point(0, 60);
            _advancedModeButton.Margin = new Padding(0);
            _advancedModeButton.Name = "_advancedModeButton";
            _advancedModeButton.Size = new Size(332, 30);
            _advancedModeButton.TabIndex = 7;
            _advancedModeButton.Text = "Additional";
            _advancedModeButton.UseVisualStyleBackColor = true;
            _advancedModeButton.Click += advancedModeButton_Click;
            //
            // flowLayoutPanel1
            //
            flowLayoutPanel1.Controls.Add(_activateButton);
            flowLayoutPanel1.Controls.Add(_deactivateButton);
            flowLayoutPanel1.Controls.Add(_advancedModeButton);
            flowLayoutPanel1.Controls.Add(_labelActivationGuide);
            flowLayoutPanel1.Location = new Point(160, 12);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new Size(256, 182);
            flowLayoutPanel1.TabIndex = 8;
            //
            // ChooseLicenseUtilityModePage
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(flowLayoutPanel1);
            Name = "ChooseLicenseUtilityModePage";
            Size = new Size(623, 207);
            flowLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
