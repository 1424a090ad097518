/*
 * Tests for the iteration of single basic timezones, each pulled from a manager obtained through
 * TestUtils. A test returns early, with no assertion run, when no manager is available. After that
 * it clears state through TestUtils.Cleanup and walks the ranges a TzIterator yields for a
 * timezone between a begin time and an optional end time. The checks cover how many ranges come
 * back, when each one starts and how long each one lasts.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.BusinessLayer.Global;
using NUnit.Framework;


[TestFixture]
public class TestBasicOp
{
    /// <summary>
    /// These instance initializers run after every static initializer, so aStart and bStart already
    /// hold their values here even though they are declared further down.
    /// </summary>
    private Timezone a = new TimezoneBasic(aStart, default(TimeSpan), default(TimeSpan), "sh", "lo", "de");
    private Timezone b = new TimezoneBasic(bStart, default(TimeSpan), default(TimeSpan), "", "long", "");

    private Timezone union = new TimezoneComposite(SetOperation.Union);
    private Timezone intersect = new TimezoneComposite(SetOperation.Intersect);
    private Timezone negation = new TimezoneComposite(SetOperation.Negation);
    private Timezone sdiff = new TimezoneComposite(SetOperation.Sdiff);


    /// <summary>
    /// A zero period is passed wherever a timezone should recur once per day with no shorter
    /// repeat.
    /// </summary>
    static TimeSpan emptyPeriod = TimeSpan.Zero;


    static DateTime evening20 = new DateTime(2011, 1, 1, 20, 0, 0);
    static DateTime midnight = new DateTime(2011, 1, 1, 0, 0, 0);


    static Start at10am = new Start(hour: 10, minute: 0);
    static Start at1pm = new Start(minute: 0, hour: 13);
    static Start at7pm = new Start(minute: 0, hour: 19);

    /// <summary>
    /// This runs from 10:00 for nine hours, ending at 19:00; later static fields rely on at10am and
    /// emptyPeriod, which are declared above it.
    /// </summary>
    static TimezoneBasic workingTime = new TimezoneBasic(at10am, TimeSpan.FromHours(9), emptyPeriod);
    static TimezoneBasic lunch = new TimezoneBasic(at1pm, TimeSpan.FromHours(1), emptyPeriod);
    static TimezoneBasic leisure = new TimezoneBasic(at7pm, TimeSpan.FromHours(4), emptyPeriod);

    static Start aStart = new Start(monthday: 13, weekday: 5);
    static Start bStart = new Start(monthday: 1, hour: 8, minute: 0);


    [Test]
    public void TestSimple()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        DateTime begin = DateTime.Now;
        DateTime end = begin.AddDays(1);

        int n = 0;
        // Lunch is never added to the manager in this test; the iterator is given it directly.
        foreach (TimeRange r in new TzIterator(mgr, lunch, begin, end))
        {
            // A one-day window starting now can cover at most two 13:00 starts: one today if now
            // is before 13:00, and one tomorrow.
            Assert.LessOrEqual(++n, 2);
            Assert.AreEqual(r.Begin.Hour, at1pm.Hour);
            Assert.AreEqual(r.Begin.Minute, at1pm.Minute);
        }
    }

    [Test]
    public void Test1()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        DateTime begin = new DateTime(2011, 1, 1, 1, 0, 0);
        // The start is fixed to a single date and time, so the test expects exactly one range,
        // 01:00 to 01:01 on 2011-01-01.
        Start start = new Start(year: 2011, month: 1, monthday: 1, weekday: null, hour: 1, minute: 0, second: 0);
        TimezoneBasic tz = new TimezoneBasic(start, TimeSpan.FromMinutes(1), TimeSpan.Zero);

        int n = 0;
        using (IEnumerator<TimeRange> et = new TzIterator(mgr, tz, begin).GetEnumerator())
        {
            while (et.MoveNext())
            {
                TimeRange r = et.Current;
                Assert.AreEqual(r.Begin, begin);
                Assert.AreEqual(r.End, begin.AddMinutes(1));
                n++;
            }
        }
        Assert.IsTrue(n == 1);

        n = 0;
        // Starting the iteration exactly at the end of that one-minute range yields nothing, which
        // shows the end of a range is exclusive.
        using (IEnumerator<TimeRange> et = new TzIterator(mgr, tz, begin.AddMinutes(1)).GetEnumerator())
        {
            while (et.MoveNext())
            {
                TimeRange r = et.Current;
                n++;

            }
        }
        Assert.IsTrue(n == 0);

        // n is still 0 from the previous assertion, so this loop counts from zero again without a
        // reset.
        using (IEnumerator<TimeRange> et = new TzIterator(mgr, tz, begin.AddHours(1)).GetEnumerator())
        {
            while (et.MoveNext())
            {
                TimeRange r = et.Current;
                n++;
            }
        }
        Assert.IsTrue(n == 0);
    }

    [Test]
    public void TestWithoutPeriod()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        TimeSpan length = TimeSpan.FromHours(3);

        TimezoneBasic tz = new TimezoneBasic(at10am, length, emptyPeriod);
        mgr
            .Begin()
            .Add(tz)
            .Commit();

        DateTime begin = midnight;
        // With no end time the iterator is not bounded, so the loop stops itself after ten ranges.
        int n = 10;
        foreach (TimeRange r in new TzIterator(mgr, tz, begin))
        {
            Assert.AreEqual(r.Begin.Hour, at10am.Hour);
            Assert.AreEqual(r.Begin.Minute, at10am.Minute);
            Assert.AreEqual(r.End - r.Begin, length);
            if (--n == 0)
                break;
        }

        // Reaching zero proves at least ten daily ranges were produced.
        Assert.AreEqual(n, 0);
    }

    [Test]
    public void TestWithPeriod()
    {
        TzManager mgr = TestUtils.Mgr();
        if (mgr == null)
            return;

        TestUtils.Cleanup();

        TimeSpan length = TimeSpan.FromMinutes(4);
        TimeSpan period = TimeSpan.FromMinutes(5);

        // A 4-minute range repeats every 5 minutes from 10:00, leaving a 1-minute gap between
        // neighbouring ranges.
        TimezoneBasic tz = new TimezoneBasic(at10am, length, period);

        DateTime begin = DateTime.Now;
        DateTime end = begin.AddHours(1);

        // n - count of ranges
        int n = 0;
        TimeRange prev = TimeRange.VoidRange;
        foreach (TimeRange r in new TzIterator(mgr, tz, begin, end))
        {
            // A one-hour window holds 12 five-minute slots, plus a possible partial one at the
            // edge, so at most 13 ranges are expected.
            Assert.Less(n++, 13);
            // Starts are expected on 5-minute boundaries counted from 10:00, so ranges are not cut
            // to the current time.
            Assert.AreEqual(r.Begin.Minute % 5, 0);
            Assert.AreNotEqual(r, prev);
            prev = r;
        }
    }
}
