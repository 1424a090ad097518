/*
 * Represents one video channel of an IP device as a camera component, and builds the camera's view
 * of linked equipment, detectors and streams from the device configuration. The public archive,
 * analytics and export members mostly pass through to the nested CameraImpl, while the camera
 * resolves its video channels, caches them in _streams and re-resolves them when the device
 * configuration changes. Linked equipment comes from an "Association" trading offer keyed by the
 * camera's Name; the listed object ids are looked up in the raw equipment of their devices and
 * added to or pruned from the equipment holder. Detector, archive, unit and device events are
 * subscribed in the constructor and in bindComponents, and are released in OnDisposing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Castle.Core.Internal;
using omg.org.CosTrading;
using ConfiguratorInterface;
using garvito.ngp.mmss.Monitor;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer;

namespace garvito.ngp.BusinessLayer.Impl {
    /// <summary>
    /// The base class receives a lazy VideoChannelUnit, so Unit.Value can resolve to null when the
    /// channel is missing, and many members below test for that.
    /// </summary>
    internal class Camera : EquipmentEventComponent<VideoChannelUnit>, ICamera, IVideoComponentInternal {
        /// <summary>
        /// Factory that CameraImpl calls to build the equipment holder; the constructor passes the
        /// camera's own bindComponents method.
        /// </summary>
        internal delegate IEquipmentHolder BindComponents();
        /// <summary>
        /// Device that owns this channel; its Unit, EquipmentRaw and IsIpServer flag drive most of
        /// the logic below.
        /// </summary>
        private readonly IpDevice _ipDevice;
        /// <summary>
        /// Nested helper that holds archives, detectors, VMDA sources and channel lookups; most
        /// public members delegate to it.
        /// </summary>
        private readonly CameraImpl _cameraImpl;
        /// <summary>
        /// Re-raised from CameraImpl.DetectorsAcquired with this camera as the sender.
        /// </summary>
        internal event EventHandler DetectorsAcquired;
        /// <summary>
        /// Returns the text after the first ':' up to the next ':', so "X:3:Y" gives "3". With no
        /// ':' it logs an error and returns an empty string rather than throwing, so construction
        /// still goes on.
        /// </summary>
        private static string getVideoChannelIdFromAccessPoint(string accessPoint) {
            string channelId;
            // Split keeps empty pieces, so "X:" gives two pieces and an empty channel id without
            // logging an error.
            var splits = accessPoint.Split(':');
            if (splits.Length > 1) {
                channelId = splits[1];
            } else {
                channelId = string.Empty;
                Log.Error("Invalid video access point: {0}", accessPoint);
            }
            return channelId;
        }

        /// <summary>
        /// Wires every subscription that OnDisposing later removes; the two unit subscriptions and
        /// the multiplexer subscription must stay in step with that method.
        /// </summary>
        public Camera(IpDevice ipDevice, Host host, string accessPoint, string friendlyName)
            : base(ipDevice, accessPoint, getVideoChannelIdFromAccessPoint(accessPoint), friendlyName,
            new garvito.ngp.Common.Lazy<VideoChannelUnit>(() =>
                {
                    // A missing channel is turned into an exception so that both "not found" and
                    // lookup failures end in the same logged null result.
                    try {
                        // Looks up the channel unit in the device unit's VideoChannels by the id
                        // that Utils.AccessPointToChannelId derives from the access point.
                        return ipDevice.Unit.Value.VideoChannels.Find(Utils.AccessPointToChannelId(accessPoint)) ??
                               throw new NullReferenceException();
                    } catch(Exception e) {
                        Log.Error(e, "Get VideoChannelUnit.");
                        return null;
                    }
                }))
        {
            _ipDevice = ipDevice;
            // Every device configuration change makes the camera reset its unit and re-resolve
            // channels, components, archive and VMDA sources.
            _ipDevice.ConfigurationChanged += onDeviceConfigurationChanged;

            // The camera's bindComponents method is handed over as a delegate so CameraImpl can
            // build the equipment holder on demand.
            _cameraImpl = new CameraImpl(this, bindComponents);
            _cameraImpl.DetectorsAcquired += onDetectorsAcquired;
            _cameraImpl.ArchivesCollectionChanged += onArchivesCollectionChanged;
            _cameraImpl.ArchiveStateChanged += archiveStateChanged;
            // Both detector unit types report through detectorStatusChanged, which adds matching
            // detectors and VMDA sources as they are created or activated.
            host.SubscribeServicesByType<AVDetectorUnit>(detectorStatusChanged);
            host.SubscribeServicesByType<AppDataDetectorUnit>(detectorStatusChanged);

            // The handler is attached before IsAcquired is checked, so a device unit that is
            // already available is handled straight away and one acquired later still raises the
            // event.
            _ipDevice.Unit.Acquired += ipDeviceUnitAcquired;
            if(_ipDevice.Unit.IsAcquired) {
                ipDeviceUnitAcquired();
            }
            // Same pattern for the channel unit: unitAcquired subscribes to PropertyChanged and
            // caches ShortName.
            Unit.Acquired += unitAcquired;
            if(Unit.IsAcquired) {
                unitAcquired();
            }

            // Detector events published under the camera's Name are re-raised as DetectorEvent;
            // microphones get their own subscriptions in bindComponents.
            _videoDetectorEventsSubsc = host.MultiplexerEvents.Subscribe<DetectorEventArgs>(Name, (sender, args) => {
                // Copying the delegate into a local keeps the null check and the call on the same
                // handler list.
                var handler = DetectorEvent;
                if(handler != null) {
                    handler(sender, args);
                }
            });
        }

        public IEquipmentHolder Equipment {
            get {
                return _cameraImpl.Equipment;
            }
        }

        public IGrabberChannel DefaultVideoChannel {
            get {
                // Served from the _streams cache; the first read resolves the channel through
                // investigateVideoChannel.
                return getChannel(EStream.HQ);
            }
        }

        public IGrabberChannel HighQualityVideoChannel {
            get {
                // The high-quality channel is the same object as the default channel.
                return DefaultVideoChannel;
            }
        }

        public IGrabberChannel LowQualityVideoChannel {
            get {
                // Falls back to the default channel when no separate low-quality channel exists
                // (see CameraImpl.LowQualityVideoChannel).
                return getChannel(EStream.LQ);
            }
        }

        public IGrabberChannel HighQualityAuxillaryRawVideoChannel {
            get {
                // Unlike the two main streams, the auxiliary raw channels are not cached and can
                // be null.
                return _cameraImpl.HighQualityAuxillaryRawVideoChannel;
            }
        }

        public IGrabberChannel LowQualityAuxillaryRawVideoChannel {
            get {
                return _cameraImpl.LowQualityAuxillaryRawVideoChannel;
            }
        }
        
        public IZone Zone {
            get {
                return _cameraImpl.Zone;
            }
        }

        public IEnumerable<IArchive> Archives {
            get {
                return _cameraImpl.Archives;
            }
        }

        public event EventHandler<ArchiveBindingChangedEventArgs> ArchivesCollectionChanged;

        public ITypedServiceProvider<IVmdaSource> VmdaSources {
            get {
                return _cameraImpl.VmdaSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> VolumeSources {
            get {
                return _cameraImpl.VolumeSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> HumanBoneSources {
            get {
                return _cameraImpl.HumanBoneSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> MaskSources {
            get {
                return _cameraImpl.MaskSources;
            }
        }

        public ITypedServiceProvider<IVmdaSource> TemperatureMatrixSources {
            get {
                return _cameraImpl.TemperatureMatrixSources;
            }
        }
        public ITypedServiceProvider<IVmdaSource> DepthMaskSources
        {
            get {
                return _cameraImpl.DepthMaskSources;
            }
        }
        public ITypedServiceProvider<IDetector2> Detectors {
            get {
                return _cameraImpl.Detectors;
            }
        }

        public IArchive DefaultArchive {
            get {
                return _cameraImpl.DefaultArchive;
            }
            set {
                _cameraImpl.DefaultArchive = value;
            }
        }

        /// <summary>
        /// The microphone argument is ignored; this overload forwards to the three-argument
        /// version.
        /// </summary>
        public IExportController CreateExportController(
            IArchiveDataSource archive, IMonitorContainer monitor, IMicrophone microphone, IDictionary<string, object> exportTunes) {
            return CreateExportController(archive, monitor, exportTunes);
        }

        public IExportController CreateExportController(
            IArchiveDataSource archive, IMonitorContainer monitor, IDictionary<string, object> exportTunes) {
            return _cameraImpl.CreateExportController(archive, monitor, exportTunes);
        }

        public IExportController CreateExportController(
            IEnumerable<IArchiveDataSource> archives, IMonitorContainer monitor, IDictionary<string, object> exportTunes) {
            return _cameraImpl.CreateExportController(archives, monitor, exportTunes);
        }

        public ArchiveState CurrentArchiveState {
            get {
                return _cameraImpl.CurrentArchiveState;
            }
        }

        public event EventHandler<ArchiveStateEventArgs> ArchiveStateChanged;


        public ITimeCompressorController CreateTimeCompressor(
            IMonitorContainer monitor, DateTime startingPoint, DateTime stopTime, uint maxObjects,
            IArchiveDataSource archive, IVmdaSource vmdaSource, TrackId[] trackIds) {
            return _cameraImpl.CreateTimeCompressor(monitor, startingPoint, stopTime, maxObjects, archive, vmdaSource, trackIds);
        }

        public IVmdaTrackHistoryReader CreateVmdaTrackHistoryReader(IMonitorContainer monitor, IArchiveDataSource archive, IVmdaSource vmdaSource) {
            return _cameraImpl.CreateVmdaTrackHistoryReader(monitor, archive, vmdaSource);
        }

        public IVmdaTrackHistoryReader CreateVmdaTrackHistoryReader(IMonitorContainer monitor, IEnumerable<IArchiveDataSource> archives, IVmdaSource vmdaSource) {
            return _cameraImpl.CreateVmdaTrackHistoryReader(monitor, archives, vmdaSource);
        }

        public bool IsMultiStreamAvailable {
            get {
                // Throws rather than returning false if the lazy unit cannot be resolved, since
                // Unit.Value is used without a null check.
                return Unit.Value.IsMultyStreamAvailable;
            }
        }

        public void UpdateLinkToArchives(IArchive archive, ChangeAction changeAction) {
            _cameraImpl.UpdateLinkToArchives(archive, changeAction);
        }

        public IIpDevice IpDevice {
            get {
                return _ipDevice;
            }
        }

        [Obsolete("should get telemetry from Equipment collection")]
        public ITelemetry Telemetry {
            get {
                if (Equipment != null) {
                    foreach (var telemetry in Equipment.PTZs) {
                        return telemetry;
                    }
                }
                return null;
            }
        }

        public event EventHandler<VideoChannelEventArgs> LowQualityVideoChannelChanged;

        #region MWC-2013

        public ISettings RegistrationStreamingSettings {
            get {
                // Each streaming-settings property returns null while the channel unit is
                // unavailable.
                return Unit.Value == null ? null : Unit.Value.RegistrationStreamingExpanded;
            }
        }

        public ISettings RepresentaionStreamingSettings {
            get {
                return Unit.Value == null ? null : Unit.Value.RepresentationStreamingExpanded;
            }
        }

        public ISettings HighQualityAuxillaryRawStreamingSettings {
            get {
                return Unit.Value == null ? null : Unit.Value.HighResAuxRawStreamingExpanded;
            }
        }

        public ISettings LowQualityAuxillaryRawStreamingSettings {
            get {
                return Unit.Value == null ? null : Unit.Value.LowResAuxRawStreamingExpanded;
            }
        }

        /// <summary>
        /// Resolutions supported by the registration streaming. An empty dictionary, new on each
        /// call, is returned when the unit, the streaming name or the streaming itself is missing.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, System.Drawing.Size> GetArchiveStreamResolutions()
        {
            if (Unit.Value != null && Unit.Value.RegistrationStreamingName != null)
            {
                VideoStreaming registrationStreaming = Unit.Value.GetVideoStreaming(Unit.Value.RegistrationStreamingName);
                if (registrationStreaming != null)
                {
                    return registrationStreaming.SupportedResolutionList;
                }
            }
            return new Dictionary<string, System.Drawing.Size>();
        }

        /// <summary>
        /// Same lookup as GetArchiveStreamResolutions, but for the representation streaming.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, System.Drawing.Size> GetLiveStreamingResolutions()
        {
            if (Unit.Value != null && Unit.Value.RepresentationStreamingName != null)
            {
                VideoStreaming representationStreaming = Unit.Value.GetVideoStreaming(Unit.Value.RepresentationStreamingName);
                if (representationStreaming != null)
                {
                    return representationStreaming.SupportedResolutionList;
                }
            }
            return new Dictionary<string, System.Drawing.Size>();
        }

        /// <summary>
        /// Detector units changed as a side effect of a streaming change; ipDeviceUnitSaved saves
        /// them together with the device unit and then empties the list.
        /// </summary>
        private readonly System.Collections.Generic.List<Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.BaseUnit> _saveWithCamera = new System.Collections.Generic.List<Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.BaseUnit>();

        #endregion

        /// <summary>
        /// Last known short display name; onDeviceConfigurationChanged compares against it to
        /// decide whether to raise a display-name change.
        /// </summary>
        private string ShortName;

        private ObservableList<ITextSource> _linkedTextSources;
        private readonly object _lockLinkedTextSources = new object();

        /// <summary>
        /// Built once under the lock from the streams of all host text event sources whose Consumer
        /// equals this camera's Name; after that the same list is returned, and the getter does not
        /// rebuild it.
        /// </summary>
        public ObservableList<ITextSource> LinkedTextSources {
            get {
                lock (_lockLinkedTextSources) {
                    if (_linkedTextSources == null) {
                        _linkedTextSources = new ObservableList<ITextSource>();

                        HostImpl.TextEventSources.ForEach(t => {
                            _linkedTextSources.AddRange(t.Streams.FindAll(k => k.Consumer == Name));
                        });
                    }
                    return _linkedTextSources;
                }
            }
        }

        public event EventHandler<DetectorEventArgs> DetectorEvent;
        /// <summary>
        /// Subscription for detector events addressed to the camera's Name, created in the
        /// constructor and disposed in OnDisposing.
        /// </summary>
        private EventReceiver.Subscription _videoDetectorEventsSubsc;
        /// <summary>
        /// Per-microphone detector event subscriptions; bindComponents replaces the list and
        /// OnDisposing disposes it, both under _subscLock.
        /// </summary>
        private List<EventReceiver.Subscription> _audioDetectorEventsSubsc;
        private object _subscLock = new object();

        /// <summary>
        /// Result is reported only through RequestRemoteSettingsCompleted, and each return path
        /// raises it once. The three precondition failures raise it on the caller's thread; the
        /// requests themselves run on a thread-pool thread and report from there.
        /// </summary>
        public void RequestRemoteSettings() {
            var deviceUnit = _ipDevice.Unit.Value;

            if(deviceUnit == null) {
                Log.Error("RequestRemoteSettings failed - device unit doesn't exist");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            if(!deviceUnit.IsGenericDevice()) {
                Log.Error("RequestRemoteSettings failed - called for non-generic device");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            if(!deviceUnit.Enabled) {
                Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            // The synchronous remote-settings requests run off the calling thread, so the method
            // returns before any of them finishes.
            ThreadPool.QueueUserWorkItem((state) => {

                // добавил для того чтоб не было second try for RRS from IP Server
                if(!_ipDevice.IsIpServer) {
                    // Сначала запрашиваем устройство, потом канал, потому как параметры могут передаваться общим сообщением,
                    // данными для всех стримингов в одном письме
                    var dyResult = Generic.RemoteSettingsHelper.RequestRemoteSettingsSync("device", this, _ipDevice, deviceUnit, 0/*не важно, для какаого стрима - все придет в одном письме*/);
                    // A failed device request ends the whole operation before any stream is
                    // queried.
                    if(dyResult == ERequestRemoteSettingsResult.Failed) {
                        Log.Error("AcquireDynamicParameters for 'device' failed");
                        notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                        return;
                    }
                }

                var videoChannelUnit = Unit.Value;
                var streamFailed = false;
                // With no channel unit, only the device request is made and the result is still
                // reported as successful.
                if(videoChannelUnit != null)
                {
                    videoChannelUnit.EnumerateVideoStreamings((streamTypeId, vsi) => {
                        // Disabled streamings are skipped and do not count as failures.
                        if (!vsi.Enabled) {
                            return VideoChannelUnit.VideoStreamingEnumerationResult.Continue;
                        }
                        // Key is built from the channel id and the numeric stream type, e.g.
                        // channel 2 and stream type 1 give "videoSource:2:1".
                        var dyKey = string.Format("videoSource:{0}:{1}", videoChannelUnit.ChannelId, (int)streamTypeId);
                        var vsResult = Generic.RemoteSettingsHelper.RequestRemoteSettingsSync(dyKey, this, _ipDevice, videoChannelUnit, vsi.Stream.StreamId);
                        if (vsResult == ERequestRemoteSettingsResult.Failed) {
                            Log.Error("AcquireDynamicParameters for '{0}' failed ", dyKey);
                            // Records the failure so the success notification after enumeration is
                            // skipped; Failed was already raised here.
                            streamFailed = true;
                            notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                            // Stops the enumeration at the first failing stream, so later streams
                            // are not requested.
                            return VideoChannelUnit.VideoStreamingEnumerationResult.Break;
                        }
                        return VideoChannelUnit.VideoStreamingEnumerationResult.Continue;
                    });
                }

                if(!streamFailed) {
                    notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Successful);
                }
            });
        }

        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result) {
            var handler = RequestRemoteSettingsCompleted;
            if(handler != null) {
                handler(this, new RequestRemoteSettingsCompletedEventArg(result));
            }
        }


        public override string ToString() {
            // Falls back to the base text when Name is null.
            return Name ?? base.ToString();
        }

        /// <summary>
        /// Index into _streams; Count is not a stream but the array size, giving two slots.
        /// </summary>
        private enum EStream {
            LQ,
            HQ,
            Count
        }

        /// <summary>
        /// Cache of resolved channels indexed by EStream; a null slot makes getChannel resolve it
        /// again.
        /// </summary>
        private readonly IGrabberChannel[] _streams = new IGrabberChannel[(int)EStream.Count];

        /// <summary>
        /// Adapts the shared CommonVideoComponent to a camera: channels are looked up on the parent
        /// IP device, and equipment binding and default-archive saving are routed back to the
        /// Camera.
        /// </summary>
        private class CameraImpl : CommonVideoComponent {
            private readonly BindComponents _bindComponents;

            public CameraImpl(Camera camera, BindComponents bindComponents)
                : base(camera) {
                _bindComponents = bindComponents;
            }

            /// <summary>
            /// Finds the grabber channel registered on the device under the camera's Name and sets
            /// its Camera back-reference on every read; null when the device or channel is missing.
            /// </summary>
            public override GrabberChannel DefaultVideoChannel {
                get {
                    var ipDevice = getParentIpDevice();
                    if(ipDevice != null) {
                        var channel = ipDevice.FindComponent<IGrabberChannel>(ParentComponent.Name) as GrabberChannel;
                        if (channel != null)
                        {
                            channel.Camera = ParentComponent;
                            return channel;
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Maps the default channel's access point through apGetter and looks up the resulting
            /// access point on the parent device; null when there is no default channel or no
            /// match.
            /// </summary>
            private GrabberChannel getVideoChannel(Func<string, string> apGetter) {
                var defaultChannel = DefaultVideoChannel;
                if(defaultChannel != null) {
                    var lowQuality = apGetter(DefaultVideoChannel.ChannelAccessPoint);
                    return getParentIpDevice().FindComponent<IGrabberChannel>(lowQuality) as GrabberChannel;
                }
                return null;
            }

            public override GrabberChannel LowQualityVideoChannel {
                get {
                    // Only the low-quality channel falls back to the default channel; the
                    // auxiliary raw channels stay null when absent.
                    return getVideoChannel(Utils.SourceAccessPoint2LowQualityChannelAccessPoint) ?? DefaultVideoChannel;
                }
            }

            public override GrabberChannel HighQualityAuxillaryRawVideoChannel {
                get {
                    return getVideoChannel(Utils.SourceAccessPoint2HighQualityAuxillaryRawChannelAccessPoint);
                }
            }

            public override GrabberChannel LowQualityAuxillaryRawVideoChannel {
                get {
                    return getVideoChannel(Utils.SourceAccessPoint2LowQualityAuxillaryRawChannelAccessPoint);
                }
            }

            protected override IEquipmentHolder bindComponents() {
                return _bindComponents();
            }

            /// <summary>
            /// Stores the new default archive access point on the device unit for this camera and
            /// saves the meta-offers configuration; with no device unit it only logs.
            /// </summary>
            protected override void SaveDefaultArchive(string newArchiveAP) {
                var camera = ParentComponent as Camera;
                var deviceUnit = camera != null ? camera._ipDevice.Unit.Value : null;
                if (deviceUnit != null) {
                    deviceUnit.SetDefaultArchive(ParentComponent.Name, newArchiveAP);
                    deviceUnit.SaveMetaOffersConfig();
                } else {
                    Log.Error("Can't set default archive tag for camera: {0}, new archive: {1}", ParentComponent.Name, newArchiveAP);
                }
            }

            /// <summary>
            /// Null when the parent is not a Camera or its device is not the concrete IpDevice
            /// type.
            /// </summary>
            private IpDevice getParentIpDevice() {
                var camera = ParentComponent as Camera;
                if(camera == null) {
                    return null;
                }
                return camera.IpDevice as IpDevice;
            }
        }

        /// <summary>
        /// Puts the device unit in front of the channel's unit chain, except for IP servers where
        /// the chain is returned unchanged.
        /// </summary>
        protected override List<IUnit> CollectComponentUnits(List<IUnit> existingChain) {
            try
            {
                if (!_ipDevice.IsIpServer)
                {
                    existingChain.Insert(0, _ipDevice.Unit.Value);
                }
            }
            catch (LazyNullException ex)
            {
                // A device unit that resolves to null is logged and the chain is reported as null
                // instead of being partly built.
                Log.Error(ex, "Get VideoChannelUnit.");
                return null;
            }
            return existingChain;
        }

        /// <summary>
        /// Undoes the constructor and bindComponents subscriptions before disposing CameraImpl and
        /// the base.
        /// </summary>
        protected override void OnDisposing() {
            _videoDetectorEventsSubsc.Dispose();
            lock(_subscLock) {
                if(_audioDetectorEventsSubsc != null) {
                    _audioDetectorEventsSubsc.ForEach(s => {
                        s.Dispose();
                    });
                    _audioDetectorEventsSubsc.Clear();
                }
            }
            Unit.Acquired -= unitAcquired;
            // PropertyChanged was only attached once the unit was acquired, so it is detached only
            // in that case.
            if (Unit.IsAcquired)
            {
                Unit.Value.PropertyChanged -= unitPropertyChanged;
            }
            #region MWC-2013
            _ipDevice.Unit.Acquired -= ipDeviceUnitAcquired;
            // Saved was attached in ipDeviceUnitAcquired, so it is likewise detached only if the
            // device unit is acquired.
            if (_ipDevice.Unit.IsAcquired)
            {
                _ipDevice.Unit.Value.Saved -= ipDeviceUnitSaved;
            }
            #endregion
            _ipDevice.ConfigurationChanged -= onDeviceConfigurationChanged;
            _cameraImpl.DetectorsAcquired -= onDetectorsAcquired;
            _cameraImpl.ArchivesCollectionChanged -= onArchivesCollectionChanged;
            _cameraImpl.ArchiveStateChanged -= archiveStateChanged;
            _cameraImpl.Dispose();
            HostImpl.Unsubscribe(detectorStatusChanged);
            base.OnDisposing();
        }

        /// <summary>
        /// When the event's origin equals a non-empty backupSource, returns a copy whose origin is
        /// the camera name and whose last argument is null; otherwise returns the event unchanged.
        /// </summary>
        private DetectorEventArgs replaceOfflineAnalyticsOrigin(DetectorEventArgs ev, string backupSource, string camera) {
            if(!string.IsNullOrEmpty(backupSource) && ev.Origin == backupSource) {
                ev = new DetectorEventArgs(ev.EventID, ev.Timestamp, ev.State, ev.Details, camera, ev.Detector, ev.Type, ev.MultiPhaseSyncId, null);
            }
            return ev;
        }

        /// <summary>
        /// Called from the constructor or on the Acquired event; subscribes to unit property
        /// changes and caches the short name.
        /// </summary>
        private void unitAcquired() {
            Unit.Value.PropertyChanged += unitPropertyChanged;
            ShortName = Unit.Value.DisplayNameShort;
        }

        #region MWC-2013

        /// <summary>
        /// Saves detector units queued during a streaming change only when the device unit itself
        /// is saved, then clears the queue.
        /// </summary>
        private void ipDeviceUnitSaved(object sender, EventArgs e) {
            _saveWithCamera.ForEach(u => u.Save());
            _saveWithCamera.Clear();
        }

        private void unitPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Only changes to one of the four streaming names affect detectors.
            if (e.PropertyName == "RepresentationStreamingName" ||
                e.PropertyName == "RegistrationStreamingName" ||
                e.PropertyName == "HighResAuxRawStreamingName" ||
                e.PropertyName == "LowResAuxRawStreamingName") {

                foreach (var detector in Detectors)
                {
                    if (!detector.IsEmbedded) // for graduated device solution. unembeded detector stays in Detectors collection while his videochannel is deleted
                    {
                        var detector2 = detector as Detector2;
                        if (detector2 != null)
                        {
                            // One-shot subscription: detectorUnitIsModifiedChanged removes itself
                            // on the first change and queues the unit for saving with the device.
                            detector2.Unit.Value.IsModifiedChanged += detectorUnitIsModifiedChanged;
                            var avDetectorUnit = detector2.Unit.Value as AVDetectorUnit;
                            if (avDetectorUnit != null && avDetectorUnit.ShowCameraStreamProperty)
                            {
                                // The detector's camera stream is read-only only when both the
                                // representation and low-resolution auxiliary raw streamings are
                                // disabled.
                                avDetectorUnit.CameraStreamReadonly = !Unit.Value.RepresentationStreamingEnabled &&
                                                                      !Unit.Value.LowResAuxRawStreamingEnabled;
                                avDetectorUnit.NotifySubscribersAboutPossibleChangeOfCameraStreamAccessPoint();
                            }
                        }
                    }
                }
            }
        }				
        #endregion
        /// <summary>
        /// Detaches itself on the first change; a unit that is now modified is queued once, and
        /// duplicates are skipped.
        /// </summary>
        private void detectorUnitIsModifiedChanged(object sender, EventArgs e) {
            var detectorUnit = (BaseUnit)sender;
            detectorUnit.IsModifiedChanged -= detectorUnitIsModifiedChanged;
            if (detectorUnit.IsModified && !_saveWithCamera.Contains(detectorUnit)) {
                _saveWithCamera.Add(detectorUnit);
            }
        }

        private void unitAcquired(object sender, EventArgs e) {
            unitAcquired();
        }

        #region MWC-2013

        private void ipDeviceUnitAcquired() {
            _ipDevice.Unit.Value.Saved += ipDeviceUnitSaved;
        }
        private void ipDeviceUnitAcquired(object sender, EventArgs e) {
            ipDeviceUnitAcquired();
        }
        #endregion
        private void archiveStateChanged(object sender, ArchiveStateEventArgs e) {
            var handler = ArchiveStateChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void onArchivesCollectionChanged(object sender, ArchiveBindingChangedEventArgs e) {
            var handler = ArchivesCollectionChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Returns the cached channel, resolving it only when the slot is still null.
        /// </summary>
        private IGrabberChannel getChannel(EStream stream) {
            return _streams[(int)stream] ?? investigateVideoChannel(stream);
        }

        /// <summary>
        /// Always overwrites the cache slot, so it is also used to refresh channels after a
        /// configuration change.
        /// </summary>
        private IGrabberChannel investigateVideoChannel(EStream stream) {
            var oldChannel = _streams[(int)stream];
            var newChannel = stream == EStream.LQ
                                                   ? _cameraImpl.LowQualityVideoChannel
                                                   : _cameraImpl.HighQualityVideoChannel;

            _streams[(int)stream] = newChannel;
            // Only the low-quality slot raises a change event, and only when the resolved channel
            // differs from the cached one.
            if(stream == EStream.LQ && !Equals(oldChannel, newChannel)) {
                onLowQualityVideoChannelChanged(newChannel);
            }
            return newChannel;
        }

        /// <summary>
        /// Resetting the unit first makes every later Unit.Value read resolve the channel unit
        /// again from the new configuration.
        /// </summary>
        private void onDeviceConfigurationChanged(object sender, EventArgs e) {
            Unit.Reset();
            // Re-resolves both the LQ and HQ slots, which may raise LowQualityVideoChannelChanged.
            for(var i = EStream.LQ; i < EStream.Count; ++i) {
                investigateVideoChannel(i);
            }

            updateCameraComponents();
            _cameraImpl.RefreshDefaultArchive();
            _cameraImpl.InvestigateVmdaSource(VmdaSourceType.Remote, _ipDevice.Name);
            _cameraImpl.InvestigateVmdaSource(VmdaSourceType.VmdaBackground, _ipDevice.Name);
            updateVideoStreamingDetails();
            // Raises the display-name change only when the short name actually changed, and
            // updates the cache first.
            if (ShortName != Unit.Value.DisplayNameShort)
            {
                ShortName = Unit.Value.DisplayNameShort;
                OnDisplayNameChanged();
            }
        }

        private void updateVideoStreamingDetails() {
            // The default channel is used without a null check, so this assumes it resolved.
            _cameraImpl.DefaultVideoChannel.UpdateVideoStreamingDetails();
            // When the low-quality channel fell back to the default, it is the same object and is
            // not updated twice.
            if(DefaultVideoChannel != LowQualityVideoChannel) {
                _cameraImpl.LowQualityVideoChannel.UpdateVideoStreamingDetails();
            }
            if(HighQualityAuxillaryRawVideoChannel != null) {
                _cameraImpl.HighQualityAuxillaryRawVideoChannel.UpdateVideoStreamingDetails();
            }
            if(LowQualityAuxillaryRawVideoChannel != null) {
                _cameraImpl.LowQualityAuxillaryRawVideoChannel.UpdateVideoStreamingDetails();
            }
        }

        /// <summary>
        /// Builds a fresh holder from the association links: top-level components first, then rays
        /// and relays of the added IO channels that are not in the links are pruned.
        /// </summary>
        private IEquipmentHolder bindComponents() {
            var holder = new EquipmentHolderCamera();
            var cameraLinks = getCameraLinks();

            addCameraComponentCollection<IMicrophone>(cameraLinks, holder);
            addCameraComponentCollection<ITelemetry>(cameraLinks, holder);
            addCameraComponentCollection<IIoDeviceChannel>(cameraLinks, holder);
            addCameraComponentCollection<ISpeaker>(cameraLinks, holder);
            addCameraComponentCollection<ITextEventSource>(cameraLinks, holder);
            addCameraComponentCollection<IRay>(cameraLinks, holder);
            addCameraComponentCollection<IRelay>(cameraLinks, holder);

            foreach (var io in holder.IoDeviceChannels) {
                updateCameraComponentCollection<IRay>(cameraLinks, io.Rays);
                updateCameraComponentCollection<IRelay>(cameraLinks, io.Relays);
            }
            lock(_subscLock) {
                // Replaces the microphone subscription list under the lock OnDisposing uses, so
                // disposal never walks a list that is being rebuilt.
                _audioDetectorEventsSubsc = new List<EventReceiver.Subscription>();
                foreach(var micro in holder.Microphones) {
                    // Detector events published under each microphone's name are re-raised as the
                    // camera's DetectorEvent.
                    _audioDetectorEventsSubsc.Add(HostImpl.MultiplexerEvents.Subscribe<DetectorEventArgs>(micro.Name, (sender, args) => {
                        var handler = DetectorEvent;
                        if(handler != null) {
                            handler(sender, args);
                        }
                    }));
                }
            }

            return holder;
        }

        /// <summary>
        /// Replaces an already-linked component of the same name: the old instance is disposed,
        /// removed and replaced, and a refresh event is sent. A component not yet present is not
        /// added here, but still gets the camera back-reference.
        /// </summary>
        private void updateLinkComponent<T>(T component, EquipmentHolderCamera equipment) where T : class, INamedComponent {
            Log.Debug("Camera(this={0}).UpdateLinkComponent({1})", Name, component.Name);
            GuardBl.ArgumentNotNull(component, "component");
            var container = equipment.GetProvider<T>();
            GuardBl.LogAndAssert(container != null, "TypedContainer in Camera binding is nil");
            if (container.Exists(component.Name)) {
                var oldComponent = container.Lookup(component.Name);
                (oldComponent as IDisposable)?.Dispose();
                if (container.TryRemove(component)) {
                    container.Add(component);
                }
                (container as TypedContainer<T>).SendRefreshEvent(component);
            }
            var backRefSetter = component as ICameraBackReferenceSetter;
            if (backRefSetter != null) {
                backRefSetter.Camera = this;
            }
        }

        /// <summary>
        /// Links into the current Equipment holder.
        /// </summary>
        private void linkComponent<T>(T component) where T : class, INamedComponent {
            var equipment = Equipment as EquipmentHolderCamera;
            linkComponent(component, equipment);
        }

        /// <summary>
        /// Adds the component to its typed container unless one with the same name is already
        /// there, then sets the camera back-reference in both cases.
        /// </summary>
        private void linkComponent<T>(T component, EquipmentHolderCamera equipment) where T : class, INamedComponent {
            Log.Debug("Camera(this={0}).LinkComponent({1})", Name, component.Name);
            GuardBl.ArgumentNotNull(component, "component");
            var container = EquipmentHolderCamera.GetContainer(component, equipment);
            GuardBl.LogAndAssert(container != null, "TypedContainer in Camera binding is nil");
            if (container != null && !container.Exists(component.Name)) {
                container.Add(component);
            }
            var backRefSetter = component as ICameraBackReferenceSetter;
            if (backRefSetter != null) {
                backRefSetter.Camera = this;
            }
        }

        /// <summary>
        /// Returns whether a component with that name was found and linked.
        /// </summary>
        private bool linkComponent<T>(ITypedServiceProvider<T> provider, string name, EquipmentHolderCamera equipment)
            where T : class, INamedComponent {
            var component = provider.Lookup(name);
            if (component != null) {
                linkComponent(component, equipment);
            }
            return component != null;
        }

        /// <summary>
        /// Removes the component from the given container; a null container is asserted and then
        /// skipped.
        /// </summary>
        private void unLinkComponent<T>(T component, ITypedContainer<T> typedContainer) where T : class, INamedComponent {
            Log.Debug("Camera(this={0}).UnLinkComponent({1})", Name, component.Name);
            GuardBl.ArgumentNotNull<INamedComponent>(component, "component");
            GuardBl.LogAndAssert(typedContainer != null, "TypedContainer in Camera binding is nil");
            if (typedContainer != null) {
                typedContainer.Remove(component);
            }
        }


        /// <summary>
        /// The argument is the newly resolved channel, which investigateVideoChannel passes in.
        /// </summary>
        private void onLowQualityVideoChannelChanged(IGrabberChannel oldChannel) {
            Log.Debug("DisplayVideoChannelChanged in {0}", Name);
            var handler = LowQualityVideoChannelChanged;
            if (handler != null) {
                handler(this, new VideoChannelEventArgs(oldChannel));
            }
        }

        /// <summary>
        /// Prunes components that are no longer linked before adding new ones, so a replaced link
        /// ends up with the current component.
        /// </summary>
        private void updateCameraComponents() {
            var cameraLinks = getCameraLinks();
            updateCameraComponentCollection<IMicrophone>(cameraLinks);
            updateCameraComponentCollection<ITelemetry>(cameraLinks);
            updateCameraComponentCollection<IIoDeviceChannel>(cameraLinks);
            updateCameraComponentCollection<ISpeaker>(cameraLinks);
            updateCameraComponentCollection<ITextEventSource>(cameraLinks);
            updateCameraComponentCollection<IRay>(cameraLinks);
            updateCameraComponentCollection<IRelay>(cameraLinks);

            addCameraComponentCollection<IMicrophone>(cameraLinks);
            addCameraComponentCollection<ITelemetry>(cameraLinks);
            addCameraComponentCollection<IIoDeviceChannel>(cameraLinks);
            addCameraComponentCollection<ISpeaker>(cameraLinks);
            addCameraComponentCollection<ITextEventSource>(cameraLinks);
            addCameraComponentCollection<IRay>(cameraLinks);
            addCameraComponentCollection<IRelay>(cameraLinks);
        }

        /// <summary>
        /// Reads "object_ids" from the first "Association" offer whose access point equals the
        /// camera Name; with no offer the list is empty, so every linked component gets pruned.
        /// </summary>
        private List<string> getCameraLinks() {
            var offers = HostImpl.TradingHelper.GetApplicationOffersByFieldValue(ThOfferType.Make("Association"),
                OffersPropertyNames.PropertyName.ACCESS_POINT, Name);
            return offers.Length == 0 ? new List<string>() :
                new List<string>(Trading.GetPropertyValueAs<string[]>(offers[0], "object_ids"));
        }

        /// <summary>
        /// Removals are collected first and applied afterwards, so the collection is not changed
        /// while it is enumerated.
        /// </summary>
        private void updateCameraComponentCollection<T>(List<string> links, ITypedServiceProvider<T> collection) where T : class, INamedComponent {
            var removeList = new List<T>();
            foreach (var component in collection) {
                if (!links.Contains(component.Name)) {
                    removeList.Add(component);
                }
            }
            foreach(var component in removeList) {
                // A removed microphone also takes away the detectors fed by its decoder access
                // point, but only once detectors have been acquired.
                if(component is IMicrophone && _cameraImpl.IsDetectorsAcquired) {
                    // ToList copies the detectors so Detectors.Remove can be called during the
                    // loop.
                    Detectors.ToList().ForEach(d => {
                        var detector2 = d as Detector2;
                        if(detector2 != null && detector2.MediaSource == ((IMicrophone)component).DecoderAccessPoint) {
                            Detectors.Remove(d);
                        }
                    });
                }
                unLinkComponent(component, collection);
            }
        }

        private void updateCameraComponentCollection<T>(List<string> links) where T : class, INamedComponent {
            var collection = Equipment.GetProvider<T>();
            // For IO channels, their nested rays and relays are pruned before the channels
            // themselves.
            if (collection is ITypedServiceProvider<IIoDeviceChannel>) {
                foreach (var item in collection) {
                    var io = (IIoDeviceChannel)item;
                    updateCameraComponentCollection<IRay>(links, io.Rays);
                    updateCameraComponentCollection<IRelay>(links, io.Relays);
                }
            }

            updateCameraComponentCollection(links, collection);
        }

        private void addCameraComponentCollection<T>(List<string> links) where T : class, INamedComponent {
            addCameraComponentCollection<T>(links, Equipment as EquipmentHolderCamera);
        }

        /// <summary>
        /// For each link, finds the owning device by stripping the access point from the link name,
        /// looks the component up in that device's raw equipment, and links it if the holder does
        /// not have it yet.
        /// </summary>
        private void addCameraComponentCollection<T>(List<string> links, EquipmentHolderCamera equipment) where T : class, INamedComponent {
            var collection = equipment.GetProvider<T>();
            foreach (var cameraLink in links) {
                var ipDeviceName = ObjectName.Parse(cameraLink).ReplaceAccessPoint(string.Empty).ToString();
                // Links to the camera's own device use it directly; other devices are looked up on
                // the host.
                var ipDevice = (ipDeviceName == IpDevice.Name ? (IpDevice)IpDevice : HostImpl.IpDevices.Lookup(ipDeviceName)) as IpDevice;
                if(ipDevice != null) {
                    var component = ipDevice.EquipmentRaw.GetProvider<T>().Lookup(cameraLink);
                    if (component == null) {
                        // Rays and relays can live inside IO channels instead of the device's
                        // top-level providers, so each IO channel is searched until one matches.
                        if (typeof (T) == typeof (IRay) || typeof (T) == typeof (IRelay)) {
                            foreach (var io in ipDevice.EquipmentRaw.IoDeviceChannels) {
                                if (typeof (T) == typeof (IRay)) {
                                    component = (T) io.Rays.Lookup(cameraLink);
                                } else {
                                    component = (T) io.Relays.Lookup(cameraLink);
                                }
                                if (component != null) {
                                    break;
                                }
                            }
                        }
                    }
                    if (component != null) {
                        var exists = collection.Exists(component.Name);
                        // A ray or relay already nested in an IO channel of the holder counts as
                        // existing, so it is not added again at top level.
                        if (typeof (T) == typeof (IRay) || typeof (T) == typeof (IRelay)) {
                            foreach (var io in equipment.IoDeviceChannels) {
                                if (exists) {
                                    break;
                                }
                                exists = typeof (T) == typeof (IRay) ? io.Rays.Exists(component.Name) : io.Relays.Exists(component.Name);
                            }
                        }

                        // An IO channel of the camera's own device is replaced by a clone that
                        // holds only the rays and relays named in the links.
                        var maybeRawIo = component as IoDeviceChannel;
                        if (maybeRawIo != null) {
                            var isBoundToCamera = _ipDevice.EquipmentRaw.IoDeviceChannels.Any(rawIo => rawIo == maybeRawIo);
                            if (isBoundToCamera) {
                                var clone = (IoDeviceChannel)maybeRawIo.Clone();
                                foreach (var ray in maybeRawIo.Rays) {
                                    if (links.Contains(ray.Name)) {
                                        clone.AddRay(ray);
                                    }
                                }
                                foreach (var relay in maybeRawIo.Relays) {
                                    if (links.Contains(relay.Name)) {
                                        clone.AddRelay(relay);
                                    }
                                }
                                component = (T)(IIoDeviceChannel)clone;
                            }
                        }

                        // New microphones first register the detectors that use their decoder
                        // access point; an existing telemetry is replaced, while other existing
                        // components are left as they are.
                        if (!exists) {
                            var microphone = component as IMicrophone;
                            if (microphone != null) {
                                investigateComponentDetectors(microphone.DecoderAccessPoint);
                            }
                            linkComponent(component, equipment);
                        } else if (component is ITelemetry) {
                            updateLinkComponent(component, equipment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a detector for every "DetectorEventSupplier" offer whose media source equals the
        /// given access point.
        /// </summary>
        private void investigateComponentDetectors(string mediaSource) {
            var offers = HostImpl.TradingHelper.GetApplicationOffersByFieldValue(ThOfferType.Make("DetectorEventSupplier"), "media_source", mediaSource);
            foreach (var offer in offers) {
                _cameraImpl.AddDetectorFromOffer(offer);
            }
        }

        private void onDetectorsAcquired(object sender, EventArgs e) {
            onDetectorsAcquired();
        }

        private void onDetectorsAcquired() {
            var handler = DetectorsAcquired;
            if (handler != null) {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Ignores every status except Created and Activated, and does nothing before CameraImpl
        /// has acquired its detectors.
        /// </summary>
        private void detectorStatusChanged(SItemStatus itemStatus) {
            if (itemStatus.Status == EStatus.Created || itemStatus.Status == EStatus.Activated) {
                if (_cameraImpl.IsDetectorsAcquired) {
                    if (itemStatus.Status == EStatus.Created) {
                        var offers = HostImpl.TradingHelper.GetApplicationOffersByFieldValue(ThOfferType.Make("DetectorEventSupplier"), OffersPropertyNames.PropertyName.ACCESS_POINT, itemStatus.ItemName);
                        // A detector is added only if the trading service has an offer for it and
                        // the camera does not already have it.
                        if (offers.Length != 0 && !Detectors.Exists(itemStatus.ItemName)) {
                            var mediaSource = Trading.GetPropertyValue(offers[0], "media_source") as string;
                            // The detector belongs to this camera when its media source is the
                            // decoder of either main channel, the channel access point of an
                            // auxiliary raw channel, or the decoder of a linked microphone.
                            if (LowQualityVideoChannel.DecoderAccessPoint == mediaSource
                                || HighQualityVideoChannel.DecoderAccessPoint == mediaSource
                                || (HighQualityAuxillaryRawVideoChannel != null && mediaSource == HighQualityAuxillaryRawVideoChannel.ChannelAccessPoint)
                                || (LowQualityAuxillaryRawVideoChannel != null && mediaSource == LowQualityAuxillaryRawVideoChannel.ChannelAccessPoint)
                                || (Equipment.Microphones.FirstOrDefault(m => m.DecoderAccessPoint == mediaSource) != null)) {
                                _cameraImpl.AddDetectorFromOffer(mediaSource, offers[0]);
                            }
                        }
                    }
                    // VMDA sources are re-examined for both Created and Activated statuses, even
                    // when no detector was added.
                    _cameraImpl.InvestigateVmdaSource(VmdaSourceType.Remote, itemStatus.ItemName);
                    _cameraImpl.InvestigateVmdaSource(VmdaSourceType.VmdaBackground, itemStatus.ItemName);
                    _cameraImpl.InvestigateVmdaSource(VmdaSourceType.Human, itemStatus.ItemName);
                }
            }
        }

        /// <summary>
        /// For an IP server the id combines the device id and the channel's friendly id, e.g. "5"
        /// and "2" give "5.2"; otherwise it is the device's own id.
        /// </summary>
        public override string DisplayId {
            get {
                try {
                    // Fills an empty FriendlyId from ChannelId, which changes the unit as a side
                    // effect of reading this property.
                    if (string.IsNullOrEmpty(Unit.Value.FriendlyId)) {
                        Unit.Value.FriendlyId = Unit.Value.ChannelId.ToString();
                    }
                    return ((IpDevice)IpDevice).IsIpServer ? string.Format("{0}.{1}", IpDevice.DisplayId, Unit.Value.FriendlyId) : IpDevice.DisplayId;
                } catch(LazyNullException exception) {
                    Log.Error(exception);
                    return IpDevice.DisplayId;
                }
            }
        }

        public override bool Enabled
        {
            get
            {
                // A camera on a regular device follows the device's Enabled flag; only on an IP
                // server does it use its own state.
                if (!((IpDevice)IpDevice).IsIpServer)
                {
                    return IpDevice.Enabled;
                }
                else
                {
                    return base.Enabled;
                }
            }
        }

        #region Static 
        /// <summary>
        /// Collects the names of all detectors and nested detectors with no filter.
        /// </summary>
        internal static void ExtractDetectorsName(IEnumerable<IDetector2> detectors, ref List<string> names) {
            ExtractDetectorsName(detectors, ref names, d => true);
        }

        /// <summary>
        /// Appends to names and never clears it. The filter applies at each level, but the
        /// recursion walks the children of every detector, not only those that match.
        /// </summary>
        internal static void ExtractDetectorsName(IEnumerable<IDetector2> detectors, ref List<string> names, Predicate<IDetector2> match) {

            // For example "A/EventSupplier.analytics:2:5/x" splits into
            // "A/EventSupplier.analytics:2", "5" and "/x".
            var savedNamePattern = new Regex("(.*EventSupplier.analytics:[0-9]+)[.:]([0-9]+)(.*)");
            foreach (var detector in detectors.ToList().FindAll(match)) {
                names.Add(detector.Name);
                if (detector.IsEmbedded && savedNamePattern.IsMatch(detector.Name)) {// save compatibility with old btrieve names
                    // Adds the name without the second number, giving
                    // "A/EventSupplier.analytics:2/x" in the example.
                    names.Add(savedNamePattern.Replace(detector.Name, m => string.Format("{0}{1}", m.Groups[1].Value, m.Groups[3].Value)));
                    // Adds the name with the separator changed to '.', giving
                    // "A/EventSupplier.analytics:2.5/x" in the example.
                    names.Add(savedNamePattern.Replace(detector.Name, m => string.Format("{0}.{1}{2}", m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value)));
                }
            }
            // Recurses into each detector's own Detectors so that nested detector names are
            // collected too.
            foreach (var detector in detectors) {
                ExtractDetectorsName(detector.Detectors, ref names, match);
            }
        }
        #endregion
    }
}
