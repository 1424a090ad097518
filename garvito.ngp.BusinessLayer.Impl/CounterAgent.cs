/*
 * Wraps one remote counter that can be reached through any of several hosts. The constructor
 * builds a Robust wrapper whose factory asks each host's logic server in turn for the counter by
 * id. It also subscribes to that counter's events on every host, and keeps those subscriptions in
 * step as hosts are added or removed. Every remote operation first calls getCounter, which throws
 * CounterOutdatedException once Dispose has run, and sends remote failures to onException, which
 * logs and rethrows them. _config, _counter and _subscriptions are read and replaced under _lock,
 * and incoming state events are passed to OnStateChanged on the thread pool.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using BL = garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class CounterAgent : ICounterAgent
	{
		/// <summary>
		/// The factory captures the local id copied below, so a later Update cannot change which
		/// counter it looks up.
		/// </summary>
		public CounterAgent(ICounter config, TypedContainer<IHost> hosts)
		{
			_hosts = hosts;
			_config = new Counter(config);
			Log.Info("Create agent for counter {0}", _config.Id);
			var id = _config.Id;

			_counter = new Robust<ru.NVRBL.Counter>(
				() =>
				{
					ru.NVRBL.Counter counter = null;
					// Hosts are tried in container order, and the first non-null reference wins. A
					// host that throws or returns null is logged and skipped, and if no host
					// yields the counter the factory returns null.
					foreach (Host host in _hosts)
					{
						try
						{
							host.LogicServer.ExecuteMethod(
								(ru.NVRBL.LogicServer logicServer) =>
								{
									counter = logicServer.GetCounter(new ru.Notification.Guid(id.ToByteArray()));
								});
							if (counter != null)
							{
								break;
							}
							Log.Warn("Retrieved nil reference for counter {0} from {1}", id, host.Name);
						}
						catch (Exception e)
						{
							Log.Warn(e, "Can't retrieve reference for counter {0} from {1}", id, host.Name);
						}
					}
					return counter;
				});
		
			// subscribe for host events
			_subscriptions = new Dictionary<String, EventReceiver.Subscription>();

            foreach (Host host in _hosts)
            {
                // Subscriptions are keyed by host name, so Dictionary.Add throws if two hosts
                // share a name. For a host "h1" the topic is "hosts/h1/Counter." followed by the
                // counter id.
                _subscriptions.Add(host.Name, host.MultiplexerEvents.Subscribe<CounterEventArgs>(
                        String.Format("hosts/{0}/Counter.{1}", host.Name, _config.Id),
                        onStateChanged));
                Log.Debug("Add event subscription for counter {0} to {1}", Id, host.Name);
            }

			// subscribe for host collection changes
			_hosts.CollectionChanged += onHostCollectionChanged;
		}

		/// <summary>
		/// Refresh and any other action besides Add and Remove leave the subscriptions unchanged.
		/// Removing a host that has no subscription does nothing.
		/// </summary>
		private void onHostCollectionChanged(Object sender, CollectionChangeEventArgs e)
		{
			if (e.Action == CollectionChangeAction.Refresh)
			{
				return;
			}
			lock (_lock)
			{
                if (e.Action == CollectionChangeAction.Add)
                {
                    Host host = (Host)e.Element;
                    _subscriptions.Add(host.Name, host.MultiplexerEvents.Subscribe<CounterEventArgs>(
                        String.Format("hosts/{0}/Counter.{1}", host.Name, _config.Id),
                        onStateChanged));
                    Log.Debug("Add event subscription for counter {0} to {1}", Id, host.Name);
                }
                else if (e.Action == CollectionChangeAction.Remove)
                {
                    Host host = (Host)e.Element;
                    EventReceiver.Subscription subscription = null;
                    if (_subscriptions.TryGetValue(host.Name, out subscription))
                    {
                        subscription.Dispose();
                        _subscriptions.Remove(host.Name);
                        Log.Debug("Remove event subscription for counter {0} to {1}", Id, host.Name);
                    }
                }
			}
		}

		// called when config was changed on server side
		internal void Update(ICounter config)
		{
			// Only the config snapshot is replaced. The Robust wrapper and the event subscriptions
			// keep the id that was captured at construction.
			lock (_lock)
			{
				_config = new Counter(config);
				Log.Info("Update config for counter {0}", _config.Id);
			}
		}

		// interface implementation
		public Guid Id
		{
			get
			{
				lock (_lock)
				{
					return _config.Id;
				}
			}
		}

		public String Name
		{
			get
			{
				lock (_lock)
				{
					return _config.Name;
				}
			}
		}

		public ICounter Config
		{
			get
			{
				// Returns a new Counter built from the stored config, so callers never hold the
				// instance that Update replaces.
				lock (_lock)
				{
					return new Counter(_config);
				}
			}
		}

		public Boolean IsActive
		{
			get
			{
                Boolean result = false;
                // When the error callback runs, onException always throws, so a failed call
                // surfaces as an exception rather than as false.
                getCounter().ExecuteMethod(
                    (ru.NVRBL.Counter counter) =>
                    {
                        result = counter.IsActive;
                    },
                    (Exception e) => 
                    { 
                        onException(e);
                    });
                return result;
			}
		}

		public void Start(Boolean clear = false)
		{
			getCounter().ExecuteMethod(
				(ru.NVRBL.Counter counter) =>
				{
					counter.Start(clear);
				},
                (Exception e) => 
                { 
                    onException(e);
                });
			// This line is reached and logged only if the remote call did not throw.
			Log.Info("Counter {0} is started", Id);
		}

		public void Stop(Boolean clear = false)
		{
			getCounter().ExecuteMethod(
				(ru.NVRBL.Counter counter) =>
				{
					counter._Stop(clear);
				},
                (Exception e) => 
                { 
                    onException(e);
                });
			Log.Info("Counter {0} is stopped", Id);
		}

		public void Cleanup()
		{
			getCounter().ExecuteMethod(
				(ru.NVRBL.Counter counter) =>
				{
					counter.Cleanup();
				},
                (Exception e) => 
                { 
                    onException(e);
                });
			Log.Info("Counter {0} is cleared", Id);
		}

		/// <summary>
		/// The remote value is an Int64 and is cast to UInt64 without a check, so -1 would come
		/// back as 18446744073709551615.
		/// </summary>
		public UInt64 GetIncreaseCount()
		{
            Int64 result = 0;
			getCounter().ExecuteMethod(
				(ru.NVRBL.Counter counter) =>
				{
					result = counter.GetIncreaseCount();
				},
                (Exception e) => 
                { 
                    onException(e);
                });
			Log.Debug("Counter {0} increase count is {1}", Id, result);
            return (UInt64)result;
		}

		public UInt64 GetDecreaseCount()
		{
            Int64 result = 0;
			getCounter().ExecuteMethod(
				(ru.NVRBL.Counter counter) =>
				{
					result = counter.GetDecreaseCount();
				},
                (Exception e) => 
                { 
                    onException(e);
                });
			Log.Debug("Counter {0} decrease count is {1}", Id, result);
            return (UInt64)result;
		}

		public IList<Tuple<String[], UInt64>> GetIncreaseGroups(String[] tags)
		{
            ru.NVRBL.GroupCount[] result = null;
			getCounter().ExecuteMethod(
				(ru.NVRBL.Counter counter) =>
				{
					result = counter.GetIncreaseGroups(tags);
				},
                (Exception e) => 
                { 
                    onException(e);
                });
            // A null remote result becomes an empty list. Otherwise each GroupCount becomes a
            // tuple of its group tags and its count cast to UInt64. A rejected tag list reaches
            // the caller as InvalidCounterTagsException.
            if (result == null)
            {
                return new List<Tuple<String[], UInt64>>();
            }
            return new List<Tuple<String[], UInt64>>(result.Select((ru.NVRBL.GroupCount line) => { return new Tuple<String[], UInt64>(line.Group, (UInt64)line.Count); }));
		}

		public IList<Tuple<String[], UInt64>> GetDecreaseGroups(String[] tags)
		{
            ru.NVRBL.GroupCount[] result = null;
			getCounter().ExecuteMethod(
				(ru.NVRBL.Counter counter) =>
				{
					result = counter.GetDecreaseGroups(tags);
				},
                (Exception e) => 
                { 
                    onException(e);
                });
            // Same null handling and tuple conversion as GetIncreaseGroups, applied to the
            // decrease side.
            if (result == null)
            {
                return new List<Tuple<String[], UInt64>>();
            }
            return new List<Tuple<String[], UInt64>>(result.Select((ru.NVRBL.GroupCount line) => { return new Tuple<String[], UInt64>(line.Group, (UInt64)line.Count); }));
		}

		public event CounterStateChangedDelegate OnStateChanged;

		// interface implementation
		public void Dispose()
		{
			Log.Info("Dispose agent for counter {0}", Id);
			// The null check makes a repeated Dispose skip unsubscribing. After _counter is
			// cleared, every remote operation throws CounterOutdatedException.
			lock (_lock)
			{
				if (_subscriptions != null)
				{
					foreach (EventReceiver.Subscription subscription in _subscriptions.Values)
					{
						subscription.Dispose();
					}
					_subscriptions = null;
					_hosts.CollectionChanged -= onHostCollectionChanged;
				}
				_counter = null;
			}
		}

		// handle event from host
		private void onStateChanged(Object sender, CounterEventArgs state)
		{
			Log.Debug("Counter event received: counter={0} reason={1} increase={2} decrease={3}", state.CounterId, state.EventReason, state.IncreaseCount, state.DecreaseCount);
			// The handler list is copied to a local first, so a handler unsubscribing after the
			// null check cannot leave a null to invoke. Queuing on the thread pool keeps the
			// host's event thread from waiting on handlers, but the order in which separate events
			// are handled is then not guaranteed.
			var handlers = OnStateChanged;
			if (handlers != null)
			{
				ThreadPool.QueueUserWorkItem((object obj) => { handlers(state); });
			}
		}

		// wrappers for robust call
		private Robust<ru.NVRBL.Counter> getCounter()
		{
			lock (_lock)
			{
				if (_counter == null)
				{
					throw new CounterOutdatedException();
				}
				return _counter;
			}
		}

		private void onException(Exception e)
		{
			Log.Error(e, "Failed remote call for counter {0}", Id);
			// Only the wrong-tag-list error is translated. Every other exception is rethrown as it
			// is.
			if (e is ru.NVRBL.Counter_package.XWrongGroupTagList)
			{
				throw new InvalidCounterTagsException();
			}
			throw e;
		}

		// fields
		private Object _lock = new Object();
		private ICounter _config;
		private Robust<ru.NVRBL.Counter> _counter;
		private TypedContainer<IHost> _hosts;
		private IDictionary<String, EventReceiver.Subscription> _subscriptions;
	};
}
