/*
 * Lets the user pick a backup folder, one timestamped version inside it and the servers to
 * restore. Editing the folder relists versions and stores the path in ConfigurationStorage.
 * Picking a version rebuilds the server list and IsJSON from that version's files. Checking
 * servers rebuilds Servers, and both raise PageUpdated so the wizard can reread Path, Servers and
 * IsJSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.UI.Utility;

namespace DRAREREX.Application.BackupTool.Pages
{
	public partial class RestorePage : BasePage
	{
		/// <summary>
		/// Names allowed into the server list; null lets every server found in the backup through.
		/// </summary>
		private IList<string> _hostNames;
		private ConfigurationStorage _configStorage;

		public RestorePage(IList<string> host_names)
		{
			_hostNames = host_names;
			InitializeComponent();
			Header = StringResources.BackupTool_Restore_PageDescription;
			_labelFolder.Text = StringResources.BackupTool_Backup_ChooseFolder;
			_labelFiles.Text = StringResources.BackupTool_Restore_ChooseFile;
			_labelServers.Text = StringResources.BackupTool_Backup_ChooseServers;
			_buttonBrowse.Text = StringResources.LicenseTool_LicenseKeyLoadPage_browseButton;
			_buttonCheckAll.Text = StringResources.BackupTool_Backup_ButtonCheckAll;
			_textFolder.TextChanged += textFolder_TextChanged;
			// Must be assigned before the next line, because setting the folder text raises
			// textFolder_TextChanged, which saves through _configStorage.
			_configStorage = ServiceLocator.GetInstance<ConfigurationStorage>();
			_textFolder.Text = _configStorage.EntryPathToDirectoryOfBackupTool;
			updateServerList();
			_listFiles.SelectedIndexChanged += listFiles_SelectedIndexChanged;
			_listServers.ItemCheck += listServers_ItemCheck;
		}

		private void textFolder_TextChanged(object sender, EventArgs e)
		{
			try
			{
				_listFiles.Items.Clear();
				// If the chosen folder is itself a version folder, it is offered alone; otherwise
				// its version-shaped subfolders are listed.
				string lastFolderName = new DirectoryInfo( _textFolder.Text ).Name;
				if( lastFolderName.Count() == 15 && lastFolderName[ 8 ] == 'T' )
				{
					// We are in folder like 20130128T102847
					_listFiles.Items.Add( lastFolderName );
				}
				else
				{
					Directory.GetDirectories(_textFolder.Text).Select(o => System.IO.Path.GetFileName(o)).
						Where(o => o.Count() == 15 && o[8] == 'T').ToList(). // Only folders in format YYYYMMDDTHHMMSS
						ForEach(o => _listFiles.Items.Add(o));
				}
				// The file list was just cleared, so nothing is selected, Path is empty and this
				// only empties the server list.
				updateServerList();
				// Reached only when listing succeeds. An empty or unreadable path throws above and
				// is swallowed below, leaving the stored path unchanged.
				_configStorage.EntryPathToDirectoryOfBackupTool = _textFolder.Text;
				_configStorage.Save();
			}
			catch (Exception)
			{
				updateServerList();
			}
		}

		public IList<string> Servers { get; set; }

		public bool IsJSON { get; set; }

		// Build the path to Folder + date+time, while there is no backup version chosen - return an empty string
		// Note that trailing path separator may or may not be present
		public string Path
		{
			get
			{
				if (_listFiles.SelectedIndex < 0)
					return string.Empty;

				string lastFolderName = new DirectoryInfo( _textFolder.Text ).Name;
				if( lastFolderName.Count() == 15 && lastFolderName[ 8 ] == 'T' )
				{
					// We are in folder like 20130128T102847
					return _textFolder.Text;
				}

				// For example, D:\Backups and 20130128T102847 give D:\Backups\20130128T102847.
				return System.IO.Path.Combine(_textFolder.Text, _listFiles.Text);
			}
		}

		public event EventHandler PageUpdated;

		private void listFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			updateServerList();
			CallHelper.Call(PageUpdated, this);
		}

		private void updateServerList()
		{
			_listServers.Items.Clear();
			
			// Reset together with the check boxes, so Servers never names a server that is no
			// longer shown checked.
			Servers = new List<string>();
			IsJSON = true;

			if (Path == string.Empty)
				return;

			Directory.GetFiles(Path).Select(o => System.IO.Path.GetFileName(o)).
				Where(o => o.EndsWith(".json")).ForEach(o =>
				{
					// Strips the five-character ".json" suffix, so srv01.json lists srv01 if the
					// host filter allows it.
					if (_hostNames == null || _hostNames.Contains(o.Substring(0, o.Length - 5)))
						_listServers.Items.Add(o.Substring(0, o.Length - 5));
				});

            // Also runs when .json files exist but none pass the host filter; IsJSON then ends
            // false.
            if (_listServers.Items.Count == 0)
            {
	            // If JSON files are not available at all - look for old backup version files
                Directory.GetFiles(Path).Select(o => System.IO.Path.GetFileName(o))
                    .Where(o => o != "SHAREDDB" && o != "license.key" && o != "tickets.xml" && !o.Contains('.'))
                    .ForEach(o =>
                    {
                        if (_hostNames == null || _hostNames.Contains(o))
                            _listServers.Items.Add(o);
                    });
                IsJSON = false;
			}
		}

		private void _buttonBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = _textFolder.Text;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					_textFolder.Text = dialog.SelectedPath;
				}
			}
		}

		private void _buttonCheckAll_Click(object sender, EventArgs e)
		{
			// Each SetItemChecked that changes a box raises ItemCheck, so Servers and PageUpdated
			// are updated per item.
			for (int i = 0; i < _listServers.Items.Count; i++)
				_listServers.SetItemChecked(i, true);
		}

		private void listServers_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the box changes, so GetItemChecked still reports the old
			// state for e.Index. That item is skipped in the loop and added from e.NewValue
			// instead, which puts it last in Servers.
			Servers = new List<string>();
			for (int i = 0; i < _listServers.Items.Count; i++)
				if (i != e.Index && _listServers.GetItemChecked(i))
					Servers.Add(_listServers.Items[i] as string);
			if (e.NewValue == CheckState.Checked)
				Servers.Add(_listServers.Items[e.Index] as string);
			CallHelper.Call(PageUpdated, this);
		}
	}
}
