/*
 * Client side of a remote StateControl (a relay, a patrol mode, a storage source...), found by its
 * access point. DesiredState is this controller's directive at its priority, DefaultState the
 * directive at the default-state priority, CurrentState what the object reports. While the client
 * lives it pings the object, so that the object keeps its directive (HEARTBEAT_TIMEOUT_SECONDS).
 * State changes come from the caller's event subscription and are raised again as StateChanged.
 */
using System;
using System.Threading;
using garvito.ngp.Common;
using IContainer = garvito.ngp.Application.IContainer;
using garvito.ru.Notification;
using garvito.ru.Notification.StateControl_package;

namespace CommonNotification
{
	/// <summary>
	/// A directive (Neutral, Off, On in the order of EDirective) or a reported state; the other
	/// names are the ones older callers use for the same values.
	/// </summary>
	public enum StateControlSwitch
	{
		Neutral,
		Off,
		On,
		Auto = Neutral,
		scOFF = Off,
		scON = On,
		SwitchedOff = Off,
		SwitchedOn = On,
		Disconnected = Off,
		Connected = On
	}

	public class StateControlEventArgs : EventArgs
	{
		public StateControlEventArgs(bool current)
		{
			Current = current;
		}

		/// <summary>True when the object reports On.</summary>
		public bool Current { get; private set; }
	}

	public class StateControlClient : IDisposable
	{
		public delegate void StateControlEventhandler(StateControlSwitch newState, System.Guid id, System.DateTime timeStamp);
		/// <summary>Subscribes the handler to the state events of the access point; disposing the result ends it.</summary>
		public delegate IDisposable SubscribeToEvents(string accessPoint, StateControlEventhandler handler);

		private readonly Robust<StateControl> _control;
		private readonly string _controllerId;
		private readonly EPriority _priority;
		private readonly bool _syncDesiredState;
		private readonly IDisposable _subscription;
		private readonly Timer _ping;
		private StateControlSwitch _desiredState = StateControlSwitch.Neutral;
		private StateControlSwitch _lastState = StateControlSwitch.Off;

		public event EventHandler<StateControlEventArgs> StateChanged;

		/// <param name="syncDesiredState">When true, a reported state also becomes the desired one.</param>
		public StateControlClient(IContainer container, string accessPoint, SubscribeToEvents subscriber, string controllerId,
			EPriority priority = EPriority.USER, bool syncDesiredState = false)
		{
			_control = new Robust<StateControl>(() => container.FindExternalObject(accessPoint) as StateControl);
			_controllerId = controllerId;
			_priority = priority;
			_syncDesiredState = syncDesiredState;
			if (subscriber != null)
				_subscription = subscriber(accessPoint, OnStateEvent);
			int period = HEARTBEAT_TIMEOUT_SECONDS.ConstVal * 1000 / 2;
			_ping = new Timer(state => _control.ExecuteMethod(sc => sc.ClientsPing(new[] { _controllerId }), e => { }), null, period, period);
		}

		public static EDirective Convert(StateControlSwitch value)
		{
			return value == StateControlSwitch.On ? EDirective.ON : value == StateControlSwitch.Off ? EDirective.OFF : EDirective.NEUTRAL;
		}

		public static StateControlSwitch Convert(EDirective value)
		{
			return value == EDirective.ON ? StateControlSwitch.On : value == EDirective.OFF ? StateControlSwitch.Off : StateControlSwitch.Neutral;
		}

		public StateControlSwitch DesiredState
		{
			get { return _desiredState; }
			set
			{
				_desiredState = value;
				_control.ExecuteMethod(sc => sc.SetState(_controllerId, _priority, Convert(value)));
			}
		}

		/// <summary>The object's default state; setting it gives a directive at the default-state priority.</summary>
		public StateControlSwitch DefaultState
		{
			get
			{
				var res = StateControlSwitch.Neutral;
				_control.ExecuteMethod(sc => res = sc.DefaultState ? StateControlSwitch.On : StateControlSwitch.Off);
				return res;
			}
			set { _control.ExecuteMethod(sc => sc.SetState(_controllerId, EPriority.DEFAULT_STATE, Convert(value))); }
		}

		/// <summary>The state the object reports; the last one known when it cannot be reached.</summary>
		public StateControlSwitch CurrentState
		{
			get
			{
				_control.ExecuteMethod(sc => _lastState = sc.CurrentState ? StateControlSwitch.On : StateControlSwitch.Off, e => { });
				return _lastState;
			}
		}

		private void OnStateEvent(StateControlSwitch newState, System.Guid id, System.DateTime timeStamp)
		{
			_lastState = newState;
			if (_syncDesiredState)
				_desiredState = newState;
			EventCallHelper.Call(StateChanged, this, new StateControlEventArgs(newState == StateControlSwitch.On));
		}

		public void Dispose()
		{
			_ping.Dispose();
			if (_subscription != null)
				_subscription.Dispose();
		}
	}
}

namespace CommonNotification.Subjects
{
	// The namespace that 043's StateChangeEventArgs.cs imports; it declares nothing.
}
