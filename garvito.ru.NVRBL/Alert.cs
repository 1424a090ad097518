/*
 * The NVRBL alert types that no file declared, in the shape the NvrLogic service (044 ServerSide) builds them:
 * an alert, its changing state and the comment on it, the zone's arm state, the events the service sends to
 * the GUI and the record of a rule action. The severity and the action enums are the service's generation;
 * ORM holds the later one of each (ORM.AlertSeverity, ORM.RuleActionType, ORM.ActionExecutionPhase).
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.NVRBL {

    // The values are those of ORM.AlertSeverity with the same meaning (not classified; an alarm).
    [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/NVRBL/AlertSeverity:1.0")]
    public enum AlertSeverity { AS_UNDEFINED = 0, AS_LAST_RESORT = 4 }

    // The reasons an alert's ReasonMask ORs together; the bits are ORM's AR_* constants of the same meaning.
    [Serializable, RepositoryID("IDL:garvito.ru/NVRBL/AlertReason:1.0")]
    public enum AlertReason {
        ALARM_ARMED = garvito.ru.ORM.AR_ZoneArmed.ConstVal,
        ALARM_DISARMED = garvito.ru.ORM.AR_ZoneDisarmed.ConstVal,
        EVENT_ALARM_MANUAL = garvito.ru.ORM.AR_UserAlert.ConstVal,
        EVENT_ALARM_BY_RULE = garvito.ru.ORM.AR_RuleAlert.ConstVal,
    }

    // The order is that of ORM.ActionExecutionPhase; the AEPhase_* names are those 044's event converters read.
    [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/NVRBL/ActionExecutionPhase:1.0")]
    public enum ActionExecutionPhase { AEP_STARTED, AEP_COMPLETED, AEP_INTERRUPTED, AEP_FAILED,
        AEPhase_Begin = AEP_STARTED, AEPhase_Succeeded = AEP_COMPLETED, AEPhase_Failed = AEP_FAILED }

    // The values are those of ORM.RuleActionType with the same meaning.
    [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/NVRBL/RuleActionType:1.0")]
    public enum RuleActionType { RAT_REC_MULTIMEDIA = 0, RAT_RELAY = 2, RAT_GOTO_PTZ_PRESET = 3, RAT_AUDIO_NOTIFICATION = 4,
        RAT_SEND_EMAIL = 5, RAT_SEND_SMS = 6, RAT_GUI_ACTION = 7 }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/CommentRectangle:1.0")]
    public struct CommentRectangle : IIdlEntity {
        [ExplicitSerializationOrderNr(0)] public float X;
        [ExplicitSerializationOrderNr(1)] public float Y;
        [ExplicitSerializationOrderNr(2)] public float Width;
        [ExplicitSerializationOrderNr(3)] public float Height;
    }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/UserComment:1.0")]
    public struct UserComment : IIdlEntity {
        [ExplicitSerializationOrderNr(0)] public garvito.ru.Notification.Guid Id;
        [ExplicitSerializationOrderNr(1), StringValue, WideChar(false)] public string Source;
        [ExplicitSerializationOrderNr(2), StringValue, WideChar(false)] public string Storage;
        [ExplicitSerializationOrderNr(3), StringValue, WideChar(true)] public string User;
        [ExplicitSerializationOrderNr(4), StringValue, WideChar(true)] public string CommentText;
        [ExplicitSerializationOrderNr(5)] public garvito.ru.Notification.DateTime BeginsAt;
        [ExplicitSerializationOrderNr(6)] public garvito.ru.Notification.DateTime EndsAt;
        [ExplicitSerializationOrderNr(7)] public garvito.ru.Notification.DateTime IssuedAt;
        [ExplicitSerializationOrderNr(8)] public garvito.ru.NVRBL.CommentRectangle Boundary;
        [ExplicitSerializationOrderNr(9), StringValue, WideChar(false)] public string Geometry;
        [ExplicitSerializationOrderNr(10)] public garvito.ru.Notification.Guid GroupId;
        public UserComment(garvito.ru.Notification.Guid Id, string Source, string Storage, string User, string CommentText,
                           garvito.ru.Notification.DateTime BeginsAt, garvito.ru.Notification.DateTime EndsAt,
                           garvito.ru.Notification.DateTime IssuedAt, garvito.ru.NVRBL.CommentRectangle Boundary,
                           string Geometry, garvito.ru.Notification.Guid GroupId) {
            this.Id = Id;
            this.Source = Source;
            this.Storage = Storage;
            this.User = User;
            this.CommentText = CommentText;
            this.BeginsAt = BeginsAt;
            this.EndsAt = EndsAt;
            this.IssuedAt = IssuedAt;
            this.Boundary = Boundary;
            this.Geometry = Geometry;
            this.GroupId = GroupId;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/AlertUserInfo:1.0")]
    public struct AlertUserInfo : IIdlEntity {
        [ExplicitSerializationOrderNr(0), StringValue, WideChar(true)] public string UserId;
        public AlertUserInfo(string UserId) {
            this.UserId = UserId;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/AlertState:1.0")]
    public struct AlertState : IIdlEntity {
        [ExplicitSerializationOrderNr(0)] public garvito.ru.Notification.Guid AlertId;
        [ExplicitSerializationOrderNr(1), StringValue, WideChar(false)] public string AlertZone;
        [ExplicitSerializationOrderNr(2)] public garvito.ru.ORM.ZoneAlertState State;
        [ExplicitSerializationOrderNr(3)] public garvito.ru.NVRBL.AlertSeverity Severity;
        [ExplicitSerializationOrderNr(4)] public bool Locked;
        [ExplicitSerializationOrderNr(5), StringValue, WideChar(true)] public string ChangedBy;
        [ExplicitSerializationOrderNr(6)] public garvito.ru.Notification.DateTime ChangedAt;
        [ExplicitSerializationOrderNr(7)] public garvito.ru.NVRBL.UserComment Comment;
    }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/Alert:1.0")]
    public struct Alert : IIdlEntity {
        [ExplicitSerializationOrderNr(0)] public garvito.ru.Notification.Guid Id;
        [ExplicitSerializationOrderNr(1), StringValue, WideChar(false)] public string Zone;
        [ExplicitSerializationOrderNr(2)] public garvito.ru.Notification.DateTime RaisedAt;
        [ExplicitSerializationOrderNr(3)] public int ReasonMask;
        [ExplicitSerializationOrderNr(4)] public garvito.ru.MMSS.DetectorEvent DetectorEv;
        [ExplicitSerializationOrderNr(5)] public garvito.ru.NVRBL.AlertUserInfo UserInfo;
        [ExplicitSerializationOrderNr(6), StringValue, WideChar(false)] public string WritingArchiveSource;
        [ExplicitSerializationOrderNr(7)] public garvito.ru.NVRBL.AlertState State;
        [ExplicitSerializationOrderNr(8)] public garvito.ru.NVRBL.UserComment Comment;
    }

    // A zone's arm state, as the service keeps it in the event database.
    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/ZoneState:1.0")]
    public struct ZoneState : IIdlEntity {
        [ExplicitSerializationOrderNr(0), StringValue, WideChar(false)] public string Zone;
        [ExplicitSerializationOrderNr(1)] public bool Armed;
        public ZoneState(string Zone, bool Armed) {
            this.Zone = Zone;
            this.Armed = Armed;
        }
    }

    // The counter of the service's alert events, sent with them so that clients see what they missed.
    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/EventsSynchronization:1.0")]
    public struct EventsSynchronization : IIdlEntity {
        [ExplicitSerializationOrderNr(0)] public long Counter;
        public EventsSynchronization(long Counter) {
            this.Counter = Counter;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/GuiDetectorEvent:1.0")]
    public struct GuiDetectorEvent : IIdlEntity {
        [ExplicitSerializationOrderNr(0)] public garvito.ru.Notification.Guid Id;
        [ExplicitSerializationOrderNr(1), StringValue, WideChar(true)] public string Data;
        [ExplicitSerializationOrderNr(2), StringValue, WideChar(false)] public string Zone;
        [ExplicitSerializationOrderNr(3), StringValue, WideChar(false)] public string Source;
        [ExplicitSerializationOrderNr(4)] public int DetectorId;
        [ExplicitSerializationOrderNr(5)] public garvito.ru.Notification.DateTime Timestamp;
        public GuiDetectorEvent(garvito.ru.Notification.Guid Id, string Data, string Zone, string Source, int DetectorId,
                                garvito.ru.Notification.DateTime Timestamp) {
            this.Id = Id;
            this.Data = Data;
            this.Zone = Zone;
            this.Source = Source;
            this.DetectorId = DetectorId;
            this.Timestamp = Timestamp;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/GuiTimezoneEvent:1.0")]
    public struct GuiTimezoneEvent : IIdlEntity {
        [ExplicitSerializationOrderNr(0)] public garvito.ru.Notification.Guid Id;
        [ExplicitSerializationOrderNr(1), StringValue, WideChar(true)] public string Data;
        [ExplicitSerializationOrderNr(2), StringValue, WideChar(false)] public string Zone;
        [ExplicitSerializationOrderNr(3)] public garvito.ru.Notification.Guid Timezone;
        [ExplicitSerializationOrderNr(4)] public garvito.ru.Notification.DateTime Timestamp;
        public GuiTimezoneEvent(garvito.ru.Notification.Guid Id, string Data, string Zone, garvito.ru.Notification.Guid Timezone,
                                garvito.ru.Notification.DateTime Timestamp) {
            this.Id = Id;
            this.Data = Data;
            this.Zone = Zone;
            this.Timezone = Timezone;
            this.Timestamp = Timestamp;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/ActionExecutionEvent:1.0")]
    public struct ActionExecutionEvent : IIdlEntity {
        [ExplicitSerializationOrderNr(0)] public garvito.ru.Notification.Guid Id;
        [ExplicitSerializationOrderNr(1)] public garvito.ru.Notification.Guid RuleId;
        [ExplicitSerializationOrderNr(2)] public garvito.ru.NVRBL.RuleActionType ActionType;
        [ExplicitSerializationOrderNr(3)] public garvito.ru.NVRBL.ActionExecutionPhase Phase;
        [ExplicitSerializationOrderNr(4)] public garvito.ru.Notification.DateTime RaisedAt;
        [ExplicitSerializationOrderNr(5)] public garvito.ru.MMSS.DetectorEvent DetectorEv;
    }

    [ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NVRBL/Failure:1.0")]
    [Serializable]
    public class Failure : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {
        protected Failure(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        public Failure() {
        }
    }
}
