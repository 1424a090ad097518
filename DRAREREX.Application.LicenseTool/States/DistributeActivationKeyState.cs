/*
 * Wizard state that hands ActivationKey to the business layer for distribution and always moves on
 * to an operation-result state. The status text doubles as the success flag: the result is marked
 * successful only when the text equals the OK resource.
 */
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Application.LicenseTool.States
{
	public class DistributeActivationKeyState : AbstractState<DistributeActivationKeyPage>
	{
		#region Fields
		private readonly ILicenseBusinessLayerFacade _businessLayerFacade;
		#endregion

		#region ctor
		public DistributeActivationKeyState(DistributeActivationKeyPage page, IState previousState, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory)
			: base(page, previousState, statesFactory)
		{
			_businessLayerFacade = Guard.ArgumentNotNull(businessLayerFacade, "businessLayerFacade");
			Description = StringResources.LicenseTool_DistributeActivationKey_Description;
			SetNextStateAvailability(true);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Read only by processDistribution, which passes it unchanged to the facade.
		/// </summary>
		public string ActivationKey { get; set; }
		#endregion

		#region Public Methods
		public override IState GetNextState()
		{
			var resultState = StatesFactory.GetOperationResultState();
			string status = processDistribution();
			resultState.SetStatus(status, StringResources.LicenseTool_ActivationResultHeader, status == StringResources.LicenseTool_ActivationStatusOk);
			return resultState;
		}

		private string processDistribution()
		{
			string status = StringResources.LicenseTool_ActivationStatusOk;
			try
			{
				_businessLayerFacade.DistributeActivationKey(ActivationKey);
			}
			catch (LicenseStatusException e)
			{
				// The exception's own message becomes the status; since it is not the OK text, the
				// result is shown as a failure.
				status = e.Message;
			}
			catch (System.Exception exception)
			{
				// Any other failure is registered and reported with the generic error status.
				Guard.RegisterException(exception, @"Cannot distribute the activation key.");
				status = StringResources.LicenseTool_ActivationStatusError;
			}
			return status;
		}
		#endregion
	}
}
