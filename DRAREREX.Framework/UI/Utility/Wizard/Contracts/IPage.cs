using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DRAREREX.Framework.UI.Utility.Wizard.Contracts
{
    /// <summary>
    /// A wizard's page, as its view shows it: the control, which of the view's buttons it allows (a change raises
    /// PropertyChanged), and its own requests to go on or to close the wizard. The support tool's wizard names it
    /// here; the licence and backup tools name the same one in their namespaces (see their WizardTypes files).
    /// </summary>
    public interface IPage : INotifyPropertyChanged
    {
        Control Content { get; }

        bool IsNextPageAvailable { get; }

        bool IsPreviousPageAvailable { get; }

        bool IsFinishPage { get; }

        bool IsCancelAvailable { get; }

        event EventHandler NextPageRequested;

        event EventHandler CloseRequested;
    }
}
