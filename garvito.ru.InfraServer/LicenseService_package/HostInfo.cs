/*
 * Pairs an operating-system name with a hardware description in an IDL struct, marshalled as two
 * strings in the numbered order: osname, then hwinfo.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/HostInfo:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct HostInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// WideChar(false) maps the field to an IDL string rather than a wstring, so it travels in the
    /// narrow character set.
    /// </summary>
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(0)]
    public System.String osname;
    [StringValueAttribute]
    [WideCharAttribute(false)]
    [ExplicitSerializationOrderNrAttribute(1)]
    public System.String hwinfo;
    public HostInfo(System.String osname, System.String hwinfo) {
      this.osname = osname;
      this.hwinfo = hwinfo;
    }
  }
}
