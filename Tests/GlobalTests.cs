// 044 Global/: the timezone algebra (044's own interval enumerators, composed as its TzIterator composes them),
// the conversion of timezones to the shared database's packets and back, and the transaction's packets
// and error mapping. The first commit's Global tests reach these through a live node (Testing/Utils.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.Common;
using NUnit.Framework;
using Raw = garvito.ru.InfraServer.Global;

namespace Tests
{
    [TestFixture]
    public class GlobalTests
    {
        static readonly DateTime Day = new DateTime(2011, 1, 1);   // a Saturday
        static readonly TimezoneBasic Work = new TimezoneBasic(new Start(hour: 10, minute: 0), TimeSpan.FromHours(9), TimeSpan.Zero);
        static readonly TimezoneBasic Lunch = new TimezoneBasic(new Start(hour: 13, minute: 0), TimeSpan.FromHours(1), TimeSpan.Zero);
        static readonly TimezoneBasic Leisure = new TimezoneBasic(new Start(hour: 19, minute: 0), TimeSpan.FromHours(4), TimeSpan.Zero);

        static IEnumerator<TimeRange> Zone(TimezoneBasic zone, int days = 1)
        {
            return new BasicEnum(zone, Day, Day.AddDays(days));
        }

        static List<TimeRange> All(IEnumerator<TimeRange> e)
        {
            var res = new List<TimeRange>();
            while (e.MoveNext())
                res.Add(e.Current);
            return res;
        }

        static TimeRange At(int fromHour, int toHour, int day = 0)
        {
            return new TimeRange(Day.AddDays(day).AddHours(fromHour), Day.AddDays(day).AddHours(toHour));
        }

        [Test]
        public void BasicZoneRepeatsEveryCycleOfItsStart()
        {
            CollectionAssert.AreEqual(new[] { At(10, 19), At(10, 19, 1) }, All(Zone(Work, 2)));
        }

        [Test]
        public void PeriodRepeatsInsideTheLimit()
        {
            var tz = new TimezoneBasic(new Start(hour: 10, minute: 0), TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(5));
            var ranges = All(new BasicEnum(tz, Day.AddHours(10), Day.AddHours(10.5)));
            Assert.AreEqual(6, ranges.Count);
            Assert.AreEqual(Day.AddHours(10).AddMinutes(25), ranges[5].Begin);
            Assert.IsTrue(ranges.All(r => r.Length == TimeSpan.FromMinutes(4)));
        }

        [Test]
        public void UnionMergesAdjacentZones()
        {
            CollectionAssert.AreEqual(new[] { At(10, 23) }, All(new UnionEnum(Zone(Work), Zone(Leisure))));
        }

        [Test]
        public void NegationIsOpenAtBothEnds()
        {
            var ranges = All(new NegationEnum(Zone(Work)));
            CollectionAssert.AreEqual(new[] { new TimeRange(DateTime.MinValue, Day.AddHours(10)), new TimeRange(Day.AddHours(19), DateTime.MinValue) }, ranges);
        }

        [Test]
        public void IntersectionAndSymmetricDifference()
        {
            CollectionAssert.AreEqual(new[] { At(13, 14) }, All(new IntersectionEnum(Zone(Work), Zone(Lunch))));
            CollectionAssert.AreEqual(new[] { At(10, 13), At(14, 19) }, All(new SdiffEnum(Zone(Work), Zone(Lunch))));
        }

        [Test]
        public void DayOfWeekIsTheWholeNextSuchDay()
        {
            var monday = All(new DayOfWeekEnum(DayOfWeek.Monday, Day, Day.AddDays(7)));
            CollectionAssert.AreEqual(new[] { new TimeRange(Day.AddDays(2), Day.AddDays(3)) }, monday);
        }

        [Test]
        public void OpenEndsIntersectButGapsDoNotTouch()
        {
            Assert.IsTrue(TimeRange.AreIntersected(new TimeRange(DateTime.MinValue, DateTime.MinValue), At(8, 13)));
            Assert.IsFalse(TimeRange.AreIntersected(new TimeRange(DateTime.MinValue, Day.AddHours(8)), new TimeRange(Day.AddHours(11), DateTime.MinValue)));
            Assert.IsTrue(TimeRange.AreAdjacent(At(8, 10), At(10, 11)));
        }

        [Test]
        public void TimezonesSurviveTheSharedDatabasePackets()
        {
            var basic = new TimezoneBasic(new Start(monthday: 13, weekday: 5), TimeSpan.FromHours(2), TimeSpan.FromDays(1), "sh", "lo", "de");
            var composite = new TimezoneComposite(SetOperation.SymDifference);
            Assert.AreEqual(basic, TzHelper.Convert(TzHelper.Convert(basic)));
            Assert.AreEqual(composite, TzHelper.Convert(TzHelper.Convert(composite)));
        }

        /// <summary>Records what a transaction hands the shared database, or fails as told.</summary>
        class Manager : Raw.TimezonesManager
        {
            public readonly List<Raw.SPacket[]> Applied = new List<Raw.SPacket[]>();
            public Exception Fail;
            public void Apply(Raw.SPacket[] packets, string comment) { if (Fail != null) throw Fail; Applied.Add(packets); }
            public Raw.Slice MakeSlice(bool ignoreStale) { throw new NotSupportedException(); }
        }

        [Test]
        public void TransactionSendsItsChangesInOrderOnce()
        {
            var mgr = new Manager();
            var union = new TimezoneComposite(SetOperation.Union);
            var trans = new TimezonesTrans(new Robust<Raw.TimezonesManager>(() => mgr));
            trans.Add(union).Add(Work).Include(union, Work).Commit();

            Assert.AreEqual(1, mgr.Applied.Count);
            var p = mgr.Applied[0];
            CollectionAssert.AreEqual(new[] { Raw.EPackContent.PackContentCreateTimezone, Raw.EPackContent.PackContentCreateTimezone, Raw.EPackContent.RelationAdd },
                                      p.Select(x => x.Discriminator));
            Assert.AreEqual(Work.Id, p[2].GetRelation().Child.Convert());
            Assert.IsTrue(trans.IsEmpty());
        }

        [Test]
        public void RepositoryErrorsBecomeGlobalOnesAndKeepTheChanges()
        {
            var mgr = new Manager { Fail = new Raw.TimezonesManager_package.XTooManyOperands("Complement") };
            var trans = new TimezonesTrans(new Robust<Raw.TimezonesManager>(() => mgr));
            trans.Add(Work);
            Assert.Throws<TooManyOperands>(() => trans.Commit());
            Assert.IsFalse(trans.IsEmpty());

            mgr.Fail = new Raw.XTheIdIsNotUnique();
            Assert.Throws<TheIdIsNotUnique>(() => trans.Commit());
        }

        /// <summary>The channel the zone scheduler sends its boundaries to; it keeps them.</summary>
        class Channel : MarshalByRefObject, garvito.ru.Notification.EventConsumer, garvito.ru.Notification.EventSink, garvito.ngp.Application.IContainer
        {
            public readonly BlockingCollection<garvito.ru.NVRBL.TimezonesEvent> Sent = new BlockingCollection<garvito.ru.NVRBL.TimezonesEvent>();
            public garvito.ru.Notification.EventSink CreateSink() { return this; }
            public void PutEvents(garvito.ru.Notification._Event[] theEvents) { foreach (var e in theEvents) Sent.Add((garvito.ru.NVRBL.TimezonesEvent)e.Body); }
            public MarshalByRefObject FindExternalObject(string name) { return this; }
            public void Dispose() { }
        }

        [Test]
        public void ZoneOpenAfterAClosedOneEndsWhenItsSchedulerStops()
        {
            var channel = new Channel();
            var now = DateTime.Now;
            var ranges = new List<TimeRange> { new TimeRange(now, now.AddMilliseconds(100)), new TimeRange(now.AddMilliseconds(200)) };
            using (var sink = new CommonNotification.SinkConnection(channel, "sink"))
            {
                var cycle = new garvito.ngp.BusinessLayer.Impl.ServerSide.Cycle(Guid.NewGuid(), ranges.GetEnumerator(), TimeRange.VoidRange, sink);
                var boundaries = new List<garvito.ru.NVRBL.TimezonesBoundary>();
                garvito.ru.NVRBL.TimezonesEvent e;
                while (boundaries.Count < 3 && channel.Sent.TryTake(out e, 5000))
                    boundaries.Add(e.Boundary);
                cycle.Reset();
                cycle.Dispose();
                while (channel.Sent.TryTake(out e, 2000))
                    boundaries.Add(e.Boundary);
                CollectionAssert.AreEqual(new[] { garvito.ru.NVRBL.TimezonesBoundary.Beginning, garvito.ru.NVRBL.TimezonesBoundary.Ending,
                                                  garvito.ru.NVRBL.TimezonesBoundary.Beginning, garvito.ru.NVRBL.TimezonesBoundary.Ending }, boundaries);
            }
        }
    }
}
