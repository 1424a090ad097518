/*
 * Shows the domain's state and lets the user pick the wizard's working mode. The constructor
 * enables backup and both revert options only when a facade is given and connected. It starts the
 * mode at Backup when connected and at Restore otherwise. Each radio button's Click handler
 * overwrites _workingMode, which the wizard reads through GetWorkingMode. The guide link opens a
 * PDF and logs any failure.
 */
using System;
using System.Windows.Forms;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.Portability;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;

namespace DRAREREX.Application.BackupTool.Pages
{
	public partial class ChooseModePage : BasePage
	{
		#region data members

		/// <summary>
		/// The last mode chosen; only the Click handlers below change it, never a change of
		/// Checked.
		/// </summary>
		private WorkingMode _workingMode;

		#endregion

		#region public members

		public ChooseModePage(IBackupBusinessLayerFacade businessLayerFacade)
		{
			InitializeComponent();
			// A null facade counts as disconnected, so the header below never dereferences it.
			bool connectionToDbState = (businessLayerFacade != null) && businessLayerFacade.IsConnected;
			Header = StringResources.BackupTool_Mode_Select;
			// When connected, the header has three lines: product type, domain name and host
			// count. Otherwise it is a single unavailable message.
			HeaderDescription = connectionToDbState ?
				(StringResources.LicenseTool_CurrentLicenseText + ": " + businessLayerFacade.CurrentHostProductTypeLocalizedString + "\n")
				+ StringResources.BackupTool_Mode_DomainName + ": " + businessLayerFacade.DomainName + "\n"
				+ string.Format(StringResources.BackupTool_Mode_NumberOfHosts + ": {0}", businessLayerFacade.HostNames.Count) :
					StringResources.BackupTool_Mode_DomainUnavailable;
			_labelActivationGuide.Text = StringResources.BackupTool_Guide;
			_revertButton.Enabled = connectionToDbState;
			_revertShdButton.Enabled = connectionToDbState;
			_revertButton.Visible = _revertShdButton.Visible = true; // Currently always display these buttons
			_backupButton.Enabled = connectionToDbState;
			_backupButton.Text = StringResources.BackupTool_Mode_Backup;
			_restoreButton.Text = StringResources.BackupTool_Mode_Restore;
			_revertButton.Text = StringResources.BackupTool_Mode_Revert;
			_revertShdButton.Text = StringResources.BackupTool_Mode_Revert + "(SharedDB)";
			_renameButton.Text = StringResources.BackupTool_Mode_Rename;
			// The radio buttons share one panel, so checking Restore unchecks the designer's
			// default and matches the Restore mode set below.
			_restoreButton.Checked = !connectionToDbState;
			_workingMode = connectionToDbState ? WorkingMode.Backup : WorkingMode.Restore;
			_toolTip.SetToolTip(_labelActivationGuide, StringResources.BackupTool_GuideTooltip);
			if( PortabilityUtils.IsRunUnderUnix )
			{
				_renameButton.Visible = false;
			}
			_labelActivationGuide.SetNotVisiblePermanently();
		}

		public WorkingMode GetWorkingMode()
		{
			return _workingMode;
		}

		#endregion

		#region private members

		private void labelActivationGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				// A relative path, resolved against the process's current working directory.
				process.StartInfo.FileName = @"..\Help\BackupToolGuide.pdf";
				process.Start();
			}
			catch (System.ComponentModel.Win32Exception win32Ex)
			{
				Guard.RegisterException(win32Ex, "[BackupTool_ChooseModePage]: Can't open activation guide.");
				// The error box appears only on OS version 6.2 or later with UAC inactive; in
				// every other case the failure is only logged.
				if ((Environment.OSVersion.Version >= new Version(6, 2, 0, 0)) && !ShellManager.IsUACActive)
				{
					LocalizedMessageBox.Show(this, StringResources.ChooseLicenseUtilityModePage_ErrorOpeningPdf, 
						StringResources.Global_ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch( Exception ex )
			{
				// Any other failure is logged without telling the user.
				Guard.RegisterException( ex, "[BackupTool_ChooseModePage]: Can't open activation guide." );
			}
		}

		#endregion

		private void revertButton_Click(object sender, EventArgs e)
		{
			_workingMode = WorkingMode.Revert;
		}

		private void backupButton_Click(object sender, EventArgs e)
		{
			_workingMode = WorkingMode.Backup;
		}

		private void restoreButton_Click(object sender, EventArgs e)
		{
			_workingMode = WorkingMode.Restore;
		}

		private void revertShdButton_Click(object sender, EventArgs e)
		{
			_workingMode = WorkingMode.RevertShd;
		}

		private void renameButton_Click(object sender, EventArgs e)
		{
			_workingMode = WorkingMode.Rename;
		}
	}
}
