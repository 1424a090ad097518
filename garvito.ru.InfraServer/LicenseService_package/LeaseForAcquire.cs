/*
 * Describes one lease request: a feature type, an id and a count, marshalled as two narrow strings
 * followed by an IDL long, in that order.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LeaseForAcquire:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct LeaseForAcquire : Ch.Elca.Iiop.Idl.IIdlEntity {
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(0)]
    public System.String FeatureType;
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(1)]
    public System.String Id;
    /// <summary>
    /// Count is a signed int mapped to an IDL long. The struct sets no range on it, so a zero or
    /// negative value reaches the wire unchanged.
    /// </summary>
    [ExplicitSerializationOrderNrAttribute(2)]
    public int Count;
    public LeaseForAcquire(System.String FeatureType, System.String Id, int Count) {
      this.FeatureType = FeatureType;
      this.Id = Id;
      this.Count = Count;
    }
  }
}
