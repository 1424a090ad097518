// The state control's state event, which no file declared: 044's system event converters read where it came
// from, the change and when; the NvrLogic service stores it.
namespace garvito.ru.Notification {
    using System;
    using System.Runtime.InteropServices;
    using Ch.Elca.Iiop.Idl;

    [Serializable]
    [StructLayout(LayoutKind.Auto)]
    [ExplicitSerializationOrdered]
    [IdlStruct]
    [RepositoryID("IDL:garvito.ru/Notification/StateEvent:1.0")]
    public struct StateEvent : IIdlEntity {

        [ExplicitSerializationOrderNr(0)]
        [StringValue]
        [WideChar(false)]
        public string SourceId;

        [ExplicitSerializationOrderNr(1)]
        public garvito.ru.Notification.EStateControlChange Change;

        [ExplicitSerializationOrderNr(2)]
        public garvito.ru.Notification.DateTime TimeStamp;

        public StateEvent(string SourceId, garvito.ru.Notification.EStateControlChange Change, garvito.ru.Notification.DateTime TimeStamp) {
            this.SourceId = SourceId;
            this.Change = Change;
            this.TimeStamp = TimeStamp;
        }
    }
}
