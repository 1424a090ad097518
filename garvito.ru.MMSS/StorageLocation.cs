/*
 * Holds two small structs. StorageLocation holds a host name and a process id and is returned by
 * StorageSource.GetLocationInfo. Storage.ResetPrerecordings takes a list of ContextPrerecording
 * values.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/StorageLocation:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()][Ch.Elca.Iiop.Idl.IdlStruct()]public struct StorageLocation : Ch.Elca.Iiop.Idl.IIdlEntity {
  /// <summary>
  /// HostName goes first as a narrow IDL string, then ProcessId as a 32-bit int.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
  [Ch.Elca.Iiop.Idl.StringValue()]
  [Ch.Elca.Iiop.Idl.WideChar(false)]public string HostName;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public int ProcessId;
  public StorageLocation(string HostName, int ProcessId) {
  this.HostName = HostName;
  this.ProcessId = ProcessId;
  }
 }
}
namespace garvito.ru.MMSS{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/ContextPrerecording:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()][Ch.Elca.Iiop.Idl.IdlStruct()]public struct ContextPrerecording : Ch.Elca.Iiop.Idl.IIdlEntity {
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
  [Ch.Elca.Iiop.Idl.StringValue()]
  [Ch.Elca.Iiop.Idl.WideChar(false)]public string ContextName;
  /// <summary>
  /// An int like the StorageSource.Prerecording attribute, which a single source also lets callers
  /// set directly.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public int Prerecording;
  public ContextPrerecording(string ContextName, int Prerecording) {
  this.ContextName = ContextName;
  this.Prerecording = Prerecording;
  }
 }
}
