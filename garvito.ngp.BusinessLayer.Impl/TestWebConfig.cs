/*
 * Round-trips WebServerCfg values through a WebServerConfigurator for the admin helper's own host.
 * Fixture setup saves the current configuration and teardown writes it back, so these tests, which
 * write to the live server, restore the saved settings once the fixture finishes. Both setup and
 * teardown return early when no admin helper is available.
 */
using System;
using NUnit.Framework;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using Utils = Testing.Utils;

[TestFixture]
public class TestWebConfig
{
    private WebServerCfg _initial;
    private WebServerConfigurator _configurator;

    [Test]
    public void Empty()
    {
        // Asserting the helper here turns a missing admin connection into a plain failure, since
        // Setup then leaves _configurator null.
        Assert.IsNotNull(Utils.AdminHelper);
        _configurator.Config = new WebServerCfg();
        // Relies on the setter's conversion, which stores a null User as string.Empty.
        Assert.AreEqual(_configurator.Config.User, string.Empty);
    }

    [Test]
    public void Simple()
    {
        Assert.IsNotNull(Utils.AdminHelper);
        var test = new WebServerCfg
            {
                Active = false,
                Port = 999,
                Prefix = "some prefix",
                StreamsLimit = 100,
                MaxDelayInSecond = 1000,
                User = "user",
                Password = "pass",
            };

        _configurator.Config = test;
        WebServerCfg cfg = _configurator.Config;

        Assert.AreEqual(test.Active, cfg.Active);
        Assert.AreEqual(test.Port, cfg.Port);
        Assert.AreEqual(test.Prefix, cfg.Prefix);
        Assert.AreEqual(test.StreamsLimit, cfg.StreamsLimit);
        Assert.AreEqual(test.MaxDelayInSecond, cfg.MaxDelayInSecond);
        Assert.AreEqual(test.User, cfg.User);
        Assert.AreEqual(test.Password, cfg.Password);
    }

    [Test]
    public void StartStop()
    {
        Assert.IsNotNull(Utils.AdminHelper);
        WebServerCfg original = _configurator.Config;

        WebServerCfg modified = original;
        // Started is not kept in the stored XML: the setter starts or stops the service and the
        // getter reads the service status back, so this toggles the running state and the second
        // write restores it.
        modified.Started = !original.Started;

        _configurator.Config = modified;
        Assert.AreEqual(_configurator.Config.Started, modified.Started);

        _configurator.Config = original;
        Assert.AreEqual(_configurator.Config.Started, original.Started);
    }

    [Test]
    public void Group()
    {
        Assert.IsNotNull(Utils.AdminHelper);
        Guid group = Guid.NewGuid();
        WebServerCfg original = _configurator.Config;

        WebServerCfg modified = original;
        // A fresh Guid makes the read-back check meaningful, and the value passes through
        // RawConfig's byte swap on the way out and back.
        modified.Group = group;

        _configurator.Config = modified;
        Assert.AreEqual(_configurator.Config.Group, group);
    }

    [TestFixtureSetUp]
    public void Setup()
    {
        if (Utils.AdminHelper == null)
        {
            return;
        }

        _configurator = new WebServerConfigurator(
            Utils.AdminHelper, Utils.AdminHelper.HostName);

        _initial = _configurator.Config;
    }

    [TestFixtureTearDown]
    public void Teardown()
    {
        if (Utils.AdminHelper == null)
        {
            return;
        }

        _configurator.Config = _initial;
    }
}
