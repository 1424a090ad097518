/*
 * Shows the outcome of an earlier operation and acts as a finish state of the wizard. Callers fill
 * the page through SetStatus before returning this state. Moving on goes to login when there is no
 * current host, otherwise to the mode choice.
 */
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Application.LicenseTool.States
{
	public class OperationResultState : AbstractState<OperationResultPage>
	{
		protected ILicenseBusinessLayerFacade BusinessLayerFacade;

		public OperationResultState(OperationResultPage page, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory) : base(page, statesFactory)
		{
			BusinessLayerFacade = businessLayerFacade;
			Description = StringResources.LicenseTool_OperationResult_Description;

			SetFinishState(true);
		}

		public override IState GetNextState()
		{
			var host = BusinessLayerFacade.GetCurrentHost();
			// With no current host the wizard goes back to login instead of the mode choice.
			return host == null ? StatesFactory.GetLoginState() : StatesFactory.GetChooseLicenseUtilityModeState(null);
		}

		public void SetStatus(string status, string header, bool enableRun = false)
		{
			TypedPage.Header = header;
			TypedPage.SetStatus(status);
			TypedPage.EnableProductRun(enableRun);
		}
	}
}
