/*
 * Declares XInconsistentChangeSet, one of the four exceptions Commit declares. It carries a single
 * Reason string, marshalled as the first and only field of its body.
 */
using System;
using Ch.Elca.Iiop.Idl;
using System.Runtime.Serialization;
using omg.org.CosNaming;


namespace garvito.ru.InfraServer
{
    namespace _New
    {
       namespace ConfigRepository_package
        {
            [Serializable()]
            [ExplicitSerializationOrdered()]
            [RepositoryID("IDL:garvito.ru/InfraServer/New/ConfigRepository/XInconsistentChangeSet:1.0")]
            public class XInconsistentChangeSet : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
            {
                [ExplicitSerializationOrderNr(0)]
                [StringValue()]
                [WideChar(false)]
                public string Reason;

                public override void GetObjectData
                (SerializationInfo info, StreamingContext context)
                {
                    base.GetObjectData(info, context);
                    // GetObjectData and the serialization constructor must use the same key,
                    // "Reason", or a serialized instance cannot be read back.
                    info.AddValue("Reason", Reason, typeof(string));
                }

                protected XInconsistentChangeSet(SerializationInfo info, StreamingContext context) :
                base(info, context)
                {
                    Reason = (string)info.GetValue("Reason", typeof(string));
                }

                public XInconsistentChangeSet()
                {
                }
            }
        }
    }
}
