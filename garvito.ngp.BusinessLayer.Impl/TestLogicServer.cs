/*
 * NUnit tests for TimeoutSwitcher callback timing, for sending an EventsCleanupState event through
 * a notification sink, and for running EventsCleaner against live shared configuration. The second
 * and third tests return early without asserting when Utils.AdminHelper is null, so they only
 * exercise anything in an environment where it is available.
 */
using System;
using System.Threading;
using NUnit.Framework;

using garvito.ngp.BusinessLayer.Impl.ServerSide;
using Testing;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ru.Notification;
using garvito.ru.NVRBL;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer;
using TimeSpan = System.TimeSpan;

[TestFixture]
public class TestLogicServer
{
    [Test]
    public void TestTimeoutSwitcher()
    {
        TimeoutSwitcher activityChecker;
        // test1
        int counter = 0;
        // With a zero timeout and the flag true, the callback may fire from the timer or at
        // Dispose, but it must have run exactly once after Dispose.
        activityChecker =
            new TimeoutSwitcher(TimeSpan.Zero,
            true, delegate
            {
                Assert.AreEqual(++counter, 1);
            }
            );
        Thread.Sleep(TimeSpan.FromMilliseconds(100));
        Assert.IsTrue((counter == 0) || (1 == counter));
        activityChecker.Dispose();
        Assert.AreEqual(counter, 1);
        // test2
        counter = 0;
        // A day-long timeout never elapses here, so the single expected call must come from
        // Dispose, because the flag is true.
        activityChecker = new TimeoutSwitcher(TimeSpan.FromDays(1),
            true, delegate
            {
                Assert.AreEqual(++counter, 1);
            }
            );
        activityChecker.Dispose();
        Assert.AreEqual(counter, 1);
        // test3
        activityChecker = new TimeoutSwitcher(TimeSpan.FromDays(1),
            false, delegate
            {
                Assert.Fail("Invalid behavior");
            }
            );
        // With the flag false, disposing before the timeout elapses must not invoke the callback.
        activityChecker.Dispose();
        // test4
        counter = 0;
        // The overload with a 10 ms second interval is expected to fire repeatedly, more than once
        // within 100 ms.
        activityChecker = new
            TimeoutSwitcher(TimeSpan.Zero, TimeSpan.FromMilliseconds(10), delegate
            {
                counter++;
            }
        );
        Thread.Sleep(TimeSpan.FromMilliseconds(100));
        Assert.IsTrue(counter> 1);
        activityChecker.Dispose();

    }
    
    [Test]
    public void TestSinkConnection()
    {
        if (Utils.AdminHelper == null)
            return;
        CommonNotification.SinkConnection sink = new CommonNotification.SinkConnection(Utils.AdminHelper.ConfigContainer, "ExecutionManager/EventChannel");
        EventsCleanupState es;
        es.AutomaticMode = false;
        es.Timestamp = new garvito.ru.Notification.DateTime(garvito.ngp.Common.Utils.ToPosixString(System.DateTime.Now));
        es.Host = "Fake";
        try
        {
            // A type mismatch reported by the channel is turned into a test failure.
            sink.SendEvents(new object[] { es });
        }
        catch (garvito.ru.Notification.EventTypeMismatch exc)
        {
            Assert.Fail(exc.Message);
        }
        sink.Dispose();
    }

    /// <summary>
    /// Reads the shared configuration, changes only the NvrLogic cleanup period, and writes the
    /// whole configuration back.
    /// </summary>
    void ChangePeriod(SharedConfigHelper sharedConfigHelper, TimeSpan value)
    {
        SharedConfig cfg = null;
        sharedConfigHelper.GetConfig(out cfg);
        cfg.NvrLogic.EventCleanupPeriod = value;
        sharedConfigHelper.SetConfig(cfg);
    }

    void OnEventCleanup(object sender, EventsCleanupArgs args)
    {
        Assert.IsNotNull(sender);
        Assert.IsNotEmpty(args.Host);
        System.DateTime timestamp = args.Timestamp;
        Assert.AreEqual(timestamp.Month, System.DateTime.UtcNow.Month);
        Assert.IsTrue(args.IsAuto);
    }
 

    [Test]
    public void TestEventsCleaner()
    {
        if (Utils.AdminHelper == null)
            return;


        Host host = (Host)((Root)Root.CreateRoot(garvito.ngp.Common.Utils.NgpSponsorEndpoints, "Info", null)).Domain.SponsorNode;
        host.EventsCleanup += OnEventCleanup;

        SharedConfigHelper configHelper =
            new SharedConfigHelper(new CommonNotification.ActiveConsumerFactory(Utils.AdminHelper.ConfigContainer), Utils.AdminHelper);
        // The period is shortened before the cleaner starts and changed again while it runs, so
        // both start-up and a live period change are exercised.
        ChangePeriod(configHelper, TimeSpan.FromMilliseconds(2));

        garvito.ru.ORM.AsipDatabase database
             = (Utils.AdminHelper.RootContainer.FindExternalObject("AsipDatabase")
                as garvito.ru.ORM.AsipDatabase);
        EventsCleaner cleaner = new 
            EventsCleaner(database,
            Utils.AdminHelper, host.Name, configHelper);
        Thread.Sleep(TimeSpan.FromMilliseconds(300));
        ChangePeriod(configHelper, TimeSpan.FromMilliseconds(1));
        Thread.Sleep(TimeSpan.FromMilliseconds(300));
        // Teardown runs in reverse order of setup, with the handler detached before the host is
        // disposed.
        cleaner.Dispose();
        configHelper.Dispose();
        host.EventsCleanup -= OnEventCleanup;
        host.Dispose();
    }
}
