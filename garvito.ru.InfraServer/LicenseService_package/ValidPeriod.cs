/*
 * Holds a since/till pair of ints, marshalled as two IDL longs with since first.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/ValidPeriod:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct ValidPeriod : Ch.Elca.Iiop.Idl.IIdlEntity {
    [ExplicitSerializationOrderNrAttribute(0)]
    public int since;
    [ExplicitSerializationOrderNrAttribute(1)]
    public int till;
    /// <summary>
    /// The constructor does not check that since falls before till; both values are stored as
    /// given.
    /// </summary>
    public ValidPeriod(int since, int till) {
      this.since = since;
      this.till = till;
    }
  }
}
