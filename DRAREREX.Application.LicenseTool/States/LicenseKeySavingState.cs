/*
 * Shows the saved activation key and answers two page events. Saving writes the facade's current
 * activation key to the chosen path, and going to the folder opens the file manager at the key's
 * location. The state is marked as finishing, and moving on always starts again at the mode choice
 * with no previous state.
 */
using System;
using System.Windows.Forms;

using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.Portability;

namespace DRAREREX.Application.LicenseTool.States
{
	public class LicenseKeySavingState : AbstractState<LicenseKeySavingPage>
	{
		#region Fields

		/// <summary>
		/// Protected so that LicenseKeyDeleteState can call the facade directly.
		/// </summary>
		protected ILicenseBusinessLayerFacade BusinessLayerFacade;
		private readonly LicenseKeySavingPage _page;

		#endregion

		#region Constructors

		public LicenseKeySavingState( LicenseKeySavingPage page, IState previousState, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory )
			: base( page, previousState, statesFactory )
		{
			BusinessLayerFacade = businessLayerFacade;

			_page = page;
			// Subscribed in the constructor, so derived states such as LicenseKeyDeleteState get
			// the same handlers.
			_page.SavePath += OnSavePath;
			_page.GoToFolder += page_GoToFolder;

			SetFinishState( true );
		}

		#endregion

		#region Public methods

		public override IState GetNextState()
		{
			return StatesFactory.GetChooseLicenseUtilityModeState( null );
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Virtual so a derived state can replace the save step; e.Data holds the target path.
		/// </summary>
		protected virtual void OnSavePath( object sender, DataEventArgs<string> e )
		{
			BusinessLayerFacade.SaveActivationKey( BusinessLayerFacade.GetActivationKey(), e.Data );
		}

		#endregion

		#region Private methods

		private void page_GoToFolder( object sender, EventArgs e )
		{
			// With no KeyPath there is no folder to show, so the request is ignored.
			if ( !string.IsNullOrEmpty( _page.KeyPath ) )
			{
				PortabilityUtils.FileManager.ShowInDirectory( _page.KeyPath );
			}
		}

		#endregion
	}
}
