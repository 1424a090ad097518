/*
 * An event struct reporting that a node's LS_Status moved from old_status to new_status. The three
 * fields are marshalled as node, old_status, new_status, in that numbered order.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LS_EventRemoteStatusChanging:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct LS_EventRemoteStatusChanging : Ch.Elca.Iiop.Idl.IIdlEntity {
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(0)]
    public System.String node;
    /// <summary>
    /// Nothing here checks that old_status and new_status differ; the struct only carries the two
    /// values as they were given to it.
    /// </summary>
    [ExplicitSerializationOrderNrAttribute(1)]
    public garvito.ru.InfraServer.LicenseService_package.LS_Status old_status;
    [ExplicitSerializationOrderNrAttribute(2)]
    public garvito.ru.InfraServer.LicenseService_package.LS_Status new_status;
    public LS_EventRemoteStatusChanging(System.String node, garvito.ru.InfraServer.LicenseService_package.LS_Status old_status, garvito.ru.InfraServer.LicenseService_package.LS_Status new_status) {
      this.node = node;
      this.old_status = old_status;
      this.new_status = new_status;
    }
  }
}
