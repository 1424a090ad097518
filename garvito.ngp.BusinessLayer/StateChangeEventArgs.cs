/*
 * Event data carrying the new state switch; NewState is a public field that handlers can
 * overwrite.
 */
using System;
using CommonNotification;
using CommonNotification.Subjects;

namespace garvito.ngp.BusinessLayer
{
    public class StateChangeEventArgs : EventArgs
    {
        public StateControlSwitch NewState;
        public StateChangeEventArgs(StateControlSwitch newState)
        {
            NewState = newState;
        }
    }
}
