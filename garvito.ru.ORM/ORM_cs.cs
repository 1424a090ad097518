/*
 * Defines the data types exchanged over CORBA/IIOP by the ORM and NVRBL modules. They are plain
 * structs whose fields are marshaled in the order set by ExplicitSerializationOrderNr, enums sent
 * by ordinal, constant holders for bit-flag values, and two discriminated unions. Each union,
 * RemoteInitiator and DataValue, keeps an initialized flag, a discriminator and one field per
 * branch. A setter writes the branch and its discriminator together, and a getter throws
 * BAD_OPERATION unless the union is initialized and on the matching branch. Both unions also
 * implement ISerializable, writing and reading only the active branch under fixed key names. Guid
 * and DateTime here are the Notification types brought in by alias, not the System ones.
 */
using omg.org.CORBA;
using Ch.Elca.Iiop.Idl;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using garvito.ru.Notification;
using garvito.ru.RealtimeRecognition;
using Guid = garvito.ru.Notification.Guid;
using DateTime = garvito.ru.Notification.DateTime;

namespace garvito.ru.ORM
{
    /// <summary>
    /// Wire order comes from the order numbers, not from where a field sits in the source. Changing
    /// a number, or inserting a field, changes the layout that both ends must agree on, as does
    /// changing the RepositoryID string. ObjectId and Camera go out as narrow strings (WideChar
    /// false), unlike the wide strings in SimilarObject and the unions.
    /// </summary>
    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlStruct] [RepositoryID("IDL:garvito.ru/ORM/ServiceLifeEvent:1.0")] [ExplicitSerializationOrdered]
    public struct ServiceLifeEvent :  IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public Guid Id;
        [ExplicitSerializationOrderNr(1)]
        public DateTime Timestamp;
        [ExplicitSerializationOrderNr(2)][StringValue][WideChar(false)]
        public string ObjectId;
        [StringValue][WideChar(false)][ExplicitSerializationOrderNr(3)]
        public string Camera;
        [ExplicitSerializationOrderNr(4)]
        public bool State;
        public ServiceLifeEvent(Guid Id, DateTime Timestamp, string ObjectId, string Camera, bool State)
        {
            this.Id = Id;
            this.Timestamp = Timestamp;
            this.ObjectId = ObjectId;
            this.Camera = Camera;
            this.State = State;
        } 

    }

    /// <summary>
    /// PortionSize, Position and SizeEstimate are plain 32-bit ints with no range checks in this
    /// struct, so any value, negatives included, is marshaled unchanged.
    /// </summary>
    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlStruct] [RepositoryID("IDL:garvito.ru/ORM/JE_QuerySession:1.0")] [ExplicitSerializationOrdered]
    public struct JE_QuerySession :  IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public Guid Id;
        [ExplicitSerializationOrderNr(1)]
        public bool More;
        [ExplicitSerializationOrderNr(2)]
        public bool ResultIsReady;
        [ExplicitSerializationOrderNr(3)]
        public int PortionSize;
        [ExplicitSerializationOrderNr(4)]
        public int Position;
        [ExplicitSerializationOrderNr(5)]
        public int SizeEstimate;
        public JE_QuerySession(Guid Id, bool More, bool ResultIsReady, int PortionSize, int Position, int SizeEstimate)
        {
            this.Id = Id;
            this.More = More;
            this.ResultIsReady = ResultIsReady;
            this.PortionSize = PortionSize;
            this.Position = Position;
            this.SizeEstimate = SizeEstimate;
        } 

    }

    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlStruct] [RepositoryID("IDL:garvito.ru/ORM/ObjectVector:1.0")] [ExplicitSerializationOrdered]
    public struct ObjectVector :  IIdlEntity
    {
        /// <summary>
        /// The byte array is marshaled as an IDL sequence, ahead of Type, Subtype and Version as
        /// the order numbers require.
        /// </summary>
        [IdlSequence(0)][ExplicitSerializationOrderNr(0)]
        public byte[] VectorData;
        [ExplicitSerializationOrderNr(1)]
        public int Type;
        [StringValue][WideChar(false)][ExplicitSerializationOrderNr(2)]
        public string Subtype;
        [ExplicitSerializationOrderNr(3)]
        public int Version;
        public ObjectVector(byte[] VectorData, int Type, string Subtype, int Version)
        {
            this.VectorData = VectorData;
            this.Type = Type;
            this.Subtype = Subtype;
            this.Version = Version;
        } 

    }

    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlStruct] [RepositoryID("IDL:garvito.ru/ORM/SimilarObject:1.0")] [ExplicitSerializationOrdered]
    public struct SimilarObject :  IIdlEntity
    {
        /// <summary>
        /// This is the one struct field here marked WideChar(true), so it travels as a wide string
        /// while the other struct strings are narrow.
        /// </summary>
        [StringValue][WideChar(true)][ExplicitSerializationOrderNr(0)]
        public string _event;
        [ExplicitSerializationOrderNr(1)]
        public float Score;
        public SimilarObject(string _event, float Score)
        {
            this._event = _event;
            this.Score = Score;
        } 

    }

    /// <summary>
    /// Carries five JsonEvent values, marshaled in the fixed order Alert, State, UserComment,
    /// Macro, Detector.
    /// </summary>
    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlStruct] [RepositoryID("IDL:garvito.ru/ORM/AlertFull:1.0")] [ExplicitSerializationOrdered]
    public struct AlertFull :  IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public JsonEvent Alert;
        [ExplicitSerializationOrderNr(1)]
        public JsonEvent State;
        [ExplicitSerializationOrderNr(2)]
        public JsonEvent UserComment;
        [ExplicitSerializationOrderNr(3)]
        public JsonEvent Macro;
        [ExplicitSerializationOrderNr(4)]
        public JsonEvent Detector;
        public AlertFull(JsonEvent Alert, JsonEvent State, JsonEvent UserComment, JsonEvent Macro, JsonEvent Detector)
        {
            this.Alert = Alert;
            this.State = State;
            this.UserComment = UserComment;
            this.Macro = Macro;
            this.Detector = Detector;
        } 

    }

    /// <summary>
    /// Each AR_ class holds a single power of two (1, 2, 4, 8, 16, 32) behind a private
    /// constructor, so it serves only as a named constant. Distinct bits let several be OR'd into
    /// one int and tested with (mask &amp; ConstVal) != 0. For example, AR_ZoneArmed | AR_UserAlert
    /// | AR_MacroAlert = 1 + 4 + 16 = 21.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/ORM/AR_ZoneArmed:1.0")]
    public sealed class AR_ZoneArmed :  IIdlEntity
    { public const int ConstVal = 1; private AR_ZoneArmed() {}}

    [RepositoryID("IDL:garvito.ru/ORM/AR_ZoneDisarmed:1.0")]
    public sealed class AR_ZoneDisarmed :  IIdlEntity
    { public const int ConstVal = 2; private AR_ZoneDisarmed() {}}

    [RepositoryID("IDL:garvito.ru/ORM/AR_UserAlert:1.0")]
    public sealed class AR_UserAlert :  IIdlEntity
    { public const int ConstVal = 4; private AR_UserAlert() {}}

    [RepositoryID("IDL:garvito.ru/ORM/AR_RuleAlert:1.0")]
    public sealed class AR_RuleAlert :  IIdlEntity
    { public const int ConstVal = 8; private AR_RuleAlert() {}}

    [RepositoryID("IDL:garvito.ru/ORM/AR_MacroAlert:1.0")]
    public sealed class AR_MacroAlert :  IIdlEntity
    { public const int ConstVal = 16; private AR_MacroAlert() {}}

    /// <summary>
    /// 32 is the highest bit in use among these flags, so a mask of all six is 63.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/ORM/AR_AlertLockState:1.0")]
    public sealed class AR_AlertLockState :  IIdlEntity
    { public const int ConstVal = 32; private AR_AlertLockState() {}}

    /// <summary>
    /// As an IdlEnum the value goes on the wire by ordinal: EJEI_ReplicationState 0 up to
    /// EJEI_Bookmark 4. The aliases below reuse those ordinals and add none. Because several names
    /// share a value, Enum.ToString may return any one of them, so compare values, not names.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/ORM/EJEInternalType:1.0")][IdlEnum]
    [Serializable]
    public enum EJEInternalType { EJEI_ReplicationState, EJEI_ZoneState, EJEI_ReplicationProgress, EJEI_JoystickState, EJEI_Bookmark,
        // Names 044 EventReceiver switches on; a counter's change has no value of its own and takes the
        // bookmark's, the one that no caller reads.
        ReplicationStateChanged = EJEI_ReplicationState, ReplicationStateProgress = EJEI_ReplicationProgress,
        JoysticWebapi = EJEI_JoystickState, ObjectCounterChange = EJEI_Bookmark }

    /// <summary>
    /// Ordinals run from SET_GENERIC_USB_DEVICE_ADD 0 to SET_GSM_SERIAL_PORT 10, so
    /// SERIAL_PORT_EVENT and DevicesFound are both 9. Inserting a member before the end shifts
    /// every later ordinal and so its meaning on the wire.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/ORM/ESystemEventType:1.0")][IdlEnum]
    [Serializable]
    public enum ESystemEventType { SET_GENERIC_USB_DEVICE_ADD, SET_GENERIC_USB_DEVICE_REM, SET_VOLUME_ADD, SET_VOLUME_REM, SET_HID_ADD, SET_HID_REM, SET_POWER_ON, SET_POWER_BATTERY, SET_POWER_UPS, SET_SERIAL_PORT, SET_GSM_SERIAL_PORT,
        // Names 044 Host and EventReceiver use: serial ports and GSM modems found, a device switched on or
        // off, and the power events (on battery the system nears collapse, the UPS closes it down, power
        // back restarts it).
        SERIAL_PORT_EVENT = SET_SERIAL_PORT, DevicesFound = SET_SERIAL_PORT,
        MODEM_PORT_EVENT = SET_GSM_SERIAL_PORT, ModemFound = SET_GSM_SERIAL_PORT,
        /// <summary>
        /// ON_EVENT is 0, which is also default(ESystemEventType), so an unset field of this type
        /// reads as ON_EVENT.
        /// </summary>
        ON_EVENT = SET_GENERIC_USB_DEVICE_ADD, OFF_EVENT = SET_GENERIC_USB_DEVICE_REM,
        NEARING_COLLAPSE_EVENT = SET_POWER_BATTERY, CLOSING_SYSTEM_EVENT = SET_POWER_UPS, RESTART_SYSTEM_EVENT = SET_POWER_ON }

    /// <summary>
    /// C_PNG is ordinal 0 and C_JPEG is 1; only the ordinal is marshaled.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/ORM/Codec:1.0")][IdlEnum]
    [Serializable]
    public enum Codec { C_PNG, C_JPEG }

    [RepositoryID("IDL:garvito.ru/ORM/ETextEventType:1.0")][IdlEnum]
    [Serializable]
    public enum ETextEventType { TET_SingleTuple, TET_FullTuple }

    /// <summary>
    /// ASVR_Warning is 3 and ASVR_Alarm 4 because the reserved member keeps slot 2. Unclassified is
    /// 0, the default, so an unset severity reads as Null/asNone.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/ORM/AlertSeverity:1.0")][IdlEnum]
    [Serializable]
    public enum AlertSeverity { ASVR_Unclassified, ASVR_False, ASVR_RESERVED_UNUSED, ASVR_Warning, ASVR_Alarm,
        // Names 044 Zone and Alert use: not classified, a false alarm, a suspicion (warning), a confirmed
        // (critical) alarm; a "problem" has no value of its own and takes the unused one.
        Null = ASVR_Unclassified, asNone = ASVR_Unclassified, False = ASVR_False,
        Suspected = ASVR_Warning, asWarning = ASVR_Warning, Confirmed = ASVR_Alarm, asCritical = ASVR_Alarm,
        asProblem = ASVR_RESERVED_UNUSED }

    /// <summary>
    /// Selects the DataValue branch: DT_ImageFace (0) and DT_ImageFood (1) both carry an image,
    /// while DT_Plate (2) carries a wide string.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/ORM/DataType:1.0")][IdlEnum]
    [Serializable]
    public enum DataType { DT_ImageFace, DT_ImageFood, DT_Plate }

    /// <summary>
    /// Four phases with ordinals 0 to 3, Started through Failed, sent by ordinal.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/ORM/ActionExecutionPhase:1.0")][IdlEnum]
    [Serializable]
    public enum ActionExecutionPhase { AEP_Started, AEP_Completed, AEP_Interrupted, AEP_Failed }

    /// <summary>
    /// A union holding either a user name (RI_User) or a macro event (RI_Macro). A default struct
    /// has m_initalized false, so every getter throws until a setter or SetDefault has run.
    /// </summary>
    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlUnion] [RepositoryID("IDL:garvito.ru/ORM/RemoteInitiator:1.0")]
    public struct RemoteInitiator : IIdlEntity, System.Runtime.Serialization.ISerializable
    {
        private bool m_initalized;
        private InitiatorType m_discriminator;
        [StringValue][WideChar(true)]
        private string m_UserName;
        private JsonEvent m_MacroEvent;
        public bool IsInitalized { get { return m_initalized; } }

        /// <summary>
        /// GetFieldForDiscriminator looks up the branch fields through this type by name.
        /// </summary>
        public static Type s_type = typeof (RemoteInitiator);

        public InitiatorType Discriminator { get { return m_discriminator; } }

        /* return array with list of discriminant value that are covered byexplicit union-members */
        private static object[] GetCoveredDiscrValues()
        {
            // Lists the discriminators that own a member of their own; SetDefault rejects exactly
            // these two.
            object[] result = new object[2];
            result[0] = InitiatorType.RI_User;
            result[1] = InitiatorType.RI_Macro;
            return result;
        }

        [return: StringValue][return: WideChar(true)]
        public string GetUserName()
        {
            bool tempBool1 = true;
            // The initialized flag is checked before the discriminator, so an untouched struct
            // fails here whatever its discriminator field holds.
            if (m_initalized != tempBool1) { throw new omg.org.CORBA.BAD_OPERATION(34, CompletionStatus.Completed_MayBe); }
            if (m_discriminator != InitiatorType.RI_User) { throw new omg.org.CORBA.BAD_OPERATION(34, CompletionStatus.Completed_MayBe); }
            return m_UserName;
        }

        public void SetUserName( [StringValue][WideChar(true)] string val)
        {
            // Flag, value and discriminator are set together. The field of a previously active
            // branch is not cleared, but only the active branch is serialized or readable.
            m_initalized = true;
            m_UserName = val;
            m_discriminator = InitiatorType.RI_User;
        }

        public JsonEvent GetMacroEvent()
        {
            bool tempBool1 = true;
            if (m_initalized != tempBool1) { throw new omg.org.CORBA.BAD_OPERATION(34, CompletionStatus.Completed_MayBe); }
            if (m_discriminator != InitiatorType.RI_Macro) { throw new omg.org.CORBA.BAD_OPERATION(34, CompletionStatus.Completed_MayBe); }
            return m_MacroEvent;
        }

        public void SetMacroEvent( JsonEvent val)
        {
            m_initalized = true;
            m_MacroEvent = val;
            m_discriminator = InitiatorType.RI_Macro;
        }

        public void SetDefault( InitiatorType discrVal)
        {
            // Used for a discriminator that has no member of its own; no value field is written.
            // RI_User and RI_Macro are refused with BAD_PARAM because they must go through their
            // own setters.
            m_initalized = true;
            m_discriminator = discrVal;
            if ((m_discriminator == InitiatorType.RI_User) || (m_discriminator == InitiatorType.RI_Macro)) {throw new omg.org.CORBA.BAD_PARAM(34, CompletionStatus.Completed_MayBe);}
        }

        private static FieldInfo GetFieldForDiscriminator( InitiatorType discrVal)
        {
            FieldInfo resultField;
            switch (discrVal)
            {
                case InitiatorType.RI_User:
                    // Fields are found by their name as a string, so renaming m_UserName or
                    // m_MacroEvent makes GetField return null for that branch without a compile
                    // error.
                    resultField = s_type.GetField("m_UserName", BindingFlags.Instance | BindingFlags.NonPublic);
                    break;
                case InitiatorType.RI_Macro:
                    resultField = s_type.GetField("m_MacroEvent", BindingFlags.Instance | BindingFlags.NonPublic);
                    break;
                default:
                    resultField = null;
                    break;
            }
            return resultField;
        }
            /// <summary>
            /// Returns null because no default branch carries data.
            /// </summary>
            private static FieldInfo GetDefaultField()
        {
            return null;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The flag is always written, while the discriminator and branch value are written
            // only when initialized. A discriminator without a member adds just the discriminator.
            // For example, after SetUserName("x") the keys are m_initalized=true,
            // m_discriminator=RI_User and m_UserName="x".
            info.AddValue("m_initalized", m_initalized, typeof(bool));
            if ( m_initalized) {
                info.AddValue("m_discriminator", m_discriminator, typeof(InitiatorType));
                switch (m_discriminator)
                {
                    case InitiatorType.RI_User:
                        info.AddValue("m_UserName", m_UserName, typeof(string));
                        break;
                    case InitiatorType.RI_Macro:
                        info.AddValue("m_MacroEvent", m_MacroEvent, typeof(JsonEvent));
                        break;
                    default:
                        break;
                }
            }
        }

        // constructor for deserialization.
        private RemoteInitiator(SerializationInfo info, StreamingContext context) : this()
        {
            // The call to this() zeroes every field first, so fields absent from the stream keep
            // their defaults and the struct is fully assigned. The key names and types must match
            // GetObjectData exactly, since SerializationInfo.GetValue throws
            // SerializationException for a missing key.
            m_initalized = (bool) info.GetValue("m_initalized", typeof(bool));
            if (m_initalized) {
                m_discriminator = (InitiatorType) info.GetValue("m_discriminator", typeof(InitiatorType));
                switch (m_discriminator)
                {
                    case InitiatorType.RI_User:
                        m_UserName = (string) info.GetValue("m_UserName", typeof(string));
                        break;
                    case InitiatorType.RI_Macro:
                        m_MacroEvent = (JsonEvent) info.GetValue("m_MacroEvent", typeof(JsonEvent));
                        break;
                    default:
                        break;
                }
            }
        }

    }

    /// <summary>
    /// A union whose two image kinds share m_ImageValue, with the discriminator recording which
    /// kind it is. DT_Plate uses m_WStringValue.
    /// </summary>
    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlUnion] [RepositoryID("IDL:garvito.ru/ORM/DataValue:1.0")]
    public struct DataValue : IIdlEntity, System.Runtime.Serialization.ISerializable
    {
        private bool m_initalized;
        private DataType m_discriminator;
        private garvito.ru.RealtimeRecognition.Image m_ImageValue;
        [StringValue][WideChar(true)]
        private string m_WStringValue;
        public bool IsInitalized { get { return m_initalized; } }

        public static Type s_type = typeof (DataValue);

        public DataType Discriminator { get { return m_discriminator; } }

        /* return array with list of discriminant value that are covered byexplicit union-members */
        private static object[] GetCoveredDiscrValues()
        {
            object[] result = new object[3];
            result[0] = DataType.DT_ImageFace;
            result[1] = DataType.DT_ImageFood;
            result[2] = DataType.DT_Plate;
            return result;
        }

        public garvito.ru.RealtimeRecognition.Image GetImageValue()
        {
            bool tempBool1 = true;
            if (m_initalized != tempBool1) { throw new omg.org.CORBA.BAD_OPERATION(34, CompletionStatus.Completed_MayBe); }
            // Either image discriminator is accepted, so the caller reads Discriminator to tell a
            // face image from a food image.
            if ((m_discriminator != DataType.DT_ImageFace) && (m_discriminator != DataType.DT_ImageFood)) { throw new omg.org.CORBA.BAD_OPERATION(34, CompletionStatus.Completed_MayBe); }
            return m_ImageValue;
        }

        /// <summary>
        /// The discriminator is passed in because one field serves two cases. Passing DT_Plate is
        /// refused with BAD_PARAM. Example: after SetImageValue(img, DT_ImageFood), GetImageValue
        /// returns img and GetWStringValue throws BAD_OPERATION.
        /// </summary>
        public void SetImageValue(garvito.ru.RealtimeRecognition.Image val, DataType discrVal)
        {
            m_initalized = true;
            m_ImageValue = val;
            m_discriminator = discrVal;
            if ((m_discriminator != DataType.DT_ImageFace) && (m_discriminator != DataType.DT_ImageFood)) {throw new omg.org.CORBA.BAD_PARAM(34, CompletionStatus.Completed_MayBe);}
        }

        [return: StringValue][return: WideChar(true)]
        public string GetWStringValue()
        {
            bool tempBool1 = true;
            if (m_initalized != tempBool1) { throw new omg.org.CORBA.BAD_OPERATION(34, CompletionStatus.Completed_MayBe); }
            if (m_discriminator != DataType.DT_Plate) { throw new omg.org.CORBA.BAD_OPERATION(34, CompletionStatus.Completed_MayBe); }
            return m_WStringValue;
        }

        public void SetWStringValue( [StringValue][WideChar(true)] string val)
        {
            // Unlike the image setter, this one needs no discriminator because DT_Plate is the
            // only case that carries a string.
            m_initalized = true;
            m_WStringValue = val;
            m_discriminator = DataType.DT_Plate;
        }

        public void SetDefault( DataType discrVal)
        {
            // Accepts only discriminators that have no member of their own and stores no value.
            // Each of the three declared DataType values has a member, so each of them is refused
            // with BAD_PARAM.
            m_initalized = true;
            m_discriminator = discrVal;
            if ((m_discriminator == DataType.DT_ImageFace) || (m_discriminator == DataType.DT_ImageFood) || (m_discriminator == DataType.DT_Plate)) {throw new omg.org.CORBA.BAD_PARAM(34, CompletionStatus.Completed_MayBe);}
        }

        private static FieldInfo GetFieldForDiscriminator( DataType discrVal)
        {
            FieldInfo resultField;
            switch (discrVal)
            {
                // The two image cases fall through to the same field lookup.
                case DataType.DT_ImageFace:
                case DataType.DT_ImageFood:
                    resultField = s_type.GetField("m_ImageValue", BindingFlags.Instance | BindingFlags.NonPublic);
                    break;
                case DataType.DT_Plate:
                    // Looked up by name, so renaming m_WStringValue makes this return null.
                    resultField = s_type.GetField("m_WStringValue", BindingFlags.Instance | BindingFlags.NonPublic);
                    break;
                default:
                    resultField = null;
                    break;
            }
            return resultField;
        }
            private static FieldInfo GetDefaultField()
        {
            return null;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Mirrors the RemoteInitiator layout: the flag first, then the discriminator and the
            // single active branch under its field's name.
            info.AddValue("m_initalized", m_initalized, typeof(bool));
            if ( m_initalized) {
                info.AddValue("m_discriminator", m_discriminator, typeof(DataType));
                switch (m_discriminator)
                {
                    case DataType.DT_ImageFace:
                    case DataType.DT_ImageFood:
                        info.AddValue("m_ImageValue", m_ImageValue, typeof(garvito.ru.RealtimeRecognition.Image));
                        break;
                    case DataType.DT_Plate:
                        info.AddValue("m_WStringValue", m_WStringValue, typeof(string));
                        break;
                    default:
                        break;
                }
            }
        }

        // constructor for deserialization.
        private DataValue(SerializationInfo info, StreamingContext context) : this()
        {
            // This must read the same keys GetObjectData writes. The image cases share one key, so
            // the discriminator alone tells face from food after reading.
            m_initalized = (bool) info.GetValue("m_initalized", typeof(bool));
            if (m_initalized) {
                m_discriminator = (DataType) info.GetValue("m_discriminator", typeof(DataType));
                switch (m_discriminator)
                {
                    case DataType.DT_ImageFace:
                    case DataType.DT_ImageFood:
                        m_ImageValue = (garvito.ru.RealtimeRecognition.Image) info.GetValue("m_ImageValue", typeof(garvito.ru.RealtimeRecognition.Image));
                        break;
                    case DataType.DT_Plate:
                        m_WStringValue = (string) info.GetValue("m_WStringValue", typeof(string));
                        break;
                    default:
                        break;
                }
            }
        }

    }

    /// <summary>
    /// Pairs an Id and ItemId with a DataValue union, which has to be on one of its branches before
    /// its value can be read.
    /// </summary>
    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlStruct] [RepositoryID("IDL:garvito.ru/ORM/Data:1.0")] [ExplicitSerializationOrdered]
    public struct Data :  IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public Guid Id;
        [ExplicitSerializationOrderNr(1)]
        public Guid ItemId;
        [ExplicitSerializationOrderNr(2)]
        public DataValue DataValue;
        public Data(Guid Id, Guid ItemId, DataValue DataValue)
        {
            this.Id = Id;
            this.ItemId = ItemId;
            this.DataValue = DataValue;
        } 

    }

    /// <summary>
    /// Connects two objects by Guid: ParentId first, then DependantId, in that wire order.
    /// </summary>
    [Serializable] [StructLayout(LayoutKind.Auto)] [IdlStruct] [RepositoryID("IDL:garvito.ru/ORM/Link:1.0")] [ExplicitSerializationOrdered]
    public struct Link :  IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public Guid ParentId;
        [ExplicitSerializationOrderNr(1)]
        public Guid DependantId;
        public Link(Guid ParentId, Guid DependantId)
        {
            this.ParentId = ParentId;
            this.DependantId = DependantId;
        } 

    }
}

namespace garvito.ru.NVRBL
{
    /// <summary>
    /// Beginning is 0, Ending 1 and Any 2; the aliases below cover only the first two.
    /// </summary>
    [RepositoryID("IDL:garvito.ru/NVRBL/TimezonesBoundary:1.0")][IdlEnum]
    [Serializable]
    public enum TimezonesBoundary { Beginning, Ending,
    Any,
    // Names the NvrLogic service (044 ServerSide) and 044's tests use for a timezone's start and end.
    TZ_BEGIN = Beginning, TIMEZONES_BOUNDARY_BEGIN = Beginning, TimezoneBegun = Beginning, ZONE_START = Beginning, Start = Beginning,
    TIMEZONES_BOUNDARY_END = Ending, TimezoneFinished = Ending
 }
}
