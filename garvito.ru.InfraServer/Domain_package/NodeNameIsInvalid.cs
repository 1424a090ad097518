/*
 * A Domain exception that reports a rejected node name, carried in Name as a narrow string. Which
 * names are invalid is not decided here; the type only carries the offending value. Over IIOP,
 * Name is order number 0, and for .NET serialization GetObjectData and the protected constructor
 * both use the key Name.
 */
using Ch.Elca.Iiop.Idl;
using System;

namespace garvito.ru.InfraServer.Domain_package
{
  [Serializable]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/Domain/NodeNameIsInvalid:1.0")]
  public class NodeNameIsInvalid : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
  {
    [StringValue]
    [WideChar(false)]
    [ExplicitSerializationOrderNr(0)]
    public string Name = null;

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("Name", (object) this.Name, typeof (string));
    }

    protected NodeNameIsInvalid(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      this.Name = (string) info.GetValue("Name", typeof (string));
    }

    public NodeNameIsInvalid()
    {
    }
  }
}
