/*
 * Sends BEGIN and END boundary events for one timezone. ZonesScheduler uses a TimeoutSwitcher to
 * call OnNewCycle, and each call builds a Cycle over the next cycleLength window of time ranges
 * from TzIterator. A Cycle handles its ranges one at a time: it arms a timer for the range's begin
 * and, for a finite range, one for its end. When the end timer fires, the Cycle sends END and
 * queues a step to the next range. The last range of one cycle is handed to the next, so that a
 * range spanning the cycle boundary is not announced again. Every event gets a fresh id and a
 * GeneratedAt time when it is sent.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl.Global;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
internal class Cycle : IDisposable
{
	private readonly garvito.ru.Notification.Guid _zone;
	private IEnumerator<TimeRange> _enum;
	private TimeRange _lastRange;

	private CommonNotification.SinkConnection _eventsSink;

	private TimeoutSwitcher _rangeBegin;
	private TimeoutSwitcher _rangeEnd;

	/// <summary>
	/// prev is the previous cycle's last range, or VoidRange when there is none. The first range is
	/// scheduled right away.
	/// </summary>
	public Cycle(Guid zone, IEnumerator<TimeRange> e, TimeRange prev, CommonNotification.SinkConnection eventsSink)
	{
		_zone = new garvito.ru.Notification.Guid(zone.ToByteArray());

		_enum = e;
		_lastRange = prev;

		_eventsSink = eventsSink;

		_rangeBegin = null;
		_rangeEnd = null;

		_lockThis = new object();
		_disposed = false;

		OnNewZone();
	}

	public TimeRange LastRange
	{
		get
		{
			lock(_lockThis)
				return _lastRange;
		}
	}

	/// <summary>
	/// Sends END only when a last range is known and no end timer is armed, such as an infinite
	/// range, which is stamped with the current time. ZonesScheduler calls this before Dispose,
	/// because once disposed it sends nothing.
	/// </summary>
	public void Reset()
	{
		lock(_lockThis)
			if(_disposed || TimeRange.VoidRange == _lastRange || _rangeEnd != null)
				return;
			else
				Send(MakeEvent(_lastRange, garvito.ru.NVRBL.TimezonesBoundary.TIMEZONES_BOUNDARY_END));
	}

	private void OnNewZone()
	{
		lock(_lockThis)
		{
			// When the enumerator is exhausted, nothing is armed, and _lastRange keeps the last
			// range so the next cycle can compare against it.
			if(_disposed || !_enum.MoveNext())
				return;

			TimeRange range = _enum.Current;
			// BEGIN is skipped when the new range starts where the last one did, or when the last
			// range was infinite. For example, if the last range was 09:00–11:00 and the next
			// cycle starts with 09:00–11:00 again, only the END timer is re-armed.
			if(range.Begin != _lastRange.Begin && TimeRange.IsFinite(_lastRange) ||
				TimeRange.VoidRange == _lastRange)
			{
				garvito.ru.NVRBL.TimezonesEvent e = MakeEvent(range, garvito.ru.NVRBL.TimezonesBoundary.TIMEZONES_BOUNDARY_BEGIN);
				if(_rangeBegin != null)
					_rangeBegin.Dispose();

				// GetDelay turns a begin time already in the past into a zero delay.
				_rangeBegin = new TimeoutSwitcher(GetDelay(range.Begin), false,
					delegate(){ OnBegin(e); });
			}

			if(TimeRange.IsFinite(range))
			{
				garvito.ru.NVRBL.TimezonesEvent e = MakeEvent(range, garvito.ru.NVRBL.TimezonesBoundary.TIMEZONES_BOUNDARY_END);
				if(_rangeEnd != null)
					_rangeEnd.Dispose();

				// Only a finite range gets an end timer, and firing it is what moves on to the
				// next range. An infinite range therefore ends the walk, and its END comes only
				// from Reset.
				_rangeEnd = new TimeoutSwitcher(GetDelay(range.End), true,
					delegate(){ OnEnd(e); });
			}
			else if(_rangeEnd != null)
			{
				_rangeEnd.Dispose();
				_rangeEnd = null;
			}

			_lastRange = range;
		}
	}

	private garvito.ru.NVRBL.TimezonesEvent MakeEvent(TimeRange range, garvito.ru.NVRBL.TimezonesBoundary b)
	{
		garvito.ru.NVRBL.TimezonesEvent e = default(garvito.ru.NVRBL.TimezonesEvent);
		e.Id = new garvito.ru.Notification.Guid(Guid.NewGuid().ToByteArray());
		e.Zone = _zone;
		e.Boundary = b;
		if(b == garvito.ru.NVRBL.TimezonesBoundary.TIMEZONES_BOUNDARY_BEGIN)
			e.Timestamp = Convert(range.Begin);
		else
			e.Timestamp = TimeRange.IsInfinite(range) ? Convert(DateTime.Now) : Convert(range.End);
		return e;
	}

	private void OnBegin(garvito.ru.NVRBL.TimezonesEvent e)
	{
		lock(_lockThis)
			if(_disposed)
				return;
			else
				Send(e);
	}

	private void OnEnd(garvito.ru.NVRBL.TimezonesEvent e)
	{
		WaitCallback wc = null;

		lock(_lockThis)
			if(_disposed)
				return;
			else
			{
				// The step to the next range is queued before END is sent. Because OnNewZone takes
				// the same lock, it runs only after this method releases it.
				if(wc == null)
					wc = delegate(object state){ OnNewZone(); };
				ThreadPool.QueueUserWorkItem(wc);

				Send(e);
			}
	}

	private void Send(garvito.ru.NVRBL.TimezonesEvent e)
	{
		// A send failure is logged and swallowed, so a timer callback never throws.
		e.GeneratedAt = Convert(DateTime.Now);
		try
		{
			_eventsSink.SendEvents(new object[] { e });
		}
		catch(Exception x)
		{
			Utils.Log("Couldn't send the event, an error has occured: " + x.Message);
		}
	}

	private static garvito.ru.Notification.DateTime Convert(DateTime dt)
	{
		return new garvito.ru.Notification.DateTime(Utils.ToPosixString(dt));
	}

	private static TimeSpan GetDelay(DateTime dt)
	{
		// For example, a time five minutes in the past gives TimeSpan.Zero.
		TimeSpan span = dt - DateTime.Now;
		return span < TimeSpan.Zero ? TimeSpan.Zero : span;
	}

	public void Dispose()
	{
		lock(_lockThis)
		{
			if(_disposed)
				return;

			if(_rangeBegin != null)
				_rangeBegin.Dispose();
			if (_rangeEnd != null)
				_rangeEnd.Dispose();

			_disposed = true;
		}
	}

	private object _lockThis;
	private bool _disposed;
}

internal class ZonesScheduler : IDisposable
{
	public ZonesScheduler(TzManager mgr, Timezone zone, CommonNotification.SinkConnection eventsSink, TimeSpan cycleLength)
	{
		_mgr = mgr;
		_zone = zone;

		_eventsSink = eventsSink;

		_cycleLength = cycleLength;
		_start = DateTime.Now;
		_cycle = null;
		_disposed = false;
		_lockThis = new object();

		_cyclesSwitcher = new TimeoutSwitcher(TimeSpan.Zero, _cycleLength, OnNewCycle);
	}

	private void OnNewCycle()
	{
		lock(_lockThis)
		{
			if(_disposed)
				return;

			TimeRange prev = TimeRange.VoidRange;
			if(_cycle != null)
			{
				prev = _cycle.LastRange;

				_cycle.Dispose();
				_cycle = null;
			}
			// Each window is [_start, _start + cycleLength), and _start then moves on by exactly
			// that length, so windows stay contiguous whenever the timer actually fires. If
			// building the Cycle fails, the error is logged and _cycle stays null; the next cycle
			// then starts with VoidRange.
			DateTime stop = _start.Add(_cycleLength);
			TzIterator iter = new TzIterator(_mgr, _zone, _start, stop);
			try
			{
				_cycle = new Cycle(_zone.Id, iter.GetEnumerator(), prev, _eventsSink);
			}
			catch(Exception e)
			{
				Utils.Log("Couldn't create a cycle, an error has occured: " + e.Message);
			}
			_start = stop;
		}
	}

	public void Dispose()
	{
		lock(_lockThis)
		{
			if(_disposed)
				return;

			_cyclesSwitcher.Dispose();
			if(_cycle != null)
			{
				// Reset runs before Dispose because a disposed Cycle no longer sends its closing
				// END.
				_cycle.Reset();
				_cycle.Dispose();
			}

			_disposed = true;
		}
	}

	private TzManager _mgr;
	private Timezone _zone;
	private CommonNotification.SinkConnection _eventsSink;
	private readonly TimeSpan _cycleLength;
	private DateTime _start;
	private Cycle _cycle;
	private bool _disposed;
	private object _lockThis;
	private TimeoutSwitcher _cyclesSwitcher;
}
}
