/*
 * A Domain exception with no data fields, whose meaning comes only from its repository ID. The
 * serialization members just forward to the base exception so that .NET serialization round-trips
 * it.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.Domain_package
{
  [Serializable]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/Domain/TicketsOutdated:1.0")]
  public class TicketsOutdated : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    protected TicketsOutdated(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    public TicketsOutdated()
    {
    }
  }
}
