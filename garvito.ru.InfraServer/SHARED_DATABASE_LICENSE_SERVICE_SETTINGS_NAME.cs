/*
 * Publishes a settings path as the IDL string constant ConstVal. Being const, its value is
 * compiled into callers, so changing it means rebuilding them.
 */
using Ch.Elca.Iiop.Idl;
namespace garvito.ru.InfraServer {
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SHARED_DATABASE_LICENSE_SERVICE_SETTINGS_NAME:1.0")]
  public sealed class SHARED_DATABASE_LICENSE_SERVICE_SETTINGS_NAME : Ch.Elca.Iiop.Idl.IIdlEntity {
    [StringValueAttribute]
    [WideCharAttribute(false)]
    public const string ConstVal = @"roles/NgpServicesSettings/LicenseService.0";
    private SHARED_DATABASE_LICENSE_SERVICE_SETTINGS_NAME() {}
  }
}
