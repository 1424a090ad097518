/*
 * A Transaction failure exception carrying a host name and a reason, both narrow strings sent over
 * IIOP in that order. It shares its short name with the Failed types in sibling namespaces but has
 * its own repository ID, so a catch must name this namespace's type to match. GetObjectData and
 * the protected constructor use the keys HostName and Reason symmetrically.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.Transaction_package
{
  [Serializable]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/Transaction/Failed:1.0")]
  public class Failed : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    [WideChar(false)]
    [StringValue]
    public string HostName = null;
    [StringValue]
    [ExplicitSerializationOrderNr(1)]
    [WideChar(false)]
    public string Reason = null;

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("HostName", (object) this.HostName, typeof (string));
      info.AddValue("Reason", (object) this.Reason, typeof (string));
    }

    protected Failed(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      this.HostName = (string) info.GetValue("HostName", typeof (string));
      this.Reason = (string) info.GetValue("Reason", typeof (string));
    }

    public Failed()
    {
    }
  }
}
