/*
 * Holds the arguments of a distribution call as an IDL struct. IIOP.NET writes force first and
 * data second, as the ExplicitSerializationOrderNr attributes number them, so reordering the
 * fields in source does not change the wire layout.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStructAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/DistributeArgs:1.0")]
  [ExplicitSerializationOrderedAttribute()]
  public struct DistributeArgs : Ch.Elca.Iiop.Idl.IIdlEntity {
    [ExplicitSerializationOrderNrAttribute(0)]
    public bool force;
    [IdlSequenceAttribute(0)]
    [ExplicitSerializationOrderNrAttribute(1)]
    public byte[] data;
    public DistributeArgs(bool force, byte[] data) {
      this.force = force;
      this.data = data;
    }
    // 044 LicenseServiceClient distributes a key without forcing it.
    public DistributeArgs(byte[] data) : this(false, data) {
    }
  }
}
