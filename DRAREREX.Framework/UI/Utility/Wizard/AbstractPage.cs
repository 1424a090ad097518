using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;

namespace DRAREREX.Framework.UI.Utility.Wizard
{
    /// <summary>A wizard's page: a user control that keeps the buttons it allows and raises its requests.</summary>
    public class AbstractPage : UserControl, IPage
    {
        private bool _isNextPageAvailable;
        private bool _isPreviousPageAvailable;
        private bool _isFinishPage;
        private bool _isCancelAvailable;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler NextPageRequested;
        public event EventHandler CloseRequested;

        [Browsable(false)]
        public Control Content => this;

        [Browsable(false)]
        public bool IsNextPageAvailable
        {
            get { return _isNextPageAvailable; }
            set { setField(ref _isNextPageAvailable, value); }
        }

        [Browsable(false)]
        public bool IsPreviousPageAvailable
        {
            get { return _isPreviousPageAvailable; }
            set { setField(ref _isPreviousPageAvailable, value); }
        }

        [Browsable(false)]
        public bool IsFinishPage
        {
            get { return _isFinishPage; }
            set { setField(ref _isFinishPage, value); }
        }

        [Browsable(false)]
        public bool IsCancelAvailable
        {
            get { return _isCancelAvailable; }
            set { setField(ref _isCancelAvailable, value); }
        }

        /// <summary>Asks the wizard to close.</summary>
        public void Close()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Asks the wizard for the next page, as its Next button does.</summary>
        protected void OnNextPageRequested()
        {
            NextPageRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void setField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
