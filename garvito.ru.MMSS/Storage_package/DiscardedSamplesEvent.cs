/*
 * Carries an archive name and a percentage of discarded samples as one event struct, with the name
 * first and percents second on the wire.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS.Storage_package{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Storage/DiscardedSamplesEvent:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()][Ch.Elca.Iiop.Idl.IdlStruct()]public struct DiscardedSamplesEvent : Ch.Elca.Iiop.Idl.IIdlEntity {
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
  [Ch.Elca.Iiop.Idl.StringValue()]
  [Ch.Elca.Iiop.Idl.WideChar(false)]public string ArchiveName;
  /// <summary>
  /// An int, like the result of Storage.PercentageOfDiscardedSamples; nothing here limits it to the
  /// range 0 through 100.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public int percents;
  public DiscardedSamplesEvent(string ArchiveName, int percents) {
  this.ArchiveName = ArchiveName;
  this.percents = percents;
  }
 }
}
