/*
 * Lets the user review license restrictions per host and turns the enabled ones into an activation
 * request. When the state is built, and each time SetParameters is called, the domain's host
 * restrictions are fetched. If system information is given, each module type's total is spread
 * over the hosts. GetNextState drops disabled hosts, evens out module counts for one system type,
 * then generates and saves the request. It then either activates online or shows where the request
 * was saved. Any exception on that path is logged and the wizard stays here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DRAREREX.Application.LicenseTool.BusinessLayer;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Application.LicenseTool.Services;
using DRAREREX.Application.LicenseTool.Services.Client;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Layouts.Springs;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility;
using garvito.ngp.BusinessLayer;
using IState = DRAREREX.Application.LicenseTool.Contracts.IState;

namespace DRAREREX.Application.LicenseTool.States
{
	public class LicenseRestrictionsState : AbstractState<LicenseRestrictionsPage>
	{
		#region Fields

		private readonly ILicenseBusinessLayerFacade _businessLayerFacade;
		string _serialNumber;
		/// <summary>
		/// Defaults to true through SetParameters; when false, a serial number alone never leads to
		/// online activation.
		/// </summary>
		bool _allowOnlineActivation;
		SystemInformation _systemInfo;
		#endregion

		#region Constructors

		public LicenseRestrictionsState( LicenseRestrictionsPage page, IState previousState, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory, string serialNumber, SystemInformation systemInfo, bool allowOnlineActivation )
			: base( page, previousState, statesFactory )
		{
			_businessLayerFacade = Guard.ArgumentNotNull( businessLayerFacade, "businessLayerFacade" ) ;
			Description = StringResources.LicenseTool_LicenseRestrictions_Description;
			SetParameters( serialNumber, systemInfo, allowOnlineActivation );
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Can be called again to refresh the page: the restrictions are rebuilt from the facade
		/// each time and replace what the page held.
		/// </summary>
		public void SetParameters ( string serialNumber, SystemInformation systemInfo = null, bool allowOnlineActivation = true )
		{
			_serialNumber = serialNumber;
			_systemInfo = systemInfo;
			_allowOnlineActivation = allowOnlineActivation;
			TypedPage.Restrictions = getRestrictions();
			SetNextStateAvailability( true );
		}

		public override IState GetNextState()
		{
			try
			{
				// Both this filter and correctModuleCount are deferred, so nothing is filtered or
				// changed until the sequence is enumerated.
				var enableRestriction = TypedPage.Restrictions.Where( restriction => restriction.State != HostRestrictionState.Disabled );
				enableRestriction = correctModuleCount( enableRestriction );

				var activationRequestForSpecificRestrictions = DoAsync( () =>
					_businessLayerFacade.GetActivationRequest( enableRestriction, _serialNumber, false ),
					StringResources.LicenseTool_AsyncOperations_ActivationRequestGenerating );

				// An empty request and a failed save both lead to the same failure result state.
				if ( string.IsNullOrEmpty( activationRequestForSpecificRestrictions ) )
				{
					return StatesFactory.GetOperationResultState( StringResources.LicenseTool_OperationResult_ActivationFailed, StringResources.LicenseTool_OperationResult_EmptyRequestErrorDescription );
				}
				string path = ActivationHelper.SaveActivationRequest( activationRequestForSpecificRestrictions );
				if ( string.IsNullOrEmpty( path ) )
				{
					return StatesFactory.GetOperationResultState( StringResources.LicenseTool_OperationResult_ActivationFailed, StringResources.LicenseTool_OperationResult_EmptyRequestErrorDescription );
				}
				// With a serial number, online activation is tried only if the network is up and
				// online activation is allowed; otherwise, as with no serial number, the saved
				// request path is shown, with a different bottom text for each case.
				if ( !string.IsNullOrEmpty( _serialNumber ) ) // Have license key
				{
					if ( NetworkHelper.IsNetConnected() && _allowOnlineActivation )
					{
						ActivationHelper activationHelper = new ActivationHelper( this, _businessLayerFacade, StatesFactory );
						return DoAsync( ( ) => activationHelper.ProcessOnlineActivation( _serialNumber, false, activationRequestForSpecificRestrictions ), StringResources.LicenseTool_AsyncOperations_ActivationInProgress );
					}

					return StatesFactory.GetActivationRquestSaveState( this, path, StringResources.LicenseTool_ActivationRequestSavePage_BottomDescriptionFormat( "http://northwind.example" ) );
				}
				return StatesFactory.GetActivationRquestSaveState( this, path, StringResources.LicenseTool_ActivationRequestSavePage_BottomDescriptionNoKeyFormat( "Northwind" ) );
			}
			catch ( Exception ex )
			{
				Guard.RegisterException( ex, "Error occurred when trying to switch to the next state." );
				return this;
			}
		}

		/// <summary>
		/// As an iterator it changes each restriction when that restriction is yielded, not when
		/// the method is called. When SystemType is 10, the LPR, tag-tracking and face counts are
		/// all overwritten with MomentQuestCount, so a host with MomentQuestCount 4 ends with 4 for
		/// each. Any other value lets restrictions pass through untouched.
		/// </summary>
		private IEnumerable<IHostRestriction> correctModuleCount( IEnumerable<IHostRestriction> enableRestriction )
		{
			foreach ( var restriction in enableRestriction )
			{
				if ( ChooseLicenseUtilityModeState.SystemType == 10 )
				{
					restriction.LPRCount = restriction.TagTrackCount = restriction.FaceCount = restriction.MomentQuestCount;
				}

				yield return restriction;
			}			
		}

		public static IHostRestriction[] GetRestrictionsBySystemInfo( SystemInformation systemInfo, IHostRestriction[] configuredRestrictions )
		{
			// Without system information, or with no hosts, the configured counts are returned
			// unchanged; the non-empty check also keeps setPreferredModuleCount from dividing by
			// zero.
			if ( systemInfo == null || configuredRestrictions.Length == 0 )
				return configuredRestrictions;

			foreach ( LicensedFeatureType moduleType in selectRequiredModuleTypes( systemInfo.SystemType.Id, HostRestriction.ModuleTypes ) )
			{
				int total;
				// Module types missing from the system, or with quantities that don't parse, are
				// skipped and keep their configured counts.
				if ( tryGetCommonModuleCount( systemInfo, moduleType, out total ) )
				{
					setPreferredModuleCount( configuredRestrictions, moduleType, total );
				}
			}
			return configuredRestrictions;
		}
		#endregion

		#region Private methods

		IHostRestriction[] getRestrictions()
		{
			// The counts are edited in place on the elements of this array, which is then returned
			// and handed to the page.
			var restrictions = _businessLayerFacade.GetDomainRestrictionsByHostRestrictions().ToArray();

			return GetRestrictionsBySystemInfo( _systemInfo, restrictions );
		}

		static void setPreferredModuleCount( IHostRestriction[] restrictions, LicensedFeatureType moduleType, int total )
		{
			// Integer division: a total of 10 over 3 hosts gives an average of 3.
			var average = total / restrictions.Length;
			Spring prev = Spring.Constant( 0 );
			Spring sum = null;
			// Hosts are sorted by configured count, and the springs and running sums are chained
			// in that order, so the last sum takes in every host.
			var orderedRestrictions = restrictions.OrderBy( restriction => restriction.ModuleCount[moduleType] ).ToArray();
			var configuredSprings = orderedRestrictions
				.Select( hostRestriction =>
				{
					int configuredCount = 0;
					hostRestriction.ModuleCount.TryGetValue( moduleType, out configuredCount );
					Log.Debug( "[LicenseRestrictionsState] host '{0}': module of type '{1}' configured count = {2}",
						hostRestriction.HostName, moduleType.ToString(), configuredCount );
					// A count above the total is kept as preferred, so configured 12 with a total
					// of 10 stays 12; otherwise the average is fitted into the range from the
					// configured count to the total.
					int preferredCount = configuredCount > total ? configuredCount : MathHelper.FitToInterval( average, configuredCount, total );
					var spring = Spring.Constant( configuredCount, preferredCount, total );
					sum = Spring.Sum( spring, prev );
					prev = sum;
					return spring;
				} )
				.ToArray();

			//Length of springs should be equaled total count of modules for selected feature type.
			sum.SetValue( total );

			// Values are read only after the total has been set on the last sum, and they are
			// written back by index because preferredCounts is in the same order as
			// orderedRestrictions.
			var preferredCounts = configuredSprings.Select( spring => spring.GetValue() ).ToArray();
			for ( int i = 0; i < orderedRestrictions.Length; i++ )
			{
				var restriction = orderedRestrictions[i];
				int prefferedCount = preferredCounts[i];
				Log.Debug( "[LicenseRestrictionsState] host '{0}': module of type '{1}' preffered count = {2}",
					restriction.HostName, moduleType.ToString(), prefferedCount );
				restriction.ModuleCount[moduleType] = prefferedCount;
			}
		}

		static bool tryGetCommonModuleCount( SystemInformation systemInfo, LicensedFeatureType moduleType, out int total )
		{
			total = 0;
			// The enum's name is compared with the module's Type string.
			var module = systemInfo.CommonModules.FirstOrDefault( m => m.Type == moduleType.ToString() );
			if ( module == null )
			{
				Log.Debug( "[LicenseRestrictionsState] module of type '{0}' is not defined in the system {1}", moduleType.ToString(), systemInfo.SystemType.Id );
				return false;
			}
			int activated, nonActivated;
			// Both quantities must parse. For example, "4" activated and "2" not activated give a
			// total of 6, while a value that is not a number makes the whole type be skipped.
			if ( !int.TryParse( module.ActivatedQuantity, out activated ) || !int.TryParse( module.NonActivatedQuantity, out nonActivated ) )
			{
				Log.Error( "Cannot parse system information." );
				return false;
			}
			total = activated + nonActivated;
			Log.Debug( "[LicenseRestrictionsState] module of type '{0}' total count = {1}", moduleType.ToString(), total );
			return true;
		}

		static IEnumerable<LicensedFeatureType> selectRequiredModuleTypes( string systemTypeId, IEnumerable<LicensedFeatureType> moduleTypes )
		{
			// For system type id "13" only these five types are spread over the hosts; any other
			// id uses the full list passed in.
			if ( systemTypeId == 13.ToString() )
			{
				return new[]
				{
					LicensedFeatureType.TagReadingModules,
					LicensedFeatureType.MqModule,
					LicensedFeatureType.PdfModule,
					LicensedFeatureType.TagTrackingModules,
					LicensedFeatureType.FaceMatchingModules
				};
			}

			return moduleTypes;
		}

		#endregion
	}
}
