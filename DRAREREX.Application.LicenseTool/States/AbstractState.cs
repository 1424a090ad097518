/*
 * Base class for the steps of a license wizard, each bound to one typed page. The constructor and
 * the protected setters drive the page's Previous, Next, Cancel and finish flags. Navigation
 * returns the stored previous state and, by default, no next state. Helpers read an activation key
 * file, pass the key to ActivationHelper to pick the resulting state, and run work under a
 * progress window while the page is hidden.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Services;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool.Contracts;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Application.LicenseTool.States
{
    public abstract class AbstractState<T> : IState
        where T : BasePage
    {
        private readonly IState _previousState;
        private readonly T _page;
        protected readonly StatesFactory StatesFactory;

        protected AbstractState(T page, StatesFactory statesFactory)
            : this(page, null, statesFactory)
        {
        }

        /// <summary>
        /// Previous is enabled only when a previous state is supplied; Cancel starts enabled.
        /// </summary>
        protected AbstractState(T page, IState previousState, StatesFactory statesFactory)
        {
            _page = Guard.ArgumentNotNull(page, "page");
            StatesFactory = Guard.ArgumentNotNull(statesFactory, "statesFactory");
            _previousState = previousState;
            SetPreviousStateAvailability(previousState != null);
            SetCancelAvailability(true);
        }

        IPage IState.Page
        {
            get { return _page; }
        }

        public string Description { get; protected set; }
        public T TypedPage { get { return _page; } }

        public virtual IState GetNextState()
        {
            // Null by default; subclasses override this to supply the following step.
            return null;
        }

        public virtual IState GetPreviousState()
        {
            return _previousState;
        }

        public virtual void ProcessFinalPageClosing()
        {
        }

        /// <summary>
        /// Finish and Cancel are kept opposite: a finish page disables Cancel, and clearing the
        /// flag enables it again.
        /// </summary>
        protected void SetFinishState(bool isFinishPage)
        {
            _page.IsFinishPage = isFinishPage;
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

        /// <summary>
        /// On a LocalizedException the error is shown and this state is returned, so the wizard
        /// stays on the current step; other exception types propagate to the caller.
        /// </summary>
        protected IState LoadActivationKey(string pathToActivationKey, ILicenseBusinessLayerFacade businessLayerFacade)
        {
            string activationKey;
            try
            {
                activationKey = businessLayerFacade.GetActivationKeyDataFromFile(pathToActivationKey);
            }
            catch (LocalizedException e)
            {
                Guard.RegisterException(e, "Cannot get activation key data from file.");
                LocalizedMessageBox.Show(TypedPage, e.LocalizedMessage, StringResources.Global_ErrorCaption,
                                         MessageBoxButtons.OK);

                return this;
            }

            return DistributeActivationKey(activationKey, businessLayerFacade);
        }

        public IState DistributeActivationKey(string activationKey, ILicenseBusinessLayerFacade businessLayerFacade)
        {
            return ActivationHelper.DistributeActivationKey(this, activationKey, businessLayerFacade, StatesFactory);
        }

        /// <summary>
        /// Any exception from the work is registered and swallowed, so the caller gets default(T1),
        /// for example null or 0, and cannot tell a failure from that result.
        /// </summary>
        protected T1 DoAsync<T1>(Func<T1> func, string title)
        {
            TypedPage.Visible = false;
            
            var result = default(T1);
            
            try
            {
                var syncWork = new ProgressWindow<T1>(StatesFactory);
                result = syncWork.DoAsyncWork(func, title);
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[AbstractState] : DoAsync - An error occurred in attempt to execute async function.");
            }

            // The page is shown again even after a failure, because the catch above does not
            // rethrow.
            TypedPage.Visible = true;

            return result;
        }
    }
}
