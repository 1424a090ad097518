/*
 * Declares a public contract for replication-capable archive bindings that also support offline
 * analytics. It exposes VMDA sources, the analytics state, a state-change event, and factories for
 * analytics and replication progress trackers. An internal extension adds ways to add analytics
 * channels, generate backup storage source ids, stop backup sources and push a new analytics
 * state.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer.Archive;
using Drarerex.Logging;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using garvito.ru.InfraServer._New;
using MMSTORAGE_CONFIGURATOR;
using System.Collections;
using garvito.ngp.Common;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    public interface IOfflineAnaliticsSupported : IReplicationArchiveBinding, IArchiveBinding, IDisposable
    {
        event EventHandler<ReplicationStateEventArgs> AnalyticsStateChanged;

        IEnumerable<IVmdaSource> OfflineAnaliticsVmdaSources { get; }

        ReplicationState OfflineAnalyticsState { get; }

        IReplicationProgressTracker CreateOfflineAnalyticsProgressTracker();

        IReplicationProgressTracker CreateReplicationTracker();
    }

    internal interface IOfflineAnaliticsSupportedImpl : IOfflineAnaliticsSupported, IReplicationArchiveBinding, IArchiveBinding, IDisposable
    {
        void AddOfflineAnaliticsChannel(string vmdaAccessPoint, string oring);

        /// <summary>
        /// The id is derived from a pair: the media origin and the replication source it is backed
        /// up from.
        /// </summary>
        Guid GenerateBackupStorageSourceId(string mediaOrigin, string replicationSource);

        void StopBackupSources();

        void NotifyOfflineAnalyticsState(EOfflineAnalyticsState state);
    }
}
