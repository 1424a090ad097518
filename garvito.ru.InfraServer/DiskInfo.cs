/*
 * One disk's name and two 64-bit counts, marshalled as an IDL struct in the order Name, Capacity,
 * FreeSpace, with the name as a wide string. Nothing here checks that FreeSpace is non-negative or
 * stays within Capacity.
 */
using Ch.Elca.Iiop.Idl;
using System;
using System.Runtime.InteropServices;

namespace garvito.ru.InfraServer
{
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct]
  [RepositoryID("IDL:garvito.ru/InfraServer/DiskInfo:1.0")]
  [ExplicitSerializationOrdered]
  public struct DiskInfo : IIdlEntity
  {
    [WideChar(true)]
    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    public string Name;
    [ExplicitSerializationOrderNr(1)]
    public long Capacity;
    [ExplicitSerializationOrderNr(2)]
    public long FreeSpace;

    public DiskInfo(string Name, long Capacity, long FreeSpace)
    {
      this.Name = Name;
      this.Capacity = Capacity;
      this.FreeSpace = FreeSpace;
    }
  }
}
