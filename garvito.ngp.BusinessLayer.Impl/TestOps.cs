/*
 * Tests for timezones stored through a manager's transactions, covering both basic timezones and
 * negation composites. Each test adds its timezones inside Begin/Add/Include/Commit, then lists
 * the ranges a TzIterator produces over a window into a List. From the calls made, Include takes
 * the composite first and its member second. Like the other fixture, a test returns early when
 * TestUtils.Mgr gives no manager, and it clears stored state before doing anything else.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.BusinessLayer.Global;
using NUnit.Framework;


[TestFixture]
public class TestOps
{
    private Timezone a = new TimezoneBasic(aStart, default(TimeSpan), default(TimeSpan), "sh", "lo", "de");
    private Timezone b = new TimezoneBasic(bStart, default(TimeSpan), default(TimeSpan), "", "long", "");

    private Timezone union = new TimezoneComposite(SetOperation.Union);
    private Timezone intersect = new TimezoneComposite(SetOperation.Intersect);
    private Timezone negation = new TimezoneComposite(SetOperation.Negation);
    private Timezone sdiff = new TimezoneComposite(SetOperation.Sdiff);


    static TimeSpan emptyPeriod = TimeSpan.Zero;


    static DateTime evening20 = new DateTime(2011, 1, 1, 20, 0, 0);
    static DateTime midnight = new DateTime(2011, 1, 1, 0, 0, 0);


    static Start at10am = new Start(hour: 10, minute: 0);
    static Start at1pm = new Start(minute: 0, hour: 13);
    static Start at7pm = new Start(minute: 0, hour: 19);

    static TimezoneBasic workingTime = new TimezoneBasic(at10am, TimeSpan.FromHours(9), emptyPeriod);
    static TimezoneBasic lunch = new TimezoneBasic(at1pm, TimeSpan.FromHours(1), emptyPeriod);
    static TimezoneBasic leisure = new TimezoneBasic(at7pm, TimeSpan.FromHours(4), emptyPeriod);

    static Start aStart = new Start(monthday: 13, weekday: 5);
    static Start bStart = new Start(monthday: 1, hour: 8, minute: 0);


    [Test]
    public void InvalidOperation()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        DateTime begin = DateTime.Now;
        DateTime end = begin.AddHours(1);

        Start start = new Start();
        // Adding 23 and taking the result mod 24 gives the hour before the current one and wraps
        // midnight: at 00:xx the start becomes 23:00.
        start.Hour = (short)((begin.Hour + 23) % 24);
        start.Minute = 0;
        // This one-second range began about an hour ago and has already ended, and its next start
        // is about 23 hours away. For example, at 14:30 it covers 13:00:00–13:00:01, so the window
        // 14:30–15:30 should contain no range.
        TimezoneBasic tz = new TimezoneBasic(start, TimeSpan.FromSeconds(1), TimeSpan.Zero);
        mgr
            .Begin()
            .Add(tz)
            .Commit();

        List<TimeRange> ranges = new List<TimeRange>(new TzIterator(mgr, tz, begin, end));
        Assert.IsEmpty(ranges);
    }

    [Test]
    public void TestCurrent()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        mgr
            .Begin()
            .Add(workingTime)
            .Commit();

        // The window opens at 20:00, after the working range (10:00–19:00) has ended, so the only
        // range inside it is the one starting at 10:00 the next morning.
        DateTime begin = evening20;
        DateTime end = evening20.AddDays(1);

        List<TimeRange> ranges = new List<TimeRange>(new TzIterator(mgr, workingTime, begin, end));
        Assert.AreEqual(ranges.Count, 1);

        TimeRange r = ranges[0];
        Assert.IsTrue(evening20 < r.Begin);
        Assert.AreEqual(r.Begin.Hour, at10am.Hour);
    }

    [Test]
    public void TestSimple()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        mgr
            .Begin()
            .Add(workingTime)
            .Commit();

        DateTime end = evening20.AddDays(1);

        List<TimeRange> ranges = new List<TimeRange>(new TzIterator(mgr, workingTime, evening20, end));
        Assert.AreEqual(ranges.Count, 1);

        TimeRange r = ranges[0];
        Assert.AreEqual(r.Begin.Hour, at10am.Hour);
        Assert.AreEqual(r.Begin.Minute, at10am.Minute);
        Assert.IsTrue(r.Begin < r.End);
        // The first range must either contain the window start or begin after it; a range that
        // ended earlier would fail this check.
        Assert.IsTrue(r.Begin <= evening20 && evening20 < r.End || evening20 < r.Begin);

        TimeSpan length = r.End - r.Begin;
        Assert.AreEqual(length, workingTime.Length);
    }

    [Test]
    public void TestNegationEmpty()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        // The outer negation gets the shared negation composite as its only member, and that
        // composite has no members of its own.
        TimezoneComposite doubleNegation = new TimezoneComposite(SetOperation.Negation);
        mgr
            .Begin()
            .Add(doubleNegation)
            .Add(negation)
            .Include(doubleNegation, negation)
            .Commit();

        DateTime begin = DateTime.Now;
        // The end is DateTime.MaxValue, so the check covers every range up to the largest
        // representable time.
        DateTime end = DateTime.MaxValue;

        List<TimeRange> negated = new List<TimeRange>(new TzIterator(mgr, negation, begin, end));
        List<TimeRange> restored = new List<TimeRange>(new TzIterator(mgr, doubleNegation, begin, end));

        Assert.AreEqual(negated.Count, 1);
        // Negating an empty set is expected to give one range that starts at DateTime.MinValue and
        // needs no member ranges.
        Assert.AreEqual(negated[0], new TimeRange(DateTime.MinValue));
        // Negating that full range a second time is expected to leave nothing at all.
        Assert.AreEqual(restored.Count, 0);
    }

    [Test]
    public void TestNegation()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        TimezoneComposite doubleNegation = new TimezoneComposite(SetOperation.Negation);
        // The transaction is disposed when the using block ends, after the commit.
        using (ITransaction<Timezone> t = mgr.Begin())
        {
            t.Add(doubleNegation).Add(negation).Add(workingTime);
            t.Include(doubleNegation, negation);
            t.Include(negation, workingTime);
            t.Commit();
        }

        DateTime begin = DateTime.Now;
        DateTime end = begin.AddDays(1);

        List<TimeRange> working = new List<TimeRange>(new TzIterator(mgr, workingTime, begin, end));
        List<TimeRange> negated = new List<TimeRange>(new TzIterator(mgr, negation, begin, end));
        List<TimeRange> restored = new List<TimeRange>(new TzIterator(mgr, doubleNegation, begin, end));

        Assert.IsTrue(working.Count > 0);
        Assert.IsTrue(restored.Count > 0);
        // Double negation of workingTime should give back its ranges, so the first restored range
        // has to equal the first working range exactly.
        Assert.AreEqual(working[0], restored[0]);
    }
}
