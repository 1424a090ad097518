/*
 * Carries five int figures about recording, returned by Storage.GetRecordingInformation and
 * marshalled in the order their order numbers give.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/RecordingInformation:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()][Ch.Elca.Iiop.Idl.IdlStruct()]public struct RecordingInformation : Ch.Elca.Iiop.Idl.IIdlEntity {
  /// <summary>
  /// Order numbers 0 to 4 must stay in step with the peer's struct; the constructor takes the
  /// values in that same order, so swapping two int arguments compiles but puts the values into the
  /// wrong fields.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]public int systemSize;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public int recordingSize;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]public int recordingRate;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]public int capacity;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]public int lastUpdate;
  public RecordingInformation(int systemSize, int recordingSize, int recordingRate, int capacity, int lastUpdate) {
  this.systemSize = systemSize;
  this.recordingSize = recordingSize;
  this.recordingRate = recordingRate;
  this.capacity = capacity;
  this.lastUpdate = lastUpdate;
  }
 }
}
