/*
 * Wizard state that finishes activation in one of two ways. Online, it asks the sale service for
 * an activation key; offline, it writes the activation request to a file the user picked. Prepare
 * supplies the product id, request and start-activation flag that both paths use; until it runs
 * they keep their defaults. Errors from key generation or request saving are shown in a message
 * box, and the wizard stays on the same page so the user can retry.
 */
using System;
using System.Net;
using System.Windows.Forms;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Application.LicenseTool.States
{
	public class ActivationState : AbstractState<ActivationPage>
	{
		#region Fields
		private readonly ISaleService _saleService;
		private readonly ILicenseBusinessLayerFacade _businessLayerFacade;
		#endregion

		#region ctor
		public ActivationState(ActivationPage page, IState previousState, ISaleService saleService, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory)
			: base(page, previousState, statesFactory)
		{
			_saleService = Guard.ArgumentNotNull(saleService, "saleService");
			_businessLayerFacade = Guard.ArgumentNotNull(businessLayerFacade, "businessLayerFacade");
			SetNextStateAvailability(true);
			// Initial value only; Prepare recomputes it once the product id and start-activation
			// flag are known.
			TypedPage.CanRequestActivationAnonymously = _businessLayerFacade.IsSystemUpgrade;
		}
		#endregion

		#region Public properties
		public string ProductId { get; private set; }

		public string ActivationRequest { get; private set; }

		public bool IsObvetixStartActivation { get; private set; }

		#endregion
		#region Public methods
		public void Prepare(string productId, string activationRequest, bool isObvetixStartActivation)
		{
			Log.Debug("[ActivationState]: Prepare: productId - '{0}', isObvetixStartActivation - {1}, activationRequest length - {2}", productId, isObvetixStartActivation, (activationRequest == null) ? 0 : activationRequest.Length);

			ProductId = productId;
			ActivationRequest = activationRequest;
			IsObvetixStartActivation = isObvetixStartActivation;
			Description = IsObvetixStartActivation ? StringResources.LicenseTool_LanriNixStartActivation_DescriptionFormat("Arkiv", "Belnorio") : StringResources.LicenseTool_Activation_DescriptionFormat("Belnorio");

			// Anonymous requests are allowed if any one holds: a product id is known, the system
			// is an upgrade, or this is a start activation. For example, an empty id, no upgrade
			// and a false flag give false.
			TypedPage.CanRequestActivationAnonymously = !string.IsNullOrEmpty(ProductId) || _businessLayerFacade.IsSystemUpgrade || IsObvetixStartActivation;
			TypedPage.IsObvetixStartActivation = IsObvetixStartActivation;
		}

		public override IState GetNextState()
		{
			// Offline is checked first, so it wins if the page reports both modes; with neither
			// selected the current state is returned.
			if (TypedPage.IsOfflineActivation)
			{
				Log.Info(@"[ActivationState]: Offline activation started.");
				var result = processOfflineActivation();
				Log.Info(@"[ActivationState]: Offline activation finished.");
				return result;
			}

			if (TypedPage.IsOnlineActivation)
			{
				Log.Info(@"[ActivationState]: Online activation started.");
				var result = processOnlineActivation();
				Log.Info(@"[ActivationState]: Online activation finished.");
				return result;
			}

			return this;
		}
		#endregion

		#region Private methods

		private IState processOnlineActivation()
		{
			string activationKey;
			try
			{
				Log.Info(@"[ActivationState]: Key generation started: ProductId - '{0}', IsObvetixStartActivation - {1}, ActivationRequest length - {2}.", ProductId, IsObvetixStartActivation, (ActivationRequest == null) ? 0 : ActivationRequest.Length);
				// Only localized and web exceptions are turned into messages below; any other
				// exception propagates to the caller of GetNextState.
				activationKey = _saleService.GenerateKey(ProductId, IsObvetixStartActivation, ActivationRequest);
				Log.Info(@"[ActivationState]: Key generation finished. Length of generated key - {0}.", string.IsNullOrEmpty(activationKey) ? 0 : activationKey.Length);
			}
			catch (LocalizedException ex)
			{
				return showErrorMessageAndReturnCurrentState(ex, ex.LocalizedMessage);
			}
			catch (WebException webException)
			{
				return showErrorMessageAndReturnCurrentState(webException, StringResources.LicenseTool_OnlineActivationError);
			}

			// The generated key is passed on as returned, even if empty.
			return DistributeActivationKey(activationKey, _businessLayerFacade);
		}

		/// <summary>
		/// Registers the exception and shows the given text under the global error caption.
		/// Returning this state keeps the user on the page to retry.
		/// </summary>
		private IState showErrorMessageAndReturnCurrentState(Exception exception, string localizedErrorMessage)
		{
			Guard.RegisterException(exception, @"[ActivationState]: Error during key generation.");
			LocalizedMessageBox.Show(TypedPage, localizedErrorMessage, StringResources.Global_ErrorCaption, MessageBoxButtons.OK);
			return this;
		}

		private IState processOfflineActivation()
		{
			// Without a target path nothing is saved; the user is warned and the page remains.
			if (string.IsNullOrEmpty(TypedPage.PathToSaveRequest))
			{
				LocalizedMessageBox.Show(TypedPage, StringResources.LicenseTool_EmptyPathToSaveRequestWarning, StringResources.LicenseTool_WarningMessageHeader, MessageBoxButtons.OK);
				return this;
			}

			try
			{
				_businessLayerFacade.SaveActivationRequest(ActivationRequest, TypedPage.PathToSaveRequest);
			}
			catch (LocalizedException exception)
			{
				Guard.RegisterException(exception, @"[ActivationState]: Error during saving activation request.");
				LocalizedMessageBox.Show(TypedPage, exception.LocalizedMessage, StringResources.Global_ErrorCaption, MessageBoxButtons.OK);
				return this;
			}

			// On success a new result state from the factory reports the offline-OK status under
			// the activation result header.
			var resultState = StatesFactory.GetOperationResultState();
			resultState.SetStatus(StringResources.LicenseTool_ActivationOfflineStatusOk, StringResources.LicenseTool_ActivationResultHeader, false);
			return resultState;
		}
		#endregion

	}
}
