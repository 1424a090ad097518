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
			Application.Run(new MainForm(new GuiClient.ClientEnvironment("ManagementConsole", args)));
		}
	}
}
