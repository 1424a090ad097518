namespace DRAREREX.LanriNix.Support.Wizard.Page
{
	partial class CollectingLogsPage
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectingLogsPage));
			this._headerLabel = new System.Windows.Forms.Label();
			this._progressStepTable = new DRAREREX.Framework.UI.WinFormControls.DoubleBufferedListView();
			this._stepHeader = new System.Windows.Forms.ColumnHeader();
			this._statusHeader = new System.Windows.Forms.ColumnHeader();
			this._stateImageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// _headerLabel
			// 
			this._headerLabel.AutoSize = true;
			this._headerLabel.Font = DRAREREX.Framework.UI.GraphicControls.FontFactory.MakeCurrentThemeShortSpaceFont(11.9F, ((DRAREREX.Framework.UI.Utility.Theme.ThemeFontRatio)(null)), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(1)));
			this._headerLabel.Location = new System.Drawing.Point(6, 19);
			this._headerLabel.Name = "_headerLabel";
			this._headerLabel.Size = new System.Drawing.Size(248, 24);
			this._headerLabel.TabIndex = 0;
			this._headerLabel.Text = "[Collecting information page]";
			// 
			// _progressStepTable
			// 
			this._progressStepTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._progressStepTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._stepHeader,
            this._statusHeader});
			this._progressStepTable.ForeColor = System.Drawing.SystemColors.WindowText;
			this._progressStepTable.FullRowSelect = true;
			this._progressStepTable.GridLines = true;
			this._progressStepTable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._progressStepTable.Location = new System.Drawing.Point(10, 49);
			this._progressStepTable.MultiSelect = false;
			this._progressStepTable.Name = "_progressStepTable";
			this._progressStepTable.Size = new System.Drawing.Size(440, 342);
			this._progressStepTable.SmallImageList = this._stateImageList;
			this._progressStepTable.TabIndex = 11;
			this._progressStepTable.TabStop = false;
			this._progressStepTable.UseCompatibleStateImageBehavior = false;
			this._progressStepTable.View = System.Windows.Forms.View.Details;
			// 
			// _stepHeader
			// 
			this._stepHeader.Text = "<Step>";
			this._stepHeader.Width = 340;
			// 
			// _statusHeader
			// 
			this._statusHeader.Text = "[Status]";
			this._statusHeader.Width = 82;
			// 
			// _stateImageList
			// 
			this._stateImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_stateImageList.ImageStream")));
			this._stateImageList.TransparentColor = System.Drawing.Color.Fuchsia;
			this._stateImageList.Images.SetKeyName(0, "Start");
			this._stateImageList.Images.SetKeyName(1, "Complete");
			this._stateImageList.Images.SetKeyName(2, "Warning");
			// 
			// CollectingLogsPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._progressStepTable);
			this.Controls.Add(this._headerLabel);
			this.Name = "CollectingLogsPage";
			this.Size = new System.Drawing.Size(460, 399);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label _headerLabel;
		private System.Windows.Forms.ListView _progressStepTable;
		private System.Windows.Forms.ColumnHeader _stepHeader;
		private System.Windows.Forms.ColumnHeader _statusHeader;
		private System.Windows.Forms.ImageList _stateImageList;
	}
}
