/*
 * Carries a replication state and an optional position timestamp in the events that report
 * replication and analytics progress.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    using System;
    using garvito.ngp.BusinessLayer.Archive;

    /// <summary>
    /// Provides data for replication state events.
    /// </summary>
    public class ReplicationStateEventArgs : EventArgs
    {
        /// <summary>
        /// Replication state.
        /// </summary>
        public ReplicationState State;

        /// <summary>
        /// Event timestamp in UTC.
        /// </summary>
        public long Timestamp;

        /// <summary>
        /// Initializes a new <see cref="garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationStateEventArgs"/> instance.
        /// </summary>
        /// <param name="state">State of replication</param>
        public ReplicationStateEventArgs(ReplicationState state)
        {
            State = state;
            // Zero means there is no position; the offline analytics tracker skips such events.
            Timestamp = 0;
        }

        /// <summary>
        /// Initializes a new <see cref="garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationStateEventArgs"/> instance.
        /// </summary>
        /// <param name="state">State of replication</param>
        /// <param name="timestamp">Timestamp in UTC</param>
        public ReplicationStateEventArgs(ReplicationState state, long timestamp)
        {
            State = state;
            // Stored as given; the trackers read it as milliseconds since 1900-01-01.
            Timestamp = timestamp;
        }

    }
}
