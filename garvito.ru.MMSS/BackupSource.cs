/*
 * Declares the remote contract for backup sources, which travels over IIOP and is matched on each
 * side by CORBA repository ids. A caller passes time intervals to MakeBackup and gets back a
 * MakeBackupReply holding a task Guid and a worker Guid, or a WrongInterval user exception.
 * CancelBackup takes one Guid, CancelAllBackups takes none, and IsBackupInProgress returns a bool.
 * BackupSource extends ReplicationSource, so every backup source also offers GetRestProgress and
 * all the StorageSource operations.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/MakeBackupReply:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()][Ch.Elca.Iiop.Idl.IdlStruct()]public struct MakeBackupReply : Ch.Elca.Iiop.Idl.IIdlEntity {
  /// <summary>
  /// TaskId is marshalled first and WorkerId second; the order numbers fix the field order on the
  /// wire, not the declaration order or the Auto memory layout.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]public garvito.ru.Notification.Guid TaskId;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public garvito.ru.Notification.Guid WorkerId;
  public MakeBackupReply(garvito.ru.Notification.Guid TaskId, garvito.ru.Notification.Guid WorkerId) {
  this.TaskId = TaskId;
  this.WorkerId = WorkerId;
  }
 }
}
namespace garvito.ru.MMSS.BackupSource_package{
 [System.Serializable()]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/BackupSource/WrongInterval:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]public class WrongInterval : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
   base.GetObjectData(info, context);
  }
  /// <summary>
  /// Deserialization constructor paired with GetObjectData; with no fields of its own, both just
  /// defer to the base class.
  /// </summary>
  protected WrongInterval(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }
 public WrongInterval () : base() {}
}
}
namespace garvito.ru.MMSS{
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/BackupSource:1.0")]
 [Ch.Elca.Iiop.Idl.InterfaceType(Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface)]public interface BackupSource : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.MMSS.ReplicationSource {
		[Ch.Elca.Iiop.Idl.FromIdlName("ReserveSource")]
		[return: Ch.Elca.Iiop.Idl.StringValue()]
		[return: Ch.Elca.Iiop.Idl.WideChar(false)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		string ReserveSource {[Ch.Elca.Iiop.Idl.FromIdlName("_get_ReserveSource")][return: Ch.Elca.Iiop.Idl.StringValue()][return: Ch.Elca.Iiop.Idl.WideChar(false)]get;}
		/// <summary>
		/// WrongInterval is the only user exception declared for this operation; the intervals
		/// travel as an unbounded IDL sequence.
		/// </summary>
		[Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(garvito.ru.MMSS.BackupSource_package.WrongInterval))]
		[Ch.Elca.Iiop.Idl.FromIdlName("MakeBackup")]
		garvito.ru.MMSS.MakeBackupReply MakeBackup([Ch.Elca.Iiop.Idl.IdlSequence(0L)]garvito.ru.MMSS.StorageSource_package.Interval[] intervals);
		[Ch.Elca.Iiop.Idl.FromIdlName("CancelBackup")]
		void CancelBackup(garvito.ru.Notification.Guid id);
		[Ch.Elca.Iiop.Idl.FromIdlName("CancelAllBackups")]
		void CancelAllBackups();
		[Ch.Elca.Iiop.Idl.FromIdlName("IsBackupInProgress")]
		bool IsBackupInProgress();
 }
}
