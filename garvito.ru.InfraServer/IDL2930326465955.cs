/*
 * Defines the two exceptions that ConfigManager operations declare. Each is a CORBA user exception
 * that IIOP.NET matches by repository ID, and each also supports .NET serialization through
 * GetObjectData and a protected serialization constructor. XFailed carries one Reason string,
 * while XLockedForRestoring carries nothing. This XFailed is a separate type from
 * ConfigRepository_package.XFailed, so a handler for one does not catch the other.
 */
using System;
using Ch.Elca.Iiop.Idl;
using System.Runtime.Serialization;
using omg.org.CosNaming;


namespace garvito.ru.InfraServer
{
    namespace ConfigManager_package
    {
        [Serializable()]
        [ExplicitSerializationOrdered()]
        [RepositoryID("IDL:garvito.ru/InfraServer/ConfigManager/XFailed:1.0")]
        public class XFailed : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
        {
            /// <summary>
            /// ExplicitSerializationOrderNr(0) puts Reason first in the marshalled body, and
            /// StringValue with WideChar(false) sends it as a narrow IDL string.
            /// </summary>
            [ExplicitSerializationOrderNr(0)]
            [StringValue()]
            [WideChar(false)]
            public string Reason;

            public override void GetObjectData
            (SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
                info.AddValue("Reason", Reason, typeof(string));
            }

            protected XFailed(SerializationInfo info, StreamingContext context) :
            base(info, context)
            {
                Reason = (string)info.GetValue("Reason", typeof(string));
            }

            public XFailed()
            {
            }
        }
    }
    namespace ConfigManager_package
    {
        [Serializable()]
        [ExplicitSerializationOrdered()]
        [RepositoryID("IDL:garvito.ru/InfraServer/ConfigManager/XLockedForRestoring:1.0")]
        public class XLockedForRestoring : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
        {
            public override void GetObjectData
            (SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }

            protected XLockedForRestoring(SerializationInfo info, StreamingContext context) :
            base(info, context)
            {
            }

            public XLockedForRestoring()
            {
            }
        }
    }
}
