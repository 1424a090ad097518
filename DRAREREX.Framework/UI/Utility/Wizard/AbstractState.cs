using System;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;

namespace DRAREREX.Framework.UI.Utility.Wizard
{
    /// <summary>
    /// A step of a wizard over its page: it sets which buttons the page allows (Back only where a previous
    /// state is given; Cancel at first), and goes back to the previous state. Next leads nowhere here.
    /// </summary>
    public class AbstractState<T> : IState
        where T : AbstractPage
    {
        private readonly IState _previousState;

        public event EventHandler PreviousPageRequested;

        public AbstractState(T page, IState previousState)
        {
            TypedPage = Guard.ArgumentNotNull(page, "page");
            _previousState = previousState;
            SetPreviousStateAvailability(previousState != null);
            SetCancelAvailability(true);
        }

        public IPage Page => TypedPage;

        protected T TypedPage { get; }

        public virtual IState GetNextState()
        {
            return null;
        }

        public virtual IState GetPreviousState()
        {
            return _previousState;
        }

        public virtual void ProcessStateSetting()
        {
        }

        public virtual void AbortProcess(bool closing)
        {
        }

        public virtual void ProcessFinalPageClosing()
        {
        }

        /// <summary>A finish page allows neither Next nor Cancel.</summary>
        protected void SetFinishState(bool isFinishPage)
        {
            TypedPage.IsFinishPage = isFinishPage;
            SetCancelAvailability(!isFinishPage);
        }

        protected void SetNextStateAvailability(bool isAvailable)
        {
            TypedPage.IsNextPageAvailable = isAvailable;
        }

        protected void SetPreviousStateAvailability(bool isAvailable)
        {
            TypedPage.IsPreviousPageAvailable = isAvailable;
        }

        protected void SetCancelAvailability(bool isAvailable)
        {
            TypedPage.IsCancelAvailable = isAvailable;
        }

        protected void OnPreviousPageRequested()
        {
            PreviousPageRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
