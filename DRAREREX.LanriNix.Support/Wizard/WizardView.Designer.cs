using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Framework.UI.OEM.Properties;

namespace DRAREREX.LanriNix.Support.Wizard
{
	partial class WizardView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;
		private Button _cancelButton;
		private Button _nextButton;
		private Button _backButton;
		private Label _bottomLine;
		private Panel _pageContainer;
		private Button _finishButton;
		private Panel _header;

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
            this._cancelButton = new Button();
            this._nextButton = new Button();
            this._backButton = new Button();
            this._bottomLine = new Label();
            this._pageContainer = new Panel();
            this._finishButton = new Button();
            this._header = new Panel();
            SuspendLayout();
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            this._cancelButton.Location = new Point(588, 411);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new Size(92, 23);
            this._cancelButton.TabIndex = 0;
            this._cancelButton.Text = "<Cancel>";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _nextButton
            // 
            this._nextButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            this._nextButton.Location = new Point(475, 411);
            this._nextButton.Name = "_nextButton";
            this._nextButton.Size = new Size(92, 23);
            this._nextButton.TabIndex = 0;
            this._nextButton.Text = "Next";
            this._nextButton.UseVisualStyleBackColor = true;
            // 
            // _backButton
            // 
            this._backButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            this._backButton.Location = new Point(377, 411);
            this._backButton.Name = "_backButton";
            this._backButton.Size = new Size(92, 23);
            this._backButton.TabIndex = 0;
            this._backButton.Text = "<Back>";
            this._backButton.UseVisualStyleBackColor = true;
            // 
            // _bottomLine
            // 
            this._bottomLine.Anchor = ((AnchorStyles) (((AnchorStyles.Bottom | AnchorStyles.Left)
                                                        | AnchorStyles.Right)));
            this._bottomLine.BorderStyle = BorderStyle.Fixed3D;
            this._bottomLine.Location = new Point(0, 398);
            this._bottomLine.Name = "_bottomLine";
            this._bottomLine.Size = new Size(698, 2);
            this._bottomLine.TabIndex = 1;
            // 
            // _pageContainer
            // 
            this._pageContainer.Anchor = ((AnchorStyles) ((((AnchorStyles.Top | AnchorStyles.Bottom)
                                                             | AnchorStyles.Left)
                                                            | AnchorStyles.Right)));
            this._pageContainer.BackColor = Color.White;
            this._pageContainer.Location = new Point(195, 0);
            this._pageContainer.Name = "_pageContainer";
            this._pageContainer.Size = new Size(499, 399);
            this._pageContainer.TabIndex = 3;
            // 
            // _finishButton
            // 
            this._finishButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            this._finishButton.Location = new Point(475, 411);
            this._finishButton.Name = "_finishButton";
            this._finishButton.Size = new Size(92, 23);
            this._finishButton.TabIndex = 0;
            this._finishButton.Text = "<Finish>";
            // 
            // _header
            // 
            this._header.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Bottom) 
                                                    | AnchorStyles.Left)));
            this._header.BackgroundImage = OemResources.ToolSplashTall;
            this._header.BackgroundImageLayout = ImageLayout.Zoom;
            this._header.Location = new Point(0, 0);
            this._header.Margin = new Padding(0);
            this._header.Name = "_header";
            this._header.Size = new Size(196, 399);
            this._header.TabIndex = 0;
            // 
            // WizardView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(692, 446);
            Controls.Add(this._bottomLine);
            Controls.Add(this._backButton);
            Controls.Add(this._finishButton);
            Controls.Add(this._nextButton);
            Controls.Add(this._cancelButton);
            Controls.Add(this._pageContainer);
            Controls.Add(this._header);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = OemResources.Support;
            MaximizeBox = false;
            Name = "WizardView";
            StartPosition = FormStartPosition.CenterScreen;
		    this.ResumeLayout(false);
        }

        #endregion
	}
}
