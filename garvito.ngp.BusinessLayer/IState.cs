using System;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer
{
	public enum StateChangeReason
	{
		UserInput,
		Detector,
		ConditionalMacro,
		ConfigurationLoad,
		DeviceStart
	};

#if false // a repeat of StateChangeEventArgs; the build uses the one in StateChangeEventArgs.cs
	public class StateChangeEventArgs : EventArgs
	{
		public readonly CommonNotification.StateControlSwitch SwitchState;
		public readonly StateChangeReason Reason;
        public readonly IMacroInitiator Initiator;
        public bool IsUserAuthenticationRequired { get; set; }

        public StateChangeEventArgs(CommonNotification.StateControlSwitch currentState, StateChangeReason reason, IMacroInitiator initiator)
        {
            SwitchState = currentState;
            Reason = reason;
            Initiator = initiator;
        }

        public StateChangeEventArgs(CommonNotification.StateControlSwitch currentState, StateChangeReason reason)
            : this(currentState, reason, null)
        {
        }
	}
#endif

    /// <summary>
    /// Represents a stateful object.
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// Gets the current state.
        /// </summary>
        CommonNotification.StateControlSwitch CurrentState { get; }

        /// <summary>
        /// Occurs when state changed.
        /// </summary>
        event EventHandler<StateChangeEventArgs> StateChanged;
    }

    public interface IStateControl : IState
    {
        /// <summary>
        /// Gets or sets the current switch.
        /// </summary>
        CommonNotification.StateControlSwitch CurrentSwitch { get; set; }
    }
}
