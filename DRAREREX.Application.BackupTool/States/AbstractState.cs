/*
 * Base class for wizard states: it keeps the page, the optional previous state and the
 * StatesFactory, and turns button availability into flags on the page. Back is enabled only when a
 * previous state is given, and Cancel starts enabled. Subclasses override GetNextState, which
 * returns null here, and use DoAsync to run long work in a ProgressWindow while their page is
 * hidden.
 */
using System;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Contracts;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;
using garvito.ngp.Common;

namespace DRAREREX.Application.BackupTool.States
{
    public abstract class AbstractState<T> : ShellExecuter, IState where T : BasePage
    {
        #region Variables

        private readonly IState _previousState;
        private readonly T _page;
        protected readonly StatesFactory StatesFactory;

        #endregion Variables

        #region Constructor

        protected AbstractState(T page, StatesFactory statesFactory)
            : this(page, null, statesFactory)
        { }

        protected AbstractState(T page, IState previousState, StatesFactory statesFactory)
        {
            _page = Guard.ArgumentNotNull(page, "page");
            StatesFactory = Guard.ArgumentNotNull(statesFactory, "statesFactory");
            _previousState = previousState;

            SetPreviousStateAvailability(previousState != null);
            SetCancelAvailability(true);
        }

        #endregion Constructor

        #region SetButton States

        /// <summary>
        /// A finish page disables Next and Cancel; passing false enables both again.
        /// </summary>
        protected void SetFinishState(bool isFinishPage)
        {
            _page.IsFinishPage = isFinishPage;
            SetNextStateAvailability(!isFinishPage);
            SetCancelAvailability(!isFinishPage);
        }

        protected void SetNextStateAvailability(bool isAvailable)
        {
            _page.IsNextPageAvailable = isAvailable;
        }

        protected void SetPreviousStateAvailability(bool isAvailable)
        {
            _page.IsPreviousPageAvailable = isAvailable;
        }

        protected void SetCancelAvailability(bool isAvailable)
        {
            _page.IsCancelAvailable = isAvailable;
        }

        #endregion SetButton States

        #region IState

        IPage IState.Page
        {
            get { return _page; }
        }

        public string Description { get; protected set; }
        public T TypedPage
        {
            get { return _page; }
        }

        /// <summary>
        /// Null means there is no next state.
        /// </summary>
        public virtual IState GetNextState()
        {
            return null;
        }

        public virtual IState GetPreviousState()
        {
            return _previousState;
        }

        public virtual void ProcessFinalPageClosing()
        { }

        #endregion IState

        /// <summary>
        /// Hides the page, runs func through ProgressWindow and shows the page again. Any exception
        /// is registered with Guard and default(T1) is returned, e.g. null for a state or false for
        /// a bool, so callers never see it; since every exception is caught, the page is made
        /// visible again on both paths.
        /// </summary>
        protected T1 DoAsync<T1>(Func<T1> func, string title)
        {
            _page.Visible = false;

            T1 result = default(T1);
            try
            {
                var progress = new ProgressWindow<T1>(StatesFactory);
                result = progress.DoAsyncWork(func, title);
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex,
                    "[AbstractState] : DoAsync - An error occurred in attempt to execute async function.");
            }

            _page.Visible = true;
            return result;
        }
    }
}
