using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Contracts;
using DRAREREX.Framework.UI.Contracts.ThemeManagement;
using DRAREREX.Framework.UI.GraphicControls;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.OEM.Properties;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Framework.UI.WinFormControls.LicenseTool
{
    /// <summary>
    /// The licence tool's wizard window: the page's header and description above it, and the buttons Back, Next,
    /// Finish (on a finish page, in Next's place) and Cancel below, allowed as the page says. Back and Next ask the
    /// controller for the page they lead to; Finish tells it the wizard ends and closes the window; Cancel reports
    /// the wizard aborted and closes it; closing the window in any way reports it closing.
    /// </summary>
    public class LicenseWizardView : Form, IWizardView
    {
        private readonly Label _headerLabel;
        private readonly Label _descriptionLabel;
        private readonly Panel _pageContainer;
        private readonly FlowLayoutPanel _buttonPanel;
        private readonly Button _backButton;
        private readonly Button _nextButton;
        private readonly Button _finishButton;
        private readonly Button _cancelButton;
        private IPage _page;
        private bool _closingReported;

        public event EventHandler NextPageRequested;
        public event EventHandler PreviousPageRequested;
        public event EventHandler FinalPageClosing;
        public event DataEventHandler<bool> ProcessAborted;

        public LicenseWizardView(IThemeManager themeManager, string viewId, IWinFormControlAppearanceSetter appearanceSetter)
        {
            Guard.ArgumentNotNull(themeManager, "themeManager");

            Text = StringResources.LicenseTool_Title;
            Icon = OemResources.AppIcon;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(660, 380);

            _headerLabel = new Label { Dock = DockStyle.Top, Height = 30, Padding = new Padding(16, 8, 16, 0),
                Font = FontFactory.MakeCurrentThemeShortSpaceFont(13F, null, FontStyle.Bold) };
            _descriptionLabel = new Label { Dock = DockStyle.Fill, Padding = new Padding(16, 4, 16, 4) };
            var headerPanel = new Panel { Dock = DockStyle.Top, Height = 90, BackColor = Color.White };
            headerPanel.Controls.Add(_descriptionLabel);
            headerPanel.Controls.Add(_headerLabel);

            _pageContainer = new Panel { Dock = DockStyle.Fill };

            _backButton = button(StringResources.Global_BackButton, (s, e) => PreviousPageRequested?.Invoke(this, EventArgs.Empty));
            _nextButton = button(StringResources.Global_NextButton, (s, e) => NextPageRequested?.Invoke(this, EventArgs.Empty));
            _finishButton = button(StringResources.Global_FinishButton, finishButton_Click);
            _cancelButton = button(StringResources.Global_CancelButton, cancelButton_Click);
            _buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 44, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(8) };
            _buttonPanel.Controls.AddRange(new Control[] { _cancelButton, _finishButton, _nextButton, _backButton });

            Controls.Add(_pageContainer);
            Controls.Add(_buttonPanel);
            Controls.Add(headerPanel);
            if (appearanceSetter != null)
                appearanceSetter.SetAppearance(this);
        }

        public IPage Page
        {
            get { return _page; }
            set
            {
                Guard.ArgumentNotNull(value, "value");
                if (_page != null)
                {
                    _page.NextPageRequested -= page_NextPageRequested;
                    _page.PropertyChanged -= page_PropertyChanged;
                    _page.CloseRequested -= page_CloseRequested;
                }
                _page = value;
                _page.NextPageRequested += page_NextPageRequested;
                _page.PropertyChanged += page_PropertyChanged;
                _page.CloseRequested += page_CloseRequested;

                _pageContainer.SuspendLayout();
                _pageContainer.Controls.Clear();
                _page.Content.Dock = DockStyle.Fill;
                _pageContainer.Controls.Add(_page.Content);
                _pageContainer.ResumeLayout();
                updatePageState();
            }
        }

        public void ShowButtons(bool show)
        {
            _buttonPanel.Visible = show;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && !_closingReported)
            {
                _closingReported = true;
                ProcessAborted.Call(this, true);
            }
        }

        private Button button(string text, EventHandler click)
        {
            var result = new Button { Text = text, AutoSize = true, MinimumSize = new Size(90, 26) };
            result.Click += click;
            return result;
        }

        private void updatePageState()
        {
            var basePage = _page as BasePage;
            _headerLabel.Text = basePage != null ? basePage.Header : string.Empty;
            _descriptionLabel.Text = basePage != null ? basePage.HeaderDescription : string.Empty;
            _backButton.Enabled = _page.IsPreviousPageAvailable;
            _nextButton.Enabled = _page.IsNextPageAvailable;
            _nextButton.Visible = !_page.IsFinishPage;
            _finishButton.Visible = _page.IsFinishPage;
            _cancelButton.Enabled = _page.IsCancelAvailable;
        }

        private void page_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
                BeginInvoke((MethodInvoker)updatePageState);
            else
                updatePageState();
        }

        private void page_NextPageRequested(object sender, EventArgs e)
        {
            NextPageRequested?.Invoke(this, EventArgs.Empty);
        }

        private void page_CloseRequested(object sender, EventArgs e)
        {
            Close();
        }

        private void finishButton_Click(object sender, EventArgs e)
        {
            FinalPageClosing?.Invoke(this, EventArgs.Empty);
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            ProcessAborted.Call(this, false);
            Close();
        }
    }
}
