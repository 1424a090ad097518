/*
 * Variant of the license-key saving state used for a generated activation request. Saving copies
 * the file at the page's KeyPath to the chosen destination, deleting any file already there first.
 * The next step always returns to the choose-utility-mode state, with null as the previous state.
 */
using System;
using System.IO;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Application.LicenseTool.States
{
	class ActivationRequestSaveState : LicenseKeySavingState
	{
		public ActivationRequestSaveState(LicenseKeySavingPage page, IState previousState, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory)
			: base(page, previousState, businessLayerFacade, statesFactory)
		{

		}

		protected override void OnSavePath(object sender, DataEventArgs<string> e)
		{
			try
			{
				if (File.Exists(e.Data))
				{
					File.Delete(e.Data);
				}

				// Any failure in the delete or the copy is only logged, so the wizard continues as
				// if the save succeeded.
				File.Copy(TypedPage.KeyPath, e.Data);
			}
			catch (Exception ex)
			{
				Log.Error(ex, @"[ActivationRequestSaveState] : OnSavePath - An error occurred in attempt to cope file from temp folder({0}) to destination ({1})", TypedPage.KeyPath, e.Data);
			}
		}
		public override IState GetNextState()
		{
			return StatesFactory.GetChooseLicenseUtilityModeState(null);
		}

	}
}
