namespace DRAREREX.Application.BackupTool.Pages
{
	partial class ChooseModePage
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
			this.components = new System.ComponentModel.Container();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this._labelActivationGuide = new System.Windows.Forms.LinkLabel();
			this._revertButton = new System.Windows.Forms.RadioButton();
			this._revertShdButton = new System.Windows.Forms.RadioButton();
			this._backupButton = new System.Windows.Forms.RadioButton();
			this._restoreButton = new System.Windows.Forms.RadioButton();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this._renameButton = new System.Windows.Forms.RadioButton();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _labelActivationGuide
			// 
			this._labelActivationGuide.Location = new System.Drawing.Point(3, 95);
			this._labelActivationGuide.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
			this._labelActivationGuide.Name = "_labelActivationGuide";
			this._labelActivationGuide.Size = new System.Drawing.Size(447, 17);
			this._labelActivationGuide.TabIndex = 3;
			this._labelActivationGuide.TabStop = true;
			this._labelActivationGuide.Text = "Backup and restore guide";
			this._labelActivationGuide.Visible = false;
			this._labelActivationGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelActivationGuide_LinkClicked);
			// 
			// _revertButton
			// 
			this._revertButton.Checked = true;
			this._revertButton.Location = new System.Drawing.Point(0, 0);
			this._revertButton.Margin = new System.Windows.Forms.Padding(0);
			this._revertButton.Name = "_revertButton";
			this._revertButton.Size = new System.Drawing.Size(277, 30);
			this._revertButton.TabIndex = 4;
			this._revertButton.TabStop = true;
			this._revertButton.Text = "Revert";
			this._revertButton.UseVisualStyleBackColor = true;
			this._revertButton.Click += new System.EventHandler(this.revertButton_Click);
			// 
			// _revertShdButton
			// 
			this._revertShdButton.Location = new System.Drawing.Point(0, 30);
			this._revertShdButton.Margin = new System.Windows.Forms.Padding(0);
			this._revertShdButton.Name = "_revertShdButton";
			this._revertShdButton.Size = new System.Drawing.Size(277, 30);
			this._revertShdButton.TabIndex = 5;
			this._revertShdButton.TabStop = true;
			this._revertShdButton.Text = "Revert";
			this._revertShdButton.UseVisualStyleBackColor = true;
			this._revertShdButton.Click += new System.EventHandler(this.revertShdButton_Click);
			// 
			// _backupButton
			// 
			this._backupButton.Location = new System.Drawing.Point(0, 60);
			this._backupButton.Margin = new System.Windows.Forms.Padding(0);
			this._backupButton.Name = "_backupButton";
			this._backupButton.Size = new System.Drawing.Size(277, 30);
			this._backupButton.TabIndex = 6;
			this._backupButton.TabStop = true;
			this._backupButton.Text = "Backup";
			this._backupButton.UseVisualStyleBackColor = true;
			this._backupButton.Click += new System.EventHandler(this.backupButton_Click);
			// 
			// _restoreButton
			// 
			this._restoreButton.Location = new System.Drawing.Point(0, 90);
			this._restoreButton.Margin = new System.Windows.Forms.Padding(0);
			this._restoreButton.Name = "_restoreButton";
			this._restoreButton.Size = new System.Drawing.Size(332, 30);
			this._restoreButton.TabIndex = 7;
			this._restoreButton.Text = "Restore";
			this._restoreButton.UseVisualStyleBackColor = true;
			this._restoreButton.Click += new System.EventHandler(this.restoreButton_Click);
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this._revertButton);
			this.flowLayoutPanel1.Controls.Add(this._revertShdButton);
			this.flowLayoutPanel1.Controls.Add(this._backupButton);
			this.flowLayoutPanel1.Controls.Add(this._restoreButton);
			this.flowLayoutPanel1.Controls.Add(this._renameButton);
			this.flowLayoutPanel1.Controls.Add(this._labelActivationGuide);
			this.flowLayoutPanel1.Location = new System.Drawing.Point(160, 12);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(256, 212);
			this.flowLayoutPanel1.TabIndex = 9;
			// 
			// _renameButton
			// 
			this._renameButton.Location = new System.Drawing.Point(0, 120);
			this._renameButton.Margin = new System.Windows.Forms.Padding(0);
			this._renameButton.Name = "_renameButton";
			this._renameButton.Size = new System.Drawing.Size(332, 30);
			this._renameButton.TabIndex = 8;
			this._renameButton.Text = "Rename";
			this._renameButton.UseVisualStyleBackColor = true;
			this._renameButton.Click += new System.EventHandler(this.renameButton_Click);
			// 
			// ChooseModePage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "ChooseModePage";
			this.Size = new System.Drawing.Size(623, 237);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.ToolTip _toolTip;
		private System.Windows.Forms.LinkLabel _labelActivationGuide;
		private System.Windows.Forms.RadioButton _revertButton;
		private System.Windows.Forms.RadioButton _revertShdButton;
		private System.Windows.Forms.RadioButton _backupButton;
		private System.Windows.Forms.RadioButton _restoreButton;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.RadioButton _renameButton;
	}
}
