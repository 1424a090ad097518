// the console's plug-ins 034 and 036 through 025's real classes, as the console drives them (a ManagerImpl
// connected to the server stand-in that ServerSetUp starts; the loader finds the plug-in DLLs in bin/; objects
// created through CreateNewConfiguration, opened with CreateConfiguratorControl, saved with the container's Save),
// and 037's storage monitor over the stand-in's multimedia storage; plus the export configurator's list mappings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ConfiguratorInterface;
using StartupType = garvito.ru.InfraServer.StartupType;
using garvito.ru.InfraServer._New;
using NUnit.Framework;

[TestFixture]
public class ConsolePluginsTests
{
    private static readonly string Node = Environment.MachineName.ToUpperInvariant();

    /// <summary>A manager connected as the console connects, its plug-ins searched in bin/.</summary>
    internal static GuiClient.ManagerImpl Connect(Form owner = null)
    {
        return new GuiClient.ManagerImpl(owner, "iiop:1.2@127.0.0.1:" + Environment.GetEnvironmentVariable("NGP_PORT_BASE"),
            new GuiClient.ClientEnvironment("Tests", new[] { "--search-path=" + Tests.Programs.BinDir }), null);
    }

    private static T Find<T>(Control root) where T : class
    {
        return root as T ?? Tests.Programs.Descendants(root).OfType<T>().FirstOrDefault();
    }

    /// <summary>Opens the object's configurator in a shown window (the container fills its names on Load) and runs the action.</summary>
    private static void Open(GuiClient.ManagerImpl manager, string name, Action<Control> action)
    {
        using (var form = new Form())
        {
            Control container = manager.CreateConfiguratorControl(name);
            form.Controls.Add(container);
            form.Show();
            Application.DoEvents();
            action(container);
            manager.DisposeConfigurator();
        }
    }

    private static void Save(Control container)
    {
        Button save = (Button)container.Controls.Find("buttonSave", true)[0];
        Assert.IsTrue(save.Enabled);
        save.PerformClick();
        Application.DoEvents();
        Assert.IsFalse(save.Enabled);
    }

    [Test]
    public void ExportAgentConfiguratorSavesAndReadsBackAndOffersTheAgent()
    {
        string name = "hosts/" + Node + "/MMExportAgent.1";
        Assert.IsNotNull(Connect().CreateNewConfiguration(name, null, StartupType.MANUAL, "", ""));
        Open(Connect(), name, container =>
        {
            Assert.AreEqual("MMExportAgentConfigurator", Find<IConfigurator>(container).GetType().Name);
            container.Controls.Find("_imageFolderCtrl", true)[0].Text = "/srv/export/images";
            Save(container);
            ((NumericUpDown)container.Controls.Find("_fileSizeCtrl", true)[0]).Value = 1024;
            Save(container);
        });
        Open(Connect(), name, container =>
        {
            Assert.AreEqual("/srv/export/images", container.Controls.Find("_imageFolderCtrl", true)[0].Text);
            Assert.AreEqual(1024, ((NumericUpDown)container.Controls.Find("_fileSizeCtrl", true)[0]).Value);
        });
        Assert.That(Connect().FindObjects("MultimediaExport", "").Select(o => o.uid), Contains.Item(name + "/ExportService"));
    }

    [Test]
    public void MmssConfiguratorsOpenTheirTypesAndAFieldIsSavedAndReadBack()
    {
        var types = new Dictionary<string, string> {
            { "VideoMonitor", "VideoMonitorLinux" }, { "MMFilePlayer", "MMFilePlayer" }, { "AudioEncoder", "AudioEncoderGUI" },
            { "AudioGrabber", "AudioGrabber" }, { "V4L2Grabber", "V4L2GUI" }, { "VideoEncoder", "EncoderGUI" },
            { "VideoDecoder", "DecoderGUI" }, { "AudioMonitor", "AudioMonitor" }, { "AVIFilePlayer", "AviPlayer" },
            { "AudioDecoder", "DecoderGUI" }, { "VideowallCoordinator", "Videowall" } };
        GuiClient.ManagerImpl manager = Connect();
        foreach (var type in types)
        {
            string name = "hosts/" + Node + "/" + type.Key + ".1";
            Assert.IsNotNull(manager.CreateNewConfiguration(name, null, StartupType.MANUAL, "", ""), type.Key);
            Open(manager, name, container => Assert.AreEqual(type.Value, Find<IConfigurator>(container).GetType().Name, type.Key));
        }
        string monitor = "hosts/" + Node + "/VideoMonitor.1";
        Open(Connect(), monitor, container =>
        {
            var grid = Find<PropertyGrid>(container);
            PropertyDescriptorOf(grid, "nWidth").SetValue(grid.SelectedObject, 1024);
            Save(container);
        });
        Open(Connect(), monitor, container =>
        {
            var grid = Find<PropertyGrid>(container);
            grid.Refresh(); // as the grid's error dialog does when it disables the form
            Assert.AreEqual(1024, PropertyDescriptorOf(grid, "nWidth").GetValue(grid.SelectedObject));
        });
        Assert.That(Connect().FindObjects("VideowallCoordinator", "").Select(o => o.uid),
            Contains.Item("hosts/" + Node + "/VideowallCoordinator.1/Coordinator"));
    }

    /// <summary>The descriptor of the grid's row of that name (as the grid shows it).</summary>
    private static System.ComponentModel.PropertyDescriptor PropertyDescriptorOf(PropertyGrid grid, string name)
    {
        GridItem root = grid.SelectedGridItem;
        while (root.Parent != null)
            root = root.Parent;
        Func<GridItem, GridItem> find = null;
        find = item => item.Label == name ? item : item.GridItems.Cast<GridItem>().Select(find).FirstOrDefault(i => i != null);
        return find(root).PropertyDescriptor;
    }

    [Test]
    public void ExportConfiguratorMapsStoredValuesToListPositionsAndBack()
    {
        IConfigurator configurator = new MMEXPORT_AGENT_CONFIGURATOR.MMExportAgentConfiguratorFactory().CreateConfigurator(null, "hosts/N/MMExportAgent.1");
        var stored = new MMEXPORT_AGENT_CONFIGURATOR.MMExportAgentConfig { VideoFileFormat = 3, ImageFileFormat = 5, VideoCodec = "MPEG4", VideoCompression = 6, FrameFrequency = 3 };
        var stream = new MemoryStream();
        stored.Serialize(stream);
        configurator.LoadConfiguration(new MemoryStream(stream.ToArray()));
        var saved = new MemoryStream();
        string[] dependencies;
        ServiceOffer[] offers;
        Dictionary<string, int> features;
        configurator.SaveConfiguration(saved, out dependencies, out offers, out features);
        var back = (MMEXPORT_AGENT_CONFIGURATOR.MMExportAgentConfig)garvito.ngp.Common.Config.BoostConfig.Deserialize(
            new MemoryStream(saved.ToArray()), typeof(MMEXPORT_AGENT_CONFIGURATOR.MMExportAgentConfig));
        Assert.AreEqual(3, back.VideoFileFormat);
        Assert.AreEqual(1, back.ImageFileFormat);
        Assert.AreEqual("", back.VideoCodec);
        Assert.AreEqual(6, back.VideoCompression);
        Assert.AreEqual(3, back.FrameFrequency);
        Assert.AreEqual("ExportService", offers.Single().id);
    }

    /// <summary>A volume in the VideoFileSystem stand-in's layout: blocks of 1 MiB, a context of two sources, a second of one.</summary>
    private static void WriteVolume(string path, int[][] blocks)
    {
        const int blockSize = 1 << 20;
        byte[] pack = System.Text.Encoding.UTF8.GetBytes("context\t1\tGate\nsource\tA-1\tvideo\nsource\tA-2\taudio\ncontext\t2\tYard\nsource\tB-1\tvideo\n");
        using (var f = new BinaryWriter(File.Create(path)))
        {
            f.BaseStream.SetLength((long)blockSize * blocks.Length);
            foreach (uint v in new uint[] { 0xFFFF0005, 0, blockSize, 4160, (uint)pack.Length })
                f.Write(v);
            f.Seek(4160, SeekOrigin.Begin);
            f.Write(pack);
            for (int i = 0; i < blocks.Length; i++)
            {
                f.Seek(i * blockSize + 4096, SeekOrigin.Begin);
                foreach (int v in blocks[i])
                    f.Write(v);
            }
        }
    }

    [Test]
    public void StorageMonitorListsTheStoragesAndOpensAVolumesDump()
    {
        string dir = Path.Combine(Path.GetTempPath(), "storage" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string volume = Path.Combine(dir, "volume0.vfs").TrimStart('/');   // its name from the file browser's root "/"
        WriteVolume("/" + volume, new[] { new[] { 1, 1, 1 }, new[] { 1, 1, 3 }, new[] { 1, 2, 1 }, new[] { 0, 0, 0 } });
        string name = "hosts/" + Node + "/MultimediaStorage.1";
        GuiClient.ManagerImpl manager = Connect();
        var config = new MMSTORAGE_CONFIGURATOR.Configuration();
        config.Storage.Volumes.Data = new[] { new MMSTORAGE_CONFIGURATOR.VolumeSettings { FileName = volume, UserName = "", Password = "" } };
        var data = new MemoryStream();
        config.Serialize(data);
        var objectName = garvito.ngp.Common.ObjectName.Parse(name);
        var meta = new SMetaConfig { LauncherId = "", FriendlyName = new SFriendlyName("", ""), Dependencies = new omg.org.CosNaming.NameComponent[0][],
            LogStreams = new SLogStream[0], LicensedFeatures = new SLicensedFeature[0], AccessControlList = new SPermission[0], GroupMembershipList = new string[0] };
        var packet = new SConfigPacket(new SPacketVersion(""), objectName.ToCosName(), CONF_ALL.ConstVal, new SMainConfig("text/xml", "utf-8", data.ToArray()),
            meta, OfferBase.ConvertToOffers(new ServiceOffer[] { new Offers.MultimediaStorage("Archive") }, objectName), new SOffer[0]);
        manager.ConfigRepository.ExecuteMethod(repo => { repo.Commit(new SChangeSet(new[] { packet }, new SConfigPacket[0], new SConfigPacket[0]), "storage"); });

        string cwd = Environment.CurrentDirectory;
        Environment.CurrentDirectory = dir;
        try
        {
            using (var form = new MMStorageMonitor.mainForm(Connect()))
            {
                var tree = Find<TreeView>(form);
                TreeNode storage = tree.Nodes[name + "/MultimediaStorage"];
                TreeNode volumeNode = storage.Nodes[volume];
                typeof(MMStorageMonitor.mainForm).GetMethod("sourcesTree_NodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new object[] { tree, new TreeNodeMouseClickEventArgs(volumeNode, MouseButtons.Left, 2, 0, 0) });
                Assert.AreEqual(new[] { "[1] Gate", "[2] Yard" }, volumeNode.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                Assert.AreEqual(new[] { "[1] video", "[2] audio" }, volumeNode.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                Assert.IsTrue(File.Exists(Path.Combine(dir, volume.Replace('/', '_').Replace('.', '_') + ".XML")));
            }
        }
        finally
        {
            Environment.CurrentDirectory = cwd;
        }
    }
}
