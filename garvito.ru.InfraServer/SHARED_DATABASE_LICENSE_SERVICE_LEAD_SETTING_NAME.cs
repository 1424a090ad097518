/*
 * Publishes an IDL string constant as ConstVal. The private constructor keeps the class from ever
 * being instantiated.
 */
using Ch.Elca.Iiop.Idl;
namespace garvito.ru.InfraServer {
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SHARED_DATABASE_LICENSE_SERVICE_LEAD_SETTING_NAME:1.0")]
  public sealed class SHARED_DATABASE_LICENSE_SERVICE_LEAD_SETTING_NAME : Ch.Elca.Iiop.Idl.IIdlEntity {
    [WideCharAttribute(false)]
    [StringValueAttribute]
    public const string ConstVal = @"leadLicenseServiceNodeName";
    private SHARED_DATABASE_LICENSE_SERVICE_LEAD_SETTING_NAME() {}
  }
}
