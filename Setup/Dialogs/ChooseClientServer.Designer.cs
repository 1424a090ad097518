namespace Setup.Dialogs
{
	partial class ChooseClientServer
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseClientServer));
			this.TitleText = new System.Windows.Forms.Label();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.NextBtn = new System.Windows.Forms.Button();
			this.TitleDescriptionText = new System.Windows.Forms.Label();
			this.TypeDescriptionLabel = new System.Windows.Forms.Label();
			this.ServerRBtn = new System.Windows.Forms.RadioButton();
			this.ClientRBtn = new System.Windows.Forms.RadioButton();
			this.isDebugLoggingCheck = new System.Windows.Forms.CheckBox();
			this.groupBoxSetupTypes = new System.Windows.Forms.GroupBox();
			this.RaftRBtn = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBoxSetupTypes.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// TitleText
			// 
			resources.ApplyResources(this.TitleText, "TitleText");
			this.TitleText.BackColor = System.Drawing.Color.Transparent;
			this.TitleText.Name = "TitleText";
			// 
			// CancelBtn
			// 
			resources.ApplyResources(this.CancelBtn, "CancelBtn");
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// NextBtn
			// 
			resources.ApplyResources(this.NextBtn, "NextBtn");
			this.NextBtn.Name = "NextBtn";
			this.NextBtn.UseVisualStyleBackColor = true;
			this.NextBtn.Click += new System.EventHandler(this.NextBtn_Click);
			// 
			// TitleDescriptionText
			// 
			this.TitleDescriptionText.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.TitleDescriptionText, "TitleDescriptionText");
			this.TitleDescriptionText.Name = "TitleDescriptionText";
			// 
			// TypeDescriptionLabel
			// 
			this.TypeDescriptionLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.TypeDescriptionLabel, "TypeDescriptionLabel");
			this.TypeDescriptionLabel.Name = "TypeDescriptionLabel";
			// 
			// ServerRBtn
			// 
			resources.ApplyResources(this.ServerRBtn, "ServerRBtn");
			this.ServerRBtn.Checked = true;
			this.ServerRBtn.Name = "ServerRBtn";
			this.ServerRBtn.TabStop = true;
			this.ServerRBtn.UseVisualStyleBackColor = true;
			this.ServerRBtn.CheckedChanged += new System.EventHandler(this.ServerRBtn_CheckedChanged);
			// 
			// ClientRBtn
			// 
			resources.ApplyResources(this.ClientRBtn, "ClientRBtn");
			this.ClientRBtn.Name = "ClientRBtn";
			this.ClientRBtn.UseVisualStyleBackColor = true;
			this.ClientRBtn.CheckedChanged += new System.EventHandler(this.ClientRBtn_CheckedChanged);
			// 
			// isDebugLoggingCheck
			// 
			resources.ApplyResources(this.isDebugLoggingCheck, "isDebugLoggingCheck");
			this.isDebugLoggingCheck.Name = "isDebugLoggingCheck";
			this.isDebugLoggingCheck.UseVisualStyleBackColor = true;
			this.isDebugLoggingCheck.CheckedChanged += new System.EventHandler(this.isDebugLoggingCheck_CheckedChanged);
			// 
			// groupBoxSetupTypes
			// 
			this.groupBoxSetupTypes.Controls.Add(this.RaftRBtn);
			this.groupBoxSetupTypes.Controls.Add(this.ClientRBtn);
			this.groupBoxSetupTypes.Controls.Add(this.ServerRBtn);
			resources.ApplyResources(this.groupBoxSetupTypes, "groupBoxSetupTypes");
			this.groupBoxSetupTypes.Name = "groupBoxSetupTypes";
			this.groupBoxSetupTypes.TabStop = false;
			// 
			// RaftRBtn
			// 
			resources.ApplyResources(this.RaftRBtn, "RaftRBtn");
			this.RaftRBtn.Name = "RaftRBtn";
			this.RaftRBtn.TabStop = true;
			this.RaftRBtn.UseVisualStyleBackColor = true;
			this.RaftRBtn.CheckedChanged += new System.EventHandler(this.RaftRBtn_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.TitleDescriptionText);
			this.panel1.Controls.Add(this.TitleText);
			this.panel1.Name = "panel1";
			// 
			// ChooseClientServer
			// 
			this.AcceptButton = this.NextBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.groupBoxSetupTypes);
			this.Controls.Add(this.isDebugLoggingCheck);
			this.Controls.Add(this.TypeDescriptionLabel);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.NextBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseClientServer";
			this.Activated += new System.EventHandler(this.ChooseClientServer_Activated);
			this.Load += new System.EventHandler(this.ChooseClientServer_Load);
			this.groupBoxSetupTypes.ResumeLayout(false);
			this.groupBoxSetupTypes.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Label TitleText;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button NextBtn;
		private System.Windows.Forms.Label TitleDescriptionText;
		private System.Windows.Forms.Label TypeDescriptionLabel;
		private System.Windows.Forms.RadioButton ServerRBtn;
		private System.Windows.Forms.RadioButton ClientRBtn;
		private System.Windows.Forms.CheckBox isDebugLoggingCheck;
		private System.Windows.Forms.GroupBox groupBoxSetupTypes;
		private System.Windows.Forms.RadioButton RaftRBtn;
		private System.Windows.Forms.Panel panel1;
	}
}
