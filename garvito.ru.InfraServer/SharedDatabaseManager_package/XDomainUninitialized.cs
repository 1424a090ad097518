/*
 * A SharedDatabaseManager exception with no members, which the peer raises or recognises only
 * through its repository ID. Its serialization constructor and GetObjectData forward straight to
 * the base, so it carries no state beyond the standard exception fields.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.SharedDatabaseManager_package
{
  [Serializable]
  [RepositoryID("IDL:garvito.ru/InfraServer/SharedDatabaseManager/XDomainUninitialized:1.0")]
  [ExplicitSerializationOrdered]
  public class XDomainUninitialized : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    protected XDomainUninitialized(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    public XDomainUninitialized()
    {
    }
  }
}
