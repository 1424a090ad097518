/*
 * Reports the end of collection and lets the user open the result. The constructor checks once
 * whether the archive file exists and uses that to pick the button and description texts. The
 * click handler reuses the same flag, so a file created or deleted later does not change what the
 * button opens.
 */
using System;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.GraphicControls;
using DRAREREX.Framework.UI.Utility.Wizard;

namespace DRAREREX.LanriNix.Support.Wizard.Page
{
	using System.IO;

	public partial class FinishPage : AbstractPage
	{
		private readonly bool _archiveFileExists;
		private readonly string _archiveFilePath;

		public FinishPage( string archiveFilePath )
		{
			_archiveFilePath = Guard.ArgumentNotNull(archiveFilePath, "archiveFilePath");

			InitializeComponent();

			_archiveFileExists = File.Exists(_archiveFilePath);
			_showArchiveFolderButton.Text = _archiveFileExists ? DRAREREX.LanriNix.SupportTool.Resources.StringResources.FinishPage_OpenArchiveButton : DRAREREX.LanriNix.SupportTool.Resources.StringResources.FinishPage_OpenLogButton;

			_headerLabel.Text = DRAREREX.LanriNix.SupportTool.Resources.StringResources.FinishPage_Header;
			_descriptionLabel.Text = _archiveFileExists 
				? DRAREREX.LanriNix.SupportTool.Resources.StringResources.FinishPage_DescriptionFormat(Path.GetFileName(_archiveFilePath), "Belnorio")
					: DRAREREX.LanriNix.SupportTool.Resources.StringResources.FinishPage_DescriptionWithErrorFormat("Belnorio");
		}
		private void showArchiveFolder_Click(object sender, EventArgs e)
		{
			if(_archiveFileExists)
			{
				// Starts Explorer with the archive file selected in its folder.
				System.Diagnostics.Process.Start("Explorer", "/select," + _archiveFilePath);
			}
			else
			{
				// Opens the current log file with the program the system associates with it.
				System.Diagnostics.Process.Start(Log.GetCurrentLogFile());
			}
		}
	}
}
