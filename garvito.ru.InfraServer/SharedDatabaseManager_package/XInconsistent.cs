/*
 * A SharedDatabaseManager user exception with no members, so the only information it conveys is
 * its type, matched by repository ID. The serialization constructor and GetObjectData add nothing
 * beyond the base exception state.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.SharedDatabaseManager_package
{
  [Serializable]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/SharedDatabaseManager/XInconsistent:1.0")]
  public class XInconsistent : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    protected XInconsistent(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    public XInconsistent()
    {
    }
  }
}
