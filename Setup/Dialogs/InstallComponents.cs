/*
 * Wizard page listing the working table: the groups and, under each, the components with their
 * install status and whether they are to be installed. Components that are needed, installed or
 * missing from the package cannot be switched. Install runs the table behind a wait dialog,
 * unless a restart is pending: then setup is set to run again after it.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Setup.Prerequisites;
using Setup.Theme;

namespace Setup.Dialogs
{
	public class InstallComponents : Form
	{
		private readonly DataGridView _grid;

		public InstallComponents()
		{
			Program.InitWorkingTable();
			Program.MainWorkingTable.SetIsToInstall(Program.CurrentAddComponents, true);
			Program.MainWorkingTable.SetIsToInstall(Program.CurrentRemoveComponents, false);

			Text = Program.GetString("InstallationWizard");
			ClientSize = new Size(484, 360);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = MinimizeBox = ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Controls.Add(new Label { Text = Text, Location = new Point(12, 12), AutoSize = true, Font = new Font(Font, FontStyle.Bold), ForeColor = StyleFactory.GetStyle().TitleForeColor });
			_grid = new DataGridView
			{
				Location = new Point(12, 40), Size = new Size(460, 270), AllowUserToAddRows = false, AllowUserToDeleteRows = false,
				RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = SystemColors.Window
			};
			_grid.Columns.Add(new DataGridViewTextBoxColumn { ReadOnly = true, FillWeight = 60 });
			_grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = Program.GetString("IsToInstallTreeColumnHeaderText"), FillWeight = 12 });
			_grid.Columns.Add(new DataGridViewTextBoxColumn { ReadOnly = true, FillWeight = 28 });
			foreach (DataRow row in Program.MainWorkingTable.InstallationTbl.Rows)
				addRow(row);
			_grid.CurrentCellDirtyStateChanged += (sender, e) => _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
			_grid.CellValueChanged += grid_CellValueChanged;
			Controls.Add(_grid);
			addButton("< Back", 235, (sender, e) => { Hide(); new ChooseClientServer().Show(); });
			AcceptButton = addButton("Install", 316, InstallBtn_Click);
			addButton("Cancel", 397, (sender, e) => Program.Exit());
		}

		private Button addButton(string text, int x, EventHandler click)
		{
			var button = new Button { Text = text, Location = new Point(x, 322), Size = new Size(75, 23) };
			button.Click += click;
			Controls.Add(button);
			return button;
		}

		private void addRow(DataRow row)
		{
			string id = row["ID"].ToString();
			string name = Program.GetString(id);
			if (string.IsNullOrEmpty(name))
				name = row["DisplayName"].ToString();
			if (string.IsNullOrEmpty(name))
				name = id;
			if ((int)row["Level"] == 0)
			{
				int groupIndex = _grid.Rows.Add(name, null, "");
				_grid.Rows[groupIndex].ReadOnly = true;
				_grid.Rows[groupIndex].DefaultCellStyle.Font = new Font(_grid.Font, FontStyle.Bold);
				return;
			}
			var status = (Constants.InstallStatus)row["InstallStatus"];
			int index = _grid.Rows.Add("    " + name, (bool)row["IsToInstall"], Program.GetString(status.ToString()));
			DataGridViewRow gridRow = _grid.Rows[index];
			gridRow.Tag = id;
			if (status == Constants.InstallStatus.Nodistr)
				gridRow.DefaultCellStyle = CellStyles.ErrorStyle;
			else if (status == Constants.InstallStatus.Installed || status == Constants.InstallStatus.Newerversion)
				gridRow.DefaultCellStyle = CellStyles.InstalledStyle;
			else if ((bool)row["Need"])
				gridRow.DefaultCellStyle = CellStyles.ReadOnlyStyle;
			else
				return;
			gridRow.ReadOnly = true;
		}

		private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex == 1 && _grid.Rows[e.RowIndex].Tag != null)
				Program.MainWorkingTable.SetIsToInstallById((string)_grid.Rows[e.RowIndex].Tag, (bool)_grid.Rows[e.RowIndex].Cells[1].Value, false);
		}

		/// <summary>
		/// When the database is to be installed on a drive with too little free space, asks whether
		/// to go on; No ends setup.
		/// </summary>
		public void CheckPostgresFreeSpace()
		{
			foreach (DataRow row in Program.MainWorkingTable.InstallationTbl.Rows)
			{
				if ((string)row["ID"] != Program.Postgres.Id || !(bool)row["IsToInstall"])
					continue;
				var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Program.Postgres.GetInstallPath())));
				Program.Logger.Info("Free space on " + drive.Name + ": " + drive.AvailableFreeSpace / (1024 * 1024) + " MB");
				if (drive.AvailableFreeSpace / (1024 * 1024) < Postgres.RequiredFreeSpaceMb)
					new ExitDialog(true).ShowDialog(this);
			}
		}

		private void InstallBtn_Click(object sender, EventArgs e)
		{
			if (Program.IsRestartPending())
			{
				Program.SetRunAfterRestart();
				SetupHelpClass.ShowRestartDialog(Text);
				Application.Exit();
				return;
			}
			Hide();
			WaitDialog.Run(dlg => Program.MainWorkingTable.InstallComponents(dlg));
		}
	}
}
