namespace DRAREREX.Application.BackupTool.Pages
{
	partial class RestorePage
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
			this._labelFolder = new System.Windows.Forms.Label();
			this._textFolder = new System.Windows.Forms.TextBox();
			this._buttonBrowse = new System.Windows.Forms.Button();
			this._labelServers = new System.Windows.Forms.Label();
			this._listFiles = new System.Windows.Forms.ListBox();
			this._listServers = new System.Windows.Forms.CheckedListBox();
			this._labelFiles = new System.Windows.Forms.Label();
			this._buttonCheckAll = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _labelFolder
			// 
			this._labelFolder.AutoSize = true;
			this._labelFolder.Location = new System.Drawing.Point(13, 9);
			this._labelFolder.Name = "_labelFolder";
			this._labelFolder.Size = new System.Drawing.Size(72, 13);
			this._labelFolder.TabIndex = 0;
			this._labelFolder.Text = "Choose folder";
			// 
			// _textFolder
			// 
			this._textFolder.Location = new System.Drawing.Point(14, 26);
			this._textFolder.Name = "_textFolder";
			this._textFolder.Size = new System.Drawing.Size(496, 20);
			this._textFolder.TabIndex = 1;
			// 
			// _buttonBrowse
			// 
			this._buttonBrowse.Location = new System.Drawing.Point(516, 24);
			this._buttonBrowse.Name = "_buttonBrowse";
			this._buttonBrowse.Size = new System.Drawing.Size(80, 23);
			this._buttonBrowse.TabIndex = 2;
			this._buttonBrowse.Text = "Browse...";
			this._buttonBrowse.UseVisualStyleBackColor = true;
			this._buttonBrowse.Click += new System.EventHandler(this._buttonBrowse_Click);
			// 
			// _labelServers
			// 
			this._labelServers.AutoSize = true;
			this._labelServers.Location = new System.Drawing.Point(307, 62);
			this._labelServers.Name = "_labelServers";
			this._labelServers.Size = new System.Drawing.Size(80, 13);
			this._labelServers.TabIndex = 3;
			this._labelServers.Text = "Choose servers";
			// 
			// _listFiles
			// 
			this._listFiles.FormattingEnabled = true;
			this._listFiles.Location = new System.Drawing.Point(14, 83);
			this._listFiles.Name = "_listFiles";
			this._listFiles.Size = new System.Drawing.Size(287, 109);
			this._listFiles.TabIndex = 4;
			// 
			// _listServers
			// 
			this._listServers.FormattingEnabled = true;
			this._listServers.Location = new System.Drawing.Point(309, 83);
			this._listServers.Name = "_listServers";
			this._listServers.Size = new System.Drawing.Size(287, 109);
			this._listServers.TabIndex = 5;
			this._listServers.CheckOnClick = true;
			// 
			// _labelFiles
			// 
			this._labelFiles.AutoSize = true;
			this._labelFiles.Location = new System.Drawing.Point(13, 62);
			this._labelFiles.Name = "_labelFiles";
			this._labelFiles.Size = new System.Drawing.Size(59, 13);
			this._labelFiles.TabIndex = 6;
			this._labelFiles.Text = "Choose file";
			// 
			// _buttonCheckAll
			// 
			this._buttonCheckAll.Location = new System.Drawing.Point(516, 52);
			this._buttonCheckAll.Name = "_buttonCheckAll";
			this._buttonCheckAll.Size = new System.Drawing.Size(80, 23);
			this._buttonCheckAll.TabIndex = 7;
			this._buttonCheckAll.Text = "Check all";
			this._buttonCheckAll.UseVisualStyleBackColor = true;
			this._buttonCheckAll.Click += new System.EventHandler(this._buttonCheckAll_Click);
			// 
			// RestorePage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._buttonCheckAll);
			this.Controls.Add(this._listServers);
			this.Controls.Add(this._listFiles);
			this.Controls.Add(this._buttonBrowse);
			this.Controls.Add(this._textFolder);
			this.Controls.Add(this._labelFolder);
			this.Controls.Add(this._labelFiles);
			this.Controls.Add(this._labelServers);
			this.Name = "RestorePage";
			this.Size = new System.Drawing.Size(611, 228);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label _labelFolder;
		private System.Windows.Forms.TextBox _textFolder;
		private System.Windows.Forms.Button _buttonBrowse;
		private System.Windows.Forms.Label _labelServers;
		private System.Windows.Forms.ListBox _listFiles;
		private System.Windows.Forms.CheckedListBox _listServers;
		private System.Windows.Forms.Label _labelFiles;
		private System.Windows.Forms.Button _buttonCheckAll;
	}
}
