/*
 * A Transaction user exception with no data, which the peer tells apart from other exceptions only
 * by its repository ID. Its serialization members just forward to the base so that .NET
 * serialization keeps working.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.Transaction_package
{
  [Serializable]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/Transaction/InvalidPhase:1.0")]
  public class InvalidPhase : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    protected InvalidPhase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    public InvalidPhase()
    {
    }
  }
}
