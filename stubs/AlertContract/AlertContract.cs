/*
 * Stand-in for the generated types of the vendor's remote-call contract of alerts and macro events, which is
 * not in the repo: only the enumerations that 044's ReadAlertsConverter maps the JSON names of alerts onto.
 */
namespace garvito.ru.AlertContract
{
    public static class AlertState
    {
        public static class Types
        {
            public enum EState { ST_NONE, ST_WANT_REACTION, ST_WANT_PROCESSING, ST_CLOSED,
                AlertState_EState_INT_MIN_SENTINEL_DO_NOT_USE_ = int.MinValue, AlertState_EState_INT_MAX_SENTINEL_DO_NOT_USE_ = int.MaxValue }
            public enum ESeverity { SV_UNCLASSIFIED, SV_FALSE, SV_NOTICE, SV_WARNING, SV_ALARM,
                AlertState_ESeverity_INT_MIN_SENTINEL_DO_NOT_USE_ = int.MinValue, AlertState_ESeverity_INT_MAX_SENTINEL_DO_NOT_USE_ = int.MaxValue }
        }
    }

    public static class MacroEventInitiatorType
    {
        public static class Types
        {
            public enum Enum { MIT_DETECTOR_EVENT, MIT_TIMEZONE_EVENT, MIT_ALERT, MIT_IP_DEVICE_STATE_EVENT, MIT_WRITE_ARCHIVE_EVENT,
                MIT_RELAY_EVENT, MIT_PTZ_EVENT, MIT_AUDIT_EVENT, MIT_VOLUME_HEALTH_EVENT, MIT_MANUAL, MIT_TIMEOUT, MIT_AUTO,
                MIT_KEEP_ALIVE_ITERRUPT, MIT_TEXT_EVENT, MIT_HOST_STATUS, MIT_ARM_STATE_EVENT, MIT_FACE_DETECTED_EVENT,
                MIT_PLATE_DETECTED_EVENT, MIT_STATISTICS_EVENT, MIT_DETECTOR_INSTABILITY, MIT_KEEPALIVE, MIT_MACRO,
                MIT_ALERT_REACTION, MIT_UNKNOWN }
        }
    }

    public static class MultiPhaseEventPhase
    {
        public static class Types
        {
            public enum Enum { MPEP_NONE, MPEP_INITIAL }
        }
    }

    public enum Direction { Unknown, Incoming, Outgoing }
}
