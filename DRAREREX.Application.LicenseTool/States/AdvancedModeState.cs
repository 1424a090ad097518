/*
 * Turns the action picked on the advanced page into the next wizard state. Saving, loading and
 * deleting the activation key and renaming the domain each get a state from the factory, with this
 * state as the one to go back to. Excluding from the domain is done right here through DoAsync and
 * ends in an operation result state.
 */
using System;

using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Application.LicenseTool.States
{
	public class AdvancedModeState : AbstractState<AdvancedModePage>
	{
		#region Fields

		/// <summary>
		/// Used only to pass to the rename state, so that state receives the domain name given to
		/// this one.
		/// </summary>
		string DomainName;

		#endregion Fields

		#region Constructors

		public AdvancedModeState( AdvancedModePage page, IState previousState, StatesFactory statesFactory, string domainName )
			: base( page, previousState, statesFactory )
		{
			DomainName = domainName;
			Description = StringResources.LicenseTool_AdvancedMode_Description;
			SetNextStateAvailability( true );
		}

		#endregion

		#region Public methods

		public override IState GetNextState()
		{
			switch ( TypedPage.Action )
			{
				case TypeOfAction.SaveActivationKey:
					return StatesFactory.GetSaveLicenseKeyState( this );
				case TypeOfAction.LoadActivationKey:
					return StatesFactory.GetLoadLicenseKeyState( this );
				case TypeOfAction.DeleteActivationKey:
					return StatesFactory.GetDeleteLicenseKeyState( this );
				case TypeOfAction.RenameDomain:
					return StatesFactory.GetRenameDomainState( this, DomainName );
				case TypeOfAction.ExcludeFromDomain:
					// If the background call gives back null, the wizard stays on this page.
					return DoAsync( excludeFromDomain, StringResources.LicenseTool_AsyncOperations_ExcludingFromDomain ) ?? this;
				default:
					Guard.LogAndFail( "[AdvancedModeState]: Unknown value {0} for {1} type.", TypedPage.Action, typeof( TypeOfAction ) );
					return this;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The result state is built only after the exclusion call has returned.
		/// </summary>
		IState excludeFromDomain()
		{
			StatesFactory.BusinessLayerFacade.ExcludeFromDomain();
			OperationResultState renameDomainState = StatesFactory.GetOperationResultState();
			renameDomainState.SetStatus( StringResources.LicenseTool_ExcludeFromDomainStatusOk,
				StringResources.HostTypeDescriptor_ExcludeServer, false );
			return renameDomainState;
		}

		#endregion
	}
}
