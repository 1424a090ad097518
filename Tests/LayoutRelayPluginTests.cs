// the layout, relay and telemetry plug-ins (027, 028, 047, 048, 053) as the console reaches them: 025's
// ManagerImpl, connected to the server stand-in that ServerSetUp starts, finds them in bin/ through its loader;
// their objects sit in a role of the shared database's GUI manager, the relay is the one of a virtual device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using garvito.ru.Notification;
using GuiClient;
using NUnit.Framework;
using _New = garvito.ru.InfraServer._New;

[TestFixture]
public class LayoutRelayPluginTests
{
    private const string Role = "PluginsA";
    private IRoot _root;
    private IIpDevice _device;
    private Form _form;
    private string _relay;
    private readonly List<Form> _windows = new List<Form>();

    private ManagerImpl Connect()
    {
        return ConsolePluginsTests.Connect(_form);
    }

    [TestFixtureSetUp]
    public void CreateObjects()
    {
        _form = new Form();
        _root = Root.CreateRoot("127.0.0.1", Utils.NgpPortBase, "INFO", null);
        _device = BusinessLayerJobsTests.CreateVirtualDevice(_root.Domain.SponsorNode, "Plug-ins device");
        _relay = _device.Name + "/StateControl.relay0:0";
        ManagerImpl manager = Connect();
        manager.CreateRole(Role);
        // 025 refuses to create a role's objects itself (GetConfigRepository), so they are made in the role's
        // repository with the document their configurator gives on Reset, as CreateNewConfiguration takes it.
        var gui = new GuiManagerNew(manager.RootContainer, manager.Transaction, manager.BatchLoader);
        foreach (string type in new[] { "RelayControl", "TelemetryControl", "LAYOUT" })
        {
            string uid = "roles/" + Role + "/" + type + ".1";
            var data = new MemoryStream();
            IConfigurator configurator = manager.CreateConfigurator(uid);
            if (!(configurator is FallbackConfigurator))
            {
                string[] dependencies; ServiceOffer[] offers; Dictionary<string, int> features;
                configurator.ResetConfiguration();
                configurator.SaveConfiguration(data, out dependencies, out offers, out features);
            }
            var meta = new MetaConfig(new omg.org.CosNaming.NameComponent[0][], StartupType.AUTOMATIC, "", 0, new LogStreamInfo[0],
                new FriendlyName(type + " 1", type + " 1"), new SLicensedFeature[0]);
            gui.GetConfigRepository(Role).CreateConfig(CorbaHelpers.StringToCosName(uid), new _New.SMainConfig("text/xml", "utf-8", data.ToArray()),
                meta, new OfferInfo[0]);
        }
    }

    [TestFixtureTearDown]
    public void DeleteDevice()
    {
        _root.Domain.SponsorNode.IpDevices.Delete(_device);
        _root.Dispose();
        _form.Dispose();
    }

    /// <summary>The configurator container of the object, shown in a window as the console shows it (its Load fills the names).</summary>
    private Control Open(ManagerImpl manager, string uid)
    {
        Control container = manager.CreateConfiguratorControl(uid);
        container.Dock = DockStyle.Fill;
        var window = new Form();
        _windows.Add(window);
        window.Controls.Add(container);
        window.Show();
        Application.DoEvents();
        return container;
    }

    [TearDown]
    public void CloseWindows()
    {
        foreach (Form window in _windows)
            window.Dispose();
        _windows.Clear();
    }

    private static void Save(Control container)
    {
        Button save = Tests.Programs.Descendants(container).OfType<Button>().First(b => b.Text == "Save");
        Assert.IsTrue(save.Enabled, "the change enables Save");
        save.PerformClick();
        Assert.IsFalse(save.Enabled, "saved");
    }

    /// <summary>The relay control shows the device's relay as a button with that caption.</summary>
    private void ConfigureRelayControl(string caption)
    {
        Control container = Open(Connect(), "roles/" + Role + "/RelayControl.1");
        DataGridViewRow row = Tests.Programs.Descendants(container).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == _relay);
        Assert.AreEqual("Plug-ins device relay0:0", row.Cells[2].Value);
        row.Cells[0].Value = true;
        row.Cells[3].Value = caption;
        Save(container);
    }

    [Test]
    public void RelayConfiguratorListsTheNodesRelaysAndReadsBackWhatItSaved()
    {
        ConfigureRelayControl("Gate");

        Control container = Open(Connect(), "roles/" + Role + "/RelayControl.1");
        DataGridViewRow row = Tests.Programs.Descendants(container).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == _relay);
        Assert.AreEqual(true, row.Cells[0].Value);
        Assert.AreEqual("Gate", row.Cells[3].Value);
    }

    [Test]
    public void LayoutKeepsItsObjectsAndOpensTheirUiObjectsWhoseRelayButtonSetsAndShowsTheState()
    {
        ConfigureRelayControl("Door");
        Control container = Open(Connect(), "roles/" + Role + "/LAYOUT.1");
        DataGridView grid = Tests.Programs.Descendants(container).OfType<DataGridView>().Single();
        CollectionAssert.AreEquivalent(new[] { "RelayControl.1", "TelemetryControl.1" },
            grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Tag), "the role's objects, the layout aside");
        foreach (DataGridViewRow row in grid.Rows)
            row.Cells[0].Value = true;
        Save(container);

        ManagerImpl manager = Connect();
        container = Open(manager, "roles/" + Role + "/LAYOUT.1");
        Assert.IsTrue(Tests.Programs.Descendants(container).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().All(r => (bool)r.Cells[0].Value), "read back");

        // View: the layout as the run mode starts it, with the relay's UI object enabled.
        IUserObject layout = manager.CreateUserObject("roles/" + Role + "/LAYOUT.1");
        layout.Init(null, null, new MemoryStream());
        layout.ShowForm(_form);
        try
        {
            Assert.AreEqual("TELEMETRY_CONTROL_UI.TelemetryControlUI", ((ILayout)layout).GetUserObject("TelemetryControl.1").GetType().FullName);
            var relayUi = (Form)((ILayout)layout).GetUserObject("RelayControl.1");
            CheckBox button = Tests.Programs.Descendants(relayUi).OfType<CheckBox>().Single();
            Assert.AreEqual("Door", Tests.Programs.Descendants(relayUi).OfType<Label>().Single().Text);

            button.Checked = true;
            Tests.Programs.WaitFor(() => button.Text == "ON");
            var control = (garvito.ru.Notification.StateControl)manager.RootContainer.FindExternalObject(_relay);
            Assert.IsTrue(control.CurrentState);
            button.Checked = false;
            Tests.Programs.WaitFor(() => button.Text == "OFF");
            Assert.IsFalse(control.CurrentState);

            // The button takes its own relay's state events only.
            var consumer = ((Dictionary<string, CommonNotification.ActiveConsumer>)relayUi.GetType().GetField("consumersDictionary").GetValue(relayUi)).Values.Single();
            Func<string, EStateControlChange, _Event> stateEvent = (source, change) =>
                new _Event { Body = new StateEvent(source, change, new garvito.ru.Notification.DateTime("20260101T000000.000")) };
            consumer.ScheduleServiceEvent(stateEvent(_device.Name + "/StateControl.relay0:1", EStateControlChange.SC_ON).Body);
            consumer.ScheduleServiceEvent(stateEvent(_relay, EStateControlChange.SC_ON).Body);
            Tests.Programs.WaitFor(() => button.Text == "ON");
            consumer.ScheduleServiceEvent(stateEvent(_device.Name + "/StateControl.relay0:1", EStateControlChange.SC_OFF).Body);
            Thread.Sleep(500);
            Application.DoEvents();
            Assert.AreEqual("ON", button.Text);
        }
        finally
        {
            layout.Dispose();
        }
    }
}
