/*
 * Drives the wizard by holding the current state and reacting to the view's next, previous and
 * final-close events. Each navigation replaces the state with the one the current state returns.
 * Every assignment also shows that state's page in the view, and a null state is rejected by
 * Guard.
 */
using System;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool.Contracts;

namespace DRAREREX.Application.LicenseTool
{
	public class WizardController : IWizardController
	{
		#region Fields

		private IState _state;

		#endregion

		#region Constructors
		public WizardController(IWizardView view, IState startState)
		{
			View = Guard.ArgumentNotNull(view, "view");
			// View must be assigned before State, because setting State writes View.Page.
			State = Guard.ArgumentNotNull(startState, "startState");

			View.NextPageRequested += view_NextPageRequested;
			View.PreviousPageRequested += view_PreviousPageRequested;
			// Handlers are wired only after the start state's page is shown.
			View.FinalPageClosing += view_FinalPageClosing;
		}
		#endregion

		#region Properties

		public IState State
		{
			get { return _state; }
			private set { setState(value); }
		}

		public IWizardView View { get; private set; }

		#endregion

		#region Private Methods

		private void setState(IState state)
		{
			Guard.ArgumentNotNull(state, "state");
			_state = state;
			View.Page = _state.Page;
		}

		private void view_NextPageRequested(object sender, EventArgs e)
		{
			State = State.GetNextState();
		}

		private void view_PreviousPageRequested(object sender, EventArgs e)
		{
			State = State.GetPreviousState();
		}

		private void view_FinalPageClosing(object sender, EventArgs e)
		{
			State.ProcessFinalPageClosing();
		}

		#endregion

	}
}
