/*
 * The GroupOperation failure exception, carrying only a reason string. Its repository ID differs
 * from those of the other Failed types, so catch handlers must reference this namespace's class.
 * GetObjectData writes Reason and the protected constructor reads the same key, which keeps .NET
 * serialization round-trips intact.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.GroupOperation_package
{
  [Serializable]
  [RepositoryID("IDL:garvito.ru/InfraServer/GroupOperation/Failed:1.0")]
  [ExplicitSerializationOrdered]
  public class Failed : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    [WideChar(false)]
    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    public string Reason = null;

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("Reason", (object) this.Reason, typeof (string));
    }

    protected Failed(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      this.Reason = (string) info.GetValue("Reason", typeof (string));
    }

    public Failed()
    {
    }
  }
}
