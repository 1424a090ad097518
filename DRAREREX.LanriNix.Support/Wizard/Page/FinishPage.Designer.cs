namespace DRAREREX.LanriNix.Support.Wizard.Page
{
	partial class FinishPage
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
			this._descriptionLabel = new System.Windows.Forms.Label();
			this._headerLabel = new System.Windows.Forms.Label();
			this._showArchiveFolderButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _descriptionLabel
			// 
			this._descriptionLabel.Location = new System.Drawing.Point(7, 54);
			this._descriptionLabel.Name = "_descriptionLabel";
			this._descriptionLabel.Size = new System.Drawing.Size(445, 50);
			this._descriptionLabel.TabIndex = 0;
			this._descriptionLabel.Text = "[desc]";
			// 
			// _headerLabel
			// 
			this._headerLabel.AutoSize = true;
			this._headerLabel.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(11.9F, ((DRAREREX.Framework.UI.Utility.Theme.ThemeFontRatio)(null)), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
			this._headerLabel.Location = new System.Drawing.Point(6, 19);
			this._headerLabel.Name = "_headerLabel";
			this._headerLabel.Size = new System.Drawing.Size(294, 24);
			this._headerLabel.TabIndex = 1;
			this._headerLabel.Text = "[System info collected:]";
			// 
			// _showArchiveFolderButton
			// 
			this._showArchiveFolderButton.Location = new System.Drawing.Point(10, 107);
			this._showArchiveFolderButton.Name = "_showArchiveFolderButton";
			this._showArchiveFolderButton.Size = new System.Drawing.Size(198, 23);
			this._showArchiveFolderButton.TabIndex = 2;
			this._showArchiveFolderButton.Text = "[Show]";
			this._showArchiveFolderButton.UseVisualStyleBackColor = true;
			this._showArchiveFolderButton.Click += new System.EventHandler(this.showArchiveFolder_Click);
			// 
			// FinishPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._showArchiveFolderButton);
			this.Controls.Add(this._headerLabel);
			this.Controls.Add(this._descriptionLabel);
			this.Name = "FinishPage";
			this.Size = new System.Drawing.Size(460, 399);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label _descriptionLabel;
		private System.Windows.Forms.Label _headerLabel;
		private System.Windows.Forms.Button _showArchiveFolderButton;
	}
}
