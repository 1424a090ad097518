/*
 * A CORBA user exception, matched by its repository ID, that carries no fields of its own.
 */
using System;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [ExplicitSerializationOrderedAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/InvalidArgument:1.0")]
  public class InvalidArgument : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity  {
    /// <summary>
    /// Only the base exception state is serialized, since the class adds no fields; the protected
    /// constructor reads back that same state.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }
    protected InvalidArgument(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
    public InvalidArgument() {
    }
  }
}
