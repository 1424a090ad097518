/*
 * Pairs a lease guid with its ttl, marshalled as a narrow string and then an IDL long.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LeaseInfo:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct LeaseInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(0)]
    public System.String guid;
    /// <summary>
    /// ttl is a plain int, and this struct does not fix its unit or range.
    /// </summary>
    [ExplicitSerializationOrderNrAttribute(1)]
    public int ttl;
    public LeaseInfo(System.String guid, int ttl) {
      this.guid = guid;
      this.ttl = ttl;
    }
  }
}
