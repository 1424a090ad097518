/*
 * Loads an activation key from the file the page points to. The load runs through DoAsync and
 * passes the path and the facade to the inherited LoadActivationKey. An empty path, or a load that
 * gives back no other state, keeps the wizard on this page.
 */
using System.Windows.Forms;

using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Application.LicenseTool.Services;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Application.LicenseTool.States
{
	public class LicenseKeyLoadState : AbstractState<LicenseKeyLoadPage>
	{
		#region Fields

		/// <summary>
		/// Not null-checked here; it is passed as it is to LoadActivationKey.
		/// </summary>
		ILicenseBusinessLayerFacade _businessLayerFacade;

		#endregion

		#region Constructors

		public LicenseKeyLoadState( LicenseKeyLoadPage page, IState previousState, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory )
			: base( page, previousState, statesFactory )
		{
			_businessLayerFacade = businessLayerFacade;
		}

		#endregion

		#region Public methods

		public override IState GetNextState()
		{
			IState nextState = DoAsync( loadActivationKey, StringResources.LicenseTool_AsyncOperations_LicenseKeyLoading );
			if ( nextState != null && nextState != this )
			{
				return nextState;
			}
			return this;
		}

		#endregion

		#region Private methods

		IState loadActivationKey()
		{
			var filePath = TypedPage.LicensePath;
			// There is nothing to load without a path, so this state is returned before the facade
			// is used.
			if ( string.IsNullOrEmpty( filePath) )
			{
				return this;
			}

			return LoadActivationKey( filePath, _businessLayerFacade );
		}

		#endregion
	}
}
