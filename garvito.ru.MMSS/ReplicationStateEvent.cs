/*
 * Carries one replication state change for a destination track: a narrow string naming the track,
 * an EReplicationState marshalled as its ordinal, and a long timestamp.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.IdlStruct()]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/ReplicationStateEvent:1.0")]
 public struct ReplicationStateEvent : Ch.Elca.Iiop.Idl.IIdlEntity {
  /// <summary>
  /// WideChar(false) sends the track as an IDL string rather than a wstring, so the peer must
  /// declare the field the same way.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
  [Ch.Elca.Iiop.Idl.StringValue()]
  [Ch.Elca.Iiop.Idl.WideChar(false)]public string DestinationTrack;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public garvito.ru.MMSS.EReplicationState State;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]public long Timestamp;
  public ReplicationStateEvent(string DestinationTrack, garvito.ru.MMSS.EReplicationState State, long Timestamp) {
  this.DestinationTrack = DestinationTrack;
  this.State = State;
  this.Timestamp = Timestamp;
  }
 }
}
