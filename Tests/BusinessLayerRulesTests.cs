// Rules 044's jobs rest on, through 044's own code with no server: how a licensed feature's name is read
// for the restriction count, how export options become the Setting union list, how an export session's
// state is reported, how the archive's time-range enumerator walks the batches of a remote query, how an
// alert read with no review yet reports its state, how a cached icon is read, how a videowall
// registration polls its coordinator, how a camera's timezone rules answer after a failed start, how the
// tests' tickets are stamped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.Common;
using garvito.ru.MMSS.Export;
using Session_package = garvito.ru.MMSS.Export.Session_package;
using garvito.ru.vmda.QueryResultsIterator_package;
using NUnit.Framework;

[TestFixture]
public class BusinessLayerRulesTests
{
    [Test]
    public void LicensedFeatureNameSplitsItsVendorButNotASpaceFeature()
    {
        Assert.AreEqual(LicensedFeatureType.IPCamera, License.ParseLicensedFeatureType("IPCamera_Acme"));
        Assert.AreEqual("Acme", License.ParseLicensedFeatureVendor("IPCamera_Acme"));
        Assert.AreEqual(LicensedFeatureType.MultimediaStorage_Space, License.ParseLicensedFeatureType("MultimediaStorage_Space"));
        Assert.AreEqual("", License.ParseLicensedFeatureVendor("MultimediaStorage_Space"));
        Assert.AreEqual(LicensedFeatureType.CarLicenseDetector, License.ParseLicensedFeatureType("LPRDetector"));
    }

    [Test]
    public void ExportQualityBecomesCompressionAndANullOptionIsSkipped()
    {
        var settings = ExportSettingsHelper.MakeCommonSettings(new Dictionary<string, object> { { "VIDEO_QUALITY", 2 }, { "COMMENT", null } });
        Assert.AreEqual(1, settings.Count);
        Assert.AreEqual(ESettingKey.VIDEO_QUALITY, settings[0].Discriminator);
        Assert.AreEqual(4, settings[0].GetVideoCompressionValue());
    }

    // An export session of the server, in the state the test sets.
    class ExportSession : Session
    {
        public Session_package.EState State { get; set; }
        public string LastError { get { return ""; } }
        public string LastFrame { get { return ""; } }
        public void Start(MMContext[] contexts, Setting[] tunes, int waitSeconds) { }
        public void _Stop() { }
        public float Progress() { return 0; }
        public YieldFile[] GetResult() { return new YieldFile[0]; }
        public YieldFile[] GetResultPaged(int startIndex, bool completeOnly) { return new YieldFile[0]; }
        public void Destroy() { }
    }

    [Test]
    public void ExportSessionCreatedIsNotStartedAndStartingIsNotCompleted()
    {
        var session = new ExportSession { State = Session_package.EState.CREATED };
        var export = new ExportSessionController(session, new MMContext[0], new Setting[0]);
        Assert.AreEqual(EExportControllerState.NOT_STARTED, export.State);
        Assert.Throws<NotStarted>(() => { var frame = export.LastFrame; });
        session.State = Session_package.EState.STARTING;
        Assert.AreEqual(EExportControllerState.STARTED, export.State);
    }

    // A remote query that first has no batch ready, then one interval, then an empty last batch.
    class Batches : garvito.ru.vmda.QueryResultsIterator
    {
        public int Calls;
        public Interval[] One;
        public bool NextEvents(int maxCount, int timeout, out Interval[] intervals, out bool more)
        {
            Calls++;
            intervals = Calls == 2 ? One : new Interval[0];
            more = Calls < 3;
            return Calls > 1;
        }
        public string Progress { get { return null; } }
        public void Destroy() { }
    }

    [Test]
    public void TimeRangeEnumeratorWaitsForABatchAndStopsOnAnEmptyLastOne()
    {
        var begin = new DateTime(2026, 1, 2, 3, 4, 5);
        var remote = new Batches { One = new[] { new Interval(begin.ToPosixString(), begin.AddMinutes(1).ToPosixString(), new garvito.ru.vmda.QueryResultsIterator_package.Object[0]) } };
        var ranges = new TimeRangeEnumerator(remote, new TimeRange(begin));
        Assert.IsTrue(ranges.MoveNext());
        Assert.AreEqual(begin, ranges.Current.Begin);
        Assert.AreEqual(begin.AddMinutes(1), ranges.Current.End);
        Assert.IsFalse(ranges.MoveNext());
        Assert.AreEqual(3, remote.Calls);
    }

    [Test]
    public void AlertReadWithNoReviewYetIsPendingWithNoSeverityNorReviewer()
    {
        var read = new ReadAlertsConverter().ConvertReadAlertsResult(new[] { "{\"body\":{\"guid\":\"" + Guid.NewGuid() + "\",\"initiatorType\":\"AIT_USER\",\"reasonMask\":4}}" });
        var alert = new Alert(read[0]);
        Assert.AreEqual(AlertState.Pending, alert.State);
        Assert.AreEqual(AlertSeverity.None, alert.Severity);
        Assert.AreEqual("", alert.Reviewer);
    }

    [Test]
    public void CachedIconIsReadWholeOnEveryGet()
    {
        var cache = new CacheProvider(new[] { Directory.GetCurrentDirectory() }, "", TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
        var icon = File.ReadAllBytes("tests/icon.png");
        CollectionAssert.AreEqual(icon, new BinaryReader(cache.Get("tests/icon")).ReadBytes(icon.Length));
        CollectionAssert.AreEqual(icon, new BinaryReader(cache.Get("tests/icon")).ReadBytes(icon.Length));
    }

    // A coordinator whose first poll takes longer than the 2000 ms poll period.
    class SlowCoordinator : garvito.ru.Videowall.Coordinator
    {
        public int Running, MaxRunning, Polls;
        public void RegisterWall(string hostname, int pid, int ppid, string name, string descriptiveName, garvito.ru.Videowall.VideowallStatusDesc status, out garvito.ru.Notification.Guid wallCookie, out int seqNumber) { throw new NotSupportedException(); }
        public void UnregisterWall(garvito.ru.Notification.Guid wallCookie) { }
        public garvito.ru.Videowall.WallInfo[] EnumerateWalls() { return new garvito.ru.Videowall.WallInfo[0]; }
        public int SetControlData(garvito.ru.Notification.Guid wallId, int seqNumber, byte[] initial) { return seqNumber; }
        public int AppendControlData(garvito.ru.Notification.Guid wallId, int seqNumber, byte[] addition) { return seqNumber; }
        public void PollControlData(garvito.ru.Notification.Guid wallCookie, int seqNumber, out int newSeqNumber, out byte[] data, out bool reset)
        {
            var running = Interlocked.Increment(ref Running);
            lock (this) MaxRunning = Math.Max(MaxRunning, running);
            if (Interlocked.Increment(ref Polls) == 1)
                Thread.Sleep(2500);
            newSeqNumber = seqNumber + 1;
            data = new byte[] { (byte)newSeqNumber };
            reset = false;
            Interlocked.Decrement(ref Running);
        }
    }

    class Wall : IVideowallImpl
    {
        public readonly List<byte> Appended = new List<byte>();
        public void SetControlData(byte[] data) { }
        public void AppendControlData(byte[] data) { lock (Appended) Appended.AddRange(data); }
        public void Disconnected() { }
    }

    [Test]
    public void VideowallPollsOneAtATimeWhenAPollOutlastsThePeriod()
    {
        var coordinator = new SlowCoordinator();
        var wall = new Wall();
        using (new VideowallRegistration(new Robust<garvito.ru.Videowall.Coordinator>(() => coordinator), new garvito.ru.Notification.Guid(new byte[16]), 5, wall))
            Thread.Sleep(5000);
        Assert.AreEqual(1, coordinator.MaxRunning);
        CollectionAssert.AreEqual(new byte[] { 6 }, wall.Appended);
    }

    // A camera of no host: reading its rules fails while the rules are set up.
    class NoHostCamera : System.Runtime.Remoting.Proxies.RealProxy
    {
        public NoHostCamera() : base(typeof(IVideoComponent)) { }
        public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
        {
            var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
            return new System.Runtime.Remoting.Messaging.ReturnMessage(null, null, 0, call.LogicalCallContext, call);
        }
    }

    [Test]
    public void TimezoneRulesOfACameraWhoseRulesFailedToLoadAreEmpty()
    {
        var rules = new TimezonesAutoRules((IVideoComponent)new NoHostCamera().GetTransparentProxy(), null);
        CollectionAssert.IsEmpty(rules.GetAllRules().ToList());
    }

    [Test]
    public void BindingOfAPortStaysLiveWhenAnOlderBindingOfThatPortIsDisposed()
    {
        using (var monitor = new garvito.ngp.mmss.Monitor.MonitorContainer(new CorbaRoot("iiop:1.2@localhost:20111", null, "OFF"), null))
        {
            var old = new SourceToMonitorBinding(monitor, 1, "hosts/N/DeviceIpint.1/SourceEndpoint.audio:0");
            var live = new SourceToMonitorBinding(monitor, 1, "hosts/N/DeviceIpint.1/SourceEndpoint.audio:0");
            old.Dispose();
            Assert.DoesNotThrow(() => live.SetPortParams(new garvito.ru.MMSS.MonitorR.PortParams.Audio(50, 0)));
            live.Dispose();
        }
    }

    [Test]
    public void TicketsMadeInARowHaveRisingTimestamps()
    {
        var stamps = Enumerable.Range(0, 3).Select(i => Testing.Utils.CreateTicket("D", "N", garvito.ru.InfraServer.ETicketType.ETT_Forget).Timestamp).ToList();
        Assert.Less(string.CompareOrdinal(stamps[0], stamps[1]), 0);
        Assert.Less(string.CompareOrdinal(stamps[1], stamps[2]), 0);
    }
}
