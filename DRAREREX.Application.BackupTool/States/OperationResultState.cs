/*
 * Final wizard state that shows the outcome of an operation: it marks its page as the finish page,
 * SetStatus writes the header and status text, and GetNextState starts over at the mode choice
 * state with no previous state.
 */
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.BackupTool.Pages;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Contracts;

namespace DRAREREX.Application.BackupTool.States
{
    public class OperationResultState : AbstractState<OperationResultPage>
    {
        public OperationResultState(OperationResultPage page, StatesFactory statesFactory) : base(page, statesFactory)
        {
            Description = StringResources.LicenseTool_OperationResult_Description;
            SetFinishState(true);
            SetNextStateAvailability(false);
        }

        public override IState GetNextState()
        {
            return StatesFactory.GetChooseModeState(null);
        }

        public void SetStatus(string status, string header)
        {
            TypedPage.Header = header;
            TypedPage.SetStatus(status);
        }
    }
}
