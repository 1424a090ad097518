/*
 * Handles the first choice of the license wizard: which mode to work in. The constructor sets the
 * description and tells the page whether a key is absent and which product type is installed.
 * GetNextState can first ask the user to confirm start activation, then maps the chosen mode to
 * the activation, deactivation or advanced state. Before that it records a system type in a static
 * property that LicenseRestrictionsState reads when it corrects module counts, so the value seen
 * there comes from the last mode chosen here.
 */
using System.Windows.Forms;

using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.BusinessLayer.Contracts;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Application.LicenseTool.States
{
	public class ChooseLicenseUtilityModeState : AbstractState<ChooseLicenseUtilityModePage>
	{
		#region Fields

		private readonly ILicenseBusinessLayerFacade _businessLayerFacade;

		#endregion

		#region Properties

		/// <summary>
		/// Static, so all instances share it and it outlives this state; it stays 0 until a mode
		/// sets it, and modes not handled in setSystemType keep the previous value.
		/// </summary>
		public static int SystemType { get; set; }

		#endregion

		#region Constructors

		public ChooseLicenseUtilityModeState( ChooseLicenseUtilityModePage page, IState previousState, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory )
			: base( page, previousState, statesFactory )
		{
			// Null is rejected here because setDescription and the page setup below read the
			// facade straight away.
			_businessLayerFacade = Guard.ArgumentNotNull( businessLayerFacade, "businessLayerFacade" );

			setDescription();
			TypedPage.SetProductType( _businessLayerFacade.IsNoKey, _businessLayerFacade.ProductType );
			SetNextStateAvailability( true );
		}

		#endregion

		#region Public methods

		public override IState GetNextState()
		{
			var workingMode = TypedPage.GetWorkingMode();
			// The warning appears only when this is not an upgrade, the mode is start activation
			// and the facade reports recording as available; answering No keeps the wizard here
			// and leaves SystemType unchanged.
			if ( !_businessLayerFacade.IsSystemUpgrade && workingMode == WorkingMode.StartActivationMode && _businessLayerFacade.IsVmdaRecordingAvailable() )
			{
				if ( MessageBox.Show( StringResources.LicenseTool_ChooseLicenseUtilityMode_MqStartLicenseNotification,
										StringResources.LicenseChecking_ExceedingLicenseRestrictions_NotificationTitle,
										MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.No )
				{
					return this;
				}
			}

			// Set before the switch, so the value is stored even when the switch falls to the
			// default branch.
			setSystemType( workingMode );

			switch ( workingMode )
			{
				case WorkingMode.ActivationMode:
					return StatesFactory.GetActivationModeState( this, _businessLayerFacade );

				case WorkingMode.DeactivationMode:
					return StatesFactory.GetDeleteLicenseKeyState( this );

				case WorkingMode.AdvancedMode:
					return StatesFactory.GetAdvancedModeState( this, _businessLayerFacade );

				// Any mode without its own case is logged as unsupported and the wizard stays on
				// this page.
				default:
					Guard.LogAndFailValueNotSupported( TypedPage.GetWorkingMode(), "ChooseLicenseUtilityModeState.GetNextState():TypedPage.GetWorkingMode()" );
					return this;
			}
		}

		void setSystemType( WorkingMode workingMode )
		{
			switch ( workingMode )
			{
				// For example, start and start-upgrade activation store 12, while activation,
				// advanced and serial-number entry store 10; deactivation matches no case.
				case WorkingMode.StartActivationMode:
				case WorkingMode.StartUpgradeActivationMode:
					SystemType = 12;
					break;
				case WorkingMode.ActivationMode:
				case WorkingMode.AdvancedMode:
				case WorkingMode.SerialNumberEnterMode:
					SystemType = 10;
					break;
			}
		}

		#endregion

		#region Private methods

		private void setDescription()
		{
			// For an upgrade only the two listed product types set a description; any other
			// product type leaves Description as it was.
			if ( _businessLayerFacade.IsSystemUpgrade )
			{
				switch ( _businessLayerFacade.ProductType )
				{
					case ProductType.MediaSprite:
						Description = StringResources.LicenseTool_ChooseLicenseUtilityMode_DescriptionSmartUpgradeFormat( "Arkiv" );
						break;

					case ProductType.Behave:
						Description = StringResources.LicenseTool_ChooseLicenseUtilityMode_DescriptionStartUpgradeFormat( "Arkiv" );
						break;
				}
			}
			else
			{
				Description = StringResources.LicenseTool_ChooseLicenseUtilityMode_DescriptionFormat( "Arkiv" );
			}
		}

		#endregion
	}
}
