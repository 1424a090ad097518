/*
 * Archive represents one multimedia storage service and connects the client-side model to the
 * remote storage object and to the configuration repository. Configuration state is read lazily
 * through Common.Lazy fields: the config packet, the parsed main configuration, volumes,
 * permissions, bindings, depth restriction and flush timeout. Update recreates these so the next
 * read fetches them again. Bindings live in an in-memory collection, and AddBinding and
 * RemoveBinding record pending actions in _changedBindings. saveCurrentConfig rebuilds a full
 * storage configuration from volumes and bindings, commits it, retrying on XRetry, and then raises
 * the configuration events on the thread pool. Multiplexer and infrastructure-server subscriptions
 * feed the public events and the record and activation state. Most mutable state is guarded by
 * _lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Castle.Core.Internal;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration;
using omg.org.CosNaming;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using garvito.ngp.Common;
using garvito.ngp.Common.Config;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.MMSS;
using EStartupType = garvito.ru.InfraServer._New.EStartupType;
using SLicensedFeature = garvito.ru.InfraServer._New.SLicensedFeature;
using ConfigRepository_package = garvito.ru.InfraServer._New.ConfigRepository_package;
using Volume_package = garvito.ru.MMSS.Volume_package;
using NamingContext_package = omg.org.CosNaming.NamingContext_package;
using PacketMaskFlag = garvito.ru.InfraServer.PacketMaskFlag;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    /// <summary>
    /// One instance per storage access point. The constructor subscribes to host event sources and
    /// to the domain host list, so Dispose must be called to detach these handlers and release the
    /// bindings.
    /// </summary>
    internal class Archive : IArchiveImpl
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        /// <summary>
        /// Matches bindings by object reference, whatever equality the binding type itself defines,
        /// so _changedBindings tracks individual binding objects. A null on either side compares
        /// unequal, and two nulls do too.
        /// </summary>
        private class ChangedBindingComparer : IEqualityComparer<IArchiveBinding>
        {
            public bool Equals(IArchiveBinding x, IArchiveBinding y)
            {
                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    return false;
                }

                return ReferenceEquals(x, y);
            }

            /// <summary>
            /// Reference-equal objects always produce the same hash here, which is all this
            /// comparer needs. A null obj throws.
            /// </summary>
            public int GetHashCode(IArchiveBinding obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Holds the configuration that was online when a single-commit transaction began, plus the
        /// configuration and offers saved during it. StorageType reads NewConfiguration from here
        /// first, so a save that is still waiting for the commit is already visible.
        /// </summary>
        private class OnlineConfigInfo
        {
            public MMSTORAGE_CONFIGURATOR.Configuration OldConfiguration { get; set; }
            public MMSTORAGE_CONFIGURATOR.Configuration NewConfiguration { get; set; }
            public IEnumerable<SOffer> NewOffers { get; set; }

            /// <summary>
            /// True only when all three parts have been filled in.
            /// </summary>
            public bool IsNotEmpty
            {
                get
                {
                    return OldConfiguration != null
                        && NewConfiguration != null
                        && NewOffers != null;
                }
            }
        }

        /// <summary>
        /// Block-size argument passed to Volume.Format by FormatVolume.
        /// </summary>
        private const short MIN_BLOCK_SIZE = 4;
        /// <summary>
        /// CreateServiceAndRun skips initial volumes smaller than this. For example, a 524288-byte
        /// file is left out of the configuration.
        /// </summary>
        private const long MEGABYTE = 1048576L;
        /// <summary>
        /// Divisor used by getSizeInGigabytes; the quotient is floored, so 5905580032 bytes count
        /// as 5.
        /// </summary>
        private const long GIGABYTE = 1073741824L;
        /// <summary>
        /// FreeSpaceLimit written into a newly created configuration, and used again on save when
        /// no online configuration can be read.
        /// </summary>
        private const int DEFAULT_FREE_SPACE_LIMIT_PERCENT = 10;
        /// <summary>
        /// Event channel written into a new configuration, and used on save when the online
        /// configuration is unavailable.
        /// </summary>
        private const string DEFAULT_OUTPUT_EVENT_CHANNEL = "EventChannel.1/EventConsumer";

        /// <summary>
        /// Matches any string that contains "MultimediaStorage", one more character (the dot is
        /// unescaped, so any character fits), at least one further character, and then
        /// "/MultimediaStorage".
        /// </summary>
        public static string ACCESS_POINT_PATTERN = @"[\w\W]*MultimediaStorage.[\w\W]+/MultimediaStorage";

        /// <summary>
        /// Supplies name resolution, execution control (start and stop) and transaction data for
        /// this archive.
        /// </summary>
        private readonly IAdminClientHelper _adminHelper;
        private readonly Host _host;
        /// <summary>
        /// Qualifies source names taken from the storage configuration relative to this archive's
        /// access point, so they can be compared with channel names.
        /// </summary>
        private readonly RelativeNamesConverter _cvt;
        /// <summary>
        /// Parsed access point. ReplaceAccessPoint(string.Empty) yields the service key used for
        /// the config repository and the execution manager.
        /// </summary>
        private readonly ObjectName _objectName;
        /// <summary>
        /// Remote storage resolved from the access point. Calls go through ExecuteMethod, whose
        /// optional second argument receives the failure; without it, nothing in this class handles
        /// the error.
        /// </summary>
        private readonly Robust<Storage> _storage;
        private readonly string _accessPoint;
        private readonly Color _displayColor;
        /// <summary>
        /// Guards the binding collection, _changedBindings, the record and activation state and the
        /// camera cache. saveCurrentConfig holds it for its whole commit.
        /// </summary>
        private readonly object _lock;
        /// <summary>
        /// Used only by CreateServiceAndRun to seed a new configuration. Afterwards the values come
        /// from the repository through _depthRestriction and _flushTimeout.
        /// </summary>
        private readonly ulong _initialDepthRestriction;
        private readonly ulong _initialFlushTimeout;
        /// <summary>
        /// Pending Add, Remove or Modify action per binding object. AddBinding, RemoveBinding and
        /// saveCurrentConfig fill it; processAddOrRemoveAction applies it;
        /// callEventsForActualConfigs drains it. Server-side reconciliation does not remove
        /// bindings that have an entry here.
        /// </summary>
        private readonly Dictionary<IArchiveBinding, ChangeAction> _changedBindings;
        /// <summary>
        /// Cameras found for each binding name, filled on demand by getCamerasFromBinding and
        /// dropped when a binding is removed or the archive is disposed.
        /// </summary>
        private readonly MultiMap<string, IVideoComponent> _videoComponentsCache;
        /// <summary>
        /// Qualified names of the sources in the stored configuration. initLazies resets this to
        /// null so it is rebuilt from the fresh configuration.
        /// </summary>
        private IEnumerable<string> _attachedChannels;

        /// <summary>
        /// initLazies replaces these lazies with unacquired ones, so the next read after Update
        /// goes back to the repository or the storage. _bindings is replaced only at construction.
        /// </summary>
        private Common.Lazy<SConfigPacket> _configPacket;
        private Common.Lazy<MMSTORAGE_CONFIGURATOR.Configuration> _config;
        private Common.Lazy<VolumesCollection> _volumes;
        private Common.Lazy<RemoteFile> _tempVolume;
        private Common.Lazy<bool> _isFailoverMode;
        private Common.Lazy<PermissionsHolder> _permissions;
        private Common.Lazy<ArchiveBindingCollection> _bindings;

        /// <summary>
        /// Set to false when any binding failed to load in acquireBindings. The binding getters
        /// then reset _bindings, so the next lookup loads everything again.
        /// </summary>
        private bool _lastBindingsLoadState;
        /// <summary>
        /// Archive-level changes only. The IsModified property also checks each binding's own flag.
        /// </summary>
        private bool _isModified;
        /// <summary>
        /// Null until the first Started or Stopped status arrives. IsActivated reports false for
        /// null, and the first assignment always raises IsActivatedChanged.
        /// </summary>
        private bool? _isActivated;

        /// <summary>
        /// Set by Dispose under _lock. A save that reaches its commit step afterwards returns
        /// without writing to the repository.
        /// </summary>
        private bool _isDisposing;
        private string _displayName;
        /// <summary>
        /// Each of these two acquirers also fills the other lazy from the same parsed
        /// configuration.
        /// </summary>
        private Common.Lazy<ulong> _depthRestriction;
        private Common.Lazy<ulong> _flushTimeout;
        /// <summary>
        /// Created by the first save inside a single-commit transaction and reused by later saves.
        /// </summary>
        private OnlineConfigInfo _onlineConfigInfo;

        /// <summary>
        /// The null initializers are overwritten in the constructor, which may assign readonly
        /// fields. Dispose releases all four subscriptions.
        /// </summary>
        private readonly EventReceiver.Subscription _discardedSamplesSubscr = null;
        private readonly EventReceiver.Subscription _volumeHealthSubscr = null;
        private readonly EventReceiver.Subscription _recordChangedSubscr = null;
        private readonly EventReceiver.Subscription _stateChangedSubscr = null;

        public event EventHandler DisplayNameChanged;
        public event EventHandler UpdateConfigurationStarted;
        public event EventHandler UpdateConfigurationFinished;
        public event EventHandler<ArchiveBindingEventArgs> BindingAddedToConfiguration;
        public event EventHandler<ArchiveBindingEventArgs> BindingAddedToCollection;
        public event EventHandler<ArchiveBindingEventArgs> BindingRemovedFromConfiguration;
        public event EventHandler<ArchiveBindingEventArgs> BindingRemovedFromCollection;
        public event EventHandler<ArchiveBindingEventArgs> BindingUpdated;
        public event EventHandler<DiscardedSamplesEventArgs> DiscardedSamplesPercentageChanged;
        public event EventHandler<VolumeHealthEventArgs> VolumeHealthChanged;
        public event EventHandler<ArchiveRecordStateEventArgs> RecordStateChanged;

        public IHost Host
        {
            get { return _host; }
        }

        private static int[] _supportedKeyFrameOnlyCodecs;
        private readonly object _keyFrameOnlyCodecsLocker;
        /// <summary>
        /// The cache field is static, so the list fetched by one archive is returned by all of
        /// them. While the field is still null, each call asks the storage again. The lock
        /// serializes the fetch, and the field is read after the lock is left.
        /// </summary>
        public IEnumerable<int> GetSupportedKeyFrameOnlyCodecs()
        {
            lock (_keyFrameOnlyCodecsLocker)
            {
                if (_supportedKeyFrameOnlyCodecs == null)
                {
                    _storage.ExecuteMethod(
                        storage =>
                        {
                            _supportedKeyFrameOnlyCodecs = storage.GetSupportedKeyFrameOnlyCodecs();
                        });
                }
            }

            return _supportedKeyFrameOnlyCodecs;
        }

        /// <summary>
        /// Evaluated once per initLazies. It is false when the storage call does not set the
        /// result.
        /// </summary>
        public bool IsFailoverMode
        {
            get { return _isFailoverMode.Value; }
        }

        public EStorageType StorageType
        {
            // A raw StorageType of 1 maps to FlashWriteless and any other value to Other. A
            // configuration saved during a pending single-commit transaction wins over the
            // repository copy. With no configuration at all the result is Other.
            get
            {
                if (_onlineConfigInfo != null && _onlineConfigInfo.NewConfiguration != null)
                {
                    return _onlineConfigInfo.NewConfiguration.Storage.StorageType == 1 ? EStorageType.FlashWriteless : EStorageType.Other;
                }

                var config = getConfiguration();
                if (config != null)
                {
                    return config.Storage.StorageType == 1 ? EStorageType.FlashWriteless : EStorageType.Other;
                }

                return EStorageType.Other;
            }
        }

        public RemoteFile TempVolume
        {
            get
            {
                // The lazy may return null itself (empty temp path), or throw LazyNullException.
                // Both cases give null here.
                try
                {
                    return _tempVolume.Value;
                }
                catch (LazyNullException)
                {
                }

                return null;
            }
            // Fixes the temp volume to the given value until the next initLazies builds a fresh
            // lazy.
            set { _tempVolume = Common.Lazy<RemoteFile>.Return(value); }
        }

        public IVolumeCollection VolumeFiles
        {
            get { return _volumes.Value; }
        }

        public string DisplayId
        {
            get { return string.Empty; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            // Only a real change marks the archive modified and raises DisplayNameChanged. This
            // includes a name refreshed from the server by Update.
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    _isModified = true;
                    EventCallHelper.Call(DisplayNameChanged, this);
                }
            }
        }

        /// <summary>
        /// Stays Unknown until the first record-state event from the multiplexer.
        /// </summary>
        private ArchiveState _recordState = ArchiveState.Unknown;
        public ArchiveState CurrentRecordState
        {
            get
            {
                lock (_lock)
                {
                    return _recordState;
                }
            }
            protected set
            {
                lock (_lock)
                {
                    _recordState = value;
                }
            }
        }

        public bool IsModified
        {
            // Reading this loads the bindings if they are not loaded yet, because GetAllBindings
            // goes through _bindings.Value.
            get { return _isModified || GetAllBindings().Any(bnd => bnd.IsModified); }
        }

        public Color DisplayColor
        {
            get { return _displayColor; }
        }

        public ulong DepthRestriction
        {
            get { return _depthRestriction.Value; }
            // Reading the current value may fetch the configuration first. Assigning the value
            // already present does not mark the archive modified.
            set
            {
                if (_depthRestriction.Value == value)
                {
                    return;
                }

                _depthRestriction = Common.Lazy<ulong>.Return(value);
                _isModified = true;
            }
        }

        public ulong FlushTimeout
        {
            get { return _flushTimeout.Value; }
            // Same rule as DepthRestriction: the current value is compared first, and only a
            // different value replaces the lazy and sets _isModified.
            set
            {
                if (_flushTimeout.Value == value)
                {
                    return;
                }

                _flushTimeout = Common.Lazy<ulong>.Return(value);
                _isModified = true;
            }
        }

        public VolumeInformation.RecordingInformation RecordingInformation
        {
            // Passes false, so the storage may answer from its cache instead of recalculating.
            get { return GetRecordingInformation(false); }
        }

        /// <summary>
        /// Returns null when the storage call fails; the error goes to Log.Error. Each field of the
        /// remote structure is cast to long for the returned object.
        /// </summary>
        public VolumeInformation.RecordingInformation GetRecordingInformation(bool updateCache)
        {
            VolumeInformation.RecordingInformation info = null;
            _storage.ExecuteMethod(storage =>
            {
                var recordingInfo = storage.GetRecordingInformation(updateCache);
                info = new VolumeInformation.RecordingInformation((long)recordingInfo.recordingSize,
                    (long)recordingInfo.recordingRate,
                    (long)recordingInfo.systemSize, (long)recordingInfo.capacity, (long)recordingInfo.lastUpdate);
            }, Log.Error);
            return info;
        }

        /// <summary>
        /// _lock and _missingHostsGuard are created first because the event handlers subscribed
        /// below use them. The record-state subscription is made last, after initLazies, so its
        /// handler always finds _bindings initialized.
        /// </summary>
        public Archive(ArchiveCreationParams arcParams, IAdminClientHelper adminHelper, Host host)
        {
            _lock = new object();
            _missingHostsGuard = new object();

            _displayColor = arcParams.Color;
            _displayName = arcParams.Name;
            _initialDepthRestriction = arcParams.DepthRestriction;
            _initialFlushTimeout = arcParams.FlushTimeout;

            _accessPoint = arcParams.AccessPoint;
            // FederalApplicationName of this parsed name is the key for infrastructure-server
            // status events, while Name (the raw access point) keys the multiplexer subscriptions.
            _objectName = ObjectName.Parse(_accessPoint);
            _cvt = new RelativeNamesConverter(_accessPoint);

            _adminHelper = adminHelper;
            _host = host;

            _changedBindings = new Dictionary<IArchiveBinding, ChangeAction>(new ChangedBindingComparer());
            _videoComponentsCache = new MultiMap<string, IVideoComponent>();
            _keyFrameOnlyCodecsLocker = new object();

            this._discardedSamplesSubscr = _host.MultiplexerEvents.Subscribe<DiscardedSamplesEventArgs>(Name, this.multiplexerEvents_DiscardedSamplesPercentageChanged);
            this._volumeHealthSubscr = _host.MultiplexerEvents.Subscribe<VolumeHealthEventArgs>(Name, multiplexerEvents_VolumeHealthEvent);
            this._stateChangedSubscr = _host.InfraServerEvents.Subscribe<InfraItemStatusArgs>(_objectName.FederalApplicationName, this.infraServerEvents_StateChanged);
            // The resolved object is cast with as, so an object of another type becomes null
            // inside the wrapper.
            this._storage = new Robust<Storage>(() => _adminHelper.ResolveObject(_accessPoint) as Storage);

            // Starts true so the binding getters do not reset a collection that has not been
            // loaded yet.
            _lastBindingsLoadState = true;
            _isDisposing = false;

            // Needed for replication bindings whose source host was not in the domain at load
            // time; see hostsCollectionChanged.
            _host.Domain.Hosts.CollectionChanged += hostsCollectionChanged;

            // Volumes come from the creation parameters. Bindings are created only here; Update
            // reconciles them later instead.
            initLazies(arcParams.Volumes, true);
            
            this._recordChangedSubscr = _host.MultiplexerEvents.Subscribe<ArchiveRecordStateEventArgs>(Name, this.multiplexerEvents_RecordStateEvent);
        }

        private readonly HashSet<string> _missingHosts = new HashSet<string>();
        private readonly object _missingHostsGuard;
        /// <summary>
        /// acquireBindings stores in _missingHosts the source hosts of replication bindings that
        /// were not in the domain. When such a host is added, _bindings is reset so the next access
        /// reloads every binding with the host present. Only Add actions are handled, and
        /// _missingHosts is cleared by the reload, not here.
        /// </summary>
        private void hostsCollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
        {
            if (e.Action == System.ComponentModel.CollectionChangeAction.Add)
            {
                var host = (IHost)e.Element;

                Log.Debug("hostsCollectionChanged <{0}>, missing hosts - {1}", host.Name, _missingHosts.Count);

                lock (_missingHostsGuard)
                {
                    if (_missingHosts.Contains(host.Name))
                    {
                        Log.Debug("Reset bindings for <{0}>", _accessPoint);
                        _bindings.Reset();
                    }
                }
            }
        }

        public bool TryGetStorageSource(string mediaSource, out Robust<StorageSource> storageSource)
        {
            // Initialized so the string overload's empty-string convention applies to the result.
            string storageSourceAP = string.Empty;
            if (TryGetStorageSource(mediaSource, out storageSourceAP))
            {
                // The wrapper only holds a factory, so the external lookup runs when the wrapper
                // needs the object. A naming NotFound wrapped as the inner exception gives null
                // with an error logged; any other exception is rethrown from the factory.
                storageSource = new Robust<StorageSource>(() =>
                {
                    try
                    {
                        return this._host.AdminHelper.ConfigContainer.FindExternalObject(storageSourceAP) as StorageSource;
                    }
                    catch (Exception ex)
                    {
                        if (ex.InnerException is NamingContext_package.NotFound)
                        {
                            Log.Error("Storage source <{0}> not found", storageSourceAP);
                            return null;
                        }
                        throw;
                    }
                });
            }
            else
            {
                storageSource = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the bindings in collection order and takes the first StorageAccessPoints entry
        /// whose key equals mediaSource. A match whose value is an empty string counts as not
        /// found. Calling this loads the bindings if needed.
        /// </summary>
        public bool TryGetStorageSource(string mediaSource, out string storageSource)
        {
            storageSource = string.Empty;
            IEnumerable<IArchiveBinding> bindings = GetAllBindings();
            foreach (IArchiveBinding binding in bindings)
            {
                if (binding.StorageAccessPoints.Any(kvp => kvp.Key == mediaSource))
                {
                    storageSource = binding.StorageAccessPoints.First(kvp => kvp.Key == mediaSource).Value;
                    break;
                }
            }

            return storageSource != string.Empty;
        }

        public IArchiveBindingFactory CreateFactory()
        {
            return createBindingFactory();
        }

        /// <summary>
        /// When the batch query returns nothing (storage unreachable, no volumes on the server, or
        /// a file that is neither on the server nor in this archive), the result is Perm with 0
        /// rather than an error. space receives the progress value, not free space.
        /// </summary>
        public void QueryVolumeStatus(RemoteFile volume, out VolumeInformation.VolumeStatus status, out double space)
        {
            var statuses = QueryVolumesStatuses(new[] {volume});
            if (statuses.Any())
            {
                var state = statuses.First();
                status = state.Status;
                space = state.Progress;
            }
            else
            {
                status = VolumeInformation.VolumeStatus.Perm;
                space = 0.0d;
            }
        }

        /// <summary>
        /// Reads the server's volume list once and matches each requested file to it by normalized
        /// full path. The result is empty when the storage is unreachable or reports no volumes. A
        /// file missing on the server is reported as NotFound only if it belongs to this archive's
        /// volume collection; otherwise it is only logged. A failure while reading a volume's state
        /// still adds an entry, with Unknown status.
        /// </summary>
        public IEnumerable<VolumeStatusInformation> QueryVolumesStatuses(IEnumerable<RemoteFile> remoteFiles)
        {
            garvito.ru.MMSS.Volume[] storageVolumes = null;
            var statusInfos = new List<VolumeStatusInformation>();
            _storage.ExecuteMethod(
                storage =>
                {
                    storageVolumes = storage.GetVolumes();
                }, Log.Error);

            if (storageVolumes == null || !storageVolumes.Any())
            {
                return statusInfos;
            }

            foreach (var remoteFile in remoteFiles)
            {
                var status = VolumeInformation.VolumeStatus.Unknown;
                var progress = 0.0d;
                var usedPct = 0.0d;
                var srvVolume = storageVolumes.FirstOrDefault(vol => isTheSamePath(vol.FileName, remoteFile.Path));
                if (srvVolume == null)
                {
                    // Reading _volumes.Value here may build the volume collection from the
                    // configuration.
                    if (_volumes.Value.Contains(remoteFile))
                    {
                        statusInfos.Add(new VolumeStatusInformation(remoteFile,
                            VolumeInformation.VolumeStatus.NotFound, progress, usedPct));
                    }

                    Log.Warn("Volume for <{0}> not found in storage", remoteFile.Path);
                    continue;
                }

                try
                {
                    garvito.ru.MMSS.Volume_package.VolumeStatistics volumeStatistics;
                    garvito.ru.MMSS.Volume_package.EVolumeState state = srvVolume.GetState(out volumeStatistics);
                    // Guarded so a volume with no blocks reports 0. For example, 250 used blocks
                    // out of 1000 give 25.0.
                    if (volumeStatistics.blocksCount > 0)
                    {
                        usedPct = ((double) volumeStatistics.usedBlocksCount/
                                   (double) volumeStatistics.blocksCount)
                                  * 100.0;
                    }

                    Log.Debug("Received status <{0}> for <{1}>", state, srvVolume.FileName);
                    // Only the initialization and formatting states carry a progress value; the
                    // others leave it at 0. A state not listed keeps Unknown.
                    switch (state)
                    {
                        case Volume_package.EVolumeState.UNKNOWN:
                            status = VolumeInformation.VolumeStatus.Unknown;
                            break;
                        case Volume_package.EVolumeState.INACTIVE:
                            status = VolumeInformation.VolumeStatus.Inactive;
                            break;
                        case Volume_package.EVolumeState.PERMANENT:
                            status = VolumeInformation.VolumeStatus.Perm;
                            break;
                        case Volume_package.EVolumeState.CYCLIC:
                            status = VolumeInformation.VolumeStatus.Cycl;
                            break;
                        case Volume_package.EVolumeState.INITIALIZATION:
                            status = VolumeInformation.VolumeStatus.Init;
                            progress = volumeStatistics.nProgress;
                            break;
                        case Volume_package.EVolumeState.FORMATTING:
                            status = VolumeInformation.VolumeStatus.Format;
                            progress = volumeStatistics.nProgress;
                            break;
                        case Volume_package.EVolumeState.FORMATTING_INTERRUPTED:
                            status = VolumeInformation.VolumeStatus.FormatInterrupted;
                            progress = volumeStatistics.nProgress;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error occured when get state of volume <{0}>", remoteFile.Path);
                }

                statusInfos.Add(new VolumeStatusInformation(remoteFile, status, progress, usedPct));
            }

            return statusInfos;
        }

        public void FormatVolume(RemoteFile remoteFile)
        {
            // In failover mode, volumes whose path does not start with \\ are skipped silently
            // unless the file is the temp volume; UNC paths always go on. Reading TempVolume may
            // query the storage. getVolume throws ApplicationException when no server volume
            // matches the path.
            if (!remoteFile.Path.StartsWith(@"\\") && IsFailoverMode && remoteFile != TempVolume)
            {
                return;
            }
            string path = remoteFile.Path;

            Log.Debug("Start volume <{0}> formating", path);
            garvito.ru.MMSS.Volume volume = getVolume(path);
            volume.Format(MIN_BLOCK_SIZE, false);
            Log.Debug("Formating volume <{0}> started", path);
        }

        public void ReopenVolume(RemoteFile remoteFile)
        {
            // Same failover guard as FormatVolume. Paths are matched the same way in getVolume.
            if (!remoteFile.Path.StartsWith(@"\\") && IsFailoverMode && remoteFile != TempVolume)
            {
                return;
            }
            string path = remoteFile.Path;

            Log.Debug("Volume <{0}> reopening", path);
            garvito.ru.MMSS.Volume volume = getVolume(path);
            volume.Reopen();
            Log.Debug("Volume <{0}> reopened", path);
        }

        public void MountVolume(RemoteFile remoteFile)
        {
            // Same failover guard and path matching as FormatVolume.
            if (!remoteFile.Path.StartsWith(@"\\") && IsFailoverMode && remoteFile != TempVolume)
            {
                return;
            }
            string path = remoteFile.Path;

            Log.Debug("Volume <{0}> mounting", path);
            garvito.ru.MMSS.Volume volume = getVolume(path);
            volume.Mount();
            Log.Debug("Volume <{0}> mounted", path);
        }

        public void CloseVolume(RemoteFile remoteFile)
        {
        }

        /// <summary>
        /// Returns 0 when the storage call fails; the error is logged.
        /// </summary>
        public int PercentageOfDiscardedSamples()
        {
            int percent = 0;
            _storage.ExecuteMethod(
                storage =>
                {
                    percent = storage.PercentageOfDiscardedSamples();
                }, Log.Error);

            return percent;
        }

        /// <summary>
        /// With replace, a binding the collection already matches is marked for Remove and detached
        /// from update events before the new one goes in. The new object is then marked Add.
        /// Dictionary.Add throws if that same object already has a pending entry, and by then the
        /// collection and BindingAddedToCollection have already been updated.
        /// </summary>
        public void AddBinding(IArchiveBinding binding, bool replace = false)
        {
            lock (_lock)
            {
                IArchiveBindingImpl oldBinding;
                if (replace && _bindings.Value.TryGetBindingBy(binding, out oldBinding))
                {
                    _changedBindings[oldBinding] = ChangeAction.Remove;
                    oldBinding.BindingUpdated -= binding_BindingUpdated;
                }

                _bindings.Value.Add(binding, replace);
                binding.BindingUpdated += binding_BindingUpdated;
                _isModified = true;

                EventCallHelper.Call(BindingAddedToCollection, this, new ArchiveBindingEventArgs(binding));
                _changedBindings.Add(binding, ChangeAction.Add);
            }
        }

        /// <summary>
        /// Only a binding the collection really removes is marked, and the indexer replaces any
        /// pending action on the same object, such as an Add, with Remove.
        /// </summary>
        public void RemoveBinding(IArchiveBinding binding)
        {
            GuardBl.ArgumentNotNull(binding, "binding");
            lock (_lock)
            {
                if (_bindings.Value.Remove(binding))
                {
                    _isModified = true;
                    binding.BindingUpdated -= binding_BindingUpdated;

                    removeCamerasFromCache(binding);
                    EventCallHelper.Call(BindingRemovedFromCollection, this, new ArchiveBindingEventArgs(binding));

                    _changedBindings[binding] = ChangeAction.Remove;
                }
            }
        }

        public IEnumerable<T> GetBindings<T>(string bindingName) where T : IArchiveBinding
        {
            // If the last load left a binding that failed, the lazy is reset under _lock. The
            // lookup below therefore triggers a full reload, so a failed load is retried on the
            // next access.
            lock (_lock)
            {
                if (!_lastBindingsLoadState)
                {
                    _bindings.Reset();
                }

                return _bindings.Value.Lookup<T>(bindingName);
            }
        }

        public T GetBinding<T>(string bindingName) where T : IArchiveBinding
        {
            lock (_lock)
            {
                if (!_lastBindingsLoadState)
                {
                    _bindings.Reset();
                }

                return _bindings.Value.Lookup<T>(bindingName).FirstOrDefault();
            }
        }

        public IEnumerable<IArchiveBinding> GetAllBindings()
        {
            lock (_lock)
            {
                if (!_lastBindingsLoadState)
                {
                    _bindings.Reset();
                }

                // A copied list is returned so callers can enumerate it after _lock is released,
                // while other threads change the collection.
                return _bindings.Value.GetAll().ToList();
            }
        }

        public IEnumerable<T> GetAllBindingsBy<T>() where T : IArchiveBinding
        {
            lock (_lock)
            {
                if (!_lastBindingsLoadState)
                {
                    _bindings.Reset();
                }

                return _bindings.Value.GetAll<T>().ToList();
            }
        }

        /// <summary>
        /// Each access point of the binding is cleared separately, with the range given as POSIX
        /// time strings. Failures on the storage source are logged per channel. A channel without a
        /// storage source throws ArgumentException, after earlier channels in the loop have already
        /// been cleared. An unknown camera name makes binding null here.
        /// </summary>
        public void RemoveInterval(string camera, TimeRange interval)
        {
            IArchiveBinding binding = GetBinding<IArchiveBinding>(camera);
            string begin = Utils.ToPosixString(interval.Begin);
            string end = Utils.ToPosixString(interval.End);
            foreach (var ch in binding.AccessPoints)
            {
                Robust<StorageSource> storageSource;
                if (TryGetStorageSource(ch, out storageSource))
                {
                    storageSource.ExecuteMethod(
                        src =>
                        {
                            src.ClearInterval(begin, end);
                            Log.Info("Removed interval {0} of {1} from archive {2}", interval, ch, this.Name);
                        },
                        exception =>
                        {
                            Log.Error(exception, "Can't execute query ClearInterval {0} for {1}@{2}", interval, ch, this.Name);
                        });
                }
                else
                {
                    throw new ArgumentException("storage source not found");
                }
            }
        }

        /// <summary>
        /// Queries each mask channel's history from 1970-01-01 to the current local time. It stops
        /// at the first channel that returns any interval. Channels without a storage source are
        /// skipped, and query failures count as no data.
        /// </summary>
        public bool HasMaskSamples(string camera)
        {
            IArchiveBinding binding = GetBinding<IArchiveBinding>(camera);
            string begin = Utils.ToPosixString(new DateTime(1970, 1, 1));
            string end = Utils.ToPosixString(DateTime.Now);
            bool hasData = false;
            foreach (var ch in binding.MaskAccessPoints)
            {
                Robust<StorageSource> storageSource;
                if (TryGetStorageSource(ch, out storageSource))
                {
                    storageSource.ExecuteMethod(
                        src =>
                        {
                            garvito.ru.MMSS.StorageSource_package.Interval[] out_;
                            src.GetHistory(begin, end, 1, 0, out out_);
                            hasData = out_.Length != 0;
                        },
                        exception =>
                        {
                            Log.Error(exception, "Can't execute query GetHistory {0} for {1}", ch, this.Name);
                        });

                    if (hasData)
                        break;
                }
            }

            return hasData;
        }

        /// <summary>
        /// Same scan as HasMaskSamples over the VMDA channels, except that the end of the range is
        /// the current UTC time.
        /// </summary>
        public bool HasVMDASamples(string camera)
        {
            IArchiveBinding binding = GetBinding<IArchiveBinding>(camera);
            string begin = Utils.ToPosixString(new DateTime(1970, 1, 1));
            string end = Utils.ToPosixString(DateTime.UtcNow);
            bool hasData = false;
            foreach (var ch in binding.VmdaAccessPoints)
            {
                Robust<StorageSource> storageSource;
                if (TryGetStorageSource(ch, out storageSource))
                {
                    storageSource.ExecuteMethod(
                        src =>
                        {
                            garvito.ru.MMSS.StorageSource_package.Interval[] out_;
                            src.GetHistory(begin, end, 1, 0, out out_);
                            hasData = out_.Length != 0;
                        },
                        exception =>
                        {
                            Log.Error(exception, "Can't execute query GetHistory {0} for {1}", ch, this.Name);
                        });

                    if (hasData)
                        break;
                }
            }

            return hasData;
        }

        /// <summary>
        /// Raises UpdateConfigurationStarted, refreshes the display name from the trading offers,
        /// and recreates every lazy except bindings under _lock, so configuration, volumes and
        /// permissions are fetched again on the next read. Binding changes made by other clients
        /// are reconciled on a thread pool thread. This method therefore returns, and logs its
        /// finish, before UpdateConfigurationFinished is raised.
        /// </summary>
        public void Update()
        {
            Log.Debug("Start update archive <{0}>", _accessPoint);

            EventCallHelper.Call(UpdateConfigurationStarted, this);
            lock (_lock)
            {
                DisplayName = getDisplayName();
                initLazies(null, false);
            }

            ThreadPool.QueueUserWorkItem(state => updateConfigurationByServerChangeEvent());

            Log.Debug("Finish update archive <{0}>", _accessPoint);
        }

        /// <summary>
        /// Makes three trading lookups: BackupSource offers of this storage for the given channels,
        /// then the offline-analytics VMDA sources of each of those, then StorageSource offers of
        /// this storage whose media source is one of them. Their media source names are returned,
        /// and empty names are dropped along the way.
        /// </summary>
        public List<string> GetOfflineAnalyticsChannels(List<string> backupChannels)
        {
            var offersBackupSource = _host.TradingHelper.GetApplicationOffersByPredicate(
                ThOfferType.Make("BackupSource"),
                o =>
                    o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE, false) ==
                    _accessPoint &&
                    backupChannels.Contains(o.GetPropertyValueAs<string>(
                        OffersPropertyNames.PropertyName.MEDIA_SOURCE, false)));

            var offlineAnalyticsPropsList = offersBackupSource.Select(x =>
                                                 OfflineAnalyticsManager.FindOfflineAnalyticsVmdaSources(
                                                     x.GetAccessPoint(), _host.TradingHelper)).ToList();

            var offlineAnalytics =
                    offlineAnalyticsPropsList.SelectMany(x => x)
                        .ToList().Where(x => !string.IsNullOrEmpty(x)).ToList();

            var offersStorageSource = _host.TradingHelper.GetApplicationOffersByPredicate(
                ThOfferType.Make("StorageSource"),
                o =>
                    o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE, false) ==
                    _accessPoint &&
                    offlineAnalytics.Contains(o.GetPropertyValueAs<string>(
                        OffersPropertyNames.PropertyName.MEDIA_SOURCE, false)));

            return offersStorageSource.Select(o => o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.MEDIA_SOURCE, false)).ToList();
        }

        /// <summary>
        /// Cached after the first successful read until initLazies clears it. When the
        /// configuration or its context data is missing, null is returned and not cached, so the
        /// next call tries again.
        /// </summary>
        public IEnumerable<string> GetAttachedChannels()
        {
            if (_attachedChannels != null)
            {
                return _attachedChannels;
            }

            var config = getConfiguration();
            if (config != null && config.Storage.Contexts.Data != null)
            {
                _attachedChannels =
                    config.Storage.Contexts.Data.SelectMany(ctx => ctx.Sources.Data)
                        .Select(ss => _cvt.Qualify(ss.Name))
                        .ToList();
            }
            return _attachedChannels;
        }

        /// <summary>
        /// Returns null both when no configuration can be read (logged) and when no context has
        /// this name.
        /// </summary>
        public MMSTORAGE_CONFIGURATOR.ContextSettings GetContextSettings(string name)
        {
            var config = getConfiguration();
            if (config == null)
            {
                Log.Error("Context settings is null for <{0}>", name);
                return null;
            }

            return config.Storage.Contexts.Data.FirstOrDefault(cnx => cnx.Name == name);
        }

        /// <summary>
        /// All sources
        /// </summary>
        public IEnumerable<IVideoComponent> GetAllSourceComponent()
        {
            // Cameras referenced by several bindings appear once in the result.
            return GetAllBindingsBy<IStorageArchiveBinding>()
                    .SelectMany(getCamerasFromBinding)
                    .Distinct()
                    .ToList();
        }

        /// <summary>
        /// Sources by binding
        /// </summary>
        public IEnumerable<IVideoComponent> GetSourceComponentBy(IArchiveBinding binding)
        {
            // Returns the cached set for this binding name itself, not a copy.
            return getCamerasFromBinding(binding);
        }

        public Tuple<Guid[], string[]> GetRolePermissions(Guid roleId)
        {
            // The first call parses the access-control list from the config packet's meta part.
            return _permissions.Value.GetForRole(roleId);
        }

        public void SetRolePermissions(Guid roleId, Guid[] permissionsList, string[] restrictions)
        {
            // Saves only when the holder reports that the role's entry actually changed.
            if (_permissions.Value.SetForRole(roleId, permissionsList, restrictions))
            {
                _isModified = true;
                saveCurrentConfig();
            }
        }

        public void SetRolesPermissions(IEnumerable<GlobalRolePermissions> permissions)
        {
            // Every entry is validated before any is applied: each must carry as many operation
            // ids as restrictions. Otherwise nothing changes.
            if (permissions.Any(p => p.OperationsId.Count() != p.Restrictions.Count()))
            {
                throw new ApplicationException("Can't set role permissions, inconsistent data!");
            }

            foreach (GlobalRolePermissions item in permissions)
            {
                if (_permissions.Value.SetForRole(item.RoleId, item.OperationsId, item.Restrictions))
                {
                    _isModified = true;
                }
            }

            // Called once for the whole batch. saveCurrentConfig returns early if neither these
            // entries nor anything else left the archive modified.
            saveCurrentConfig();
        }

        /// <summary>
        /// The access point also keys the multiplexer subscriptions and is compared with the
        /// STORAGE property of trading offers.
        /// </summary>
        public string Name
        {
            get { return _accessPoint; }
        }

        public bool Enabled
        {
            // Reading this fetches the config packet if needed. Only the ST_LOCAL startup type
            // counts as enabled.
            get { return _configPacket.Value.Meta.StartupType == EStartupType.ST_LOCAL; }
        }

        public event EventHandler IsActivatedChanged;
        public bool IsActivated
        {
            get
            {
                lock (_lock)
                {
                    if (!_isActivated.HasValue)
                    {
                        return false;
                    }

                    return _isActivated.Value;
                }
            }
            // The comparison and the assignment happen under _lock, but IsActivatedChanged is
            // raised after the lock is released, so handlers do not run while it is held.
            protected set
            {
                bool notify;
                lock (_lock)
                {
                    notify = !_isActivated.HasValue || _isActivated.Value != value;
                    _isActivated = value;
                }

                if (notify)
                {
                    EventCallHelper.Call(IsActivatedChanged, this);
                }
            }
        }

        /// <summary>
        /// First detaches the host-list handler, then sets _isDisposing so that a save reaching its
        /// commit step afterwards skips it. It then drops the camera cache and the volume handlers,
        /// disposes the four subscriptions, and finally detaches and disposes the loaded bindings
        /// and every binding with a pending change.
        /// </summary>
        public void Dispose()
        {
            _host.Domain.Hosts.CollectionChanged -= hostsCollectionChanged;

            lock (_lock)
            {
                _isDisposing = true;
            }

            this._videoComponentsCache.Clear();

            if (_volumes != null)
            {
                _volumes.Acquired -= volumes_Acquired;

                // CollectionChanged was attached only once the volume collection had been
                // acquired, so it is detached only in that case.
                if (_volumes.IsAcquired)
                {
                    _volumes.Value.CollectionChanged -= volumes_CollectionChanged;
                }
            }

            this._discardedSamplesSubscr.Dispose();
            this._volumeHealthSubscr.Dispose();
            this._recordChangedSubscr.Dispose();
            this._stateChangedSubscr.Dispose();

            // Checked so that Dispose does not load the bindings from the server just to dispose
            // them.
            if (_bindings.IsAcquired)
            {
                _bindings.Value.GetAll().ForEach(
                    b =>
                    {
                        b.BindingUpdated -= binding_BindingUpdated;
                        b.Dispose();
                    });
            }

            _changedBindings.Keys.ForEach(b => b.Dispose());
        }

        public IEnumerable<string> GetAllChannels()
        {
            // Loads the bindings if needed; a channel shared by several bindings is listed once.
            return GetAllBindings().SelectMany(bnd => bnd.AccessPoints).Distinct();
        }

        public void Save()
        {
            saveCurrentConfig();
        }

        /// <summary>
        /// The service key is the object name with an empty access point. The service is stopped
        /// before its configuration object is deleted.
        /// </summary>
        internal void DeleteService()
        {
            var key = _objectName.ReplaceAccessPoint(string.Empty);

            this._adminHelper.ExecutionManager.Stop(key.ToCosName(), true);

            this._adminHelper.DeleteObject(key.ToCosName());
        }

        /// <summary>
        /// Counts this archive as one toward the archive limit, and reports the total size of its
        /// volumes in whole gigabytes. Reading this builds the volume collection if needed.
        /// </summary>
        internal IEnumerable<IRestriction> LicensedFeatures
        {
            get
            {
                return new[]
                {
                    new Restriction(LicensedFeatureType.ArchivesCountLimit, 1),
                    new Restriction(LicensedFeatureType.VolumesSize, getVolumesSize(this._volumes.Value))
                };
            }
        }

        /// <summary>
        /// Builds a first configuration from the constructor's depth and flush values and the
        /// defaults. It includes each initial file of at least one megabyte that VolumesCollection
        /// turns into settings. For files flagged true, it erases the head block (errors are logged
        /// and the volume is kept). It then commits a new packet and starts the service. Commit and
        /// start failures are logged, not thrown.
        /// </summary>
        internal void CreateServiceAndRun(IDictionary<RemoteFile, bool> initialVolumes)
        {
            var configuration = new MMSTORAGE_CONFIGURATOR.Configuration
            {
                Storage =
                    {
                        DepthRestriction = this._initialDepthRestriction,
                        FlushTimeout = this._initialFlushTimeout,
                        FreeSpaceLimit = DEFAULT_FREE_SPACE_LIMIT_PERCENT,
                        OutputEventChannel = DEFAULT_OUTPUT_EVENT_CHANNEL,
                    }
            };

            List<MMSTORAGE_CONFIGURATOR.VolumeSettings> volumes = new List<MMSTORAGE_CONFIGURATOR.VolumeSettings>();

            if (initialVolumes != null)
            {
                foreach (var kvp in initialVolumes)
                {
                    long size = kvp.Key.Size;
                    if (size >= MEGABYTE)
                    {
                        MMSTORAGE_CONFIGURATOR.VolumeSettings vol = VolumesCollection.CreateVolumeSettings(kvp.Key, _accessPoint);
                        if (vol != null)
                        {
                            volumes.Add(vol);
                            if (kvp.Value)
                            {
                                // A file that is not a RemoteFileImpl fails the cast inside this
                                // try, so it is logged like a write error.
                                try
                                {
                                    ((RemoteFileImpl)kvp.Key).EraseHeadFirstBlock();
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex, "Can't write data to remote file <{0}>", kvp.Key.Path);
                                }
                            }
                        }
                    }
                }
            }

            configuration.Storage.Volumes.Data = volumes.ToArray();

            var cosName = this._objectName.ToCosName();

            // Launcher id formed from the object id, e.g. ObjectId 3 gives
            // APP_HOST.MultimediaStorage3.
            var servicePath = string.Format("APP_HOST.MultimediaStorage{0}", this._objectName.ObjectId);
            // Keeps only the initial files that made it into the configuration, matched by exact
            // path string, so the licensed volume size counts just those.
            var filesForReinit = initialVolumes != null ? initialVolumes
                                                            .Where(kvp => volumes.Any(vs => vs.FileName == kvp.Key.Path))
                                                            .Select(kvp => kvp.Key) : Enumerable.Empty<RemoteFile>();

            var packet = GuiClient.ConfigPacket.Empty();
            packet.ServiceName = CorbaHelpers.GetServiceName(cosName);
            packet.Main = makeMainConfig(configuration);
            packet.Meta.StartupType = EStartupType.ST_LOCAL;
            packet.Meta.FriendlyName = new SFriendlyName(this.DisplayName, this.DisplayName);
            packet.Meta.LicensedFeatures = new[] { new SLicensedFeature(LicensedFeatureType.VolumesSize.ToString(), getVolumesSize(filesForReinit)) };
            packet.Meta.LauncherId = servicePath;
            packet.Offers = new[]
            {
                OfferBase.ConvertToOffer(    
                    new Offers.MultimediaStorage(this.DisplayName),
                         this._objectName.ReplaceAccessPoint(string.Empty))
            };
            // The mask tells the repository which parts of the packet are filled in; the Offers
            // flag is set only when offers are present.
            packet.Mask |= (int)PacketMaskFlag.Meta;
            packet.Mask |= (int)PacketMaskFlag.Main;
            if (packet.Offers.Length > 0)
            {
                packet.Mask |= (int)PacketMaskFlag.Offers;
            }

            this._host.AdminHelper.ConfigRepository.ExecuteMethod(configRepo =>
                    {
                        Log.Info("Before create config {0}", this._objectName);

                        // The packet goes in the first array of the change set, as a new object.
                        // The service is started only after the commit returns.
                        configRepo.Commit(new SChangeSet(new[] { packet }, new SConfigPacket[0], new SConfigPacket[0]), string.Empty);

                        Log.Info("Before start {0}", this._objectName);

                        this._adminHelper.ExecutionManager.Start(cosName, false);

                        Log.Info("After start {0}", this._objectName);
                    },
                exception => Log.Error(exception, "Can't create config: {0}", this.Name));
        }

        /// <summary>
        /// With unsaved changes, the settings come from a scratch configuration that the storage
        /// bindings write into, so they reflect pending edits. Otherwise the stored configuration
        /// is used and the channels are limited to the attached ones. In both branches the given
        /// channels are compared with qualified source names. The result is empty when no
        /// configuration is available.
        /// </summary>
        internal IList<MMSTORAGE_CONFIGURATOR.SourceSettings> GetSourceSettingsesFor(IEnumerable<string> channels)
        {
            IEnumerable<string> attachedChannels;
            MMSTORAGE_CONFIGURATOR.Configuration config;
            if (this.IsModified)
            {
                attachedChannels = channels;
                config = new MMSTORAGE_CONFIGURATOR.Configuration();
                var proxyOffers = getProxyOffers();
                // Only storage bindings contribute here; the offers they return from SaveTo are
                // not used.
                var storageArchiveBindings = this.GetAllBindingsBy<IArchiveBindingImpl>().Where(bnd => bnd is IStorageArchiveBinding);

                foreach (IArchiveBindingImpl binding in storageArchiveBindings)
                {
                    binding.SaveTo(config, _cvt, proxyOffers);
                }
            }
            else
            {
                attachedChannels = (GetAttachedChannels() ?? Enumerable.Empty<string>())
                    .Intersect(channels)
                    .Select(
                        ch => this._cvt.Qualify(ch));

                config = getConfiguration();
            }

            if (config != null)
            {
                return config.Storage.Contexts.Data
                    .SelectMany(ctx => ctx.Sources.Data)
                    .Where(ss => attachedChannels.Contains(_cvt.Qualify(ss.Name))).ToList();
            }

            return Enumerable.Empty<MMSTORAGE_CONFIGURATOR.SourceSettings>().ToList();
        }

        private void binding_BindingUpdated(object sender, EventArgs e)
        {
            // The binding itself becomes the event argument; senders of any other type are
            // ignored.
            if (sender is IArchiveBinding)
            {
                EventCallHelper.Call(BindingUpdated, this, new ArchiveBindingEventArgs((IArchiveBinding)sender));
            }
        }

        private string getPathWithLoginAndPassword(RemoteFile remoteFile)
        {
            if (remoteFile == null)
            {
                return string.Empty;
            }

            var nwObj = remoteFile as WNetObject;
            if (nwObj != null)
            {
                return string.Format("{0}|{1}|{2}", remoteFile.Path, nwObj.Username, nwObj.Password);
            }

            return remoteFile.Path;
        }

        /// <summary>
        /// Rebuilds the set of bindings from the trading offers, then compares it with the loaded
        /// collection using the bindings' own equality. Bindings gone from the offers are removed
        /// unless they have a pending local change. New ones are loaded and added, and those
        /// present in both are reloaded. Events are collected under _lock and raised after its
        /// release, together with reloading and disposal, so handlers do not run while the lock is
        /// held.
        /// </summary>
        private void updateConfigurationByServerChangeEvent()
        {
            Dictionary<ThOfferType, IEnumerable<Offer>> offersByTypes = new Dictionary<ThOfferType, IEnumerable<Offer>>();
            IArchiveBindingFactoryImpl factory = createBindingFactory();
            IEnumerable<ThOfferType> offersType = ArchiveBinding.GetRegistredOfferTypes();
            List<IArchiveBindingImpl> updatedBindings = new List<IArchiveBindingImpl>();
            List<IArchiveBinding> removedBindings = new List<IArchiveBinding>();
            List<System.Action> eventsEmitters = new List<System.Action>();

            lock (_lock)
            {
                foreach (ThOfferType offerType in offersType)
                {
                    // Only offers whose STORAGE property names this archive and that carry a
                    // non-empty binding name count.
                    offersByTypes.Add(
                        offerType,
                        this._host.TradingHelper.GetApplicationOffersByPredicate(
                            offerType,
                            o => o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE, false) == Name
                                 && !string.IsNullOrEmpty(o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.BINDING_NAME, false))));
                }

                // A deferred query, enumerated once by the ForEach below. Adding with replace set
                // lets a later offer for an equal binding replace an earlier one.
                IEnumerable<IArchiveBindingImpl> distinctBindings = offersByTypes
                    .SelectMany(keyValuePair => keyValuePair.Value, (keyValuePair, offer) => factory.CreateBindingImpl(keyValuePair.Key, offer));

                var newBindings = new ArchiveBindingCollection();

                distinctBindings.ForEach(binding => newBindings.Add(binding, true));

                var oldBindings = _bindings.Value.GetAll().ToList();

                // Bindings equal to a key in _changedBindings are kept, so local changes not yet
                // saved are not dropped by the server's view.
                removedBindings = oldBindings.Except(newBindings.GetAll())
                    .Except(_changedBindings.Keys)
                    .ToList();

                IList<IArchiveBindingImpl> addedBindings = newBindings.GetAll().Except(oldBindings).OfType<IArchiveBindingImpl>().ToList();

                // Intersect yields elements of the first sequence, so the already-loaded instances
                // are reloaded; the newly created equal objects are not.
                updatedBindings = oldBindings.Intersect(newBindings.GetAll()).OfType<IArchiveBindingImpl>().ToList();

                foreach (IArchiveBinding removedBinding in removedBindings)
                {
                    removedBinding.BindingUpdated -= binding_BindingUpdated;
                    _bindings.Value.Remove(removedBinding);
                    this.removeCamerasFromCache(removedBinding);

                    Log.Debug("Binding was removed from configuration by another client: bindingName<{0}>", removedBinding.Name);

                    ArchiveBindingEventArgs args = new ArchiveBindingEventArgs(removedBinding);
                    // args is a fresh local in each iteration, so each deferred call gets its own
                    // binding.
                    eventsEmitters.Add(() => EventCallHelper.Call(BindingRemovedFromConfiguration, this, args));
                }

                foreach (IArchiveBindingImpl addedBinding in addedBindings)
                {
                    try
                    {
                        // A binding that fails to load is disposed and skipped, with no event.
                        addedBinding.Load();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Can't load binding<{0}>", addedBinding.Name);
                        addedBinding.Dispose();
                        continue;
                    }
                    // BindingAddedToConfiguration is raised in both branches, including when the
                    // new object was disposed because an equal binding was already present.
                    if (!_bindings.Value.Exists(addedBinding))
                    {
                        addedBinding.BindingUpdated -= binding_BindingUpdated;
                        _bindings.Value.Add(addedBinding, false);

                        Log.Debug("Binding was added to configuration by another client: bindingName<{0}>", addedBinding.Name);
                    }
                    else
                    {
                        addedBinding.Dispose();
                    }

                    ArchiveBindingEventArgs args = new ArchiveBindingEventArgs(addedBinding);
                    eventsEmitters.Add(() => EventCallHelper.Call(BindingAddedToConfiguration, this, args));
                }
            }

            // Runs after the lock is released: reload of kept bindings, then the queued events,
            // then disposal of removed ones, so handlers still see removed bindings undisposed.
            updatedBindings.ForEach(b => b.Load());
            eventsEmitters.ForEach(action => action());
            removedBindings.ForEach(b => b.Dispose());

            EventCallHelper.Call(UpdateConfigurationFinished, this);
        }

        /// <summary>
        /// Replaces the configuration-related lazies with unacquired ones and clears the
        /// attached-channel cache. Bindings are recreated only when needToAcquireBindings is true.
        /// A null remoteFiles builds volumes from the stored configuration; otherwise the given
        /// files are used.
        /// </summary>
        private void initLazies(IEnumerable<KeyValuePair<RemoteFile, bool>> remoteFiles, bool needToAcquireBindings)
        {
            Log.Debug("Init lazy: remoteFilesIsNull<{0}> needToAcquireBindings<{1}>", remoteFiles == null, needToAcquireBindings);

            this._attachedChannels = null;

            this._configPacket = new Common.Lazy<SConfigPacket>(acquireConfigPacket);
            this._config = new Common.Lazy<MMSTORAGE_CONFIGURATOR.Configuration>(acquireConfig);

            if (needToAcquireBindings)
            {
                this._bindings = new Common.Lazy<ArchiveBindingCollection>(acquireBindings);
            }

            this._isFailoverMode = new Common.Lazy<bool>(() =>
            {
                var result = false;
                // Gives false when the storage call does not complete.
                this._storage.ExecuteMethod(storage => result = storage.IsFailoverMode);
                return result;
            });
            this._permissions = new Common.Lazy<PermissionsHolder>(acquirePermissionHolder);

            this._depthRestriction = new Common.Lazy<ulong>(acquireDepthRestriction);
            this._flushTimeout = new Common.Lazy<ulong>(acquireFlushTimeout);

            this.initLazyVolumes(remoteFiles);
        }

        private void initLazyVolumes(IEnumerable<KeyValuePair<RemoteFile, bool>> remoteFiles)
        {
            // Detaches from the previous volume lazy before replacing it, so the old collection
            // can no longer mark this archive modified.
            if (this._volumes != null)
            {
                this._volumes.Acquired -= this.volumes_Acquired;
                if (this._volumes.IsAcquired)
                {
                    this._volumes.Value.CollectionChanged -= this.volumes_CollectionChanged;
                }
            }

            // An empty temp path from the storage gives null. A file that cannot be created
            // becomes a CorruptedRemoteFile carrying the error message, so callers get an object
            // instead of an exception.
            this._tempVolume = new Common.Lazy<RemoteFile>(() =>
            {
                string path = null;

                this._storage.ExecuteMethod(storage => path = storage.TempVolumeName, Log.Error);

                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }

                var connectErr = string.Empty;
                RemoteFile tempVolume = null;
                try
                {
                    tempVolume = this._host.MakeRemoteFile(path, "", "");
                    tempVolume.UseMode = FSPermissions.ReadWrite;
                    return tempVolume;
                }
                catch (ConnectionFailedException e)
                {
                    connectErr = e.Message;
                    Log.Error((Exception)e, "MakeRemoteFile: fileName<{0}>", path);
                }
                catch (Exception e3)
                {
                    connectErr = e3.Message;
                    Log.Error(e3, "Error while create RemoteFile entity for <{0}>", path);
                }

                return new CorruptedRemoteFile(path, "", "", connectErr);
            });

            // Volumes come from the stored configuration. In failover mode, non-UNC paths become
            // unavailable placeholders without any connection attempt. Files whose creation fails
            // become CorruptedRemoteFile entries with the error text. ReadOnly 1 opens a file
            // read-only; any other value opens it read-write.
            if (remoteFiles == null)
            {
                this._volumes = new Common.Lazy<VolumesCollection>(() =>
                {
                    var configuration = this.getConfiguration();
                    Dictionary<RemoteFile, MMSTORAGE_CONFIGURATOR.VolumeSettings> result =
                        new Dictionary<RemoteFile, MMSTORAGE_CONFIGURATOR.VolumeSettings>();
                    if (configuration != null)
                    {
                        foreach (MMSTORAGE_CONFIGURATOR.VolumeSettings volumeSettings in
                            configuration.Storage.Volumes.Data)
                        {
                            RemoteFile remoteFile = null;
                            var connectErr = string.Empty;
                            try
                            {
                                if (!volumeSettings.FileName.StartsWith(@"\\") && this.IsFailoverMode)
                                {
                                    remoteFile = new CorruptedRemoteFile(volumeSettings.FileName, volumeSettings.UserName,
                                        volumeSettings.Password, "volume is not available");
                                }
                                else
                                {
                                    remoteFile = this._host.MakeRemoteFile(volumeSettings.FileName,
                                        volumeSettings.UserName,
                                        volumeSettings.Password);
                                    remoteFile.UseMode = volumeSettings.ReadOnly == 1 ? FSPermissions.Read : FSPermissions.ReadWrite;
                                }
                            }
                            catch (ConnectionFailedException e)
                            {
                                connectErr = e.Message;
                                Log.Error((Exception) e, "MakeRemoteFile: fileName<{0}>", volumeSettings.FileName);
                            }
                            catch (Exception e3)
                            {
                                connectErr = e3.Message;
                                Log.Error(e3, "Error while create RemoteFile entity for <{0}>",
                                    volumeSettings.FileName);
                            }

                            // Reached when either catch ran; the placeholder keeps the credentials
                            // and the error text from the failed attempt.
                            if (remoteFile == null)
                            {
                                remoteFile = new CorruptedRemoteFile(volumeSettings.FileName,
                                    volumeSettings.UserName,
                                    volumeSettings.Password, connectErr);
                            }

                            result.Add(remoteFile, volumeSettings);
                        }
                    }

                    Log.Debug("Created <{0}> remote files for archive<{1}>", result.Count(), this._accessPoint);

                    return new VolumesCollection(result, this);
                });
            }
            else
            {
                // Only entries flagged true become volumes. In failover mode their non-UNC paths
                // are replaced by unavailable placeholders. The pairs are enumerated only when the
                // collection is first read.
                this._volumes = new Common.Lazy<VolumesCollection>(() =>
                    {
                        List<RemoteFile> volumes = new List<RemoteFile>();

                        foreach (var remoteFile in remoteFiles)
                        {
                            if (remoteFile.Value)
                            {
                                if (!remoteFile.Key.Path.StartsWith(@"\\") && this.IsFailoverMode)
                                {
                                    volumes.Add(
                                        new CorruptedRemoteFile(remoteFile.Key.Path, "", "", "home file system of the archive is not available"));
                                    continue;
                                }
                                volumes.Add(remoteFile.Key);
                            }
                        }
                        return new VolumesCollection(volumes, this);
                    });
            }
            // The collection does not exist until first read, so its CollectionChanged handler is
            // attached from the Acquired event.
            this._volumes.Acquired += this.volumes_Acquired;
        }

        /// <summary>
        /// Also fixes _flushTimeout from the same configuration, so one parsed configuration serves
        /// both values. Gives 0 when there is no configuration.
        /// </summary>
        private ulong acquireDepthRestriction()
        {
            var config = getConfiguration();
            if (config == null)
            {
                Log.Debug("Can't get configrugation");
                return 0;
            }

            _flushTimeout = Common.Lazy<ulong>.Return(config.Storage.FlushTimeout);

            return config.Storage.DepthRestriction;
        }

        /// <summary>
        /// Mirror of acquireDepthRestriction: it fixes _depthRestriction while reading the flush
        /// timeout, and gives 0 without a configuration.
        /// </summary>
        private ulong acquireFlushTimeout()
        {
            var config = getConfiguration();
            if (config == null)
            {
                Log.Debug("Can't get configrugation");
                return 0;
            }

            _depthRestriction = Common.Lazy<ulong>.Return(config.Storage.DepthRestriction);

            return config.Storage.FlushTimeout;
        }

        /// <summary>
        /// Returns null when the packet lacks the Main mask bit, when its data is null or empty, or
        /// when deserialization throws InvalidOperationException. Other exceptions propagate to the
        /// lazy and are swallowed by getConfiguration.
        /// </summary>
        private MMSTORAGE_CONFIGURATOR.Configuration acquireConfig()
        {
            const int mainFlag = 1;

            if ((_configPacket.Value.Mask & mainFlag) != mainFlag)
            {
                Log.Error("Can't get main configuration for <{0}>", _accessPoint);
                return null;
            }

            byte[] configData = _configPacket.Value.Main.Data;

            if (configData == null || configData.Length == 0)
            {
                Log.Error("Main config part is empty. <{0}>", _accessPoint);
                return null;
            }

            using (MemoryStream stream = new MemoryStream(configData))
            {
                try
                {
                    return BoostConfig.Deserialize<MMSTORAGE_CONFIGURATOR.Configuration>(stream);
                }
                catch (InvalidOperationException e)
                {
                    Log.Error(e, "Can't deserialize configuration for <{0}>", _accessPoint);
                }
            }

            return null;
        }

        /// <summary>
        /// Parses the access-control list from the config packet's meta part; reading it fetches
        /// the packet if needed.
        /// </summary>
        private PermissionsHolder acquirePermissionHolder()
        {
            var holder = new PermissionsHolder(_accessPoint);
            holder.Load(_configPacket.Value.Meta.AccessControlList);
            return holder;
        }

        /// <summary>
        /// On a repository failure the error is logged and the packet created here is returned
        /// unchanged.
        /// </summary>
        private SConfigPacket acquireConfigPacket()
        {
            SConfigPacket packet = new SConfigPacket();

            _host.AdminHelper.ConfigRepository.ExecuteMethod(
                repo =>
                {
                    packet = repo.GetConfigPart(_objectName.ReplaceAccessPoint(string.Empty).ToCosName(), 15);
                },
                exception => Log.Error(exception, "Can't get config packet for <{0}>", _accessPoint));

            return packet;
        }

        /// <summary>
        /// Resets the load state and the missing-host list first, so each reload starts clean. A
        /// binding already present in the collection is disposed instead of added. A failing Load
        /// disposes the binding and marks the state false, so the getters reload next time. The
        /// replication check that follows runs for every created binding, including failed and
        /// duplicate ones.
        /// </summary>
        private ArchiveBindingCollection acquireBindings()
        {
            Log.Debug("Start acquire bindings for {0}", this._accessPoint);

            _lastBindingsLoadState = true;
            lock (_missingHostsGuard)
            {
                _missingHosts.Clear();
            }
            ArchiveBindingCollection bindings = new ArchiveBindingCollection();

            Dictionary<ThOfferType, IEnumerable<Offer>> offersByTypes = new Dictionary<ThOfferType, IEnumerable<Offer>>();
            IArchiveBindingFactoryImpl factory = createBindingFactory();
            IEnumerable<ThOfferType> offersType = ArchiveBinding.GetRegistredOfferTypes();

            foreach (ThOfferType offerType in offersType)
            {
                offersByTypes.Add(
                    offerType,
                    this._host.TradingHelper.GetApplicationOffersByPredicate(offerType, o => o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE, false) == this.Name && !string.IsNullOrEmpty(o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.BINDING_NAME, false))));
            }

            foreach (var keyValuePair in offersByTypes)
            {
                foreach (Offer offer in keyValuePair.Value)
                {
                    IArchiveBindingImpl binding = factory.CreateBindingImpl(keyValuePair.Key, offer);
                    try
                    {
                        if (!bindings.Exists(binding))
                        {
                            binding.Load();
                            bindings.Add(binding, false);
                        }
                        else
                        {
                            binding.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Can't load binding<{0}>", binding.Name);
                        binding.Dispose();

                        _lastBindingsLoadState = false;
                    }

                    ReplicationArchiveBinding replCnx = binding as ReplicationArchiveBinding;
                    if (replCnx != null)
                    {
                        // A source host that is neither this host nor in the domain list is
                        // recorded, so hostsCollectionChanged can reload when it appears.
                        string sourceHostName = ObjectName.Parse(replCnx.SourceArchiveName).ObjectParent;
                        if (sourceHostName != this.Host.Name && this.Host.Domain.Hosts.Lookup(sourceHostName) == null)
                        {
                            Log.Warn("{0} not found in Hosts! {1} bindings will be reloaded later.", sourceHostName, this._accessPoint);
                            lock (_missingHostsGuard)
                            {
                                _missingHosts.Add(sourceHostName);
                            }
                        }
                    }
                }
            }

            return bindings;
        }

        private IArchiveBindingFactoryImpl createBindingFactory()
        {
            return new ArchiveBindingFactory(this);
        }

        /// <summary>
        /// Paths are compared through isTheSamePath. If no server volume matches, volume stays null
        /// and ApplicationException is thrown.
        /// </summary>
        private garvito.ru.MMSS.Volume getVolume(string path)
        {
            garvito.ru.MMSS.Volume volume = null;
            _storage.ExecuteMethod(storage => volume = storage.GetVolumes().FirstOrDefault(vol => isTheSamePath(vol.FileName, path)));

            if (volume == null)
            {
                throw new ApplicationException(string.Format("Volume '{0}' not found", path));
            }

            return volume;
        }

        /// <summary>
        /// Swallows any exception raised while the lazy builds the configuration, including a
        /// failed packet fetch. It logs and returns null, so callers only need a null check.
        /// </summary>
        private MMSTORAGE_CONFIGURATOR.Configuration getConfiguration()
        {
            MMSTORAGE_CONFIGURATOR.Configuration config = null;
            try
            {
                config = _config.Value;
            }
            catch (Exception)
            {
            }

            if (config == null)
            {
                Log.Error("Storage configuration is null! {0}", Name);
            }

            return config;
        }

        /// <summary>
        /// Both paths are expanded to full form before a case-insensitive comparison, so
        /// D:\Arc\.\vol.bin and d:\arc\VOL.BIN match. Relative paths resolve against this process's
        /// current directory, and an empty or invalid path throws.
        /// </summary>
        private static bool isTheSamePath(string path1, string path2)
        {
            return
                string.Compare(
                    Path.GetFullPath(path1).ToUpperInvariant(),
                    Path.GetFullPath(path2).ToUpperInvariant(),
                    StringComparison.InvariantCultureIgnoreCase)
                == 0;
        }

        /// <summary>
        /// Sums the file sizes, skipping any file whose Size throws (logged). For example,
        /// 3221225472 plus 2684354560 bytes is 5.5 GiB, reported as 5.
        /// </summary>
        private int getVolumesSize(IEnumerable<RemoteFile> volumes)
        {
            long size = 0;
            foreach (var volume in volumes)
            {
                try
                {
                    size += volume.Size;
                }
                catch (Exception e)
                {
                    Log.Error(e, "Apply new dependence");
                }
            }

            return getSizeInGigabytes(size);
        }

        /// <summary>
        /// Floors before the cast, so partial gigabytes never count up.
        /// </summary>
        private static int getSizeInGigabytes(double size)
        {
            return (int)Math.Floor(size / GIGABYTE);
        }

        /// <summary>
        /// The main part is labeled text/xml in UTF-8; the bytes are stored as given.
        /// </summary>
        private SMainConfig makeMainConfig(byte[] xml)
        {
            return new SMainConfig("text/xml", "utf-8", xml);
        }

        private SMainConfig makeMainConfig(MMSTORAGE_CONFIGURATOR.Configuration configuration)
        {
            byte[] buffer;

            using (var stream = new MemoryStream())
            {
                configuration.Serialize(stream);
                buffer = stream.ToArray();
            }

            return makeMainConfig(buffer);
        }

        /// <summary>
        /// Updates the meta part read from the repository in place: licensed volume size, friendly
        /// name and access-control list. Reading these loads volumes and permissions if needed.
        /// </summary>
        private SMetaConfig makeMetaConfig(SMetaConfig metaConfig)
        {
            metaConfig.LicensedFeatures = new[]
            {
                new SLicensedFeature(LicensedFeatureType.VolumesSize.ToString(),
                    getVolumesSize(this._volumes.Value))
            };
            metaConfig.FriendlyName = new SFriendlyName(this._displayName, this._displayName);
            metaConfig.AccessControlList = this._permissions.Value.Dump();
            return metaConfig;
        }

        /// <summary>
        /// Returns at once when neither the archive nor any binding is modified. Under _lock it
        /// records the online configuration for a single-commit transaction, runs pending binding
        /// actions, and builds a complete configuration from the depth, flush, volumes and every
        /// binding's SaveTo. It copies the fields no binding produces from the online
        /// configuration, commits with retries, and finally clears the flag and raises events.
        /// </summary>
        private void saveCurrentConfig()
        {
            if (!this.IsModified)
            {
                return;
            }
            lock (this._lock)
            {
                Log.Debug("Start save archive configuration <{0}>", this.Name);

                var currentOnlineConfig = this.getConfiguration();
                prepareDefferedAppling(currentOnlineConfig);
                //обработать добавление / удаление объектов
                processAddOrRemoveAction();
                var offers = new List<SOffer>();
                var proxyOffers = getProxyOffers();

                // The archive's own MultimediaStorage offer comes first; binding offers are
                // appended after it.
                offers.Add(OfferBase.ConvertToOffer(new Offers.MultimediaStorage(this.DisplayName),
                    this._objectName.ReplaceAccessPoint(string.Empty)));

                MMSTORAGE_CONFIGURATOR.Configuration newConfig =
                    new MMSTORAGE_CONFIGURATOR.Configuration { Storage = { DepthRestriction = this.DepthRestriction, FlushTimeout = this.FlushTimeout } };
                this.applyVolumes(newConfig);

                // StorageType 1, which StorageType maps to FlashWriteless, keeps the online object
                // volumes and type. Otherwise the new configuration keeps its defaults.
                if (currentOnlineConfig != null && currentOnlineConfig.Storage.StorageType == 1)
                {
                    newConfig.Storage.ObjectVolumes = currentOnlineConfig.Storage.ObjectVolumes;
                    newConfig.Storage.StorageType = currentOnlineConfig.Storage.StorageType;
                }

                var bindings = this.GetAllBindingsBy<IArchiveBindingImpl>();
                foreach (IArchiveBindingImpl binding in bindings)
                {
                    // A modified binding that produces offers is marked Modify unless it already
                    // has a pending action, so a pending Add stays Add. One that produces no
                    // offers is marked Remove, overwriting any pending action.
                    var isModified = binding.IsModified;
                    var chOffers = binding.SaveTo(newConfig, this._cvt, proxyOffers);
                    offers.AddRange(chOffers);

                    if (isModified)
                    {
                        if (chOffers.Any())
                        {
                            if (!this._changedBindings.ContainsKey(binding))
                            {
                                this._changedBindings.Add(binding, ChangeAction.Modify);
                            }
                        }
                        else
                        {
                            this._changedBindings[binding] = ChangeAction.Remove;
                        }
                    }
                }

                // Output channel, free-space limit and per-context meta parameters are carried
                // over from the online configuration, matched by context name. Without an online
                // configuration, the defaults are used.
                if (currentOnlineConfig != null)
                {
                    newConfig.Storage.OutputEventChannel = currentOnlineConfig.Storage.OutputEventChannel;
                    newConfig.Storage.FreeSpaceLimit = currentOnlineConfig.Storage.FreeSpaceLimit;
                    foreach (MMSTORAGE_CONFIGURATOR.ContextSettings ctx in newConfig.Storage.Contexts.Data)
                    {
                        MMSTORAGE_CONFIGURATOR.ContextSettings currentCtx =
                            currentOnlineConfig.Storage.Contexts.Data.FirstOrDefault(ctx_ => ctx_.Name == ctx.Name);
                        if (currentCtx != null)
                        {
                            ctx.MetaParameters.Data = currentCtx.MetaParameters.Data;
                        }
                    }
                }
                else
                {
                    newConfig.Storage.OutputEventChannel = DEFAULT_OUTPUT_EVENT_CHANNEL;
                    newConfig.Storage.FreeSpaceLimit = DEFAULT_FREE_SPACE_LIMIT_PERCENT;
                }

                // A save reaching this point after Dispose skips the commit. Pending binding
                // actions have already run, and _isModified stays set.
                if (_isDisposing)
                {
                    return;
                }

                bool isComplete = false;
                // An XRetry from the repository leaves isComplete false, so the loop reads the
                // latest packet and applies the changes again. Any other error is logged and
                // thrown as StorageOperationException, which ends the loop.
                while (!isComplete)
                {
                    _host.AdminHelper.ConfigRepository.ExecuteMethod(
                           repo =>
                           {
                               // The packet is read again on each attempt, so the meta part is
                               // merged into the repository's current copy and goes in as a
                               // modified object.
                               var packet = repo.GetConfig(this._objectName.ReplaceAccessPoint(string.Empty).ToCosName());
                               packet.Meta = this.makeMetaConfig(packet.Meta);
                               packet.Main = this.makeMainConfig(newConfig);
                               packet.Offers = offers.ToArray();

                               var changeSet = new SChangeSet(new SConfigPacket[0], new[] { packet }, new SConfigPacket[0]);
                               repo.Commit(changeSet, "save archive changes");

                               isComplete = true;
                           },
                           exception =>
                           {
                               if (exception is ConfigRepository_package.XRetry)
                               {
                                   return;
                               }

                               Log.Error(exception, string.Empty);

                               throw new StorageOperationException(exception.Message, exception);
                           });
                }

                // Inside a single-commit transaction, the saved configuration and offers are kept
                // so StorageType reflects them before the commit.
                if (currentOnlineConfig != null)
                {
                    if (_onlineConfigInfo != null)
                    {
                        _onlineConfigInfo.NewConfiguration = newConfig;
                        _onlineConfigInfo.NewOffers = offers;
                    }
                }
                else
                {
                    Log.Warn("Can't get curent online config. Changes will be available after restart archive");
                }

                // Only the archive-level flag is cleared here.
                _isModified = false;

                Log.Debug("Finish save archive configuration <{0}>", this.Name);

                this.callEventsForActualConfigs();
            }
        }

        private void applyVolumes(MMSTORAGE_CONFIGURATOR.Configuration newConfig)
        {
            newConfig.Storage.Volumes.Data = _volumes.Value.Settings.ToArray();
        }

        /// <summary>
        /// Any add or remove in the volume collection makes the next save write the volumes.
        /// </summary>
        private void volumes_CollectionChanged(object sender, EventArgs eventArgs)
        {
            _isModified = true;
        }

        private void volumes_Acquired(object sender, EventArgs eventArgs)
        {
            _volumes.Value.CollectionChanged += volumes_CollectionChanged;
        }

        /// <summary>
        /// Modify entries are ignored here; they are handled in callEventsForActualConfigs.
        /// </summary>
        private void processAddOrRemoveAction()
        {
            processActions(_changedBindings, (bindingImpl, action) =>
            {
                switch (action)
                {
                    case ChangeAction.Add:
                        bindingImpl.AddAction();
                        break;
                    case ChangeAction.Remove:
                        bindingImpl.RemoveAction();
                        break;
                }
            });
        }

        /// <summary>
        /// Called with _lock held, so the snapshot and clear are consistent with other binding
        /// changes. Events then run on a thread pool thread: Add raises
        /// BindingAddedToConfiguration, Remove raises BindingRemovedFromConfiguration and then
        /// disposes the binding, and Modify calls the binding's own update notification.
        /// </summary>
        private void callEventsForActualConfigs()
        {
            var changes = _changedBindings.ToList();
            _changedBindings.Clear();
            ThreadPool.QueueUserWorkItem(
                state =>
                {
                    processActions(changes, (bindingImpl, action) =>
                    {
                        switch (action)
                        {
                            case ChangeAction.Add:
                                Log.Debug("Binding was added to configuration: bindingName<{0}>", bindingImpl.Name);
                                EventCallHelper.Call(BindingAddedToConfiguration, this, new ArchiveBindingEventArgs(bindingImpl));
                                break;
                            case ChangeAction.Remove:
                                Log.Debug("Binding was removed from configuration: bindingName<{0}>", bindingImpl.Name);
                                EventCallHelper.Call(BindingRemovedFromConfiguration, this, new ArchiveBindingEventArgs(bindingImpl));
                                bindingImpl.Dispose();
                                break;
                            case ChangeAction.Modify:
                                bindingImpl.CallBindingUpdated();
                                break;
                        }
                    });
                });
        }

        /// <summary>
        /// Only the first save inside a single-commit transaction records the old configuration;
        /// later saves in the same transaction reuse it. The commit handler removes itself after
        /// one notification and does nothing else.
        /// </summary>
        private void prepareDefferedAppling(MMSTORAGE_CONFIGURATOR.Configuration currentOnlineConfig)
        {
            if (_host.AdminHelper.Transaction.IsSingleCommitTransactionActivated && _onlineConfigInfo == null)
            {
                Log.Debug("Prepare deffered appling configuration");
                _onlineConfigInfo = new OnlineConfigInfo();
                _onlineConfigInfo.OldConfiguration = currentOnlineConfig;

                EventHandler commitFinished = null;
                commitFinished = (a, b) =>
                {
                    Log.Debug("Changes was successfull commited");
                    _host.AdminHelper.Transaction.SingleTransactionCommited -= commitFinished;
                };
                _host.AdminHelper.Transaction.SingleTransactionCommited += commitFinished;
            }
        }

        /// <summary>
        /// Keys that are not IArchiveBindingImpl are skipped. A failing action is logged, so the
        /// remaining bindings are still processed.
        /// </summary>
        private void processActions(IEnumerable<KeyValuePair<IArchiveBinding, ChangeAction>> changes, Action<IArchiveBindingImpl, ChangeAction> doAction)
        {
            foreach (var keyValuePair in changes)
            {
                IArchiveBindingImpl bindingImpl = keyValuePair.Key as IArchiveBindingImpl;
                if (bindingImpl != null)
                {
                    try
                    {
                        doAction(bindingImpl, keyValuePair.Value);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Binding Name<{0}> Type<{1}> Action<{2}", bindingImpl.Name, bindingImpl.GetType().Name, keyValuePair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The list is obtained from the admin transaction under this object's name and passed to
        /// each binding's SaveTo.
        /// </summary>
        private List<ServiceOffer> getProxyOffers()
        {
            return this._adminHelper
                .Transaction
                .TryAddCustomData(this._objectName.ToString(), new List<ServiceOffer>());
        }

        /// <summary>
        /// The cache is checked and filled under _lock, but the camera search runs outside it, so
        /// two threads may both search for the same binding name. Domain cameras are used when a
        /// domain exists; otherwise the host's own cameras are searched.
        /// </summary>
        private IEnumerable<IVideoComponent> getCamerasFromBinding(IArchiveBinding binding)
        {
            HashSet<IVideoComponent> cameras;
            lock (_lock)
            {
                if (_videoComponentsCache.TryGetValue(binding.Name, out cameras))
                {
                    return cameras;
                }
            }

            IEnumerable<ICamera> allCameras;
            if (Host.Domain != null)
            {
                allCameras = Host.Domain.Cameras;
            }
            else
            {
                allCameras = Host.Cameras;
            }

            cameras = new HashSet<IVideoComponent>(allCameras.Where(cam => binding.OriginAccessPoints.Contains(cam.Name)));

            lock (_lock)
            {
                Log.Debug("Add to cache <{0}> cameras for <{1}>", cameras.Count, binding.Name);
                _videoComponentsCache.Add(binding.Name, cameras);
            }

            return cameras;
        }

        /// <summary>
        /// Lookup is by binding name, so any binding with the same name loses its cached cameras
        /// too.
        /// </summary>
        private void removeCamerasFromCache(IArchiveBinding binding)
        {
            lock (_lock)
            {
                if (_videoComponentsCache.ContainsKey(binding.Name))
                {
                    _videoComponentsCache.Remove(binding.Name);
                }
            }
        }

        /// <summary>
        /// Re-raised with this archive as sender and the multiplexer's arguments unchanged.
        /// </summary>
        private void multiplexerEvents_DiscardedSamplesPercentageChanged(object sender, DiscardedSamplesEventArgs args)
        {
            EventCallHelper.Call(DiscardedSamplesPercentageChanged, this, args);
        }

        private void multiplexerEvents_VolumeHealthEvent(object sender, VolumeHealthEventArgs args)
        {
            EventCallHelper.Call(VolumeHealthChanged, this, args);
        }

        private TaskChain _recordStateChain = new TaskChain();
        /// <summary>
        /// The handler only queues the work on _recordStateChain; the state update and events
        /// happen when the chain runs it.
        /// </summary>
        private void multiplexerEvents_RecordStateEvent(object sender, ArchiveRecordStateEventArgs args)
        {
            this._recordStateChain.Add(() => doMultiplexerEvents_RecordStateEvent(sender, args));
        }

        /// <summary>
        /// Updates the state first, so each camera named like a storage binding sees the new state
        /// when its archive link is refreshed. RecordStateChanged is raised last. This path reads
        /// Host.Domain without a null check.
        /// </summary>
        private void doMultiplexerEvents_RecordStateEvent(object sender, ArchiveRecordStateEventArgs args)
        {
            this.CurrentRecordState = args.State;

            var bindings = this.GetAllBindingsBy<IStorageArchiveBinding>();
            var cameras = this.Host.Domain.Cameras.Where(cam => bindings.Any(bnd => bnd.Name == cam.Name));
            foreach (var camera in cameras)
            {
                ((IVideoComponentInternal)camera).UpdateLinkToArchives(this, ChangeAction.Modify);
            }

            EventCallHelper.Call(RecordStateChanged, this, args);
        }

        /// <summary>
        /// ConfigError resets the permissions lazy so the access-control list is read again;
        /// Started and Stopped drive IsActivated; other statuses are ignored.
        /// </summary>
        private void infraServerEvents_StateChanged(object sender, InfraItemStatusArgs s)
        {
            var status = s.ItemStatus;
            if (status.Status == EStatus.ConfigError)
            {
                _permissions.Reset();
            }
            else if (status.Status == EStatus.Started)
            {
                IsActivated = true;
            }
            else if (status.Status == EStatus.Stopped)
            {
                IsActivated = false;
            }
        }

        /// <summary>
        /// Takes the friendly name of the first MultimediaStorage offer for this access point, and
        /// gives an empty string when there is none. The placeholder "$access_point" is replaced by
        /// the name of the display color.
        /// </summary>
        private string getDisplayName()
        {
            var offers = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("MultimediaStorage"), Name);
            if (offers == null || !offers.Any())
            {
                return string.Empty;
            }

            var offer = offers.FirstOrDefault();
            string tileName = offer.GetFriendlyName();
            if (tileName == "$access_point")
            {
                tileName = this._displayColor.Name;
            }

            return tileName;
        }
    }
}
