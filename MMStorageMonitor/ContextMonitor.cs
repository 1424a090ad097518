/*
 * An empty user control that only creates its component container and uses font-based scaling.
 * Dispose frees that container together with the base control.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MMStorageMonitor
{
    public class ContextMonitor : UserControl
    {
        private System.ComponentModel.IContainer components;
        public ContextMonitor()
        {
            InitializeComponent();
        }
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

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }


    }
}
