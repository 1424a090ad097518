/*
 * Loads a volume dump, which is an XML description of a volume's contexts, sources and blocks, and
 * shows it as a tree and a block picture in one of three modes chosen from the toolbar. Live mode
 * lists storages found through the IManager helper, and double-clicking a volume dumps it to XML;
 * the Volume and Dump buttons make or pick an XML file directly. Every path goes through
 * LoadVolumeDump, which fills _volumeDump, and then UpdateVolumeInfo, which builds the context and
 * source nodes and creates volumeView. Selecting a node highlights the matching blocks, and
 * clicking the picture shows one block's properties.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ConfiguratorInterface;
using garvito.ru.MMSS;

namespace MMStorageMonitor
{
    public partial class mainForm : Form
    {
        /// <summary>
        /// Stored in each tree node's Tag so handlers know what the node stands for. obj holds the
        /// resolved Storage or Volume for live nodes, the context id (int) for context nodes and
        /// the 1-based source number (int) for source nodes. It is null for a volume root opened
        /// from a file and for a storage that failed to resolve. The casts in
        /// sourcesTree_AfterSelect rely on these types.
        /// </summary>
        private class NodeTag
        {
            public NodeType type;
            public object obj;

            public NodeTag(NodeType t)
            {
                type = t;
                obj = null;
            }
            public NodeTag(NodeType t, object o)
            {
                type = t;
                obj = o;
            }
        }

        private enum NodeType
        {
            ntStorage = 0,
            ntVolume = 1,
            ntContext = 2,
            ntSource = 3,
        }

        const string VFS_dll = "VideoFileSystem.dll";

        /// <summary>
        /// Native call that writes volumeFile as an XML dump to dumpFile. On false, buf holds the
        /// message that openVolumeButton_Click shows.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute(VFS_dll, EntryPoint = "DumpVolume", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern bool DumpVolume(
            string volumeFile,
            string dumpFile,
            System.Text.StringBuilder buf,
            uint bufLen);

        IManager _helper;
        /// <summary>
        /// Replaced by every successful LoadVolumeDump; a failed load leaves the previous dump in
        /// place.
        /// </summary>
        VolumeDump _volumeDump;
        /// <summary>
        /// Null until the first dump is shown; the tree and picture handlers return early while it
        /// is null.
        /// </summary>
        IVolumeView volumeView;

        /// <summary>
        /// Built once and shared by all loads, because creating an XmlSerializer for a type is
        /// costly.
        /// </summary>
        private static XmlSerializer volumeInfoSerializer = new XmlSerializer(typeof(VolumeDump));

        public mainForm(IManager helper)
        {
            _helper = helper;
            InitializeComponent();

            // These keys must match the image keys passed to Nodes.Add in the handlers below.
            sourcesTree.ImageList = new ImageList();

            sourcesTree.ImageList.Images.Add("Storage", Properties.Resources.Storage);
            sourcesTree.ImageList.Images.Add("Volume", Properties.Resources.Volume);
            sourcesTree.ImageList.Images.Add("Context", Properties.Resources.Context);
            sourcesTree.ImageList.Images.Add("Source", Properties.Resources.Source);

            // The form opens in live mode, with the tree filled with running storages.
            liveButton_Click(this, null);
        }

        /// <summary>
        /// Returns true with _volumeDump set, or shows a message and returns false. Any
        /// IOException, including a missing or still-locked file, waits one second and retries. A
        /// file that never becomes readable therefore blocks the UI thread for 100 tries, about 100
        /// seconds. Any other failure, such as malformed XML, stops at once.
        /// </summary>
        private bool LoadVolumeDump(string filename)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // DTDs are rejected and no resolver is set, so the reader fetches no
                        // external entities.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        using (XmlReader reader = XmlReader.Create(fs, settings))
                        {
                            _volumeDump = (VolumeDump)volumeInfoSerializer.Deserialize(reader);
                        }
                    }
                    return true;
                }
                catch (IOException)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message, "Bad volume info format");
                    return false;
                }
            }
            MessageBox.Show("Bad volume info format");
            return false;
        }

        /// <summary>
        /// Rebuilds the children of node from _volumeDump and redraws the block map. Context nodes
        /// are keyed by id and labelled "[id] name". Source nodes are numbered from 1 within their
        /// context, so sources A and B become "[1] A" and "[2] B", and that number goes into the
        /// tag.
        /// </summary>
        private void UpdateVolumeInfo(TreeNode node)
        {
            propertyGrid.SelectedObject = null;
            node.Nodes.Clear();
            progressBar.Value = 0;

            foreach (ContextInfo c in _volumeDump.contexts)
            {
                TreeNode ctxNode = node.Nodes.Add(c.id.ToString(), String.Format("[{0}] {1}", c.id.ToString(), c.name), "Context", "Context");
                ctxNode.Tag = new NodeTag(NodeType.ntContext, c.id);
                // foreach over a null array would throw, so a context with no sources gets an
                // empty array; this also changes the dump object.
                if (c.source == null) c.source = new SourceInfo[0];
                int i = 1;
                foreach (SourceInfo s in c.source)
                {
                    ctxNode.Nodes.Add(s.uuid, String.Format("[{0}] {1}", i, s.name), "Source", "Source").Tag = new NodeTag(NodeType.ntSource, i);
                    i++;
                }
            }
            sourcesTree.ExpandAll();
            // Progress runs from 0 to the block count; both the BlockProcessed callback and the
            // loop below move it.
            progressBar.Maximum = _volumeDump.blocks.Length;
            volumeView = VV.Create(_volumeDump.blocks.Length);

            volumeView.BlockProcessed += delegate(int idx)
            {
                progressBar.Value = idx;
            };

            foreach (BlockInfo b in _volumeDump.blocks)
            {
                volumeView.SetBlock(b.id, b.type);
                progressBar.Value++;
            }
            progressBar.Value = 0;
            // The picture box was hidden while the tree reloaded, and it is shown again here with
            // the new image.
            pictureBox.Image = volumeView.Image;
            pictureBox.Show();
        }

        /// <summary>
        /// Clears the old highlight and then walks every block once to highlight those that belong
        /// to the selected context or source. Storage and volume nodes only clear the highlight.
        /// </summary>
        private void sourcesTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (volumeView == null)
                return;
            progressBar.Value = 0;
            progressBar.Maximum = _volumeDump.blocks.Length;
            volumeView.RemoveSelection();
            progressBar.Value = 0;
            propertyGrid.SelectedObject = null;
            NodeTag tag = e.Node.Tag as NodeTag;
            if (tag == null)
                return;
            if (tag.type == NodeType.ntContext)
            {
                int ctxId = (int)tag.obj;
                foreach (BlockInfo b in _volumeDump.blocks)
                {
                    if (b.context == ctxId)
                        volumeView.SelectBlock(b.id);
                    progressBar.Value++;
                }
            }
            else if (tag.type == NodeType.ntSource)
            {
                // A source node's parent is always its context node, whose tag holds the context
                // id.
                int ctxId = (int)(((NodeTag)e.Node.Parent.Tag).obj);
                int src = (int)tag.obj;
                foreach (BlockInfo b in _volumeDump.blocks)
                {
                    // A block matches when it is in the same context and its sources value has
                    // the bit for the source number set.
                    if (b.context == ctxId && ((1 << (src - 1)) & b.sources) != 0)
                        volumeView.SelectBlock(b.id);
                    progressBar.Value++;
                }
            }
            // Repaints so the changed selection is shown.
            pictureBox.Invalidate();
            progressBar.Value = 0;
        }

        /// <summary>
        /// Maps the click to a block index and shows that element of the blocks array in the
        /// property grid; an index past the end leaves the grid unchanged.
        /// </summary>
        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (volumeView != null)
            {
                int idx = volumeView.idxFromCoord(e.X, e.Y);
                pictureBox.Invalidate();
                if (idx < _volumeDump.blocks.Length)
                {
                    propertyGrid.SelectedObject = _volumeDump.blocks[idx];
                }
            }
        }

        private void mainForm_SizeChanged(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                this.splitContainer.SplitterDistance = this.pictureBox.Width;
            }
        }

        /// <summary>
        /// Only live volume nodes respond. A volume root opened from a file carries no Volume
        /// object and returns early.
        /// </summary>
        private void sourcesTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            NodeTag tag = e.Node.Tag as NodeTag;
            if (tag == null)
                return;
            NodeType type = tag.type;
            switch (type)
            {
                case NodeType.ntVolume:
                    {
                        Volume volume = tag.obj as Volume;
                        if (volume == null)
                            return;
                        try
                        {
                            // The dump name is the volume path flattened into the current
                            // directory. C:\data\vol.bin becomes C_data_vol_bin.XML, because
                            // backslashes, slashes and dots become underscores and colons are
                            // dropped.
                            string dump = String.Format("{0}\\{1}.XML", Environment.CurrentDirectory, volume.FileName.Replace('\\', '_').Replace(":", "").Replace('.', '_').Replace('/', '_'));
                            volume.Dump(dump);
                            // Contexts are added under the clicked volume node itself.
                            if (LoadVolumeDump(dump))
                                UpdateVolumeInfo(e.Node);
                        }
                        catch (Exception err)
                        {
                            MessageBox.Show(err.Message, "Error");
                        }
                        break;
                    }

            }
        }

        private void openVolumeButton_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == volumeDlg.ShowDialog(this))
            {
                // The three toolbar buttons act as a one-of-three mode switch.
                liveButton.Checked = openDumpButton.Checked = false;
                openVolumeButton.Checked = true;
                sourcesTree.Nodes.Clear();
                pictureBox.Hide();

                string dump = String.Format("{0}.XML", volumeDlg.FileName);

                // The 1024-character capacity is passed as the buffer length, which bounds the
                // native error text.
                StringBuilder buf = new StringBuilder(1024);
                bool dumped = DumpVolume(volumeDlg.FileName, dump, buf, (uint)buf.Capacity);
                if (!dumped)
                {
                    MessageBox.Show(buf.ToString());
                    return;
                }
                if (LoadVolumeDump(dump))
                {
                    TreeNode root = sourcesTree.Nodes.Add(_volumeDump.volume, _volumeDump.volume, "Volume", "Volume");
                    // This root tag carries no Volume, so double-clicking it does not dump again.
                    root.Tag = new NodeTag(NodeType.ntVolume);
                    UpdateVolumeInfo(root);
                }
            }
        }

        /// <summary>
        /// Lists every MultimediaStorage object as a root node with its volumes under it.
        /// </summary>
        private void liveButton_Click(object sender, EventArgs e)
        {
            openDumpButton.Checked = openVolumeButton.Checked = false;
            liveButton.Checked = true;
            sourcesTree.Nodes.Clear();
            pictureBox.Hide();

            IObjectInfo[] storages = _helper.FindObjects("MultimediaStorage", null);
            foreach (IObjectInfo oi in storages)
            {
                TreeNode node = sourcesTree.Nodes.Add(oi.uid, oi.uid, "Storage", "Storage");
                // The tag is set before resolving, so a storage that fails to resolve or list
                // still appears, with no object. The empty catch drops that error and moves on to
                // the next storage.
                node.Tag = new NodeTag(NodeType.ntStorage);
                try
                {
                    Storage storage = (Storage)(_helper as IClientHelper).ResolveObject(oi.uid);
                    node.Tag = new NodeTag(NodeType.ntStorage, storage);
                    Volume[] volumes = storage.GetVolumes();
                    foreach (Volume v in volumes)
                    {
                        node.Nodes.Add(v.FileName, v.FileName, "Volume", "Volume").Tag = new NodeTag(NodeType.ntVolume, v);
                    }
                }
                catch
                {
                }
            }
            sourcesTree.ExpandAll();
        }

        /// <summary>
        /// Loads an existing XML dump without touching any volume.
        /// </summary>
        private void openDumpButton_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == dumpDlg.ShowDialog(this))
            {
                liveButton.Checked = openVolumeButton.Checked = false;
                openDumpButton.Checked = true;
                sourcesTree.Nodes.Clear();
                pictureBox.Hide();
                if (LoadVolumeDump(dumpDlg.FileName))
                {
                    TreeNode root = sourcesTree.Nodes.Add(_volumeDump.volume, _volumeDump.volume, "Volume", "Volume");
                    root.Tag = new NodeTag(NodeType.ntVolume);
                    UpdateVolumeInfo(root);
                }
            }
        }

    }
}
