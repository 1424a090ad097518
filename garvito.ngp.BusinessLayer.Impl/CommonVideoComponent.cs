/*
 * Base class that lets a video component find, through trading offers, the detectors and VMDA data
 * sources fed by its channels, and that tracks which archives hold a binding for it. Subclasses
 * supply the default video channel, the equipment binding and the saving of the default archive.
 * The quality and auxiliary channel properties built on these give the access points used to
 * filter offers. Each source collection and the detector provider is built on first read under its
 * own lock and can be refreshed later. Archive state is recomputed on each read and reported
 * through ArchiveStateChanged only when it differs from the last value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ngp.mmss.Monitor;
using garvito.ru.MMSS.Export;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Derived classes must implement DefaultVideoChannel, bindComponents and SaveDefaultArchive.
    /// The other channel properties fall back to DefaultVideoChannel or null unless overridden.
    /// </summary>
    internal abstract class CommonVideoComponent : IDisposable
    {
        private readonly Host _host;   // node host
        /// <summary>
        /// Its Name is the key for archive bindings, DefaultArchiveTag offers and the camera lists
        /// of the realtime recognizers.
        /// </summary>
        private readonly IVideoComponentInternal _parentComponent;
        /// <summary>
        /// Cleared as a whole when an archive binding is updated, and pruned by archive-name
        /// substring in ResetArchiveChannel.
        /// </summary>
        private readonly Dictionary<string, IGrabberChannel> _archivesChannelsCache;
        /// <summary>
        /// Guards the default archive access point and the archive state computation. The same
        /// thread may take it again, for example findDefaultArchive reading Archives, because
        /// Monitor locks are reentrant.
        /// </summary>
        private readonly object _lockArchives = new object();
        /// <summary>
        /// Each lazily built collection has its own lock, so first reads of different source kinds
        /// do not wait on each other.
        /// </summary>
        private readonly object _vmdaSourcesLock = new object();
        private readonly object _lockDetectors = new object();
        private readonly object _volumeSourcesLock = new object();
        private readonly object _humanBoneSourcesLock = new object();
        private readonly object _maskSourcesLock = new object();
        private readonly object _temperatureMatrixSourcesLock = new object();
        private readonly object _depthMaskSourcesLock = new object();

        /// <summary>
        /// Each provider stays null until its property is first read. getVmdaCollectionByType then
        /// creates it, and after that it is never reset to null.
        /// </summary>
        private TypedServiceProvider<IVmdaSource> _vmdaSources;
        private TypedServiceProvider<IVmdaSource> _volumeSources;
        private TypedServiceProvider<IVmdaSource> _humanBoneSources;
        private TypedServiceProvider<IVmdaSource> _maskSources;
        private TypedServiceProvider<IVmdaSource> _temperatureMatrixSources;
        private TypedServiceProvider<IVmdaSource> _depthMaskSources;

        /// <summary>
        /// Null means detectors were never acquired, which is the test used by IsDetectorsAcquired
        /// and Dispose.
        /// </summary>
        private Detector2ServiceProvider _detectors;
        /// <summary>
        /// Cached result of bindComponents, filled on first read of Equipment.
        /// </summary>
        private IEquipmentHolder _equipment;
        private Zone _zone;
        /// <summary>
        /// Access point of the default archive. Empty means none is known; findDefaultArchive may
        /// fill it in or clear it.
        /// </summary>
        private string _defaultArchiveAP;
        /// <summary>
        /// Starts as Halted, so the first computation that finds Recording raises
        /// ArchiveStateChanged and one that finds Halted raises nothing.
        /// </summary>
        private ArchiveState _lastArchiveState = ArchiveState.Halted;
        public event EventHandler DetectorsAcquired;
        public event EventHandler<ArchiveBindingChangedEventArgs> ArchivesCollectionChanged;

        public abstract GrabberChannel DefaultVideoChannel { get; }
        protected abstract IEquipmentHolder bindComponents();
        protected abstract void SaveDefaultArchive(string newArchiveAP);

        protected IVideoComponent ParentComponent { get { return _parentComponent; } }
        protected Host HostImpl { get { return _host; } }

        /// <summary>
        /// The host is cast with as, so it is null when the parent's Host is of another type. It is
        /// assigned before the tag lookup because that lookup queries the host's trading helper.
        /// </summary>
        protected CommonVideoComponent(IVideoComponentInternal parentComponent)
        {
            _archivesChannelsCache = new Dictionary<string, IGrabberChannel>();

            _parentComponent = parentComponent;
            _host = parentComponent.Host as Host;

            _defaultArchiveAP = getAccessPointFromDefaultArchiveTag();
        }

        public event EventHandler<ArchiveStateEventArgs> ArchiveStateChanged;

        /// <summary>
        /// bindComponents runs again on each read for as long as it returns null, because ?? only
        /// caches a non-null result.
        /// </summary>
        public IEquipmentHolder Equipment { get { return _equipment ?? (_equipment = bindComponents()); } }

        /// <summary>
        /// Without overrides, the high and low quality channels are the same channel, and
        /// dataSuppliers then skips the duplicate low-quality access points.
        /// </summary>
        public virtual GrabberChannel HighQualityVideoChannel { get { return DefaultVideoChannel; } }

        public virtual GrabberChannel LowQualityVideoChannel { get { return DefaultVideoChannel; } }

        /// <summary>
        /// Auxiliary raw channels default to null. Every use of them in this class checks for null
        /// first.
        /// </summary>
        public virtual GrabberChannel HighQualityAuxillaryRawVideoChannel { get { return null; } }

        public virtual GrabberChannel LowQualityAuxillaryRawVideoChannel { get { return null; } }

        /// <summary>
        /// Each read queries the archive bindings again and may raise ArchiveStateChanged on the
        /// calling thread.
        /// </summary>
        public ArchiveState CurrentArchiveState { get { return updateCurrentArchiveState(); } }

        public ITypedServiceProvider<IVmdaSource> MaskSources
        {
            get
            {
                // The collection is created before the supplier list is checked. So a component
                // with no suppliers gets an empty provider, and its sources are not searched again
                // on later reads.
                lock (_maskSourcesLock)
                {
                    if (_maskSources == null)
                        investigateVmdaSources(VmdaSourceType.Mask);
                }

                return _maskSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> VmdaSources
        {
            get
            {
                // _Any asks investigateVmdaSources to match mime types containing the lowercased
                // enum name, "_any".
                lock (_vmdaSourcesLock)
                {
                    if (_vmdaSources == null)
                        investigateVmdaSources(VmdaSourceType._Any);
                }

                return _vmdaSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> VolumeSources
        {
            get
            {
                // Volume sources use microphone names as suppliers rather than video channel
                // access points.
                lock (_volumeSourcesLock)
                {
                    if (_volumeSources == null)
                        investigateVmdaSources(VmdaSourceType.Volume);
                }

                return _volumeSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> HumanBoneSources
        {
            get
            {
                lock (_humanBoneSourcesLock)
                {
                    if (_humanBoneSources == null)
                        investigateVmdaSources(VmdaSourceType.HumanBone);
                }

                return _humanBoneSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> TemperatureMatrixSources
        {
            get
            {
                lock (_temperatureMatrixSourcesLock)
                {
                    if (_temperatureMatrixSources == null)
                        investigateVmdaSources(VmdaSourceType.TemperatureMatrix);
                }

                return _temperatureMatrixSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> DepthMaskSources
        {
            get
            {
                lock (_depthMaskSourcesLock)
                {
                    if (_depthMaskSources == null)
                        investigateVmdaSources(VmdaSourceType.DepthMask);
                }

                return _depthMaskSources;
            }
        }

        public ITypedServiceProvider<IDetector2> Detectors
        {
            get
            {
                // The whole setup runs inside the lock. A DetectorsAcquired handler that reads
                // Detectors on the same thread re-enters the lock and gets the provider that is
                // already stored.
                lock (_lockDetectors)
                {
                    if (_detectors == null)
                    {
                        _detectors = new Detector2ServiceProvider(_parentComponent);
                        // The handler is attached before the first search so that later
                        // UpdateRequest events from the provider run investigateDetectors again.
                        _detectors.UpdateRequest += detectorsUpdateRequest;
                        // investigateDetectors reads _detectors directly, so it has to run after
                        // the assignment above.
                        investigateDetectors();
                        onDetectorsAcquired();
                    }

                    return _detectors;
                }
            }
        }

        public bool IsDetectorsAcquired
        {
            get
            {
                lock (_lockDetectors)
                {
                    // Only tells whether Detectors has been read. It does not trigger detector
                    // discovery.
                    return _detectors != null;
                }
            }
        }

        /// <summary>
        /// Called under _lockArchives. With no known access point: zero bound archives leave it
        /// empty, one bound archive gives that archive's Name, and two or more re-read the
        /// DefaultArchiveTag offer. Existence is then checked only among the local host's archives,
        /// while Archives spans every host in the domain. A default that lives on another host is
        /// therefore cleared with a warning.
        /// </summary>
        private void findDefaultArchive()
        {
            if (string.IsNullOrEmpty(_defaultArchiveAP))
            {
                // если сконфигурирован только один архив, его считать default
                var count = Archives.Count();
                if (count == 1)
                {
                    // Archives builds a new list on each read, so this second read repeats the
                    // domain-wide query.
                    _defaultArchiveAP = Archives.First().Name;
                }

                if (count > 1)
                {
                    _defaultArchiveAP = getAccessPointFromDefaultArchiveTag();
                }
            }

            if (!string.IsNullOrEmpty(_defaultArchiveAP))
            {
                if (!_host.Archives.Exists(_defaultArchiveAP))
                {
                    Log.Warn("Archive<{0}> configured as default to camera<{1}> not found", _defaultArchiveAP, _parentComponent.Name);
                    _defaultArchiveAP = string.Empty;
                }
            }
        }

        public IArchive DefaultArchive
        {
            get
            {
                // The getter can change _defaultArchiveAP as a side effect, for example clearing a
                // value whose archive no longer exists.
                lock (_lockArchives)
                {
                    findDefaultArchive();

                    if (string.IsNullOrEmpty(_defaultArchiveAP))
                        return null;

                    return _host.Archives.Lookup(_defaultArchiveAP);
                }
            }

            set
            {
                // A null value maps to the empty string, which the getter treats as "no default
                // archive".
                var newArchiveAP = (value == null) ? string.Empty : value.Name;

                lock (_lockArchives)
                {
                    // Skipping an unchanged value avoids a redundant save.
                    if (_defaultArchiveAP == newArchiveAP)
                        return;

                    // The field is assigned before saving, and both happen under the lock, so a
                    // reader never sees the old value after the save has started.
                    _defaultArchiveAP = newArchiveAP;

                    // save _defaultArchiveAP to Conf. Server: 
                    SaveDefaultArchive(newArchiveAP);
                }
            }
        }

        public IZone Zone
        {
            get
            {
                // Created on first access with the parent component and the host. Dispose disposes
                // it only if it was created.
                return _zone ?? (_zone = new Zone(_parentComponent, HostImpl));
            }
        }

        public IEnumerable<IArchive> Archives
        {
            get
            {
                lock (_lockArchives)
                {
                    // Walks every host of the domain and keeps archives with a binding named after
                    // the parent component. ToList makes the result a snapshot, so callers can
                    // enumerate it after the lock is released.
                    return HostImpl.Domain.Hosts.SelectMany(host => host.Archives).Where(arc => arc.GetBinding<IArchiveBinding>(_parentComponent.Name) != null).ToList();
                }
            }
        }

        /// <summary>
        /// Bound and UnBound only forward to ArchivesCollectionChanged. Updated also clears the
        /// channel cache and recomputes the archive state. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateLinkToArchives(IArchive archive, ChangeAction changeAction)
        {
            switch (changeAction)
            {
                case ChangeAction.Bound:
                    Log.Debug("Call LinkedArchiveCollectionChanged - Bound");
                    EventCallHelper.Call(ArchivesCollectionChanged, this, new ArchiveBindingChangedEventArgs(archive, BindOperation.Bound));
                    break;

                case ChangeAction.UnBound:
                    Log.Debug("Call LinkedArchiveCollectionChanged - UnBound");
                    EventCallHelper.Call(ArchivesCollectionChanged, this, new ArchiveBindingChangedEventArgs(archive, BindOperation.Unbound));
                    break;

                case ChangeAction.Updated:
                    Log.Debug("Binding updated");
                    _archivesChannelsCache.Clear();

                    // будем обновлять состояние в другом треде, чтоб не ждать долгую выборку из БД
                    System.Threading.ThreadPool.QueueUserWorkItem(o => updateCurrentArchiveState());
                    break;

                default:
                    throw new ArgumentOutOfRangeException("changeAction", changeAction, null);
            }
        }

        /// <summary>
        /// Matching is by substring. For example, the archive name "A" also removes keys such as
        /// "A2" or "BA". The log line reads DefaultVideoChannel.Name, so that channel must be
        /// available.
        /// </summary>
        public void ResetArchiveChannel(string archiveName)
        {
            Log.Debug("Reset information about channel used in archive <{0}>, camera<{1}>", archiveName, DefaultVideoChannel.Name);

            // The keys are copied to an array first, because removing entries while enumerating
            // Keys throws InvalidOperationException.
            var keysToRemove = _archivesChannelsCache.Keys.Where(key => key.Contains(archiveName)).ToArray();
            foreach (var key in keysToRemove)
            {
                _archivesChannelsCache.Remove(key);
            }
        }

        /// <summary>
        /// A null archive becomes an empty archive name in the export contexts. The session comes
        /// from the monitor, and the controller receives it with the contexts and settings.
        /// </summary>
        public IExportController CreateExportController(IArchiveDataSource archive, IMonitorContainer monitor, IDictionary<string, object> exportTunes)
        {
            var settings = ExportSettingsHelper.ExtractCommonSettings(exportTunes, HostImpl.Domain);
            var contexts = ExportSettingsHelper.MakeContexts(_parentComponent, archive != null ? archive.Name : "", exportTunes);
            var session = monitor.CreateExportSession();
            return new ExportSessionController(session, contexts, settings.ToArray());
        }

        public IExportController CreateExportController(IEnumerable<IArchiveDataSource> archives, IMonitorContainer monitor, IDictionary<string, object> exportTunes)
        {
            var settings = ExportSettingsHelper.ExtractCommonSettings(exportTunes, HostImpl.Domain);
            // A null archive sequence falls back to the single empty-name context, matching the
            // other overload.
            var contexts = archives != null
                ? ExportSettingsHelper.MakeContexts(_parentComponent, archives.Select(arch => arch.Name).ToArray(), exportTunes)
                : ExportSettingsHelper.MakeContexts(_parentComponent, "", exportTunes);
            var session = monitor.CreateExportSession();
            return new ExportSessionController(session, contexts, settings.ToArray());
        }

        public ITimeCompressorController CreateTimeCompressor(IMonitorContainer monitor, DateTime startingPoint, DateTime stopTime, uint maxObjects, IArchiveDataSource archive, IVmdaSource vmdaSource, TrackId[] trackIds)
        {
            // Only forwards its arguments together with the parent component. Validation of the
            // time range and limits happens in TimeCompressorController.
            return new TimeCompressorController(_parentComponent, monitor, startingPoint, stopTime, maxObjects, archive, vmdaSource, trackIds);
        }

        /// <summary>
        /// Данный метод позволяет получить api для работы с треками истории VMDA
        /// </summary>
        /// <param name="monitor">Монитор в который добавлять трек</param>
        /// <param name="archive">Архив по которому работать</param>
        /// <param name="vmdaSource">Источник VMDA</param>
        /// <returns>Конструктор треков</returns>
        public IVmdaTrackHistoryReader CreateVmdaTrackHistoryReader(IMonitorContainer monitor, IArchiveDataSource archive, IVmdaSource vmdaSource)   // RS-3184
        {
            // Only constructs the reader. The monitor, archive and source are used as passed.
            return new VMDATrackHistoryReader(monitor, archive, vmdaSource);
        }

        /// <summary>
        /// Данный метод позволяет получить api для работы с треками истории VMDA
        /// </summary>
        /// <param name="monitor">Монитор в который добавлять трек</param>
        /// <param name="archives">Архивы по которому работать</param>
        /// <param name="vmdaSource">Источник VMDA</param>
        /// <returns>Конструктор треков</returns>
        public IVmdaTrackHistoryReader CreateVmdaTrackHistoryReader(IMonitorContainer monitor, IEnumerable<IArchiveDataSource> archives, IVmdaSource vmdaSource)
        {
            return new VMDATrackHistoryReader(monitor, archives, vmdaSource);
        }

        /// <summary>
        /// Replaces the value unconditionally. An empty tag lets the next findDefaultArchive fall
        /// back to a single bound archive.
        /// </summary>
        public void RefreshDefaultArchive()
        {
            lock (_lockArchives)
            {
                _defaultArchiveAP = getAccessPointFromDefaultArchiveTag();
            }
        }

        public void AddDetectorFromOffer(Offer offer)
        {
            // The media source comes from the offer's media_source property. If that property is
            // not a string, null is passed on.
            AddDetectorFromOffer(Trading.GetPropertyValue(offer, "media_source") as string, offer);
        }

        public void AddDetectorFromOffer(string mediaSource, Offer offer)
        {
            string appName = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.ACCESS_POINT) as string;

            // Reading Detectors may run the first detector search, which can itself add this
            // access point, so the existence check comes after it.
            if (Detectors.Exists(appName))
                return;

            // Offers carrying a parent detector property are skipped, as in investigateDetectors.
            if (Trading.ContainsProperty(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR))
                return;
            // The detector unit is built lazily. createAVDetectorUnit, with its offer and archive
            // queries, runs only when the unit is first needed.
            var det = new Detector2(_parentComponent, mediaSource, appName, 
                new garvito.ngp.Common.Lazy<Detector2BaseUnit>(() => createAVDetectorUnit(appName, mediaSource)));
            Detectors.Add(det);
        }

        /// <summary>
        /// Refreshes one source kind for offers whose access point contains the given access point.
        /// It always takes _vmdaSourcesLock, whatever the type. After adding, it removes every
        /// source in that collection whose name is not among the offers found in this call.
        /// </summary>
        internal void InvestigateVmdaSource(VmdaSourceType type, string accessPoint)
        {
            lock (_vmdaSourcesLock)
            {
                var dataSupliers = dataSuppliers(type);

                // пустой список, значит (вероятно) всё енулировалось
                if (dataSupliers.Count == 0)
                    return;

                var dataSource = getVmdaCollectionByType(type);

                var offers = HostImpl.TradingHelper.GetApplicationOffersByPredicate(
                                    ThOfferType.Make("ApplicationDataSource"),
                                    offer =>
                                    {
                                        var ap = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.ACCESS_POINT).ToString();
                                        var mimetype = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.MIME_TYPE).ToString();
                                        var supplier = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.DATA_SUPPLIER).ToString();
                                        // All three conditions must hold. For example, with type
                                        // Mask the offer's mime type must contain "mask" in any
                                        // letter case, and its data supplier must be one of the
                                        // listed access points.
                                        return ap.Contains(accessPoint) && dataSupliers.Contains(supplier) && mimetype.ToLower().Contains(type.ToString().ToLower());
                                    });
                var accessPointsFromOffer = new List<string>();
                foreach (var offer in offers)
                {
                    var accessPointFromOffer = offer.GetAccessPoint();
                    accessPointsFromOffer.Add(accessPointFromOffer);
                    var mimetype = Trading.GetPropertyValue(offer, "mimetype").ToString();
                    var detector = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR) as string;
                    // Sources already present are kept as they are, so a changed mime type or
                    // parent detector on an existing access point is not applied.
                    if (!dataSource.Exists(accessPointFromOffer))
                        dataSource.Add(new VmdaSource(HostImpl, type, accessPointFromOffer, mimetype, detector));
                }
                // ToList takes a snapshot, so Remove can be called while iterating.
                foreach (IVmdaSource source in dataSource.ToList())
                {
                    if (!accessPointsFromOffer.Contains(source.Name))
                        dataSource.Remove(source);
                }
            }
        }

        /// <summary>
        /// The result is Recording only when some storage binding of this component, on the local
        /// host's archives, is recording and its archive also reports Recording. Otherwise the
        /// result is Halted. The comparison and the event happen outside the lock.
        /// </summary>
        private ArchiveState updateCurrentArchiveState()
        {
            var result = ArchiveState.Halted;
            lock (_lockArchives)
            {
                if (_host.Archives.SelectMany(arc => arc.GetBindings<IStorageArchiveBinding>(_parentComponent.Name))
                                .Any(bnd => bnd.CurrentState == ArchiveState.Recording && bnd.Archive.CurrentRecordState == ArchiveState.Recording))
                    result = ArchiveState.Recording;
            }

            if (result != _lastArchiveState)
            {
                _lastArchiveState = result;
                // The handler is copied to a local first, so an unsubscribe between the null check
                // and the call cannot leave a null delegate to invoke.
                var temp = ArchiveStateChanged;
                if (temp != null)
                    temp(this, new ArchiveStateEventArgs(result));
            }
            return _lastArchiveState;
        }

        /// <summary>
        /// Creates the provider for a type on first use and returns the same instance afterwards.
        /// Types not listed return null.
        /// </summary>
        private TypedServiceProvider<IVmdaSource> getVmdaCollectionByType(VmdaSourceType type)
        {
            switch (type)
            {
                case VmdaSourceType._Any:
                    if (_vmdaSources == null)
                        _vmdaSources = new TypedServiceProvider<IVmdaSource>();
                    return _vmdaSources;
                case VmdaSourceType.Volume:
                    if (_volumeSources == null)
                        _volumeSources = new TypedServiceProvider<IVmdaSource>();
                    return _volumeSources;
                case VmdaSourceType.HumanBone:
                    if (_humanBoneSources == null)
                        _humanBoneSources = new TypedServiceProvider<IVmdaSource>();
                    return _humanBoneSources;
                case VmdaSourceType.Mask:
                    if (_maskSources == null)
                        _maskSources = new TypedServiceProvider<IVmdaSource>();
                    return _maskSources;
                case VmdaSourceType.TemperatureMatrix:
                    if (_temperatureMatrixSources == null)
                        _temperatureMatrixSources = new TypedServiceProvider<IVmdaSource>();
                    return _temperatureMatrixSources;
                case VmdaSourceType.DepthMask:
                    if (_depthMaskSources == null)
                        _depthMaskSources = new TypedServiceProvider<IVmdaSource>();
                    return _depthMaskSources;

                default:
                    return null;
            }
        }

        /// <summary>
        /// For _Any, HumanBone and Mask, the list holds decoder and channel access points of both
        /// quality channels and of the auxiliary raw channels, then one more level of data-source
        /// offers fed by those. Volume uses microphone names. Every other type gives an empty list,
        /// which callers treat as "nothing to find".
        /// </summary>
        private List<string> dataSuppliers(VmdaSourceType type)
        {
            var dataSupliers = new List<string>();
            if (type == VmdaSourceType._Any || type == VmdaSourceType.HumanBone || type == VmdaSourceType.Mask)
            {
                // The high-quality entries are added without checks. The low-quality ones are
                // added only if not already present, so equal channels give two entries rather
                // than four.
                dataSupliers.Add(HighQualityVideoChannel.DecoderAccessPoint);

                if (!dataSupliers.Contains(LowQualityVideoChannel.DecoderAccessPoint))
                    dataSupliers.Add(LowQualityVideoChannel.DecoderAccessPoint);

                dataSupliers.Add(HighQualityVideoChannel.ChannelAccessPoint);

                if (!dataSupliers.Contains(LowQualityVideoChannel.ChannelAccessPoint))
                    dataSupliers.Add(LowQualityVideoChannel.ChannelAccessPoint);

                if (HighQualityAuxillaryRawVideoChannel != null)
                {
                    var hqAuxmediaSource = HighQualityAuxillaryRawVideoChannel.ChannelAccessPoint;
                    if (!dataSupliers.Contains(hqAuxmediaSource))
                        dataSupliers.Add(hqAuxmediaSource);
                }

                if (LowQualityAuxillaryRawVideoChannel != null)
                {
                    var lqAuxmediaSource = LowQualityAuxillaryRawVideoChannel.ChannelAccessPoint;
                    if (!dataSupliers.Contains(lqAuxmediaSource))
                        dataSupliers.Add(lqAuxmediaSource);
                }

                // добавляем энкодеры из офera
                foreach (var media in dataSupliers.ToArray())
                {
                    // The loop runs over an array copy, so access points added here are not
                    // themselves searched for further offers, and they are added even if already
                    // in the list.
                    var offers = HostImpl.TradingHelper.GetApplicationOffersByFieldValue(ThOfferType.Make("ApplicationDataSource"), "data_supplier", media);
                    foreach (var offer in offers)
                    {
                        dataSupliers.Add(offer.GetAccessPoint());
                    }
                }
            }
            else if (type == VmdaSourceType.Volume)
            {
                // микрофоны 
                foreach (var microphone in Equipment.Microphones)
                {
                    // Volume sources are found by matching offers whose data_supplier equals a
                    // microphone name.
                    dataSupliers.Add(microphone.Name);
                }
            }
            return dataSupliers;
        }

        /// <summary>
        /// Full build of one source collection. The collection is created first, so an early return
        /// still leaves an empty, non-null provider behind.
        /// </summary>
        private void investigateVmdaSources(VmdaSourceType type)
        {
            var dataSource = getVmdaCollectionByType(type);

            var dataSupliers = dataSuppliers(type);

            // пустой список, значит (вероятно) всё енулировалось
            if (dataSupliers.Count == 0)
                return;

            // data_supplier must be one of the listed suppliers, and the lowercased mime type must
            // contain the lowercased type name.
            FilterPredicate predicate = offer =>
            {
                var data_supplier = Trading.GetPropertyValue(offer, "data_supplier") as string;
                var mimetype = Trading.GetPropertyValue(offer, "mimetype") as string;
                return dataSupliers.Contains(data_supplier) && mimetype.ToLower().Contains(type.ToString().ToLower());
            };

            var offersList = HostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("ApplicationDataSource"), predicate);

            var accessPointsList = new List<string>();
            foreach (var offer in offersList)
            {
                var ap = Trading.GetPropertyValue(offer, "access_point").ToString();
                accessPointsList.Add(ap);
                var mimetype = Trading.GetPropertyValue(offer, "mimetype").ToString();
                var parentDetector = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR) as string;
                // Existing entries are left as they are. Only new access points get a VmdaSource.
                if (!dataSource.Exists(ap))
                    dataSource.Add(new VmdaSource(HostImpl, type, ap, mimetype, parentDetector));
            }

            // Sources whose access point no longer appears in any matching offer are removed,
            // using a snapshot for safe removal.
            foreach (IVmdaSource source in dataSource.ToList())
            {
                if (!accessPointsList.Contains(source.Name))
                    dataSource.Remove(source);
            }
        }

        private void onDetectorsAcquired()
        {
            // Copying the delegate keeps the call valid if a handler unsubscribes between the
            // check and the call.
            var temp = DetectorsAcquired;
            if (temp != null)
                temp(this, new EventArgs());
        }

        private void detectorsUpdateRequest(object sender, EventArgs e)
        {
            // Only adds detectors for new offers. Detectors whose offers have disappeared are not
            // removed here.
            investigateDetectors();
        }

        /// <summary>
        /// Adds a detector for each DetectorEventSupplier offer whose media source is one of the
        /// channel access points or a microphone decoder access point. Offers whose access point is
        /// already known are skipped.
        /// </summary>
        private void investigateDetectors()
        {
            FilterPredicate predicate = offer => 
                {
                    var mediaSource = Trading.GetPropertyValue(offer, "media_source").ToString();
                    return mediaSource == HighQualityVideoChannel.DecoderAccessPoint
                        || mediaSource == LowQualityVideoChannel.DecoderAccessPoint
                        || mediaSource == HighQualityVideoChannel.ChannelAccessPoint
                        || mediaSource == LowQualityVideoChannel.ChannelAccessPoint
                        || (HighQualityAuxillaryRawVideoChannel != null && mediaSource == HighQualityAuxillaryRawVideoChannel.ChannelAccessPoint)
                        || (LowQualityAuxillaryRawVideoChannel != null && mediaSource == LowQualityAuxillaryRawVideoChannel.ChannelAccessPoint)
                        || Equipment.Microphones.FirstOrDefault(m => m.DecoderAccessPoint == mediaSource) != null;
                };

            Offer[] offersList = HostImpl.TradingHelper.GetApplicationOffersByPredicate(
                    ThOfferType.Make("DetectorEventSupplier"),
                predicate);

            // Embedded offers become EmbeddedDetector2 instances. Other offers without a parent
            // detector become Detector2 instances backed by an AV detector unit.
            foreach (var offer in offersList)
            {
                bool isEmbedded = (bool)Trading.GetPropertyValue(offer, "is_embedded");
                string appName = offer.GetAccessPoint();
                if (!_detectors.Exists(appName))
                {
                    // Each failed check below logs and skips the offer without adding anything, so
                    // the next update request tries that offer again.
                    if (isEmbedded) // если дектор/матрица встроенные в камеру, то создаем их на лету
                    {
                        // проверим, что это камера
                        var camera = _parentComponent as Camera;
                        if (camera == null)
                        {
                            Log.Error("Invalid argument _parentComponent: <{0}>", _parentComponent != null ? _parentComponent.GetType().FullName : "NULL");
                            continue;
                        }
                        var device = camera.IpDevice as IpDevice;
                        if (device == null)
                        {
                            Log.Error("Can't get IpDevice for camera {0}", camera.DisplayName);
                            continue;
                        }
                        // The device unit is resolved here, before the detector is created,
                        // because its configuration status decides whether the detector is added.
                        var device_unit = device.Unit.Value;
                        if (device_unit.DeviceConfigurationStatus != EDeviceConfigurationStatus.Configured)
                        {
                            Log.Warn("Can't create embedded detectors for {0}, device doesn't present in repository", device.DisplayId);
                            continue;
                        }
                        // найдем детектор у камеры
                        var embeddedDet = new EmbeddedDetector2((Camera)_parentComponent, appName, offer.GetFriendlyName(),
                            new garvito.ngp.Common.Lazy<DeviceDetectorUnit>(() =>
                            {
                                // Runs when the detector unit is first needed. It finds the
                                // camera's detector unit whose uid equals the access point and
                                // returns null when there is none. Realtime recognition is enabled
                                // when the camera is in the face or LPR list.
                                VideoChannelUnit cam_unit = camera.Unit.Value;
                                DeviceDetectorUnit du = cam_unit.Detectors.ToList().Find(u => u.GetUid() == appName);
                                if (du == null)
                                {
                                    return null;
                                }
                                bool recognitionEnabled = HostImpl.RealtimeRecognizer.Unit.Value.FaceCameras.Contains(_parentComponent.Name) ||
                                                          HostImpl.RealtimeRecognizer.Unit.Value.LPRCameras.Contains(_parentComponent.Name);
                                // The unit is looked up again by its Guid, and that result
                                // receives the recognition flag.
                                DeviceDetectorUnit unit = cam_unit.Detectors.Find(du.Guid);
                                unit.SetEnableRealtimeRecognition(recognitionEnabled);
                                return unit;
                            }));
                        _detectors.Add(embeddedDet);
                        continue;
                    }

                    // Offers with a parent detector are not turned into standalone detectors.
                    if (Trading.ContainsProperty(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR))
                        continue;

                    var mediaSource = Trading.GetPropertyValue(offer, "media_source") as string;
                    var det = new Detector2(_parentComponent, mediaSource, appName,
                        new garvito.ngp.Common.Lazy<Detector2BaseUnit>(() => createAVDetectorUnit(appName, mediaSource)));
                    _detectors.Add(det);
                }
            }
        }

        /// <summary>
        /// Gathers the flags for an AV detector unit: stream choice, multi-stream, whether a VMDA
        /// database takes metadata from this detector, realtime and external recognition, and
        /// whether a bound archive records this detector's mask.
        /// </summary>
        private AVDetectorUnit createAVDetectorUnit(string appName, string mediaSource)
        {
            CameraStreamEnum stream;
            bool streamReadOnly;
            
            InvestigateDetectorUnitParams(_parentComponent, mediaSource, out streamReadOnly, out stream);

            bool isMultiStream = false;
            // This match is case-sensitive, while InvestigateDetectorUnitParams lowercases the
            // media source first.
            if (mediaSource.Contains("video"))
            {
                isMultiStream = _parentComponent.IsMultiStreamAvailable;
            }
            bool isVmdaMetadataEnabled = false;
            foreach (IVmdaDatabase db in HostImpl.VmdaDatabases)
            {
                // Stops at the first VMDA database with a source whose parent detector is this
                // access point.
                isVmdaMetadataEnabled = db.Sources.ToList().Exists(s => s.ParentDetector == appName);
                if (isVmdaMetadataEnabled)
                    break;
            }
            bool isRealtimeFRFLPREnabled = HostImpl.RealtimeRecognizer.Unit.Value.FaceCameras.Contains(_parentComponent.Name) ||
                                           HostImpl.RealtimeRecognizer.Unit.Value.LPRCameras.Contains(_parentComponent.Name);

            bool isRealtimeExternalFREnabled = HostImpl.ExternalFaceRecognizers.ToList().Exists(
                    r => (r as RealtimeRecognizerExternal).Unit.Value.Cameras.Contains(_parentComponent.Name));
            bool isCommonEventsEnabled = false;
            string maskAp = String.Empty;
            // Looks for a data-source offer with id "mask" whose parent detector is this one. The
            // offer's origin property is taken as the mask access point.
            FilterPredicate predicate = offer =>
                                        (Trading.GetPropertyValue(offer, "parent_detector") as string == appName) &&
                                        (Trading.GetPropertyValue(offer, "id") as string == "mask");
            Offer[] offersList = HostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("ApplicationDataSource"), predicate);
            if (offersList.Length > 0)
            {
                maskAp = Trading.GetPropertyValue(offersList.First(), "origin") as string;
            }
            // Common events are enabled only when some local archive binding of this component
            // lists that mask access point.
            if (maskAp != string.Empty)
            {
                foreach (IArchive archive in HostImpl.Archives)
                {
                    var bind = archive.GetBinding<IArchiveBinding>(_parentComponent.Name);
                    if (bind != null && bind.MaskAccessPoints.Contains(maskAp))
                    {
                        isCommonEventsEnabled = true;
                        break;
                    }
                }
            }

            // The unit gets a generated application name derived from the access point, not the
            // raw access point.
            var unit = new AVDetectorUnit(HostImpl.AdminHelper, appName.GenerateApplicationName(), stream, streamReadOnly,
                isMultiStream, (Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ILicenseRestrictionCheckerInternal)_host.Domain.LicenseRestrictionChecker, _host.TradingHelper, isVmdaMetadataEnabled,
                isRealtimeFRFLPREnabled, isRealtimeExternalFREnabled, isCommonEventsEnabled, HostImpl.RealtimeRecognizer.Unit.Value, _parentComponent.Name);

            return unit;
        }

        /// <summary>
        /// Метод заполняет параметры:
        /// streamReadOnly - для детекторов, которые работают не по высокому потоку, нельзя будет поменять качество потока, status bar для такого детектора всегда будет желтым
        /// stream - определяет низкое или высокое качество запрашивает детектор
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="mediaSource"></param>
        /// <param name="cameraStreamReadOnly"></param>
        /// <param name="cameraStream"></param>
        internal static void InvestigateDetectorUnitParams(IVideoComponentInternal camera, string mediaSource, out bool cameraStreamReadOnly, out CameraStreamEnum cameraStream)
        {
            // Defaults are read-only and _Min, which non-video sources and single-stream
            // components keep. For example, with high-quality channel "a", low-quality channel "b"
            // and no low auxiliary channel, the stream is not read-only. If the VideoSource
            // offer's media_source is "b", the result is Low; otherwise it stays _Min.
            cameraStreamReadOnly = true;
            cameraStream = CameraStreamEnum._Min;

            if (mediaSource.ToLower().Contains("video"))
            {
                if (camera.IsMultiStreamAvailable)
                {
                    // Read-only when both quality channels share one access point and there is no
                    // low-quality auxiliary channel, since there is then no second stream to
                    // switch to.
                    cameraStreamReadOnly = camera.HighQualityVideoChannel.ChannelAccessPoint == camera.LowQualityVideoChannel.ChannelAccessPoint
                          && camera.LowQualityAuxillaryRawVideoChannel == null;

                    var host = camera.Host as Host;
                    var offers = host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("VideoSource"), mediaSource);

                    // The warning branch runs both when no offer is found and when the stream is
                    // read-only.
                    if (offers.Length > 0 && !cameraStreamReadOnly)
                    {
                        var supplier = (Trading.GetPropertyValue(offers[0], "media_source")).ToString();
                        if (supplier == camera.LowQualityVideoChannel.ChannelAccessPoint
                        || (camera.LowQualityAuxillaryRawVideoChannel != null && supplier == camera.LowQualityAuxillaryRawVideoChannel.ChannelAccessPoint))
                        {
                            cameraStream = CameraStreamEnum.Low;
                        }
                    }
                    else
                        Log.Warn("Can't find offer for media source: {0}", mediaSource);
                }
            }
        }

        /// <summary>
        /// определяем дефолтный архив 
        /// </summary>
        /// <returns></returns>
        private string getAccessPointFromDefaultArchiveTag()
        {
            // Looks up DefaultArchiveTag offers whose access point is this component's name, and
            // reads the archive property of the first one. No offer gives an empty string; a
            // non-string property gives null.
            var offers = HostImpl.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("DefaultArchiveTag"), _parentComponent.Name);

            return offers.Any() ? Trading.GetPropertyValue(offers.First(), "archive") as string : string.Empty;
        }

        /// <summary>
        /// Disposes the zone if it was created and empties every equipment list. The detector
        /// provider, if it was acquired, is unsubscribed from and disposed.
        /// </summary>
        public void Dispose()
        {
            if (_zone != null)
                _zone.Dispose();

            if (_equipment != null)
            {
                // The field is already non-null here, so the Equipment property returns the cached
                // holder and does not bind again.
                Equipment.VideoChannels.Clear();
                Equipment.Microphones.Clear();
                Equipment.Speakers.Clear();
                Equipment.PTZs.Clear();
                Equipment.IoDeviceChannels.Clear();
                Equipment.EmbeddedStorages.Clear();
            }

            lock (_lockDetectors)
            {
                if (IsDetectorsAcquired)
                {
                    // The handler is detached before disposal, so an update request raised while
                    // the provider is being disposed does not start a new search.
                    _detectors.UpdateRequest -= detectorsUpdateRequest;
                    _detectors.Dispose();
                }
            }
        }
    }
}
