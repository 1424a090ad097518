/*
 * Shows the outcome of a wizard operation as text in one centred label. SetStatus replaces that
 * text, and okButton_Click moves the wizard on through ToNextPage.
 */
namespace DRAREREX.Application.BackupTool.Pages
{
    using System;
    using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;

    /// <summary>
    /// OperationResultPage page in application
    /// </summary>
    public partial class OperationResultPage : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationResultPage"/> class.
        /// </summary>
        public OperationResultPage()
        {
            this.InitializeComponent();
        }

    /// <summary>
    /// Sets the status text.
    /// </summary>
    public void SetStatus(string status)
    {
        // Until this is called, the label shows the placeholder text set in the designer.
        this._statusLabel.Text = status;
    }

    /// <summary>
    /// The _OK_ button_ click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void okButton_Click(object sender, EventArgs e)
    {
        ToNextPage();
    }
}
}
