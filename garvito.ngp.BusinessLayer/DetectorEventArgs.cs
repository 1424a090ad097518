/*
 * Event data for one detector event: an id, a timestamp, an alert phase, detail items, the origin
 * and detector names, and the detector type. The readonly fields can be set only in the
 * constructors, but Details stays a writable public field. The short constructor leaves
 * MultiPhaseSyncId at Guid.Empty and EventName null. The long constructor chains to it and then
 * fills in both.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace garvito.ngp.BusinessLayer
{
    public class DetectorEventArgs : EventArgs
    {
        public const string EVENT_TYPE_BOX_TEMPERATURE          = "boxTemperatureDetected";
        public const string EVENT_TYPE_PLATE_RECOGNIZED         = "plateRecognized";
        public const string EVENT_TYPE_FACE_EVENT               = "faceAppeared";
        public const string EVENT_TYPE_LISTED_FACE_DETECTED     = "listed_face_detected";
        public const string EVENT_TYPE_LISTED_LPR_DETECTED      = "listed_lpr_detected";
        public const string EVENT_TYPE_QUEUE_DETECTED           = "QueueDetected";
        public const string EVENT_TYPE_RAY_DETECTED             = "Ray";
        public const string EVENT_TYPE_OBJECT_DESCRIPTOR_EVENT  = "ObjectDescriptorEvent";
        public const string EVENT_TYPE_GEO_POSITION_EVENT       = "GeoPosition";
        public const string EVENT_TYPE_BODY_TEMPERATURE         = "bodyTemperature";
        public const string EVENT_TYPE_BODY_PRE_TEMPERATURE     = "bodyPreTemperature";
        public const string EVENT_TYPE_NODE_EVENT               = "NodeEvent";

        public readonly Guid EventID;
        public readonly Guid MultiPhaseSyncId;
        public readonly DateTime Timestamp;
        /// <summary>
        /// Several names share one value: asOccurred and Raw equal Happened (0), asStart, Start and
        /// Active equal Began (1), and asStop and Inactive equal Ended (2). Only asDuring has a
        /// value of its own, 3. Because of these aliases, ToString on a value may return any of its
        /// names.
        /// </summary>
        public enum AlertState
        {
            Happened = 0,
            Began = 1,
            Ended = 2,
            asOccurred = Happened,
            asStart = Began,
            asStop = Ended,
            asDuring = 3,
            // Names 044 uses: a raw (instant) event, the start of a state, the state on and off
            Raw = Happened, Start = Began, Active = Began, Inactive = Ended
        }
        public readonly AlertState State;
        public IEnumerable<DetectorEventDetails.Detail> Details;
        public readonly string Origin;
        public readonly string Detector;
        public readonly DetectorType Type;
        public readonly string EventName;

        public DetectorEventArgs(Guid id, DateTime timestamp, AlertState state, IEnumerable<DetectorEventDetails.Detail> details, string origin, string detector, DetectorType eventType)
        {
            EventID = id; Timestamp = timestamp; State = state; Details = details; Origin = origin; Detector = detector; Type = eventType;
            MultiPhaseSyncId = Guid.Empty;
        }
        public DetectorEventArgs(Guid id, DateTime timestamp, AlertState state, IEnumerable<DetectorEventDetails.Detail> details, string origin, string detector, DetectorType eventType, Guid multiPhaseSyncId, string eventName = null)
            : this(id, timestamp, state, details, origin, detector, eventType)
        {
            MultiPhaseSyncId = multiPhaseSyncId;
            EventName = eventName;
        }
        /// <summary>
        /// Leaves every field at its default: Guid.Empty ids, DateTime.MinValue, null strings and
        /// details, and State Happened (0).
        /// </summary>
        public DetectorEventArgs() { }
    }
}
