// Stand-in for the vendor server's event database (garvito.ru.ORM.AsipDatabase), as the NvrLogic service and its
// events cleaner use it: the events stored in memory with the time they came, the zones' arm states, and the
// clean-up of the events older than a time. The queries of EventDatabase are not served.
using System.Collections.Generic;
using garvito.ru.ORM;
using Notification = garvito.ru.Notification;
using NVRBL = garvito.ru.NVRBL;

namespace NgpServerStub
{
    public class EventDatabaseServant : Servant, AsipDatabase
    {
        private readonly List<KeyValuePair<string, object>> _events = new List<KeyValuePair<string, object>>();
        private readonly Dictionary<string, NVRBL.ZoneState> _zones = new Dictionary<string, NVRBL.ZoneState>();

        private void Insert(object ev) { lock (_events) _events.Add(new KeyValuePair<string, object>(Idl.Now(), ev)); }

        public void InsertDetectorEvent(garvito.ru.MMSS.DetectorEvent ev) { Insert(ev); }
        public void InsertStateEvent(Notification.StateEvent ev) { Insert(ev); }
        public void InsertIpDeviceStateEvent(garvito.ru.Equipment.IpDeviceStateEvent ev) { Insert(ev); }
        public void InsertPtzEvent(garvito.ru.Equipment.PtzEvent ev) { Insert(ev); }
        public void InsertVolumeError(garvito.ru.MMSS.FileError ev) { Insert(ev); }
        public void InsertActionExecutionEvent(NVRBL.ActionExecutionEvent ev) { Insert(ev); }
        public void InsertEMail(garvito.ru.NotificationService.EMail msg) { Insert(msg); }
        public void InsertSMS(garvito.ru.NotificationService.SMS msg) { Insert(msg); }
        public void InsertAlert(NVRBL.Alert alert) { Insert(alert); }
        public void InsertAlertState(NVRBL.AlertState state) { Insert(state); }

        public void SetZoneState(NVRBL.ZoneState state) { lock (_zones) _zones[state.Zone] = state; }

        public NVRBL.ZoneState GetZoneState(string zone)
        {
            lock (_zones)
            {
                NVRBL.ZoneState state;
                if (!_zones.TryGetValue(zone, out state))
                    throw new EmptyResult();
                return state;
            }
        }

        public void CleanUp(Notification.DateTime timestamp)
        {
            lock (_events) _events.RemoveAll(e => string.CompareOrdinal(e.Key, timestamp.value) < 0);
        }

        public string[] ReadEvents(Notification.Guid session, Notification.TimeRange range, string filters, int limit, int offset, bool descending) { throw Unserved(); }
        public int ReadCount(Notification.Guid session, Notification.TimeRange range, string filters) { throw Unserved(); }
        public string[] ReadTextEvents(Notification.Guid session, Notification.TimeRange range, string filters, int limit, int offset, bool descending) { throw Unserved(); }
        public int ReadTextCount(Notification.Guid session, Notification.TimeRange range, string filters) { throw Unserved(); }
        public string[] ReadAlerts(Notification.Guid session, Notification.TimeRange range, string filters, int limit, int offset, bool descending) { throw Unserved(); }
        public string[] ReadLprEvents(Notification.Guid session, Notification.TimeRange range, string filters, string searchPredicate, int limit, int offset, bool descending) { throw Unserved(); }
        public bool CancelQuery(Notification.Guid session) { throw Unserved(); }
        public string[] ReadConfigEvents(Notification.Guid session, string filters, int limit, int offset) { throw Unserved(); }
        public Notification.TimeRange[] ReadValuableIntervals(Notification.Guid session, string camera, string archive, Notification.TimeRange range) { throw Unserved(); }
        public string[] ReadBookmarks(Notification.Guid session, Notification.TimeRange range, string[] cameras, string[] archives, int limit, int offset, bool orderByDesc, string commentText) { throw Unserved(); }
        public void CleanUp(Notification.DateTime timestamp, bool includeInternalCfg, string identifyYourself) { throw Unserved(); }
        public void PassEvents(JsonEvent[] seq) { throw Unserved(); }
    }
}
