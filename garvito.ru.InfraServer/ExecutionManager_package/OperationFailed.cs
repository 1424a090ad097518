/*
 * An IDL user exception raised by ExecutionManager Start and Stop, carrying the affected
 * instance's name path and a text reason. Explicit order numbers fix the wire order of its two
 * fields. GetObjectData and the protected constructor copy those fields through .NET serialization
 * under matching keys.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer.ExecutionManager_package {

    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/ExecutionManager/OperationFailed:1.0")]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderedAttribute()]
    [System.SerializableAttribute()]
    public class OperationFailed : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// Order 0 makes instance marshal before reason; swapping the numbers would break decoding
        /// by the peer.
        /// </summary>
        [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNrAttribute(0)]
        public omg.org.CosNaming.NameComponent[] instance;
        
        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNrAttribute(1)]
        public string reason;
        
        /// <summary>
        /// The base state is written first, then both fields under the keys the protected
        /// constructor reads back.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)  {
            base.GetObjectData(info, context);
            info.AddValue("instance", instance, typeof(omg.org.CosNaming.NameComponent[]));
            info.AddValue("reason", reason, typeof(string));
        }
        
        protected OperationFailed(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context) {
            instance = ((omg.org.CosNaming.NameComponent[])(info.GetValue("instance", typeof(omg.org.CosNaming.NameComponent[]))));
            reason = ((string)(info.GetValue("reason", typeof(string))));
        }
        
        /// <summary>
        /// Both fields stay null until the thrower sets them.
        /// </summary>
        public OperationFailed() {
        }
    }
}
