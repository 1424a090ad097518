/*
 * Summarises a license key: serial number, product type, an expiring flag, the service status and
 * a validity period. They are marshalled in that order, with ValidPeriod nested as its own struct.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LicenseKeyInfo:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct LicenseKeyInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(0)]
    public System.String SerialNumber;
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(1)]
    public System.String ProductType;
    /// <summary>
    /// IsLicenseExpiring is a separate flag sent alongside ValidPeriod; this struct does not derive
    /// one from the other.
    /// </summary>
    [ExplicitSerializationOrderNrAttribute(2)]
    public bool IsLicenseExpiring;
    [ExplicitSerializationOrderNrAttribute(3)]
    public garvito.ru.InfraServer.LicenseService_package.LS_Status LSStatus;
    /// <summary>
    /// ValidPeriod is a struct, so assigning it copies both since and till into this value rather
    /// than sharing a reference.
    /// </summary>
    [ExplicitSerializationOrderNrAttribute(4)]
    public garvito.ru.InfraServer.LicenseService_package.ValidPeriod ValidPeriod;
    public LicenseKeyInfo(System.String SerialNumber, System.String ProductType, bool IsLicenseExpiring, garvito.ru.InfraServer.LicenseService_package.LS_Status LSStatus, garvito.ru.InfraServer.LicenseService_package.ValidPeriod ValidPeriod) {
      this.SerialNumber = SerialNumber;
      this.ProductType = ProductType;
      this.IsLicenseExpiring = IsLicenseExpiring;
      this.LSStatus = LSStatus;
      this.ValidPeriod = ValidPeriod;
    }
  }
}
