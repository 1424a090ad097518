/*
 * Shows the help text in a read-only box. Closing the window exits the whole application instead
 * of going back to another page.
 */
using System.Windows.Forms;

using Setup.Theme;

namespace Setup.Dialogs
{
	public partial class HelpDialog : Form
	{
		public HelpDialog()
		{
			this.InitializeComponent();
			Program.FormLocalizer.LocalizeForm(this);
		}

		private void HelpDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			Application.Exit();
		}
	}
}
