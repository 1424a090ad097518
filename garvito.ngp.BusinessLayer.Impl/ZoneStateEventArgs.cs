/*
 * Reports a zone's new ZoneState with its timestamp. The constructor sets all three public fields
 * at once.
 */
using System;
using garvito.ngp.Component;
using garvito.ru.Notification;
using DateTime = System.DateTime;

namespace garvito.ngp.BusinessLayer.Impl
{
    class ZoneStateEventArgs : EventArgs
    {
        public String Zone;
        public ZoneState State;
        public DateTime TimeStamp;

        public ZoneStateEventArgs(String zone, ZoneState state, DateTime timestamp)
        {
            Zone = zone;
            State = state;
            TimeStamp = timestamp;
        }

    }
}
