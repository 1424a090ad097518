/*
 * Wizard state for the activation-mode page that picks the next state from the action chosen on
 * that page. Key loading and serial-number entry go straight to their factory states.
 * Start-activation uses automatic activation when it is available, or else generates and saves an
 * offline activation request. The upgrade actions lead to the license-restrictions state. The
 * business-layer facade supplies the current product id and is also handed to the activation
 * helper.
 */
using System;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Application.LicenseTool.Services;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Application.LicenseTool.States
{
	public class ActivationModeState : AbstractState<ActivationModePage>
	{
		#region Fields
		private readonly ILicenseBusinessLayerFacade _businessLayerFacade;
		#endregion

		#region ctor
		public ActivationModeState(ActivationModePage page, IState previousState, StatesFactory statesFactory, ILicenseBusinessLayerFacade bl)
			: base(page, previousState, statesFactory)
		{
			_businessLayerFacade = bl;
			Description = StringResources.LicenseTool_AdvancedMode_Description;
			SetNextStateAvailability(true);
		}
		#endregion

		#region Implementation of IState

		public override IState GetNextState()
		{
			switch (TypedPage.Action)
			{
				case TypeOfAction.LoadActivationKey:
					return StatesFactory.GetLoadLicenseKeyState(this);
				case TypeOfAction.SerialNumberEnterMode:
					return StatesFactory.GetSerialNumberEnterState(this);
				case TypeOfAction.StartActivationMode:
					return processStartActivation(new ActivationHelper(this, _businessLayerFacade, StatesFactory));
				case TypeOfAction.StartUpgradeActivationMode:
					return processSmartUpgradeActivation();
				case TypeOfAction.SmartUpgradeActivationMode:
					return StatesFactory.GetLicenseRestrictionsState(this, chooseSystemType: true, allowOnlineActiovation: true);
			}
			// Reached only for an action value not handled above; if Guard.LogAndFail returns, the
			// wizard stays on this page because the current state is returned.
			Guard.LogAndFail(@"[ActivationModeState]: Unknown value {0} for {1} type.", TypedPage.Action, typeof(TypeOfAction));
			return this;
		}

		private LicenseRestrictionsState processSmartUpgradeActivation()
		{
			// Starts empty so that a failed product-id lookup, which is logged and swallowed,
			// still leads to the restrictions state, just with an empty id.
			string productId = string.Empty;
			try
			{
				productId = _businessLayerFacade.GetCurrentProductId();
			}
			catch (Exception ex)
			{
				Log.Error(ex, @"[ChooseLicenseUtilityModeState] : processSmartUpgradeActivation - An error occurred in attempt to get current product id");
			}
			// Unlike the SmartUpgrade action, this passes a product id and disables system-type
			// choice.
			return StatesFactory.GetLicenseRestrictionsState(this, productId, chooseSystemType: false, allowOnlineActiovation: true);
		}

		private IState processStartActivation(ActivationHelper activationHelper)
		{
			IState state;
			// Automatic activation runs through DoAsync with a progress message, and its resulting
			// state may be null, which the final line turns into a failure result.
			if (activationHelper.IsAutomaticActivationAvailable())
			{
				state = DoAsync(() => activationHelper.PerformAutomaticActivation(true), StringResources.LicenseTool_AsyncOperations_ActivationInProgress);
			}
			else
			{
				var activationRequest = DoAsync(activationHelper.GetActivationRequest, StringResources.LicenseTool_AsyncOperations_ActivationRequestGenerating);
				// A null or empty request leaves nothing to save, so the user gets a failure
				// result with the empty-request description instead of a save page.
				if (string.IsNullOrEmpty(activationRequest))
					return StatesFactory.GetOperationResultState(StringResources.LicenseTool_OperationResult_ActivationFailed, StringResources.LicenseTool_OperationResult_EmptyRequestErrorDescription);

				// The path returned by the save is what the request-save state later copies from.
				var path = ActivationHelper.SaveActivationRequest(activationRequest);
				state = StatesFactory.GetActivationRquestSaveState(this, path, StringResources.LicenseTool_ActivationRequestSavePage_BottomDescriptionFreeVersionFormat(@"http://belnorio.example"));
			}
			// Any null state from the branches above becomes the generic activation-failed result.
			return state ?? StatesFactory.GetOperationResultState(StringResources.LicenseTool_OperationResult_ActivationFailed, StringResources.LicenseTool_OperationResult_ActivationFailedDescription);
		}
		#endregion
	}
}
