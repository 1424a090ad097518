/*
 * Declares the three user exceptions that LogicServer operations can raise. None of them has
 * fields, so on the wire each carries only its repository id, and IIOP.NET maps that id back to
 * the matching class. Each one also supports .NET serialization through GetObjectData and a
 * protected constructor, both of which only defer to AbstractUserException.
 */
namespace garvito.ru.NVRBL.LogicServer_package {
    using Ch.Elca.Iiop.Idl;
    using System;
    using System.Runtime.Serialization;

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/LogicServer/InvalidZoneName:1.0")]
    [Serializable]
    public class InvalidZoneName : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {

        public override void GetObjectData(SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// .NET serialization calls this protected constructor to rebuild the exception. Removing
        /// it breaks deserialization of this [Serializable] exception.
        /// </summary>
        protected InvalidZoneName(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }

        /// <summary>
        /// Creates the exception with no data, which is all it ever carries.
        /// </summary>
        public InvalidZoneName() {
        }
    }

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/LogicServer/InvalidMacroId:1.0")]
    [Serializable]
    public class InvalidMacroId : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {

        public override void GetObjectData(SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
        }

        protected InvalidMacroId(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }

        public InvalidMacroId() {
        }
    }

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/LogicServer/Failed:1.0")]
    [Serializable]
    public class Failed : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {

        public override void GetObjectData(SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
        }

        protected Failed(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }

        public Failed() {
        }
    }
}
