using System.Drawing;
using System.Windows.Forms;

namespace ManagementConsole
{
	/// <summary>
	/// Asks for the name of a new role; it opens at the given screen point (the Roles tab's right
	/// panel), and RoleName is the name typed.
	/// </summary>
	public class CreateRoleDialog : Form
	{
		private TextBox roleName;

		public CreateRoleDialog(Point location)
		{
			Text = "Create Role";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Location = location;
			ClientSize = new Size(300, 70);

			roleName = new TextBox();
			DialogLayout.AddRow(DialogLayout.Table(this, 2), "Role name:", roleName);
			DialogLayout.OkCancel(this);
			ActiveControl = roleName;
		}

		public string RoleName
		{
			get { return roleName.Text; }
		}
	}
}
