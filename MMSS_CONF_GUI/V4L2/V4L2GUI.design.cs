/*
 * Lays out the panel's controls and wires their change events to the handlers in V4L2GUI. The MUX
 * channel box takes 1 to 16 and starts disabled until Need UMUX is checked.
 */
using System.Windows.Forms;

namespace MMSS_CONF_GUI.V4L2
{
    partial class V4L2GUI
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
            // Only the designer container is disposed here; the child controls are disposed
            // through the base class.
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
            this.label1 = new System.Windows.Forms.Label();
            this.m_cbDevice = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_cbInput = new System.Windows.Forms.ComboBox();
            this.m_sbMuxChannel = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.m_chbNeedUmux = new System.Windows.Forms.CheckBox();
            this.m_videoControl = new Grabber_GUI.VideoControl();
            this.label3 = new System.Windows.Forms.Label();
            this.m_cbAccessMethod = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_sbMuxChannel)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Device:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // m_cbDevice
            // 
            this.m_cbDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbDevice.FormattingEnabled = true;
            this.m_cbDevice.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_cbDevice.Location = new System.Drawing.Point(52, 3);
            this.m_cbDevice.Name = "m_cbDevice";
            this.m_cbDevice.Size = new System.Drawing.Size(272, 21);
            this.m_cbDevice.TabIndex = 2;
            this.m_cbDevice.SelectedIndexChanged += new System.EventHandler(this.m_cbDevices_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Input:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // m_cbInput
            // 
            this.m_cbInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbInput.FormattingEnabled = true;
            this.m_cbInput.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_cbInput.Location = new System.Drawing.Point(52, 30);
            this.m_cbInput.Name = "m_cbInput";
            this.m_cbInput.Size = new System.Drawing.Size(272, 21);
            this.m_cbInput.TabIndex = 4;
            this.m_cbInput.SelectedIndexChanged += new System.EventHandler(this.m_cbInput_SelectedIndexChanged);
            // 
            // m_sbMuxChannel
            // 
            this.m_sbMuxChannel.Enabled = false;
            this.m_sbMuxChannel.Location = new System.Drawing.Point(182, 61);
            this.m_sbMuxChannel.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.m_sbMuxChannel.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_sbMuxChannel.Name = "m_sbMuxChannel";
            this.m_sbMuxChannel.Size = new System.Drawing.Size(142, 20);
            this.m_sbMuxChannel.TabIndex = 12;
            this.m_sbMuxChannel.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(101, 65);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(75, 13);
            this.label9.TabIndex = 11;
            this.label9.Text = "MUX channel:";
            // 
            // m_chbNeedUmux
            // 
            this.m_chbNeedUmux.AutoSize = true;
            this.m_chbNeedUmux.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_chbNeedUmux.Location = new System.Drawing.Point(8, 64);
            this.m_chbNeedUmux.Name = "m_chbNeedUmux";
            this.m_chbNeedUmux.Size = new System.Drawing.Size(87, 17);
            this.m_chbNeedUmux.TabIndex = 13;
            this.m_chbNeedUmux.Text = "Need UMUX";
            this.m_chbNeedUmux.UseVisualStyleBackColor = true;
            this.m_chbNeedUmux.CheckedChanged += new System.EventHandler(this.m_chbNeedUmux_CheckedChanged);
            // 
            // m_videoControl
            // 
            this.m_videoControl.AutoSize = true;
            this.m_videoControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_videoControl.Location = new System.Drawing.Point(8, 114);
            this.m_videoControl.Name = "m_videoControl";
            this.m_videoControl.Size = new System.Drawing.Size(324, 110);
            this.m_videoControl.TabIndex = 14;
            this.m_videoControl.ConfigChanged += new System.EventHandler(this.m_videoControl_ConfigChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 90);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(84, 13);
            this.label3.TabIndex = 15;
            this.label3.Text = "Access Method:";
            // 
            // m_cbAccessMethod
            // 
            this.m_cbAccessMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbAccessMethod.FormattingEnabled = true;
            this.m_cbAccessMethod.Items.AddRange(new object[] {
            "MMAP",
            "USERPTR"});
            this.m_cbAccessMethod.Location = new System.Drawing.Point(95, 87);
            this.m_cbAccessMethod.Name = "m_cbAccessMethod";
            this.m_cbAccessMethod.Size = new System.Drawing.Size(229, 21);
            this.m_cbAccessMethod.TabIndex = 16;
            this.m_cbAccessMethod.SelectedIndexChanged += new System.EventHandler(this.m_cbAccessMethod_SelectedIndexChanged);
            // 
            // V4L2GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cbAccessMethod);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_videoControl);
            this.Controls.Add(this.m_chbNeedUmux);
            this.Controls.Add(this.m_sbMuxChannel);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.m_cbInput);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_cbDevice);
            this.Controls.Add(this.label1);
            this.Name = "V4L2GUI";
            this.Size = new System.Drawing.Size(352, 240);
            ((System.ComponentModel.ISupportInitialize)(this.m_sbMuxChannel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label label1;
        private ComboBox m_cbDevice;
        private Label label2;
        private ComboBox m_cbInput;
        private NumericUpDown m_sbMuxChannel;
        private Label label9;
        private CheckBox m_chbNeedUmux;
        private Grabber_GUI.VideoControl m_videoControl;
        private Label label3;
        /// <summary>
        /// The item order MMAP, USERPTR matters, because the selected index is stored directly as
        /// eMethod.
        /// </summary>
        private ComboBox m_cbAccessMethod;
    }
}
