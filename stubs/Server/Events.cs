// Stand-in for the vendor server's event channels (garvito.ru.Notification EventSupplier/EventConsumer):
// consumers connect to the supplier side, events come from the server's own changes or from clients'
// sinks, and every batch goes to each connected consumer's sink in order, on one thread, so a client
// that is inside a call to the server still gets its events. An empty batch every half heartbeat period
// keeps consumers' connections alive and drops the consumers that are gone.
// A poller (GetEventPoller) keeps the batches for a client that polls them, one batch a poll.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garvito.ru.Notification;

namespace NgpServerStub
{
    public class EventChannel : Servant, EventSupplier, EventConsumer, EventSink
    {
        private class Subscriber
        {
            public EventConsumer Consumer;
            public string ClientId;
            public Filter Filter;
            public EventSink Sink;
        }

        private readonly List<Subscriber> _subscribers = new List<Subscriber>();
        private readonly BlockingCollection<_Event[]> _queue = new BlockingCollection<_Event[]>();
        private readonly Timer _heartbeat;

        public EventChannel()
        {
            new Thread(Dispatch) { IsBackground = true, Name = "events" }.Start();
            int period = HEARTBEAT_TIMEOUT_MS.ConstVal / 2;
            _heartbeat = new Timer(_ => Push(), null, period, period);
        }

        public void Push(params _Event[] events)
        {
            _queue.Add(events);
        }

        private void Dispatch()
        {
            foreach (_Event[] batch in _queue.GetConsumingEnumerable())
            {
                Subscriber[] subscribers;
                lock (_subscribers)
                    subscribers = _subscribers.ToArray();
                foreach (Subscriber s in subscribers)
                {
                    _Event[] selected = batch.Where(e => Passes(s.Filter, e)).ToArray();
                    if (batch.Length > 0 && selected.Length == 0)
                        continue;
                    try
                    {
                        if (s.Sink == null)
                            s.Sink = s.Consumer.CreateSink();
                        s.Sink.PutEvents(selected);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("NgpServerStub: event consumer dropped: {0}", e.Message);
                        lock (_subscribers)
                            _subscribers.Remove(s);
                    }
                }
            }
        }

        /// <summary>An event passes when an Include item (or an empty Include) and no Exclude item matches it.</summary>
        private static bool Passes(Filter f, _Event e)
        {
            return (f.Include == null || f.Include.Length == 0 || f.Include.Any(i => Matches(i, e)))
                && (f.Exclude == null || !f.Exclude.Any(i => Matches(i, e)));
        }

        /// <summary>An empty type or subject matches any; a subject matches itself and the names below it.</summary>
        private static bool Matches(FilterItem item, _Event e)
        {
            return (string.IsNullOrEmpty(item.Type) || item.Type == e.Type)
                && (string.IsNullOrEmpty(item.Subject)
                    || (e.Subjects ?? new string[0]).Any(s => s == item.Subject || s.StartsWith(item.Subject + "/")));
        }

        public void ConnectChannel(EventConsumer consumer)
        {
            lock (_subscribers)
                _subscribers.Add(new Subscriber { Consumer = consumer });
        }

        public void ConnectFilteredChannel(EventConsumer consumer, string clientId, Filter f)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => s.ClientId == clientId);
                _subscribers.Add(new Subscriber { Consumer = consumer, ClientId = clientId, Filter = f });
            }
        }

        public void UpdateChannelFilter(string clientId, Filter f)
        {
            lock (_subscribers)
            {
                Subscriber s = _subscribers.FirstOrDefault(x => x.ClientId == clientId);
                if (s == null)
                    throw new InvalidClientId();
                s.Filter = f;
            }
        }

        public _Event[] GetLastEvents_method_is_obsolete() { throw Unserved(); }

        /// <summary>A poller collects the channel's events from now on until its client polls them.</summary>
        public EventPoller GetEventPoller()
        {
            var poller = new Poller();
            lock (_subscribers)
                _subscribers.Add(new Subscriber { Sink = poller });
            return poller;
        }

        /// <summary>
        /// Holds the batches pushed to it until PollEvents, which hands back one batch a call, as it was pushed;
        /// one its client stopped polling a minute ago is dropped.
        /// </summary>
        private class Poller : Servant, EventPoller, EventSink
        {
            private readonly Queue<_Event[]> _batches = new Queue<_Event[]>();
            private System.DateTime _lastPoll = System.DateTime.UtcNow;

            public void PutEvents(_Event[] theEvents)
            {
                lock (_batches)
                {
                    if (System.DateTime.UtcNow - _lastPoll > System.TimeSpan.FromMinutes(1))
                        throw new InvalidOperationException("poller not polled for a minute");
                    if (theEvents.Length > 0)
                        _batches.Enqueue(theEvents);
                }
            }

            public _Event[] PollEvents()
            {
                lock (_batches)
                {
                    _lastPoll = System.DateTime.UtcNow;
                    return _batches.Count > 0 ? _batches.Dequeue() : new _Event[0];
                }
            }
        }

        /// <summary>Events that clients put into the channel go to its consumers.</summary>
        public EventSink CreateSink() { return this; }

        public void PutEvents(_Event[] theEvents)
        {
            Push(theEvents ?? new _Event[0]);
        }
    }
}
