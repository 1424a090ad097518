/*
 * The module-level Failed exception, with one reason string. Three types named Failed exist here,
 * in this namespace and in the Transaction and GroupOperation packages, each with its own
 * repository ID. Using the wrong one still compiles but never matches the exception that was
 * raised.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer
{
  [Serializable]
  [RepositoryID("IDL:garvito.ru/InfraServer/Failed:1.0")]
  [ExplicitSerializationOrdered]
  public class Failed : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    [WideChar(false)]
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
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
