using System.Windows.Forms;

namespace ManagementConsole
{
	/// <summary>
	/// The layout the console's dialogs share: captioned rows in a table that fills the dialog,
	/// and OK and Cancel at the bottom right (Enter and Escape press them).
	/// </summary>
	internal static class DialogLayout
	{
		/// <summary>
		/// A table of captioned rows; with three columns the third holds an extra control a row.
		/// </summary>
		public static TableLayoutPanel Table(Form dialog, int columns)
		{
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = columns;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			if (columns > 2)
				table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			dialog.Controls.Add(table);
			return table;
		}

		public static void AddRow(TableLayoutPanel table, string caption, Control control, Control extra = null)
		{
			Label label = new Label();
			label.Text = caption;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			table.Controls.Add(label);
			table.Controls.Add(control);
			if (table.ColumnCount > 2)
				table.Controls.Add(extra ?? new Label());
		}

		/// <summary>
		/// Adds the OK and Cancel buttons and returns OK.
		/// </summary>
		public static Button OkCancel(Form dialog)
		{
			dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
			dialog.MaximizeBox = dialog.MinimizeBox = false;
			Button btnOk = new Button();
			btnOk.Text = "OK";
			btnOk.DialogResult = DialogResult.OK;
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Height = 34;
			buttons.Controls.Add(btnCancel);
			buttons.Controls.Add(btnOk);
			dialog.Controls.Add(buttons);
			dialog.AcceptButton = btnOk;
			dialog.CancelButton = btnCancel;
			return btnOk;
		}
	}
}
