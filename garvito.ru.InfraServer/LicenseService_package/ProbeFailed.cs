/*
 * A CORBA user exception reporting a failed probe, with an integer max and a comment, marshalled
 * as an IDL long and then a narrow string.
 */
using System;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [ExplicitSerializationOrderedAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/ProbeFailed:1.0")]
  public class ProbeFailed : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity  {
    [ExplicitSerializationOrderNrAttribute(0)]
    public int max;
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(1)]
    public System.String comment;
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
      // Each field is stored under its own name, and the protected constructor reads it back with
      // the same key and type, so adding a field means extending both methods.
      info.AddValue("max", max, typeof(int));
      info.AddValue("comment", comment, typeof(System.String));
    }
    protected ProbeFailed(SerializationInfo info, StreamingContext context) : base(info, context) {
      max = (int)info.GetValue("max", typeof(int));
      comment = (System.String)info.GetValue("comment", typeof(System.String));
    }
    public ProbeFailed() {
    }
  }
}
