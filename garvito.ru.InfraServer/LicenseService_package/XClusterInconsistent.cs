/*
 * A CORBA user exception whose single field, reason, is a free-text string, unlike LicenseFailed,
 * where reason is an LF_Reason code.
 */
using System;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [ExplicitSerializationOrderedAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/XClusterInconsistent:1.0")]
  public class XClusterInconsistent : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity  {
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(0)]
    public System.String reason;
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
      // The value goes under the key "reason" with type String, which the protected constructor
      // reads back. A null reason is stored and restored as null.
      info.AddValue("reason", reason, typeof(System.String));
    }
    protected XClusterInconsistent(SerializationInfo info, StreamingContext context) : base(info, context) {
      reason = (System.String)info.GetValue("reason", typeof(System.String));
    }
    public XClusterInconsistent() {
    }
  }
}
