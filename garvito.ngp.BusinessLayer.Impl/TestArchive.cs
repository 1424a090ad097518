/*
 * Smoke test that binds an ArchiveIterator over the first advertised StorageSource to a
 * FakeSourceToMonitorBinding, then seeks and disposes it. It makes no assertions, so it fails only
 * if a call throws.
 */
using System;
using NUnit.Framework;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.Application;
using garvito.ngp.Common;
using garvito.ngp.Component;
using garvito.ru.MMSS;
using Utils = Testing.Utils;

[TestFixture]
public class TestArchive
{
    [Test]
    public void TestArchiveIterator()
    {
        // With no root, admin helper, StorageSource offer or access_point property, the test
        // returns early and counts as passed.
        if (Utils.Root == null)  return;
        if (Utils.AdminHelper == null) return;

        var offers = Utils.AdminHelper.FindOffers("StorageSource", "");
        if (offers.Length == 0) return;
        var prop = Trading.ExtractProperties(offers[0]);
        object accessPoint;
        if (!prop.TryGetValue("access_point", out accessPoint)) return;

        var source = new Robust<garvito.ru.MMSS.StorageSource>(() =>
        {
            return (garvito.ru.MMSS.StorageSource)Utils.RootContainer.FindExternalObject((string)accessPoint);
        });

        var it = new ArchiveIterator(new Robust<StorageSource>[]{source}, new TimeRange(DateTime.Now), true);
        it.Bind(new FakeSourceToMonitorBinding(0, ""), 0);
        // Offset of minus one day relative to SeekPosition.FromBeginning.
        it.Seek(garvito.ngp.BusinessLayer.SeekPosition.FromBeginning, -TimeSpan.FromDays(1));
        it.Dispose();
    }

}
