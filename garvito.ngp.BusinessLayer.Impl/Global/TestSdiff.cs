/*
 * Checks how composite timezones combine, by comparing their output against set identities worked
 * out by hand. Each database test gets a TzManager from TestUtils and calls TestUtils.Cleanup. It
 * then builds a tree of TimezoneComposite nodes over basic daily timezones in one transaction: Add
 * each node, link parent to child with Include, then Commit. TzIterator then lists the ranges of
 * one node over a window that starts today or now. Results are compared with a reference tree
 * known to be equivalent, checked for emptiness, or checked hour by hour. A Difference node with
 * one child is expected to act as the complement of that child, and DateTime.MinValue at either
 * end of a TimeRange is expected to mean that side is unbounded.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using garvito.ngp.BusinessLayer.Global;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
  /// <summary>
  /// Two tests work on TimeRange alone; all others need the manager and share the static nodes
  /// declared at the end of the class.
  /// </summary>
  [TestFixture]

  public class TestSdiff
  {
    /// <summary>
    /// This check needs no database. The first range runs from an open start to 08:00 today and the
    /// second from 11:00 to an open end. The three hours between them must count as neither an
    /// overlap nor a touch.
    /// </summary>
    [Test]

    public void Gap()
    {
      DateTime now = DateTime.Now;
      now = now.Date;
      DateTime first = now.AddHours(8);
      DateTime second = first.AddHours(3);
      // DateTime.MinValue fills the unbounded side: it is the Begin here and the End on the next
      // line.
      TimeRange timeRange = new TimeRange(DateTime.MinValue, first);
      TimeRange timeRange2 = new TimeRange(second, DateTime.MinValue);
      NUnit.Framework.Assert.IsFalse(TimeRange.AreIntersected(timeRange, timeRange2));
      NUnit.Framework.Assert.IsFalse(TimeRange.AreAdjacent(timeRange, timeRange2));
    }

    /// <summary>
    /// A range with MinValue at both ends is expected to cover the whole timeline, so it overlaps
    /// any finite range, here now to now plus 5 hours. Ranges that overlap are expected not to
    /// count as adjacent.
    /// </summary>
    [Test]

    public void Intersection()
    {
      DateTime now = DateTime.Now;
      TimeRange timeRange = new TimeRange(DateTime.MinValue, DateTime.MinValue);
      TimeRange timeRange2 = new TimeRange(now, now.AddHours(5.0));
      NUnit.Framework.Assert.IsTrue(TimeRange.AreIntersected(timeRange, timeRange2));
      NUnit.Framework.Assert.IsFalse(TimeRange.AreAdjacent(timeRange, timeRange2));
    }

    /// <summary>
    /// A Union node with a single child must give exactly the child's ranges: a ∪ nothing = a.
    /// </summary>
    [Test]

    public void UnionWithZero()
    {
      // When TestUtils.Mgr returns null the method returns before any assertion, so NUnit reports
      // the test as passed without checking anything. Every database test below repeats this
      // guard.
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      // Called before any Add in every database test. The static nodes such as union and a are the
      // same instances in every test and are added again each time.
      TestUtils.Cleanup();
      // Each Add and Include returns the transaction, so one expression registers both nodes,
      // makes a the only child of union, and commits.
      tzManager.Begin().Add(union).Add(a).Include(union, a).Commit();
      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      // The window runs from midnight today to midnight three days later. Enumerating a directly
      // gives the reference result.
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, a, today, weekend));
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, union, today, weekend));
      // Guards the equality below: two empty lists would also compare equal, so the reference must
      // produce at least one range.
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      // NUnit compares the two lists element by element, so the composite must return the same
      // ranges in the same order as a.
      NUnit.Framework.Assert.AreEqual((object) list0, (object) list1);
    }

    /// <summary>
    /// A symmetric difference with a single child is expected to pass the child through unchanged,
    /// as the union does in UnionWithZero.
    /// </summary>
    [Test]

    public void WithZero()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      tzManager.Begin().Add(sdiff).Add(a).Include(sdiff, a).Commit();
      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, a, today, weekend));
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, sdiff, today, weekend));
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      NUnit.Framework.Assert.AreEqual((object) list0, (object) list1);
    }

    [Test]

    public void NotZero()
    {
      // Complement of nothing: a Difference node over an empty Union must give exactly one range.
      // Here the iterator gets only a start time, and the expected range uses the one-argument
      // TimeRange constructor with DateTime.MinValue.
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      // A TimezoneComposite that is never given children stands for the empty set in this test and
      // in the later ones that build one.
      Timezone timezone = (Timezone) new TimezoneComposite(SetOperation.Union);
      tzManager.Begin().Add(negation).Add(timezone).Include(negation, timezone).Commit();
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, negation, DateTime.Now));
      NUnit.Framework.Assert.AreEqual(list.Count, 1);
      NUnit.Framework.Assert.AreEqual((object) list[0], (object) new TimeRange(DateTime.MinValue));
    }

    /// <summary>
    /// Double complement of the empty set: timezone2 = not timezone3, timezone3 = not timezone1,
    /// and timezone1 is an empty Union. Both the empty Union and not(not empty) must give no
    /// ranges.
    /// </summary>
    [Test]

    public void NotNotZero()
    {
      TzManager tzManager1 = TestUtils.Mgr();

      if (tzManager1 == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone3 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      // The using block disposes the transaction after Commit. All three nodes are added before
      // any Include links them.
      using(ITransaction<Timezone> commit = tzManager1.Begin())
      {
        commit.Add(timezone2).Add(timezone3).Add(timezone1);
        commit.Include(timezone2, timezone3);
        commit.Include(timezone3, timezone1);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      TzManager mgr = tzManager1;
      DateTime dtBegin1 = today;
      DateTime dtEnd1 = weekend;
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(mgr, timezone1, dtBegin1, dtEnd1));
      DateTime dtBegin2 = today;
      DateTime dtEnd2 = weekend;
      List<TimeRange> list2 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager1, timezone2, dtBegin2, dtEnd2));
      NUnit.Framework.Assert.IsEmpty((System.Collections.ICollection) list1);
      NUnit.Framework.Assert.IsEmpty((System.Collections.ICollection) list2);
    }

    /// <summary>
    /// union has two children, negation (which is not a) and an empty Union, so it must equal
    /// negation alone: not a ∪ nothing = not a.
    /// </summary>
    [Test]

    public void NotAPlusZero()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone = (Timezone) new TimezoneComposite(SetOperation.Union);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(union).Add(negation).Add(a).Add(timezone);
        commit.Include(union, negation);
        commit.Include(union, timezone);
        commit.Include(negation, a);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, negation, today, weekend));
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, union, today, weekend));
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      NUnit.Framework.Assert.AreEqual((object) list0, (object) list1);
    }

    /// <summary>
    /// An Intersection node with no children at all must give nothing over a one-day window, not
    /// the whole timeline.
    /// </summary>
    [Test]

    public void EmptyIntersection()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      tzManager.Begin().Add(intersect).Commit();
      DateTime now = DateTime.Now;
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, intersect, now, now.AddDays(1.0)));
      NUnit.Framework.Assert.IsEmpty((System.Collections.ICollection) list);
    }

    /// <summary>
    /// intersect has the children a and timezone2. timezone2 is the complement of an empty Union,
    /// which is the whole timeline, so a ∩ everything must equal a.
    /// </summary>
    [Test]

    public void CopyOfIntersection()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(intersect).Add(a).Add(timezone2).Add(timezone1);
        commit.Include(intersect, a);
        commit.Include(intersect, timezone2);
        commit.Include(timezone2, timezone1);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, a, today, weekend));
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, intersect, today, weekend));
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      NUnit.Framework.Assert.AreEqual((object) list0, (object) list1);
    }

    /// <summary>
    /// timezone1 = not timezone2, timezone2 = not union, and union has the single child a. So
    /// timezone1 = not not a, and it must list the same ranges as a.
    /// </summary>
    [Test]

    public void NotNotUnion()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(timezone1).Add(timezone2).Add(union).Add(a);
        commit.Include(timezone1, timezone2);
        commit.Include(timezone2, union);
        commit.Include(union, a);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, timezone1, today, weekend));
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, a, today, weekend));
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      NUnit.Framework.Assert.AreEqual((object) list0, (object) list1);
    }

    /// <summary>
    /// intersect = union(a, empty) ∩ not(empty). The empty Union timezone1 sits under two parents,
    /// union and timezone2, so one node is shared inside the tree. The result must equal a.
    /// </summary>
    [Test]

    public void IntersectionWithInfinity()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(intersect).Add(union).Add(a).Add(timezone1).Add(timezone2);
        commit.Include(intersect, union);
        commit.Include(intersect, timezone2);
        commit.Include(union, a);
        commit.Include(union, timezone1);
        commit.Include(timezone2, timezone1);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, a, today, weekend));
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, intersect, today, weekend));
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      NUnit.Framework.Assert.AreEqual((object) list0, (object) list1);
    }

    /// <summary>
    /// union = not a ∪ not empty. The second operand is the whole timeline, so the result must be
    /// one range with both ends at DateTime.MinValue, whatever not a adds.
    /// </summary>
    [Test]

    public void UnionWithInfinity()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone3 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(union).Add(timezone3).Add(a).Add(timezone2).Add(timezone1);
        commit.Include(union, timezone3);
        commit.Include(union, timezone2);
        commit.Include(timezone3, a);
        commit.Include(timezone2, timezone1);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, union, today, weekend));
      NUnit.Framework.Assert.AreEqual(list0.Count, 1);
      NUnit.Framework.Assert.AreEqual((object) list0[0], (object) new TimeRange(DateTime.MinValue, DateTime.MinValue));
    }

    /// <summary>
    /// negation = not(a ∪ b). a and b are separate instances built the same way, so their union is
    /// the same 08:00 to 17:00 block as a alone. The complement is two pieces: an open start to
    /// 08:00, and 17:00 to an open end.
    /// </summary>
    [Test]

    public void LeftArgument()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(negation).Add(union).Add(a).Add(b);
        commit.Include(negation, union);
        commit.Include(union, a);
        commit.Include(union, b);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime dtEnd = today.AddDays(1);
      // The window is one day, midnight to midnight. The test expects the two pieces outside a's
      // block to keep their open ends rather than be cut off at the window bounds.
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, negation, today, dtEnd));
      NUnit.Framework.Assert.AreEqual(list.Count, 2);
      TimeRange timeRange1 = list[0];
      NUnit.Framework.Assert.AreEqual((object) timeRange1.Begin, (object) DateTime.MinValue);
      NUnit.Framework.Assert.AreEqual(timeRange1.End.Hour, 8);
      TimeRange timeRange2 = list[1];
      NUnit.Framework.Assert.AreEqual(timeRange2.Begin.Hour, 17);
      NUnit.Framework.Assert.AreEqual((object) timeRange2.End, (object) DateTime.MinValue);
    }

    /// <summary>
    /// This is the reference case for the complement of one daily zone. LeftArgument and
    /// UnionOfNegation repeat the same checks on trees that must reduce to it.
    /// </summary>
    [Test]

    public void NotA()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      tzManager.Begin().Add(negation).Add(a).Include(negation, a).Commit();
      DateTime today = DateTime.Now.Date;
      DateTime dtEnd = today.AddDays(1);
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, negation, today, dtEnd));
      NUnit.Framework.Assert.AreEqual(list.Count, 2);
      TimeRange timeRange1 = list[0];
      NUnit.Framework.Assert.AreEqual((object) timeRange1.Begin, (object) DateTime.MinValue);
      NUnit.Framework.Assert.AreEqual(timeRange1.End.Hour, 8);
      TimeRange timeRange2 = list[1];
      NUnit.Framework.Assert.AreEqual(timeRange2.Begin.Hour, 17);
      NUnit.Framework.Assert.AreEqual((object) timeRange2.End, (object) DateTime.MinValue);
      // The gap between the two pieces is a itself: 08:00 plus a's 9-hour second argument gives
      // 17:00, so the difference is exactly 9 hours.
      NUnit.Framework.Assert.AreEqual((object) (timeRange2.Begin - timeRange1.End), (object) TimeSpan.FromHours(9.0));
    }

    /// <summary>
    /// union = not a ∪ not b. Because a and b coincide, this reduces to not a and must match NotA's
    /// two pieces.
    /// </summary>
    [Test]

    public void UnionOfNegation()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone notA = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone notB = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(union).Add(notA).Add(notB).Add(a).Add(b);
        commit.Include(union, notA);
        commit.Include(notA, a);
        commit.Include(union, notB);
        commit.Include(notB, b);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime dtEnd = today.AddDays(1);
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, union, today, dtEnd));
      NUnit.Framework.Assert.AreEqual(list.Count, 2);
      TimeRange timeRange1 = list[0];
      NUnit.Framework.Assert.AreEqual((object) timeRange1.Begin, (object) DateTime.MinValue);
      NUnit.Framework.Assert.AreEqual(timeRange1.End.Hour, 8);
      TimeRange timeRange2 = list[1];
      NUnit.Framework.Assert.AreEqual(timeRange2.Begin.Hour, 17);
      NUnit.Framework.Assert.AreEqual((object) timeRange2.End, (object) DateTime.MinValue);
      NUnit.Framework.Assert.AreEqual((object) (timeRange2.Begin - timeRange1.End), (object) TimeSpan.FromHours(9.0));
    }

    /// <summary>
    /// negation = not(not a ∪ not b), which by De Morgan is a ∩ b, and that equals a here. So one
    /// range from 08:00 to 17:00 is expected, the complement of the LeftArgument result.
    /// </summary>
    [Test]

    public void RightArgument()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone notA = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone notB = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(negation).Add(union).Add(notA).Add(notB).Add(a).Add(b);
        commit.Include(negation, union);
        commit.Include(union, notA);
        commit.Include(union, notB);
        commit.Include(notA, a);
        commit.Include(notB, b);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime dtEnd = today.AddDays(1);
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, negation, today, dtEnd));
      NUnit.Framework.Assert.AreEqual(list.Count, 1);
      TimeRange timeRange = list[0];
      NUnit.Framework.Assert.AreEqual(timeRange.Begin.Hour, 8);
      NUnit.Framework.Assert.AreEqual(timeRange.End.Hour, 17);
      NUnit.Framework.Assert.AreEqual((object) (timeRange.End - timeRange.Begin), (object) TimeSpan.FromHours(9.0));
    }

    /// <summary>
    /// Builds the symmetric difference of a and b from Union and Difference nodes only, and expects
    /// it to be empty, as in WithSelf.
    /// </summary>
    [Test]

    public void WithSelfManual()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      // leftBranch = not timezone1, timezone1 = a ∪ timezone2, timezone2 = b ∪ timezone3, and
      // timezone3 is empty; so leftBranch = not(a ∪ b).
      Timezone leftBranch = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone3 = (Timezone) new TimezoneComposite(SetOperation.Union);
      // rightBranch = not timezone4, timezone4 = timezone7 ∪ timezone5, timezone7 = not a,
      // timezone5 = timezone8 ∪ timezone6, timezone8 = not b, and timezone6 is empty; so
      // rightBranch = not(not a ∪ not b) = a ∩ b.
      Timezone rightBranch = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone4 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone5 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone6 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone7 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone8 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(leftBranch).Add(timezone1).Add(timezone2).Add(timezone3).Add(a).Add(b);
        commit.Include(leftBranch, timezone1);
        // Include returns the transaction, so two links under the same parent can be chained on
        // one line.
        commit.Include(timezone1, a).Include(timezone1, timezone2);
        commit.Include(timezone2, b).Include(timezone2, timezone3);
        commit.Add(rightBranch).Add(timezone4).Add(timezone5).Add(timezone6).Add(timezone7).Add(timezone8);
        commit.Include(rightBranch, timezone4);
        // a is now a child of both timezone1 and timezone7, and b later becomes a child of both
        // timezone2 and timezone8. The same leaves serve both branches.
        commit.Include(timezone4, timezone7).Include(timezone7, a);
        commit.Include(timezone4, timezone5);
        commit.Include(timezone5, timezone8).Include(timezone8, b);
        commit.Include(timezone5, timezone6);
        // union = not(a ∪ b) ∪ (a ∩ b), and its negation is (a ∪ b) minus (a ∩ b), the symmetric
        // difference. With a equal to b that is empty.
        commit.Add(union).Add(negation);
        commit.Include(union, leftBranch).Include(union, rightBranch);
        commit.Include(negation, union);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, negation, today, weekend));
      NUnit.Framework.Assert.IsEmpty((System.Collections.ICollection) list);
    }

    /// <summary>
    /// The symmetric difference of two zones that cover the same hours must be empty.
    /// </summary>
    [Test]

    public void WithSelf()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(sdiff).Add(a).Add(b);
        commit.Include(sdiff, a);
        commit.Include(sdiff, b);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime dtEnd = today.AddDays(1);
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, sdiff, today, dtEnd));
      NUnit.Framework.Assert.IsEmpty((System.Collections.ICollection) list);
    }

    /// <summary>
    /// The basic zone starts at 23:00 with a 12-hour second argument, so each occurrence runs past
    /// midnight. The test expects the last range of a symmetric difference over this single zone to
    /// have an End of DateTime.MinValue.
    /// </summary>
    [Test]

    public void Infinite()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Start start = new Start();
      // Start is filled through its Hour property here, not through the eight-argument constructor
      // used for at8am and at1pm.
      short? hour = new short?((short) 23);
      start.Hour = hour;
      Timezone timezone = (Timezone) new TimezoneBasic(start, TimeSpan.FromHours(12.0), TimeSpan.Zero);
      tzManager.Begin().Add(sdiff).Add(timezone).Include(sdiff, timezone).Commit();
      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, sdiff, today, weekend));
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      // Only the final range is checked. The last 23:00 start in the window is two days after
      // today, and 12 hours after it is already past the window end.
      int index = list0.Count - 1;
      TimeRange timeRange = list0[index];
      NUnit.Framework.Assert.AreEqual((object) timeRange.End, (object) DateTime.MinValue);
    }

    /// <summary>
    /// Checks A ∪ B = A Δ (B Δ (A ∩ B)). B Δ (A ∩ B) leaves the part of B outside A, and taking A Δ
    /// that part gives all of A plus the rest of B.
    /// </summary>
    [Test]

    public void Union()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      // timezone1 starts at 08:00 with a 7-hour second argument and timezone2 at 13:00 with 3
      // hours, so timezone2 starts inside timezone1. Only timezone2 has a non-zero third argument.
      Timezone timezone1 = (Timezone) new TimezoneBasic(at8am, TimeSpan.FromHours(7.0), TimeSpan.Zero);
      Timezone timezone2 = (Timezone) new TimezoneBasic(at1pm, TimeSpan.FromHours(3.0), TimeSpan.FromHours(4.0));
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(union).Add(timezone1).Add(timezone2);
        commit.Include(union, timezone1);
        commit.Include(union, timezone2);
        // sdiff = timezone1 Δ sdiff2, sdiff2 = timezone2 Δ intersect, and intersect = timezone1 ∩
        // timezone2. timezone1 and timezone2 each have two parents.
        commit.Add(sdiff).Add(sdiff2).Add(intersect);
        commit.Include(sdiff, timezone1);
        commit.Include(sdiff, sdiff2);
        commit.Include(sdiff2, timezone2);
        commit.Include(sdiff2, intersect);
        commit.Include(intersect, timezone1);
        commit.Include(intersect, timezone2);
        commit.Commit();
      }

      // Both trees use the same window, starting at the current moment rather than midnight, so
      // the comparison holds whichever ranges fall inside it.
      DateTime now = DateTime.Now;
      DateTime weekend = now.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, union, now, weekend));
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, sdiff, now, weekend));
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      NUnit.Framework.Assert.AreEqual((object) list0, (object) list1);
    }

    /// <summary>
    /// The symmetric difference of two empty Unions must be empty.
    /// </summary>
    [Test]

    public void Empty()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Union);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(sdiff).Add(timezone1).Add(timezone2);
        commit.Include(sdiff, timezone1);
        commit.Include(sdiff, timezone2);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(1);
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, sdiff, today, weekend));
      NUnit.Framework.Assert.IsEmpty((System.Collections.ICollection) list);
    }

    /// <summary>
    /// intersect = (t1 ∪ t2) ∩ (not t1 ∪ not t2), with t1 and t2 both empty. The left side is empty
    /// and the right side is the whole timeline, so the intersection must be empty. timezone1 and
    /// timezone2 each have two parents.
    /// </summary>
    [Test]

    public void Empty2()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone3 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone4 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone5 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone6 = (Timezone) new TimezoneComposite(SetOperation.Union);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(intersect).Add(timezone5).Add(timezone6).Add(timezone3).Add(timezone4).Add(timezone1).Add(timezone2);
        commit.Include(intersect, timezone5);
        commit.Include(intersect, timezone6);
        commit.Include(timezone5, timezone1);
        commit.Include(timezone5, timezone2);
        commit.Include(timezone6, timezone3);
        commit.Include(timezone6, timezone4);
        commit.Include(timezone3, timezone1);
        commit.Include(timezone4, timezone2);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(1);
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, intersect, today, weekend));
      NUnit.Framework.Assert.IsEmpty((System.Collections.ICollection) list);
    }

    /// <summary>
    /// timezone4 = not union, and union = timezone1 ∪ not timezone2. With both empty, union is the
    /// whole timeline, so its complement must give no ranges.
    /// </summary>
    [Test]

    public void Empty3()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Union);
      Timezone timezone3 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone4 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(timezone4).Add(union).Add(timezone3).Add(timezone1).Add(timezone2);
        commit.Include(timezone4, union);
        commit.Include(union, timezone1);
        commit.Include(union, timezone3);
        commit.Include(timezone3, timezone2);
        commit.Commit();
      }

      DateTime today = DateTime.Now.Date;
      DateTime weekend = today.AddDays(1);
      List<TimeRange> list = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, timezone4, today, weekend));
      NUnit.Framework.Assert.IsEmpty((System.Collections.ICollection) list);
    }

    /// <summary>
    /// De Morgan check: negation = not(a ∩ d) must list the same ranges as union = not a ∪ not d.
    /// Here d starts at 13:00, inside a's block.
    /// </summary>
    [Test]

    public void AnotherStupidTest()
    {
      TzManager tzManager = TestUtils.Mgr();

      if (tzManager == null)
      {
        return;
      }

      TestUtils.Cleanup();
      Timezone timezone1 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      Timezone timezone2 = (Timezone) new TimezoneComposite(SetOperation.Difference);
      using(ITransaction<Timezone> commit = tzManager.Begin())
      {
        commit.Add(negation).Add(intersect).Add(a).Add(d);
        commit.Include(negation, intersect);
        commit.Include(intersect, a);
        commit.Include(intersect, d);
        commit.Add(union).Add(timezone1).Add(timezone2);
        commit.Include(union, timezone1);
        commit.Include(union, timezone2);
        commit.Include(timezone1, a);
        commit.Include(timezone2, d);
        commit.Commit();
      }

      DateTime now = DateTime.Now;
      DateTime weekend = now.AddDays(3);
      List<TimeRange> list0 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, negation, now, weekend));
      List<TimeRange> list1 = new List<TimeRange>((IEnumerable<TimeRange>) new TzIterator(tzManager, union, now, weekend));
      NUnit.Framework.Assert.IsNotEmpty((System.Collections.ICollection) list0);
      NUnit.Framework.Assert.AreEqual((object) list0, (object) list1);
    }

    /// <summary>
    /// Only the fifth argument is set, to 8 and 13. The NotA and LeftArgument assertions expect
    /// zones built on at8am to begin at hour 8.
    /// </summary>
    private static Start at8am = new Start(null, null, null, null, (short) 8, null, null, null);
    private static Start at1pm = new Start(null, null, null, null, (short) 13, null, null, null);
    /// <summary>
    /// a and b are built the same way, 08:00 for 9 hours going by the NotA assertions. They are
    /// distinct instances, so one tree can hold them as separate children.
    /// </summary>
    private static Timezone a=new TimezoneBasic(at8am, TimeSpan.FromHours(9.0), TimeSpan.Zero);
    private static Timezone b=new TimezoneBasic(at8am, TimeSpan.FromHours(9.0), TimeSpan.Zero);
    private static Timezone c=new TimezoneBasic(at8am, TimeSpan.FromHours(9.0), TimeSpan.Zero);
    /// <summary>
    /// d starts at 13:00 with a 4-hour second argument, so read the same way as a, it ends at 17:00
    /// together with a.
    /// </summary>
    private static Timezone d=new TimezoneBasic(at1pm, TimeSpan.FromHours(4.0), TimeSpan.Zero);
    /// <summary>
    /// The composite nodes are static and shared by every test. Each test that uses one adds it to
    /// a new transaction after Cleanup and gives it children only through Include.
    /// </summary>
    private static Timezone union=(Timezone) new TimezoneComposite(SetOperation.Union);
    private static Timezone sdiff=(Timezone) new TimezoneComposite(SetOperation.SymDifference);
    /// <summary>
    /// A second SymDifference node lets the Union test nest one symmetric difference inside
    /// another.
    /// </summary>
    private static Timezone sdiff2=(Timezone) new TimezoneComposite(SetOperation.SymDifference);
    private static Timezone intersect=(Timezone) new TimezoneComposite(SetOperation.Intersection);
    /// <summary>
    /// A Difference node used in these tests with one child, as the complement of that child.
    /// </summary>
    private static Timezone negation=(Timezone) new TimezoneComposite(SetOperation.Difference);
  }
}
