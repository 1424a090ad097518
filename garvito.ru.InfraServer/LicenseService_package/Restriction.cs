/*
 * Limits a feature type to a count, marshalled as a narrow string followed by an IDL long.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/Restriction:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct Restriction : Ch.Elca.Iiop.Idl.IIdlEntity {
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(0)]
    public System.String FeatureType;
    /// <summary>
    /// Count is a signed 32-bit value with no check here, so any int, including zero or a negative
    /// number, is carried as given.
    /// </summary>
    [ExplicitSerializationOrderNrAttribute(1)]
    public int Count;
    public Restriction(System.String FeatureType, int Count) {
      this.FeatureType = FeatureType;
      this.Count = Count;
    }
  }
}
