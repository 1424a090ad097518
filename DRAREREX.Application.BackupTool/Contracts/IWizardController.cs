namespace DRAREREX.Application.BackupTool.Contracts
{
    using DRAREREX.Framework.UI.WinFormControls.BackupTool.Contracts;

    /// <summary>
    /// Wizard controller contract.
    /// </summary>
    public interface IWizardController
    {
        /// <summary>
        /// Gets the state.
        /// </summary>
        IState State { get; }

        /// <summary>
        /// Gets the view.
        /// </summary>
        IWizardView View { get; }
    }
}
