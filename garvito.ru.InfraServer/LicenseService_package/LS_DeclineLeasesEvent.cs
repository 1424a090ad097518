/*
 * An event struct naming a node and a sequence of string ids, marshalled node first and ids
 * second.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LS_DeclineLeasesEvent:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct LS_DeclineLeasesEvent : Ch.Elca.Iiop.Idl.IIdlEntity {
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(0)]
    public System.String node;
    /// <summary>
    /// ids is sent as an IDL sequence of strings. The constructor stores the array reference as
    /// passed, so later changes the caller makes to the array show up in the struct.
    /// </summary>
    [IdlSequenceAttribute(0)]
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(1)]
    public System.String[] ids;
    public LS_DeclineLeasesEvent(System.String node, System.String[] ids) {
      this.node = node;
      this.ids = ids;
    }
  }
}
