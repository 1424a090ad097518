namespace Setup.Dialogs
{
	partial class HelpDialog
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpDialog));
			this.HelpTextBox = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// HelpTextBox
			// 
			this.HelpTextBox.BackColor = System.Drawing.SystemColors.Menu;
			this.HelpTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.HelpTextBox, "HelpTextBox");
			this.HelpTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
			this.HelpTextBox.Name = "HelpTextBox";
			this.HelpTextBox.ReadOnly = true;
			this.HelpTextBox.Font = new System.Drawing.Font("Courier New", 9F);
			// 
			// HelpDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.HelpTextBox);
			this.Name = "HelpDialog";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.HelpDialog_FormClosed);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.RichTextBox HelpTextBox;
	}
}
