/*
 * Pulls events from an EventSupplier found by name in a container: Run takes the supplier's
 * EventPoller (or, where it fails, the thread does), a thread of its own polls it, and hands
 * every batch to the Receive handlers. Cached
 * events (RenewCachedEvent, WithdrawCachedEvent) keep a tag-to-event cache instead; its changes go
 * to ReceiveCacheUpdate. When the supplier is lost the thread looks it up again after a pause and,
 * once it has it back, raises Reconnected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using garvito.ngp.Common;
using IContainer = garvito.ngp.Application.IContainer;
using garvito.ngp.Common.Logging;
using garvito.ru.Notification;

namespace CommonNotification
{
	public delegate void ReceiveDelegate(object sender, _Event[] events);

	/// <summary>
	/// Makes consumers over one container; disposing it disposes the consumers it made.
	/// </summary>
	public class ActiveConsumerFactory : IDisposable
	{
		private readonly IContainer _container;
		private readonly List<ActiveConsumer> _consumers = new List<ActiveConsumer>();

		public ActiveConsumerFactory(IContainer container)
		{
			_container = container;
		}

		public ActiveConsumer Create()
		{
			var consumer = new ActiveConsumer(_container);
			lock (_consumers)
				_consumers.Add(consumer);
			return consumer;
		}

		public void Dispose()
		{
			ActiveConsumer[] consumers;
			lock (_consumers)
			{
				consumers = _consumers.ToArray();
				_consumers.Clear();
			}
			foreach (var consumer in consumers)
				consumer.Dispose();
		}
	}

	public class ActiveConsumer : IDisposable
	{
		private const int RETRY_MS = 2000;
		private const int IDLE_MS = 100;

		private IContainer _container;
		private string _supplierName;
		private Thread _thread;
		private volatile bool _stopped;
		private readonly ManualResetEvent _wake = new ManualResetEvent(false);
		private readonly Dictionary<string, _Event> _cache = new Dictionary<string, _Event>();
		private readonly Queue<object> _service = new Queue<object>();

		public event ReceiveDelegate Receive;
		public event Action<Dictionary<string, _Event>> ReceiveCacheUpdate;
		public event EventHandler Reconnected;

		public ActiveConsumer()
		{
		}

		internal ActiveConsumer(IContainer container)
		{
			_container = container;
		}

		/// <summary>Starts pulling from the supplier of that name in the factory's container.</summary>
		public void Run(string supplierName)
		{
			Run(_container, supplierName);
		}

		public void Run(IContainer container, string supplierName)
		{
			lock (_cache)
			{
				if (_thread != null)
					throw new InvalidOperationException("The consumer already runs on " + _supplierName);
				_container = container;
				_supplierName = supplierName;
				_thread = new Thread(Poll) { IsBackground = true, Name = "ActiveConsumer " + supplierName };
			}
			EventPoller poller = null;
			try
			{
				// taken here, so that the events of what the caller does next reach the consumer
				poller = TakePoller();
			}
			catch (Exception)
			{
				// the thread looks the supplier up again
			}
			_thread.Start(poller);
		}

		/// <summary>Hands the whole cache to ReceiveCacheUpdate.</summary>
		public void SyncCache()
		{
			Dictionary<string, _Event> items;
			lock (_cache)
				items = new Dictionary<string, _Event>(_cache);
			var handler = ReceiveCacheUpdate;
			if (handler != null)
				handler(items);
		}

		/// <summary>Delivers an event of that body alone through Receive, on the consumer's thread in turn with the supplier's events.</summary>
		public void ScheduleServiceEvent(object body)
		{
			lock (_service)
				_service.Enqueue(body);
			_wake.Set();
		}

		private EventPoller TakePoller()
		{
			return ((EventSupplier)_container.FindExternalObject(_supplierName)).GetEventPoller();
		}

		private void Poll(object first)
		{
			var poller = (EventPoller)first;
			bool lost = false;
			while (!_stopped)
			{
				DeliverService();
				_Event[] events;
				try
				{
					if (poller == null)
					{
						poller = TakePoller();
						if (lost)
							EventCallHelper.Call(Reconnected, this);
						lost = false;
					}
					events = poller.PollEvents();
				}
				catch (Exception ex)
				{
					if (!lost)
						Log.Warn(ex, "Event supplier <{0}> is not reachable", _supplierName);
					poller = null;
					lost = true;
					_wake.WaitOne(RETRY_MS);
					continue;
				}
				if (events.Length == 0)
					_wake.WaitOne(IDLE_MS);
				else if (!_stopped)
					Deliver(events);
			}
		}

		private void Deliver(_Event[] events)
		{
			var changed = new Dictionary<string, _Event>();
			var received = new List<_Event>();
			lock (_cache)
				foreach (var ev in events)
				{
					if (ev.Body is RenewCachedEvent)
					{
						var renew = (RenewCachedEvent)ev.Body;
						_cache[renew.Tag] = changed[renew.Tag] = renew.Original;
					}
					else if (ev.Body is WithdrawCachedEvent)
						_cache.Remove(((WithdrawCachedEvent)ev.Body).Tag);
					else
						received.Add(ev);
				}
			try
			{
				var update = ReceiveCacheUpdate;
				if (changed.Count > 0 && update != null)
					update(changed);
				var receive = Receive;
				if (received.Count > 0 && receive != null)
					receive(this, received.ToArray());
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Events from <{0}> were not handled", _supplierName);
			}
		}

		private void DeliverService()
		{
			while (true)
			{
				object body;
				lock (_service)
				{
					if (_service.Count == 0)
					{
						if (!_stopped)
							_wake.Reset();
						return;
					}
					body = _service.Dequeue();
				}
				var receive = Receive;
				if (receive != null)
					receive(this, new[] { new _Event { Body = body } });
			}
		}

		public void Dispose()
		{
			_stopped = true;
			_wake.Set();
		}
	}
}
