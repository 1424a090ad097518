namespace DRAREREX.Application.BackupTool.Pages
{
    /// <summary>
    /// OperationResultPage page in application
    /// </summary>
    public partial class OperationResultPage
    {
        /// <summary>
        /// The components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// <c>True</c> if managed resources should be disposed; otherwise, <c>false</c>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _statusLabel
            // 
            this._statusLabel.Location = new System.Drawing.Point(22, 11);
            this._statusLabel.Name = "_statusLabel";
            this._statusLabel.Size = new System.Drawing.Size(564, 108);
            this._statusLabel.TabIndex = 0;
            this._statusLabel.Text = "label1";
            this._statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OperationResultPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._statusLabel);
            this.Name = "OperationResultPage";
            this.Size = new System.Drawing.Size(604, 150);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// The _status label.
        /// </summary>
        private System.Windows.Forms.Label _statusLabel;
    }
}
