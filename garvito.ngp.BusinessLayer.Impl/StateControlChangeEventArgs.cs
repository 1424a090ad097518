/*
 * Event data for a state control switch: the new state, an id and a timestamp, all set together by
 * the constructor.
 */
using System;
using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class StateControlChangeEventArgs : EventArgs
    {
        public CommonNotification.StateControlSwitch NewState;
        public Guid Id;
        public DateTime TimeStamp;

        public StateControlChangeEventArgs(CommonNotification.StateControlSwitch newState, Guid id, DateTime ts)
        {
            NewState = newState;
            Id = id;
            TimeStamp = ts;
        }
    }
}
