/*
 * Maps IDL enums and recognition-list interfaces into .NET types for IIOP.NET. The enums carry
 * codes for event types, initiators, rule actions, zone alert states, data kinds and list kinds.
 * Every enum numbers its own members from 0 without gaps, and five of them then add alias names
 * that reuse those values, so aliases never add new codes to the wire. Three interfaces reach the
 * recognition lists: RealtimeRecognizerConfiguration inserts, changes and removes one list or item
 * per call, RealtimeRecognizer changes them in batches, and RealtimeRecognizerExternal fetches a
 * listed face image by a string id.
 */
using System;
using System.Collections.Generic;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
using Ch.Elca.Iiop;
using omg.org.CORBA;
using garvito.ru.Notification;
namespace garvito.ru.ORM {
/// <summary>
/// IdlEnum makes IIOP.NET marshal the value as an IDL enum, which travels as its ordinal, so
/// reordering or renumbering members breaks agreement with the IDL. default(InitiatorType) is
/// RI_User.
/// </summary>
[Serializable]
[IdlEnum]
[RepositoryID("IDL:garvito.ru/ORM/InitiatorType:1.0")]
public enum InitiatorType {
    RI_User = 0,
    RI_Macro = 1,
}

/// <summary>
/// Because aliases share values, Enum.ToString on a shared value may return any of its names, and
/// Enum.GetNames lists the aliases too; compare values, not name strings.
/// </summary>
[Serializable]
[IdlEnum]
[RepositoryID("IDL:garvito.ru/ORM/JsonEventType:1.0")]
public enum JsonEventType {
    /// <summary>
    /// JE_Device is 0, which is also default(JsonEventType) and the value of JET_UNKNOWN and
    /// CASE_Unknown, so a zero cannot tell a device event from an unknown type.
    /// </summary>
    JE_Device = 0,
    JE_Detector = 1,
    JE_Macro = 2,
    JE_StateControl = 3,
    JE_Notification = 4,
    JE_Ptz = 5,
    JE_Alert = 6,
    JE_AlertState = 7,
    JE_Comment = 8,
    JE_StorageVolumeHealth = 9,
    JE_Integrity = 10,
    JE_TextEvent = 11,
    JE_Internal = 12,
    JE_LoosingVmdaData = 13,
    JE_System = 14,
    JE_StorageRecordState = 15,
    JE_Audit = 16,
    JE_Mask = 17,
    JE_Transfer = 18,
    JE_ZoneState = 19,
    JE_Statistics = 20,
    JE_DeviceNodeOperation = 21,
    /// <summary>
    /// JE_Image (22) is the last distinct code; a new IDL member belongs here as 23, before the
    /// aliases.
    /// </summary>
    JE_Image = 22,
    // Names 044's core uses (EventReceiver, Alert, Zone, Host, ReadAlertsConverter, EventTypes, main), by
    // the event each reads or writes: an archive's record state (ConnectState), endpoint statistics, a
    // device's state, a GPIO unit's state, the internal events (counters, replication, joystick); an
    // alert's unset state type and an empty review event take the first value.
    ConnectState = JE_StorageRecordState,
    ESTESystemEndpointStatistics = JE_Statistics,
    VolumeHealthChanged = JE_StorageVolumeHealth,
    IpDeviceState = JE_Device,
    GPIoUnitState = JE_StateControl,
    /// <summary>
    /// DetectorEvent, JE_DETECTOR and JET_DETECTOR all equal 1, so a switch may list only one of
    /// them, because duplicate case values do not compile.
    /// </summary>
    DetectorEvent = JE_Detector,
    JE_DETECTOR = JE_Detector,
    JET_DETECTOR = JE_Detector,
    MaskedEvent = JE_Mask,
    ZoneState = JE_ZoneState,
    /// <summary>
    /// ObjectCounterEvent has no code of its own: it is JE_Internal, 12.
    /// </summary>
    ObjectCounterEvent = JE_Internal,
    SystemEvent = JE_System,
    DeviceNodeOperation = JE_DeviceNodeOperation,
    Alert = JE_Alert,
    JET_ALERT = JE_Alert,
    /// <summary>
    /// This member is event code 7 (JE_AlertState) and is unrelated to the ZoneAlertState enum
    /// below, whose values are alert states.
    /// </summary>
    ZoneAlertState = JE_AlertState,
    JET_ALERT_STATE = JE_AlertState,
    Macro = JE_Macro,
    JET_MACRO = JE_Macro,
    Audit = JE_Audit,
    Comment = JE_Comment,
    JET_USER_COMMENT = JE_Comment,
    /// <summary>
    /// CASE_ReviewByUser is 8, like Comment, so a review event and a user comment carry the same
    /// code.
    /// </summary>
    CASE_ReviewByUser = JE_Comment,
    NOTIFICATION = JE_Notification,
    JET_UNKNOWN = JE_Device,
    CASE_Unknown = JE_Device,
}

[Serializable]
[IdlEnum]
[RepositoryID("IDL:garvito.ru/ORM/MacroInitiatorType:1.0")]
public enum MacroInitiatorType {
    MIT_DetectorEvent = 0,
    MIT_TimezoneEvent = 1,
    MIT_Alert = 2,
    MIT_IpDeviceStateEvent = 3,
    MIT_WriteArchiveEvent = 4,
    MIT_RelayEvent = 5,
    MIT_PtzEvent = 6,
    MIT_AuditEvent = 7,
    MIT_VolumeHealthEvent = 8,
    MIT_Manual = 9,
    MIT_Timeout = 10,
    MIT_Auto = 11,
    MIT_KeepaliveInterrupt = 12,
    MIT_TextEvent = 13,
    MIT_HostStatus = 14,
    MIT_ArmStateEvent = 15,
    MIT_FaceDetectedEvent = 16,
    MIT_PlateDetectedEvent = 17,
    MIT_StatisticsEvent = 18,
    MIT_DetectorInstability = 19,
    MIT_Keepalive = 20,
    MIT_Macro = 21,
    /// <summary>
    /// MIT_Unknown is 22, but default(MacroInitiatorType) is MIT_DetectorEvent (0), so an unset
    /// value reads as a detector event rather than as unknown.
    /// </summary>
    MIT_Unknown = 22,
    /// <summary>
    /// MIT_Timeout, MIT_KeepaliveInterrupt, MIT_DetectorInstability, MIT_Keepalive, MIT_Macro and
    /// MIT_Unknown have no alias, so code written only with alias names cannot produce them.
    /// </summary>
    MOTION = MIT_DetectorEvent,
    TIMEZONE_EXPIRE = MIT_TimezoneEvent,
    ALERT = MIT_Alert,
    DEVICE_STATE = MIT_IpDeviceStateEvent,
    RECORD = MIT_WriteArchiveEvent,
    RELAY = MIT_RelayEvent,
    PTZ_STATE = MIT_PtzEvent,
    AUDIT = MIT_AuditEvent,
    VOLUME_STATE = MIT_VolumeHealthEvent,
    TEXT_EVENT = MIT_TextEvent,
    SERVER_STATE = MIT_HostStatus,
    ARM_STATE = MIT_ArmStateEvent,
    FACE = MIT_FaceDetectedEvent,
    PLATE = MIT_PlateDetectedEvent,
    STATISTICS = MIT_StatisticsEvent,
    // 044 Alert: a macro started by a detector event, by a user's (manual) rule, by the system (auto).
    mitUserDetector = MIT_DetectorEvent,
    mitUserRule = MIT_Manual,
    /// <summary>
    /// mitUserRule is 9 and mitSystemRule is 11; neither value has an upper-case alias.
    /// </summary>
    mitSystemRule = MIT_Auto
}

/// <summary>
/// Each change call carries one list or item. GetLists, GetItems and GetLinks take no arguments and
/// return whole unbounded sequences, while GetData takes limit and offset.
/// </summary>
[InterfaceType(IdlTypeInterface.ConcreteInterface)]
[RepositoryID("IDL:garvito.ru/ORM/RealtimeRecognizerConfiguration:1.0")]
public interface RealtimeRecognizerConfiguration : IIdlEntity {

    [FromIdlName("InsertList")]
    void InsertList(garvito.ru.RealtimeRecognition.List list);
    
    /// <summary>
    /// The link changes travel as two unbounded Guid sequences beside the list, not inside it.
    /// </summary>
    [FromIdlName("ChangeList")]
    void ChangeList(garvito.ru.RealtimeRecognition.List list,[IdlSequence(0)]garvito.ru.Notification.Guid[] linksAdded,[IdlSequence(0)]garvito.ru.Notification.Guid[] linksRemoved);
    
    [FromIdlName("RemoveList")]
    void RemoveList(garvito.ru.Notification.Guid listId);
    
    [FromIdlName("InsertItem")]
    void InsertItem(garvito.ru.RealtimeRecognition.Item item);
    
    [FromIdlName("ChangeItem")]
    void ChangeItem(garvito.ru.RealtimeRecognition.Item item);
    
    [FromIdlName("RemoveItem")]
    void RemoveItem(garvito.ru.Notification.Guid itemId);
    
    /// <summary>
    /// identifyYourself is a narrow IDL string (WideChar false), as in RealtimeRecognizer.Clear.
    /// </summary>
    [FromIdlName("Clear")]
    void Clear([WideChar(false)][StringValue]System.String identifyYourself);
    
    [FromIdlName("GetLists")]
    [return : IdlSequence(0)]
    garvito.ru.RealtimeRecognition.List[] GetLists();
    
    [FromIdlName("GetItems")]
    [return : IdlSequence(0)]
    garvito.ru.RealtimeRecognition.Item[] GetItems();
    
    [FromIdlName("GetLinks")]
    [return : IdlSequence(0)]
    global::garvito.ru.ORM.Link[] GetLinks();
    
    /// <summary>
    /// The array comes back through an IDL out parameter, so the caller passes no array in and
    /// receives one alongside the bool return.
    /// </summary>
    [FromIdlName("GetData")]
    System.Boolean GetData([IdlSequence(0)]out global::garvito.ru.ORM.Data[] result,System.Int32 limit,System.Int32 offset);
    
    /// <summary>
    /// Ids are narrow strings here, not Notification Guids as in RemoveList and RemoveItem.
    /// </summary>
    [FromIdlName("GetDataByIds")]
    [return : IdlSequence(0)]
    global::garvito.ru.ORM.Data[] GetDataByIds([IdlSequence(0)][WideChar(false)][StringValue]System.String[] dataIds);
    
    /// <summary>
    /// Same signature as RealtimeRecognizer.GetListedFaceImage: two Guids go in, and the image
    /// comes out as an unbounded byte sequence.
    /// </summary>
    [FromIdlName("GetListedFaceImage")]
    [return : IdlSequence(0)]
    System.Byte[] GetListedFaceImage(garvito.ru.Notification.Guid listId,garvito.ru.Notification.Guid faceId);
}

[InterfaceType(IdlTypeInterface.ConcreteInterface)]
[RepositoryID("IDL:garvito.ru/ORM/RealtimeRecognizerExternal:1.0")]
public interface RealtimeRecognizerExternal : IIdlEntity {

    /// <summary>
    /// Unlike the Guid-based GetListedFaceImage of the other two interfaces, faceId is a narrow
    /// string. EmptyResult is also declared, so IIOP.NET can raise it in the caller as a .NET
    /// exception instead of returning bytes.
    /// </summary>
    [FromIdlName("GetListedFaceImage")]
    [ThrowsIdlException(typeof(global::garvito.ru.ORM.EmptyResult))]
    [return : IdlSequence(0)]
    System.Byte[] GetListedFaceImage(garvito.ru.Notification.Guid listId,[WideChar(false)][StringValue]System.String faceId);
}

/// <summary>
/// Every RAT_ member except RAT_WebQueryAction, RAT_PushEvent and RAT_Counter has both a short
/// alias and an ACTION_ alias; those three have only the ACTION_ one.
/// </summary>
[Serializable]
[IdlEnum]
[RepositoryID("IDL:garvito.ru/ORM/RuleActionType:1.0")]
public enum RuleActionType {
    RAT_WriteArchive = 0,
    RAT_RaiseAlert = 1,
    RAT_SwitchRelay = 2,
    RAT_GotoPreset = 3,
    RAT_VoiceNotification = 4,
    RAT_EmailNotification = 5,
    RAT_SmsNotification = 6,
    RAT_GUI = 7,
    RAT_ArmState = 8,
    RAT_MMExport = 9,
    RAT_SinkAudioNotification = 10,
    RAT_GroupAction = 11,
    RAT_SpecialAction = 12,
    RAT_Replication = 13,
    RAT_ServiceState = 14,
    RAT_ConfigureAction = 15,
    RAT_InvokeMacroAction = 16,
    RAT_WebQueryAction = 17,
    RAT_CloseAlert = 18,
    RAT_PushEvent = 19,
    RAT_AcfaPerform = 20,
    RAT_Counter = 21,
    RecordMultimedia = RAT_WriteArchive,
    ACTION_RECORD_MMS = RAT_WriteArchive,
    GenerateAlert = RAT_RaiseAlert,
    ACTION_GENERATE_ALERT = RAT_RaiseAlert,
    SwitchRelay = RAT_SwitchRelay,
    ACTION_SWITCH_RELAY = RAT_SwitchRelay,
    GotoPTZPreset = RAT_GotoPreset,
    ACTION_GOTO_PTZ_PRESET = RAT_GotoPreset,
    AudioNotification = RAT_VoiceNotification,
    ACTION_RING_TO_ADMIN = RAT_VoiceNotification,
    SendEmail = RAT_EmailNotification,
    ACTION_SEND_EMAIL = RAT_EmailNotification,
    SendSMS = RAT_SmsNotification,
    ACTION_SEND_SMS = RAT_SmsNotification,
    Gui = RAT_GUI,
    ACTION_SHOW_MMS_IMAGE = RAT_GUI,
    ArmState = RAT_ArmState,
    ACTION_CHANGE_ARM_STATE = RAT_ArmState,
    MMExport = RAT_MMExport,
    ACTION_MM_EXPORTER = RAT_MMExport,
    SinkAudioNotification = RAT_SinkAudioNotification,
    ACTION_RING_DEVICE = RAT_SinkAudioNotification,
    Group = RAT_GroupAction,
    ACTION_CONDITION = RAT_GroupAction,
    Server = RAT_SpecialAction,
    ACTION_SERVER = RAT_SpecialAction,
    Replication = RAT_Replication,
    ACTION_REPLICATION = RAT_Replication,
    ServiceState = RAT_ServiceState,
    ACTION_CHANGE_SYSTEM_ELEMENT_STATUS = RAT_ServiceState,
    ConfigurableField = RAT_ConfigureAction,
    ACTION_CONFIGURE = RAT_ConfigureAction,
    InvokeMacro = RAT_InvokeMacroAction,
    ACTION_INVOKE_MACRO = RAT_InvokeMacroAction,
    ACTION_WEB_QUERY = RAT_WebQueryAction,
    CloseAlert = RAT_CloseAlert,
    ACTION_CLOSE_ALERT = RAT_CloseAlert,
    ACTION_PUSH_EVENT = RAT_PushEvent,
    AcfaPerform = RAT_AcfaPerform,
    ACTION_ACFA_PERFORM = RAT_AcfaPerform,
    ACTION_COUNTER = RAT_Counter
}

/// <summary>
/// default(ZoneAlertState) is ZAS_None (0), which no alias names. Three aliases equal 1 and three
/// equal 3, so any of them compares equal to its ZAS_ member.
/// </summary>
[Serializable]
[IdlEnum]
[RepositoryID("IDL:garvito.ru/ORM/ZoneAlertState:1.0")]
public enum ZoneAlertState {
    ZAS_None = 0,
    ZAS_WantReaction = 1,
    ZAS_WantProcessing = 2,
    ZAS_Closed = 3,
    // Names 044 uses: an alert is raised (notified, opened, started) and waits for a reaction, it is
    // being processed (ongoing), it is closed (reacted to, stopped).
    ZAS_NOTIFIED = ZAS_WantReaction,
    zasOpened = ZAS_WantReaction,
    ZAS_START = ZAS_WantReaction,
    ZAS_ONGOING = ZAS_WantProcessing,
    ZAS_REACTED = ZAS_Closed,
    zasClosed = ZAS_Closed,
    ZAS_STOP = ZAS_Closed,
}
}
namespace garvito.ru.RealtimeRecognition {


/// <summary>
/// No aliases; default(DataType) is DT_ImageFace.
/// </summary>
[Serializable]
[IdlEnum]
[RepositoryID("IDL:garvito.ru/RealtimeRecognition/DataType:1.0")]
public enum DataType {
    DT_ImageFace = 0,
    DT_ImageSeqFood = 1,
    DT_Plate = 2,
}

/// <summary>
/// ELT_Any is 0 and the default. ListedFaces and ListedPlates equal ELT_Face and ELT_LPR, and
/// ELT_Food has no alias.
/// </summary>
[Serializable]
[IdlEnum]
[RepositoryID("IDL:garvito.ru/RealtimeRecognition/ListType:1.0")]
public enum ListType {
    ELT_Any = 0,
    ELT_Face = 1,
    ELT_LPR = 2,
    ELT_Food = 3,
    // Names 044 RealtimeRecognizer uses for the lists of faces and of plates.
    ListedFaces = ELT_Face,
    ListedPlates = ELT_LPR,
}

/// <summary>
/// ChangeLists and ChangeItems carry added and changed objects whole and removed ones as Guids in
/// one call, and they return a result struct rather than void.
/// </summary>
[InterfaceType(IdlTypeInterface.ConcreteInterface)]
[RepositoryID("IDL:garvito.ru/RealtimeRecognition/RealtimeRecognizer:1.0")]
public interface RealtimeRecognizer : IIdlEntity {

    [FromIdlName("ChangeLists")]
    global::garvito.ru.RealtimeRecognition.ChangeListResult ChangeLists([IdlSequence(0)]global::garvito.ru.RealtimeRecognition.List[] added,[IdlSequence(0)]global::garvito.ru.RealtimeRecognition.List[] changed,
                                                                       [IdlSequence(0)]garvito.ru.Notification.Guid[] removed);
    
    [FromIdlName("ChangeItems")]
    global::garvito.ru.RealtimeRecognition.ChangeItemResult ChangeItems([IdlSequence(0)]global::garvito.ru.RealtimeRecognition.Item[] added,[IdlSequence(0)]global::garvito.ru.RealtimeRecognition.Item[] changed,
                                                                       [IdlSequence(0)]garvito.ru.Notification.Guid[] removed);
    
    /// <summary>
    /// Filters by ListType and an unbounded Guid sequence.
    /// </summary>
    [FromIdlName("GetLists")]
    [return : IdlSequence(0)]
    global::garvito.ru.RealtimeRecognition.List[] GetLists(global::garvito.ru.RealtimeRecognition.ListType type,[IdlSequence(0)]garvito.ru.Notification.Guid[] ids);
    
    /// <summary>
    /// Items are requested by RequiredItem structs rather than by bare Guids.
    /// </summary>
    [FromIdlName("GetItems")]
    [return : IdlSequence(0)]
    global::garvito.ru.RealtimeRecognition.Item[] GetItems([IdlSequence(0)]global::garvito.ru.RealtimeRecognition.RequiredItem[] ItemIds,System.Boolean loadImages,System.Boolean loadVectors);
    
    [FromIdlName("Clear")]
    void Clear([WideChar(false)][StringValue]System.String identifyYourself);

    // 044 RealtimeRecognizer: items filtered by text, at most limit of them, and a listed face's image.
    [FromIdlName("GetItemsEx")]
    [return : IdlSequence(0)]
    global::garvito.ru.RealtimeRecognition.Item[] GetItemsEx([IdlSequence(0)]global::garvito.ru.RealtimeRecognition.RequiredItem[] ItemIds,System.Boolean loadImages,System.Boolean loadVectors,[WideChar(true)][StringValue]System.String filter,System.Int32 limit);

    [FromIdlName("GetListedFaceImage")]
    [return : IdlSequence(0)]
    System.Byte[] GetListedFaceImage(garvito.ru.Notification.Guid listId,garvito.ru.Notification.Guid faceId);
}
}
