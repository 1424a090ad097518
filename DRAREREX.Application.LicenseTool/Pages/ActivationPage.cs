/*
 * Lets the user choose online or offline activation and pick a file path for the offline request.
 * The two radio buttons share one layout panel, so checking one clears the other. The owner reads
 * the choice through IsOnlineActivation, IsOfflineActivation and PathToSaveRequest, and can force
 * offline mode with SetVisibilityOfOnlineActivation.
 */
using System;
using System.Windows.Forms;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.OEM;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;

namespace DRAREREX.Application.LicenseTool.Pages
{
    public partial class ActivationPage : BasePage
    {
        /// <summary>
        /// Starts false. Only the CanRequestActivationAnonymously property reads or writes it.
        /// </summary>
        private bool _canRequestActivationAnonymously;

        public ActivationPage()
        {
            // InitializeComponent must run first because it creates the controls that the next
            // lines configure. Until then those fields are null.
            InitializeComponent();

            // These localized strings replace the designer captions, such as "Browse...", set
            // inside InitializeComponent.
            Header = StringResources.LicenseTool_ActivationPageHeader;
            HeaderDescription = StringResources.LicenseTool_ActivationPageDescription;
            _onlineActivationCheckbox.Text = StringResources.LicenseTool_OnlineActivationOption;
            _offlineActivationCheckbox.Text = StringResources.LicenseTool_OfflineActivationOption;
            _getPathToSaveRequest.Text = StringResources.LicenseTool_OpenFile;
            // Online activation is the default until the owner or the user changes it.
            _onlineActivationCheckbox.Checked = true;
            // The browse button's handler is attached here because InitializeComponent attaches
            // none.
            _getPathToSaveRequest.Click += getPathToSaveRequest_Click;
        }

        #region Public methods...
        /// <summary>
        /// Passing false disables the online option and checks offline. Passing true enables online
        /// and checks it again. Either way, any choice the user already made is overwritten.
        /// </summary>
        public void SetVisibilityOfOnlineActivation(bool isVisible)
        {
            _onlineActivationCheckbox.Enabled = isVisible;
            // Unchecking the online option on its own leaves neither option selected, so the next
            // line explicitly checks offline to keep one choice active.
            _onlineActivationCheckbox.Checked = isVisible;
            _offlineActivationCheckbox.Checked = !isVisible;
        }
        #endregion
        #region Properties ...
        public bool IsOnlineActivation
        {
            // Checking a radio button clears the others in its container, and both options share
            // the flow panel. So this and IsOfflineActivation cannot both be true.
            get { return _onlineActivationCheckbox.Checked; }
        }
        public bool IsOfflineActivation
        {
            get { return _offlineActivationCheckbox.Checked; }
        }
        /// <summary>
        /// Empty until the user picks a file, because the text box is read-only and only the save
        /// dialog fills it.
        /// </summary>
        public string PathToSaveRequest
        {
            get { return _pathToSaveRequest.Text; }
        }
        public bool CanRequestActivationAnonymously
        {
            get { return _canRequestActivationAnonymously; }

            set
            {
                if (_canRequestActivationAnonymously != value)
                {
                    _canRequestActivationAnonymously = value;

                }
            }
        }
        public bool IsObvetixStartActivation { get; set; }
        #endregion
        #region Private methods...
        /// <summary>
        /// Cancelling the dialog keeps the previously chosen path.
        /// </summary>
        private void getPathToSaveRequest_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once it closes, whichever way the user closed
            // it.
            using (var saveFileDialog = new SaveFileDialog())
            {
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    _pathToSaveRequest.Text = saveFileDialog.FileName;
                }
            }
        }
        #endregion
        #region Disposable
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on explicit disposal (disposing true), not during
            // finalization. base.Dispose then handles the rest of the control.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion
        #region Inner controls...
        private System.ComponentModel.IContainer components;
        private RadioButton _onlineActivationCheckbox;
        private RadioButton _offlineActivationCheckbox;
        private TextBox _pathToSaveRequest;
        private Button _getPathToSaveRequest;
        /// <summary>
        /// Docked to fill inside the page padding, it gets 604 − 30 − 30 = 544 wide and 205 − 20 −
        /// 20 = 165 high, which matches the size set in InitializeComponent.
        /// </summary>
        private FlowLayoutPanel _layoutPanel;
        /// <summary>
        /// Groups the path box and browse button so the top-down flow places them together as one
        /// item below the offline option.
        /// </summary>
        private Panel _offlineActivationControl;

        /// <summary>
        /// The flow panel stacks the two options and then the path panel from top to bottom, inside
        /// the page's 30/20 padding.
        /// </summary>
        private void InitializeComponent()
        {
            _onlineActivationCheckbox = new RadioButton();
            _offlineActivationCheckbox = new RadioButton();
            _pathToSaveRequest = new TextBox();
            _getPathToSaveRequest = new Button();
            _layoutPanel = new FlowLayoutPanel();
            _offlineActivationControl = new Panel();
            _layoutPanel.SuspendLayout();
            _offlineActivationControl.SuspendLayout();
            SuspendLayout();
            // 
            // _onlineActivationCheckbox
            // 
            _onlineActivationCheckbox.AutoSize = true;
            _onlineActivationCheckbox.Location = new System.Drawing.Point(3, 3);
            _onlineActivationCheckbox.Margin = new Padding(3, 3, 3, 6);
            _onlineActivationCheckbox.Name = "_onlineActivationCheckbox";
            _onlineActivationCheckbox.Size = new System.Drawing.Size(104, 17);
            _onlineActivationCheckbox.TabIndex = 0;
            _onlineActivationCheckbox.TabStop = true;
            _onlineActivationCheckbox.Text = "Online activation";
            _onlineActivationCheckbox.UseVisualStyleBackColor = true;
            // 
            // _offlineActivationCheckbox
            // 
            _offlineActivationCheckbox.AutoSize = true;
            _offlineActivationCheckbox.Location = new System.Drawing.Point(3, 29);
            _offlineActivationCheckbox.Name = "_offlineActivationCheckbox";
            _offlineActivationCheckbox.Size = new System.Drawing.Size(104, 17);
            _offlineActivationCheckbox.TabIndex = 2;
            _offlineActivationCheckbox.TabStop = true;
            _offlineActivationCheckbox.Text = "Offline activation";
            _offlineActivationCheckbox.UseVisualStyleBackColor = true;
            // 
            // _pathToSaveRequest
            // 
            _pathToSaveRequest.Location = new System.Drawing.Point(19, 3);
            _pathToSaveRequest.Name = "_pathToSaveRequest";
            _pathToSaveRequest.ReadOnly = true;
            _pathToSaveRequest.Size = new System.Drawing.Size(369, 20);
            _pathToSaveRequest.TabIndex = 3;
            // 
            // _getPathToSaveRequest
            // 
            _getPathToSaveRequest.Location = new System.Drawing.Point(394, 1);
            _getPathToSaveRequest.Name = "_getPathToSaveRequest";
            _getPathToSaveRequest.Size = new System.Drawing.Size(110, 23);
            _getPathToSaveRequest.TabIndex = 4;
            _getPathToSaveRequest.Text = "Browse...";
            _getPathToSaveRequest.UseVisualStyleBackColor = true;
            // 
            // _layoutPanel
            // 
            _layoutPanel.Controls.Add(_onlineActivationCheckbox);
            _layoutPanel.Controls.Add(_offlineActivationCheckbox);
            _layoutPanel.Controls.Add(_offlineActivationControl);
            _layoutPanel.Dock = DockStyle.Fill;
            _layoutPanel.FlowDirection = FlowDirection.TopDown;
            _layoutPanel.Location = new System.Drawing.Point(30, 20);
            _layoutPanel.Margin = new Padding(0);
            _layoutPanel.Name = "_layoutPanel";
            _layoutPanel.Size = new System.Drawing.Size(544, 165);
            _layoutPanel.TabIndex = 5;
            // 
            // _offlineActivationControl
            // 
            _offlineActivationControl.Controls.Add(_pathToSaveRequest);
            _offlineActivationControl.Controls.Add(_getPathToSaveRequest);
            _offlineActivationControl.Location = new System.Drawing.Point(3, 52);
            _offlineActivationControl.Name = "_offlineActivationControl";
            _offlineActivationControl.Size = new System.Drawing.Size(511, 27);
            _offlineActivationControl.TabIndex = 6;
            // 
            // ActivationPage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(_layoutPanel);
            Margin = new Padding(0);
            Name = "ActivationPage";
            Padding = new Padding(30, 20, 30, 20);
            Size = new System.Drawing.Size(604, 205);
            _layoutPanel.ResumeLayout(false);
            _layoutPanel.PerformLayout();
            _offlineActivationControl.ResumeLayout(false);
            _offlineActivationControl.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
