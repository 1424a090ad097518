/*
 * Event data for one audit record: its type, a string-to-string map of details and the time it
 * occurred. DataKey gathers the key strings meant for Data, but Data itself accepts any key.
 */
using System;
using System.Collections.Generic;
using garvito.ru.Audit;


namespace garvito.ngp.BusinessLayer
{
    public class AuditEvent : EventArgs
    {
        public static class DataKey
        {
            public const string VALUE = "value";
            public const string HOST = "host";
            public const string DEVICE = "device";
            public const string NOTIFIER = "notifier";
            public const string DETECTOR = "detector";
            public const string COMPONENT = "component";
            public const string COMPONENT_TYPE = "componentType";
            public const string PROPERTY = "property";
            public const string SETTING = "setting";
            public const string ARCHIVE = "archive";
            public const string AUTO_RULE = "autoRule";
            public const string ROLE = "role";
            public const string USER = "user";
            public const string COMPONENT_MICROPHONE = "microphone";
            public const string COMPONENT_RELAY = "relay";
            public const string COMPONENT_RAY = "ray";
            public const string COMPONENT_SPEAKER = "speaker";
            public const string COMPONENT_TELEMETRY = "telemetry";
            public const string COMPONENT_CAMERA = "camera";
            public const string SYSTEM_DATA = "systemData";
        }

        public AuditEventType Type;
        public IDictionary<string, string> Data;
        public DateTime EventTime;
        /// <summary>
        /// Each instance gets a fresh random Id when it is created. EventTime and Data stay at
        /// their defaults (DateTime.MinValue and null) until something assigns them.
        /// </summary>
        public Guid Id = Guid.NewGuid();
    }
}
