/*
 * A CORBA user exception that carries an LF_Reason code and a free-text comment. IIOP.NET marshals
 * reason and then comment by their order numbers, while GetObjectData and the protected
 * constructor carry the same two fields through .NET serialization.
 */
using System;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [ExplicitSerializationOrderedAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LicenseFailed:1.0")]
  public class LicenseFailed : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity  {
    [ExplicitSerializationOrderNrAttribute(0)]
    public garvito.ru.InfraServer.LicenseService_package.LF_Reason reason;
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(1)]
    public System.String comment;
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
      // The keys "reason" and "comment" must match those the protected constructor reads, or
      // GetValue there fails to find them.
      info.AddValue("reason", reason, typeof(garvito.ru.InfraServer.LicenseService_package.LF_Reason));
      info.AddValue("comment", comment, typeof(System.String));
    }
    protected LicenseFailed(SerializationInfo info, StreamingContext context) : base(info, context) {
      reason = (garvito.ru.InfraServer.LicenseService_package.LF_Reason)info.GetValue("reason", typeof(garvito.ru.InfraServer.LicenseService_package.LF_Reason));
      comment = (System.String)info.GetValue("comment", typeof(System.String));
    }
    /// <summary>
    /// Leaves reason at 0, which is LF_Other, and comment null until the caller sets them.
    /// </summary>
    public LicenseFailed() {
    }
  }
}
