/*
 * Deletes the activation key after the user confirms, reusing the key-saving page and the event
 * handlers set up by LicenseKeySavingState. The deletion runs through DoAsync. A successful delete
 * leads to an operation result state, and any other outcome keeps the wizard on this page.
 */
using System;

using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using System.Windows.Forms;

namespace DRAREREX.Application.LicenseTool.States
{
	public class LicenseKeyDeleteState : LicenseKeySavingState
	{
		#region Constructors

		public LicenseKeyDeleteState( LicenseKeySavingPage page, IState previousState, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory )
			: base( page, previousState, businessLayerFacade, statesFactory )
		{
			// Unlike the saving state, this page is not marked as a finishing one.
			SetFinishState( false );
		}

		#endregion

		#region Public methods

		public override IState GetNextState()
		{
			IState nextState = DoAsync( deleteActivationKey, StringResources.LicenseTool_AsyncOperations_LicenseKeyRemoving );
			// A null result and this state itself both mean the wizard stays where it is.
			if ( nextState != null && nextState != this )
			{
				return nextState;
			}
			return this;
		}

		#endregion

		#region Private methods

		private IState deleteActivationKey()
		{
			DialogResult result = DialogResult.No;
			// This runs inside DoAsync, so the dialog is shown through the page's marshalling
			// helper; result starts as No, so nothing is deleted unless the dialog returns Yes.
			TypedPage.SyncMarshalToUIThreadIfRequired( ( Action ) ( () =>
				result = LocalizedMessageBox.Show( TypedPage,
													StringResources.LicenseTool_AdvancedModeDeleteLicenseKeyQuestion,
													StringResources.LicenseTool_AdvancedModeDeleteLicenseKeyQuestionCaption,
													MessageBoxButtons.YesNo ) ) );

			if ( result == DialogResult.No )
				return this;

			// A false return from the facade is handled like a refusal: no result state is made
			// and the wizard stays here.
			if ( BusinessLayerFacade.DeleteActivationKey() )
			{
				OperationResultState state = StatesFactory.GetOperationResultState();
				TypedPage.SyncMarshalToUIThreadIfRequired( ( Action ) ( () =>
					state.SetStatus( StringResources.LicenseTool_DeleteActivationKeyStatusOk,
									 StringResources.LicenseTool_DeleteActivationKeyResultHeader, false ) ) );
				return state;
			}
			return this;
		}

		#endregion
	}
}
