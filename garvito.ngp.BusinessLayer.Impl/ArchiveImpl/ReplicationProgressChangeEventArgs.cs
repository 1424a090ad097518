/*
 * Immutable event payload for a replication progress change: the current progress time, the begin
 * and end of the replicated range, and the state, all set once in the constructor.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
	using System;

	internal class ReplicationProgressChangeEventArgs : EventArgs
	{
		public ReplicationProgressChangeEventArgs(DateTime progressTime, DateTime beginTime, DateTime endTime, EReplicationProgressState state)
		{
			ProgressTime = progressTime;
			BeginTime = beginTime;
			EndTime = endTime;
			State = state;
		}

		public DateTime ProgressTime { get; private set; }

		public DateTime BeginTime { get; private set; }

		public DateTime EndTime { get; private set; }

		public EReplicationProgressState State { get; private set; }
	}
}
