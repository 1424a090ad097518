using System;

namespace DRAREREX.Framework.UI.Utility.Wizard.Contracts
{
    /// <summary>A step of the support tool's wizard: its page, where Next and Back lead, and what it does when shown or aborted.</summary>
    public interface IState
    {
        IPage Page { get; }

        IState GetNextState();

        IState GetPreviousState();

        /// <summary>Runs when the state's page has been shown.</summary>
        void ProcessStateSetting();

        /// <summary>The wizard was cancelled (false) or its window is closing (true).</summary>
        void AbortProcess(bool closing);

        void ProcessFinalPageClosing();

        /// <summary>The state asks to go back by itself (an aborted step).</summary>
        event EventHandler PreviousPageRequested;
    }
}
