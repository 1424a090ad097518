/*
 * Wraps a single int in its own IDL struct, so it marshals as one 32-bit field but keeps a
 * distinct type; StorageSource.GetRelevantHistoryRange takes it as the relevance threshold.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Days:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()][Ch.Elca.Iiop.Idl.IdlStruct()]public struct Days : Ch.Elca.Iiop.Idl.IIdlEntity {
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]public int value;
  public Days(int value) {
  this.value = value;
  }
 }
}
