/*
 * A snapshot of platform load, made of three double usage figures followed by an unbounded
 * sequence with one DiskInfo per disk, marshalled in that order. The struct stores whatever values
 * it is given and enforces no range or unit, so producer and consumer must agree on the scale.
 */
using Ch.Elca.Iiop.Idl;
using System;
using System.Runtime.InteropServices;

namespace garvito.ru.InfraServer
{
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryID("IDL:garvito.ru/InfraServer/PlatformStat:1.0")]
  public struct PlatformStat : IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    public double CpuTotalUsage;
    [ExplicitSerializationOrderNr(1)]
    public double MemTotalUsage;
    [ExplicitSerializationOrderNr(2)]
    public double NetMaxUsage;
    [IdlSequence(0L)]
    [ExplicitSerializationOrderNr(3)]
    public DiskInfo[] DiskInformation;

    public PlatformStat(double CpuTotalUsage, double MemTotalUsage, double NetMaxUsage, DiskInfo[] DiskInformation)
    {
      this.CpuTotalUsage = CpuTotalUsage;
      this.MemTotalUsage = MemTotalUsage;
      this.NetMaxUsage = NetMaxUsage;
      this.DiskInformation = DiskInformation;
    }
  }
}
