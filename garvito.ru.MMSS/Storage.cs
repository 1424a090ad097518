/*
 * Declares the top-level storage contract. It reports failover mode and the temporary volume name,
 * and hands out the volumes and the storage, backup and replication sources as arrays of remote
 * references. It also resets prerecording per context and reports codecs, discarded samples and
 * recording figures. GetBackups and GetReplications return narrower types from the same
 * StorageSource hierarchy that GetSources returns.
 */
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Storage:1.0")]
 [Ch.Elca.Iiop.Idl.InterfaceType(Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface)]public interface Storage : Ch.Elca.Iiop.Idl.IIdlEntity {
		[Ch.Elca.Iiop.Idl.FromIdlName("IsFailoverMode")]
		bool IsFailoverMode {[Ch.Elca.Iiop.Idl.FromIdlName("_get_IsFailoverMode")]get;}
		/// <summary>
		/// Unlike the other strings in these contracts, this one is WideChar(true), so it travels
		/// as an IDL wstring.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("TempVolumeName")]
		[return: Ch.Elca.Iiop.Idl.WideChar(true)]
		[return: Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(true)]
		string TempVolumeName {[Ch.Elca.Iiop.Idl.FromIdlName("_get_TempVolumeName")][return: Ch.Elca.Iiop.Idl.WideChar(true)][return: Ch.Elca.Iiop.Idl.StringValue()]get;}
		[Ch.Elca.Iiop.Idl.FromIdlName("GetVolumes")]
		[return: Ch.Elca.Iiop.Idl.IdlSequence(0L)]
		garvito.ru.MMSS.Volume[] GetVolumes();
		[Ch.Elca.Iiop.Idl.FromIdlName("GetSources")]
		[return: Ch.Elca.Iiop.Idl.IdlSequence(0L)]
		garvito.ru.MMSS.StorageSource[] GetSources();
		[Ch.Elca.Iiop.Idl.FromIdlName("GetBackups")]
		[return: Ch.Elca.Iiop.Idl.IdlSequence(0L)]
		garvito.ru.MMSS.BackupSource[] GetBackups();
		[Ch.Elca.Iiop.Idl.FromIdlName("GetReplications")]
		[return: Ch.Elca.Iiop.Idl.IdlSequence(0L)]
		garvito.ru.MMSS.ReplicationSource[] GetReplications();
		/// <summary>
		/// TryLater is the only user exception declared here; the list pairs each context name with
		/// its prerecording value.
		/// </summary>
		[Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(garvito.ru.MMSS.Storage_package.TryLater))]
		[Ch.Elca.Iiop.Idl.FromIdlName("ResetPrerecordings")]
		void ResetPrerecordings([Ch.Elca.Iiop.Idl.IdlSequence(0L)]garvito.ru.MMSS.ContextPrerecording[] list);
		[Ch.Elca.Iiop.Idl.FromIdlName("GetSupportedKeyFrameOnlyCodecs")]
		[return: Ch.Elca.Iiop.Idl.IdlSequence(0L)]
		int[] GetSupportedKeyFrameOnlyCodecs();
		[Ch.Elca.Iiop.Idl.FromIdlName("PercentageOfDiscardedSamples")]
		int PercentageOfDiscardedSamples();
		[Ch.Elca.Iiop.Idl.FromIdlName("GetRecordingInformation")]
		garvito.ru.MMSS.RecordingInformation GetRecordingInformation(bool updateCache);
 }
}
