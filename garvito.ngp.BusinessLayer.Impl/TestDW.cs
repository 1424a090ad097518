/*
 * NUnit tests for how TzIterator expands single recurring TimezoneBasic schedules. Each test gets
 * a TzManager from TestUtils and wipes stored data with Cleanup. It then registers one timezone in
 * a committed transaction and walks the ranges the iterator yields from the current time. The
 * assertions check that every range begin matches the Start fields that were set, and that the
 * range length matches the span passed to the constructor.
 */
using System;
using NUnit.Framework;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.Global;

[TestFixture]
public class TestDW
{
	[Test]
	public void Infinity()
	{
		TzManager mgr = TestUtils.Mgr();
		// A null manager ends the test early, so it passes without checking anything when no
		// manager is available.
		if (mgr == null)
			return;
		// Cleanup runs before registration so ranges left over from earlier tests cannot reach the
		// iterator.
		TestUtils.Cleanup();
		Start begin = new Start();
		begin.Hour = 0;
		begin.Minute = 0;
		begin.Second = 0;
		begin.Millisecond = 0;
		TimeSpan period = TimeSpan.FromHours(24);
		// A daily start at 00:00:00.000 with a 24-hour length covers the whole timeline.
		Timezone everyDay = new TimezoneBasic(begin, period, TimeSpan.Zero);
		mgr.Begin().Add(everyDay).Commit();
		DateTime start = DateTime.UtcNow;
		DateTime end = start.AddDays(2);
		int i = 0;
		// Over two days the test expects exactly one range whose End is DateTime.MinValue, not one
		// range per day.
		foreach (TimeRange range in new TzIterator(mgr, everyDay, start, end))
		{
			DateTime val = range.Begin;
			Assert.AreEqual(val.Hour, 0);
			Assert.AreEqual(val.Minute, 0);
			Assert.AreEqual(val.Second, 0);
			Assert.AreEqual(val.Millisecond, 0);
			Assert.AreEqual(range.End, DateTime.MinValue);
		    ++i;
		}
		Assert.AreEqual(i, 1);
	}

	[Test]
	public void WithUnion()
	{
		TzManager mgr = TestUtils.Mgr();
		if (mgr == null)
			return;
		TestUtils.Cleanup();
		DayOfWeek day = DateTime.Now.DayOfWeek;
		Start begin = new Start();
		// DayOfWeek is taken from local time, while the iteration window below starts at UtcNow.
		begin.DayOfWeek = (short) day;
		begin.Hour = 0;
		begin.Minute = 0;
		begin.Second = 0;
		begin.Millisecond = 0;
		TimeSpan period = TimeSpan.FromHours(24);
		Timezone every7Day = new TimezoneBasic(begin, period, TimeSpan.Zero);
		Timezone union = new TimezoneComposite(SetOperation.Union);
		// The basic zone is reached only through the union composite; Include links the child
		// under its parent before Commit.
		mgr.Begin().Add(union).Add(every7Day).Include(union, every7Day).Commit();
		DateTime start = DateTime.UtcNow;
		DateTime end = start.AddDays(30);

		int count = 0;
		foreach (TimeRange range in new TzIterator(mgr, union, start, end))
		{
			DateTime val = range.Begin;
			Assert.AreEqual(val.DayOfWeek, day);
			Assert.AreEqual(val.Hour, 0);
			Assert.AreEqual(val.Minute, 0);
			Assert.AreEqual(val.Second, 0);
			Assert.AreEqual(val.Millisecond, 0);

			// Pre-increment stops the loop after the fourth range.
			if (++count > 3)
				break;
		}
		Assert.IsTrue(count > 0);
	}

	[Test]
	public void EveryMonday()
	{
		TzManager mgr = TestUtils.Mgr();
		if (mgr == null)
			return;
		TestUtils.Cleanup();
		Start begin = new Start();
		begin.DayOfWeek = (short)DayOfWeek.Monday;
		// Only DayOfWeek is set, yet the assertions expect midnight, so unset time fields must
		// resolve to zero.
		Timezone everyMonday = new TimezoneBasic(begin, TimeSpan.FromHours(1), TimeSpan.Zero);
		mgr.Begin().Add(everyMonday).Commit();
		DateTime start = DateTime.Now;
		int i = 0;
		// No end is passed, so the break below is what bounds this loop.
		foreach (TimeRange range in new TzIterator(mgr, everyMonday, start))
		{
			DateTime val = range.Begin;
			Assert.AreEqual(val.DayOfWeek, DayOfWeek.Monday);
			Assert.AreEqual(val.Hour, 0);
			Assert.AreEqual(val.Minute, 0);
			Assert.AreEqual(val.Second, 0);
			Assert.AreEqual(val.Millisecond, 0);

			Assert.AreEqual(range.End - val, TimeSpan.FromHours(1));

			if( ++i > 3 )
				break;
		}
		Assert.IsTrue(i > 0);
	}
	[Test]
	public void Day()
	{
		TzManager mgr = TestUtils.Mgr();
		if( mgr == null )
			return;
		TestUtils.Cleanup();
		Start begin = new Start();
		// Only the day of the month is fixed; every yielded range must begin on the 1st.
		begin.DayOfMonth = 1;
		Timezone first = new TimezoneBasic(begin, TimeSpan.FromMinutes(5), TimeSpan.Zero);
		mgr.Begin().Add(first).Commit();
		DateTime start = DateTime.Now;
		int i = 0;
		foreach( TimeRange range in new TzIterator(mgr, first, start) )
		{
			DateTime val = range.Begin;
			Assert.AreEqual(val.Day, 1);
			if( ++i > 3 )
				break;
		}
		Assert.IsTrue(i > 0);
	}

	[Test]
	public void On1Monday()
	{
		TzManager mgr = TestUtils.Mgr();
		if( mgr == null )
			return;
		TestUtils.Cleanup();
		Start begin = new Start();
		begin.DayOfMonth = 1;
		// DayOfWeek 7 is expected to match Sunday, as the assertion below shows, even though
		// DayOfWeek.Sunday is 0 in .NET.
		begin.DayOfWeek = 7;
		Timezone first = new TimezoneBasic(begin, TimeSpan.FromMinutes(5), TimeSpan.Zero);
		mgr.Begin().Add(first).Commit();
		DateTime start = DateTime.Now;
		int found = 0;
		foreach (TimeRange range in new TzIterator(mgr, first, start))
		{
			DateTime val = range.Begin;
			Assert.AreEqual(val.Day, 1);
			val = range.Begin;
			Assert.AreEqual(val.DayOfWeek, DayOfWeek.Sunday);
			Assert.AreEqual(range.End - range.Begin, TimeSpan.FromMinutes(5));
			found++;
			break;
		}
		Assert.IsTrue(found > 0);
	}

	[Test]
	public void HorrorDay()
	{
		TzManager mgr = TestUtils.Mgr();
		if (mgr == null)
			return;
		TestUtils.Cleanup();
		Start begin = new Start();
		// Month, day, weekday and hour all constrain the start together, so only a June 13 that
		// falls on a Friday, at 08:00, qualifies.
		begin.Month = 6;
		begin.DayOfMonth = 13;
		begin.DayOfWeek = (int)DayOfWeek.Friday;
		begin.Hour = 8;
		begin.Minute = 0;
		Timezone everyDay = new TimezoneBasic(begin, TimeSpan.FromHours(9), TimeSpan.Zero);
		mgr.Begin().Add(everyDay).Commit();
		DateTime start = DateTime.Now;

		int found = 0;
		// Only the first match is checked; it may lie several years after the start.
		foreach (TimeRange range in new TzIterator(mgr, everyDay, start))
		{
			DateTime val = range.Begin;
			Assert.AreEqual(val.Month, 6);
			Assert.AreEqual(val.Day, 13);
			Assert.AreEqual(val.DayOfWeek, DayOfWeek.Friday);
			Assert.AreEqual(val.Hour, 8);
			Assert.AreEqual(range.End - val, TimeSpan.FromHours(9));
			found++;
			break;
		}
		Assert.IsTrue(found > 0);
	}


}
