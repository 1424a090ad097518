/*
 * NUnit tests for a union composite timezone. Each test gets a manager from TestUtils.Mgr(),
 * clears storage, then in one transaction adds the union and its basic members and links them with
 * Include before Commit. Results are read by draining a TzIterator over a date window into a list
 * of TimeRange values. The tests check that disjoint members stay separate and that nested,
 * overlapping or touching members merge into one range.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Exception;
using garvito.ngp.BusinessLayer;

[TestFixture]
public class TestUnion {
    private Timezone timezoneA =
        new TimezoneBasic(aStart, new TimeSpan(), new TimeSpan(),
                            "sh", "lo", "de");

    private Timezone timezoneB =
        new TimezoneBasic(bStart, new TimeSpan(), new TimeSpan(),
                            "", "long", "");

    private Timezone union =
        new TimezoneComposite(
            SetOperation.Union
        );

    private static TimeSpan emptyPeriod = System.TimeSpan.Zero;
    private static DateTime evening20   = new DateTime(2011, 1, 1, 20, 0, 0);
    private static DateTime midnight    = new DateTime(2011, 1, 1, 0, 0, 0);
    /// <summary>
    /// Each Start here passes only its fifth and sixth arguments, for example 10 and 0, which later
    /// asserts compare with the Hour and Minute of returned ranges.
    /// </summary>
    private static Start
        at10am       = new Start(null, null, null, null, 10, 0, null, null),
        at1pm        = new Start(null, null, null, null, 13, 0, null, null),
        at7pm        = new Start(null, null, null, null, 19, 0, null, null);

    /// <summary>
    /// Static initializers run in textual order, so at10am, at1pm, at7pm and emptyPeriod must stay
    /// declared above these, or these would be built from default values.
    /// </summary>
    private static TimezoneBasic
        workingTime    = new TimezoneBasic(at10am, TimeSpan.FromHours(9), emptyPeriod),
        lunch          = new TimezoneBasic(at1pm, TimeSpan.FromHours(1), emptyPeriod),
        leisure        = new TimezoneBasic(at7pm, TimeSpan.FromHours(4), emptyPeriod);

    private static Start
        aStart      = new Start(
            null, null,
            13, 05,
            null, null,
            null, null
        ),
        bStart      = new Start(
            null, null,
            01, null,
            08, 0,
            null, null
        );

    [Test]
    public void Empty() {
        TzManager mgr = TestUtils.Mgr();
        // When TestUtils.Mgr() yields null, the test returns at once and passes without checking
        // anything.
        if (mgr == null) return;
        // Cleanup the storage
        TestUtils.Cleanup();

        // Add zero linked timezones
        mgr
        .Begin()
        .Add(union)
        .Commit();

        // Calculate the union of time-windows for the next day
        DateTime now    = DateTime.Now;
        DateTime tomorrow = now.AddDays(1);
        List<TimeRange> twList =
            new List<TimeRange>(
                new TzIterator(mgr, union, now, tomorrow));
        // A union with no included members must produce no ranges at all, even over a full day.
        Assert.AreEqual(twList.Count, 0);
    }

    [Test]
    public void OneArg() {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null) return;
        // Cleanup the storage
        TestUtils.Cleanup();

        // Add one linked timezones
        mgr
        .Begin()
        .Add(union)
        .Add(workingTime)
        .Include(union, workingTime)
        .Commit();

        // Calculate the time-window for union of timezones
        DateTime now    = DateTime.Now;
        DateTime tomorrow = now.AddDays(1);

        // A union of one member should yield the same ranges as that member iterated directly.
        List<TimeRange> resTwList   = new List<TimeRange>(new TzIterator(mgr, workingTime, now, tomorrow));
        List<TimeRange> swList      = new List<TimeRange>(new TzIterator(mgr, union, now, tomorrow));

        // A 24-hour window from any moment covers every time of day, so it meets at least one
        // 10:00–19:00 range and at most two, such as today's tail and tomorrow's head; this also
        // keeps index 0 valid.
        Assert.LessOrEqual(resTwList.Count, 2);
        Assert.LessOrEqual(swList.Count, 2);
        Assert.AreEqual(resTwList[0], swList[0]);

    }

    [Test]
    public void TwoArgs() {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null) return;
        // Cleanup the storage
        TestUtils.Cleanup();

        // Add multiple timezones
        using(ITransaction<Timezone> t = mgr.Begin()) {
            t
            .Add(union)
            .Add(workingTime)
            .Add(lunch);
            // Include calls are made after both members are added in the same transaction; only
            // Commit stores the whole set.
            t
            .Include(union, workingTime)
            .Include(union, lunch);
            t.Commit();
        }

        // Calculate the union of time-windows for the next day
        DateTime now    = DateTime.Now;
        DateTime tomorrow = now.AddDays(1);
        List<TimeRange> twList =
            new List<TimeRange>(
                new TzIterator(mgr, union, now, tomorrow));

        // Lunch (13:00–14:00) lies inside working time (10:00–19:00), so the union should collapse
        // to working-time ranges alone.
        Assert.LessOrEqual(twList.Count, 2);
        TimeRange work = twList[0];
        Assert.AreEqual(work.Begin.Hour, at10am.Hour);
        Assert.AreEqual(work.Begin.Minute, at10am.Minute);
        TimeSpan duration = work.End - work.Begin;
        // The merged range must last exactly the 9 hours of workingTime, which shows that lunch
        // added nothing.
        Assert.AreEqual(duration, workingTime.Length);
    }

    [Test]
    /**
     * The union of overlapped timezones
     * is like a one period
     * which starts at the first timezone-periods start
     * and end at last timezones-periods end
     */
    public void Overlapped() {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null) return;
        // Cleanup the storage
        TestUtils.Cleanup();

        // Each member repeats daily and lasts 23 hours, so each leaves a one-hour gap: ten leaves
        // 09:00–10:00 and seven leaves 18:00–19:00, and each gap is covered by the other member.
        TimezoneBasic
            ten     = new TimezoneBasic(at10am, TimeSpan.FromHours(23), emptyPeriod),  // -> 9 next day
            seven   = new TimezoneBasic(at7pm, TimeSpan.FromHours(23), emptyPeriod);   // 19 -> 18 next day

        // Add multiple timezones
        using(ITransaction<Timezone> t = mgr.Begin()) {
            t
            .Add(union)
            .Add(ten)
            .Add(seven);
            t
            .Include(union, ten)
            .Include(union, seven);
            t.Commit();
        }

        // Calculate the union of time-windows for a week
        DateTime begin  = midnight;
        DateTime end    = begin.AddDays(7);
        List<TimeRange> twList =
            new List<TimeRange>(
                new TzIterator(mgr, union, begin, end));

        // Because the gaps cover each other, the whole week is one range starting at the first
        // 10:00.
        Assert.AreEqual(twList.Count, 1);
        TimeRange work = twList[0];
        Assert.AreEqual(work.Begin.Hour, at10am.Hour);
        Assert.AreEqual(work.Begin.Minute, at10am.Minute);
        // The test expects End to be DateTime.MinValue for a range that is still open at the end
        // of the queried window.
        Assert.AreEqual(work.End, DateTime.MinValue);
    }

    [Test]
    public void Complicated() {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null) return;

        Start
            start_08_00     = new Start(null, null, null, null, 8, 0, null, null),
            start_09_00     = new Start(null, null, null, null, 9, 0, null, null),
            start_10_00     = new Start(null, null, null, null, 10, 0, null, null),
            start_11_00     = new Start(null, null, null, null, 11, 0, null, null);

        // Four five-minute ranges one hour apart never overlap or touch, so the union must not
        // merge them.
        TimezoneBasic
            from_08_05      = new TimezoneBasic(start_08_00, TimeSpan.FromMinutes(5), TimeSpan.Zero),
            from_09_05      = new TimezoneBasic(start_09_00, TimeSpan.FromMinutes(5), TimeSpan.Zero),
            from_10_05      = new TimezoneBasic(start_10_00, TimeSpan.FromMinutes(5), TimeSpan.Zero),
            from_11_05      = new TimezoneBasic(start_11_00, TimeSpan.FromMinutes(5), TimeSpan.Zero);

        // Cleanup the storage
        TestUtils.Cleanup();
        // Add multiple timezones
        using(ITransaction<Timezone> t = mgr.Begin()) {
            t
            .Add(union)
            .Add(from_08_05)
            .Add(from_09_05)
            .Add(from_10_05)
            .Add(from_11_05);
            t
            .Include(union, from_08_05)
            .Include(union, from_09_05)
            .Include(union, from_10_05)
            .Include(union, from_11_05);
            t.Commit();
        }

        // Calculate the union of time-windows for one day
        DateTime begin  = midnight;
        DateTime end    = begin.AddDays(1);
        List<TimeRange> twList =
            new List<TimeRange>(
                new TzIterator(mgr, union, begin, end));

        // Expects one range per member, returned in ascending start order: 08:00, 09:00, 10:00,
        // 11:00.
        Assert.AreEqual(twList.Count, 4);
        {
        TimeRange work = twList[0];
        Assert.AreEqual(work.Begin.Hour, 8);
        work = twList[1];
        Assert.AreEqual(work.Begin.Hour, 9);
        work = twList[2];
        Assert.AreEqual(work.Begin.Hour, 10);
        work = twList[3];
        Assert.AreEqual(work.Begin.Hour, 11);
        }
    }

    [Test]
    public void Adjacent() {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null) return;

        Start
            from_23_45      = new Start(null, null, null, null, 23, 45, null, null),
            from_00_00      = new Start(null, null, null, null, 00, 00, null, null);

        // tz_1 covers 23:45–00:00 and tz_2 covers 00:00–01:00, so the two ranges touch at midnight
        // and should merge into 23:45–01:00.
        TimezoneBasic
            tz_1            = new TimezoneBasic(from_23_45, TimeSpan.FromMinutes(15), TimeSpan.Zero),
            tz_2            = new TimezoneBasic(from_00_00, TimeSpan.FromHours(1), TimeSpan.Zero);

        // Cleanup the storage
        TestUtils.Cleanup();
        // Add multiple timezones
        using(ITransaction<Timezone> t = mgr.Begin()) {
            t
            .Add(union)
            .Add(tz_1)
            .Add(tz_2);
            t
            .Include(union, tz_1)
            .Include(union, tz_2);
            t.Commit();
        }

        // Calculate the union of time-windows for the period till the next hour
        DateTime till1h0m       = new DateTime(2013, 09, 10, 23, 43, 0);
        DateTime till2h0m       = till1h0m.AddHours(1);
        // The first window, 23:43–00:43, holds the merged range's start at 23:45 but not its end
        // at 01:00.
        TzIterator iter         = new TzIterator(mgr, union, till1h0m, till2h0m);
        List<TimeRange> twList  = new List<TimeRange>(iter);

        Assert.AreEqual(twList.Count, 1);
        Assert.AreEqual(twList[0].Begin.Hour, 23);
        Assert.AreEqual(twList[0].Begin.Minute, 45);
        // Since 01:00 lies beyond 00:43, the range is open here and End is expected to be
        // DateTime.MinValue.
        Assert.AreEqual(twList[0].End, DateTime.MinValue);

        // Slide the window forward one hour to 00:43–01:43, which now contains the 01:00 end.
        till1h0m       = till2h0m;
        till2h0m       = till1h0m.AddHours(1);
        iter         = new TzIterator(mgr, union, till1h0m, till2h0m);
        twList       = new List<TimeRange>(iter);

        Assert.AreEqual(twList.Count, 1);
        // The range is still reported with its real start of 23:45 from the previous day, not
        // clipped to the 00:43 window start.
        Assert.AreEqual(twList[0].Begin.Hour, 23);
        Assert.AreEqual(twList[0].Begin.Minute, 45);
        // Within this window the merged range closes at 01:00, when tz_2 ends.
        Assert.AreEqual(twList[0].End.Hour, 1);
        Assert.AreEqual(twList[0].End.Minute, 00);
    }

}
