/*
 * NUnit tests for set operations on composite timezones: Union, Intersection and Minus over basic
 * zones. The static zones and composites are shared by all tests, and each test registers the ones
 * it needs again after Cleanup. Include builds the tree, and TzIterator walks the root it is
 * given.
 */
using System;
using NUnit.Framework;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.BusinessLayer.Global;

[TestFixture]
public class TestIntersect
{
	/// <summary>
	/// A fixed start date keeps the one-day windows below repeatable.
	/// </summary>
	readonly static DateTime midnight = new DateTime(2011, 1, 1, 0, 0, 0);
	readonly static TimeSpan emptyPeriod = TimeSpan.Zero;

	readonly static Start at10am = new Start(null, null, null, null, 10, 0, null, null);
	readonly static Start at1pm = new Start(null, null, null, null, 13, 0, null, null);
	readonly static TimezoneBasic workingTime = new TimezoneBasic(at10am, TimeSpan.FromHours(9), emptyPeriod);
	readonly static TimezoneBasic lunch = new TimezoneBasic(at1pm, TimeSpan.FromHours(1), emptyPeriod);

	/// <summary>
	/// These composite instances are static, so every test that includes children in them reuses
	/// the same objects.
	/// </summary>
	readonly static TimezoneComposite negation = new TimezoneComposite(SetOperation.Minus);
	readonly static TimezoneComposite intersection = new TimezoneComposite(SetOperation.Intersection);
	readonly static TimezoneComposite union = new TimezoneComposite(SetOperation.Union);

	[Test]
	public void IntersectionWithZero()
	{
		TzManager mgr = TestUtils.Mgr();
		if( mgr == null )
			return;

		TestUtils.Cleanup();
		// A default-constructed basic zone makes the intersection empty. The list constructor
		// enumerates with no end bound, so the test depends on the iterator finishing by itself.
		TimezoneBasic zero = new TimezoneBasic();
		mgr.Begin().Add(intersection).Add(zero).Include(intersection, zero).Commit();

		List<TimeRange> list = new List<TimeRange>(new TzIterator(mgr, intersection, DateTime.Now));
		Assert.IsEmpty(list);
	}

	[Test]
	public void Twins()
	{
		TzManager mgr = TestUtils.Mgr();
		if( mgr == null )
			return;

		TestUtils.Cleanup();
		Start begin = new Start(null, null, null, null, null, null, 0, null);
		// The basic zone is reached through two paths: directly under the intersection and again
		// through the union.
		Timezone everyMinute = new TimezoneBasic(begin, TimeSpan.FromSeconds(4), TimeSpan.FromSeconds(5));
		using (ITransaction<Timezone> tx = mgr.Begin())
		{
			tx.Add(intersection).Add(everyMinute).Add(union);
			tx.Include(intersection, everyMinute);
			tx.Include(intersection, union);
			tx.Include(union, everyMinute);
			tx.Commit();
		}

		DateTime start = DateTime.Now;
		TimeRange? r1 = null;
		// Both iterators start from the same instant, so an intersection of a zone with itself
		// should yield the same first range as the zone alone.
		foreach( TimeRange range in new TzIterator(mgr, everyMinute, start) )
		{
			r1 = range;
			break;
		}

		TimeRange? r2 = null;
		foreach (TimeRange range in new TzIterator(mgr, intersection, start))
		{
			r2 = range;
			break;
		}

		Assert.IsTrue(r1.HasValue && r2.HasValue);
		Assert.AreEqual(r1, r2);
	}

	[Test]
	public void Infinity()
	{
		TzManager mgr = TestUtils.Mgr();
		if( mgr == null )
			return;

		TestUtils.Cleanup();
		using (ITransaction<Timezone> tx = mgr.Begin())
		{
			// The union holds lunch and the Minus composite over lunch. The test expects the
			// result as one range with both bounds equal to DateTime.MinValue.
			tx.Add(union).Add(negation).Add(lunch);
			tx.Include(union, lunch);
			tx.Include(union, negation);
			tx.Include(negation, lunch);
			tx.Commit();
		}

		DateTime start = midnight;
		DateTime end = start.AddDays(1);

		List<TimeRange> list = new List<TimeRange>(new TzIterator(mgr, union, start, end));
		Assert.AreEqual(list.Count, 1);

		TimeRange range = list[0];
		Assert.AreEqual(range.Begin, DateTime.MinValue);
		Assert.AreEqual(range.End, DateTime.MinValue);
	}

	[Test]
	public void IntersectionWithNegation()
	{
		TzManager mgr = TestUtils.Mgr();
		if( mgr == null )
			return;

		TestUtils.Cleanup();
		using (ITransaction<Timezone> tx = mgr.Begin())
		{
			// Lunch intersected with the Minus composite over lunch should yield nothing within
			// one day.
			tx.Add(intersection).Add(lunch).Add(negation);
			tx.Include(intersection, lunch);
			tx.Include(intersection, negation);
			tx.Include(negation, lunch);
			tx.Commit();
		}

		DateTime start = midnight;
		DateTime end = start.AddDays(1);

		List<TimeRange> list = new List<TimeRange>(new TzIterator(mgr, intersection, start, end));
		Assert.IsEmpty(list);
	}

	[Test]
	public void Simple()
	{
		TzManager mgr = TestUtils.Mgr();
		if( mgr == null )
			return;

		TestUtils.Cleanup();
		using (ITransaction<Timezone> tx = mgr.Begin())
		{
			// Traced example: 10:00 to 19:00 intersected with 13:00 to 14:00 leaves 13:00 to
			// 14:00, which is what the assertions check.
			tx.Add(intersection).Add(workingTime).Add(lunch);
			tx.Include(intersection, workingTime);
			tx.Include(intersection, lunch);
			tx.Commit();
		}

		int found = 0;
		foreach (TimeRange range in new TzIterator(mgr, intersection, midnight))
		{
			DateTime start = range.Begin;
			Assert.AreEqual(start.Hour, 13);
			Assert.AreEqual(start.Minute, 0);

			TimeSpan delta = range.End - range.Begin;
			Assert.AreEqual(delta.Hours, 1);
			Assert.AreEqual(delta.Minutes, 0);

			found++;
			break;
		}
		Assert.IsTrue(found > 0);
	}
}
