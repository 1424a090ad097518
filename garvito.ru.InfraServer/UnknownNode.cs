/*
 * A CORBA user exception with no data members, so the peer identifies it only by its repository
 * ID. The serialization constructor and GetObjectData just defer to the base, which is enough for
 * .NET serialization to round-trip it.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer
{
  [Serializable]
  [RepositoryID("IDL:garvito.ru/InfraServer/UnknownNode:1.0")]
  [ExplicitSerializationOrdered]
  public class UnknownNode : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    protected UnknownNode(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    public UnknownNode()
    {
    }
  }
}
