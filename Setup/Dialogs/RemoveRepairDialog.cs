/*
 * Wizard page for an installed product: repair it, or remove it, with or without all its data.
 * Next runs the chosen action behind a wait dialog; it fails when msiexec's last exit code is
 * neither success nor the restart code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Setup.Theme;

namespace Setup.Dialogs
{
	public class RemoveRepairDialog : Form
	{
		private readonly RadioButton _repairRBtn;
		private readonly CheckBox _removeAllCheck;

		public RemoveRepairDialog()
		{
			Text = Program.GetString("InstallationWizard");
			ClientSize = new Size(384, 200);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = MinimizeBox = ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Controls.Add(new Label { Text = Text, Location = new Point(12, 12), AutoSize = true, Font = new Font(Font, FontStyle.Bold), ForeColor = StyleFactory.GetStyle().TitleForeColor });
			_repairRBtn = new RadioButton { Text = "Repair", Location = new Point(24, 45), AutoSize = true, Checked = true };
			var removeRBtn = new RadioButton { Text = "Remove", Location = new Point(24, 75), AutoSize = true };
			_removeAllCheck = new CheckBox { Text = "Remove all data and settings", Location = new Point(44, 105), AutoSize = true, Enabled = false, Checked = Program.IsToRemoveAll };
			removeRBtn.CheckedChanged += (sender, e) => _removeAllCheck.Enabled = removeRBtn.Checked;
			Controls.AddRange(new Control[] { _repairRBtn, removeRBtn, _removeAllCheck });
			var nextBtn = new Button { Text = "Next >", Location = new Point(216, 165), Size = new Size(75, 23) };
			nextBtn.Click += NextBtn_Click;
			var cancelBtn = new Button { Text = "Cancel", Location = new Point(297, 165), Size = new Size(75, 23) };
			cancelBtn.Click += (sender, e) => Program.Exit();
			Controls.AddRange(new Control[] { nextBtn, cancelBtn });
			AcceptButton = nextBtn;
		}

		private void NextBtn_Click(object sender, EventArgs e)
		{
			Hide();
			if (_repairRBtn.Checked)
			{
				Program.InstallationAction = Constants.InstallationAction.Repair;
				WaitDialog.Run(dlg => result(InstallerActions.SilentRepair));
			}
			else
			{
				Program.InstallationAction = Constants.InstallationAction.Delete;
				Program.IsToRemoveAll = _removeAllCheck.Checked;
				WaitDialog.Run(dlg => result(InstallerActions.UninstallProduct));
			}
		}

		private static string result(Action action)
		{
			action();
			int code = InstallFunctions.LastExitCode;
			return code == Constants.MsiReturnOk || code == Constants.MsiReturnRebootNeed ? "" : Program.MsiBaseProduct.Id;
		}
	}
}
