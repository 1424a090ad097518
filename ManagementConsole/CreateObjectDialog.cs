using System;
using System.Drawing;
using System.Windows.Forms;
using garvito.ngp.Common;
using garvito.ru.InfraServer;

namespace ManagementConsole
{
	/// <summary>
	/// Asks for what a new object (or a clone) needs: its ID, its startup type and its short and
	/// long friendly names. It opens at the given screen point (the System tab's right panel); the
	/// "..." buttons edit a name's format in 025's FriendlyNameDialog with the caller's formatter,
	/// whose ObjectId follows the ID typed, and the preview line shows the formatted short name.
	/// </summary>
	public class CreateObjectDialog : Form
	{
		private static readonly string[] startupNames = { "Automatic", "Manual", "Disabled" };
		private static readonly StartupType[] startupTypes = { StartupType.ST_AUTOMATIC, StartupType.ST_MANUAL, StartupType.ST_DISABLED };

		private readonly FriendlyNameFormatter formatter;
		private TextBox id;
		private ComboBox startupType;
		private TextBox friendlyNameShort;
		private TextBox friendlyNameLong;
		private Label preview;
		private Button btnOk;

		public CreateObjectDialog(Point location, FriendlyNameFormatter formatter)
		{
			this.formatter = formatter;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Location = location;
			ClientSize = new Size(420, 190);

			id = new TextBox();
			id.TextChanged += delegate { updatePreview(); };
			startupType = new ComboBox();
			startupType.DropDownStyle = ComboBoxStyle.DropDownList;
			startupType.Items.AddRange(startupNames);
			startupType.SelectedIndex = 0;
			friendlyNameShort = new TextBox();
			friendlyNameShort.TextChanged += delegate { updatePreview(); };
			friendlyNameLong = new TextBox();
			preview = new Label();
			preview.AutoSize = true;

			TableLayoutPanel table = DialogLayout.Table(this, 3);
			DialogLayout.AddRow(table, "ID:", id);
			DialogLayout.AddRow(table, "Startup type:", startupType);
			DialogLayout.AddRow(table, "Short name:", friendlyNameShort, editButton(friendlyNameShort, true));
			DialogLayout.AddRow(table, "Long name:", friendlyNameLong, editButton(friendlyNameLong, false));
			DialogLayout.AddRow(table, "Preview:", preview);
			btnOk = DialogLayout.OkCancel(this);
			btnOk.Enabled = false;
			ActiveControl = id;
		}

		/// <summary>
		/// The object's ID, the part after the type in its name ("hosts/N/type.ID").
		/// </summary>
		public string ID
		{
			get { return id.Text.Trim(); }
		}

		public StartupType StartupType
		{
			get { return startupTypes[startupType.SelectedIndex]; }
		}

		public string FriendlyNameShort
		{
			get { return friendlyNameShort.Text; }
			set { friendlyNameShort.Text = value; }
		}

		public string FriendlyNameLong
		{
			get { return friendlyNameLong.Text; }
			set { friendlyNameLong.Text = value; }
		}

		private Button editButton(TextBox name, bool isShortFormat)
		{
			Button button = new Button();
			button.Text = "...";
			button.Width = 30;
			button.Click += delegate
			{
				using (GuiClient.FriendlyNameDialog dlg = new GuiClient.FriendlyNameDialog(name.Text, formatter))
				{
					dlg.DefaultFormat = formatter.GetDefault(isShortFormat);
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						name.Text = dlg.Format;
					}
				}
			};
			return button;
		}

		private void updatePreview()
		{
			btnOk.Enabled = ID.Length > 0;
			formatter.ObjectId = ID;
			preview.Text = formatter.Format(friendlyNameShort.Text);
		}
	}
}
