/*
 * Marks the wizard's final step by setting the finish flag and turning off Next and Previous, so
 * it offers no further navigation.
 */
using DRAREREX.LanriNix.Support.Wizard.Page;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;

namespace DRAREREX.LanriNix.Support.Wizard.State
{
    public class FinishState : BaseState<FinishPage>
    {
        public FinishState(FinishPage page, IState previousState, StateFactory factory)
            : base(page, previousState, factory)
        {
            SetFinishState(true);
            SetNextStateAvailability(false);
            SetPreviousStateAvailability(false);
        }
    }
}
