/*
 * Shows what setup is doing while a long step runs. When Work is set, it runs on its own thread
 * once the dialog is shown; its result is kept in Result and the dialog closes when it ends.
 * SetText may be called from that thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Setup.Dialogs
{
	public class WaitDialog : Form
	{
		private readonly Label _textLabel;

		public Func<WaitDialog, string> Work;

		public string Result = "";

		public WaitDialog()
		{
			_textLabel = new Label { Location = new Point(12, 15), Size = new Size(360, 40), Text = Program.GetString("Installing") };
			var progress = new ProgressBar { Location = new Point(12, 60), Size = new Size(360, 20), Style = ProgressBarStyle.Marquee };
			Controls.Add(_textLabel);
			Controls.Add(progress);
			ClientSize = new Size(384, 95);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = Program.GetString("InstallationWizard");
			Shown += (sender, e) =>
			{
				if (Work == null)
					return;
				new Thread(() =>
				{
					try
					{
						Result = Work(this);
					}
					finally
					{
						BeginInvoke((Action)Close);
					}
				}).Start();
			};
		}

		/// <summary>
		/// Runs work behind a wait dialog; work returns the Id of a component that failed, or "".
		/// Then tells how it ended, offers the restart it needs, starts the product when asked
		/// to and ends setup.
		/// </summary>
		public static void Run(Func<WaitDialog, string> work)
		{
			var dlg = new WaitDialog { Work = work };
			dlg.ShowDialog();
			bool ok = string.IsNullOrEmpty(dlg.Result);
			if (ok && !Program.BNeedReboot)
				RegistryParams.ClearRunOnce(Constants.ExeName);
			MessageBox.Show(ok ? Program.GetString("InstallSuccess") : Program.GetString("InstallFailed") + " " + (Program.GetString(dlg.Result) ?? dlg.Result),
				Program.GetString("InstallFinished"), MessageBoxButtons.OK, ok ? MessageBoxIcon.Information : MessageBoxIcon.Error);
			SetupHelpClass.ShowRestartDialog(Program.GetString("InstallFinished"));
			if (ok && Program.CmdParams.LaunchProduct)
				Program.MsiBaseProduct.Launch();
			Application.Exit();
		}

		public void SetText(string text)
		{
			if (InvokeRequired)
				Invoke((Action<string>)SetText, text);
			else
				_textLabel.Text = text;
		}
	}
}
