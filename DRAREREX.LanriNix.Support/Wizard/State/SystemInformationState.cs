/*
 * Shows the step where the user picks which data to gather. Next is available from the start, and
 * moving on turns the page's four choices into settings for the collecting state.
 */
using DRAREREX.LanriNix.Support.Wizard.Page;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;

namespace DRAREREX.LanriNix.Support.Wizard.State
{
    public class SystemInformationState : BaseState<SystemInformationPage>
    {
        private readonly SystemInformationPage _page;

        public SystemInformationState(SystemInformationPage page, IState previousState, StateFactory factory)
            : base(page, previousState, factory)
        {
            _page = page;
            SetNextStateAvailability(true);
        }

        public override IState GetNextState()
        {
            // The flags are read only when Next is pressed, so the page's latest choices are used,
            // and they are passed by position.
            var parameters = new CollectionLogsStateSettings(
                TypedPage.AllowObvetixProcessDumpCollection, 
                TypedPage.AllowObvetixSystemEventLogCollection,
                TypedPage.AllowSecurityLogCollection,
                TypedPage.AllowSelfAnalyzeDataCollection);

            return Factory.CreateCollectingLogsState(this, parameters);
        }

        public override void AbortProcess(bool clossing)
        {
            // On a plain abort the page is closed here; when the wizard is closing, nothing is
            // done.
            if (!clossing)
            {
                _page.Close();
            }
        }
    }
}
