namespace DRAREREX.Application.BackupTool.Pages
{
	partial class RevertPage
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this._listRevisions = new System.Windows.Forms.ListBox();
			this._labelRevisions = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _listRevisions
			// 
			this._listRevisions.FormattingEnabled = true;
			this._listRevisions.HorizontalScrollbar = true;
			this._listRevisions.Location = new System.Drawing.Point(14, 29);
			this._listRevisions.Name = "_listRevisions";
			this._listRevisions.Size = new System.Drawing.Size(582, 160);
			this._listRevisions.TabIndex = 4;
			// 
			// _labelRevisions
			// 
			this._labelRevisions.AutoSize = true;
			this._labelRevisions.Location = new System.Drawing.Point(13, 9);
			this._labelRevisions.Name = "_labelRevisions";
			this._labelRevisions.Size = new System.Drawing.Size(82, 13);
			this._labelRevisions.TabIndex = 6;
			this._labelRevisions.Text = "Choose revision";
			// 
			// RevertPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._listRevisions);
			this.Controls.Add(this._labelRevisions);
			this.Name = "RevertPage";
			this.Size = new System.Drawing.Size(611, 228);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ListBox _listRevisions;
		private System.Windows.Forms.Label _labelRevisions;
	}
}
