namespace EventTools
{
    partial class TypeListEditor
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
            this.saveInput = new System.Windows.Forms.Button();
            this.loadInput = new System.Windows.Forms.Button();
            this.openTypeDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveTypeDialog = new System.Windows.Forms.SaveFileDialog();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // saveInput
            // 
            this.saveInput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.saveInput.Location = new System.Drawing.Point(233, 3);
            this.saveInput.Name = "saveInput";
            this.saveInput.Size = new System.Drawing.Size(75, 23);
            this.saveInput.TabIndex = 7;
            this.saveInput.Text = "Save...";
            this.saveInput.UseVisualStyleBackColor = true;
            this.saveInput.Click += new System.EventHandler(this.saveInput_Click);
            // 
            // loadInput
            // 
            this.loadInput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.loadInput.Location = new System.Drawing.Point(152, 3);
            this.loadInput.Name = "loadInput";
            this.loadInput.Size = new System.Drawing.Size(75, 23);
            this.loadInput.TabIndex = 6;
            this.loadInput.Text = "Load...";
            this.loadInput.UseVisualStyleBackColor = true;
            this.loadInput.Click += new System.EventHandler(this.loadInput_Click);
            // 
            // openTypeDialog
            // 
            this.openTypeDialog.DefaultExt = "types";
            this.openTypeDialog.Filter = "Serialized type codes (*.types)|*.types|XML files (*.xml)|*.xml|All files (*.*)|*.*";
            this.openTypeDialog.Title = "Load serialized event types";
            // 
            // saveTypeDialog
            // 
            this.saveTypeDialog.DefaultExt = "types";
            this.saveTypeDialog.FileName = "typelist";
            this.saveTypeDialog.Filter = "Serialized type codes (*.types)|*.types|XML files (*.xml)|*.xml|All files (*.*)|*.*";
            this.saveTypeDialog.Title = "Save serialized event types";
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new System.Drawing.Point(3, 30);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(305, 169);
            this.checkedListBox1.TabIndex = 9;
            this.checkedListBox1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(6, 7);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(114, 17);
            this.checkBox1.TabIndex = 10;
            this.checkBox1.Text = "Select/unselect all";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // TypeListEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.saveInput);
            this.Controls.Add(this.loadInput);
            this.Name = "TypeListEditor";
            this.Size = new System.Drawing.Size(312, 208);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button saveInput;
        private System.Windows.Forms.Button loadInput;
        private System.Windows.Forms.OpenFileDialog openTypeDialog;
        private System.Windows.Forms.SaveFileDialog saveTypeDialog;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.CheckBox checkBox1;
    }
}
