/*
 * Mutable holder of the latest replication progress. It starts in the Unknown state with all times
 * at DateTime.MinValue. Update overwrites it from change events, and Clone hands out snapshots.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    using System;

    internal class ReplicationProgressState
    {
		public ReplicationProgressState()
		{
			State = EReplicationProgressState.Unknown;
			ProgressTime = DateTime.MinValue;
			BeginTime = DateTime.MinValue;
			EndTime = DateTime.MinValue;
		}

		/// <summary>
		/// All four values are replaced together from the event; no field is merged or kept from
		/// the previous state.
		/// </summary>
		public void Update(ReplicationProgressChangeEventArgs args)
		{
			ProgressTime = args.ProgressTime;
			BeginTime = args.BeginTime;
			EndTime = args.EndTime;
			State = args.State;
		}

	    public DateTime ProgressTime { get; private set; }

		public DateTime BeginTime { get; private set; }

		public DateTime EndTime { get; private set; }

		public EReplicationProgressState State { get; private set; }

		/// <summary>
		/// A shallow MemberwiseClone gives an independent snapshot because every member is a
		/// DateTime or an enum value.
		/// </summary>
		public ReplicationProgressState Clone()
		{
			return MemberwiseClone() as ReplicationProgressState;
		}
    }
}
