/*
 * Declares the replication contract: ReplicationSource adds GetRestProgress to StorageSource, and
 * its reply struct carries the passed time, the remaining time in milliseconds and the worker
 * Guid.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/GetRestProgressReply:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()][Ch.Elca.Iiop.Idl.IdlStruct()]public struct GetRestProgressReply : Ch.Elca.Iiop.Idl.IIdlEntity {
  /// <summary>
  /// PassedTime goes first on the wire, RemainingTimeMs second and WorkerId third, as the order
  /// numbers set; the constructor takes its parameters in the same order.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]public long PassedTime;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public long RemainingTimeMs;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]public garvito.ru.Notification.Guid WorkerId;
  public GetRestProgressReply(long PassedTime, long RemainingTimeMs, garvito.ru.Notification.Guid WorkerId) {
  this.PassedTime = PassedTime;
  this.RemainingTimeMs = RemainingTimeMs;
  this.WorkerId = WorkerId;
  }
 }
}
namespace garvito.ru.MMSS{
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/ReplicationSource:1.0")]
 [Ch.Elca.Iiop.Idl.InterfaceType(Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface)]public interface ReplicationSource : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.MMSS.StorageSource {
		/// <summary>
		/// The long time argument travels as an IDL long long, and the result comes back as one
		/// struct rather than through out parameters.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("GetRestProgress")]
		garvito.ru.MMSS.GetRestProgressReply GetRestProgress(long time);
 }
}
