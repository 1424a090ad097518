using System;
using System.Windows.Forms;

namespace ManagementConsole
{
	/// <summary>
	/// The console's start: the main form runs its own connection dialog loop in its constructor
	/// (Cancel there ends the program).
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e) {
				garvito.ngp.Common.Logging.Log.Error(e.Exception);
				MessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			};
			Application.Run(new MainForm(new GuiClient.ClientEnvironment("ManagementConsole", args)));
		}
	}
}
