using System;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Framework.UI.Utility.Wizard
{
    /// <summary>
    /// Drives a wizard's view through its states: Next and Back (the view's, or a state's own request to go back)
    /// show the state they lead to, and each state is told when its page is shown and when the wizard is
    /// cancelled or closing. Where Next leads nowhere (null), the current page is shown again.
    /// </summary>
    public class WizardController
    {
        private IState _state;

        public WizardController(IWizardView view, IState startState)
        {
            View = Guard.ArgumentNotNull(view, "view");
            View.NextPageRequested += view_NextPageRequested;
            View.PreviousPageRequested += view_PreviousPageRequested;
            View.FinalPageClosing += view_FinalPageClosing;
            View.ProcessAborted += view_ProcessAborted;
            State = Guard.ArgumentNotNull(startState, "startState");
        }

        public IWizardView View { get; }

        public IState State
        {
            get { return _state; }
            private set { setState(value); }
        }

        private void setState(IState state)
        {
            if (_state != null)
                _state.PreviousPageRequested -= state_PreviousPageRequested;
            _state = state;
            _state.PreviousPageRequested += state_PreviousPageRequested;
            View.Page = _state.Page;
            _state.ProcessStateSetting();
        }

        private void view_NextPageRequested(object sender, EventArgs e)
        {
            var next = State.GetNextState();
            if (next != null)
                State = next;
            else
                View.Page = State.Page;
        }

        private void view_PreviousPageRequested(object sender, EventArgs e)
        {
            goBack();
        }

        private void state_PreviousPageRequested(object sender, EventArgs e)
        {
            goBack();
        }

        private void goBack()
        {
            var previous = State.GetPreviousState();
            if (previous != null)
                State = previous;
            else
                View.Page = State.Page;
        }

        private void view_FinalPageClosing(object sender, EventArgs e)
        {
            State.ProcessFinalPageClosing();
        }

        private void view_ProcessAborted(object sender, DataEventArgs<bool> e)
        {
            State.AbortProcess(e.Data);
        }
    }
}
