/*
 * Carries thirteen volume figures in one struct, marshalled strictly by order numbers 0 through
 * 12. The fields are a version, block sizes and counts, a format time string, a read-only flag,
 * read, write and cache figures as floats, a progress short, and a system size.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS.Volume_package{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Volume/VolumeStatistics:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()][Ch.Elca.Iiop.Idl.IdlStruct()]public struct VolumeStatistics : Ch.Elca.Iiop.Idl.IIdlEntity {
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]public int nVersion;
  /// <summary>
  /// The two block sizes are 64-bit longs and the three counts below are 32-bit ints; in C#, a size
  /// multiplied by a count promotes to long.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public long blockSize;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]public long blockUserSize;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]public int blocksCount;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]public int usedBlocksCount;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(5)]public int maxBlocksCount;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(6)]
  [Ch.Elca.Iiop.Idl.StringValue()]
  [Ch.Elca.Iiop.Idl.WideChar(false)]public string ptFormatTime;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(7)]public bool bReadOnly;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(8)]public float readPending;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(9)]public float writePending;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(10)]public float cacheSize;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(11)]public short nProgress;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(12)]public int systemSize;
  /// <summary>
  /// Arguments follow the order numbers exactly; several neighbours are ints or floats, so a
  /// swapped argument compiles without error and marshals into the wrong field.
  /// </summary>
  public VolumeStatistics(int nVersion, long blockSize, long blockUserSize, int blocksCount, int usedBlocksCount, int maxBlocksCount, string ptFormatTime, bool bReadOnly, float readPending, float writePending, float cacheSize, short nProgress, int systemSize) {
  this.nVersion = nVersion;
  this.blockSize = blockSize;
  this.blockUserSize = blockUserSize;
  this.blocksCount = blocksCount;
  this.usedBlocksCount = usedBlocksCount;
  this.maxBlocksCount = maxBlocksCount;
  this.ptFormatTime = ptFormatTime;
  this.bReadOnly = bReadOnly;
  this.readPending = readPending;
  this.writePending = writePending;
  this.cacheSize = cacheSize;
  this.nProgress = nProgress;
  this.systemSize = systemSize;
  }
 }
}
