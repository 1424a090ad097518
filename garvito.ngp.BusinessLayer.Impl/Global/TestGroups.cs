/*
 * NUnit tests for GroupsManager's group hierarchy, covering transaction operations (add, modify,
 * remove, include, exclude) and the snapshot queries that read the result. Most tests first wipe
 * the store with Cleanup, or rebuild a fixed two-tree hierarchy with MakeChanges from the seven
 * fixture fields, so their results depend on that shared store rather than on isolated data. Every
 * test returns early when no admin helper is configured; for tests marked with ExpectedException,
 * that early return means no exception is thrown. Snapshots are opened after the commits they
 * inspect, since a non-persisted snapshot goes stale once a later commit lands.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.Common;
using CommonNotification;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
	[TestFixture()]
	public class TestGroups
	{
		/// <summary>
		/// These same instances are re-added by MakeChanges in many tests, which is why it calls
		/// Cleanup first; TestNotUnique shows that adding one instance twice in a transaction is
		/// rejected.
		/// </summary>
		Group a = new Group("a", "", "");
		Group aa = new Group("aa", "", "");
		Group ab = new Group("ab", "", "");
		Group aba = new Group("aba", "", "");
		Group b = new Group("b", "", "");
		Group ba = new Group("ba", "", "");
		Group bb = new Group("bb", "", "");

		/// <summary>
		/// Add group
		/// </summary>
		[Test()]
		public void TestAddModifyRemove()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;
			Cleanup();
			Group group = new Group("short", "long", "desc");
			// One transaction object is reused for three commits: add, then modify, then remove.
			ITransaction<Group> transaction = mgr.Begin();
			transaction.Add(group);
			transaction.Commit();
			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				Assert.AreEqual(snapshot.Lookup(group.Id), group);
			}

			// A change is made by mutating the instance and passing it to Modify; Lookup must then
			// return a group equal to it.
			group.Name.Long = "SHORT";
			transaction.Modify(group);
			transaction.Commit();
			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				Assert.AreEqual(snapshot.Lookup(group.Id), group);
			}
			transaction.Remove(group);
			transaction.Commit();
			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				// Zero live groups is only expected because Cleanup emptied the store before this
				// test added its one group.
				List<Group> groups = new List<Group>(snapshot.Get(Generation.Live));
				Assert.AreEqual(groups.Count, 0);
			}
		}

		/// <summary>
		/// Add group1 and group2
		/// Add group2 to group1
		/// check group2 is child of group1
		/// </summary>
		[Test()]
		public void TestInclude()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;
			Cleanup();
			Group group1 = new Group();
			Group group2 = new Group();
			ITransaction<Group> transaction = mgr.Begin();
			transaction.Add(group1);
			transaction.Add(group2);
			// Include takes the parent first and the child second.
			transaction.Include(group1, group2);
			transaction.Commit();
			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				List<Group> children = new List<Group>(snapshot.Children(group1));
				Assert.AreEqual(children.Count, 1);
				Assert.AreEqual(children[0], group2);
			}
		}

		/// <summary>
		/// Exclude group from its parent and check the relationship
		/// </summary>
		[Test()]
		public void TestExclude()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);

			// now we change a bit our hierarchy by removing 'ab'
			// from 'a' children
			ITransaction<Group> transaction = mgr.Begin();
			// After the exclude, 'a' keeps only 'aa'; 'ab' is still a live group with its own
			// child 'aba'.
			transaction.Exclude(a, ab);
			transaction.Commit();

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				List<Group> children = new List<Group>(snapshot.Children(a));
				Assert.AreEqual(children.Count, 1);
				Assert.AreEqual(children[0], aa);
			}
		}

		/// <summary>
		/// Check relatives of the root
		/// </summary>
		[Test()]
		public void TestRelatives()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				// a[-> aa, ab[-> aba] ], b[ -> ba, bb ]
				// so 'a' should have 4 relatives
				List<Group> relatives = new List<Group>(snapshot.Relatives(a.Id, Relation.Decendant));
				Assert.AreEqual(relatives.Count, 4);
			}
		}

		/// <summary>
		/// Check recursion is forbidden
		/// </summary>
		[Test()]
		[ExpectedException(typeof(Recursion))]
		public void TestRecursion()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			// 'aa' is a child of 'a', so including 'a' under 'aa' would close a cycle, and the
			// commit must throw Recursion.
			MakeChanges(mgr);

			// trying to create recursion
			// a[-> aa, ab[-> aba] ], b[ -> ba, bb ]
			mgr.Begin().Include(aa, a).Commit();
		}

		/// <summary>
		/// TestNoting
		/// </summary>
		[Test()]
		[ExpectedException(typeof(NothingToCommit))]
		public void TestNothing()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;
			Cleanup();
			// A transaction with no operations throws NothingToCommit on commit; Cleanup swallows
			// the same exception when the store is already empty.
			mgr.Begin().Commit();
		}

		/// <summary>
		/// TestDoesnotexist
		/// </summary>
		[Test()]
		[ExpectedException(typeof(DoesNotExist))]
		public void TestDoesnotexist()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;
			Cleanup();
			ITransaction<Group> transaction = mgr.Begin();
			transaction.Add(a);
			// The fresh group was never added, so including it makes the commit throw
			// DoesNotExist.
			transaction.Include(a, new Group());
			transaction.Commit();
		}

		/// <summary>
		/// TestNotUnique
		/// </summary>
		[Test()]
		[ExpectedException(typeof(TheIdIsNotUnique))]
		public void TestNotUnique()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;
			Cleanup();
			ITransaction<Group> transaction = mgr.Begin();
			transaction.Add(a);
			transaction.Add(a);
			transaction.Commit();
		}

		/// <summary>
		/// Check stale generation suppored flag
		/// </summary>
		[Test()]
		[ExpectedException(typeof(StaleSnapshot))]
		public void TestStale()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;
			Cleanup();
			// now check that get is forbidden after transaction commit
			// for non persisted snapshots
			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				// The commit happens while the snapshot is still open, so the Get that follows
				// must throw StaleSnapshot.
				mgr.Begin().Add(a).Commit();
				snapshot.Get(Generation.Live);
			}
		}

		[Test()]
		public void TestLookup()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{

				Assert.AreEqual(snapshot.Lookup(a.Id), a);
				Assert.AreEqual(snapshot.Lookup(aba.Id), aba);
				Assert.AreEqual(snapshot.Lookup(bb.Id), bb);
			}
		}

		[Test()]
		public void LookupNoThrow()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			Cleanup();

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				// An unknown id gives null rather than an exception.
				Assert.IsNull(snapshot.Lookup(Guid.NewGuid()));
			}
		}

		[Test()]
		public void TestIncarnate()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				List<Guid> input = new List<Guid>();
				input.Add(a.Id);
				input.Add(aa.Id);
				input.Add(aba.Id);
				input.Add(b.Id);
				input.Add(bb.Id);

				// Incarnate maps every requested id to its group, so the dictionary holds exactly
				// one entry per input id.
				IDictionary<Guid, Group> res = snapshot.Incarnate(input);
				Assert.AreEqual(res.Count, input.Count);
				Assert.AreEqual(res[a.Id], a);
				Assert.AreEqual(res[aba.Id], aba);
				Assert.AreEqual(res[bb.Id], bb);
			}
		}

		/// <summary>
		/// for entities that not existed in te snapshot IncarnateExisting should not throw
		/// </summary>
		[Test()]
		public void IncarnateExisting()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				// No Cleanup runs here, so store content is irrelevant; the three random ids are
				// all unknown, and the call only has to not throw.
				snapshot.IncarnateExisting(new Guid[] {Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() });
			}
		}

		[Test()]
		public void TestChildren()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				List<Group> children = new List<Group>(snapshot.Children(a));
				Assert.AreEqual(children.Count, 2);
				foreach (Group g in children)
					Assert.IsTrue(g.Equals(aa) || g.Equals(ab));

				// Children with offset and limit pages through a parent's children: 'b' has two,
				// so offset 0 and offset 1 with limit 1 each yield one. The test does not check
				// that the two pages differ.
				children = new List<Group>(snapshot.Children(b, 0, 1));
				Assert.AreEqual(children.Count, 1);
				foreach (Group g in children)
					Assert.IsTrue(g.Equals(ba) || g.Equals(bb));

				children = new List<Group>(snapshot.Children(b, 1, 1));
				Assert.AreEqual(children.Count, 1);
				foreach (Group g in children)
					Assert.IsTrue(g.Equals(ba) || g.Equals(bb));
			}

		}

		[Test()]
		public void EmptyChildren()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				List<Group> children = new List<Group>(snapshot.Children(aba));
				Assert.AreEqual(children.Count, 0);
			}
		}

		[Test()]
		public void EmptyChildren2()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;
			Cleanup();
			Group group = new Group();
			mgr.Begin().Add(group).Commit();
			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				List<Group> children = new List<Group>(snapshot.Children(group));
				Assert.AreEqual(children.Count, 0);
			}
		}

		[Test()]
		public void TestParents()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				// Parents returns direct parents only, so 'aba' yields 'ab' and not 'a', and the
				// root 'b' yields none.
				List<Group> parents = new List<Group>(snapshot.Parents(aba));
				Assert.AreEqual(parents.Count, 1);
				foreach (Group g in parents)
					Assert.AreEqual(g, ab);

				parents = new List<Group>(snapshot.Parents(b));
				Assert.AreEqual(parents.Count, 0);
			}
		}

		[Test()]
		public void TestGet()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);


			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				// The Live generation holds all seven groups; Root holds those with no parent, and
				// Leaf those with no children.
				List<Group> groups = new List<Group>(snapshot.Get(Generation.Live));
				Assert.AreEqual(groups.Count, 7);

				// 2 groups are roots. there two (a, b)
				List<Group> roots = new List<Group>(snapshot.Get(Generation.Root));
				Assert.AreEqual(roots.Count, 2);


				// 4 groups are leafes ( aa, aba, ba, bb)
				List<Group> leafes = new List<Group>(snapshot.Get(Generation.Leaf));
				Assert.AreEqual(leafes.Count, 4);
			}

		}

		[Test()]
		public void TestRange()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			MakeChanges(mgr);

			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				Dictionary<Guid, Group> coll = new Dictionary<Guid, Group>();
				int offset = 0;
				int limit = 2;

				// With limit 2 the offsets 0, 2, 4 and 6 return 2, 2, 2 and 1 groups, and offset 8
				// returns an empty page that ends the loop. Dictionary.Add throws on a repeated
				// id, so overlapping pages would fail the test.
				while (true)
				{
					List<Group> page = new List<Group>(snapshot.Get(Generation.Live, offset, limit));

					if (page.Count == 0)
						break;

					foreach (Group g in page)
						coll.Add(g.Id, g);

					offset += limit;
				}
				// Removing each known id and finding the dictionary empty proves the pages held
				// exactly these seven groups.
				Assert.AreEqual(coll.Count, 7);
				coll.Remove(a.Id);
				coll.Remove(aa.Id);
				coll.Remove(ab.Id);
				coll.Remove(aba.Id);
				coll.Remove(b.Id);
				coll.Remove(ba.Id);
				coll.Remove(bb.Id);
				Assert.IsEmpty(coll);
			}
		}

		[Test()]
		public void Events()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			Cleanup();

			object counterMon = new object();
			int counter = 0;

			// The handler may run on another thread, hence the lock around the counter; the event
			// is signalled on the third change. WaitOne's result is ignored, and the assertion
			// checks the counter after at most five seconds.
			System.Threading.AutoResetEvent ev = new System.Threading.AutoResetEvent(false);

			EventHandler handler =  delegate(object sender, EventArgs args) 
			{
				lock(counterMon)
				{
					if (++counter == 3)
						ev.Set();
				};
			};

			mgr.ChangedHandler += handler;

			using (ITransaction<Group> transaction = mgr.Begin())
			{
				// Add and Include return the transaction, so each call chains its own commit, and
				// three separate commits are expected to raise three change events.
				transaction.Add(a).Commit();
				transaction.Add(aa).Commit();
				transaction.Include(a, aa).Commit();
			}

			ev.WaitOne(TimeSpan.FromSeconds(5));

			Assert.AreEqual(counter, 3);

			mgr.ChangedHandler -= handler;
		}

		/// <summary>
		/// Builds a-&gt;{aa, ab}, ab-&gt;{aba} and b-&gt;{ba, bb} in a single commit. All adds come
		/// before the includes in the same transaction.
		/// </summary>
		private void MakeChanges(GroupsManager mgr)
		{
			// OCD inside :)
			Cleanup();

			// a[a, aa, ab[ab, aba] ], b[ b, ba, bb ]
			ITransaction<Group> transaction = mgr.Begin();
			transaction.Add(a);
			transaction.Add(aa);
			transaction.Add(ab);
			transaction.Add(aba);
			transaction.Add(b);
			transaction.Add(ba);
			transaction.Add(bb);
			transaction.Include(a, aa);
			transaction.Include(a, ab);
			transaction.Include(ab, aba);
			transaction.Include(b, ba);
			transaction.Include(b, bb);
			transaction.Commit();
		}

		/// <summary>
		/// Removes every live group in one transaction while the snapshot is still open.
		/// DoesNotExist and NothingToCommit are swallowed, so an empty store does not fail the
		/// calling test.
		/// </summary>
		private void Cleanup()
		{
			GroupsManager mgr = Mgr();
			if (mgr == null)
				return;

			// remove all groups with the live generation
			using (ISnapshot<Group> snapshot = mgr.MakeSnapshot(false))
			{
				using (ITransaction<Group> transaction = mgr.Begin())
				{
					foreach (Group g in snapshot.Get(Generation.Live))
						transaction.Remove(g);

					try
					{
						transaction.Commit();
					}
					catch (DoesNotExist)
					{
						// 'Do not exist' exception is allowed in this case
					}
					catch (NothingToCommit)
					{
					}
				}
			}
		}

		/// <summary>
		/// Reaches the root container by casting the admin helper to IClientHelper.
		/// </summary>
		IContainer Container
		{
			get
			{
				return ((ConfiguratorInterface.IClientHelper)Testing.Utils.AdminHelper).RootContainer;
			}
		}

		/// <summary>
		/// Builds a new manager on every call, so Cleanup and each test work through separate
		/// manager instances over the same container.
		/// </summary>
		GroupsManager Mgr()
		{
			if (Testing.Utils.AdminHelper == null)
				return null;

			return new GroupsManager(Container, string.Empty, new ActiveConsumerFactory(Container), null);
		}
	}
}
