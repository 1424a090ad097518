/*
 * Creates and removes offline analytics units that process video replicated into a backup archive,
 * and keeps the first VMDA metadata database of the host in step with the data sources those units
 * publish. Both public entry points pass every live channel of the binding through
 * processOfflineAnalytics. That method finds the live storage source of the channel in the source
 * archive and hands it, with the channel, to a per-channel delegate. Creation asks the trading
 * service for the detectors running on the live camera and copies them into a new unit as settings
 * providers. Removal finds the backup source and its event suppliers, stops and deletes the unit,
 * and drops its VMDA channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer.Archive;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using garvito.ngp.Component;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using omg.org.CosTrading;
using Drarerex.Ngp.BusinessLayer.Configuration;
using omg.org.CosNaming;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.Common.Logging;
using MMSTORAGE_CONFIGURATOR;
using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer.Impl
{
    class OfflineAnalyticsManager
    {
        /// <summary>
        /// The only state the class holds; every lookup goes to the trading service at the time of
        /// the call.
        /// </summary>
        private readonly TradingHelper _tradinghelper;

        public OfflineAnalyticsManager(TradingHelper tradingHelper)
        {
            _tradinghelper = tradingHelper;
        }

        /// <summary>
        /// Per-channel work: the first argument is the access point of the live storage source
        /// found for the channel, the second is the live channel itself.
        /// </summary>
        private delegate void WorkDelegate(string replSource, string channel);

        public void TryToCreate(IOfflineAnaliticsSupportedImpl binding, IArchive archive, Host host)
        {
            GuardBl.ArgumentNotNull(binding, "binding");

            processOfflineAnalytics(binding, archive, (replSource, channel) =>
            {
                // Builds the access point of the backup storage source under the archive's federal
                // application name, as "/Sources/src." followed by the id that the binding derives
                // from the channel and the live source.
                string _storageSource =
                    buildStorageSourceAP(binding.GenerateBackupStorageSourceId(channel, replSource), archive);

                // рассчет на то, что analytics всегда работает в одном экземпляре с реплишином архивом
                var _analyticsId = findLiveAnalytics(channel);
                // When no live detectors run on the camera there is nothing to replay, so no unit
                // is created for this channel.
                if (!_analyticsId.Any())
                    return;


                Log.Info("About to create OfflineAnalyticsUnit for {0} and setting provider {1}", _storageSource,
                    _analyticsId);

                var rnc = new RelativeNamesConverter(archive.Name);
                // The name is qualified relative to the archive and made unique with a GUID in "N"
                // format (32 hex digits, no hyphens), so repeated calls never produce the same
                // unit name.
                var name = rnc.Qualify("OfflineAnalytics." + Guid.NewGuid().ToString("N"));
                var offlineAnalyticsUnit = new OfflineAnalyticsUnit((IAdminHelper)host.AdminHelper, name, true)
                {
                    Source = _storageSource,
                    SettingsProviders = _analyticsId,
                    Enabled = true
                };
                // Saving comes first; the offers and VMDA endpoints read below are taken from this
                // saved unit.
                offlineAnalyticsUnit.Save();

                // The unit's offers are attached to the current admin transaction under the
                // archive name.
                host.AdminHelper.Transaction.TryAddCustomData(archive.Name, offlineAnalyticsUnit.Offers);

                List<OfflineAnalyticsUnit.VmdaEndpointInfo> vmdaEndpoints = offlineAnalyticsUnit.GetVmdaEndpoints();
                // Every endpoint becomes a channel of the binding, but only endpoints of type Vmda
                // are also added as sources of the VMDA database.
                foreach (var endpointInfo in vmdaEndpoints)
                {
                    binding.AddOfflineAnaliticsChannel(endpointInfo.AccessPoint, endpointInfo.Origin);

                    if (endpointInfo.Type == AppDataType.Vmda)
                        addVmdaChannel(host, endpointInfo.AccessPoint);

                    Log.Info("Created OfflineAnalyticsUnit : {0}", name);
                }

                // A unit that publishes no endpoints is still registered, under its own name and
                // with an empty origin, so every created unit leaves at least one channel in the
                // binding.
                if (vmdaEndpoints.Count == 0)
                    binding.AddOfflineAnaliticsChannel(name, "");
            });
        }

        /// <summary>
        /// Finds the BackupSource offer that reserves the given live source inside the given
        /// storage and returns its access point; TryToRemove uses it to get from a live source to
        /// the backup source made for it.
        /// </summary>
        private string findBackupStorageSource(string replSource, string storageAP)
        {
            var props = new Dictionary<string, string>();
            props[OffersPropertyNames.PropertyName.RESERVE_SOURCE] = replSource;
            props[OffersPropertyNames.PropertyName.STORAGE] = storageAP;

            var backupSources = _tradinghelper.GetApplicationOffersByFieldsValue(ThOfferType.Make("BackupSource"), props);
            Offer offer = backupSources.FirstOrDefault();
            return offer.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ACCESS_POINT);
        }

        public void TryToRemove(IOfflineAnaliticsSupportedImpl binding, IArchive archive, Host host)
        {
            processOfflineAnalytics(binding, archive, (replSource, channel) =>
            {
                // The archive name acts as the storage here and is matched against the STORAGE
                // property of the backup source offer.
                var storageSource = findBackupStorageSource(replSource, archive.Name);
                var eventSuppliers = FindOfflineEventSuppliersByBackupSource(_tradinghelper, storageSource);
                
                // No event suppliers on the backup source means no offline unit exists for it, and
                // the channel is left untouched.
                if (!eventSuppliers.Any())
                    return;

                Log.Info("About to remove OfflineAnalyticsUnit for {0}", storageSource);

                var vmdaAccessPoints = FindOfflineAnalyticsVmdaSources(storageSource, _tradinghelper);
                // The unit and its VMDA sources are removed first; only after that are the
                // matching channels taken off the binding.
                removeOfflineAnalytics(vmdaAccessPoints, eventSuppliers, host);

                foreach (var endpoint in vmdaAccessPoints)
                    binding.RemoveChannel(endpoint);

                Log.Info("Removed OfflineAnalyticsUnit : {0}", storageSource);
            });
        }

        /// <summary>
        /// Returns the access points of all ApplicationDataSource offers whose data supplier is the
        /// given storage source.
        /// </summary>
        public static List<string> FindOfflineAnalyticsVmdaSources(string storageSource, TradingHelper trading)
        {
            var offers = trading.GetApplicationOffersByPredicate(ThOfferType.Make("ApplicationDataSource"),
                o => o.GetDataSupplier() == storageSource);
            return offers.Select(o => o.GetAccessPoint()).ToList();
        }

        /// <summary>
        /// Returns the access points of the DetectorEventSupplier offers whose media_source is the
        /// backup source.
        /// </summary>
        public static List<string> FindOfflineEventSuppliersByBackupSource(TradingHelper trading, string backupSource)
        {
            var offers = trading.GetApplicationOffersByFieldValue(ThOfferType.Make("DetectorEventSupplier"), "media_source", backupSource);
            var eventSources = offers.Select(f => f.GetAccessPoint());
            return eventSources.ToList();
        }

        /// <summary>
        /// Looks up the backup source whose origin is the camera and takes the first match. Returns
        /// an empty string, not null, when there is none.
        /// </summary>
        public static string FindBackupSourceByCamera(TradingHelper trading, string cameraAP)
        {
            var filter = new Dictionary<string, string>();
            filter[OffersPropertyNames.PropertyName.ORIGIN] = cameraAP;
            var backupSources = trading.GetApplicationOffersByFieldsValue(ThOfferType.Make("BackupSource"), filter);
            if (backupSources.Length == 0)
                return string.Empty;
            var backupsource = backupSources.FirstOrDefault();
            return backupsource.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ACCESS_POINT);
        }

        /// <summary>
        /// Chains the two lookups and returns an empty list when the camera has no backup source.
        /// </summary>
        public static List<string> FindOfflineEventSuppliersByCamera(TradingHelper trading, string cameraAP)
        {
            var backupSource = FindBackupSourceByCamera(trading, cameraAP);
            if (string.IsNullOrEmpty(backupSource))
                return new List<string>();
            return FindOfflineEventSuppliersByBackupSource(trading, backupSource);
        }

        /// <summary>
        /// Only the first VMDA database of the host is used, and the call does nothing when there
        /// is none. The source is added only if it is not already present, and the unit is saved
        /// only when it changed.
        /// </summary>
        private static void addVmdaChannel(Host host, string vmdaEnpoint)
        {
            var vmdaDb = host.VmdaDatabases.FirstOrDefault() as VmdaDatabase;
            if (vmdaDb == null)
                return;

            if (!vmdaDb.Unit.Value.Sources.Contains(vmdaEnpoint))
            {
                vmdaDb.Unit.Value.Sources.Add(vmdaEnpoint);
                vmdaDb.Unit.Value.Save();
            }
        }

        /// <summary>
        /// Removes each listed source that is present, then saves the unit once at the end, even
        /// when nothing was removed.
        /// </summary>
        private static void removeVmdaChannel(Host host, List<string> vmdaEnpoints)
        {
            var vmdaDb = host.VmdaDatabases.FirstOrDefault() as VmdaDatabase;
            if (vmdaDb == null)
                return;

            foreach (var endpoint in vmdaEnpoints)
            {
                if (vmdaDb.Unit.Value.Sources.Contains(endpoint))
                    vmdaDb.Unit.Value.Sources.Remove(endpoint);
            }

            vmdaDb.Unit.Value.Save();
        }

        /// <summary>
        /// For each endpoint, cleans up the data stored under "vmda_schema" in the first VMDA
        /// database; a null list or a missing database does nothing.
        /// </summary>
        private static void cleanupVmdaChannel(Host host, List<string> vmdaEndpoints)
        {
            var vmdaDb = host.VmdaDatabases.FirstOrDefault() as VmdaDatabase;
            if (vmdaDb == null)
                return;

            if (vmdaEndpoints == null)
                return;

            foreach (var endpoint in vmdaEndpoints)
                vmdaDb.Cleanup(endpoint, "vmda_schema");
        }

        private static void removeOfflineAnalytics(List<string> vmdaAccessPoints, List<string> eventSuppliersList, Host host)
        {
            // The unit is found through its first event supplier: clearing the access point part
            // of that name leaves the path of the unit object itself.
            var path = ObjectName.Parse(eventSuppliersList.First())
                .ReplaceAccessPoint(string.Empty)
                .ToCosName();
            // Execution is stopped before the object is deleted, and the VMDA sources are dropped
            // from the database unit before their stored data is cleaned up.
            host.AdminHelper.ExecutionManager.Stop(path, false);
            host.AdminHelper.DeleteObject(path);
            removeVmdaChannel(host, vmdaAccessPoints);
            cleanupVmdaChannel(host, vmdaAccessPoints);
        }

        private static string buildStorageSourceAP(Guid sourceId, IArchive archive)
        {
            return
                ObjectName.Parse(archive.Name).FederalApplicationName + "/Sources/src." +
                MMSTORAGE_CONFIGURATOR.Configuration.MakeStorageSourceId(sourceId);
        }

        private void processOfflineAnalytics(IOfflineAnaliticsSupportedImpl binding, IArchive archive, WorkDelegate work)
        {
            foreach (var channel in binding.AccessPoints)
            {
                // Each channel runs in its own try block, so an exception from the work on one
                // channel is logged and the loop goes on with the next.
                try
                {
                    var storageSource = findStorageSource(channel, binding.SourceArchiveName);
                    if (string.IsNullOrEmpty(storageSource))
                    {
                        Log.Info("Can't find storage source to create OfflineAnalytics. Channel = {0}", channel);
                        continue;
                    }

                    work(storageSource, channel);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Failed to process offline analytics: channel = {0}  Archive= {1}", channel, binding.SourceArchiveName);
                }
            }
        }

        private string findStorageSource(string liveChannel, string storageAp)
        {
            // Picks the StorageSource offer that records the live channel into the given storage.
            // Offers carrying REPLICATION_SOURCE are excluded, so a replica is never chosen.
            // Returns an empty string when nothing matches.
            var sources = _tradinghelper.GetApplicationOffersByPredicate(
                ThOfferType.Make("StorageSource"),
                o => o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE) == storageAp
                            && !o.ContainsProperty(OffersPropertyNames.PropertyName.REPLICATION_SOURCE)
                            && o.GetOrigin() == liveChannel);
            if (!sources.Any())
                return string.Empty;

            return sources.First().GetAccessPoint();
        }

        private IEnumerable<string> GetAppDataSourceTypesForDetector(string eventSupplier)
        {
            var offers = _tradinghelper.GetApplicationOffersByFieldValue(ThOfferType.Make("ApplicationDataSource"), "parent_detector", eventSupplier);
            // Reads the MIME type of each ApplicationDataSource whose parent_detector is the given
            // detector.
            return offers.Select(o => o.properties.First(p => p.name == OffersPropertyNames.PropertyName.MIME_TYPE).value.Value.ToString());
        }

        private List<LiveDetector> findLiveAnalytics(string liveChannel)
        {
            var result = new List<LiveDetector>();

            var trading = _tradinghelper;
            var fromSource = trading.GetApplicationOffersByFieldValue(ThOfferType.Make("VideoSource"), "media_source", liveChannel);
            if (!fromSource.Any())
                return result;

            // The origin is the camera behind the live channel, and every VideoSource offer with
            // that origin is one of its streams. For example, a camera with a main stream and a
            // sub stream yields both access points, so a detector on the sub stream is found even
            // when the channel is the main stream.
            var origin = fromSource.First().GetOrigin();

            var origins = trading.GetApplicationOffersByFieldValue(ThOfferType.Make("VideoSource"), OffersPropertyNames.PropertyName.ORIGIN, origin)
                .Select(o => o.GetAccessPoint())
                .ToList();
            // Keeps the detectors whose media_source is any stream of that camera.
            var offers = trading.GetApplicationOffersByPredicate(ThOfferType.Make("DetectorEventSupplier"), 
                o => origins.Contains(o.GetPropertyValueAs<string>("media_source")));
            foreach (var offer in offers)
            {
                LiveDetector liveDetector = new LiveDetector();
                string sAppAP = offer.GetAccessPoint();
                liveDetector.ShortAppName = ObjectName.Parse(sAppAP).ObjectTypeDotId;
                liveDetector.AppDataSourceTypes = new List<AppDataType>();
                foreach (var appDataSourceType in GetAppDataSourceTypesForDetector(sAppAP))
                    liveDetector.AppDataSourceTypes.Add(AppDataUtils.ConvertMimeType(appDataSourceType));

                // Child detectors of this detector are DetectorEventSupplier offers whose
                // parent_detector is its access point; each child's data type comes from the
                // access point id of its own media_source.
                var appDataSrcs = trading.GetApplicationOffersByFieldValue(
                    ThOfferType.Make("DetectorEventSupplier"), 
                    "parent_detector", 
                    sAppAP);

                liveDetector.AppDataDetectors = new List<AppDataDetector>();
                foreach (var appDataSrcsOffer in appDataSrcs)
                {
                    string appDataSrcAP = appDataSrcsOffer.properties.First(p => p.name.ToString() == "media_source").value.Value.ToString();
                    liveDetector.AppDataDetectors.Add(new AppDataDetector
                    {
                        ShortAppName = ObjectName.Parse(appDataSrcsOffer.GetAccessPoint()).ObjectTypeDotId,
                        Type = AppDataUtils.ConvertMimeType(ObjectName.Parse(appDataSrcAP).AccessPointId)
                    });
                }

                result.Add(liveDetector);
            }
            return result;
        }
    }
}
