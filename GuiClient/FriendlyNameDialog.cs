using System;
using System.Windows.Forms;
using garvito.ngp.Common;

namespace GuiClient
{
    /// <summary>
    /// Edits a friendly-name format (ConfiguratorContainer's General tab). The formatter's
    /// parameters are listed, a double click inserts one, the preview shows the formatted name;
    /// Default puts DefaultFormat in, and OK gives the edited text as Format.
    /// </summary>
    public class FriendlyNameDialog : Form
    {
        private readonly FriendlyNameFormatter _formatter;
        private readonly TextBox _format = new TextBox();
        private readonly Label _preview = new Label();

        public FriendlyNameDialog(string format, FriendlyNameFormatter formatter)
        {
            _formatter = formatter;
            Text = "Friendly name";
            Size = new System.Drawing.Size(460, 340);
            StartPosition = FormStartPosition.CenterParent;

            var specifications = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
            specifications.Columns.Add("Parameter", 80);
            specifications.Columns.Add("Value", 150);
            specifications.Columns.Add("Description", 200);
            foreach (FriendlyNameFormatter.Specification spec in formatter.GetSpecifications())
            {
                specifications.Items.Add(new ListViewItem(new[] { spec.Name, spec.Value, spec.Description }));
            }
            specifications.DoubleClick += (s, e) =>
            {
                if (specifications.SelectedItems.Count == 1)
                {
                    _format.SelectedText = specifications.SelectedItems[0].Text;
                }
            };

            _format.Dock = DockStyle.Top;
            _format.TextChanged += (s, e) => _preview.Text = _formatter.Format(_format.Text);
            _preview.Dock = DockStyle.Top;
            _preview.Height = 24;

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var reset = new Button { Text = "Default" };
            reset.Click += (s, e) => _format.Text = DefaultFormat;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.AddRange(new Control[] { cancel, ok, reset });

            Controls.Add(specifications);
            Controls.Add(_preview);
            Controls.Add(_format);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            _format.Text = format;
        }

        public string DefaultFormat { get; set; }

        public string Format
        {
            get { return _format.Text; }
        }
    }
}
