namespace DRAREREX.Application.LicenseTool.Pages
{
  partial class LicenseKeyDeletePage
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this._dragPictureBox)).BeginInit();
      this.SuspendLayout();
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Name = "LicenseKeyDeletePage";
      this.Size = new System.Drawing.Size(623, 224);
      ((System.ComponentModel.ISupportInitialize)(this._dragPictureBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
