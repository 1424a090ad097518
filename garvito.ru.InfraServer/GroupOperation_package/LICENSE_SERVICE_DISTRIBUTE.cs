/*
 * Holds one IDL string constant, and the private constructor prevents instances. C# inlines a
 * const into its callers, so changing the value means rebuilding them.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer.GroupOperation_package
{
  [RepositoryID("IDL:garvito.ru/InfraServer/GroupOperation/LICENSE_SERVICE_DISTRIBUTE:1.0")]
  public sealed class LICENSE_SERVICE_DISTRIBUTE : IIdlEntity
  {
    [StringValue]
    [WideChar(false)]
    public const string ConstVal = "LicenseService_DistributeKey";

    private LICENSE_SERVICE_DISTRIBUTE()
    {
    }
  }
}
