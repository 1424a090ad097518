/*
 * Works like its sibling constant holders: a private constructor and one narrow-string constant
 * inlined into every caller at compile time.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer.GroupOperation_package
{
  [RepositoryID("IDL:garvito.ru/InfraServer/GroupOperation/LICENSE_SERVICE_DROP:1.0")]
  public sealed class LICENSE_SERVICE_DROP : IIdlEntity
  {
    [WideChar(false)]
    [StringValue]
    public const string ConstVal = "LicenseService_DropKey";

    private LICENSE_SERVICE_DROP()
    {
    }
  }
}
