/*
 * A SharedDatabaseManager failure exception carrying one narrow reason string, marshalled over
 * IIOP as order number 0. Reason starts as null, and IDL strings have no null value, so it should
 * be set before the exception is sent. GetObjectData and the protected constructor share the key
 * Reason.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.SharedDatabaseManager_package
{
  [Serializable]
  [RepositoryID("IDL:garvito.ru/InfraServer/SharedDatabaseManager/XFailed:1.0")]
  [ExplicitSerializationOrdered]
  public class XFailed : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    [WideChar(false)]
    public string Reason = null;

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("Reason", (object) this.Reason, typeof (string));
    }

    protected XFailed(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      this.Reason = (string) info.GetValue("Reason", typeof (string));
    }

    public XFailed()
    {
    }
  }
}
