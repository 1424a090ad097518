/*
 * Tracks the on/off state of one external object named by its access point. It subscribes to that
 * object's change events, keeps the last state and raises StateChanged on a thread-pool thread
 * only when the state differs. The default state is asked of a remote StateControl on each read,
 * and that control is resolved lazily from the container.
 */
using System;
using System.Threading;
using CommonNotification;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;

namespace garvito.ngp.BusinessLayer.Impl.StateProviders
{
    public class StateProvider : IState
    {
        public event EventHandler<StateChangeEventArgs> StateChanged;

        private readonly EventReceiver.Subscription _stateChangedSubscription;
        private readonly Robust<ru.Notification.StateControl> _stateControl;
        private readonly string _accessPoint;
        /// <summary>
        /// Starts as Off, so a first event that reports Off raises nothing.
        /// </summary>
        private StateControlSwitch _currentState = StateControlSwitch.Off;

        public StateControlSwitch CurrentState => _currentState;

        public StateControlSwitch DefaultState
        {
            get
            {
                var res = StateControlSwitch.Neutral;
                // Maps the remote flag to On or Off. If the call fails, res stays Neutral.
                _stateControl.ExecuteMethod(sc => res = sc.DefaultState ? StateControlSwitch.On : StateControlSwitch.Off, e=> 
                {
                    // A NullReferenceException is taken to mean the object could not be resolved,
                    // so it is only logged as a warning.
                    if (e is NullReferenceException)
                        Log.Warn("Can't resolve StateControl for <{0}>. Will be returnet 'Neutral' state.", _accessPoint); 
                    else
                        Log.Error(e, "Error occured while get state for <{0}>", _accessPoint); 
                });
                Log.Debug("Return <{0}> requested default state for object <{1}>", res, _accessPoint);
                return res;
            }
        }

        public StateProvider( IContainer container, string accessPoint, EventReceiver eventReceiver)
        {
            _accessPoint = GuardBl.ArgumentNotNull(accessPoint, nameof(accessPoint));
            // Because of the "as" cast, an object that is not a StateControl resolves to null.
            _stateControl = new Robust<ru.Notification.StateControl>(()=> container.FindExternalObject(_accessPoint) as ru.Notification.StateControl);
            _stateChangedSubscription = eventReceiver.Subscribe<StateControlChangeEventArgs>(accessPoint, consumerReceive);
        }

        public void Dispose()
        {
            _stateChangedSubscription.Dispose();
        }

        protected void OnStateChanged(StateControlSwitch newState, DateTime dateTime)
        {
            // Handlers run on the thread pool, so the event receiver is not blocked. Two quick
            // changes may reach handlers in either order.
            ThreadPool.QueueUserWorkItem(a =>
            {
                Log.Debug("The state of <{0}> has been changed <{1}> at <{2}>.", _accessPoint, newState, dateTime);
                EventCallHelper.Call(StateChanged, this, new StateChangeEventArgs(newState));
            });
        }

        private void consumerReceive(object sender, StateControlChangeEventArgs e)
        {
            // A repeated state is ignored. The event's timestamp is used only in the log line.
            if (e.NewState == _currentState)
                return;

            _currentState = e.NewState;
            OnStateChanged(_currentState, e.TimeStamp);
        }
    }
}
