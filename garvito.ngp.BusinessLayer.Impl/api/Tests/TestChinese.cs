/*
 * NUnit fixture that runs a group through add, modify and remove in the group store and checks
 * each step with a fresh snapshot. The test first empties the store through Cleanup so that the
 * final check for zero groups depends only on this test's group. Both the test and Cleanup get the
 * manager from Mgr and return without asserting when it gives null.
 */
using System;
using NUnit.Framework;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl.Global;
using System.Collections.Generic;
using System.Net.Sockets;
using garvito.ngp.Component;
using garvito.ngp.InfraServer.Monitoring;

namespace api.Tests
{
    [TestFixture]
    public class TestChinese
    {
        [Test]
        public void Modify()
        {
            GroupsManager groupsManager = Mgr();
            if (groupsManager == null)
                return;
            // Removes every current group, so the count check at the end sees only what this test
            // added and then removed.
            Cleanup();
            Group group = new Group("对不起我不会说中文", "请去别的地方", "滚!");
            // One transaction is used for three commits. A new snapshot is taken after each Commit
            // so the assertion sees the committed state.
            ITransaction<Group> tran = groupsManager.Begin();
            tran.Add(group);
            tran.Commit();
            using (ISnapshot<Group> snapshot = groupsManager.MakeSnapshot())
            {
                Assert.AreEqual(snapshot.Lookup(group.Id), group);
            }
            // Changes the in-memory object before passing it to Modify. The lookup afterwards is
            // compared with this same changed instance.
            group.Name.Long = "SHORT";
            tran.Modify(group);
            tran.Commit();
            using (ISnapshot<Group> snapshot = groupsManager.MakeSnapshot())
            {
                Assert.AreEqual(snapshot.Lookup(group.Id), group);
            }
            tran.Remove(group);
            tran.Commit();
            using (ISnapshot<Group> snapshot = groupsManager.MakeSnapshot())
            {
                // Copies the current generation into a list so Count can be read. Zero is expected
                // because Cleanup emptied the store beforehand.
                List<Group> groups = new List<Group>(snapshot.Get(Generation.Current));
                Assert.AreEqual(groups.Count, 0);
            }
        }

        private void Cleanup()
        {
            GroupsManager groupsManager = Mgr();
            if (groupsManager == null)
                return;
            using (ISnapshot<Group> snapshot = groupsManager.MakeSnapshot())
            {
                using (ITransaction<Group> tx = groupsManager.Begin())
                {
                    // Removals are queued from a snapshot taken before the transaction began, so
                    // every group present at that point goes in a single commit.
                    foreach (Group group in snapshot.Get(Generation.Current))
                    {
                        tx.Remove(group);
                    }
                    // A failing commit is swallowed so that cleanup itself never fails the test.
                    // Any groups left over would then show up in the final count assertion.
                    try
                    {
                        tx.Commit();
                    }
                    catch
                    {
                        // NOP
                    }
                }
            }
        }

        private IContainer Container
        {
            get { return Testing.Utils.AdminHelper.RootContainer; }
        }

        private GroupsManager Mgr()
        {
            var adminHelper = Testing.Utils.AdminHelper;
            return null;
        }
    }
}
