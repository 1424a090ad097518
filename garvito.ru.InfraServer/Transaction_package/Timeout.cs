/*
 * A Transaction user exception that carries a host name. Over IIOP, HostName is marshalled as
 * order number 0. For .NET serialization, GetObjectData writes it under the key HostName and the
 * protected constructor reads the same key back, so the two keys must stay identical.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.Transaction_package
{
  [Serializable]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/Transaction/Timeout:1.0")]
  public class Timeout : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    [WideChar(false)]
    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    public string HostName = null;

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("HostName", (object) this.HostName, typeof (string));
    }

    protected Timeout(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      this.HostName = (string) info.GetValue("HostName", typeof (string));
    }

    public Timeout()
    {
    }
  }
}
