/*
 * Builds a business-layer alert from an alert JSON event plus its state, user comment, macro and
 * detector events, checking at each step that the ids link the events together. The constructor
 * copies the alert's property dictionary, attaches the state and comment, and, for macro-initiated
 * alerts, follows alert to macro to detector to fill DetectorEvent. Most properties read values
 * from these cached dictionaries under one shared lock. State-based values fall back to defaults
 * until a ZoneAlertState event is attached. AttachInfo later swaps in newer state and comment
 * events and reports whether the state value changed.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.Common;
using IDL = garvito.ru.ORM;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class Alert : IAlert
    {
        /// <summary>
        /// Raw events kept so later calls can read their timestamps and ids; _alertState is
        /// replaced by each accepted state event.
        /// </summary>
        private IDL.JsonEvent _alert;
        private IDL.JsonEvent _alertState;
        private IDL.JsonEvent _macro;

        /// <summary>
        /// Property dictionaries parsed from the events; _alertStateAnyValues stays null until a
        /// matching state is attached, which State, Reviewer, Severity and AlertOffset check for.
        /// </summary>
        private Dictionary<string, Object> _alertAnyValues = null;
        private Dictionary<string, Object> _alertStateAnyValues = null;
        private Dictionary<string, Object> _macroAnyValues = null;

        /// <summary>
        /// Treated as not yet computed while it equals NotSpecified; InitiatorType fills it on
        /// first read.
        /// </summary>
        private AlertInitiatorType _initiatorType;
        private Guid _guid;
        private DetectorEventArgs _detectorEvent;
        private UserComment _comment;
        private string _initiatorName;

        /// <summary>
        /// Guards the state and comment fields that AttachInfo can replace while properties are
        /// being read.
        /// </summary>
        private object _lock = new object();

        internal Alert(IDL.AlertFull alert)
        {
            // Any event type other than Alert is rejected, and the message names the type that was
            // passed.
            if (alert.Alert.Type != IDL.JsonEventType.Alert)
            {
                throw new ArgumentException(string.Format("Alert can be initialized only {0} json event", alert.Alert.Type.ToString()));
            }

            _alert = alert.Alert;
            _alertAnyValues = EventTypes.GetAnyValues(_alert);
            // The id must be set before attachInfo runs, because attachInfo compares the alert_id
            // of the state and comment against it.
            _guid = new Guid( _alert.Id.value);

            // Only a ZoneAlertState event is attached; otherwise no state is stored and the
            // comment is an empty UserComment.
            if (alert.State.Type == IDL.JsonEventType.ZoneAlertState)
            {
                attachInfo(alert.State, alert.UserComment);
            }
            else
            {
                _comment = new UserComment();
            }

            if (InitiatorType == AlertInitiatorType.Macro)
            {
                if (alert.Macro.Type == IDL.JsonEventType.Macro)
                {
                    var _macroAnyValues = EventTypes.GetAnyValues(alert.Macro);
                    // The alert's initiator_id must equal the macro event's id; on a mismatch the
                    // macro is ignored and only a warning is logged.
                    if (new Guid(_alertAnyValues["initiator_id"].ToString()) == new Guid( alert.Macro.Id.value))
                    {
                        _macro = alert.Macro;
                        // The local dictionary shadows the field and is copied to the field only
                        // after the ids match.
                        this._macroAnyValues = _macroAnyValues;
                        var macroInitiatorType = (IDL.MacroInitiatorType)Convert.ToInt32(this._macroAnyValues["initiator_type"]);
                        // Only these three macro initiator kinds lead to a detector lookup; for
                        // any other value DetectorEvent stays null.
                        switch (macroInitiatorType)
                        {
                            case IDL.MacroInitiatorType.mitUserDetector:
                            case IDL.MacroInitiatorType.mitUserRule:
                            case IDL.MacroInitiatorType.mitSystemRule:
                                {
                                    if (alert.Detector.Type == IDL.JsonEventType.DetectorEvent)
                                    {
                                        // The detector event is used only if its id equals the
                                        // macro's own initiator_id, which completes the chain
                                        // alert to macro to detector.
                                        if (new Guid(this._macroAnyValues["initiator_id"].ToString()) == new Guid(alert.Detector.Id.value))
                                        {
                                            _detectorEvent = EventTypes.ConvertJsonEventToDetectorEventArgs(alert.Detector, EventTypes.GetAnyValues(alert.Detector));
                                        }
                                        else
                                        {
                                            Log.Warn("Trying to attach detector initiator of macro alert from wrong event! Do nothing");
                                        }
                                    }
                                    else
                                    {
                                        Log.Warn("Initiator macro of alert is detector event but can't extract information about it");
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        Log.Warn("Trying to attach macro initiator of alert from wrong macro event! Do nothing");
                    }
                }
                else
                {
                    Log.Warn("Alert initiator is macro but can't extract information about it");
                }
            }
        }

        public string CameraName
        {
            get
            {
                return _alert.ObjectId;
            }
        }

        public UserComment UserComment 
        {
            get
            {
                lock (_lock)
                {
                    return _comment;
                }
            }
        }

        /// <summary>
        /// group_id and is_protected are optional and default to Guid.Empty and false. Every other
        /// key is read with the indexer, so a missing key throws instead of producing a partial
        /// comment.
        /// </summary>
        private UserComment convertComment(IDL.JsonEvent je)
        {
            Dictionary<string, Object> _anyValues = EventTypes.GetAnyValues(je);
            var groupId = _anyValues.ContainsKey("group_id") ? new Guid(_anyValues["group_id"].ToString()) : Guid.Empty;
            var isProtected = _anyValues.ContainsKey("is_protected") ? Convert.ToBoolean(_anyValues["is_protected"]) : false;
            var converted = new UserComment(
                    new Guid(je.Id.value),
                    groupId,
                    je.ObjectId,
                    _anyValues["storage_id"].ToString(),
                    _anyValues["user_id"].ToString(),
                    _anyValues["comment"].ToString(),
                    Utils.ParsePosixTime(_anyValues["begins_at"].ToString()),
                    Utils.ParsePosixTime(_anyValues["ends_at"].ToString()),
                    Utils.ParsePosixTime(je.Timestamp.value),
                    Utils.StringToRectangleF(_anyValues["boundary"].ToString()),
                    _anyValues["geometry"].ToString(),
                    new Guid(_anyValues["alert_id"].ToString()));
            converted.IsProtected = isProtected;
            return converted;
        }

        public Guid Id
        {
            get
            {
                return _guid;
            }
        }

        public AlertReasonMask ReasonMask
        {
            get
            {
                lock (_lock)
                {
                    // The stored reason_mask number is cast directly to the flags enum, so the bit
                    // values pass through unchanged.
                    return (AlertReasonMask)Convert.ToInt64(_alertAnyValues["reason_mask"]);
                }
            }
        }

        public AlertState State
        {
            get
            {
                lock (_lock)
                {
                    if (_alertStateAnyValues == null)
                        return default(AlertState);
                    return EventTypes.Transform((IDL.ZoneAlertState)(Convert.ToInt32(_alertStateAnyValues["state"])));
                }
            }
        }

        public string Initiator 
        { 
            get 
            {
                lock (_lock)
                {
                    // A missing initiator key caches string.Empty. Because the cached value is
                    // then non-null, the dictionary is read only once.
                    if (_initiatorName == null)
                    {
                        _initiatorName = _alertAnyValues.ContainsKey("initiator") ? _alertAnyValues["initiator"].ToString() : string.Empty;
                    }

                    return _initiatorName;
                }
            }
        }

        public AlertInitiatorType InitiatorType
        {
            get
            {
                lock (_lock)
                {
                    if (_initiatorType == AlertInitiatorType.NotSpecified)
                    {
                        // An initiator_type of 1 gives Macro; any other value, such as 0 or 2,
                        // gives Detector.
                        _initiatorType = Convert.ToInt32(_alertAnyValues["initiator_type"]) == 1 ? AlertInitiatorType.Macro : AlertInitiatorType.Detector;
                    }
                    return _initiatorType;
                }
            }
        }

        public DateTime RaisedAt
        {
            get
            {
                lock (_lock)
                {
                    return Utils.ParsePosixTime(_alert.Timestamp.value);
                }
            }
        }

        public DateTime ClassifiedAt
        {
            get
            {
                lock (_lock)
                {
                    // Uses the timestamp of the state event that was attached last.
                    return Utils.ParsePosixTime(_alertState.Timestamp.value);
                }
            }
        }

        public string Reviewer
        {
            get
            {
                lock (_lock)
                {
                    if (_alertStateAnyValues == null)
                        return string.Empty;
                    // changed_by is returned only for an opened alert whose severity is not
                    // asNone, or for a closed alert. For example, an opened alert with asNone
                    // severity returns an empty string.
                    return (
                        (Convert.ToInt32(_alertStateAnyValues["state"]) == (int)IDL.ZoneAlertState.zasOpened)
                        && (Convert.ToInt32(_alertStateAnyValues["severity"]) != (int)IDL.AlertSeverity.asNone))
                        || (Convert.ToInt32(_alertStateAnyValues["state"]) == (int)IDL.ZoneAlertState.zasClosed) ? _alertStateAnyValues["changed_by"].ToString() : string.Empty;
                }
            }
        }

        /// <summary>
        /// Maps the IDL severity values to the business-layer enum; any value not listed becomes
        /// None.
        /// </summary>
        public static AlertSeverity SeverityIdlToBL(IDL.AlertSeverity sev)
        {
            switch (sev)
            {
                case IDL.AlertSeverity.asWarning:
                    return AlertSeverity.Warning;
                case IDL.AlertSeverity.asProblem:
                    return AlertSeverity.Problem;
                case IDL.AlertSeverity.asCritical:
                    return AlertSeverity.Critical;
                case IDL.AlertSeverity.asNone:
                    return AlertSeverity.None;
                default:
                    return AlertSeverity.None;
            }
        }

        public AlertSeverity Severity
        {
            get
            {
                lock (_lock)
                {
                    if (_alertStateAnyValues == null)
                        return AlertSeverity.None;
                    // Severity is reported only while the state is opened; any other state gives
                    // None, whatever severity is stored.
                    return (Convert.ToInt32(_alertStateAnyValues["state"]) == (int)IDL.ZoneAlertState.zasOpened) ? SeverityIdlToBL((IDL.AlertSeverity)Convert.ToInt32(_alertStateAnyValues["severity"])) : AlertSeverity.None;
                }
            }
        }

        public TimeSpan AlertOffset
        {
            get
            {
                lock (_lock)
                {
                    // alert_offset is optional. A value such as "00:00:05" parses to five seconds,
                    // and an empty or missing value gives a zero TimeSpan.
                    var alertOffset = _alertStateAnyValues != null && _alertStateAnyValues.ContainsKey("alert_offset") ? _alertStateAnyValues["alert_offset"].ToString() : string.Empty;
                    try
                    {
                        return !string.IsNullOrEmpty(alertOffset) ? TimeSpan.Parse(alertOffset) : default(TimeSpan);
                    }
                    catch (Exception e)
                    {
                        // A value that TimeSpan.Parse rejects is logged and treated as zero, so
                        // callers never see the parse exception.
                        Log.Warn(string.Format("AlertOffset {0} can't be parsed {1}", alertOffset, e));
                        return default(TimeSpan);
                    }
                }
            }
        }

        public string WritingArchiveName
        {
            get
            {
                lock (_lock)
                {
                    // writing_archive_source is read with the indexer, so it must be present in
                    // the alert's properties.
                    return _alertAnyValues["writing_archive_source"].ToString();
                }
            }
        }

        public DetectorEventArgs DetectorEvent 
        { 
            get
            {
                // Assigned only in the constructor, and only when the whole macro-to-detector id
                // chain matched; otherwise it is null.
                return _detectorEvent;
            }
        }

        /// <summary>
        /// Lock-taking entry point for later updates; the constructor calls the private version
        /// directly.
        /// </summary>
        internal bool AttachInfo(IDL.JsonEvent state, IDL.JsonEvent comment)
        {
            lock (_lock)
            {
                return attachInfo(state, comment);
            }
        }

        private bool attachInfo(IDL.JsonEvent state, IDL.JsonEvent comment)
        {
            var isStateChanged = false;

            var _anyValues = EventTypes.GetAnyValues(state);
            // The state is applied only if its alert_id matches this alert, otherwise the current
            // state is kept.
            if (new Guid(_anyValues["alert_id"].ToString()) == _guid)
            {
                // Compares against the old State before the fields are overwritten. The State
                // getter takes the same lock again, which C# allows on the same thread. The first
                // state attached always counts as a change.
                isStateChanged = _alertStateAnyValues == null || State != EventTypes.Transform((IDL.ZoneAlertState)(Convert.ToInt32(_anyValues["state"])));
                _alertState = state;
                _alertStateAnyValues = _anyValues;
            }
            else
            {
                Log.Warn("Trying to attach alert state from other alert! Do nothing");
            }

            // A comment event with an empty id clears the current comment. A comment whose alert
            // id differs leaves the previous comment in place.
            if (new Guid(comment.Id.value) != Guid.Empty)
            {
                var converted = convertComment(comment);
                if (converted.AlertId == _guid)
                {
                    _comment = converted;
                }
                else
                {
                    Log.Warn("Trying to attach some comment which not belong to this alert! Do nothing");
                }
            }
            else
            {
                _comment = new UserComment();
            }

            // The return value reflects only the state; comment changes do not affect it.
            return isStateChanged;
        }
    }
}
