using System.Windows.Forms;
using garvito.ru.InfraServer;

namespace GuiClient
{
    /// <summary>
    /// Lists the revisions and tags of an object's configuration (ConfiguratorContainer's
    /// Revisions button); OK is possible once one is picked, and Revision is its revision.
    /// </summary>
    public class RevisionDialog : Form
    {
        private readonly ListView _list = new ListView();
        private readonly Button _ok = new Button();

        public RevisionDialog()
        {
            Text = "Revisions";
            Size = new System.Drawing.Size(420, 320);
            StartPosition = FormStartPosition.CenterParent;

            _list.View = View.Details;
            _list.FullRowSelect = true;
            _list.MultiSelect = false;
            _list.HideSelection = false;
            _list.Dock = DockStyle.Fill;
            _list.Columns.Add("Revision", 80);
            _list.Columns.Add("Timestamp / tag", 300);
            _list.SelectedIndexChanged += (s, e) => _ok.Enabled = _list.SelectedItems.Count == 1;

            _ok.Text = "OK";
            _ok.DialogResult = DialogResult.OK;
            _ok.Enabled = false;
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(_ok);

            Controls.Add(_list);
            Controls.Add(buttons);
            AcceptButton = _ok;
            CancelButton = cancel;
        }

        public RevisionInfo Revision
        {
            get { return (RevisionInfo)_list.SelectedItems[0].Tag; }
        }

        public void AddRevisions(RevisionInfo[] revisions)
        {
            foreach (RevisionInfo revision in revisions)
            {
                add(revision, revision.sTimestamp);
            }
        }

        public void AddTags(TagInfo[] tags)
        {
            foreach (TagInfo tag in tags)
            {
                add(tag.theRevisionInfo, tag.sTagName);
            }
        }

        private void add(RevisionInfo revision, string text)
        {
            _list.Items.Add(new ListViewItem(new[] { revision.nRevision.ToString(), text }) { Tag = revision });
        }
    }
}
