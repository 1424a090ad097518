/*
 * Renames the system domain to the name typed on the page when the user moves forward. On success
 * it hands off to the operation result state with a success message. An empty name or a failed
 * rename keeps the wizard on this page.
 */
using System;
using System.Windows.Forms;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;

namespace DRAREREX.Application.LicenseTool.States
{
	public class RenameDomainState : AbstractState<RenameDomainPage>
	{
		private readonly ILicenseBusinessLayerFacade _businessLayerFacade;

		public RenameDomainState(RenameDomainPage page, IState previousState, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory)
			: base(page, previousState, statesFactory)
		{
			_businessLayerFacade = Guard.ArgumentNotNull(businessLayerFacade, "BusinessLayerFacade");
			// Forward navigation is enabled from the start, so the name is only checked once
			// GetNextState runs.
			SetNextStateAvailability(true);
		}

		public override IState GetNextState()
		{
			if (string.IsNullOrEmpty(TypedPage.DomainName))
			{
				LocalizedMessageBox.Show(TypedPage, StringResources.LicenseTool_EmptyDomainWarning, StringResources.LicenseTool_WarningMessageHeader, MessageBoxButtons.OK);
				// Returning this state after the warning keeps the user on the same page to
				// correct the name.
				return this;
			}

			try
			{
				_businessLayerFacade.RenameDomain(TypedPage.DomainName);
			}
			catch (Exception exception)
			{
				Guard.RegisterException(exception, "Cannot rename system domain.");
				// The exception is registered and the wizard stays here, so no result page is
				// shown for a failed rename.
				return this;
			}
			var operationResultState = StatesFactory.GetOperationResultState();
			operationResultState.SetStatus(StringResources.LicenseTool_RenameDomainStatusOk, StringResources.LicenseTool_RenameDomainResultHeader);
			return operationResultState;
		}
	}
}
