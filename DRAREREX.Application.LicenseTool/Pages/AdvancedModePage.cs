/*
 * Shows three mutually exclusive radio buttons for advanced licence actions and records the chosen
 * one as a TypeOfAction that the wizard reads through Action. The constructor builds the controls,
 * swaps their placeholder texts for localized strings, then checks one button. That button's
 * CheckedChanged handler sets both the stored action and the header description, and every later
 * selection goes through the same handlers, so Action and the header text change together.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.BusinessLayer.Contracts;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

namespace DRAREREX.Application.LicenseTool.Pages
{
    public class AdvancedModePage : BasePage
    {
        /// <summary>
        /// Holds the action written by the last CheckedChanged handler to run; the constructor
        /// always checks a button, so this is set before the page is used.
        /// </summary>
        TypeOfAction _selectedAction;

        IContainer components;
        RadioButton _renameDomainButton;
        FlowLayoutPanel _flowLayoutPanel;
        RadioButton _saveActivationKeyButton;
        RadioButton _excludeFromDomain;

        #region Public properties

        public TypeOfAction Action
        {
            get { return _selectedAction; }
        }

        #endregion

        public AdvancedModePage(ProductType productType)
        {
            InitializeComponent();

            HeaderDescription = StringResources.LicenseTool_AdvancedModePageDescription;
            Header = StringResources.LicenseTool_AdvancedModePageHeader;

            _saveActivationKeyButton.Text = StringResources.LicenseTool_AdvancedMode_saveActivationKeyButtonTitle;
            _renameDomainButton.Text = StringResources.LicenseTool_AdvancedMode_renameDomainButtonTitle;
            _excludeFromDomain.Text = StringResources.HostTypeDescriptor_ExcludeServer;

            // The assignment's value drives the branch: for Q3_Server the save-key option is
            // hidden and rename is preselected instead, so a hidden option is never the default.
            if (_saveActivationKeyButton.Visible = (productType != ProductType.Q3_Server))
            {
                _saveActivationKeyButton.Checked = true;
            }
            else
            {
                _renameDomainButton.Checked = true;
            }
        }

        /// <summary>
        /// Because the handler does not test Checked, it also runs when this button is cleared;
        /// during a switch, the stored action comes from whichever handler runs last.
        /// </summary>
        void saveActivationKeyButton_CheckedChanged(object sender, EventArgs e)
        {
            _selectedAction = TypeOfAction.SaveActivationKey;
            HeaderDescription = StringResources.LicenseTool_AdvancedMode_saveActivationKeyButtonDescription;
        }

        void renameDomainButton_CheckedChanged(object sender, EventArgs e)
        {
            _selectedAction = TypeOfAction.RenameDomain;
            HeaderDescription = StringResources.LicenseTool_AdvancedMode_renameDomainButtonDescription;
        }

        private void excludeFromDomain_CheckedChanged(object sender, EventArgs e)
        {
            _selectedAction = TypeOfAction.ExcludeFromDomain;
            HeaderDescription = StringResources.LicenseTool_AdvancedMode_excludeFromDomainButtonDescription;
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            _renameDomainButton = new RadioButton();
            _flowLayoutPanel = new FlowLayoutPanel();
            _saveActivationKeyButton = new RadioButton();
            _excludeFromDomain = new RadioButton();
            _flowLayoutPanel.SuspendLayout();
            SuspendLayout();
            //
            // _renameDomainButton
            //
            _renameDomainButton.Location = new Point(5, 35);
            _renameDomainButton.Margin = new Padding(5);
            _renameDomainButton.Name = "_renameDomainButton";
            _renameDomainButton.Size = new Size(330, 20);
            _renameDomainButton.TabIndex = 8;
            _renameDomainButton.Text = "<ИЗМЕНИТЬ ИМЯ ДОМЕНА>";
            _renameDomainButton.UseVisualStyleBackColor = true;
            _renameDomainButton.CheckedChanged += renameDomainButton_CheckedChanged;
            //
            // _flowLayoutPanel
            //
            _flowLayoutPanel.BackColor = Color.Transparent;
            _flowLayoutPanel.Controls.Add(_saveActivationKeyButton);
            _flowLayoutPanel.Controls.Add(_renameDomainButton);
            _flowLayoutPanel.Controls.Add(_excludeFromDomain);
            _flowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            _flowLayoutPanel.Location = new Point(155, 12);
            _flowLayoutPanel.Name = "_flowLayoutPanel";
            _flowLayoutPanel.Size = new Size(354, 168);
            _flowLayoutPanel.TabIndex = 9;
            //
            // _saveActivationKeyButton
            //
            _saveActivationKeyButton.Location = new Point(5, 5);
            _saveActivationKeyButton.Margin = new Padding(5);
            _saveActivationKeyButton.Name = "_saveActivationKeyButton";
            _saveActivationKeyButton.Size = new Size(330, 20);
            _saveActivationKeyButton.TabIndex = 5;
            _saveActivationKeyButton.Text = "<СОХРАНИТЬ ЛИЦЕНЗИОННЫЙ ФАЙЛ>";
            _saveActivationKeyButton.UseVisualStyleBackColor = true;
            _saveActivationKeyButton.CheckedChanged += saveActivationKeyButton_CheckedChanged;
            //
            // _excludeFromDomain
            //
            _excludeFromDomain.Location = new Point(5, 65);
            _excludeFromDomain.Margin = new Padding(5);
            _excludeFromDomain.Name = "_excludeFromDomain";
            _excludeFromDomain.Size = new Size(330, 20);
            _excludeFromDomain.TabIndex = 9;
            _excludeFromDomain.Text = "<ИСКЛЮЧИТЬ ИЗ ДОМЕНА>";
            _excludeFromDomain.UseVisualStyleBackColor = true;
            _excludeFromDomain.CheckedChanged += excludeFromDomain_CheckedChanged;
            //
            // AdvancedModePage
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(_flowLayoutPanel);
            Name = "AdvancedModePage";
            Size = new Size(611, 228);
            _flowLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
