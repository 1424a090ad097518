/*
 * Declares a disposable controller for offline analytics over VMDA channels. It adds channels,
 * starts and stops analytics over a time range, reports state changes through an event, and
 * supplies progress trackers for analytics and for replication.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ru.MMSS;
using Drarerex.Logging;
using omg.org.CosTrading;
using Drarerex.BaseTypes;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal interface IOfflineChannelsController : IDisposable
    {
        event EventHandler<ReplicationStateEventArgs> AnalyticsStateChanged;

        IEnumerable<IVmdaSource> VmdaSources { get; }

        ReplicationState OfflineAnalitycsState { get; }

        /// <summary>
        /// Takes the channel's VMDA access point and its origin as two separate strings.
        /// </summary>
        void AddChannel(string vmdaAccessPoint, string orign);

        IReplicationProgressTracker GetOfflineAnalyticsProgressTracker();

        IReplicationProgressTracker GetReplicationProgressTracker();

        void StartAnalitycs(DateTime beginTime, DateTime endTime);

        void StopAnalitycs(bool isPlanned);
    }
}
