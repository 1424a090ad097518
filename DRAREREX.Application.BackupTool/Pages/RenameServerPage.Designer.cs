namespace DRAREREX.Application.BackupTool.Pages
{
	partial class RenameServerPage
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
			this._domainNameTextBox = new System.Windows.Forms.TextBox();
			this._domainNameLabel = new System.Windows.Forms.Label();
			this._errorTextBox = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _domainNameTextBox
			// 
			this._domainNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._domainNameTextBox.Location = new System.Drawing.Point(149, 55);
			this._domainNameTextBox.Name = "_domainNameTextBox";
			this._domainNameTextBox.Size = new System.Drawing.Size(347, 20);
			this._domainNameTextBox.TabIndex = 0;
			// 
			// _domainNameLabel
			// 
			this._domainNameLabel.AutoSize = true;
			this._domainNameLabel.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(8.25F, null, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
			this._domainNameLabel.Location = new System.Drawing.Point(147, 32);
			this._domainNameLabel.Name = "_domainNameLabel";
			this._domainNameLabel.Size = new System.Drawing.Size(101, 13);
			this._domainNameLabel.TabIndex = 1;
			this._domainNameLabel.Text = "Enter domain name:";
			// 
			// _errorTextBox
			// 
			this._errorTextBox.AutoSize = true;
			this._errorTextBox.ForeColor = System.Drawing.Color.Red;
			this._errorTextBox.Location = new System.Drawing.Point(147, 78);
			this._errorTextBox.Name = "_errorTextBox";
			this._errorTextBox.Size = new System.Drawing.Size(34, 13);
			this._errorTextBox.TabIndex = 2;
			this._errorTextBox.Text = "[error]";
			// 
			// RenameServerPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._errorTextBox);
			this.Controls.Add(this._domainNameLabel);
			this.Controls.Add(this._domainNameTextBox);
			this.Name = "RenameDomainPage";
			this.Size = new System.Drawing.Size(623, 136);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TextBox _domainNameTextBox;
		private System.Windows.Forms.Label _domainNameLabel;
		private System.Windows.Forms.Label _errorTextBox;
	}
}
