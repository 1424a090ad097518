/*
 * A holder for one IDL string constant that cannot be instantiated. Const values are inlined, so
 * assemblies that read ConstVal need rebuilding if it changes.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer.GroupOperation_package
{
  [RepositoryID("IDL:garvito.ru/InfraServer/GroupOperation/LICENSE_SERVICE_COLLECT:1.0")]
  public sealed class LICENSE_SERVICE_COLLECT : IIdlEntity
  {
    [WideChar(false)]
    [StringValue]
    public const string ConstVal = "LicenseService_Collect";

    private LICENSE_SERVICE_COLLECT()
    {
    }
  }
}
