/*
 * Turns the mode picked on the page into the next wizard state. Each new state gets this state as
 * its previous state and the same business layer facade.
 */
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.BackupTool.Pages;

namespace DRAREREX.Application.BackupTool.States
{
    public class ChooseModeState : AbstractState<ChooseModePage>
    {
        private readonly IBackupBusinessLayerFacade _businessLayerFacade;

        public ChooseModeState(ChooseModePage page, IState previousState, IBackupBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory)
            : base(page, previousState, statesFactory)
        {
            _businessLayerFacade = businessLayerFacade;
            SetNextStateAvailability(true);
        }

        public override IState GetNextState()
        {
            // The working mode is read from the page each time the user moves on, so the latest
            // choice decides the next state.
            switch (TypedPage.GetWorkingMode())
            {
                case WorkingMode.Revert:
                    return StatesFactory.GetRevertState(this, _businessLayerFacade);
                case WorkingMode.RevertShd:
                    return StatesFactory.GetRevertShdState(this, _businessLayerFacade);
                case WorkingMode.Backup:
                    return StatesFactory.GetBackupState(this, _businessLayerFacade);
                case WorkingMode.Restore:
                    return StatesFactory.GetRestoreState(this, _businessLayerFacade);
                case WorkingMode.Rename:
                    return StatesFactory.GetRenameState(this, _businessLayerFacade);
                // A mode with no case here keeps the wizard on this same state.
                default:
                    return this;
            }
        }
    }
}
