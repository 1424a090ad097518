/*
 * Wizard contracts: each state has a page and a description and returns its next and previous
 * states. Alongside are the working modes and a controller that exposes the current state and the
 * view.
 */
using DRAREREX.Framework.UI.WinFormControls.LicenseTool.Contracts;

namespace DRAREREX.Application.LicenseTool.Contracts
{
	public interface IState
	{
		IPage Page { get; }

		string Description { get; }

		IState GetNextState();

		IState GetPreviousState();

		void ProcessFinalPageClosing();
	}

	public enum WorkingMode
	{
		ActivationMode,
		DeactivationMode,
		AdvancedMode,
		SmartActivationMode,
		StartActivationMode,
		SmartUpgradeActivationMode,
		StartUpgradeActivationMode,
		SerialNumberEnterMode,
		ObvetixNextPro
	}

	public interface IWizardController
	{
		IState State { get; }

		IWizardView View { get; }
	}
}
