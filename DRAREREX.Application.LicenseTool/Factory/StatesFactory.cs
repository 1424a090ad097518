/*
 * Creates and caches the license tool's states, each paired with a new page whose appearance is
 * set by the injected setter. Most getters reuse a cached state only while it was built with the
 * same previous state, and build a fresh state and page otherwise. Reuse still refreshes per-call
 * data such as key paths, the serial number or online activation visibility. Setting
 * BusinessLayerFacade clears part of the cache so those states are rebuilt, and the facade must be
 * set before any getter reads it.
 */
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Application.LicenseTool.Services.Client;
using DRAREREX.Application.LicenseTool.States;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Config;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.BaseUtils.Xml;
using DRAREREX.Framework.UI.Contracts;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls;
using System;
using System.IO;

namespace DRAREREX.Application.LicenseTool.Factory
{
    public class StatesFactory
    {
		/// <summary>
		/// File name of the key copy that saveKey writes into the temp directory.
		/// </summary>
		private const string LICENSE_FILE_NAME = "License.key";

        private ILicenseBusinessLayerFacade _businessLayerFacade;

        /// <summary>
        /// Built once and never cleared, not even when the facade changes.
        /// </summary>
        private LoginState _loginState;

        private ChooseLicenseUtilityModeState _chooseLicenseUtilityModeState;

        private AdvancedModeState _advancedModeState;

        private ActivationModeState _activationModeState;

        private LicenseRestrictionsState _licenseRestrictionsState;

        private ActivationState _activationState;

        private DistributeActivationKeyState _distributeActivationKeyState;

        private OperationResultState _operationResultState;

        private RenameDomainState _renameDomainState;

        private LicenseKeySavingState _licenseKeySavingState;

        private LicenseKeyLoadState _licenseKeyLoadState;

        private LicenseKeyDeleteState _licenseKeyDeleteState;

        private ActivationRequestSaveState _activationRequestSaveState;

        private SerialNumberEnterState _serialNumberEnterState;

        /// <summary>
        /// Applied to every page this factory builds and to progress windows passed to
        /// SetProgressWindowAppearance.
        /// </summary>
        private readonly IWinFormControlAppearanceSetter _appeaperanceSetter;

        public StatesFactory(IWinFormControlAppearanceSetter appeaperanceSetter)
        {
            _appeaperanceSetter = Guard.ArgumentNotNull(appeaperanceSetter, "appeaperanceSetter");
        }

        public ILicenseBusinessLayerFacade BusinessLayerFacade 
        { 
            get { return _businessLayerFacade; }
            // Any assignment, even of the same instance, clears the states listed in
            // InitAllStates.
            set
            {
                _businessLayerFacade = value;
                InitAllStates();
            } 
        }

        /// <summary>
        /// Clears seven cached states; the others stay cached, and all but the login state are
        /// rebuilt only when their previous state changes.
        /// </summary>
        public void InitAllStates()
        {
            _chooseLicenseUtilityModeState = null;
            _advancedModeState = null;
            _activationModeState = null;
            _licenseRestrictionsState = null;
            _licenseKeyDeleteState = null;
            _distributeActivationKeyState = null;
            _operationResultState = null;          
        }

        public LoginState GetLoginState()
        {
            if (_loginState == null)
            {                
                var page = new LoginPage();
                _appeaperanceSetter.SetAppearance(page);
                _loginState = new LoginState(page, this);                
            }
            return _loginState;
        }

        /// <summary>
        /// A null previous state means starting over: the cached state is dropped and the login
        /// state becomes its previous state.
        /// </summary>
        public ChooseLicenseUtilityModeState GetChooseLicenseUtilityModeState(IState previousState)
        {
            if (previousState == null)
            {
                _chooseLicenseUtilityModeState = null;
                previousState = GetLoginState();
            }
            if (_chooseLicenseUtilityModeState == null)
            {
                // Reads the facade field directly, so calling this before BusinessLayerFacade is
                // set throws a NullReferenceException.
                var page = new ChooseLicenseUtilityModePage(_businessLayerFacade.CurrentHostProductTypeLocalizedString);
                _chooseLicenseUtilityModeState = new ChooseLicenseUtilityModeState(page, previousState, BusinessLayerFacade, this);
                _appeaperanceSetter.SetAppearance(page);
            }
            if (previousState != null)
            {
                // A reused state must still point back to this previous state; unlike the other
                // getters, a mismatch goes to Guard.Verify instead of causing a rebuild.
                Guard.Verify(_chooseLicenseUtilityModeState.GetPreviousState() == previousState, 
                    "Previous state was created without state factory");
            }            
            return _chooseLicenseUtilityModeState;
        }

        public ActivationModeState GetActivationModeState(IState previousState, ILicenseBusinessLayerFacade bl)
        {
            if (_activationModeState == null || _activationModeState.GetPreviousState() != previousState)
            {
                // The page shows the facade's product type only during a system upgrade and
                // EndUser otherwise; the bl argument is used here, not the BusinessLayerFacade
                // property.
                var page = new ActivationModePage(bl.IsSystemUpgrade ? bl.ProductType : DRAREREX.BusinessLayer.Contracts.ProductType.EndUser);
                _appeaperanceSetter.SetAppearance(page);
                _activationModeState = new ActivationModeState(page, previousState, this, bl);                
            }
            return _activationModeState;
        }

        public AdvancedModeState GetAdvancedModeState(IState previousState, ILicenseBusinessLayerFacade bl)
        {
            if (_advancedModeState == null || _advancedModeState.GetPreviousState() != previousState)
            {
                // Same product type rule as the activation mode page; from bl only the domain name
                // reaches the state.
                var page = new AdvancedModePage(bl.IsSystemUpgrade ? bl.ProductType : DRAREREX.BusinessLayer.Contracts.ProductType.EndUser);
                _appeaperanceSetter.SetAppearance(page);
                _advancedModeState = new AdvancedModeState(page, previousState, this, bl.DomainName);                
            }
            return _advancedModeState;
        }

        public LicenseRestrictionsState GetLicenseRestrictionsState(
            IState previousState,            
            string serialNumber = null,
            SystemInformation systemInfo = null,
            bool allowOnlineActiovation = true,
            bool chooseSystemType = true)
        {
            if (_licenseRestrictionsState == null || _licenseRestrictionsState.GetPreviousState() != previousState)
            {
                var page = new LicenseRestrictionsPage(chooseSystemType);
                _appeaperanceSetter.SetAppearance(page);
                _licenseRestrictionsState = new LicenseRestrictionsState(page, previousState, BusinessLayerFacade, this, serialNumber, systemInfo, allowOnlineActiovation);
            }
            else
            {
                // On reuse, the system type choice, serial number, system information and online
                // flag are overwritten, so a cached state reflects the latest arguments.
                _licenseRestrictionsState.TypedPage.ChooseSystemType = chooseSystemType;
                _licenseRestrictionsState.SetParameters(serialNumber, systemInfo, allowOnlineActiovation);
            }             
            return _licenseRestrictionsState;
        }

        public ActivationState GetActivationState(IState previousState, bool onlineActivationAvailable)
        {
            if (_activationState == null || _activationState.GetPreviousState() != previousState)
            {
                var page = new ActivationPage();
                _appeaperanceSetter.SetAppearance(page);
                // Each new activation state gets its own new SaleService.
                _activationState = new ActivationState(page, previousState, new BusinessLayer.SaleService(new BusinessLayer.SaleServiceExceptionBuilder()), BusinessLayerFacade, this);
            }            
            // Set on every call, so a reused page follows the current online activation
            // availability.
            _activationState.TypedPage.SetVisibilityOfOnlineActivation(onlineActivationAvailable);
            return _activationState;
        }

        public DistributeActivationKeyState GetDistributeActivationKeyState(IState previousState)
        {
            if (_distributeActivationKeyState == null || _distributeActivationKeyState.GetPreviousState() != previousState)
            {
                var page = new DistributeActivationKeyPage();
                _appeaperanceSetter.SetAppearance(page);
                _distributeActivationKeyState = new DistributeActivationKeyState(page, previousState, BusinessLayerFacade, this);
            }
            return _distributeActivationKeyState;
        }

        public OperationResultState GetOperationResultState()
        {
            // Takes no previous state, so it stays cached until InitAllStates clears it.
            if (_operationResultState == null)
            {
                var page = new OperationResultPage();
                _appeaperanceSetter.SetAppearance(page);
                _operationResultState = new OperationResultState(page, BusinessLayerFacade, this);
            }
            return _operationResultState;
        }

        public OperationResultState GetOperationResultState(string header, string status)
        {
            var state = GetOperationResultState();
            if (state != null)
            {
                // Because the state is shared, each call overwrites the header and status left by
                // the previous call.
                state.SetStatus(status, header, false);
            }
            return state;
        }

        public RenameDomainState GetRenameDomainState(IState previousState, string domainName)
        {
            if (_renameDomainState == null || _renameDomainState.GetPreviousState() != previousState)
            {
                var page = new RenameDomainPage(new DomainNameValidator(), domainName);
                _appeaperanceSetter.SetAppearance(page);
                _renameDomainState = new RenameDomainState(page, previousState, BusinessLayerFacade, this);                                
            }
            return _renameDomainState;
        }

        public IState GetSaveLicenseKeyState(IState state)
		{
            // The key is written to the temp file on every call, before the cache is checked, so a
            // reused page also points at a freshly saved copy.
            var path = saveKey();

			if (_licenseKeySavingState == null || _licenseKeySavingState.GetPreviousState() != state)
			{
                try
                {
                    var page = new LicenseKeySavingPage();
                    _appeaperanceSetter.SetAppearance(page);
                    _licenseKeySavingState = new LicenseKeySavingState(page, state, BusinessLayerFacade, this);
                }
                catch(Exception e)
                {
                    // A construction failure is registered instead of thrown, and the field keeps
                    // its earlier value; if that value is null, the check below skips setting the
                    // path.
                    Guard.RegisterException(e, "[StatesFactory] : GetSaveLicenseKeyState - An error occurred in attempt to create save license state");
                }                
			}

            if (_licenseKeySavingState != null)
            {
                _licenseKeySavingState.TypedPage.KeyPath = path;
            }

            return _licenseKeySavingState;
		}

        private string saveKey()
        {
            string path = "";
            try
            {
                // The path is set before the save, so a failed save still returns it; it stays
                // empty only if building the path itself throws.
                path = Path.Combine(Path.GetTempPath(), LICENSE_FILE_NAME);
                BusinessLayerFacade.SaveActivationKey(BusinessLayerFacade.GetActivationKey(), path);
            }
            catch (Exception e)
            {
                Guard.RegisterException(e, "[StatesFactory] : GetSaveLicenseKeyState - an error occurred in attempt to save activation key");
            }

            return path;
        }

		public IState GetLoadLicenseKeyState(IState state)
		{
			if (_licenseKeyLoadState == null || _licenseKeyLoadState.GetPreviousState() != state)
			{
				var page = new LicenseKeyLoadPage();
				_appeaperanceSetter.SetAppearance(page);
                _licenseKeyLoadState = new LicenseKeyLoadState(page, state, _businessLayerFacade, this);
            }
			return _licenseKeyLoadState;
		}

		public IState GetDeleteLicenseKeyState(IState state)
		{
            // A backup copy is saved only when the facade reports a saveable license service
            // status; without one, the page is built in no-backup mode and KeyPath stays empty.
            var backup = _businessLayerFacade.IsSaveableLicenseServiceStatus();

            string path = string.Empty;
            if (backup)
            {
                path = saveKey();
            }

			if (_licenseKeyDeleteState == null || _licenseKeyDeleteState.GetPreviousState() != state)
			{
				var page = new LicenseKeyDeletePage(backup);
				_appeaperanceSetter.SetAppearance(page);
                _licenseKeyDeleteState = new LicenseKeyDeleteState(page, state, _businessLayerFacade, this);                
			}

            if (_licenseKeyDeleteState != null)
            {
                _licenseKeyDeleteState.TypedPage.KeyPath = path;
            }
            return _licenseKeyDeleteState;
		}


        public IState GetActivationRquestSaveState(IState state, string requestPath, string descriptionText)
        {
            if (_activationRequestSaveState == null || _activationRequestSaveState.GetPreviousState() != state)
            {
                // The description is used only when a new page is built; a reused state keeps its
                // earlier text, while KeyPath is updated on every call.
                var page = new ActivationRequestSavePage(descriptionText);
                _appeaperanceSetter.SetAppearance(page);
                _activationRequestSaveState = new ActivationRequestSaveState(page, state, BusinessLayerFacade, this);
            }

            if (_activationRequestSaveState != null)
            {
                _activationRequestSaveState.TypedPage.KeyPath = requestPath;
            }

            return _activationRequestSaveState;
        }

        public IState GetSerialNumberEnterState(IState state)
        {
            if (_serialNumberEnterState == null || _serialNumberEnterState.GetPreviousState() != state)
            {
                var page = new SerialNumberEnterPage();
                _appeaperanceSetter.SetAppearance(page);
                _serialNumberEnterState = new SerialNumberEnterState(page, state, this);
            }

            if (_serialNumberEnterState != null)
            {
                // Reread from the facade on every call, so a reused page starts from the facade's
                // current product id.
                _serialNumberEnterState.TypedPage.CurrentSerialNumber = BusinessLayerFacade.GetCurrentProductId();
            }
            return _serialNumberEnterState;
        }

        public void SetProgressWindowAppearance<T1>(ProgressWindow<T1> progressWindows)
        {
            // Lets progress windows opened elsewhere take the same appearance as the pages.
            _appeaperanceSetter.SetAppearance(progressWindows);
        }
    }
}
