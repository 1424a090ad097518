/*
 * Declares XIncorrectTagName, a CORBA user exception with no fields that both Tag and RemoveTag
 * declare. Its serialization members only forward to the base class, since it has no state of its
 * own.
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
            /// <summary>
            /// The repository ID below identifies this exception on the wire, so it must match the
            /// IDL exactly.
            /// </summary>
            [Serializable()]
            [ExplicitSerializationOrdered()]
            [RepositoryID("IDL:garvito.ru/InfraServer/New/ConfigRepository/XIncorrectTagName:1.0")]
            public class XIncorrectTagName : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
            {
                public override void GetObjectData
                (SerializationInfo info, StreamingContext context)
                {
                    base.GetObjectData(info, context);
                }

                protected XIncorrectTagName(SerializationInfo info, StreamingContext context) :
                base(info, context)
                {
                }

                public XIncorrectTagName()
                {
                }
            }
        }
    }
}
