/*
 * Declares the data types and remote interfaces for a CORBA link, mapped through IIOP.NET
 * attributes. Each struct is sent field by field in its ExplicitSerializationOrderNr order and is
 * named on the wire by its repository id. The enums travel as their ordinals. LogicServer,
 * StatisticsService and Zone are remote object interfaces whose calls carry these structs; a
 * client gets Zone references from LogicServer through GetZoneByName or GetAllZones and then calls
 * Zone itself to arm it or to raise, review and close alerts. Repository ids, field order, string
 * widths and enum values must all match the peer's IDL, or the two ends will not read each other's
 * data.
 */
namespace garvito.ru.NVRBL {
    using Ch.Elca.Iiop.Idl;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Fields are written in the numbered order 0 to 3, not in declaration order. LayoutKind.Auto
    /// only affects the in-memory layout, so the ExplicitSerializationOrderNr values alone define
    /// the wire format.
    /// </summary>
    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/GuiMacroEvent:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct GuiMacroEvent : IIdlEntity {

        [ExplicitSerializationOrderNr(0)]
        public garvito.ru.Notification.Guid Id;

        [ExplicitSerializationOrderNr(1)]
        public garvito.ru.Notification.Guid RulesActionId;

        /// <summary>
        /// WideCharAttribute(true) maps Data to an IDL wstring, while several other text fields in
        /// this file are narrow strings. Changing the width changes the encoding, so it must match
        /// the IDL.
        /// </summary>
        [ExplicitSerializationOrderNr(2), StringValue()]
        [WideCharAttribute(true)]
        public string Data;

        [ExplicitSerializationOrderNr(3)]
        public garvito.ru.Notification.DateTime Timestamp;

        /// <summary>
        /// The parameters share the field names, so each assignment needs this. to reach the field
        /// and not the parameter.
        /// </summary>
        public GuiMacroEvent(garvito.ru.Notification.Guid Id, garvito.ru.Notification.Guid RulesActionId, string Data, garvito.ru.Notification.DateTime Timestamp) {
            this.Id = Id;
            this.RulesActionId = RulesActionId;
            this.Data = Data;
            this.Timestamp = Timestamp;
        }
    }

    /// <summary>
    /// Passed to Zone.RaiseSystemAlert. Its six fields go out in the order Initiator, Reason,
    /// Archive, AlertMode, TimeOffset, DetectorEvent.
    /// </summary>
    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/RaiseAlertData:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct RaiseAlertData : IIdlEntity {

        [ExplicitSerializationOrderNr(0)]
        public garvito.ru.ORM.RemoteInitiator Initiator;

        [ExplicitSerializationOrderNr(1)]
        public Int32 Reason;

        [ExplicitSerializationOrderNr(2), StringValue()]
        [WideCharAttribute(false)]
        public string Archive;

        /// <summary>
        /// AlertMode travels as its ERaiseAlertMode ordinal; for example, RAM_AlwaysIfNoActiveAlert
        /// is sent as 2.
        /// </summary>
        [ExplicitSerializationOrderNr(3)]
        public garvito.ru.NVRBL.ERaiseAlertMode AlertMode;

        [ExplicitSerializationOrderNr(4)]
        public garvito.ru.Notification.TimeSpan TimeOffset;

        [ExplicitSerializationOrderNr(5)]
        public garvito.ru.ORM.JsonEvent DetectorEvent;

        public RaiseAlertData(garvito.ru.ORM.RemoteInitiator Initiator, Int32 Reason, string Archive, garvito.ru.NVRBL.ERaiseAlertMode AlertMode, garvito.ru.Notification.TimeSpan TimeOffset, garvito.ru.ORM.JsonEvent DetectorEvent) {
            this.Initiator = Initiator;
            this.Reason = Reason;
            this.Archive = Archive;
            this.AlertMode = AlertMode;
            this.TimeOffset = TimeOffset;
            this.DetectorEvent = DetectorEvent;
        }
    }

    /// <summary>
    /// Passed to Zone.CloseSystemAlert, as the counterpart of RaiseAlertData.
    /// </summary>
    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/CloseAlertData:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct CloseAlertData : IIdlEntity {

        [ExplicitSerializationOrderNr(0)]
        public garvito.ru.ORM.RemoteInitiator Initiator;

        [ExplicitSerializationOrderNr(1)]
        public garvito.ru.ORM.AlertSeverity Resolution;

        [ExplicitSerializationOrderNr(2)]
        public bool CloseLocked;

        public CloseAlertData(garvito.ru.ORM.RemoteInitiator Initiator, garvito.ru.ORM.AlertSeverity Resolution, bool CloseLocked) {
            this.Initiator = Initiator;
            this.Resolution = Resolution;
            this.CloseLocked = CloseLocked;
        }
    }

    /// <summary>
    /// Returned by LogicServer.GetAllZones. ZoneRef is a remote object reference, so calls on it go
    /// to the server-side zone rather than to a local copy.
    /// </summary>
    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/ZoneInfo:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct ZoneInfo : IIdlEntity {

        [ExplicitSerializationOrderNr(0), StringValue()]
        [WideCharAttribute(false)]
        public string Name;

        [ExplicitSerializationOrderNr(1)]
        public garvito.ru.NVRBL.Zone ZoneRef;

        public ZoneInfo(string Name, garvito.ru.NVRBL.Zone ZoneRef) {
            this.Name = Name;
            this.ZoneRef = ZoneRef;
        }
    }

    /// <summary>
    /// Returned by LogicServer.GetMacroInfos. Id has the same Guid type that LaunchMacro takes.
    /// </summary>
    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/MacroInfo:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct MacroInfo : IIdlEntity {

        [ExplicitSerializationOrderNr(0), StringValue()]
        [WideCharAttribute(true)]
        public string Name;

        [ExplicitSerializationOrderNr(1)]
        public garvito.ru.Notification.Guid Id;

        public MacroInfo(string Name, garvito.ru.Notification.Guid Id) {
            this.Name = Name;
            this.Id = Id;
        }
    }

    /// <summary>
    /// Returned by StatisticsService.GetStatisticsByEndpoints and carried inside
    /// EndpointStatisticsEvent. MediaType and StreamType are bare Int32 codes with no enum on this
    /// side, so they hold whatever the peer sends.
    /// </summary>
    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/EndpointStatistics:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct EndpointStatistics : IIdlEntity {

        [ExplicitSerializationOrderNr(0), StringValue()]
        [WideCharAttribute(false)]
        public string EndpointName;

        [ExplicitSerializationOrderNr(1)]
        public Int64 Bitrate;

        /// <summary>
        /// FPS maps to a 32-bit IDL float, not a double, so changing the C# type would change the
        /// encoding.
        /// </summary>
        [ExplicitSerializationOrderNr(2)]
        public float FPS;

        [ExplicitSerializationOrderNr(3)]
        public Int32 Width;

        [ExplicitSerializationOrderNr(4)]
        public Int32 Height;

        [ExplicitSerializationOrderNr(5)]
        public Int32 MediaType;

        [ExplicitSerializationOrderNr(6)]
        public Int32 StreamType;

        public EndpointStatistics(string EndpointName, Int64 Bitrate, float FPS, Int32 Width, Int32 Height, Int32 MediaType, Int32 StreamType) {
            this.EndpointName = EndpointName;
            this.Bitrate = Bitrate;
            this.FPS = FPS;
            this.Width = Width;
            this.Height = Height;
            this.MediaType = MediaType;
            this.StreamType = StreamType;
        }
    }

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/EndpointStatisticsEvent:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct EndpointStatisticsEvent : IIdlEntity {

        /// <summary>
        /// A bound of 0 in IdlSequenceAttribute marks an unbounded IDL sequence, so the array may
        /// have any length.
        /// </summary>
        [ExplicitSerializationOrderNr(0), IdlSequenceAttribute((Int32) 0)]
        public garvito.ru.NVRBL.EndpointStatistics[] Statistics;

        public EndpointStatisticsEvent(garvito.ru.NVRBL.EndpointStatistics[] Statistics) {
            this.Statistics = Statistics;
        }
    }

    /// <summary>
    /// The element type returned by LogicServer.GetArchivesStates. Its times are Int64, while
    /// ArchiveStatisticsRequest carries its range as strings, and no conversion between the two
    /// forms is done here.
    /// </summary>
    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/ArchiveStatistics:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct ArchiveStatistics : IIdlEntity {

        [ExplicitSerializationOrderNr(0), StringValue()]
        [WideCharAttribute(false)]
        public string Endpoint;

        [ExplicitSerializationOrderNr(1), StringValue()]
        [WideCharAttribute(false)]
        public string ArchiveName;

        [ExplicitSerializationOrderNr(2)]
        public Int64 BeginTime;

        [ExplicitSerializationOrderNr(3)]
        public Int64 EndTime;

        [ExplicitSerializationOrderNr(4)]
        public Int64 AverageRecordTime;

        public ArchiveStatistics(string Endpoint, string ArchiveName, Int64 BeginTime, Int64 EndTime, Int64 AverageRecordTime) {
            this.Endpoint = Endpoint;
            this.ArchiveName = ArchiveName;
            this.BeginTime = BeginTime;
            this.EndTime = EndTime;
            this.AverageRecordTime = AverageRecordTime;
        }
    }

    /// <summary>
    /// Each request names one Endpoint and a sequence of archive names. The StringValue and
    /// WideChar attributes on Archives set the encoding of each element in the sequence.
    /// </summary>
    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/ArchiveStatisticsRequest:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct ArchiveStatisticsRequest : IIdlEntity {

        [ExplicitSerializationOrderNr(0), StringValue()]
        [WideCharAttribute(false)]
        public string Endpoint;

        [ExplicitSerializationOrderNr(1), IdlSequenceAttribute((Int32) 0), StringValue()]
        [WideCharAttribute(false)]
        public string[] Archives;

        [ExplicitSerializationOrderNr(2), StringValue()]
        [WideCharAttribute(false)]
        public string BeginTime;

        [ExplicitSerializationOrderNr(3), StringValue()]
        [WideCharAttribute(false)]
        public string EndTime;

        public ArchiveStatisticsRequest(string Endpoint, string[] Archives, string BeginTime, string EndTime) {
            this.Endpoint = Endpoint;
            this.Archives = Archives;
            this.BeginTime = BeginTime;
            this.EndTime = EndTime;
        }
    }

    /// <summary>
    /// CORBA encodes an enum as its zero-based position, so these members must keep the values 0 to
    /// 3 in declaration order. Inserting or renumbering a member changes what the peer reads.
    /// </summary>
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/ERaiseAlertMode:1.0")]
    [IdlEnumAttribute()]
    [Serializable]
    public enum ERaiseAlertMode {
        RAM_Always = 0,
        RAM_AlwaysIfArmed = 1,
        RAM_AlwaysIfNoActiveAlert = 2,
        RAM_IfArmedAndNoActiveAlert = 3,
    }

    /// <summary>
    /// Only three distinct values exist, because the later members alias the first three and travel
    /// as the same ordinals. For example, Observed is sent as 1, exactly like EZS_Arm.
    /// </summary>
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/EZoneState:1.0")]
    [IdlEnum(), Serializable]
    public enum EZoneState {
        EZS_Disarm = 0,
        EZS_Arm = 1,
        EZS_ArmPrivate = 2,
        // Names 044 Zone sends: a disarmed zone, an armed one, an armed one that records.
        Inactive = EZS_Disarm,
        Observed = EZS_Arm,
        Recording = EZS_ArmPrivate,
    }

    /// <summary>
    /// ConcreteInterface marks this as an IDL interface whose instances are remote object
    /// references. FromIdlNameAttribute supplies the operation names sent on the wire, so renaming
    /// a C# member changes nothing on the wire as long as these names stay as they are.
    /// </summary>
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/LogicServer:1.0")]
    public interface LogicServer : IIdlEntity {

        [FromIdlNameAttribute("OperationMode")]
        garvito.ru.NVRBL.LogicServerOperationMode OperationMode {
            // _get_OperationMode is the IDL name of the attribute's getter. No setter is declared,
            // so clients can only read the mode.
            [FromIdlNameAttribute("_get_OperationMode")]
            get;
        }

        /// <summary>
        /// The ThrowsIdlException entry lets an InvalidMacroId user exception raised by the server
        /// reach the caller as that .NET type.
        /// </summary>
        [FromIdlNameAttribute("LaunchMacro")]
        [ThrowsIdlExceptionAttribute(typeof(garvito.ru.NVRBL.LogicServer_package.InvalidMacroId))]
        void LaunchMacro(garvito.ru.Notification.Guid macro, garvito.ru.ORM.RemoteInitiator initiator);

        [FromIdlNameAttribute("GetMacroInfos")]
        [return: IdlSequenceAttribute((Int32) 0)]
        garvito.ru.NVRBL.MacroInfo[] GetMacroInfos();

        [FromIdlNameAttribute("GetZoneByName")]
        [global::Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.NVRBL.LogicServer_package.InvalidZoneName))]
        garvito.ru.NVRBL.Zone GetZoneByName([StringValue(), WideCharAttribute(false)] string zoneName);

        [FromIdlNameAttribute("GetAllZones")]
        [return: IdlSequenceAttribute((Int32) 0)]
        garvito.ru.NVRBL.ZoneInfo[] GetAllZones();

        [FromIdlNameAttribute("NotifyUserLogon")]
        int NotifyUserLogon([WideCharAttribute(false), StringValue()] string userName, bool loggedOn);

        /// <summary>
        /// Attribute order does not matter here. The return value is an unbounded sequence of wide
        /// strings.
        /// </summary>
        [return: IdlSequenceAttribute((Int32) 0)]
        [FromIdlNameAttribute("GetUserScripts")]
        [return: WideCharAttribute(true), StringValue()]
        string[] GetUserScripts();

        /// <summary>
        /// Both name and args are wide strings, and the server reports failure by raising Failed.
        /// </summary>
        [FromIdlNameAttribute("LaunchScript")]
        [global::Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.NVRBL.LogicServer_package.Failed))]
        void LaunchScript([StringValue(), WideCharAttribute(true)] string name, [WideCharAttribute(true), StringValue()] string args);

        [FromIdlNameAttribute("GetActiveAlerts")]
        [return: IdlSequenceAttribute((Int32) 0)]
        garvito.ru.ORM.AlertFull[] GetActiveAlerts();

        [FromIdlNameAttribute("GetCounter")]
        garvito.ru.NVRBL.Counter GetCounter(garvito.ru.Notification.Guid counterId);

        /// <summary>
        /// Takes a batch of requests and returns one flat sequence of ArchiveStatistics, not one
        /// sequence per request.
        /// </summary>
        [FromIdlNameAttribute("GetArchivesStates")]
        [return: IdlSequenceAttribute((Int32) 0)]
        garvito.ru.NVRBL.ArchiveStatistics[] GetArchivesStates([IdlSequenceAttribute((System.Int32) 0)] garvito.ru.NVRBL.ArchiveStatisticsRequest[] request);
    }

    /// <summary>
    /// As with EZoneState, the upper-case members alias the first two, so only the ordinals 0 and 1
    /// ever reach the wire.
    /// </summary>
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/LogicServerOperationMode:1.0")]
    [IdlEnumAttribute()]
    [Serializable]
    public enum LogicServerOperationMode {
        LSOM_Simple = 0,
        LSOM_Extended = 1,
        // Names the NvrLogic service (044 ServerSide) uses.
        LSOM_SIMPLE = LSOM_Simple,
        LSOM_EXTENDED = LSOM_Extended,
    }

    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/StatisticsService:1.0")]
    public interface StatisticsService : IIdlEntity {

        /// <summary>
        /// Takes an unbounded sequence of narrow endpoint names and returns an unbounded sequence
        /// of EndpointStatistics.
        /// </summary>
        [FromIdlNameAttribute("GetStatisticsByEndpoints")]
        [return: IdlSequenceAttribute((Int32) 0)]
        garvito.ru.NVRBL.EndpointStatistics[] GetStatisticsByEndpoints([WideCharAttribute(false), StringValue(), IdlSequenceAttribute((Int32) 0)] string[] endpoints);
    }

    /// <summary>
    /// Instances are remote references obtained from LogicServer, and each call is a round trip to
    /// the server-side zone.
    /// </summary>
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/Zone:1.0")]
    public interface Zone : IIdlEntity {

        [FromIdlNameAttribute("Armed")]
        bool Armed {
            [FromIdlNameAttribute("_get_Armed")]
            get;
        }

        /// <summary>
        /// The arm state is sent as its EZoneState ordinal, so passing Recording sends 2, the same
        /// as EZS_ArmPrivate.
        /// </summary>
        [FromIdlNameAttribute("ChangeArmState")]
        void ChangeArmState(garvito.ru.NVRBL.EZoneState armState, garvito.ru.ORM.RemoteInitiator initiator);

        [FromIdlNameAttribute("GetActiveAlerts")]
        [return: IdlSequenceAttribute((Int32) 0)]
        garvito.ru.ORM.AlertFull[] GetActiveAlerts();

        /// <summary>
        /// Returns a bool and fills alert through an IDL out parameter, whose value is taken from
        /// the reply.
        /// </summary>
        [FromIdlNameAttribute("RaiseUserAlert")]
        bool RaiseUserAlert([StringValue(), WideCharAttribute(true)] string user, out garvito.ru.ORM.AlertFull alert);

        [FromIdlNameAttribute("RaiseSystemAlert")]
        void RaiseSystemAlert(garvito.ru.NVRBL.RaiseAlertData data);

        [FromIdlNameAttribute("CloseSystemAlert")]
        void CloseSystemAlert(garvito.ru.NVRBL.CloseAlertData data);

        /// <summary>
        /// The review operations all identify the alert by Guid and user. BeginAlertReview,
        /// CancelAlertReview and ReviewAlert also return the alert through an out parameter.
        /// </summary>
        [FromIdlNameAttribute("BeginAlertReview")]
        bool BeginAlertReview(garvito.ru.Notification.Guid alertId, [StringValue(), WideCharAttribute(true)] string user, out garvito.ru.ORM.AlertFull alert);

        /// <summary>
        /// The peer matches the name given in FromIdlNameAttribute, so this spelling must stay as
        /// it stands.
        /// </summary>
        [FromIdlNameAttribute("ContinueAlertRewiew")]
        bool ContinueAlertRewiew(garvito.ru.Notification.Guid alertId, [StringValue(), WideCharAttribute(true)] string user);

        [FromIdlNameAttribute("CancelAlertReview")]
        bool CancelAlertReview(garvito.ru.Notification.Guid alertId, [StringValue(), WideCharAttribute(true)] string user, out garvito.ru.ORM.AlertFull alert);

        [FromIdlNameAttribute("ReviewAlert")]
        bool ReviewAlert(garvito.ru.Notification.Guid aid, [WideCharAttribute(true), StringValue()] string user, garvito.ru.ORM.AlertSeverity severity, garvito.ru.ORM.JsonEvent comment, out garvito.ru.ORM.AlertFull alert);

        /// <summary>
        /// Takes narrow strings, unlike the wide user strings of the review calls, and returns
        /// nothing.
        /// </summary>
        [FromIdlNameAttribute("PingAlert")]
        void PingAlert([StringValue(), WideCharAttribute(false)] string archive, [WideCharAttribute(false), StringValue()] string client);
    }
}
