// Stand-in for the vendor server's event channels (garvito.ru.Notification EventSupplier/EventConsumer):
// consumers connect to the supplier side, events come from the server's own changes or from clients'
// sinks, and every batch goes to each connected consumer's sink in order, on one thread, so a client
// that is inside a call to the server still gets its events. An empty batch every half heartbeat period
// keeps consumers' connections alive and drops the consumers that are gone.
// A poller (GetEventPoller) keeps the batches for a client that polls them, one batch a poll.
// A push returns once each consumer took the batch in (a sink's PutEvents returned; a poller that its client polls
// was polled again after handing it back, so its client handled it), or after WAIT_MS; a post returns at once.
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
        private class Batch
        {
            public _Event[] Events;
            public readonly ManualResetEventSlim Dispatched = new ManualResetEventSlim();
            public readonly List<KeyValuePair<Poller, long>> Polled = new List<KeyValuePair<Poller, long>>();
        }

        private const int WAIT_MS = 10000;
        private readonly BlockingCollection<Batch> _queue = new BlockingCollection<Batch>();
        private readonly Timer _heartbeat;

        public EventChannel()
        {
            new Thread(Dispatch) { IsBackground = true, Name = "events" }.Start();
            int period = HEARTBEAT_TIMEOUT_MS.ConstVal / 2;
            _heartbeat = new Timer(_ => Post(), null, period, period);
        }

        public void Post(params _Event[] events)
        {
            _queue.Add(new Batch { Events = events });
        }

        public void Push(params _Event[] events)
        {
            var batch = new Batch { Events = events };
            _queue.Add(batch);
            var deadline = System.DateTime.UtcNow.AddMilliseconds(WAIT_MS);
            if (batch.Dispatched.Wait(WAIT_MS))
                foreach (var polled in batch.Polled)
                    polled.Key.WaitHandled(polled.Value, deadline);
        }

        private void Dispatch()
        {
            foreach (Batch b in _queue.GetConsumingEnumerable())
            {
                _Event[] batch = b.Events;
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
                        var poller = s.Sink as Poller;
                        if (poller != null)
                            b.Polled.Add(new KeyValuePair<Poller, long>(poller, poller.Put(selected)));
                        else
                            s.Sink.PutEvents(selected);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("NgpServerStub: event consumer dropped: {0}", e.Message);
                        lock (_subscribers)
                            _subscribers.Remove(s);
                    }
                }
                b.Dispatched.Set();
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
        /// one its client stopped polling a minute ago is dropped. Batches are counted: a poll tells that the
        /// client handled the batches handed back before it.
        /// </summary>
        private class Poller : Servant, EventPoller, EventSink
        {
            private readonly Queue<_Event[]> _batches = new Queue<_Event[]>();
            private System.DateTime _lastPoll = System.DateTime.UtcNow;
            private long _put, _handedBack, _handled;

            public void PutEvents(_Event[] theEvents)
            {
                Put(theEvents);
            }

            /// <summary>Keeps a batch; returns the count the poller must have handled to have handled it.</summary>
            public long Put(_Event[] theEvents)
            {
                lock (_batches)
                {
                    if (System.DateTime.UtcNow - _lastPoll > System.TimeSpan.FromMinutes(1))
                        throw new InvalidOperationException("poller not polled for a minute");
                    if (theEvents.Length > 0)
                    {
                        _batches.Enqueue(theEvents);
                        _put++;
                    }
                    return _put;
                }
            }

            /// <summary>Waits until the client handled that many batches, while it polls (two seconds without a poll: gone).</summary>
            public void WaitHandled(long count, System.DateTime deadline)
            {
                lock (_batches)
                    while (_handled < count && System.DateTime.UtcNow - _lastPoll < System.TimeSpan.FromSeconds(2))
                    {
                        var left = deadline - System.DateTime.UtcNow;
                        if (left <= System.TimeSpan.Zero)
                            return;
                        Monitor.Wait(_batches, left < System.TimeSpan.FromMilliseconds(200) ? left : System.TimeSpan.FromMilliseconds(200));
                    }
            }

            public _Event[] PollEvents()
            {
                lock (_batches)
                {
                    _lastPoll = System.DateTime.UtcNow;
                    _handled = _handedBack;
                    Monitor.PulseAll(_batches);
                    if (_batches.Count == 0)
                        return new _Event[0];
                    _handedBack++;
                    return _batches.Dequeue();
                }
            }
        }

        /// <summary>Events that clients put into the channel go to its consumers.</summary>
        public EventSink CreateSink() { return this; }

        public void PutEvents(_Event[] theEvents)
        {
            Post(theEvents ?? new _Event[0]);
        }
    }
}
