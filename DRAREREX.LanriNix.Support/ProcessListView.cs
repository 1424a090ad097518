/*
 * Supplies a process-list window whose rows and checkbox state are handled by outside code through
 * the two properties; the form itself only titles its columns and controls from resources and
 * survives being closed.
 */
using System.Windows.Forms;
using Resources = DRAREREX.LanriNix.SupportTool.Resources;

namespace DRAREREX.LanriNix.Support
{
    public partial class ProcessListView : Form
    {
        public ProcessListView()
        {
            // Must come first, since it creates the column headers and checkbox that the following
            // lines retitle.
            InitializeComponent();

            // Локализация
            ProcessId.Text = Resources.StringResources.ProcessListView_ProcessId;
            ProcessName.Text = Resources.StringResources.ProcessListView_ProcessName;
            ProcessorWorkload.Text = Resources.StringResources.ProcessListView_ProcessorWorkload;
            WorkingSetSize.Text = Resources.StringResources.ProcessListView_WorkingSetSize;
            WorkingSetChange.Text = Resources.StringResources.ProcessListView_WorkingSetChange;
            ReadTransferCount.Text = Resources.StringResources.ProcessListView_ReadTransferCount;
            ProcessOwnerName.Text = Resources.StringResources.ProcessListView_ProcessOwnerName;
            VirtualSize.Text = Resources.StringResources.ProcessListView_VirtualSize;
            WriteTransferCount.Text = Resources.StringResources.ProcessListView_WriteTransferCount;            
            Text = Resources.StringResources.ProcessListView_Header;
            _showAllProcessCheckBox.Text = Resources.StringResources.ProcessListView_ShowAllProcess;
        }

        /// <summary>
        /// Returns the double-buffered list, which sorts items ascending by their text, so rows
        /// reorder as callers add them.
        /// </summary>
        public ListView ListView { 
            get
            {
                return _processListView;
            }
        }

        public CheckBox ShowAllProcess
        {
            get
            {
                return _showAllProcessCheckBox;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the form and its controls undisposed so it can be shown again; base
            // still raises Closing with Cancel already set.
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }
    }
}
