namespace DRAREREX.Application.BackupTool.Pages
{
    partial class BackupPage
    {
        /// <summary> 
        /// Required designerv variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this._labelFolder = new System.Windows.Forms.Label();
            this._textFolder = new System.Windows.Forms.TextBox();
            this._buttonBrowse = new System.Windows.Forms.Button();
            this._labelServers = new System.Windows.Forms.Label();
            this._checkedListBox = new System.Windows.Forms.CheckedListBox();
            this._buttonCheckAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _labelFolder
            // 
            this._labelFolder.AutoSize = true;
            this._labelFolder.Location = new System.Drawing.Point(118, 9);
            this._labelFolder.Name = "_labelFolder";
            this._labelFolder.Size = new System.Drawing.Size(72, 13);
            this._labelFolder.TabIndex = 0;
            this._labelFolder.Text = "Choose folder";
            // 
            // _textFolder
            // 
            this._textFolder.Location = new System.Drawing.Point(119, 26);
            this._textFolder.Name = "_textFolder";
            this._textFolder.Size = new System.Drawing.Size(287, 20);
            this._textFolder.TabIndex = 1;
            // 
            // _buttonBrowse
            // 
            this._buttonBrowse.Location = new System.Drawing.Point(414, 24);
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
            this._labelServers.Location = new System.Drawing.Point(118, 62);
            this._labelServers.Name = "_labelServers";
            this._labelServers.Size = new System.Drawing.Size(72, 13);
            this._labelServers.TabIndex = 3;
            this._labelServers.Text = "Choose folder";
            // 
            // _checkedListBox
            // 
            this._checkedListBox.FormattingEnabled = true;
            this._checkedListBox.Location = new System.Drawing.Point(119, 83);
            this._checkedListBox.Name = "_checkedListBox";
            this._checkedListBox.Size = new System.Drawing.Size(375, 109);
            this._checkedListBox.TabIndex = 4;
            this._checkedListBox.CheckOnClick = true;
            // 
            // _buttonCheckAll
            // 
            this._buttonCheckAll.Location = new System.Drawing.Point(414, 55);
            this._buttonCheckAll.Name = "_buttonCheckAll";
            this._buttonCheckAll.Size = new System.Drawing.Size(80, 23);
            this._buttonCheckAll.TabIndex = 5;
            this._buttonCheckAll.Text = "Check all";
            this._buttonCheckAll.UseVisualStyleBackColor = true;
            this._buttonCheckAll.Click += new System.EventHandler(this._buttonCheckAll_Click);
            // 
            // BackupPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._buttonCheckAll);
            this.Controls.Add(this._checkedListBox);
            this.Controls.Add(this._labelServers);
            this.Controls.Add(this._buttonBrowse);
            this.Controls.Add(this._textFolder);
            this.Controls.Add(this._labelFolder);
            this.Name = "BackupPage";
            this.Size = new System.Drawing.Size(611, 228);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _labelFolder;
        private System.Windows.Forms.TextBox _textFolder;
        private System.Windows.Forms.Button _buttonBrowse;
        private System.Windows.Forms.Label _labelServers;
        private System.Windows.Forms.CheckedListBox _checkedListBox;
        private System.Windows.Forms.Button _buttonCheckAll;
    }
}
