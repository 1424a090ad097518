/*
 * Runs the log-collection step of the wizard and turns the executer's events into page updates and
 * button states. Handlers are attached to the executer in the constructor, and ProcessStateSetting
 * starts the run. While the batch runs, only Cancel is enabled; when it ends, Next, Previous and
 * Cancel are all enabled. Next leads to the finish state, which receives the archive path.
 * Aborting detaches the handlers, stops the executer and, unless the wizard is closing, asks for
 * the previous page.
 */
using System;
using System.Windows.Forms;
using DRAREREX.LanriNix.Support.OperationExecuter;
using DRAREREX.LanriNix.Support.Wizard.Page;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;

namespace DRAREREX.LanriNix.Support.Wizard.State
{
    public class CollectingLogsState : BaseState<CollectingLogsPage>
    {
         /// <summary>
         /// The same instance that receives the subscriptions in the constructor must be used to
         /// remove them in AbortProcess.
         /// </summary>
         private readonly OperationsExecuter _operationExecuter;
        private readonly string _archiveFilePath;
        private readonly CollectingLogsPage _page;

        public CollectingLogsState(
            CollectingLogsPage page,
            IState previousState,
            StateFactory factory,
            OperationsExecuter operationExecuter, 
            string archiveFilePath)
            : base(page, previousState, factory)
        {
            //page does not support NextStep in this moment
            SetNextStateAvailability(false);

            //page doesn't support PreviousStep in this moment
            SetPreviousStateAvailability(false);

            //page doesn't support Cancel in this moment
            SetCancelAvailability(false); 

            _page = Guard.ArgumentNotNull(page, "page");
            _operationExecuter = Guard.ArgumentNotNull(operationExecuter, "operationExecuter");
            // The path is kept only to pass to the finish state, so it must be neither null nor
            // empty.
            _archiveFilePath = Guard.ArgumentNotNullOrEmpty(archiveFilePath, "archiveFilePath");

            // Handlers are attached once per state object, before Start can raise any event.
            subscribeCollectorEvent();
        }

        public override IState GetNextState()
        {
            // Next is only enabled after the batch ends, so the finish state is created once
            // collection is over.
            return Factory.CreateFinishState(this, _archiveFilePath);
        }

        public override void ProcessStateSetting()
        {
            // Progress reaches the page only through the handlers attached in the constructor.
            _operationExecuter.Start();
        }

        public override void AbortProcess(bool clossing)
        {
            // Handlers are removed before Stop, so events raised while stopping no longer reach
            // the page.
            unsubscribeCollectorEvent();
            _operationExecuter.Stop();

            // When the wizard itself is closing, no navigation is requested.
            if (!clossing)
            {
                OnPreviousPageRequested();
            }
        }


        private void unsubscribeCollectorEvent()
        {
            _operationExecuter.ExecutionOfOperationCompleted -= executer_ExecutionOfOperationCompleted;
            _operationExecuter.ExecutionOfOperationStarting -= executer_ExecutionOfOperationStarting;
            _operationExecuter.EndOfExecutingBatchOperations -= executerEndOfExecutingBatchOperations;
            _operationExecuter.StartOfExecutingBatchOperations -= executerStartOfExecutingBatchOperations;
        }

        private void subscribeCollectorEvent()
        {
            _operationExecuter.ExecutionOfOperationCompleted += executer_ExecutionOfOperationCompleted;
            _operationExecuter.ExecutionOfOperationStarting += executer_ExecutionOfOperationStarting;
            _operationExecuter.EndOfExecutingBatchOperations += executerEndOfExecutingBatchOperations;
            _operationExecuter.StartOfExecutingBatchOperations += executerStartOfExecutingBatchOperations;
        }

        private void executerEndOfExecutingBatchOperations(object Sender, EventArgs e)
        {
            SetNextStateAvailability(true);
            SetPreviousStateAvailability(true);
            SetCancelAvailability(true);
        }

        /// <summary>
        /// Cancel stays available for the whole batch while Next and Previous are off.
        /// </summary>
        private void executerStartOfExecutingBatchOperations(object Sender, EventArgs e)
        {
            SetNextStateAvailability(false);
            SetPreviousStateAvailability(false);
            SetCancelAvailability(true);
            // Control.Invoke runs the page update on the thread that owns the page's handle and
            // waits until it is done.
            _page.Invoke((MethodInvoker)delegate()
            {
                _page.Clear();
            });
        }

        /// <summary>
        /// CompleteStep receives no operation name, so it relies on each completed event following
        /// its matching starting event.
        /// </summary>
        private void executer_ExecutionOfOperationStarting(object sender, OperationStartedEventArgs e)
        {
            _page.Invoke((MethodInvoker) delegate()
            {
                _page.AddNewStep(e.OperationName);
            });
        }

        private void executer_ExecutionOfOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            _page.Invoke((MethodInvoker)delegate()
            {
                _page.CompleteStep(e.WithWarning, e.OperationTimeInSec);
            });
        }
    }
}
