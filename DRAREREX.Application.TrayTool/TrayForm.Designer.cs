namespace DRAREREX.Application.TrayTool
{
    partial class TrayForm
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            this._trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this._trayMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuRunClient = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuLSActivate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCollectLogs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuBackupRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuSelfDiagService = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuSrvStart = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuSrvStop = new System.Windows.Forms.ToolStripMenuItem();
            this._trayMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // _trayIcon
            // 
            this._trayIcon.ContextMenuStrip = this._trayMenu;
            this._trayIcon.Text = "Arkiv";
            this._trayIcon.Icon = this._tray_errorIco;
            this._trayIcon.Visible = true;
            this._trayIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trayIcon_MouseUp);
            // 
            // _trayMenu
            // 
            this._trayMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuRunClient,
            this.toolStripMenuSeparator1,
            this.toolStripMenuLSActivate,
            this.toolStripMenuCollectLogs,
            this.toolStripMenuBackupRestore,
            this.toolStripMenuSeparator2,
            this.toolStripMenuSelfDiagService,
            this.toolStripMenuSeparator3,
            this.toolStripMenuSrvStart,
            this.toolStripMenuSrvStop});
            this._trayMenu.Name = "contextMenuStrip1";
            this._trayMenu.Size = new System.Drawing.Size(181, 148);
            // 
            // toolStripMenuRunClient
            // 
            this.toolStripMenuRunClient.Name = "toolStripMenuRunClient";
            this.toolStripMenuRunClient.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuRunClient.Click += new System.EventHandler(this.toolStripMenuRunClient_Click);
            // 
            // toolStripMenuSeparator1
            // 
            this.toolStripMenuSeparator1.Name = "toolStripMenuSeparator1";
            this.toolStripMenuSeparator1.Size = new System.Drawing.Size(177, 6);
            // 
            // toolStripMenuLSActivate
            // 
            this.toolStripMenuLSActivate.Name = "toolStripMenuLSActivate";
            this.toolStripMenuLSActivate.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuLSActivate.Click += new System.EventHandler(this.toolStripMenuLSActivate_Click);
            // 
            // toolStripMenuCollectLogs
            // 
            this.toolStripMenuCollectLogs.Name = "toolStripMenuCollectLogs";
            this.toolStripMenuCollectLogs.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuCollectLogs.Click += new System.EventHandler(this.toolStripMenuCollectLogs_Click);
            // 
            // toolStripMenuBackupRestore
            // 
            this.toolStripMenuBackupRestore.Name = "toolStripMenuBackupRestore";
            this.toolStripMenuBackupRestore.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuBackupRestore.Click += new System.EventHandler(this.toolStripMenuBackupRestore_Click);
            // 
            // toolStripMenuSeparator2
            // 
            this.toolStripMenuSeparator2.Name = "toolStripMenuSeparator2";
            this.toolStripMenuSeparator2.Size = new System.Drawing.Size(177, 6);
            // 
            // toolStripMenuSelfDiagService
            // 
            this.toolStripMenuSelfDiagService.Name = "toolStripMenuSelfDiagService";
            this.toolStripMenuSelfDiagService.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuSelfDiagService.Click += new System.EventHandler(this.toolStripMenuSelfDiagService_Click);
            // 
            // toolStripMenuSeparator3
            // 
            this.toolStripMenuSeparator3.Name = "toolStripMenuSeparator3";
            this.toolStripMenuSeparator3.Size = new System.Drawing.Size(177, 6);
            // 
            // toolStripMenuSrvStart
            // 
            this.toolStripMenuSrvStart.Name = "toolStripMenuSrvStart";
            this.toolStripMenuSrvStart.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuSrvStart.Click += new System.EventHandler(this.toolStripMenuSrvStart_Click);
            // 
            // toolStripMenuSrvStop
            // 
            this.toolStripMenuSrvStop.Name = "toolStripMenuSrvStop";
            this.toolStripMenuSrvStop.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuSrvStop.Click += new System.EventHandler(this.toolStripMenuSrvStop_Click);
            // 
            // TrayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(250, 64);
            this.Name = "TrayForm";
            this.Text = "TrayForm";
            this.Shown += new System.EventHandler(this.TrayForm_Shown);
            this._trayMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.NotifyIcon _trayIcon;
        private System.Windows.Forms.ContextMenuStrip _trayMenu;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuRunClient;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuSelfDiagService;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuLSActivate;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuCollectLogs;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuBackupRestore;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuSrvStart;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuSrvStop;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuSeparator3;
    }
}
