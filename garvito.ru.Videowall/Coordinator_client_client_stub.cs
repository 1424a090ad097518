/*
 * Maps the CORBA IDL module for a videowall coordinator onto .NET types, so that IIOP.NET can
 * marshal them over IIOP. Structs describe wall status, wall records, status notifications and
 * control-data acknowledgements. Three user exceptions report registration and sequence-number
 * failures, and one class holds an IDL constant. The Coordinator interface is the remote contract.
 * RegisterWall hands back a wall cookie and a sequence number, which the later control-data and
 * polling operations take as input.
 */
namespace garvito.ru.Videowall {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using Ch.Elca.Iiop.Idl;
    using Ch.Elca.Iiop;
    
    
    /// <summary>
    /// Carries a wall's status as one opaque octet sequence. Nothing in these declarations gives
    /// the bytes any structure.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [ExplicitSerializationOrdered()]
    [IdlStructAttribute()]
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/VideowallStatusDesc:1.0")]
    public struct VideowallStatusDesc : Ch.Elca.Iiop.Idl.IIdlEntity {

        /// <summary>
        /// IdlSequenceAttribute(0) marshals the byte array as an unbounded sequence&lt;octet&gt;.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [IdlSequenceAttribute(0)]
        public byte[] data;

        public VideowallStatusDesc(byte[] data) {
            this.data = data;
        }
    }

    /// <summary>
    /// A wall record whose hostname, pid, ppid, name, descriptiveName and status fields match the
    /// RegisterWall parameters, followed by wallId and seqNumber. The order numbers 0 to 7 fix the
    /// field order on the wire, so they must stay in step with the peer's IDL definition.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [ExplicitSerializationOrdered()]
    [IdlStructAttribute()]
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/WallInfo:1.0")]
    public struct WallInfo : Ch.Elca.Iiop.Idl.IIdlEntity {

        /// <summary>
        /// WideCharAttribute(true) maps this field to IDL wstring. The coordinatorId fields in the
        /// later structs use narrow strings instead.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [StringValueAttribute()]
        [WideCharAttribute(true)]
        public string hostname;

        [ExplicitSerializationOrderNr(1)]
        public int pid;

        [ExplicitSerializationOrderNr(2)]
        public int ppid;

        [ExplicitSerializationOrderNr(3)]
        [StringValueAttribute()]
        [WideCharAttribute(true)]
        public string name;

        [ExplicitSerializationOrderNr(4)]
        [StringValueAttribute()]
        [WideCharAttribute(true)]
        public string descriptiveName;

        [ExplicitSerializationOrderNr(5)]
        public VideowallStatusDesc status;

        /// <summary>
        /// The wall identifier reuses the Guid struct from the Notification module, the same type
        /// RegisterWall returns as the wall cookie.
        /// </summary>
        [ExplicitSerializationOrderNr(6)]
        public garvito.ru.Notification.Guid wallId;

        [ExplicitSerializationOrderNr(7)]
        public int seqNumber;

        /// <summary>
        /// Takes the arguments in the same order as the serialization numbers (hostname first,
        /// seqNumber last), which keeps the positional call sites easy to check against the wire
        /// layout.
        /// </summary>
        public WallInfo(string hostname, int pid, int ppid, string name, string descriptiveName, VideowallStatusDesc status, garvito.ru.Notification.Guid wallId, int seqNumber) {
            this.hostname = hostname;
            this.pid = pid;
            this.ppid = ppid;
            this.name = name;
            this.descriptiveName = descriptiveName;
            this.status = status;
            this.wallId = wallId;
            this.seqNumber = seqNumber;
        }
    }

    /// <summary>
    /// Pairs a coordinator identifier and a wall identifier with a connected flag and a timestamp,
    /// both typed from the Notification module.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [ExplicitSerializationOrdered()]
    [IdlStructAttribute()]
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/StatusNotification:1.0")]
    public struct StatusNotification : Ch.Elca.Iiop.Idl.IIdlEntity {

        /// <summary>
        /// WideCharAttribute(false) maps this field to a narrow IDL string, unlike the wall's own
        /// text fields.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [StringValueAttribute()]
        [WideCharAttribute(false)]
        public string coordinatorId;

        [ExplicitSerializationOrderNr(1)]
        public garvito.ru.Notification.Guid wallId;

        [ExplicitSerializationOrderNr(2)]
        public bool connected;

        [ExplicitSerializationOrderNr(3)]
        public garvito.ru.Notification.DateTime _when;

        public StatusNotification(string coordinatorId, garvito.ru.Notification.Guid wallId, bool connected, garvito.ru.Notification.DateTime _when) {
            this.coordinatorId = coordinatorId;
            this.wallId = wallId;
            this.connected = connected;
            this._when = _when;
        }
    }

    /// <summary>
    /// Names a coordinator, a wall and a sequence number, the same three values that identify a
    /// control-data exchange.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [ExplicitSerializationOrdered()]
    [IdlStructAttribute()]
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/ControlDataAcknowledgement:1.0")]
    public struct ControlDataAcknowledgement : Ch.Elca.Iiop.Idl.IIdlEntity {

        [ExplicitSerializationOrderNr(0)]
        [StringValueAttribute()]
        [WideCharAttribute(false)]
        public string coordinatorId;

        [ExplicitSerializationOrderNr(1)]
        public garvito.ru.Notification.Guid wallId;

        [ExplicitSerializationOrderNr(2)]
        public int seqNumber;

        public ControlDataAcknowledgement(string coordinatorId, garvito.ru.Notification.Guid wallId, int seqNumber) {
            this.coordinatorId = coordinatorId;
            this.wallId = wallId;
            this.seqNumber = seqNumber;
        }
    }
    
    /// <summary> custom unchecked exception class XAlreadyRegistered implementation. </summary> 
    [Serializable()]
    [ExplicitSerializationOrdered()]
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/XAlreadyRegistered:1.0")]
    public class XAlreadyRegistered : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// Only defers to the base class, because the exception declares no fields of its own to
        /// serialize.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        
        /// <summary>
        /// The protected serialization constructor lets .NET serialization rebuild the exception;
        /// it passes the stream to the base.
        /// </summary>
        protected XAlreadyRegistered(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        
        /// <summary>
        /// The parameterless constructor is the one to use when raising the exception with no
        /// payload.
        /// </summary>
        public XAlreadyRegistered() {
        }
    }
    
    /// <summary> custom unchecked exception class XNotRegistered implementation. </summary> 
    [Serializable()]
    [ExplicitSerializationOrdered()]
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/XNotRegistered:1.0")]
    public class XNotRegistered : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        
        protected XNotRegistered(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        
        public XNotRegistered() {
        }
    }
    
    /// <summary> custom unchecked exception class XInvalidSeqNumber implementation. </summary> 
    [Serializable()]
    [ExplicitSerializationOrdered()]
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/XInvalidSeqNumber:1.0")]
    public class XInvalidSeqNumber : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        
        protected XInvalidSeqNumber(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        
        public XInvalidSeqNumber() {
        }
    }
    
    /// <summary>
    /// Holds the IDL constant under its repository ID. ConstVal is 2, and the private constructor
    /// stops instances from being created.
    /// </summary>
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/DATA_POLL_INTERVAL_SECONDS:1.0")]
    public sealed class DATA_POLL_INTERVAL_SECONDS : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        public const short ConstVal = 2;
        
        private DATA_POLL_INTERVAL_SECONDS() {
        }
    }
    
    /// <summary>
    /// The remote coordinator contract. FromIdlNameAttribute on each method sets the IDL operation
    /// name sent on the wire, and ThrowsIdlExceptionAttribute lists the user exceptions that can
    /// come back from that call.
    /// </summary>
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(IdlTypeInterface.ConcreteInterface)]
    [RepositoryIDAttribute("IDL:garvito.ru/Videowall/Coordinator:1.0")]
    public interface Coordinator : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// Can fail with XAlreadyRegistered. On success it returns, through out parameters, the
        /// wall cookie and a sequence number that the control-data operations below accept.
        /// </summary>
        [ThrowsIdlExceptionAttribute(typeof(XAlreadyRegistered))]
        [FromIdlNameAttribute("RegisterWall")]
        void RegisterWall(
                [StringValueAttribute()]
                [WideCharAttribute(true)] 
                string hostname, 
                int pid, 
                int ppid, 
                [StringValueAttribute()]
                [WideCharAttribute(true)] 
                string name, 
                [StringValueAttribute()]
                [WideCharAttribute(true)] 
                string descriptiveName, 
                VideowallStatusDesc status, 
                out garvito.ru.Notification.Guid wallCookie, 
                out int seqNumber);
        
        [FromIdlNameAttribute("UnregisterWall")]
        void UnregisterWall(garvito.ru.Notification.Guid wallCookie);
        
        /// <summary>
        /// Returns an unbounded sequence of WallInfo records and declares no user exceptions.
        /// </summary>
        [FromIdlNameAttribute("EnumerateWalls")]
        [return: IdlSequenceAttribute(0)]
        WallInfo[] EnumerateWalls();
        
        /// <summary>
        /// Takes a wall identifier, a sequence number and an unbounded byte sequence, and returns
        /// an int. It can raise XNotRegistered or XInvalidSeqNumber.
        /// </summary>
        [ThrowsIdlExceptionAttribute(typeof(XNotRegistered))]
        [ThrowsIdlExceptionAttribute(typeof(XInvalidSeqNumber))]
        [FromIdlNameAttribute("SetControlData")]
        int SetControlData(
                garvito.ru.Notification.Guid wallId, 
                int seqNumber, 
                [IdlSequenceAttribute(0)]
                byte[] initial);
        
        /// <summary>
        /// Has the same shape and the same exceptions as SetControlData, but its byte sequence is
        /// named addition rather than initial.
        /// </summary>
        [ThrowsIdlExceptionAttribute(typeof(XNotRegistered))]
        [ThrowsIdlExceptionAttribute(typeof(XInvalidSeqNumber))]
        [FromIdlNameAttribute("AppendControlData")]
        int AppendControlData(
                garvito.ru.Notification.Guid wallId, 
                int seqNumber, 
                [IdlSequenceAttribute(0)]
                byte[] addition);
        
        /// <summary>
        /// Takes the wall cookie and a sequence number. It returns a new sequence number, an
        /// unbounded byte sequence and a reset flag through out parameters, and raises the same two
        /// exceptions as the setters.
        /// </summary>
        [ThrowsIdlExceptionAttribute(typeof(XNotRegistered))]
        [ThrowsIdlExceptionAttribute(typeof(XInvalidSeqNumber))]
        [FromIdlNameAttribute("PollControlData")]
        void PollControlData(
                garvito.ru.Notification.Guid wallCookie, 
                int seqNumber, 
                out int newSeqNumber, 
                [IdlSequenceAttribute(0)]
                out byte[] data, 
                out bool reset);
    }
}
