namespace MMStorageMonitor
{
    partial class mainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TreeView sourcesTree;
        private System.Windows.Forms.OpenFileDialog dumpDlg;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.ToolStripButton openVolumeButton;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.ToolStripButton liveButton;
        private System.Windows.Forms.ToolStripButton openDumpButton;
        private System.Windows.Forms.OpenFileDialog volumeDlg;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainForm));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.sourcesTree = new System.Windows.Forms.TreeView();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.dumpDlg = new System.Windows.Forms.OpenFileDialog();
            this.openVolumeButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.liveButton = new System.Windows.Forms.ToolStripButton();
            this.openDumpButton = new System.Windows.Forms.ToolStripButton();
            this.volumeDlg = new System.Windows.Forms.OpenFileDialog();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 25);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.splitContainer1);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.AutoScroll = true;
            this.splitContainer.Panel2.Controls.Add(this.pictureBox);
            this.splitContainer.Size = new System.Drawing.Size(838, 519);
            this.splitContainer.SplitterDistance = 289;
            this.splitContainer.TabIndex = 0;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.sourcesTree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AutoScroll = true;
            this.splitContainer1.Panel2.Controls.Add(this.propertyGrid);
            this.splitContainer1.Panel2.Controls.Add(this.progressBar);
            this.splitContainer1.Size = new System.Drawing.Size(289, 519);
            this.splitContainer1.SplitterDistance = 281;
            this.splitContainer1.TabIndex = 1;
            // 
            // sourcesTree
            // 
            this.sourcesTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourcesTree.Location = new System.Drawing.Point(0, 0);
            this.sourcesTree.Name = "sourcesTree";
            this.sourcesTree.Size = new System.Drawing.Size(289, 281);
            this.sourcesTree.TabIndex = 0;
            this.sourcesTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.sourcesTree_NodeMouseDoubleClick);
            this.sourcesTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.sourcesTree_AfterSelect);
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.HelpVisible = false;
            this.propertyGrid.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(289, 211);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 211);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(289, 23);
            this.progressBar.TabIndex = 1;
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.LightGray;
            this.pictureBox.Location = new System.Drawing.Point(5, 3);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(513, 513);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox.TabIndex = 1;
            this.pictureBox.TabStop = false;
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
            // 
            // dumpDlg
            // 
            this.dumpDlg.Filter = "Dump Files(*.XML)|*.XML|All files (*.*)|*.*";
            // 
            // openVolumeButton
            // 
            this.openVolumeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.openVolumeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openVolumeButton.Name = "openVolumeButton";
            this.openVolumeButton.Size = new System.Drawing.Size(55, 22);
            this.openVolumeButton.Text = "Volume";
            this.openVolumeButton.ToolTipText = "Open storage volume";
            this.openVolumeButton.Click += new System.EventHandler(this.openVolumeButton_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.liveButton,
            this.openDumpButton,
            this.openVolumeButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(838, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // liveButton
            // 
            this.liveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.liveButton.Image = ((System.Drawing.Image)(resources.GetObject("liveButton.Image")));
            this.liveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.liveButton.Name = "liveButton";
            this.liveButton.Size = new System.Drawing.Size(34, 22);
            this.liveButton.Text = "Live";
            this.liveButton.ToolTipText = "View active storages";
            this.liveButton.Click += new System.EventHandler(this.liveButton_Click);
            // 
            // openDumpButton
            // 
            this.openDumpButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.openDumpButton.Image = ((System.Drawing.Image)(resources.GetObject("openDumpButton.Image")));
            this.openDumpButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openDumpButton.Name = "openDumpButton";
            this.openDumpButton.Size = new System.Drawing.Size(45, 22);
            this.openDumpButton.Text = "Dump";
            this.openDumpButton.ToolTipText = "Open storage dump";
            this.openDumpButton.Click += new System.EventHandler(this.openDumpButton_Click);
            // 
            // volumeDlg
            // 
            this.volumeDlg.Filter = "All files (*.*)|*.*";
            // 
            // mainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(838, 544);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.toolStrip1);
            this.Name = "mainForm";
            this.Text = "MMStorageMonitor";
            this.SizeChanged += new System.EventHandler(this.mainForm_SizeChanged);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            this.splitContainer.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
