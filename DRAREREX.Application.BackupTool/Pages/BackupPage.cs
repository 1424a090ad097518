/*
 * Wizard page where the user picks a target folder and the servers to back up. The constructor
 * fills a checked list with the given host names and loads the last folder from
 * ConfigurationStorage, and every edit of the folder text is saved back at once. Path and Servers
 * expose the current choices to the state that owns the page.
 */
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;
using DRAREREX.Framework.Utility.DependencyInjector;
using System;

namespace DRAREREX.Application.BackupTool.Pages
{
    public partial class BackupPage : BasePage
    {
        private string _domainName;
        private ConfigurationStorage _configStorage;

        public BackupPage(IList<string> host_names, string domain_name)
        {
            _domainName = domain_name;

            InitializeComponent();

            Header = StringResources.BackupTool_Backup_PageDescription;

            _labelFolder.Text = StringResources.BackupTool_Backup_ChooseFolder;
            _labelServers.Text = StringResources.BackupTool_Backup_ChooseServers;
            _buttonBrowse.Text = StringResources.LicenseTool_LicenseKeyLoadPage_browseButton;
            _buttonCheckAll.Text = StringResources.BackupTool_Backup_ButtonCheckAll;

            // Items keep the order of host_names and start unchecked.
            host_names.ToList().ForEach(o => _checkedListBox.Items.Add(o));

            _configStorage = ServiceLocator.GetInstance<ConfigurationStorage>();
            // The handler is attached before the saved path is assigned, so loading the page
            // already triggers one save of that same value.
            _textFolder.TextChanged += textFolder_TextChanged;
            _textFolder.Text = _configStorage.EntryPathToDirectoryOfBackupTool;
        }

        private void textFolder_TextChanged(object sender, EventArgs e)
        {
            // Saves on every change of the text, so the stored folder follows the text box even if
            // the wizard is left before Next.
            _configStorage.EntryPathToDirectoryOfBackupTool = _textFolder.Text;
            _configStorage.Save();
        }

        private void _buttonBrowse_Click(object sender, EventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            // The dialog opens at the folder currently typed.
            dialog.SelectedPath = _textFolder.Text;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _textFolder.Text = dialog.SelectedPath;
            }
            dialog.Dispose();

        }

        public string Path
        {
            get { return _textFolder.Text; }
        }

        /// <summary>
        /// Lazily yields the checked host names in list order; each enumeration reads the check
        /// marks anew, and an empty sequence means none are checked.
        /// </summary>
        public IEnumerable<string> Servers
        {
            get
            {
                for (int i = 0; i < _checkedListBox.Items.Count; i++)
			    {
                    if (_checkedListBox.GetItemChecked(i))
			        {
                        yield return _checkedListBox.Items[i] as string;
			        }
			    }
            }
        }

        private void _buttonCheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _checkedListBox.Items.Count; i++)
            {
                _checkedListBox.SetItemChecked(i, true);
            }
        }
    }
}
