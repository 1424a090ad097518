namespace DRAREREX.Application.NTServiceOpts
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this._pictureBox1 = new System.Windows.Forms.PictureBox();
            this._tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._labelMessage = new System.Windows.Forms.Label();
            this._labelNgpIfaceWhitelist = new System.Windows.Forms.Label();
            this._labelNgpPortSpan = new System.Windows.Forms.Label();
            this._labelNgpPortBase = new System.Windows.Forms.Label();
            this._ngpAltAddr = new System.Windows.Forms.TextBox();
            this._ngpPportBase = new System.Windows.Forms.NumericUpDown();
            this._ngpPortSpan = new System.Windows.Forms.NumericUpDown();
            this._ngpIfaceWhitelist = new System.Windows.Forms.TextBox();
            this._labelNgpAltAddr = new System.Windows.Forms.Label();
            this._btnSave = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox1)).BeginInit();
            this._tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ngpPportBase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._ngpPortSpan)).BeginInit();
            this.SuspendLayout();
            // 
            // _pictureBox1
            // 
            this._pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this._pictureBox1.Image = global::DRAREREX.Framework.UI.OEM.Properties.OemResources.WatermarkFormBackground;
            this._pictureBox1.Location = new System.Drawing.Point(1, 0);
            this._pictureBox1.Name = "_pictureBox1";
            this._pictureBox1.Size = new System.Drawing.Size(334, 100);
            this._pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this._pictureBox1.TabIndex = 3;
            this._pictureBox1.TabStop = false;
            // 
            // _tableLayoutPanel1
            // 
            this._tableLayoutPanel1.ColumnCount = 2;
            this._tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this._tableLayoutPanel1.Controls.Add(this._labelMessage, 0, 4);
            this._tableLayoutPanel1.Controls.Add(this._labelNgpIfaceWhitelist, 0, 3);
            this._tableLayoutPanel1.Controls.Add(this._labelNgpPortSpan, 0, 2);
            this._tableLayoutPanel1.Controls.Add(this._labelNgpPortBase, 0, 1);
            this._tableLayoutPanel1.Controls.Add(this._ngpAltAddr, 1, 0);
            this._tableLayoutPanel1.Controls.Add(this._ngpPportBase, 1, 1);
            this._tableLayoutPanel1.Controls.Add(this._ngpPortSpan, 1, 2);
            this._tableLayoutPanel1.Controls.Add(this._ngpIfaceWhitelist, 1, 3);
            this._tableLayoutPanel1.Controls.Add(this._labelNgpAltAddr, 0, 0);
            this._tableLayoutPanel1.Controls.Add(this._btnSave, 1, 4);
            this._tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this._tableLayoutPanel1.Location = new System.Drawing.Point(1, 100);
            this._tableLayoutPanel1.Name = "_tableLayoutPanel1";
            this._tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(5);
            this._tableLayoutPanel1.RowCount = 5;
            this._tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this._tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this._tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this._tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this._tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._tableLayoutPanel1.Size = new System.Drawing.Size(334, 139);
            this._tableLayoutPanel1.TabIndex = 8;
            // 
            // _labelMessage
            // 
            this._labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._labelMessage.AutoSize = true;
            this._labelMessage.Location = new System.Drawing.Point(8, 113);
            this._labelMessage.Name = "_labelMessage";
            this._labelMessage.Size = new System.Drawing.Size(178, 13);
            this._labelMessage.TabIndex = 9;
            // 
            // _labelNgpIfaceWhitelist
            // 
            this._labelNgpIfaceWhitelist.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._labelNgpIfaceWhitelist.AutoSize = true;
            this._labelNgpIfaceWhitelist.Location = new System.Drawing.Point(8, 86);
            this._labelNgpIfaceWhitelist.Name = "_labelNgpIfaceWhitelist";
            this._labelNgpIfaceWhitelist.Size = new System.Drawing.Size(178, 13);
            this._labelNgpIfaceWhitelist.TabIndex = 7;
            this._labelNgpIfaceWhitelist.Text = "_labelNgpIfaceWhitelist";
            // 
            // _labelNgpPortSpan
            // 
            this._labelNgpPortSpan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._labelNgpPortSpan.AutoSize = true;
            this._labelNgpPortSpan.Location = new System.Drawing.Point(8, 61);
            this._labelNgpPortSpan.Name = "_labelNgpPortSpan";
            this._labelNgpPortSpan.Size = new System.Drawing.Size(178, 13);
            this._labelNgpPortSpan.TabIndex = 6;
            this._labelNgpPortSpan.Text = "_labelNgpPortSpan";
            // 
            // _labelNgpPortBase
            // 
            this._labelNgpPortBase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._labelNgpPortBase.AutoSize = true;
            this._labelNgpPortBase.Location = new System.Drawing.Point(8, 36);
            this._labelNgpPortBase.Name = "_labelNgpPortBase";
            this._labelNgpPortBase.Size = new System.Drawing.Size(178, 13);
            this._labelNgpPortBase.TabIndex = 5;
            this._labelNgpPortBase.Text = "_labelNgpPortBase";
            // 
            // _ngpAltAddr
            // 
            this._ngpAltAddr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._ngpAltAddr.Location = new System.Drawing.Point(192, 8);
            this._ngpAltAddr.Name = "_ngpAltAddr";
            this._ngpAltAddr.Size = new System.Drawing.Size(134, 20);
            this._ngpAltAddr.TabIndex = 0;
            // 
            // _ngpPportBase
            // 
            this._ngpPportBase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._ngpPportBase.InterceptArrowKeys = false;
            this._ngpPportBase.Location = new System.Drawing.Point(192, 33);
            this._ngpPportBase.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this._ngpPportBase.Name = "_ngpPportBase";
            this._ngpPportBase.Size = new System.Drawing.Size(134, 20);
            this._ngpPportBase.TabIndex = 1;
            // 
            // _ngpPortSpan
            // 
            this._ngpPortSpan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._ngpPortSpan.InterceptArrowKeys = false;
            this._ngpPortSpan.Location = new System.Drawing.Point(192, 58);
            this._ngpPortSpan.Maximum = new decimal(new int[] {
            65505,
            0,
            0,
            0});
            this._ngpPortSpan.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this._ngpPortSpan.Name = "_ngpPortSpan";
            this._ngpPortSpan.Size = new System.Drawing.Size(134, 20);
            this._ngpPortSpan.TabIndex = 2;
            this._ngpPortSpan.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // _ngpIfaceWhitelist
            // 
            this._ngpIfaceWhitelist.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._ngpIfaceWhitelist.Location = new System.Drawing.Point(192, 83);
            this._ngpIfaceWhitelist.Name = "_ngpIfaceWhitelist";
            this._ngpIfaceWhitelist.Size = new System.Drawing.Size(134, 20);
            this._ngpIfaceWhitelist.TabIndex = 3;
            // 
            // _labelNgpAltAddr
            // 
            this._labelNgpAltAddr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._labelNgpAltAddr.AutoSize = true;
            this._labelNgpAltAddr.Location = new System.Drawing.Point(8, 11);
            this._labelNgpAltAddr.Name = "_labelNgpAltAddr";
            this._labelNgpAltAddr.Size = new System.Drawing.Size(178, 13);
            this._labelNgpAltAddr.TabIndex = 4;
            this._labelNgpAltAddr.Text = "_labelNgpAltAddr";
            // 
            // _btnSave
            // 
            this._btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnSave.Location = new System.Drawing.Point(251, 108);
            this._btnSave.Name = "_btnSave";
            this._btnSave.Size = new System.Drawing.Size(75, 23);
            this._btnSave.TabIndex = 8;
            this._btnSave.Text = "_btnSave";
            this._btnSave.UseVisualStyleBackColor = true;
            this._btnSave.Click += new System.EventHandler(this.btn_save_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(336, 238);
            this.Controls.Add(this._tableLayoutPanel1);
            this.Controls.Add(this._pictureBox1);
            this.Icon = global::DRAREREX.Framework.UI.OEM.Properties.OemResources.WatermarkChecker;
            this.MinimumSize = new System.Drawing.Size(352, 277);
            this.Name = "Form1";
            this.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
            this.Text = "<Watermark>";
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox1)).EndInit();
            this._tableLayoutPanel1.ResumeLayout(false);
            this._tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ngpPportBase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._ngpPortSpan)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox _pictureBox1;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel1;
        private System.Windows.Forms.Label _labelNgpIfaceWhitelist;
        private System.Windows.Forms.Label _labelNgpPortSpan;
        private System.Windows.Forms.Label _labelNgpPortBase;
        private System.Windows.Forms.TextBox _ngpAltAddr;
        private System.Windows.Forms.NumericUpDown _ngpPportBase;
        private System.Windows.Forms.NumericUpDown _ngpPortSpan;
        private System.Windows.Forms.TextBox _ngpIfaceWhitelist;
        private System.Windows.Forms.Label _labelNgpAltAddr;
        private System.Windows.Forms.Button _btnSave;
        private System.Windows.Forms.Label _labelMessage;
    }
}
