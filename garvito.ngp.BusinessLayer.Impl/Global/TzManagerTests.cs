/*
 * Test helpers that build a timezone manager on the shared admin helper's root container and wipe
 * all timezones before a test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NUnit.Framework;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.BusinessLayer.Impl.Global;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    class TestUtils
    {
        public static void Cleanup()
        {
            TzManager mgr = Mgr();
            // Mgr returns null when no admin helper exists, so Cleanup then does nothing.
            if (null == mgr)
                return;

            using (ISnapshot<Timezone> snapshot = mgr.MakeSnapshot(false))
            {
                //get rid of existing trash
                using (ITransaction<Timezone> trans = mgr.Begin())
                {
                    // Every HEAD timezone is removed in one transaction, and a failing commit is
                    // swallowed so cleanup never fails a test.
                    foreach (var o in snapshot.Get(Generation.HEAD))
                        trans.Remove(o);

                    try { trans.Commit(); }
                    catch { }
                }
            }
        }

        public static garvito.ngp.Common.IContainer Container
        {
            get { return Testing.Utils.AdminHelper.RootContainer; }
        }

        public static TzManager Mgr()
        {
            if (null == Testing.Utils.AdminHelper)
                return null;
            // The batch loader is null, so MakeSnapshot on this manager builds its own snapshot
            // that no other client shares.
            return new TzManager("", new CommonNotification.ActiveConsumerFactory(Container), Container, null);
        }

    } //TestUtils
}
