namespace ConfiguratorInterface
{
    partial class SerialPortConfigurator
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.portName = new System.Windows.Forms.ComboBox();
            this.dtrEnable = new System.Windows.Forms.CheckBox();
            this.rtsEnable = new System.Windows.Forms.CheckBox();
            this.handshake = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.parity = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.stopBits = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.dataBits = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.baudeRate = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.portName);
            this.groupBox1.Controls.Add(this.dtrEnable);
            this.groupBox1.Controls.Add(this.rtsEnable);
            this.groupBox1.Controls.Add(this.handshake);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.parity);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.stopBits);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.dataBits);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.baudeRate);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(1, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(331, 129);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Serial port";
            // 
            // portName
            // 
            this.portName.FormattingEnabled = true;
            this.portName.Location = new System.Drawing.Point(63, 20);
            this.portName.Name = "portName";
            this.portName.Size = new System.Drawing.Size(62, 21);
            this.portName.TabIndex = 14;
            this.portName.DropDown += new System.EventHandler(this.portName_DropDown);
            this.portName.TextChanged += new System.EventHandler(this.OnChange);
            // 
            // dtrEnable
            // 
            this.dtrEnable.AutoSize = true;
            this.dtrEnable.Location = new System.Drawing.Point(63, 104);
            this.dtrEnable.Name = "dtrEnable";
            this.dtrEnable.Size = new System.Drawing.Size(49, 17);
            this.dtrEnable.TabIndex = 13;
            this.dtrEnable.Text = "DTR";
            this.dtrEnable.UseVisualStyleBackColor = true;
            this.dtrEnable.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // rtsEnable
            // 
            this.rtsEnable.AutoSize = true;
            this.rtsEnable.Location = new System.Drawing.Point(189, 105);
            this.rtsEnable.Name = "rtsEnable";
            this.rtsEnable.Size = new System.Drawing.Size(48, 17);
            this.rtsEnable.TabIndex = 12;
            this.rtsEnable.Text = "RTS";
            this.rtsEnable.UseVisualStyleBackColor = true;
            this.rtsEnable.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // handshake
            // 
            this.handshake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.handshake.FormattingEnabled = true;
            this.handshake.Items.AddRange(new object[] {
            "None",
            "Xon/Xoff",
            "Hardware",
            "Both"});
            this.handshake.Location = new System.Drawing.Point(240, 77);
            this.handshake.Name = "handshake";
            this.handshake.Size = new System.Drawing.Size(78, 21);
            this.handshake.TabIndex = 11;
            this.handshake.TextChanged += new System.EventHandler(this.handshake_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(202, 80);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(32, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Flow:";
            // 
            // parity
            // 
            this.parity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.parity.FormattingEnabled = true;
            this.parity.Items.AddRange(new object[] {
            "None",
            "Even",
            "Odd",
            "Mark",
            "Space"});
            this.parity.Location = new System.Drawing.Point(61, 77);
            this.parity.Name = "parity";
            this.parity.Size = new System.Drawing.Size(64, 21);
            this.parity.TabIndex = 9;
            this.parity.TextChanged += new System.EventHandler(this.OnChange);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 80);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(36, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Parity:";
            // 
            // stopBits
            // 
            this.stopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stopBits.FormattingEnabled = true;
            this.stopBits.Items.AddRange(new object[] {
            "1",
            "1,5",
            "2"});
            this.stopBits.Location = new System.Drawing.Point(240, 47);
            this.stopBits.Name = "stopBits";
            this.stopBits.Size = new System.Drawing.Size(78, 21);
            this.stopBits.TabIndex = 7;
            this.stopBits.TextChanged += new System.EventHandler(this.OnChange);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(183, 50);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(51, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Stop bits:";
            // 
            // dataBits
            // 
            this.dataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataBits.FormattingEnabled = true;
            this.dataBits.Items.AddRange(new object[] {
            "5",
            "6",
            "7",
            "8"});
            this.dataBits.Location = new System.Drawing.Point(63, 47);
            this.dataBits.Name = "dataBits";
            this.dataBits.Size = new System.Drawing.Size(62, 21);
            this.dataBits.TabIndex = 5;
            this.dataBits.TextChanged += new System.EventHandler(this.OnChange);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 50);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Data bits:";
            // 
            // baudeRate
            // 
            this.baudeRate.FormattingEnabled = true;
            this.baudeRate.Items.AddRange(new object[] {
            "300",
            "1200",
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200",
            "230400",
            "460800",
            "921600"});
            this.baudeRate.Location = new System.Drawing.Point(240, 20);
            this.baudeRate.Name = "baudeRate";
            this.baudeRate.Size = new System.Drawing.Size(78, 21);
            this.baudeRate.TabIndex = 3;
            this.baudeRate.Text = "9600";
            this.baudeRate.TextChanged += new System.EventHandler(this.OnChange);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(172, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Baude rate:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Port:";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(131, 20);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(31, 21);
            this.button1.TabIndex = 15;
            this.button1.Text = "R";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // SerialPortConfigurator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "SerialPortConfigurator";
            this.Size = new System.Drawing.Size(335, 131);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox handshake;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox parity;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox stopBits;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox dataBits;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox baudeRate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox dtrEnable;
        private System.Windows.Forms.CheckBox rtsEnable;
        private System.Windows.Forms.ComboBox portName;
        private System.Windows.Forms.Button button1;
    }
}
