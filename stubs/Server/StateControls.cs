// Stand-in for the state controls the node's objects serve (garvito.ru.Notification StateControl, IDL 023),
// such as a device's relay outputs: one for each state control offer (StateControl and its sub-types, as
// RelayStateControl) of a configured object, bound at the offer's access point, with the event supplier its
// offer names as connector. Controllers set directives (off, on, neutral) at a priority; the state is the
// directive of the highest priority (the latest among equals), else the offer's default state. A controller
// that neither sets nor pings for HEARTBEAT_TIMEOUT_SECONDS loses its directive. Each change of the state is
// a StateEvent (source = the access point) posted on the connector.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.Notification;
using garvito.ru.Notification.StateControl_package;
using omg.org.CosNaming;

namespace NgpServerStub
{
    public class StateControls
    {
        private readonly Node _node;
        private readonly NamingContextImpl _names;
        private readonly Dictionary<string, List<string>> _bound = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, EventChannel> _connectors = new Dictionary<string, EventChannel>();

        public StateControls(Node node, NamingContextImpl names)
        {
            _node = node;
            _names = names;
        }

        /// <summary>Serves the state controls of an object added or changed on the node; drops those of a removed one.</summary>
        public void Follow(SItemStatus change)
        {
            lock (_bound)
            {
                List<string> bound;
                if (!_bound.TryGetValue(change.ItemName, out bound))
                    _bound[change.ItemName] = bound = new List<string>();
                if (change.Status == EStatus.S_Removed)
                {
                    foreach (string name in bound)
                        Unbind(name);
                    _bound.Remove(change.ItemName);
                    return;
                }
                SConfigPacket packet = _node.LocalPacket(change.ItemName);
                var converter = new RelativeNamesConverter(null, _node.Name);
                foreach (SOffer offer in packet.Offers ?? new SOffer[0])
                {
                    if (!TraderServant.IsOfType(offer.Name, "StateControl"))
                        continue;
                    var props = offer.Properties.ToDictionary(p => p.name, p => p.value.Value);
                    string accessPoint = converter.Qualify((string)props["access_point"]);
                    if (bound.Contains(accessPoint))
                        continue;
                    string connector = converter.Qualify((string)props["connector"]);
                    EventChannel channel;
                    if (!_connectors.TryGetValue(connector, out channel))
                    {
                        _connectors[connector] = channel = new EventChannel();
                        Bind(connector, channel);
                    }
                    Bind(accessPoint, new StateControlServant(accessPoint, (bool)props["defaultState"], channel));
                    bound.Add(accessPoint);
                }
            }
        }

        /// <summary>Under the name clients give it and, as the node's own names, without "hosts/&lt;node&gt;/".</summary>
        private void Bind(string name, MarshalByRefObject servant)
        {
            _node.BindLocal(_names, name.Substring(("hosts/" + _node.Name + "/").Length), servant);
        }

        private void Unbind(string name)
        {
            var servant = _names.resolve_str(name) as StateControlServant;
            if (servant != null)
                servant.Dispose();
            _node.UnbindLocal(_names, name.Substring(("hosts/" + _node.Name + "/").Length));
        }
    }

    public class StateControlServant : Servant, StateControl, IDisposable
    {
        private class Directive
        {
            public EPriority Priority;
            public EDirective Value;
            public long Order;
            public System.DateTime Seen;
        }

        private readonly string _accessPoint;
        private readonly bool _defaultState;
        private readonly EventChannel _connector;
        private readonly Dictionary<string, Directive> _directives = new Dictionary<string, Directive>();
        private readonly Timer _expiry;
        private long _order;
        private bool _current;

        public StateControlServant(string accessPoint, bool defaultState, EventChannel connector)
        {
            _accessPoint = accessPoint;
            _defaultState = _current = defaultState;
            _connector = connector;
            _expiry = new Timer(_ => Expire(), null, 1000, 1000);
        }

        public bool DefaultState { get { return _defaultState; } }

        public bool CurrentState { get { lock (_directives) return _current; } }

        public bool SetState(string controllerId, EPriority priority, EDirective directive)
        {
            lock (_directives)
            {
                if (directive == EDirective.NEUTRAL)
                    _directives.Remove(controllerId);
                else
                    _directives[controllerId] = new Directive { Priority = priority, Value = directive, Order = ++_order, Seen = System.DateTime.UtcNow };
                Evaluate();
            }
            return true;
        }

        public void ClientsPing(string[] clients)
        {
            lock (_directives)
                foreach (string id in clients)
                {
                    Directive d;
                    if (_directives.TryGetValue(id, out d))
                        d.Seen = System.DateTime.UtcNow;
                }
        }

        private void Expire()
        {
            lock (_directives)
            {
                var limit = System.DateTime.UtcNow.AddSeconds(-HEARTBEAT_TIMEOUT_SECONDS.ConstVal);
                foreach (string id in _directives.Where(d => d.Value.Seen < limit).Select(d => d.Key).ToList())
                    _directives.Remove(id);
                Evaluate();
            }
        }

        private void Evaluate()
        {
            Directive top = _directives.Values.OrderByDescending(d => d.Priority).ThenByDescending(d => d.Order).FirstOrDefault();
            bool state = top == null ? _defaultState : top.Value == EDirective.ON;
            if (state == _current)
                return;
            _current = state;
            _connector.Post(Idl.Event(EEventScope.SCOPE_NODE, _accessPoint, new StateEvent(_accessPoint,
                state ? EStateControlChange.SC_ON : EStateControlChange.SC_OFF, new garvito.ru.Notification.DateTime(Idl.Now()))));
        }

        public void Dispose()
        {
            _expiry.Dispose();
        }
    }
}
