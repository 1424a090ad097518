/*
 * Hosts one wizard page at a time in a panel and drives four buttons (back, next, finish and
 * cancel) from that page's availability flags. Assigning Page detaches the previous page and
 * attaches the new one, relabels the buttons and wires their clicks again. Any button press first
 * unwires and disables the buttons, then raises an event for the controller, so the buttons only
 * come back when the controller assigns the next page. Closing the form, including after Finish,
 * always reports ProcessAborted with true, while Cancel reports false and leaves the form open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.OEM.Properties;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;
using DRAREREX.Framework.Utility;
using DRAREREX.LanriNix.SupportTool.Resources;

namespace DRAREREX.LanriNix.Support.Wizard
{
	public partial class WizardView : Form, IWizardView
    {
        private IPage _currentPage;
        private bool _isFinalClosing;

        public WizardView()
        {
            InitializeComponent();
            Text = StringResources.Utility_Header;
        }

        /// <summary>
        /// Setting a page rebuilds the whole view around it, and a null value is rejected by
        /// ArgumentNotNull.
        /// </summary>
        public IPage Page
        {
            get { return _currentPage; }
            set { setNewPage(value); }
        }

        public event EventHandler NextPageRequested;
        public event EventHandler PreviousPageRequested;
        public event EventHandler FinalPageClosing;
        public event DataEventHandler<bool> ProcessAborted;

        private void setNewPage(IPage newPage)
        {
            // Pending window messages are handled before the old page's content is removed from
            // the container.
            System.Windows.Forms.Application.DoEvents();

            if (_currentPage != null)
            {
                _currentPage.NextPageRequested -= currentPage_NextPageRequested;
                _currentPage.PropertyChanged -= currentPage_PropertyChanged;
                _currentPage.CloseRequested -= currentPage_CloseRequested;
                unsubscribeButtonsEvent();
            }

            _currentPage = newPage.ArgumentNotNull("NewPage");

            _pageContainer.Controls.Clear();
            _pageContainer.Controls.Add(newPage.Content);
            newPage.Content.Dock = DockStyle.Fill;

            _backButton.Text = StringResources.Global_BackButton;
            _nextButton.Text = StringResources.Global_NextButton;
            _finishButton.Text = StringResources.Global_FinishButton;
            _cancelButton.Text = StringResources.Global_CancelButton;

            // disableButtons turns Finish off during each navigation, so it is turned back on
            // here, and setButtonsAvailability then decides only whether it is visible.
            _finishButton.Enabled = true;

            _currentPage.NextPageRequested += currentPage_NextPageRequested;
            _currentPage.PropertyChanged += currentPage_PropertyChanged;

            _currentPage.CloseRequested += currentPage_CloseRequested;

            // Availability is set before the clicks are wired again, so a click can only reach a
            // button that is already in its correct state.
            setButtonsAvailability();
            subscribeButtonsEvent();
        }

        private void currentPage_CloseRequested(object sender, EventArgs e)
        {
            Close();
        }

        private void currentPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Invoke runs the update on the form's UI thread, so the page can raise
            // PropertyChanged from any thread.
            Invoke((MethodInvoker)(() => setButtonsAvailability()));
        }

        private void setButtonsAvailability()
        {
            _nextButton.Enabled = _currentPage.IsNextPageAvailable;
            _backButton.Enabled = _currentPage.IsPreviousPageAvailable;
            // Finish sits at the same position as Next, so on a finish page it is shown on top of
            // Next.
            _finishButton.Visible = _currentPage.IsFinishPage;
            _cancelButton.Enabled = _currentPage.IsCancelAvailable;
        }

        private void currentPage_NextPageRequested(object sender, EventArgs e)
        {
            // Moving focus to Next gives the page's own next request the same focus result as a
            // click on Next.
            _nextButton.Select();
            processNextPageRequest();
        }
        private void subscribeButtonsEvent()
        {
            _finishButton.Click += finishButton_Click;
            _backButton.Click += previousButton_Click;
            _nextButton.Click += nextButton_Click;
            _cancelButton.Click += cancelButton_Click;
        }

        private void unsubscribeButtonsEvent()
        {
            _finishButton.Click -= finishButton_Click;
            _backButton.Click -= previousButton_Click;
            _nextButton.Click -= nextButton_Click;
            _cancelButton.Click -= cancelButton_Click;
        }

        /// <summary>
        /// Finish also ends here through Close, so the controller gets FinalPageClosing first and
        /// ProcessAborted with true after it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            unsubscribeButtonsEvent();
            onWorkAborted(true);
            base.OnClosing(e);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel only unwires the buttons and raises ProcessAborted with false, which leaves
            // closing the form to the controller.
            unsubscribeButtonsEvent();
            onWorkAborted(false);
        }

        private void nextButton_Click(object sender, EventArgs e)
        {
            processNextPageRequest();
        }

        private void processNextPageRequest()
        {
            // Unwiring the buttons and turning them off stops a second click from raising another
            // request before the controller assigns a new page.
            unsubscribeButtonsEvent();
            disableButtons();

            if (_currentPage != null)
            {
                onNextPageRequested();
            }
        }

        private void previousButton_Click(object sender, EventArgs e)
        {
            unsubscribeButtonsEvent();
            disableButtons();

            if (_currentPage != null)
            {
                onPreviousPageRequested();
            }
        }

        private void finishButton_Click(object sender, EventArgs e)
        {
            unsubscribeButtonsEvent();
            disableButtons();

            if (_currentPage != null)
            {
                _isFinalClosing = true;
                onFinalPageClosing();
                Close();
            }
        }

        private void disableButtons()
        {
            _backButton.Enabled = false;
            _cancelButton.Enabled = false;
            _nextButton.Enabled = false;
            _finishButton.Enabled = false;
        }

        private void onNextPageRequested()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null call.
            var handle = NextPageRequested;

            if (handle != null) handle(this, EventArgs.Empty);
        }

        private void onPreviousPageRequested()
        {
            var handle = PreviousPageRequested;

            if (handle != null) handle(this, EventArgs.Empty);
        }

        private void onFinalPageClosing()
        {
            var handle = FinalPageClosing;

            if (handle != null) handle(this, EventArgs.Empty);
        }

        /// <summary>
        /// The flag is true when the form is closing and false when Cancel was pressed.
        /// </summary>
        private void onWorkAborted(bool clossing)
        {
            ProcessAborted.Call(this, clossing);
        }

        /// <summary>
        /// The shared wizard contract's member (030's progress window hides the buttons while it works); nothing in
        /// this tool calls it.
        /// </summary>
        public void ShowButtons(bool show)
        {
            _backButton.Visible = _nextButton.Visible = _cancelButton.Visible = show;
        }

        /// <summary>
        /// Close is implemented explicitly for the interface and passes the call on to Form.Close,
        /// which raises OnClosing.
        /// </summary>
        void IWizardView.Close()
        {
            Close();
        }
    }
}
