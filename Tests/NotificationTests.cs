using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading;
using NUnit.Framework;
using CommonNotification;
using ConfiguratorInterface;
using garvito.ngp.Common;
using garvito.ru.Notification;
using garvito.ru.Notification.StateControl_package;
using omg.org.CORBA;
using NVRBL = garvito.ru.NVRBL;

namespace Tests
{
    /// <summary>005 CommonNotification (push, pull, state control, event sets, described events) and 006 offers.</summary>
    [TestFixture]
    public class NotificationTests
    {
        /// <summary>A channel as the servers serve it: sinks of its consumer side feed the pollers of its supplier side.</summary>
        class Channel : MarshalByRefObject, EventConsumer, EventSupplier, EventSink, EventPoller
        {
            public readonly BlockingCollection<_Event> Queue = new BlockingCollection<_Event>();
            public EventSink CreateSink() { return this; }
            public void PutEvents(_Event[] theEvents) { foreach (var e in theEvents) Queue.Add(e); }
            public EventPoller GetEventPoller() { return this; }
            public _Event[] PollEvents()
            {
                _Event e;
                return Queue.TryTake(out e, 200) ? new[] { e } : new _Event[0];
            }
            public void ConnectChannel(EventConsumer consumer) { }
            public void ConnectFilteredChannel(EventConsumer consumer, string clientId, Filter f) { }
            public void UpdateChannelFilter(string clientId, Filter f) { }
            public _Event[] GetLastEvents_method_is_obsolete() { return new _Event[0]; }
        }

        class Relay : MarshalByRefObject, StateControl
        {
            public readonly List<string> Calls = new List<string>();
            public bool DefaultState { get { return true; } }
            public bool CurrentState { get { return true; } }
            public bool SetState(string controllerId, EPriority priority, EDirective directive) { Calls.Add(controllerId + " " + priority + " " + directive); return true; }
            public void ClientsPing(string[] clients) { }
        }

        class Objects : garvito.ngp.Application.IContainer
        {
            public readonly Dictionary<string, MarshalByRefObject> Named = new Dictionary<string, MarshalByRefObject>();
            public MarshalByRefObject FindExternalObject(string name) { return Named[name]; }
            public void Dispose() { }
        }

        static readonly OrbServices orb = OrbServices.GetSingleton();

        static NVRBL.TimezonesEvent Boundary(string node)
        {
            var id = new garvito.ru.Notification.Guid(new System.Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff").ToByteArray());
            var at = new garvito.ru.Notification.DateTime("20261218T123000.250");
            return new NVRBL.TimezonesEvent(id, id, NVRBL.TimezonesBoundary.Beginning, at, at, node);
        }

        [Test]
        public void EventsSentToAChannelReachAConsumerOfItsSupplier()
        {
            var channel = new Channel();
            var objects = new Objects();
            objects.Named["ExecutionManager/EventChannel"] = objects.Named["ExecutionManager/EventSupplier"] = channel;
            var received = new BlockingCollection<_Event>();
            var cached = new BlockingCollection<string>();
            using (var factory = new ActiveConsumerFactory(objects))
            using (var sink = new SinkConnection(objects, "ExecutionManager/EventChannel"))
            {
                var consumer = factory.Create();
                consumer.Receive += (sender, events) => { foreach (var e in events) received.Add(e); };
                consumer.ReceiveCacheUpdate += items => { foreach (var tag in items.Keys) cached.Add(tag); };
                consumer.Run("ExecutionManager/EventSupplier");

                sink.SendEvents(Boundary("N1"), new RenewCachedEvent("alarm", false, default(garvito.ru.Notification.Guid), Utility.MakeEvent("T", "s", 1)));

                _Event got;
                string tag;
                Assert.That(received.TryTake(out got, 10000), Is.True);
                Assert.That(cached.TryTake(out tag, 10000), Is.True);
                Assert.That(got.Type, Is.EqualTo("TimezonesEvent"));
                Assert.That(((NVRBL.TimezonesEvent)got.Body).Node, Is.EqualTo("N1"));
                Assert.That(tag, Is.EqualTo("alarm"));
                Assert.That(received.TryTake(out got, 300), Is.False, "a cached event goes to the cache only");
            }
        }

        [Test]
        public void AStateControlClientGivesItsDirectivesAtItsPriority()
        {
            var relay = new Relay();
            var objects = new Objects();
            objects.Named["hosts/N/Relay.0/StateControl"] = relay;
            using (var client = new StateControlClient(objects, "hosts/N/Relay.0/StateControl", null, "gui-1"))
            {
                client.DesiredState = StateControlSwitch.On;
                client.DefaultState = StateControlSwitch.Off;
                client.DesiredState = StateControlSwitch.Auto;

                Assert.That(relay.Calls, Is.EqualTo(new[] { "gui-1 USER ON", "gui-1 DEFAULT_STATE OFF", "gui-1 USER NEUTRAL" }));
                Assert.That(client.CurrentState, Is.EqualTo(StateControlSwitch.SwitchedOn));
            }
        }

        [Test]
        public void AnEventSetHoldsEventsInColumnsOfSystemTypes()
        {
            var tc = orb.create_tc_for_type(typeof(NVRBL.TimezonesEvent));
            var set = new EventSet(tc);
            var ev = Boundary("N1");

            set.PutEvent(ev);

            DataRow row = set.GetTable(tc).Rows[0];
            Assert.That(row["Id"], Is.EqualTo(new System.Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff")));
            Assert.That(row["Timestamp"], Is.EqualTo(new System.DateTime(2026, 12, 18, 12, 30, 0, 250)));
            Assert.That(row["Node"], Is.EqualTo("N1"));
            Assert.That(row["?EVENT?"], Is.EqualTo(ev));
            Assert.That(EventSet.ConvertObject(new[] { "a", "b" }), Is.EqualTo("a, b"));
            Assert.That(EventSet.ConvertObject(null), Is.EqualTo(DBNull.Value));
        }

        [Test]
        public void ADescribedEventEditsTheStructItWraps()
        {
            IDescribedEvent described = DescribedEvent.CreateDescribedEvent(orb.create_tc_for_type(typeof(RenewCachedEvent)));
            var props = TypeDescriptor.GetProperties(described);
            props["Tag"].SetValue(described, "alarm");
            props["Id"].SetValue(described, new System.Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff"));
            object original = props["Original"].GetValue(described);
            TypeDescriptor.GetProperties(original)["Type"].SetValue(original, "Alert");

            var ev = (RenewCachedEvent)described.Event;
            Assert.That(ev.Tag, Is.EqualTo("alarm"));
            Assert.That(new System.Guid(ev.Id.value), Is.EqualTo(new System.Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff")));
            Assert.That(ev.Original.Type, Is.EqualTo("Alert"), "a nested struct writes back into its parent");

            var again = DescribedEvent.DescribeEvent(orb.create_tc_for_type(typeof(NVRBL.TimezonesEvent)), Boundary("N1"));
            Assert.That(TypeDescriptor.GetProperties(again)["Timestamp"].GetValue(again), Is.EqualTo(new System.DateTime(2026, 12, 18, 12, 30, 0, 250)));
        }

        class HostOffers : IHostOffers, IUnitypeOffers
        {
            public readonly List<omg.org.CosTrading.Offer> Offers = new List<omg.org.CosTrading.Offer>();
            public IUnitypeOffers SelectByType(string type) { return this; }
            public omg.org.CosTrading.Offer[] Filter(FilterPredicate condition) { return Offers.FindAll(o => condition(o)).ToArray(); }
            public omg.org.CosTrading.Offer? FilterOne(FilterPredicate condition) { var all = Filter(condition); return all.Length > 0 ? all[0] : (omg.org.CosTrading.Offer?)null; }
        }

        [Test]
        public void AnOfferTravelsAsAnysAndIsFoundByItsProperties()
        {
            var offer = new Offers.RelayStateControl("1", true, "hosts/N/DeviceIpint.3/Connector.1");

            var converted = OfferBase.ConvertToOffer(offer, ObjectName.Parse("hosts/N/DeviceIpint.3"));

            Assert.That(converted.Name, Is.EqualTo("RelayStateControl"));
            Assert.That(converted.InterfaceName, Is.EqualTo("IDL:garvito.ru/Notification/StateControl:1.0"));
            var props = new Dictionary<string, Any>();
            foreach (var p in converted.Properties)
                props[p.name] = p.value;
            Assert.That(props["defaultState"].Value, Is.EqualTo(true));
            Assert.That(props["connector"].Type.id(), Is.EqualTo("IDL:garvito.ru/InfraServer/ServiceReference:1.0"));
            Assert.That(props["connector"].Value, Is.EqualTo("DeviceIpint.3/Connector.1"), "references are stored relative to the node");
            Assert.That(props["access_point"].Value, Is.EqualTo("DeviceIpint.3/StateControl.1"));

            var hostOffers = new HostOffers();
            hostOffers.Offers.Add(new omg.org.CosTrading.Offer { properties = converted.Properties });
            var found = new TradingHelper(hostOffers).GetApplicationOffersByFieldValue(ThOfferType.Make("StateControl"), "connector", "connector.1");
            Assert.That(found.Length, Is.EqualTo(1));
            Assert.That(new TradingHelper(hostOffers).GetApplicationOffersByAccessPoint(ThOfferType.Make("StateControl"), "Relay").Length, Is.EqualTo(0));
        }
    }
}
