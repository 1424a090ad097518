// 044's jobs from their real entry, Root.CreateRoot, against the server stand-in that ServerSetUp starts
// (its port in NGP_PORT_BASE): sign-in, a device created, listed, changed and deleted with the events of it,
// the camera of a new device listed, renamed and gone with its device, a licence key pushed and refused, and
// the cloud's address updated.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using NUnit.Framework;

[TestFixture]
public class BusinessLayerJobsTests
{
    private IRoot _root;
    private IHost _host;

    [TestFixtureSetUp]
    public void Connect()
    {
        _root = Root.CreateRoot("127.0.0.1", int.Parse(Environment.GetEnvironmentVariable("NGP_PORT_BASE")), "INFO", null);
        _host = _root.Domain.SponsorNode;
        Assert.That(_root.Domain.Hosts.Select(h => h.Name), Contains.Item(_host.Name));
    }

    [TestFixtureTearDown]
    public void Disconnect()
    {
        _root.Dispose();
    }

    /// <summary>Creates a device of the virtual driver (one video channel) through the host's factory and waits for it.</summary>
    internal static IIpDevice CreateVirtualDevice(IHost host, string name)
    {
        var factory = host.IpDevices.CreateFactoryMethod();
        var values = new Dictionary<string, object> { { "DisplayName", name }, { "CurrentDriverName", "Virtual" },
            { "DriverVersion", "1.0.0" }, { "Vendor", "Virtual" }, { "Model", "Virtual" }, { "Firmware", "1" }, { "LANAddress", "127.0.0.1" } };
        foreach (var kv in factory.CreateParameters.PropertiesValue.Where(kv => values.ContainsKey(kv.Key.Name)))
            kv.Value.Value = values[kv.Key.Name];
        factory.Create();
        IIpDevice device = null;
        WaitFor(() => (device = host.IpDevices.FirstOrDefault(d => d.DisplayName == name)) != null);
        return device;
    }

    private static void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++)
            Thread.Sleep(100);
        Assert.IsTrue(condition());
    }

    [Test]
    public void SignInTakesTheAdministratorAndRefusesAWrongPassword()
    {
        using (var session = _root.SecurityInfoProvider.Authenticate("admin", "admin"))
            Assert.IsTrue(session.IsUnrestricted);
        Assert.Throws<AuthenticationException>(() => _root.SecurityInfoProvider.Authenticate("admin", "wrong"));
    }

    [Test]
    public void DeviceIsCreatedListedChangedAndDeletedWithItsEvents()
    {
        var events = new List<string>();
        CollectionChangeEventHandler onChange = (s, e) => { lock (events) events.Add(e.Action + " " + ((INamedComponent)e.Element).Name); };
        _host.IpDevices.CollectionChanged += onChange;
        try
        {
            IIpDevice device = CreateVirtualDevice(_host, "Jobs device");
            WaitFor(() => { lock (events) return events.Contains("Add " + device.Name); });

            bool renamed = false;
            device.DisplayNameChanged += (s, e) => renamed = true;
            var settings = device.GetSettings();
            settings.PropertiesValue.First(kv => kv.Key.Name == "DisplayName").Value.Value = "Jobs device renamed";
            settings.Save();
            WaitFor(() => renamed && _host.IpDevices.Lookup(device.Name).DisplayName == "Jobs device renamed");

            _host.IpDevices.Delete(device);
            WaitFor(() => _host.IpDevices.Lookup(device.Name) == null);
            WaitFor(() => { lock (events) return events.Contains("Remove " + device.Name); });
        }
        finally
        {
            _host.IpDevices.CollectionChanged -= onChange;
        }
    }

    [Test]
    public void CameraOfANewDeviceIsListedRenamedAndGoneWithItsDevice()
    {
        IIpDevice device = CreateVirtualDevice(_host, "Camera device");
        ICamera camera = null;
        WaitFor(() => (camera = _host.Cameras.FirstOrDefault(c => c.IpDevice == device)) != null);
        Assert.AreEqual(device.Name + "/SourceEndpoint.video:0:0", camera.Name);
        Assert.That(_root.Domain.Cameras, Contains.Item(camera));

        var settings = camera.GetSettings();
        settings.PropertiesValue.First(kv => kv.Key.Name == "DisplayName").Value.Value = "Camera renamed";
        settings.Save();
        WaitFor(() => device.DisplayName == "Camera renamed");
        settings = camera.GetSettings();
        settings.Update();
        Assert.AreEqual("Camera renamed", settings.PropertiesValue.First(kv => kv.Key.Name == "DisplayName").Value.Value);

        _host.IpDevices.Delete(device);
        WaitFor(() => _host.Cameras.Lookup(camera.Name) == null && !_root.Domain.Cameras.Contains(camera));
    }

    [Test]
    public void PushedLicenceKeyIsRefusedAndNothingIsLicensed()
    {
        var client = _host.LicenseServiceClient;
        Assert.Throws<LicenseFailedException>(() => client.DistributeLicenseKey("a key"));
        Assert.AreEqual(LicenseServiceStatus.NoLicensePresent, client.LicenseServiceStatus);
        var checker = _root.Domain.LicenseRestrictionChecker;
        checker.Start();
        WaitFor(() => checker.IsStarted);
        Assert.IsFalse(checker.LicensedFeatures().Values.SelectMany(r => r).Any(r => r.Count > 0));
        Assert.AreEqual(0, checker.LicensedFeatureNode(_host.Name, LicensedFeatureType.DeviceIpint).Count);
    }

    [Test]
    public void CloudAddressUpdateIsReportedDone()
    {
        Assert.IsTrue(_root.Domain.CloudClient.UpdateCloudUrl("http://127.0.0.1:9/"));
    }
}
