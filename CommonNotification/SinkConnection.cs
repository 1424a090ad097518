/*
 * Pushes events to the EventConsumer of a channel found by name: it takes a sink from the consumer
 * (CreateSink) and calls its PutEvents. The events go through a notification job, which keeps them
 * queued while the channel cannot be reached and takes a new sink when the old one is lost.
 */
using System;
using System.Linq;
using garvito.ngp.Common;
using IContainer = garvito.ngp.Application.IContainer;
using garvito.ru.Notification;

namespace CommonNotification
{
	public class SinkConnection : IDisposable
	{
		private readonly INotificationJob _job;

		public SinkConnection(IContainer container, string consumerName)
		{
			_job = NotificationWorkerFactory.CreateJob(null, () =>
			{
				EventSink sink = ((EventConsumer)container.FindExternalObject(consumerName)).CreateSink();
				return sink.PutEvents;
			});
		}

		/// <summary>Sends each body as a node-scope event typed by the body's type name.</summary>
		public void SendEvents(params object[] bodies)
		{
			SendEvents(bodies.Select(body => new _Event(EEventScope.SCOPE_NODE, body.GetType().Name, new string[0], body)).ToArray());
		}

		public void SendEvents(_Event[] events)
		{
			_job.Enqueue(events);
		}

		public void Dispose()
		{
			_job.Shutdown();
		}
	}
}
