using System;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Contracts;

namespace DRAREREX.Application.BackupTool
{
    /// <summary>
    /// Drives the backup wizard's view through the tool's states: Next and Back show the state they lead to (where
    /// a state leads nowhere, null, its page is shown again), and Finish tells the state the wizard ends.
    /// </summary>
    public class WizardController : IWizardController
    {
        private IState _state;

        public WizardController(IWizardView view, IState startState)
        {
            View = Guard.ArgumentNotNull(view, "view");
            State = Guard.ArgumentNotNull(startState, "startState");

            View.NextPageRequested += (s, e) => State = State.GetNextState() ?? State;
            View.PreviousPageRequested += (s, e) => State = State.GetPreviousState() ?? State;
            View.FinalPageClosing += (s, e) => State.ProcessFinalPageClosing();
        }

        public IState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                View.Page = _state.Page;
            }
        }

        public IWizardView View { get; private set; }
    }
}
