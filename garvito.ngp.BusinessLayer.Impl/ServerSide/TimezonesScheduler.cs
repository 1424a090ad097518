/*
 * Keeps one ZonesScheduler for each timezone that has rules, and each one sends timezone boundary
 * events to a shared event sink. The whole set is rebuilt when the shared timezone configuration
 * reports a change, or when the "NvrLogic.0" service reports a newer S_Changed status. A rebuild
 * is queued to the thread pool and runs under _lockThis, which Dispose also takes. Once disposed,
 * any rebuild still queued does nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using garvito.ngp.Common;

using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl.Global;

using garvito.ru.InfraServer;
using garvito.ru.NVRBL;

using Drarerex.Ngp.BusinessLayer.Configuration.Locale;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
using garvito.ngp.BusinessLayer;

internal class TimezonesScheduler : IDisposable
{
	private Host _host;

	private RulesPersistenceHelper _rulesHelper;
	private TzManager _mgr;
	private Dictionary<Timezone, ZonesScheduler> _schels;
	private bool _disposed;

	private CommonNotification.SinkConnection _eventsSink;
	private object _lockThis;
	/// <summary>
	/// Stores the newest status time accepted so far; MinValue lets the first status through.
	/// </summary>
	private DateTime _eventTimestamp = DateTime.MinValue;

	public TimezonesScheduler(Host host)
	{
		_host = host;
		_rulesHelper = _host.RulesPersistenceHelper;
		_mgr = new TzManager(_host.Name, new CommonNotification.ActiveConsumerFactory(_host.AdminHelper.ConfigContainer), _host.AdminHelper.RootContainer, _host.BatchLoader);
		_schels = new Dictionary<Timezone, ZonesScheduler>();
		_disposed = false;
		_eventsSink = null;
		_lockThis = new object();

		_host.SubscribeServiceByName("NvrLogic.0",
			delegate(SItemStatus item)
			{
				DateTime timestamp;
				lock(_lockThis)
				{
					// A status that is not newer than the last one accepted is dropped. The stored
					// time advances for every newer status, even one that is not S_Changed.
					timestamp = Utils.ParsePosixTime(item.Timestamp);
					if(timestamp <= _eventTimestamp)
						return;
					_eventTimestamp = timestamp;
				}
				if(EStatus.S_Changed == item.Status)
					Update();
			});

		_mgr.ChangedHandler += new EventHandler(SharedConfigChanged);
		InitEventsSink();

		Update();
	}

	private void SharedConfigChanged(object sender, EventArgs e)
	{
		Update();
	}

	private void Update()
	{
		// Queuing the rebuild means the constructor and the notification callbacks do not wait for
		// the snapshot lookups.
		ThreadPool.QueueUserWorkItem(Update);
	}

	/// <summary>
	/// Every rebuild disposes all current schedulers and starts new ones with one-hour cycles, all
	/// sharing _eventsSink.
	/// </summary>
	private void Update(object state)
	{
		lock(_lockThis)
		{
			if(_disposed)
				return;

			foreach(ZonesScheduler s in _schels.Values)
				s.Dispose();
			_schels.Clear();

			foreach(Timezone zone in GetTimezones())
				_schels[zone] = new ZonesScheduler(_mgr, zone, _eventsSink, TimeSpan.FromHours(1));
		}
	}

	/// <summary>
	/// Rule ids from FindTimezonesRules(null) are resolved against one snapshot, and ids missing
	/// from it are skipped. A StaleSnapshot exception clears the partial list and retries with a
	/// fresh snapshot. Any other exception is logged, and the zones gathered up to that point are
	/// returned.
	/// </summary>
	private IEnumerable<Timezone> GetTimezones()
	{
		List<Timezone> zones = new List<Timezone>();
		while(true)
		{
			using(ISnapshot<Timezone> snap = _mgr.MakeSnapshot())
				try
				{
					foreach(Guid zid in _rulesHelper.FindTimezonesRules(null).Keys)
					{
						Timezone z = snap.Lookup(zid);
						if(null != z)
							zones.Add(z);
					}
				}
				catch(StaleSnapshot)
				{
					zones.Clear();
					continue;
				}
				catch(Exception e)
				{
					Utils.Log("Couldn't incarnate zones, an error has occured: " + e.Message);
				}

			break;
		}
		return zones;
	}

	private void InitEventsSink()
	{
		_eventsSink = new CommonNotification.SinkConnection(_host.AdminHelper.RootContainer, "EventChannel.1/EventConsumer");
	}

	public void Dispose()
	{
		lock(_lockThis)
		{
			if(_disposed)
				return;

			// Removing a new delegate instance works because delegates compare equal when they
			// have the same target and method.
			_mgr.ChangedHandler -= new EventHandler(SharedConfigChanged);
			foreach(ZonesScheduler s in _schels.Values)
				s.Dispose();
			if(null != _eventsSink)
				_eventsSink.Dispose();

			_disposed = true;
		}
	}
}

}
