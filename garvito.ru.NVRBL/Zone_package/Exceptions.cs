// The exceptions of NVRBL.Zone that the NvrLogic service's zone (044 ServerSide) throws.
namespace garvito.ru.NVRBL.Zone_package {
    using Ch.Elca.Iiop.Idl;
    using System;
    using System.Runtime.Serialization;

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/Zone/InvalidAlertId:1.0")]
    [Serializable]
    public class InvalidAlertId : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {
        protected InvalidAlertId(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        public InvalidAlertId() {
        }
    }

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/Zone/InvalidOperation:1.0")]
    [Serializable]
    public class InvalidOperation : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {
        protected InvalidOperation(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        public InvalidOperation() {
        }
    }

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/Zone/AlertLocked:1.0")]
    [Serializable]
    public class AlertLocked : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {
        protected AlertLocked(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        public AlertLocked() {
        }
    }

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/Zone/TooManyAlertsPending:1.0")]
    [Serializable]
    public class TooManyAlertsPending : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {
        protected TooManyAlertsPending(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        public TooManyAlertsPending() {
        }
    }
}
