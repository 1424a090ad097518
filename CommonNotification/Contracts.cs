/*
 * The contracts the notification helpers share: an edited event wrapped for a property grid and the
 * generated factory that makes one, the converter a wrapper uses for key fields, and the push job
 * that SinkConnection queues its events on.
 */
using System;
using System.Collections.Concurrent;
using garvito.ru.Notification;

namespace CommonNotification
{
	/// <summary>
	/// An event wrapped so that a PropertyGrid can edit its fields; Event is the wrapped value.
	/// </summary>
	public interface IDescribedEvent
	{
		object Event { get; }
	}

	/// <summary>
	/// Made by DescribedEvent for one struct type: a wrapper of a new value, or of a given one.
	/// </summary>
	public interface IDescribedEventFactory
	{
		IDescribedEvent CreateDescribedEvent(IIndexConverter indexConverter);
		IDescribedEvent DescribeEvent(object theEvent, IIndexConverter indexConverter);
	}

	/// <summary>
	/// Shows key fields (aliases of long that an EventSet makes keys) as indexes and back.
	/// </summary>
	public interface IIndexConverter
	{
		int ToIndex(string keyTypeId, int key);
		int ToKey(string keyTypeId, int index);
	}

	/// <summary>Hands one batch of events on; it throws a CORBA system exception when the peer is gone.</summary>
	public delegate void ProcessEventsDelegate(_Event[] events);

	/// <summary>Gets the delegate a job pushes with; null or an exception means "try again later".</summary>
	public delegate ProcessEventsDelegate AcquireProcessEventsDelegateDelegate();

	public interface INotificationJob
	{
		void Enqueue(_Event[] events);
		void Shutdown();
		ConcurrentQueue<_Event[]> ShutdownAndGetQueue();
	}

	internal interface INotificationJobImpl : INotificationJob
	{
		event EventHandler StateChanged;
		bool IsShutdown { get; }
		bool HasWork { get; }
		void PerformWork();
	}
}
