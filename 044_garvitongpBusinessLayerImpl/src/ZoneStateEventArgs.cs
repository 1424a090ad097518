using System;
using MMSS_CONF_GUI.Configurator.NSMain;
using garvito.ngp.Common.GuiClient;
using garvito.ngp.Component;
using garvito.ru.Notification;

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
