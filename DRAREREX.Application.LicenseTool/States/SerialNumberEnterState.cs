/*
 * Turns the serial number typed on the page into an activation request and picks the next wizard
 * state from the outcome. When the network is up, it first looks up the system for the serial,
 * records its type, and sends systems with more than one computer to the restrictions state. The
 * request is then built from the restrictions and saved to a file. It is either activated online
 * through ActivationHelper or, offline, handed to the request save state. Any exception keeps the
 * wizard on this page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Application.LicenseTool.Services;
using DRAREREX.Application.LicenseTool.Services.Client;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Application.LicenseTool.States
{
	public class SerialNumberEnterState : AbstractState<SerialNumberEnterPage>
	{
		private readonly ILicenseBusinessLayerFacade _businessLayerFacade;

		public SerialNumberEnterState(SerialNumberEnterPage page, IState previousState, StatesFactory statesFactory)
			: base(page, previousState, statesFactory)
		{
			_businessLayerFacade = Guard.ArgumentNotNull(statesFactory.BusinessLayerFacade, "businessLayerFacade");
		}

		public override IState GetNextState()
		{
			try
			{
				ActivationHelper activationHelper = null;
				SystemInformation sysInfo = null;

				if (NetworkHelper.IsNetConnected())
				{
					activationHelper = new ActivationHelper(this, _businessLayerFacade, StatesFactory);

					sysInfo = DoAsync(() => activationHelper.FindSystemInformationBySerialNumber(TypedPage.SerialNumber), string.Empty);

					if (sysInfo == null)
						return this;

					int systemType;
					// SystemType is only updated when the Id parses as an integer; otherwise its
					// earlier static value stays.
					if (int.TryParse(sysInfo.SystemType.Id, out systemType))
						ChooseLicenseUtilityModeState.SystemType = systemType;

					// For example, two computers go to the restrictions state so the user can
					// choose first, while one computer goes straight on to build the request.
					if (sysInfo.Computers.Length > 1)
						return StatesFactory.GetLicenseRestrictionsState(this, TypedPage.SerialNumber, sysInfo, true, false);
				}

				// When offline, sysInfo is still null here and is passed on unchanged to
				// getRestrictions.
				var activationRequestForSpecificRestrictions = DoAsync(() => _businessLayerFacade.GetActivationRequest(getRestrictions(sysInfo), TypedPage.SerialNumber, false), StringResources.LicenseTool_AsyncOperations_ActivationRequestGenerating);
				if (string.IsNullOrEmpty(activationRequestForSpecificRestrictions))
				{
					return StatesFactory.GetOperationResultState(StringResources.LicenseTool_OperationResult_ActivationFailed,
					StringResources.LicenseTool_OperationResult_EmptyRequestErrorDescription);
				}

				string fileName = ActivationHelper.SaveActivationRequest(activationRequestForSpecificRestrictions);

				if (string.IsNullOrEmpty(fileName))
				{
					return StatesFactory.GetOperationResultState(StringResources.LicenseTool_OperationResult_ActivationFailed,
					StringResources.LicenseTool_OperationResult_EmptyRequestErrorDescription);
				}

				// activationHelper is only created when the network was up, so it separates the
				// online path from the offline one.
				if (activationHelper != null)
				{
					return DoAsync(() => activationHelper.ProcessOnlineActivation(TypedPage.SerialNumber, false, activationRequestForSpecificRestrictions), StringResources.LicenseTool_AsyncOperations_ActivationInProgress);
				}
				else
				{
					return StatesFactory.GetActivationRquestSaveState(this, fileName, StringResources.LicenseTool_ActivationRequestSavePage_BottomDescriptionFormat("http://distributor.example"));
				}


			}
			catch (Exception exception)
			{
				Guard.RegisterException(exception, "Error occurred when trying to switch to the next state.");
				return this;
			}
		}

		/// <summary>
		/// Loads the facade's domain restrictions into an array once and combines them with the
		/// system information to get the restrictions for the request.
		/// </summary>
		private IEnumerable<IHostRestriction> getRestrictions(SystemInformation sysInfo)
		{
			var domainRestrictionsByHostRestrictions = _businessLayerFacade.GetDomainRestrictionsByHostRestrictions().ToArray();
			return LicenseRestrictionsState.GetRestrictionsBySystemInfo(sysInfo, domainRestrictionsByHostRestrictions);
		}
	}
}
