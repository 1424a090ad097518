/*
 * NUnit tests for a timezone manager that stores basic and composite timezones, links them with
 * Include and Exclude inside transactions, and reads them back through snapshots. Each test gets
 * the manager from TestUtils.Mgr and returns early, passing without checks, when it is null. It
 * then clears stored data through TestUtils.Cleanup, directly or via MakeChanges. MakeChanges
 * builds one shared graph from the fields a, b, union, intersect, negation and sdiff. Tests then
 * query roots, leaves, children, parents, pages and lookups, or expect a named exception from a
 * commit the manager rejects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using NUnit.Framework;
using garvito.ngp.BusinessLayer.Global;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
	[TestFixture]
	public class TestTz
	{
	#region Test-data
	    /// <summary>
	    /// Basic zones with zero offsets, differing only in their Start and texts; several tests
	    /// assert on them by reference to the graph MakeChanges builds.
	    /// </summary>
	    Timezone a = new TimezoneBasic(aStart, default(TimeSpan), default(TimeSpan), "sh", "lo", "de");
	    Timezone b = new TimezoneBasic(bStart, default(TimeSpan), default(TimeSpan), "", "long", "");
	    /// <summary>
	    /// One composite per set operation; in MakeChanges intersect gets no operands, so it is
	    /// both a root and a leaf.
	    /// </summary>
	    Timezone union       = new TimezoneComposite(SetOperation.Union);
	    Timezone intersect   = new TimezoneComposite(SetOperation.Intersection);
	    Timezone negation    = new TimezoneComposite(SetOperation.Negation);
	    Timezone sdiff       = new TimezoneComposite(SetOperation.SymmetricDifference);

	    /// <summary>
	    /// Static because instance field initializers such as a and b cannot read instance fields;
	    /// static initializers run first, so a and b see these values.
	    /// </summary>
	    static Start aStart = new Start(null, null, 13, 5, null, null, null, null);

	    static Start bStart = new Start(null, null, 1, null, 8, 0, null, null);

	#endregion

	public TestTz() {}

		[Test]
		public void RootsAndLeaves() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			Timezone union     = new TimezoneComposite(SetOperation.Union);
			Timezone newYork  = new TimezoneBasic();
			// Each Add and Include returns the transaction, so the whole change is one chain
			// ending in a single Commit.
			mgr.Begin().Add(union).Add(newYork).Include(union, newYork).Commit();
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				// The snapshot result is copied into a List so Count and indexing work; union is
				// the only root because newYork now has a parent.
				IList<Timezone> roots = new List<Timezone>(sh.Get(Generation.Root));
				Assert.AreEqual(roots.Count, 1);
				Assert.AreEqual(roots[0],union);
				IList<Timezone> leaves = new List<Timezone>(sh.Children(roots[0]));
				Assert.AreEqual(leaves.Count, 1);
				Assert.AreEqual(leaves[0], newYork);
			}
			// A fresh snapshot walks the same link the other way, from the single leaf up to its
			// parent.
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				IList<Timezone> leaves = new List<Timezone>(sh.Get(Generation.Leaf));
				Assert.AreEqual(leaves.Count, 1);
				Assert.AreEqual(leaves[0], newYork);
				IList<Timezone> roots = new List<Timezone>(sh.Parents(leaves[0]));
				Assert.AreEqual(roots.Count, 1);
				Assert.AreEqual(roots[0],union);
			}
		}

		[Test]
		public void Tree() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			Timezone root     = new TimezoneComposite(SetOperation.Union);
			Timezone firstChild  = new TimezoneComposite(SetOperation.Union);
			Timezone secondChild  = new TimezoneComposite(SetOperation.Union);
			Timezone newYork  = new TimezoneBasic();

			using(ITransaction<Timezone> tr = mgr.Begin())
			{
				tr.Add(root).Add(firstChild).Add(secondChild).Add(newYork);
				// Builds a straight chain root, firstChild, secondChild, newYork, so every level
				// has exactly one child.
				tr.Include(root, firstChild).Include(firstChild, secondChild).Include(secondChild, newYork);
				tr.Commit();
			}

			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				IList<Timezone> parent = new List<Timezone>(sh.Get(Generation.Root));
				// Walks down one level per pass: root gives firstChild, then secondChild, then
				// newYork, where the loop stops after asserting that each level held a single
				// zone.
				do
				{
					Assert.AreEqual(parent.Count,1);
					parent = new List<Timezone>(sh.Children(parent[0]));
				}while(!(newYork.Equals(parent[0])));
			}
		}

		[Test]
		public void TestAddModifyRemove()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			TimezoneBasic tz = new TimezoneBasic(new Start(), TimeSpan.FromHours(8), TimeSpan.FromHours(9));
			using(ITransaction<Timezone> tr = mgr.Begin())
			{
				tr.Add(tz).Commit();
			}
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				Assert.AreEqual(sh.Lookup(tz.Id),tz);
			}
			// The zone is changed in place and then sent through Modify; the next snapshot must
			// return a zone equal to the changed one.
			tz.Start.Hour = 8;
			tz.Period = tz.Period.Add(TimeSpan.FromMinutes(20));
			mgr.Begin().Modify(tz).Commit();
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				Assert.AreEqual(sh.Lookup(tz.Id),tz);
			}
			mgr.Begin().Remove(tz).Commit();
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				// Get(Generation.Unrelated) returns every stored zone (six in TestGet), so zero
				// here shows the removal was stored.
				IList<Timezone> tzs = new List<Timezone>(sh.Get(Generation.Unrelated));
				Assert.AreEqual(tzs.Count, 0);
			}
		}

		[Test]
		public void TestInclude() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();

			Timezone union     = new TimezoneComposite(SetOperation.Union);
			Timezone a  = new TimezoneBasic();

			mgr.Begin().Add(union).Add(a).Include(union, a).Commit();
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				IList<Timezone> children = new List<Timezone>(sh.Children(union));
				Assert.AreEqual(children.Count, 1);
				Assert.AreEqual(children[0],a);
			}
		}

		[Test]
		public void TestExclude()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			// MakeChanges gave sdiff the operands a and b; after excluding a only b is left.
			mgr.Begin().Exclude(sdiff, a).Commit();
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				IList<Timezone> children = new List<Timezone>(sh.Children(sdiff));
				Assert.AreEqual(children.Count, 1);
				Assert.AreEqual(children[0],b);
			}
		}

		[Test]
		public void TestRelatives()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				// Six is every zone MakeChanges adds, union itself included.
				IList<Timezone> relatives = new List<Timezone>(sh.Relatives(union.Id, Relation.Unrelated));
				Assert.AreEqual(relatives.Count, 6);
			}
		}

		[Test]
		[ExpectedException(typeof(TooManyOperands))]
		public void TestToomanyoperands()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			// This local shadows the field; this.negation already has a as its operand from
			// MakeChanges, so including a second operand must throw TooManyOperands.
			Timezone negation = new TimezoneBasic();
			MakeChanges(mgr);
			mgr.Begin().Add(negation).Include(this.negation, negation).Commit();
		}

		[Test]
		[ExpectedException(typeof(ContainsNestedZones))]
		public void TestNested() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			// Reuses union's Id for a basic zone, so Modify would turn a composite with operands
			// a, b and sdiff into a basic one, which must throw ContainsNestedZones.
			Timezone union = new TimezoneBasic(this.union.Id, aStart, default(TimeSpan), default(TimeSpan), "", "", "");
			MakeChanges(mgr);
			mgr.Begin().Modify(union).Commit();
		}

		[Test]
		[ExpectedException(typeof(OutOfRange))]
		public void TestOutofrange()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			TimezoneBasic tz = new TimezoneBasic();
			// Hour 24 is the value expected to be rejected; the minute of 30 alone would not
			// explain the OutOfRange exception.
			tz.Start.Hour   = 24;
			tz.Start.Minute = 30;
			mgr.Begin().Add(tz).Commit();
		}
	

		[Test]
		[ExpectedException(typeof(Recursion))]
		public void TestRecursion() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			// a is already an operand of union, so making union an operand of a would close a
			// cycle and must throw Recursion.
			mgr.Begin().Include(a, union).Commit();
		}

		[Test]
		[ExpectedException(typeof(NothingToCommit))]
		public void TestNothing() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			// A transaction with no changes must not commit.
			mgr.Begin().Commit();
		}

		[Test]
		[ExpectedException(typeof(DoesNotExist))]
		public void TestDoesnotexist()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			// The new TimezoneBasic is never added, so including it must throw DoesNotExist.
			mgr.Begin().Add(a).Include(a, new TimezoneBasic()).Commit();
		}

		[Test]
		[ExpectedException(typeof(TheIdIsNotUnique))]
		public void TestNotUnique() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			// The same object, and so the same Id, is added twice in one transaction.
			mgr.Begin().Add(a).Add(a).Commit();
		}

		[Test]
		[ExpectedException(typeof(StaleSnapshot))]
		public void TestStale() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				// Committing after the snapshot was taken makes it stale, so the read on the next
				// line must throw.
				mgr.Begin().Add(a).Commit();
				sh.Get(Generation.Unrelated);
			}
		}

		[Test]
		public void TestLookup()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				Assert.AreEqual(sh.Lookup(a.Id), a);
				Assert.AreEqual(sh.Lookup(sdiff.Id), sdiff);
				Assert.AreEqual(sh.Lookup(union.Id), union);
			}
		}

		[Test]
		public void TestIncarnate() 
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				IList<Guid> ids = new List<Guid>();
				ids.Add(a.Id);
				ids.Add(b.Id);
				ids.Add(union.Id);
				ids.Add(sdiff.Id);
				ids.Add(negation.Id);

				// All five Ids were stored by MakeChanges, so the result must hold one entry per
				// Id.
				IDictionary<Guid,Timezone>  op = sh.Incarnate(ids);
				Assert.AreEqual(op.Count, ids.Count);
				Assert.AreEqual(op[a.Id],a);
				Assert.AreEqual(op[union.Id],union);
				Assert.AreEqual(op[sdiff.Id],sdiff);
			}
		}

		[Test]
		public void IncarnateSimple()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			Guid guid = Guid.NewGuid();
			Timezone tz = new TimezoneBasic(guid, new Start(), TimeSpan.FromHours(0), TimeSpan.FromHours(0), "", "", "");
			mgr.Begin().Add(tz).Commit();
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				// Only the Id of the single stored zone is passed, so the dictionary must hold
				// exactly that zone.
				Dictionary<Guid, Timezone> newtz = new Dictionary<Guid,Timezone>(sh.IncarnateExisting(new Guid [] {guid}));
				Assert.AreEqual(newtz.Count,1);
				Assert.AreEqual(newtz[guid],tz);
			}
		}

		[Test]
		public void TestChildren()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				IList<Timezone> children = new List<Timezone>(sh.Children(union));
				Assert.AreEqual(children.Count, 3);
				foreach(Timezone child in children)
					Assert.IsTrue(child.Equals(a) || child.Equals(b) || child.Equals(sdiff));

				// Reads sdiff's two operands one at a time: start 0 then start 1, each with count
				// 1; only membership is asserted, not order.
				children = new List<Timezone>(sh.Children(sdiff,0,1));
				Assert.AreEqual(children.Count, 1);
				foreach(Timezone child in children)
					Assert.IsTrue(child.Equals(a) || child.Equals(b));

				children = new List<Timezone>(sh.Children(sdiff,1,1));
				Assert.AreEqual(children.Count, 1);
				foreach(Timezone child in children)
					Assert.IsTrue(child.Equals(a) || child.Equals(b));
			}
		}

		[Test]
		public void TestParents()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				IList<Timezone> parents = new List<Timezone>(sh.Parents(a));
				// a is an operand of sdiff, union and negation; negation itself is an operand of
				// nothing, so it has no parents.
				Assert.AreEqual(parents.Count, 3);

				foreach(Timezone parent in parents)
					Assert.IsTrue(parent.Equals(union) || parent.Equals(sdiff) || parent.Equals(negation));

				parents = new List<Timezone>(sh.Parents(negation));
				Assert.AreEqual(parents.Count, 0);
			}
		}

		[Test]
		public void TestGet()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				// All six zones; roots are union, intersect and negation, and leaves are a, b and
				// intersect, since intersect has no links at all.
				IList<Timezone> all = new List<Timezone>(sh.Get(Generation.Unrelated));
				Assert.AreEqual(all.Count, 6);
				IList<Timezone> roots = new List<Timezone>(sh.Get(Generation.Root));
				Assert.AreEqual(roots.Count, 3);
				IList<Timezone> leaves = new List<Timezone>(sh.Get(Generation.Leaf));
				Assert.AreEqual(leaves.Count, 3);
			}
		}

		[Test]
		public void TestRange()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			MakeChanges(mgr);
			using(ISnapshot<Timezone> sh = mgr.MakeSnapshot(false))
			{
				Dictionary<Guid,Timezone> all = new Dictionary<Guid,Timezone>();
				int from = 0;
				int count = 2;
				// Pages of two from starts 0, 2 and 4 collect all six; start 6 returns an empty
				// page and ends the loop. Dictionary.Add throws on a repeated Id, so overlapping
				// pages would fail the test.
				while(true)
				{
					IList<Timezone> retrieved = new List<Timezone>(sh.Get(Generation.Unrelated, from, count));
					if(retrieved.Count == 0)
						break;
					foreach(Timezone tz in retrieved)
						all.Add(tz.Id,tz);
					from += count;
				}

				Assert.AreEqual(all.Count,6);
				// Removing each known Id and expecting an empty dictionary shows the pages held
				// exactly these six zones.
				all.Remove(a.Id);
				all.Remove(b.Id);
				all.Remove(union.Id);
				all.Remove(intersect.Id);
				all.Remove(negation.Id);
				all.Remove(sdiff.Id);
				Assert.IsEmpty(all);
			}
		}

		[Test]
		public void Events()
		{
			TzManager mgr = TestUtils.Mgr();
			if(mgr == null)
				return;
			TestUtils.Cleanup();
			object mon = new object();
			int counter = 0;
			AutoResetEvent ev = new AutoResetEvent(false);

			// The counter is guarded by a lock in case the handler runs on another thread; the
			// third call releases the waiting test.
			EventHandler onchanged = delegate(object sender , EventArgs args)
			{
				lock(mon)
				{
					if(++counter == 3)
						ev.Set();
				}
			};
			mgr.ChangedHandler += onchanged;
			using(ITransaction<Timezone> tr = mgr.Begin())
			{
				// One transaction is committed three times, and each commit is expected to raise
				// one change event.
				tr.Add(union).Commit();
				tr.Add(a).Commit();
				tr.Include(union, a).Commit();
			}
			// Waits at most five seconds; on timeout the assert below reports how many events
			// arrived.
			ev.WaitOne(TimeSpan.FromSeconds(5));
			Assert.AreEqual(counter,3);
			mgr.ChangedHandler -= onchanged;
		}

		/// <summary>
		/// Builds the graph the shared-data tests expect: union holds a, b and sdiff, sdiff holds a
		/// and b, negation holds a, and intersect holds nothing.
		/// </summary>
		private void MakeChanges(TzManager mgr)
		{
			TestUtils.Cleanup();
			using(ITransaction<Timezone> tr = mgr.Begin())
			{
				// All zones are added before any Include, because including a zone the manager
				// does not know throws DoesNotExist.
				tr.Add(a).Add(b).Add(union).Add(intersect).Add(negation).Add(sdiff);
				// NOTE: a few cross-references

				tr.Include(sdiff, a).Include(sdiff, b);
				tr.Include(union, a).Include(union, b).Include(union, sdiff);
				tr.Include(negation, a);
				tr.Commit();
			}
		}
	}
}
