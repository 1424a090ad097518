/*
 * Wraps one remote multimedia storage service, named by an access point string, for the business
 * layer: it resolves the Storage object through the admin helper, edits its volumes, contexts and
 * sources, and writes the result back to the config repository. Most edits end in
 * SaveCurrentConfig, which re-reads the storage's own configuration, derives offers, dependencies
 * and a licensed-space figure, and writes them with the meta config under the current revision.
 * BeginUpdate and EndUpdate bracket a batch: in between, saves are only recorded in _changed, and
 * EndUpdate performs at most one real save. CreateServiceAndRun builds the first configuration
 * from the creation volumes, registers it and starts the service. Workload and file-error events
 * from the host's receiver are re-raised with this archive as sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

using omg.org.CosNaming;
using garvito.ru.InfraServer;
using garvito.ru.MMSS;
using garvito.ru.Notification;

using garvito.ngp.Application;
using garvito.ngp.Common;
using garvito.ngp.Common.Config;

using garvito.ru.MMSS.Storage_package;


namespace garvito.ngp.BusinessLayer.Impl
{
    internal class Archive: IArchive
    {
        private ConfiguratorInterface.IAdminClientHelper _adminHelper;
        private Host _host;
        private IDomain _domain;
        private RelativeNamesConverter _cvt;
        private ObjectName _on;
        private VolumesCollection _volumes;
        /// <summary>
        /// Creation volumes paired with a flag that asks for the file's first 4096 bytes to be
        /// zeroed; read once by CreateServiceAndRun and then set to null.
        /// </summary>
        private IDictionary<RemoteFile, bool> _initialVolumes;
        private EventHandler<WorkloadEventArgs> _workloadEventHandler;
        private EventHandler<FileErrorArgs> _fileErrorHandler;
        private string _displayName;
        private Color _displayColor;
        /// <summary>
        /// _updateMode is set between BeginUpdate and EndUpdate, _changed records saves deferred
        /// during that time, and _persist decides whether EndUpdate writes them.
        /// </summary>
        private bool _updateMode = false;
        private bool _changed = false;
        private bool _persist = false;
        /// <summary>
        /// _lock guards the update flags and the channel and camera edits; _updateLock is taken
        /// with Monitor in BeginUpdate and kept until EndUpdate, so the same thread must end the
        /// batch or Monitor.Exit throws.
        /// </summary>
        private object _lock = new object();
        private object _updateLock = new object();
        private string _access_point;
        /// <summary>
        /// Built lazily by the Storage property.
        /// </summary>
        private Robust<Storage> _storage;

        /// <summary>
        /// The access point is parsed once into _on and the converter, and later repository lookups
        /// reuse them; the handler delegates are kept in fields after subscribing.
        /// </summary>
        public Archive(ArchiveCreationParams arcParams, ConfiguratorInterface.IAdminClientHelper adminHelper, Host host)
        {
            _displayColor = arcParams.Color;
            _displayName = arcParams.Name;
            _access_point = arcParams.AccessPoint;
            _on = ObjectName.Parse(_access_point);
            _cvt = new RelativeNamesConverter(_access_point);
            _adminHelper = adminHelper;
            _host = host;
            _domain = _host.Domain;
            // The volume collection is built from the creation volume files, with this archive
            // passed as its owner.
            _volumes = new VolumesCollection(arcParams.Volumes.Keys, this);
            _initialVolumes = arcParams.Volumes;

            _workloadEventHandler = new EventHandler<WorkloadEventArgs>(onWorkloadChanged);
            _host.EventReceiver.Subscribe<WorkloadEventArgs>("WorkloadStateChanged", _workloadEventHandler);

            _fileErrorHandler = new EventHandler<FileErrorArgs>(onFileError);
            _host.EventReceiver.Subscribe<FileErrorArgs>("FileErrorOccured", _fileErrorHandler);
        }

        /// <summary>
        /// Re-raises the host's workload event unchanged, but with the archive as sender.
        /// </summary>
        private void onWorkloadChanged(object sender, WorkloadEventArgs args)
        {
            if (WorkloadChanged != null)
            {
                WorkloadChanged(this, args);
            }
        }

        /// <summary>
        /// The incoming file-error arguments are dropped; subscribers get EventArgs.Empty.
        /// </summary>
        private void onFileError(object sender, FileErrorArgs args)
        { 
            if (OnFileError != null)
            {
                OnFileError(this, EventArgs.Empty);
            }
        }

        #region IArchive Members

        public IHost Host
        {
            get { return _host; }
        }

        public ICollection<RemoteFile> VolumeFiles
        {
            get { return _volumes; }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            // The new name is stored and DisplayNameChanged raised before anything is persisted,
            // so a failing repository write leaves the name changed in memory while the exception
            // is rethrown.
            set
            {
                try
                {
                    if (_displayName != value)
                    {
                        _displayName = value;
                        if (DisplayNameChanged != null)
                        {
                            DisplayNameChanged(this, new EventArgs());
                        }
                        lock (_lock)
                        {
                            // Inside a batch opened without persist, only the in-memory name
                            // changes and nothing is written.
                            if (_updateMode && !_persist)
                                return;

                            lock (_updateLock)
                            {
                                var configRepository = _host.ConfigManager.GetConfigRepository();
                                // The repository keys the configuration by the object name with
                                // its access point blanked out.
                                garvito.ru.InfraServer.Configuration _configuration =
                                configRepository.GetConfig(_on.ReplaceAccessPoint(string.Empty).ToCosName());
                                BlobIterator blob = null;
                                RevisionInfo rev = default(RevisionInfo);
                                // The document and its revision come back together; the meta
                                // config below is fetched for that same revision so the write-back
                                // in SaveCustomConfig passes a matching revision.
                                _configuration.GetConfigDocument(ref blob, ref rev);
                                MMSTORAGE_CONFIGURATOR.Configuration configuration;

                                using (Stream stream = garvito.ngp.Application.BlobIteratorClient.ToStream(blob))
                                {
                                    configuration = BoostConfig.Deserialize<MMSTORAGE_CONFIGURATOR.Configuration>(stream);
                                }
                                var metaConfig = _configuration.GetMetaConfigByRevision(rev);
                                metaConfig.name = new FriendlyName(_displayName, _displayName);
                                // изменить конфигурацию, залинкованную к хранилищу:
                                SaveCustomConfig(configuration, metaConfig, rev);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    throw;
                }
            }
        }

        public Color DisplayColor
        {
            get { return _displayColor; }
        }

        /// <summary>
        /// Start failures are logged and swallowed, so callers cannot tell whether the service
        /// started.
        /// </summary>
        internal void Run()
        {
            try
            {
                _adminHelper.StartObject(_on.ToCosName(), false);
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }
        }

        /// <summary>
        /// Lazily yields the cameras of the domain, or of the host when there is no domain, that
        /// have a binding to this archive.
        /// </summary>
        public IEnumerable<ICamera> Cameras
        {
            get
            {
                foreach (ICamera c in _domain == null ? _host.Cameras : _domain.Cameras)
                    if (c.GetArchiveBinding(this) != null)
                        yield return c;
            }
        }

        public bool IsSizeReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Compares two paths after full-path resolution, ignoring case; for example
        /// "C:\a\..\Vol.dat" and "c:\VOL.DAT" match. Relative paths resolve against this process's
        /// current directory, and invalid paths make GetFullPath throw.
        /// </summary>
        private bool IsTheSame(string path1, string path2)
        {
            return String.Compare(System.IO.Path.GetFullPath(path1).ToUpperInvariant(),
                System.IO.Path.GetFullPath(path2).ToUpperInvariant(), StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Sums the byte sizes of all volume files and converts to whole megabytes; when a file's
        /// size cannot be read, the storage's volume statistics are used as a fallback.
        /// </summary>
        public int SizeInMegabytes
        {
            get
            {
                decimal totalStorageSize = 0;
                Storage storage = null;

                try
                {
                    // If resolution fails, storage stays null, the fallback is skipped and
                    // unreadable files count as 0.
                    storage = (Storage)_adminHelper.ResolveObject(_access_point);
                }
                catch (Exception ex)
                {
                    Utils.Log("Can't connect storage '{0}': {1}", _access_point, ex.ToString());
                }

                foreach (RemoteFile file in _volumes)
                {
                    long fileSize = 0;

                    try
                    {
                        fileSize = file.Size;
                    }
                    catch (Exception ex)
                    {
                        // для создающихся томов не работает
                        Utils.Log("getSize(): error for file '{0}' - {1}", file.Path, ex.ToString());
                        // поэтому отдельно получаем размер из хранилища
                        if (storage != null)
                        {
                            try
                            {
                                foreach (Volume volume in storage.GetVolumes())
                                {
                                    if (IsTheSame(volume.FileName, file.Path))
                                    {
                                        Volume_package.VolumeStatistics statInfo;
                                        Volume_package.EVolumeState state = volume.GetState(out statInfo);
                                        // Only a volume that is blocked and not read-only gets an
                                        // estimate; any other state leaves its size at 0.
                                        if (state != Volume_package.EVolumeState.VOLUME_BLOCKED || statInfo.bReadOnly)
                                            break;
                                        // For example 4096-byte blocks times 262144 blocks give
                                        // 1073741824 bytes.
                                        fileSize = (long)(statInfo.blockSize * statInfo.blocksCount);
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex2)
                            {
                                Utils.Log("Storage file '{0}' size estimation error: {1}", file.Path, ex2.ToString());
                            }
                        }
                    }

                    totalStorageSize += fileSize;
                }

                // Decimal division, then truncation: 1073741824 bytes gives 1024, and 1.5 MiB
                // gives 1.
                return (int)(totalStorageSize / 1024 / 1024);
            }
        }

        /// <summary>
        /// A context belongs to a source when its name is the unqualified source id, a '~', and the
        /// context's 16-byte ID written as 32 hex digits with no dashes.
        /// </summary>
        private bool IsOneSourceStorageContext(StorageContext ctx, string sourceId)
        {
            return ctx.Name == _cvt.Unqualify(sourceId) + '~' + new Guid(ctx.ID).ToString("N");
        }

        private StorageContext FindContextForSource(Storage storage, string sourceId)
        {
            foreach (StorageContext context in storage.GetContexts())
            {
                if (IsOneSourceStorageContext(context, sourceId))
                    return context;
            }

            return null;
        }

        /// <summary>
        /// A new context gets the hash of the source id both as its ID bytes and in its name, so
        /// IsOneSourceStorageContext finds it on later lookups.
        /// </summary>
        private StorageContext FindContextForSourceOrCreate(Storage storage, string sourceId)
        {
            StorageContext context = FindContextForSource(storage, sourceId);
            if (context == null)
            {
                Guid hash = MMSTORAGE_CONFIGURATOR.ContextSettings.GetHash(sourceId);
                context = storage.CreateContext(_cvt.Unqualify(sourceId) + '~' + hash.ToString("N"), hash.ToByteArray());
            }

            return context;
        }

        /// <summary>
        /// установить StateControl::DefaultState
        /// </summary>
        /// <param name="src"></param>
        /// <param name="value"></param>
        private void SetDefault(garvito.ru.MMSS.StorageSource src, bool value)
        {
            // true maps to FORCED_ON and false to FORCED_OFF, at NORMAL priority, with an empty
            // first argument.
            src.SetState("", StateControl_package.EPriority.NORMAL,
                value ? StateControl_package.EDirective.FORCED_ON : StateControl_package.EDirective.FORCED_OFF);
        }

        /// <summary>
        /// Finds or creates the context for contextName, then looks for the source whose ID equals
        /// the hash of sourceName, updating its default state and name only where they differ, or
        /// creating it. A brand-new context has no sources, so that path always ends in
        /// CreateSource and marks changed; if nothing differs, no save happens.
        /// </summary>
        public void AttachChannel(string attach, string sourceName, string contextName, bool defaultState)
        {
            lock (_lock)
            {
                // The stored source name is the unqualified form of attach, so the comparison
                // below is against that form.
                attach = _cvt.Unqualify(attach);

                Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);
                StorageContext context = FindContextForSourceOrCreate(storage, contextName);
                bool found = false;
                bool changed = false;
                Guid sourceHash = MMSTORAGE_CONFIGURATOR.SourceSettings.GetHash(sourceName);
                foreach (garvito.ru.MMSS.StorageSource src in context.GetSources())
                {
                    if (sourceHash == new Guid(src.ID))
                    {
                        if (src.DefaultState != defaultState)
                        {
                            SetDefault(src, defaultState);
                            changed = true;
                        }
                        if (src.Name != attach)
                        {
                            src.Name = attach;
                            changed = true;
                        }
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    // Надо создать канал с указанным именем.
                    StorageSource newSource = context.CreateSource(attach, sourceHash.ToByteArray());
                    SetDefault(newSource, defaultState);
                    changed = true;
                }

                if (changed)
                {
                    // Сохраняем текущую конфигурацию.
                    SaveCurrentConfig(storage);
                }
            }
        }

        /// <summary>
        /// Removes the context found for the camera name, if any, and saves whether or not one was
        /// removed.
        /// </summary>
        public void RemoveCamera(string cameraName)
        {
            lock (_lock)
            {
                Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);
                StorageContext context = FindContextForSource(storage, cameraName);
                if (context != null)
                {
                    context.Remove();
                }

                SaveCurrentConfig(storage);
            }
        }

        /// <summary>
        /// Converts each offer with the storage's service name and unqualifies it, keeping order
        /// and count.
        /// </summary>
        private OfferInfo[] ConvertOffers(System.Collections.Generic.List<ConfiguratorInterface.OfferBase> off)
        {
            string pid = CorbaHelpers.GetServiceName(_access_point);
            OfferInfo[] ot = new OfferInfo[off.Count];

            for (int i = 0; i < ot.Length; ++i)
                ot[i] = ConfiguratorInterface.OfferBase.Unqualify(
                    ConfiguratorInterface.OfferBase.ConvertToOfferInfo(off[i], pid), _cvt);

            return ot;
        }

        /// <summary>
        /// Mutates and returns the given meta config: dependency strings become service names, and
        /// the licensed features are replaced by a single space entry counted in whole gigabytes of
        /// the volume files.
        /// </summary>
        private MetaConfig ApplyNewDeps(MetaConfig metaConfig, List<string> deps)
        {
            metaConfig.theDependencies = new NameComponent[deps.Count][];

            for (int i = 0; i < deps.Count; ++i)
                metaConfig.theDependencies[i] = CorbaHelpers.GetServiceName(CorbaHelpers.StringToCosName(deps[i]));

            long totalSize = 0;
            foreach (RemoteFile rf in _volumes)
            {
                try
                {
                    totalSize += rf.Size;
                }
                catch
                {
                }
            }

            metaConfig.licensedFeatures = new SLicensedFeature[] { new SLicensedFeature("MultimediaStorage_Space", 
                HowManyGigabytes(totalSize)) };
            
            return metaConfig;
        }

        /// <summary>
        /// Floors to whole gibibytes: 2.5 GiB gives 2, and anything under 1 GiB gives 0.
        /// </summary>
        private static int HowManyGigabytes(double bytes)
        {
            return (int) Math.Floor(bytes / 1024.0 / 1024.0 / 1024.0);
        }

        /// <summary>
        /// Taking _updateLock here blocks other threads' real saves until EndUpdate.
        /// </summary>
        public void BeginUpdate(bool persist)
        {
            lock (_lock)
            {
                Monitor.Enter(_updateLock);
                _updateMode = true;
                _persist = persist;
            }
        }

        /// <summary>
        /// Throws if no batch is open; the mode is cleared before saving so SaveCurrentConfig
        /// writes instead of deferring again.
        /// </summary>
        public void EndUpdate()
        {
            Storage storage;
            lock (_lock)
            {
                if (!_updateMode)
                    throw new ApplicationException();

                _updateMode = false;

                try
                {
                    // Changes made in a batch opened without persist are dropped, because _changed
                    // is reset below either way.
                    if (_changed && _persist)
                    {
                        storage = (Storage)_adminHelper.ResolveObject(_access_point);
                        SaveCurrentConfig(storage);
                    }
                }
                finally
                {
                    _changed = false;
                    Monitor.Exit(_updateLock);
                }
            }
        }

        /// <summary>
        /// The config repository receives the storage's configuration bytes exactly as read; the
        /// deserialized copy only feeds FillOffers for offers and dependencies.
        /// </summary>
        private void SaveCurrentConfig(Storage storage)
        {
            if (_updateMode)
            {
                _changed = true;
                return;
            }

            lock (_updateLock)
            {
                byte[] configDoc = storage.GetConfiguration(); 

                MMSTORAGE_CONFIGURATOR.Configuration configuration;
                using (MemoryStream stream = new MemoryStream(configDoc))
                {
                    configuration = BoostConfig.Deserialize<MMSTORAGE_CONFIGURATOR.Configuration>(stream);
                }
                List<string> dependencies = new List<string>();
                List<ConfiguratorInterface.OfferBase> offers = new List<ConfiguratorInterface.OfferBase>();
                configuration.FillOffers(offers, dependencies, CorbaHelpers.GetServiceName(_access_point), _adminHelper);

                var configRepository = _host.ConfigManager.GetConfigRepository();
                garvito.ru.InfraServer.Configuration cfg =
                    configRepository.GetConfig(_on.ReplaceAccessPoint("").ToCosName());

                RevisionInfo rev;
                // The revision from GetMetaConfig is passed by ref to PutConfigDocument, tying the
                // write to the meta config just read.
                MetaConfig mc = ApplyNewDeps(cfg.GetMetaConfig(out rev), dependencies);
                BlobIterator iter = MakeConfigBlob(configDoc);
                try
                {
                    cfg.PutConfigDocument(iter, mc, ConvertOffers(offers), ref rev);
                }
                finally
                {
                    // The blob is destroyed whether or not the write succeeds.
                    iter.Destroy();
                }
            }
        }

        private BlobIterator MakeConfigBlob(byte[] xml)
        {
            // Wraps the bytes as a UTF-8 XML blob in the admin helper's config container.
            return new BlobIteratorImpl(_adminHelper.ConfigContainer, xml, "text/xml", "utf-8");
        }

        /// <summary>
        /// Serializes the configuration into memory and wraps the bytes the same way.
        /// </summary>
        private BlobIterator MakeConfigBlob(MMSTORAGE_CONFIGURATOR.Configuration configuration)
        {
            byte[] doc;
            using (MemoryStream stream = new MemoryStream())
            {
                configuration.Serialize(stream);
                doc = stream.ToArray();
            }
            return MakeConfigBlob(doc);
        }

        /// <summary>
        /// Writes a caller-supplied configuration, meta config and revision instead of the
        /// storage's current one; its single caller, the DisplayName setter, holds _updateLock
        /// around it.
        /// </summary>
        private void SaveCustomConfig(MMSTORAGE_CONFIGURATOR.Configuration configuration, MetaConfig metaConfig, RevisionInfo rev)
        {
            List<string> dependencies = new List<string>();
            List<ConfiguratorInterface.OfferBase> offers = new List<ConfiguratorInterface.OfferBase>();
            configuration.FillOffers(offers, dependencies, CorbaHelpers.GetServiceName(_access_point), _adminHelper);

            var configRepository = _host.ConfigManager.GetConfigRepository();
            garvito.ru.InfraServer.Configuration cfg =
                configRepository.GetConfig(_on.ReplaceAccessPoint(string.Empty).ToCosName());

            MetaConfig mc = ApplyNewDeps(metaConfig, dependencies);
            BlobIterator iter = MakeConfigBlob(configuration);
            try
            {
                cfg.PutConfigDocument(iter, mc, ConvertOffers(offers), ref rev);
            }
            finally
            {
                iter.Destroy();
            }
        }

        public string Name
        {
            get { return _access_point; }
        }
        
        /// <summary>
        /// Re-parses the access point on every read.
        /// </summary>
        public string PeerId
        {
            get
            {
                return ObjectName.Parse(_access_point).AccessPointId;
            }
        }
        
        /// <summary>
        /// The wrapper is built on first use around a factory that finds the storage as an external
        /// object under the access point.
        /// </summary>
        internal Robust<Storage> Storage
        {
            get 
            {
                if (_storage == null)
                {
                    _storage = new Robust<Storage>(() => (Storage)_adminHelper.RootContainer.FindExternalObject(_access_point));
                }
                
                return _storage; 
            }
        }

        #endregion

        /// <summary>
        /// Returns 4 for any size.
        /// </summary>
        private short CalculateMinBlockSize(long size)
        {
            return 4;
        }

        /// <summary>
        /// Builds the initial storage configuration from the creation volumes, registers it in the
        /// repository with a fresh meta config, then starts the service.
        /// </summary>
        internal void CreateServiceAndRun()
        {
            MMSTORAGE_CONFIGURATOR.Configuration configuration = new MMSTORAGE_CONFIGURATOR.Configuration();

            configuration.Storage.FreeSpaceLimit = 10;
            configuration.Storage.OutputEventChannel = "EventChannel.1/EventConsumer";

            List<MMSTORAGE_CONFIGURATOR.VolumeSettings> volumes = new List<MMSTORAGE_CONFIGURATOR.VolumeSettings>();
            if (_initialVolumes != null)
            {
                foreach (KeyValuePair<RemoteFile, bool> pair in _initialVolumes)
                {
                    long size = pair.Key.Size;
                    // Files under 1 MiB get no volume entry; a 512 KiB file is skipped.
                    if (size >= 1024 * 1024)
                    {
                        MMSTORAGE_CONFIGURATOR.VolumeSettings volume = new MMSTORAGE_CONFIGURATOR.VolumeSettings();
                        volumes.Add(volume);
                        volume.AutoMount = 1;
                        volume.ReadOnly = 0;
                        volume.FileName = pair.Key.Path;
                        if (pair.Value)
                        {
                            try
                            {
                                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms))
                                {
                                    // 1024 zero uints of 4 bytes each give exactly the 4096 bytes
                                    // written at offset 0; a failed write is ignored and the
                                    // volume is still configured.
                                    for (int i = 0; i < 1024; i++)
                                        bw.Write(0u);
                                    pair.Key[0, 4096] = ms.ToArray();
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            // Cleared so a second call finds no creation volumes.
            _initialVolumes = null;
            configuration.Storage.Volumes.Data = volumes.ToArray();

            NameComponent[] objectName = _on.ToCosName();
            string localName = CorbaHelpers.GetLocalName(objectName);
            // The meta config name includes the host's current archive count, so with two archives
            // it is APP_HOST.NVR_ARCHIVE_2.
            string name = string.Format("APP_HOST.NVR_ARCHIVE_{0}", _host.Archives.Count);
            MetaConfig metaConfig = new MetaConfig(
                new NameComponent[0][], StartupType.AUTOMATIC, name, 0, new LogStreamInfo[0], 
                new FriendlyName(DisplayName, DisplayName), new SLicensedFeature[] { });
            List<string> dependencies = new List<string>();
            List<ConfiguratorInterface.OfferBase> offers = new List<ConfiguratorInterface.OfferBase>();
            configuration.FillOffers(offers, dependencies, CorbaHelpers.GetServiceName(_access_point), _adminHelper);

            metaConfig = ApplyNewDeps(metaConfig, dependencies);
            var configRepository = _host.ConfigManager.GetConfigRepository();
            BlobIterator iter = MakeConfigBlob(configuration);
            try
            {
                Utils.Log("Before create config {0}", _on.ToString());
                configRepository.CreateConfig(CorbaHelpers.GetServiceName(objectName),
                    iter, metaConfig, ConvertOffers(offers));
                Utils.Log("Before start {0}", _on.ToString());
                _adminHelper.StartObject(objectName, false);
                Utils.Log("After start {0}", _on.ToString());
            }
            finally
            {
                iter.Destroy();
            }
        }

        /// <summary>
        /// Deletes the service under the access-point-blanked name and clears the stored handler
        /// delegates.
        /// </summary>
        internal void DeleteService()
        {
            ObjectName name = _on.ReplaceAccessPoint(string.Empty);
            _adminHelper.DeleteObject(name.ToCosName());
            _workloadEventHandler = null;
            _fileErrorHandler = null;
        }

        /// <summary>
        /// Does nothing if the storage already has a volume with the same full path; otherwise
        /// opens it, mounts it and saves.
        /// </summary>
        internal void AddVolume(RemoteFile item)
        {
            Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);

            string itemPath = item.Path;

            // если такое уже есть - выходим.
            foreach (Volume openedVolume in storage.GetVolumes())
            {
                if (IsTheSame(openedVolume.FileName, itemPath))
                {
                    return;
                }
            }

            // если такого нету - надо создать.
            Volume newVolume = storage.OpenVolume(itemPath, false);
            newVolume.Mount();

            SaveCurrentConfig(storage);
        }

        /// <summary>
        /// закрыть все тома
        /// </summary>
        internal void RemoveAllVolumes()
        {
            Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);

            foreach (Volume openedVolume in storage.GetVolumes())
            {
                openedVolume.Close();
            }

            SaveCurrentConfig(storage);
        }

        /// <summary>
        /// Closes and saves for the first matching volume only; an unknown path is silently
        /// ignored, whereas CloseVolume throws.
        /// </summary>
        internal void RemoveVolume(RemoteFile item)
        {
            Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);

            string itemPath = item.Path;

            // проверяем, есть ли такой том, и он открыт?
            foreach (Volume openedVolume in storage.GetVolumes())
            {
                if (IsTheSame(openedVolume.FileName, itemPath))
                {
                    openedVolume.Close();
                    SaveCurrentConfig(storage);
                    break;
                }
            }
        }

        public void AddCamera(ICamera camera)
        {
            ((Camera)camera).AddArchive(this, true);
            if (CameraAttached != null)
            {
                CameraAttached(this, new CameraStoreEventArgs(camera));
            }
        }

        public void RemoveCamera(ICamera camera)
        {
            ((Camera)camera).RemoveArchive(this, true);
            if (CameraDetached != null)
            {
                CameraDetached(this, new CameraStoreEventArgs(camera));
            }
        }

        #region IArchive Members

        /// <summary>
        /// Formats and mounts the matching volume without saving the configuration, and throws when
        /// the storage reports it as not found or has no volume with that path.
        /// </summary>
        public void FormatVolume(RemoteFile volume)
        {
            Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);

            string itemPath = volume.Path;

            // проверяем, есть ли такой том?
            foreach (Volume openedVolume in storage.GetVolumes())
            {
                if (IsTheSame(openedVolume.FileName, itemPath))
                {
                    Volume_package.VolumeStatistics statInfo;
                    Volume_package.EVolumeState state = openedVolume.GetState(out statInfo);
                    if (state == Volume_package.EVolumeState.VOLUME_NOT_FOUND)
                        throw new ApplicationException(string.Format("Volume file '{0}' was not opened by the storage", itemPath));
                    // пытаемся отформатировать
                    short minBlockSize = CalculateMinBlockSize(statInfo.blockSize * (statInfo.blocksCount == 0 ? 1 : statInfo.blocksCount));
                    openedVolume.Format(minBlockSize, false);
                    openedVolume.Mount();
                    return;
                }
            }

            throw new ApplicationException(string.Format("Volume '{0}' not found", itemPath));
        }

        /// <summary>
        /// Reopens the matching volume with no configuration save; throws when the path is unknown.
        /// </summary>
        public void ReopenVolume(RemoteFile volume)
        {
            Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);

            string itemPath = volume.Path;

            // проверяем, есть ли такой том?
            foreach (Volume openedVolume in storage.GetVolumes())
            {
                if (IsTheSame(openedVolume.FileName, itemPath))
                {
                    openedVolume.Reopen();
                    return;
                }
            }

            throw new ApplicationException(string.Format("Volume '{0}' not found", itemPath));
        }

        /// <summary>
        /// Closes the matching volume with no configuration save, unlike RemoveVolume; throws when
        /// the path is unknown.
        /// </summary>
        public void CloseVolume(RemoteFile volume)
        {
            Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);

            string itemPath = volume.Path;

            // проверяем, есть ли такой том?
            foreach (Volume openedVolume in storage.GetVolumes())
            {
                if (IsTheSame(openedVolume.FileName, itemPath))
                {
                    openedVolume.Close();
                    return;
                }
            }

            throw new ApplicationException(string.Format("Volume '{0}' not found", itemPath));
        }

        public WorkloadState GetWorkloadState()
        {
            Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);

            // Any workload value not listed maps to Good.
            switch (storage.GetWorkloadState())
            {
                case Storage_package.WorkloadState.MMSS_WORKLOAD_STATE_GOOD:
                    return WorkloadState.Good;
                case Storage_package.WorkloadState.MMSS_WORKLOAD_STATE_LOW:
                    return WorkloadState.Low;
                case Storage_package.WorkloadState.MMSS_WORKLOAD_STATE_ERROR:
                    return WorkloadState.Error;
            }

            return WorkloadState.Good;
        }

        #endregion

        #region IArchive Members

        public event EventHandler<System.EventArgs> DisplayNameChanged;

        public event EventHandler<CameraStoreEventArgs> CameraAttached;

        public event EventHandler<CameraStoreEventArgs> CameraDetached;

        public event EventHandler<WorkloadEventArgs> WorkloadChanged;

        public event EventHandler<System.EventArgs> OnFileError;

        #endregion

        #region IArchive Members

        /// <summary>
        /// Sets status from the state of the matching volume; the loop does not stop, so with
        /// several matches the last one decides. With no match, or a state not listed below, status
        /// stays NotSpecified, and space stays 0.
        /// </summary>
        public void QueryVolumeStatus(RemoteFile volume, out VolumeStatus status, out double space)
        {
            space = 0;
            status = VolumeStatus.NotSpecified;

            Storage storage = (Storage)_adminHelper.ResolveObject(_access_point);

            string itemPath = volume.Path;

            // проверяем, есть ли такой том?
            foreach (Volume openedVolume in storage.GetVolumes())
            {
                if (IsTheSame(openedVolume.FileName, itemPath))
                {
                    Volume_package.VolumeStatistics statInfo;
                    Volume_package.EVolumeState state = openedVolume.GetState(out statInfo);
                    switch (state)
                    {
                        // состояние тома не определено – т.е. прямое обращение к VolumeStatistics на чтение выбросит исключение
                        case Volume_package.EVolumeState.VOLUME_INVALIDSTATE:
                        case Volume_package.EVolumeState.VOLUME_NOT_FOUND:
                            status = VolumeStatus.NotFound;
                            break;
                        // том готов к использованию - атрибуты монтирован, открыт и не заблокирован (возможно еще бинд с хранилищем)
                        case Volume_package.EVolumeState.VOLUME_ATTACHED:
                            status = VolumeStatus.Attached;
                            break;
                        // том открыт на запись
                        case Volume_package.EVolumeState.VOLUME_BLOCKED:
                            status = VolumeStatus.Blocked;
                            break;
                        // том открыт на чтение
                        case Volume_package.EVolumeState.VOLUME_OPENED:
                            status = VolumeStatus.Opened;
                            break;
                        // том закрыт - это означает, что с ним можно выполнить операции:

                        // Open, Attach и Format
                        case Volume_package.EVolumeState.VOLUME_NOT_OPENED:
                            status = VolumeStatus.NotOpened;
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
