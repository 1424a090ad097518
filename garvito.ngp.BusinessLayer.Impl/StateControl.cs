/*
 * Exposes a remotely switchable state object. The desired switch position, the default switch
 * position and the current state are read and written straight through a StateControlClient.
 * State-change notifications from the shared EventReceiver are raised again here as StateChanged.
 * The constructor sets up two subscriptions on the same access point: one is handed to the client
 * through CreateEventsSubscriber, and one is kept here for the event. Dispose releases both, the
 * client first.
 */
using System;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer.Impl;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class StateControl : IStateControl, IDisposable
    {
        private readonly string _accessPoint;

        private EventReceiver.Subscription _stateChangedSubscr;
        private CommonNotification.StateControlClient _client;
        private readonly EventReceiver _eventReceiver;

        public CommonNotification.StateControlSwitch CurrentSwitch
        {
            get
            {
               return _client.DesiredState;
            }
            set
            {
                _client.DesiredState = value;
            }
        }

        public CommonNotification.StateControlSwitch DefaultState
        {
            get
            {
                return _client.DefaultState;
            }
            set
            {
                _client.DefaultState = value;
            }
        }

        public CommonNotification.StateControlSwitch CurrentState
        {
            get
            {
                return _client.CurrentState;
            }
        }

        public event EventHandler<StateChangeEventArgs> StateChanged;

        /// <summary>
        /// The client is set to null so that a repeated Dispose does not dispose it again.
        /// </summary>
        public void Dispose()
        {
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
            _stateChangedSubscr.Dispose();
        }

        /// <summary>
        /// This shorter form takes the priority from the host and passes false for
        /// syncDesiredState.
        /// </summary>
        public StateControl(garvito.ngp.Common.IContainer container, string accessPoint, EventReceiver eventReceiver, string controllerId, Host host)
            : this(container, accessPoint, eventReceiver, controllerId, host.Priority, false)
        {
        }

		public StateControl(garvito.ngp.Common.IContainer container,
							string accessPoint,
							EventReceiver eventReceiver,
							String controllerId, 
                            garvito.ru.Notification.StateControl_package.EPriority priority,
                            bool syncDesiredState)
		{
			_accessPoint = accessPoint;
			_eventReceiver = eventReceiver;

			_client = new CommonNotification.StateControlClient(container, accessPoint, CreateEventsSubscriber(_eventReceiver),
                controllerId, priority, syncDesiredState);
            // This subscription only raises StateChanged; the client gets its own state events
            // through the subscriber passed above.
            _stateChangedSubscr = _eventReceiver.Subscribe<StateControlChangeEventArgs>(accessPoint, consumer_Receive);
        }

        private void consumer_Receive(object sender, StateControlChangeEventArgs e)
        {
            // Handlers are optional, and with none attached the notification is dropped. Only the
            // new state is passed on; the event's id and timestamp are not.
            if (StateChanged != null)
            {
                StateChanged(this, new StateChangeEventArgs(e.NewState));
            }
        }

        /// <summary>
        /// Adapts EventReceiver to the client's subscription callback. Each
        /// StateControlChangeEventArgs for the given access point is unpacked into its new state,
        /// id and timestamp before the client's handler is called.
        /// </summary>
        public static CommonNotification.StateControlClient.SubscribeToEvents CreateEventsSubscriber(EventReceiver eventReceiver)
        {
            return (ap, handler) =>
                eventReceiver.Subscribe<StateControlChangeEventArgs>(ap,
                (sender, ev) => { handler(ev.NewState, ev.Id, ev.TimeStamp); });
        }
    }
}
