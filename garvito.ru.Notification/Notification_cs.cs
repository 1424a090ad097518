/*
 * Declares the CORBA data contract of an event-notification service in the form the IIOP.NET
 * remoting library marshals: user exceptions, IDL structs, an enum, a constant holder and five
 * remote interfaces. The interface signatures let a supplier be handed an EventConsumer, a
 * consumer hand out an EventSink, and a sink accept batches of _Event values; batches can also be
 * pulled through an EventPoller obtained from the supplier. The structs hold no logic and only
 * carry fields. Their ExplicitSerializationOrderNr values fix the order in which fields are
 * written to and read from the wire, so peers built from the same IDL must agree on them.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;


namespace garvito.ru.Notification {
    /// <summary>
    /// Carries no fields. Its GetObjectData override and protected constructor only pass through to
    /// the base class, which keeps .NET serialization of the exception working.
    /// </summary>
    [Serializable]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/BadEventKey:1.0")]
    public  class BadEventKey : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        /// <summary>
        /// The .NET deserialization constructor; GetObjectData must be kept in step with it.
        /// </summary>
        protected BadEventKey(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        public BadEventKey() {
        }
    }

    /// <summary>
    /// Raised to a caller with a text reason, unlike the other exceptions here, which carry no
    /// data.
    /// </summary>
    [Serializable()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/BadTypeCode:1.0")]
    public  class BadTypeCode : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// With WideCharAttribute(false), this maps to an IDL string rather than a wstring.
        /// </summary>
        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public System.String sReason;
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            // The "sReason" key written here must match the key read in the deserialization
            // constructor, or the reason is lost when the exception is copied across a .NET
            // serialization boundary.
            info.AddValue("sReason", this.sReason, typeof(System.String));
        }
        protected BadTypeCode(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
            // Reads back the value stored by GetObjectData under the same key.
            this.sReason = ((System.String)(info.GetValue("sReason", typeof(System.String))));
        }
        public BadTypeCode() {
        }
    }

    /// <summary>
    /// A user exception with no fields, like BadEventKey. It can only be told apart from the others
    /// by its type and repository ID.
    /// </summary>
    [Serializable()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/EventTypeMismatch:1.0")]
    public  class EventTypeMismatch : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        protected EventTypeMismatch(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        public EventTypeMismatch() {
        }
    }

    /// <summary>
    /// A field-less user exception with the same pass-through serialization members as the others.
    /// </summary>
    [Serializable()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/ExpandError:1.0")]
    public  class ExpandError : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        protected ExpandError(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        public ExpandError() {
        }
    }

    /// <summary>
    /// Inside this namespace, an unqualified DateTime resolves to this struct rather than
    /// System.DateTime, despite the using System directive. That is why TimeRange names it fully
    /// qualified and why other code here must write System.DateTime to reach the framework type.
    /// The time is carried only as text, and nothing here parses or checks its format.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/DateTime:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct DateTime : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public System.String value;
        public DateTime(System.String value) {
            this.value = value;
        }
    }

    /// <summary>
    /// Shadows System.TimeSpan inside this namespace in the same way DateTime does. It also wraps a
    /// single non-wide string that no code here validates.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/TimeSpan:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct TimeSpan : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public System.String value;
        public TimeSpan(System.String value) {
            this.value = value;
        }
    }

    /// <summary>
    /// A pair of the string-based DateTime values. Begin is marshalled before _End because of their
    /// order numbers 0 and 1, and nothing here checks that Begin comes before _End.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/TimeRange:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct TimeRange : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public garvito.ru.Notification.DateTime Begin;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        public garvito.ru.Notification.DateTime _End;
        public TimeRange(garvito.ru.Notification.DateTime Begin, garvito.ru.Notification.DateTime _End) {
            this.Begin = Begin;
            this._End = _End;
        }
    }

    /// <summary>
    /// Shadows System.Guid inside this namespace. The value is an IDL fixed-length array of 16
    /// octets rather than a sequence, so the array should hold exactly 16 bytes.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/Guid:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct Guid : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.IdlArrayAttribute(0, 16)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public System.Byte[] value;
        /// <summary>
        /// Stores the caller's array reference as is, without copying it or checking its length.
        /// Later changes to that array are visible through this struct.
        /// </summary>
        public Guid(System.Byte[] value) {
            this.value = value;
        }
    }

    /// <summary>
    /// The unit that sinks receive and pollers return. Scope, Type and Subjects are written first,
    /// then Body as an IDL any, then Cached last, at order number 4.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/Event:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct _Event : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public garvito.ru.Notification.EEventScope Scope;

        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        public System.String Type;

        /// <summary>
        /// IdlSequenceAttribute(0) marks an unbounded sequence of non-wide strings, so any number
        /// of subjects can be sent.
        /// </summary>
        [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
        public System.String[] Subjects;

        /// <summary>
        /// Marshalled as an IDL any, so the ORB sends type information with the value. The receiver
        /// gets whatever IDL-mappable type the sender put here, and a value the library cannot map
        /// to IDL cannot be sent.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ObjectIdlTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeObject.Any)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
        public System.Object Body;

        // 044 Host sends a group member event that is not to be cached.
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
        public System.Boolean Cached;

        /// <summary>
        /// Sets every field, including Cached.
        /// </summary>
        public _Event(garvito.ru.Notification.EEventScope Scope, System.String Type, System.String[] Subjects, System.Object Body, System.Boolean Cached) {
            this.Scope = Scope;
            this.Type = Type;
            this.Subjects = Subjects;
            this.Body = Body;
            this.Cached = Cached;
        }

        /// <summary>
        /// Chains to the full constructor with Cached = false. For example, new
        /// _Event(EEventScope.Local, t, s, b) yields an event whose Cached flag is false.
        /// </summary>
        public _Event(garvito.ru.Notification.EEventScope Scope, System.String Type, System.String[] Subjects, System.Object Body)
            : this(Scope, Type, Subjects, Body, false) {
        }
    }

    /// <summary>
    /// Holds the IDL constant as a C# const. Its value is copied into each assembly that reads
    /// ConstVal at compile time, so changing it only takes effect in callers that are rebuilt.
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/HEARTBEAT_TIMEOUT_MS:1.0")]
    public  sealed class HEARTBEAT_TIMEOUT_MS : Ch.Elca.Iiop.Idl.IIdlEntity {
        public const System.Int32 ConstVal = 10000;
        /// <summary>
        /// The private constructor stops instances from being created; the class exists only to
        /// hold ConstVal.
        /// </summary>
        private HEARTBEAT_TIMEOUT_MS() : 
                base() {
        }
    }

    /// <summary>
    /// One (Type, Subject) pair of non-wide strings, written in that order. Filter groups these
    /// pairs into include and exclude lists.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/FilterItem:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct FilterItem : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public System.String Type;

        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        public System.String Subject;
        public FilterItem(System.String Type, System.String Subject) {
            this.Type = Type;
            this.Subject = Subject;
        }
    }

    /// <summary>
    /// Sent with ConnectFilteredChannel and UpdateChannelFilter. Include is marshalled before
    /// Exclude, and both are unbounded sequences of FilterItem. How the two lists are applied is
    /// decided by the implementation behind those operations.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/Filter:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct Filter : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
        public garvito.ru.Notification.FilterItem[] Include;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
        public garvito.ru.Notification.FilterItem[] Exclude;
        public Filter(garvito.ru.Notification.FilterItem[] Include, garvito.ru.Notification.FilterItem[] Exclude) {
            this.Include = Include;
            this.Exclude = Exclude;
        }
    }

    /// <summary>
    /// The only exception the interfaces here declare. The ThrowsIdlException attributes on
    /// ConnectFilteredChannel and UpdateChannelFilter let IIOP.NET map this IDL exception back to
    /// this type on the client.
    /// </summary>
    [Serializable()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/InvalidClientId:1.0")]
    public  class InvalidClientId : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        protected InvalidClientId(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        public InvalidClientId() {
        }
    }

    /// <summary>
    /// Pairs a Tag with a 16-byte Guid Id and two flags, in the wire order Tag, IsRetransmit,
    /// IsTransient, Id.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/CacheableEvent:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct CacheableEvent : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public System.String Tag;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        public System.Boolean IsRetransmit;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
        public System.Boolean IsTransient;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
        public garvito.ru.Notification.Guid Id;
        public CacheableEvent(System.String Tag, System.Boolean IsRetransmit, System.Boolean IsTransient, garvito.ru.Notification.Guid Id) {
            this.Tag = Tag;
            this.IsRetransmit = IsRetransmit;
            this.IsTransient = IsTransient;
            this.Id = Id;
        }
    }

    /// <summary>
    /// Has the same Tag, IsTransient and Id as CacheableEvent, without IsRetransmit. It adds the
    /// whole _Event as Original, so marshalling it also writes that event's Body as an any.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/RenewCachedEvent:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct RenewCachedEvent : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public System.String Tag;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        public System.Boolean IsTransient;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
        public garvito.ru.Notification.Guid Id;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
        public garvito.ru.Notification._Event Original;
        /// <summary>
        /// Copies Original by value, because _Event is a struct. Its Subjects array and Body object
        /// are still shared by reference.
        /// </summary>
        public RenewCachedEvent(System.String Tag, System.Boolean IsTransient, garvito.ru.Notification.Guid Id, garvito.ru.Notification._Event Original) {
            this.Tag = Tag;
            this.IsTransient = IsTransient;
            this.Id = Id;
            this.Original = Original;
        }
    }

    /// <summary>
    /// Identifies an entry only by Tag and the 16-byte Id, with no event payload.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/WithdrawCachedEvent:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute]
    public  struct WithdrawCachedEvent : Ch.Elca.Iiop.Idl.IIdlEntity {

        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        public System.String Tag;

        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        public garvito.ru.Notification.Guid Id;
        public WithdrawCachedEvent(System.String Tag, garvito.ru.Notification.Guid Id) {
            this.Tag = Tag;
            this.Id = Id;
        }
    }

    /// <summary>
    /// Only two underlying values exist: 0 and 1. Every alias maps to one of them, so comparisons
    /// by value treat Local and SCOPE_NODE as equal, and Global, ES_DOMAIN, ES_BROADCAST and
    /// SCOPE_DOMAIN as equal. Enum.ToString on value 1 may return any of its four names, so code
    /// should not rely on the name it returns.
    /// </summary>
    [Serializable()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/EEventScope:1.0")]
    [Ch.Elca.Iiop.Idl.IdlEnumAttribute]
    public enum  EEventScope {
        SCOPE_NODE = 0,
        SCOPE_DOMAIN = 1,
        // Names the client code (025, 044) uses for the same values.
        Local = SCOPE_NODE,
        Global = SCOPE_DOMAIN,
        // Names 044 Host uses: to the whole domain.
        ES_DOMAIN = SCOPE_DOMAIN,
        ES_BROADCAST = SCOPE_DOMAIN,
    }

    /// <summary>
    /// A remote object reference whose only operation returns another remote reference, an
    /// EventSink.
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/EventConsumer:1.0")]
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    public interface EventConsumer : Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// FromIdlNameAttribute ties the C# method to the IDL operation name. A renamed method
        /// keeps working over IIOP only while this attribute still names the original operation.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CreateSink")]
        garvito.ru.Notification.EventSink CreateSink();
    }

    /// <summary>
    /// The pull side of event delivery.
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/EventPoller:1.0")]
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    public interface EventPoller : Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Returns an unbounded sequence of events.
        /// </summary>
        [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PollEvents")]
        garvito.ru.Notification._Event[] PollEvents();
    }

    /// <summary>
    /// The push side of event delivery: batches of events are handed in through PutEvents.
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/EventSink:1.0")]
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    public interface EventSink : Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Takes an unbounded sequence, so one call can deliver any number of events.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PutEvents")]
        void PutEvents([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] garvito.ru.Notification._Event[] theEvents);
    }

    /// <summary>
    /// Consumers are connected to a supplier through one of two operations. ConnectChannel takes no
    /// client id or filter. ConnectFilteredChannel identifies the client by a string id and sets a
    /// Filter, which UpdateChannelFilter can replace later for the same id.
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/EventSupplier:1.0")]
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    public interface EventSupplier : Ch.Elca.Iiop.Idl.IIdlEntity {
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ConnectChannel")]
        void ConnectChannel(garvito.ru.Notification.EventConsumer consumer);

        /// <summary>
        /// The declared InvalidClientId exception is the only user exception callers of this
        /// operation can receive as a typed exception.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(
            garvito.ru.Notification.InvalidClientId))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ConnectFilteredChannel")]
        void ConnectFilteredChannel(garvito.ru.Notification.EventConsumer consumer, [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] System.String clientId, garvito.ru.Notification.Filter f);

        /// <summary>
        /// Uses the clientId given to ConnectFilteredChannel, and can throw InvalidClientId in the
        /// same way.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(
            garvito.ru.Notification.InvalidClientId))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("UpdateChannelFilter")]
        void UpdateChannelFilter([Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] System.String clientId, garvito.ru.Notification.Filter f);

        /// <summary>
        /// Returns an unbounded sequence of events. The IDL operation name matches the C# method
        /// name.
        /// </summary>
        [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetLastEvents_method_is_obsolete")]
        garvito.ru.Notification._Event[] GetLastEvents_method_is_obsolete();

        /// <summary>
        /// Returns a remote EventPoller reference, the way to pull events rather than receive them
        /// through a sink.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetEventPoller")]
        garvito.ru.Notification.EventPoller GetEventPoller();
    }
}
