namespace DRAREREX.Application.LicenseTool.Pages {
  partial class ActivationModePage {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this._loadActivationKeyButton = new System.Windows.Forms.RadioButton();
      this._requestActivationButton = new System.Windows.Forms.RadioButton();
      this._startActivationButton = new System.Windows.Forms.RadioButton();
      this._enterSerialButton = new System.Windows.Forms.RadioButton();
      this._flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this._upgradeActivationButton = new System.Windows.Forms.RadioButton();
      this._flowLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // _loadActivationKeyButton
      // 
      this._loadActivationKeyButton.Checked = true;
      this._loadActivationKeyButton.Location = new System.Drawing.Point(5, 5);
      this._loadActivationKeyButton.Margin = new System.Windows.Forms.Padding(5);
      this._loadActivationKeyButton.Name = "_loadActivationKeyButton";
      this._loadActivationKeyButton.Size = new System.Drawing.Size(330, 20);
      this._loadActivationKeyButton.TabIndex = 5;
      this._loadActivationKeyButton.TabStop = true;
      this._loadActivationKeyButton.Text = "<ЗАГРУЗИТЬ ЛИЦЕНЗИОННЫЙ ФАЙЛ>";
      this._loadActivationKeyButton.UseVisualStyleBackColor = true;
      this._loadActivationKeyButton.Click += new System.EventHandler(this.loadActivationKeyButton_Click);
      // 
      // _requestActivationButton
      // 
      this._requestActivationButton.Location = new System.Drawing.Point(5, 95);
      this._requestActivationButton.Margin = new System.Windows.Forms.Padding(5);
      this._requestActivationButton.Name = "_requestActivationButton";
      this._requestActivationButton.Size = new System.Drawing.Size(330, 20);
      this._requestActivationButton.TabIndex = 6;
      this._requestActivationButton.Text = "<Запросить>";
      this._requestActivationButton.UseVisualStyleBackColor = true;
      this._requestActivationButton.Click += new System.EventHandler(this.requestActivationButton_Click);
      // 
      // _startActivationButton
      // 
      this._startActivationButton.Location = new System.Drawing.Point(5, 65);
      this._startActivationButton.Margin = new System.Windows.Forms.Padding(5);
      this._startActivationButton.Name = "_startActivationButton";
      this._startActivationButton.Size = new System.Drawing.Size(330, 20);
      this._startActivationButton.TabIndex = 7;
      this._startActivationButton.Text = "<Бесплатная>";
      this._startActivationButton.UseVisualStyleBackColor = true;
      this._startActivationButton.Click += new System.EventHandler(this.startActivationButton_Click);
      // 
      // _enterSerialButton
      // 
      this._enterSerialButton.Location = new System.Drawing.Point(5, 35);
      this._enterSerialButton.Margin = new System.Windows.Forms.Padding(5);
      this._enterSerialButton.Name = "_enterSerialButton";
      this._enterSerialButton.Size = new System.Drawing.Size(330, 20);
      this._enterSerialButton.TabIndex = 8;
      this._enterSerialButton.Text = "<Серийный номер>";
      this._enterSerialButton.UseVisualStyleBackColor = true;
      this._enterSerialButton.Click += new System.EventHandler(this.enterSerialButton_Click);
      // 
      // _flowLayoutPanel
      // 
      this._flowLayoutPanel.BackColor = System.Drawing.Color.Transparent;
      this._flowLayoutPanel.Controls.Add(this._loadActivationKeyButton);
      this._flowLayoutPanel.Controls.Add(this._enterSerialButton);
      this._flowLayoutPanel.Controls.Add(this._startActivationButton);
      this._flowLayoutPanel.Controls.Add(this._requestActivationButton);
      this._flowLayoutPanel.Controls.Add(this._upgradeActivationButton);
      this._flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this._flowLayoutPanel.Location = new System.Drawing.Point(155, 12);
      this._flowLayoutPanel.Name = "_flowLayoutPanel";
      this._flowLayoutPanel.Size = new System.Drawing.Size(354, 168);
      this._flowLayoutPanel.TabIndex = 9;
      // 
      // _upgradeActivationButton
      // 
      this._upgradeActivationButton.Location = new System.Drawing.Point(5, 125);
      this._upgradeActivationButton.Margin = new System.Windows.Forms.Padding(5);
      this._upgradeActivationButton.Name = "_upgradeActivationButton";
      this._upgradeActivationButton.Size = new System.Drawing.Size(330, 20);
      this._upgradeActivationButton.TabIndex = 9;
      this._upgradeActivationButton.Text = "<Обновить>";
      this._upgradeActivationButton.UseVisualStyleBackColor = true;
      this._upgradeActivationButton.Click += new System.EventHandler(this.upgradeActivationButton_Click);
      // 
      // ActivationModePage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this._flowLayoutPanel);
      this.Name = "ActivationModePage";
      this.Size = new System.Drawing.Size(611, 228);
      this._flowLayoutPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.RadioButton _loadActivationKeyButton;
    private System.Windows.Forms.RadioButton _requestActivationButton;
    private System.Windows.Forms.RadioButton _startActivationButton;
    private System.Windows.Forms.RadioButton _enterSerialButton;
    private System.Windows.Forms.FlowLayoutPanel _flowLayoutPanel;
    private System.Windows.Forms.RadioButton _upgradeActivationButton;
  }
}
