/*
 * Acts as the offline-analytics controller for an archive binding that cannot run centralized
 * analysis itself. Every analytics member is a stub: it logs a warning, returns null or an empty
 * sequence, reports NO_OFFLINE_ANALITYCS, or drops event subscriptions. The one working path is
 * the replication progress tracker. The constructor resolves the source storage's access point
 * once from the host's trading offers. GetReplicationProgressTracker then looks up the binding's
 * own replication offer and pairs both access points in a new ReplicationProgressTracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Channels
{
    /// <summary>
    /// Дефолтная реализация интерфейса создания оффлайн каналов для централизованного анализа
    /// </summary>
    internal class DefaultOfflineChannelsController : IOfflineChannelsController
    {
        #region Implementation of IOfflineChannelsController
        private readonly Host _hostImpl;
        private readonly IOfflineAnaliticsSupportedImpl _binding;
        /// <summary>
        /// Source storage access point, resolved once in the constructor. It stays an empty string
        /// when no offer matches, and that empty value is still passed to every tracker created
        /// later.
        /// </summary>
        private readonly string _backupSource;

        /// <summary>
        /// Looks up a "StorageSource" offer that describes the binding's source archive and returns
        /// its ACCESS_POINT property, or an empty string when there is none.
        /// </summary>
        private string getBackupSource(IReplicationArchiveBinding binding)
        {
            var sources = _hostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("StorageSource"),
                (o =>
                    {
                        // An offer qualifies only if its STORAGE property equals the source
                        // archive name and it has no REPLICATION_SOURCE property at all, so
                        // replicated storages for the same name are excluded.
                        if (
                            garvito.ngp.Component.Trading.GetPropertyValueAs<string>(o,
                                OffersPropertyNames.PropertyName.STORAGE, false) == binding.SourceArchiveName
                            && !garvito.ngp.Component.Trading.ContainsProperty(o, OffersPropertyNames.PropertyName.REPLICATION_SOURCE))
                        {
                            return true;
                        }
                        return false;
                    })
                );

            // No match is only logged at debug level; the controller is still constructed, with an
            // empty backup source.
            if (!sources.Any())
            {
                Log.Debug("Can't get offer for embedded storage <{0}>", binding.SourceArchiveName);
                return string.Empty;
            }

            // If several offers qualify, the first one returned by the trading helper wins.
            return garvito.ngp.Component.Trading.GetPropertyValueAs<string>(sources.First(),
                OffersPropertyNames.PropertyName.ACCESS_POINT, false);
        }

        public DefaultOfflineChannelsController(Host hostImpl, IOfflineAnaliticsSupportedImpl binding)
        {
            this._hostImpl = GuardBl.ArgumentNotNull(hostImpl, "hostImpl");
            this._binding = GuardBl.ArgumentNotNull(binding, "binding");
            // Must run after _binding is assigned, because the lookup reads the binding's source
            // archive name.
            _backupSource = getBackupSource(_binding);
        }

        /// <summary>
        /// Источники для анализа
        /// </summary>
        public IEnumerable<IVmdaSource> VmdaSources
        {
            get
            {
                return Enumerable.Empty<IVmdaSource>();
            }
        }

        public event EventHandler<ReplicationStateEventArgs> AnalyticsStateChanged
        {
            // Handlers are discarded, so subscribers to AnalyticsStateChanged are never called.
            add { }
            remove { }
        }

        /// <summary>
        /// Добавить вмда источник для анализа
        /// </summary>
        /// <param name="vmdaAccessPoint">точка доступа для анализа</param>
        /// <param name="orign">источник</param>
        public void AddChannel(string vmdaAccessPoint, string orign)
        {
            Log.Warn("Can't add channel to replication from not embedded storage");
        }
        
        /// <summary> 
        /// Прогресс трекер для централизованного анализа
        /// </summary>
        /// <returns></returns>
        public IReplicationProgressTracker GetOfflineAnalyticsProgressTracker()
        {
            Log.Warn("Can't get progress tracker for replication from not embedded storage");
            // Callers must handle null; this controller never provides an analytics tracker.
            return null;
        }

        /// <summary>
        /// Прогресс трекер для импорта
        /// </summary>
        /// <returns></returns>
        public IReplicationProgressTracker GetReplicationProgressTracker()
        {
            // The offer type depends on the write mode: MIRROR looks for "BackupSource" offers,
            // and any other mode looks for "StorageSource".
            string offerType = this._binding.WriteMode == ArchiveWriteMode.MIRROR ? "BackupSource" : "StorageSource";
            // Both STORAGE (archive name) and BINDING_NAME (binding name) must match, so only this
            // binding's own offer for this archive is taken.
            var sources = _hostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make(offerType),
                                                                                    (o =>
                                                                                     garvito.ngp.Component.Trading.GetPropertyValueAs<
                                                                                         string>(o,
                                                                                                 OffersPropertyNames.
                                                                                                     PropertyName
                                                                                                     .STORAGE,
                                                                                                 false) ==
                                                                                     _binding.Archive.Name && garvito.ngp.Component.Trading.GetPropertyValueAs<string>(o,
                                                                                                 OffersPropertyNames.
                                                                                                     PropertyName
                                                                                                     .BINDING_NAME,
                                                                                                 false) ==
                                                                                     _binding.Name)
                                                                                    );

            // A missing replication offer yields null rather than a tracker with an empty access
            // point.
            if (!sources.Any())
            {
                Log.Error("Can't get replication source");
                return null;
            }

            // The tracker gets the precomputed source access point, then the access point of the
            // first matching replication offer, then the host.
            return new ReplicationProgressTracker(_backupSource,
                                                  garvito.ngp.Component.Trading.GetPropertyValueAs<string>(
                                                      sources.First(),
                                                      OffersPropertyNames.PropertyName.ACCESS_POINT, false), _hostImpl);
        }

        /// <summary>
        /// Запуск аналитики
        /// </summary>
        public void StartAnalitycs(DateTime beginTime, DateTime endTime)
        {
            Log.Warn("Can't start analitycs for replication from not embedded storage");
        }

        /// <summary>
        /// Остановка аналитики
        /// </summary>
        public void StopAnalitycs(bool isPlanned)
        {
            Log.Warn("Can't stop analitycs for replication from not embedded storage");
        }

        public ReplicationState OfflineAnalitycsState
        {
            get
            {
                // Fixed value: this controller never reports any other analytics state.
                return ReplicationState.NO_OFFLINE_ANALITYCS;
            }
        }
        #endregion

        /// <summary>
        ///   Освобождает неуправляемые ресурсы, используемые объектом,
        ///   и опционально освобождает управляемые ресурсы.
        /// </summary>
        public void Dispose()
        {
            // nothing
        }
    }
}
