// 033's console as its Main starts it, against the server stand-in that ServerSetUp starts: the
// window runs on a UI thread of its own, its menus are clicked as the user would (PerformClick), and the dialogs
// it opens are answered in turn by a timer on that thread. A configurator plug-in for the type "ConsoleProbe" is
// compiled into a folder the console searches (--search-path=).
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using ConfiguratorInterface;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using ManagementConsole;
using NUnit.Framework;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;

[TestFixture]
public class ManagementConsoleTests
{
    private static readonly string Node = Environment.MachineName.ToUpperInvariant();
    private MainForm _form;
    private GuiClient.ManagerImpl _manager;
    private readonly ConcurrentQueue<Action<Form>> _answers = new ConcurrentQueue<Action<Form>>();
    private readonly List<string> _answered = new List<string>();
    private static int _id = new Random().Next(100, 100000);

    [TestFixtureSetUp]
    public void Open()
    {
        string plugins = Path.Combine(Path.GetTempPath(), "console-plugins-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(plugins);
        var options = new CompilerParameters(new[] { typeof(IConfigurator).Assembly.Location, "System.dll", "System.Windows.Forms.dll" },
            Path.Combine(plugins, "ConsoleProbe.dll"));
        var result = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(options,
            "using ConfiguratorInterface;\n[ConfiguratorFactory(ObjectTypeName = \"ConsoleProbe\")]\n" +
            "public class ProbeFactory : IConfiguratorFactory { public IConfigurator CreateConfigurator(IManager m, string uid) { return new ProbeConfigurator(m, uid); } }\n" +
            "public class ProbeConfigurator : FallbackConfigurator { public ProbeConfigurator(IManager m, string uid) : base(m, uid) {} }\n");
        Assert.That(result.Errors.HasErrors, Is.False, string.Join("\n", result.Errors.Cast<CompilerError>()));

        Answer(f => Login(f, "wrong"));
        Answer(f => f.DialogResult = DialogResult.OK);
        Answer(f => Login(f, "admin"));
        var shown = new ManualResetEvent(false);
        var ui = new Thread(() =>
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate { AnswerOpenDialog(); };
            timer.Start();
            _form = new MainForm(new GuiClient.ClientEnvironment("ManagementConsole", new[] { "--search-path=" + plugins }));
            _form.Shown += delegate { shown.Set(); };
            Application.Run(_form);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.IsBackground = true;
        ui.Start();
        Assert.That(shown.WaitOne(60000), Is.True, "the console did not open");
        _manager = Tests.Programs.Field<GuiClient.ManagerImpl>(_form, "manager");
    }

    [TestFixtureTearDown]
    public void Close()
    {
        if (_form != null)
            _form.BeginInvoke((Action)_form.Close);
    }

    private static void Login(Form dialog, string password)
    {
        Tests.Programs.Field<TextBox>(dialog, "endpoints").Text = "iiop:1.2@127.0.0.1:" + Environment.GetEnvironmentVariable("NGP_PORT_BASE");
        Tests.Programs.Field<TextBox>(dialog, "userName").Text = "admin";
        Tests.Programs.Field<TextBox>(dialog, "password").Text = password;
        dialog.DialogResult = DialogResult.OK;
    }

    private void Answer(Action<Form> answer)
    {
        _answers.Enqueue(answer);
    }

    /// <summary>The next scripted answer goes to the modal dialog open on the console's thread.</summary>
    private void AnswerOpenDialog()
    {
        Action<Form> answer;
        foreach (Form dialog in new ArrayList(Application.OpenForms))
        {
            if (dialog.Modal && dialog.Visible && dialog.DialogResult == DialogResult.None && _answers.TryDequeue(out answer))
            {
                lock (_answered)
                    _answered.Add(dialog.GetType().Name + ":" + dialog.Text);
                answer(dialog);
            }
        }
    }

    private T OnUi<T>(Func<T> f)
    {
        return (T)_form.Invoke(f);
    }

    private void OnUi(Action a)
    {
        _form.Invoke(a);
    }

    private void WaitFor(Func<bool> condition, string what)
    {
        for (int i = 0; i < 200 && !OnUi(condition); i++)
            Thread.Sleep(100);
        Assert.That(OnUi(condition), Is.True, what);
        Assert.That(_answers, Is.Empty, "a dialog was not opened");
    }

    private TreeView Tree
    {
        get { return Tests.Programs.Field<TreeView>(_form, "theTreeView"); }
    }

    private TreeNode HostNode
    {
        get { return _form.FindHostNode(Node); }
    }

    private TreeNode ObjectNode(string uid)
    {
        return Tree.Nodes.Find(uid, true).FirstOrDefault();
    }

    private EStatus Status(string uid)
    {
        return ((IObjectInfo)ObjectNode(uid).Tag).status;
    }

    private Control Panel
    {
        get { return Tests.Programs.Field<SplitContainer>(_form, "splitContainer").Panel2; }
    }

    private ConfigRepository LocalRepository
    {
        get { return ((ConfigManager)_manager.ResolveObject("hosts/" + Node + "/ConfigManagement/Manager")).ConfigRepository(); }
    }

    private static void Click(ToolStripItemCollection items, string name)
    {
        items.Cast<ToolStripItem>().First(i => i.Name == name || i.Text == name).PerformClick();
    }

    /// <summary>Host menu, Create Object, the package's type (Services, File browser); the dialog gets the id and Manual startup.</summary>
    private string CreateObject(string package = "Services", string type = "File browser", string typeId = "FileBrowser")
    {
        string id = (++_id).ToString();
        Answer(f => { Tests.Programs.Field<TextBox>(f, "id").Text = id; Tests.Programs.Field<ComboBox>(f, "startupType").SelectedIndex = 1; f.DialogResult = DialogResult.OK; });
        OnUi(() =>
        {
            Tree.SelectedNode = HostNode.Parent;   // the host's menu opens while its domain is selected
            _form.hostContextMenu_Opening(HostNode.ContextMenuStrip, new CancelEventArgs());
            var create = (ToolStripMenuItem)HostNode.ContextMenuStrip.Items[Node];
            Tests.Programs.Call(_form, "createObjectItem_DropDownOpening", create, EventArgs.Empty);
            Click(((ToolStripMenuItem)create.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == package)).DropDownItems, type);
        });
        string uid = "hosts/" + Node + "/" + typeId + "." + id;
        WaitFor(() => ObjectNode(uid) != null, "the new object in the tree");
        return uid;
    }

    /// <summary>Commits a file browser with the next id and its friendly names to the node's repository; returns the id.</summary>
    private string CommitFileBrowser()
    {
        string id = (++_id).ToString();
        SConfigPacket packet = GuiClient.ConfigPacket.Empty();
        packet.ServiceName = CorbaHelpers.StringToCosName("hosts/" + Node + "/FileBrowser." + id);
        packet.Meta.FriendlyName = new SFriendlyName("%r [%i]", "%p/%F");
        packet.Mask = CONF_MAIN.ConstVal | CONF_META.ConstVal;
        LocalRepository.Commit(new SChangeSet(new[] { packet }, new SConfigPacket[0], new SConfigPacket[0]), "");
        return id;
    }

    private void ClickObjectMenu(string uid, string item)
    {
        OnUi(() =>
        {
            Tree.SelectedNode = ObjectNode(uid);
            Click(Tree.SelectedNode.ContextMenuStrip.Items, item);
        });
    }

    [Test]
    public void LoginRefusesAWrongPasswordWithTheMessageAndAsksAgain()
    {
        Assert.That(_answered.Take(3), Is.EqualTo(new[] { "ConnectionDialog:Connect to", "MessageBoxForm:Authentication Error!", "ConnectionDialog:Connect to" }));
        Assert.That(_manager, Is.Not.Null);
    }

    [Test]
    public void SystemTabShowsTheDomainItsNodeAndItsObjectsByFriendlyNameAndTheHostPanel()
    {
        string id = CommitFileBrowser();
        string uid = "hosts/" + Node + "/FileBrowser." + id;

        WaitFor(() => ObjectNode(uid) != null, "the object in the tree");
        Assert.That(OnUi(() => HostNode.Parent.Text), Is.EqualTo(_manager.GetDomain()));
        Assert.That(OnUi(() => ObjectNode(uid).Text), Is.EqualTo("File browser [" + id + "]"));
        Assert.That(_manager.GetFriendlyName(uid, true), Is.EqualTo(Node + "/File browser [" + id + "]"));
        OnUi(() => Tree.SelectedNode = HostNode);
        Assert.That(OnUi(() => Panel.Controls.OfType<HostViewPanel>().Any()), Is.True);
    }

    [Test]
    public void AnObjectNamedInTheDomainIsReadFromItsOwnNode()
    {
        string id = CommitFileBrowser();
        string global = "domains/" + _manager.GetDomain() + "/" + Node + "/FileBrowser." + id;
        Assert.That(_manager.GetFriendlyName(global, true), Is.EqualTo(Node + "/File browser [" + id + "]"));
    }

    [Test]
    public void AHostIsAddedByNameAndRemovedThroughTicketsAndTheTreeFollows()
    {
        string host = "CONSOLE-HOST-" + (++_id);
        Answer(f => { Tests.Programs.Field<TextBox>(f, "hostName").Text = host; f.DialogResult = DialogResult.OK; });
        OnUi(() =>
        {
            var menu = Tests.Programs.Field<ContextMenuStrip>(_form, "m_domainMenu");
            Tests.Programs.Call(_form, "domainItem_Opening", menu, new CancelEventArgs());
            Click(Tests.Programs.Field<ToolStripMenuItem>(_form, "m_addHostMenuItem").DropDownItems, "ByName");
        });
        WaitFor(() => _form.FindHostNode(host) != null && _form.FindHostNode(host).Parent == HostNode.Parent, "the host in the domain");

        Answer(f => f.DialogResult = DialogResult.Yes);
        OnUi(() =>
        {
            Tree.SelectedNode = _form.FindHostNode(host);
            Click(Tree.SelectedNode.ContextMenuStrip.Items, "RemoveHost");
        });
        WaitFor(() => _form.FindHostNode(host) == null, "the host gone");
    }

    [Test]
    public void AHostsRemoveActsOnItsOwnHostWhileAnotherIsSelected()
    {
        string[] hosts = { "CONSOLE-HOST-" + (++_id), "CONSOLE-HOST-" + (++_id) };
        foreach (string host in hosts)
        {
            Answer(f => { Tests.Programs.Field<TextBox>(f, "hostName").Text = host; f.DialogResult = DialogResult.OK; });
            OnUi(() =>
            {
                Tests.Programs.Call(_form, "domainItem_Opening", Tests.Programs.Field<ContextMenuStrip>(_form, "m_domainMenu"), new CancelEventArgs());
                Click(Tests.Programs.Field<ToolStripMenuItem>(_form, "m_addHostMenuItem").DropDownItems, "ByName");
            });
            WaitFor(() => _form.FindHostNode(host) != null && _form.FindHostNode(host).Parent == HostNode.Parent, "the host in the domain");
        }

        Answer(f => f.DialogResult = DialogResult.Yes);
        OnUi(() =>
        {
            Tree.SelectedNode = _form.FindHostNode(hosts[0]);   // a right-click does not select the host whose menu opens
            Click(_form.FindHostNode(hosts[1]).ContextMenuStrip.Items, "RemoveHost");
        });
        WaitFor(() => _form.FindHostNode(hosts[1]) == null, "the menu's host gone");
        Assert.That(OnUi(() => _form.FindHostNode(hosts[0])), Is.Not.Null, "the selected host kept");
        Answer(f => f.DialogResult = DialogResult.Yes);
        OnUi(() => Click(_form.FindHostNode(hosts[0]).ContextMenuStrip.Items, "RemoveHost"));
        WaitFor(() => _form.FindHostNode(hosts[0]) == null, "the other host gone");
    }

    [Test]
    public void AnObjectIsCreatedClonedStartedAndStoppedWithAndWithoutDependenciesAndDeleted()
    {
        CreateObject("Archive", "Multimedia storage", "MultimediaStorage");
        CreateObject("Archive", "Export agent", "MMExportAgent");
        string first = CreateObject();
        Assert.That(OnUi(() => Tree.SelectedNode.Name), Is.EqualTo(first));
        string id = (++_id).ToString();
        Answer(f => { Tests.Programs.Field<TextBox>(f, "id").Text = id; Tests.Programs.Field<ComboBox>(f, "startupType").SelectedIndex = 1; f.DialogResult = DialogResult.OK; });
        ClickObjectMenu(first, "cloneToolStripMenuItem");
        string clone = "hosts/" + Node + "/FileBrowser." + id;
        WaitFor(() => ObjectNode(clone) != null, "the clone in the tree");

        // The clone depends on the first object (set in its meta configuration on the server).
        SConfigPacket meta = LocalRepository.GetConfigPart(CorbaHelpers.StringToCosName(clone), CONF_META.ConstVal);
        meta.Meta.Dependencies = new[] { CorbaHelpers.StringToCosName(first) };
        meta.Mask = CONF_META.ConstVal;
        LocalRepository.Commit(new SChangeSet(new SConfigPacket[0], new[] { meta }, new SConfigPacket[0]), "");

        ClickObjectMenu(clone, "startWithDepItem");
        WaitFor(() => Status(first) == EStatus.ES_RUNNING && Status(clone) == EStatus.ES_RUNNING, "both started");
        ClickObjectMenu(first, "stopWithDepItem");
        WaitFor(() => Status(first) == EStatus.ES_STOPPED && Status(clone) == EStatus.ES_STOPPED, "both stopped");
        ClickObjectMenu(clone, "startMenuItem");
        WaitFor(() => Status(clone) == EStatus.ES_RUNNING, "the clone started");
        Assert.That(OnUi(() => Status(first)), Is.EqualTo(EStatus.ES_STOPPED));
        ClickObjectMenu(clone, "stopMenuItem");
        WaitFor(() => Status(clone) == EStatus.ES_STOPPED, "the clone stopped");

        foreach (string uid in new[] { clone, first })
        {
            Answer(f => f.DialogResult = DialogResult.OK);
            ClickObjectMenu(uid, "deleteMenuItem");
            WaitFor(() => ObjectNode(uid) == null, "the object gone");
        }
        Assert.That(LocalRepository.GetAllNames().Select(n => n[0].kind), Has.None.EqualTo(id));
    }

    [Test]
    public void ARoleIsCreatedShownWithItsControlAndDeleted()
    {
        string role = "Operators" + (++_id);
        var roles = Tests.Programs.Field<TreeView>(_form, "treeRoles");
        var tabs = Tests.Programs.Field<TabControl>(_form, "tabMain");
        OnUi(() => tabs.SelectedIndex = 1);
        Answer(f => { Tests.Programs.Field<TextBox>(f, "roleName").Text = role; f.DialogResult = DialogResult.OK; });
        OnUi(() => Tests.Programs.Field<ToolStripMenuItem>(_form, "addRoleItem").PerformClick());
        WaitFor(() => roles.SelectedNode != null && roles.SelectedNode.Name == role, "the role selected");
        Assert.That(OnUi(() => Tests.Programs.Field<SplitContainer>(_form, "splitContainerUsers").Panel2.Controls.OfType<GuiClient.RoleControl>().Any()), Is.True);
        Assert.That(_manager.GetRoles(), Contains.Item(role));

        Answer(f => f.DialogResult = DialogResult.OK);
        OnUi(() => Click(roles.SelectedNode.ContextMenuStrip.Items, "&Delete"));
        WaitFor(() => roles.Nodes[0].Nodes.Find(role, false).Length == 0, "the role gone");
        Assert.That(_manager.GetRoles(), Has.None.EqualTo(role));
        OnUi(() => tabs.SelectedIndex = 0);
    }

    [Test]
    public void AnObjectOpensItsTypesPluginOrTheFallbackWhoseSavedChangeIsReadBack()
    {
        string probe = "hosts/" + Node + "/ConsoleProbe." + (++_id);
        Assert.That(OnUi(() => _manager.CreateNewConfiguration(probe, null, StartupType.ST_MANUAL, "Probe", "Probe")), Is.Not.Null);
        WaitFor(() => ObjectNode(probe) != null, "the probe object in the tree");
        OnUi(() => Tree.SelectedNode = ObjectNode(probe));
        Assert.That(OnUi(() => Tests.Programs.Descendants(Panel).Select(c => c.GetType().Name).ToArray()), Contains.Item("ProbeConfigurator"));

        string uid = CreateObject();
        Assert.That(OnUi(() => Tests.Programs.Descendants(Panel).OfType<FallbackConfigurator>().Single().GetType()), Is.EqualTo(typeof(FallbackConfigurator)));
        OnUi(() =>
        {
            Tests.Programs.Field<TextBox>(Tests.Programs.Descendants(Panel).OfType<FallbackConfigurator>().Single(), "_configText").Text = "<root>/srv</root>";
            Tests.Programs.Descendants(Panel).OfType<Button>().First(b => b.Text == "Save").PerformClick();
            Tree.SelectedNode = HostNode;
            Tree.SelectedNode = ObjectNode(uid);
        });
        Assert.That(OnUi(() => Tests.Programs.Field<TextBox>(Tests.Programs.Descendants(Panel).OfType<FallbackConfigurator>().Single(), "_configText").Text), Is.EqualTo("<root>/srv</root>"));
    }

    [TestCase("hosts/N/T.1", "E_EVENT_SYSTEM_OBJECT")]
    [TestCase("domains/D/N/T.1", "E_EVENT_SYSTEM_OBJECT")]
    [TestCase("roles/R", "E_EVENT_ROLE")]
    [TestCase("roles/R/T.1", "E_EVENT_USER_OBJECT")]
    [TestCase("Owner/T.1", "E_EVENT_UNKNOWN_OBJECT")]
    public void AnEventGoesToTheTreeItsNameBelongsTo(string name, string provider)
    {
        var form = FormatterServices.GetUninitializedObject(typeof(MainForm));
        Assert.That(Tests.Programs.Call(form, "ResolveEventProvider", name).ToString(), Is.EqualTo(provider));
    }

    [Test]
    public void ASingleCommitTransactionCommitsItsObjectsAtOnceAndStartsThemAfter()
    {
        string a = "hosts/" + Node + "/FileBrowser." + (++_id), b = "hosts/" + Node + "/FileBrowser." + (++_id);
        _manager.Transaction.Begin();
        try
        {
            foreach (string uid in new[] { a, b })
                Assert.That(OnUi(() => _manager.CreateNewConfiguration(uid, null, StartupType.ST_MANUAL, "", "")), Is.Not.Null);
            _manager.ExecutionManager.Start(CorbaHelpers.StringToCosName(a), false);
            Assert.That(LocalRepository.GetAllNames().Select(CorbaHelpers.CosNameToString).ToArray(),
                Has.None.EqualTo(a.Substring(a.LastIndexOf('/') + 1)).And.None.EqualTo(b.Substring(b.LastIndexOf('/') + 1)));
        }
        finally
        {
            _manager.Transaction.Commit();
        }

        var versions = LocalRepository.GetSeveralConfigParts(new[] { a, b }.Select(CorbaHelpers.StringToCosName).ToArray(), CONF_META.ConstVal)
            .Select(p => p.Version.Id).ToArray();
        Assert.That(versions.Length, Is.EqualTo(2));
        Assert.That(versions[0], Is.EqualTo(versions[1]), "one commit");
        Assert.That(_manager.ExecutionManager.GetStatus(CorbaHelpers.StringToCosName(a)), Is.EqualTo(ServiceStatus.SS_STARTED));
        Assert.That(_manager.ExecutionManager.GetStatus(CorbaHelpers.StringToCosName(b)), Is.EqualTo(ServiceStatus.SS_STOPPED));
    }
}
