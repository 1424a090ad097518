/*
 * The garvito.ru.MMVideo IDL module, which no part declares: its Failure exception, which the NvrLogic
 * service's zone (044 ServerSide) names.
 */
using System;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.MMVideo
{
    [ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/MMVideo/Failure:1.0")]
    [Serializable]
    public class Failure : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
    {
        protected Failure(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public Failure()
        {
        }
    }
}
