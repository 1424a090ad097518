/*
 * Wizard page where the user picks server-plus-client, raft server or client installation and can
 * turn on debug logging. Each choice is written to Program.CurrentInstallType, and the description
 * label shows the localized string whose key is the type name followed by "Description". Next
 * hides this page, opens InstallComponents and runs its Postgres free-space check. When the
 * command line gives an install type, activating the page moves on at once.
 */
using System;
using System.Windows.Forms;

using Setup.Theme;

namespace Setup.Dialogs
{
	public partial class ChooseClientServer : Form
	{
		public ChooseClientServer()
		{
			InitializeComponent();

			Program.FormLocalizer.LocalizeForm(this);
			updateAppearance();
			RaftRBtn.Visible = true;
			ClientRBtn.Visible = true;
		}

		private void updateAppearance()
		{
			var appearance = StyleFactory.GetStyle();
			TitleText.ForeColor =
					TitleDescriptionText.ForeColor = appearance.TitleForeColor;
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{
			Program.Exit();
		}

		private void NextBtn_Click(object sender, EventArgs e)
		{
			InstallComponents dlg;
			dlg = new InstallComponents();
			Hide();
			dlg.Show();
			// The check runs after Show, so the components page is already visible when it starts.
			dlg.CheckPostgresFreeSpace();
		}

		private void ChooseClientServer_Load(object sender, EventArgs e)
		{
			// Checking a button here fires its CheckedChanged handler. That handler writes the
			// same type back and refreshes the label.
			switch (Program.CurrentInstallType)
			{
				case Constants.InstallType.ServerClient:
					ServerRBtn.Checked = true;
					break;
				case Constants.InstallType.RaftServer:
					RaftRBtn.Checked = true;
					break;
				case Constants.InstallType.Client:
					ClientRBtn.Checked = true;
					break;
			}

			TypeDescriptionLabel.Text = Program.GetString
				(Program.CurrentInstallType + "Description");
			isDebugLoggingCheck.Checked = Program.IsDebug;
		}

		private void ServerRBtn_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires for both the button being cleared and the one being checked.
			// Only the checked one changes the type, and both refresh the label to match it.
			if (ServerRBtn.Checked)
				Program.CurrentInstallType = Constants.InstallType.ServerClient;

			TypeDescriptionLabel.Text =
				Program.GetString(Program.CurrentInstallType + "Description");
		}

		private void ClientRBtn_CheckedChanged(object sender, EventArgs e)
		{
			if (ClientRBtn.Checked)
				Program.CurrentInstallType = Constants.InstallType.Client;

			TypeDescriptionLabel.Text =
				Program.GetString(Program.CurrentInstallType + "Description");
		}


		private void ChooseClientServer_Activated(object sender, EventArgs e)
		{
			// Activated fires every time the form gets focus, so a command-line install type skips
			// this page.
			if (Program.CmdParams.INSTALLTYPE != Constants.InstallType.No)
				NextBtn_Click(sender, e);
		}

		private void isDebugLoggingCheck_CheckedChanged(object sender, EventArgs e)
		{
			Program.IsDebug = isDebugLoggingCheck.Checked;
		}

		private void RaftRBtn_CheckedChanged(object sender, EventArgs e)
		{
			if (RaftRBtn.Checked)
				Program.CurrentInstallType = Constants.InstallType.RaftServer;

			TypeDescriptionLabel.Text =
				Program.GetString(Program.CurrentInstallType + "Description");
		}
	}
}
