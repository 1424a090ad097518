using System;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Framework.UI.Utility.Wizard.Contracts
{
    /// <summary>
    /// A wizard's window: it shows one page at a time and tells its controller which button was pressed. The
    /// licence and backup tools name the same contract in their namespaces.
    /// </summary>
    public interface IWizardView
    {
        IPage Page { get; set; }

        event EventHandler NextPageRequested;

        event EventHandler PreviousPageRequested;

        event EventHandler FinalPageClosing;

        /// <summary>The wizard was cancelled (false) or its window is closing (true).</summary>
        event DataEventHandler<bool> ProcessAborted;

        /// <summary>Shows or hides the navigation buttons (hidden while a long operation runs).</summary>
        void ShowButtons(bool show);

        void Close();
    }
}
