/*
 * Holds a device node's on/off switch state and raises StateChanged only when the value really
 * changes. IsOn is true only for SwitchedOn, and setting it to false forces SwitchedOff. Info is
 * carried alongside without any notification.
 */
using CommonNotification;
using EventArgs = System.EventArgs;
using EventHandler = System.EventHandler;

namespace garvito.ngp.BusinessLayer.Impl
{
    using garvito.ngp.Common;
    internal class DeviceNodeState : IState
    {
        private StateControlSwitch _currentState;

        public event System.EventHandler<StateChangeEventArgs> StateChanged;

        public StateControlSwitch CurrentState
        {
            get { return _currentState; }
            internal set
            {
                // Equal assignments are ignored, so setting IsOn to true twice raises the event
                // once.
                if (_currentState != value)
                {
                    _currentState = value;
                    EventCallHelper.Call(StateChanged, this, new StateChangeEventArgs(_currentState));
                }
            }
        }
        public StateInfo Info { get; internal set; }
        public bool IsOn
        {
            get { return CurrentState == StateControlSwitch.SwitchedOn; }
            set { CurrentState = value ? StateControlSwitch.SwitchedOn : StateControlSwitch.SwitchedOff; }
        }
    }
}
