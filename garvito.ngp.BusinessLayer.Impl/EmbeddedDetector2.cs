/*
 * Represents an analytics detector built into a camera, driven by the camera's detector unit. When
 * the unit is acquired, the code sets its VMDA and mask recording flags. It also keeps the camera
 * registered with the realtime recognizers while realtime recognition is enabled. On first access
 * to any collection property, the unit's event configs are sorted into event, scene, bone,
 * temperature and depth lists under _lock. Trading offers then become child Detector2 objects, and
 * later status changes add any that appear afterwards. The class also forwards masked events,
 * requests remote settings, removes automation rules on deletion and detaches its subscriptions on
 * disposal.
 */
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.NGPConfiguration;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.Terms;
using Drarerex.Ngp.BusinessLayer.Configuration.Utils;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.Generic;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer;
using omg.org.CosTrading;
using ConfiguratorInterface;
using System;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class EmbeddedDetector2: EquipmentEventComponent<DeviceDetectorUnit>, IDetector2, IRemoteSettingsRequester
    {
        /// <summary>
        /// Filled by acquireProperties, which replaces every list with a fresh one on each run.
        /// </summary>
        private List<IDetector2Event> _events = new List<IDetector2Event>();
        private List<ISceneDescription> _sceneDescriptions = new List<ISceneDescription>();
        private List<IHumanBone> _humanBones = new List<IHumanBone>();
        private List<ITemperatureMatrix> _temperatureMatrices = new List<ITemperatureMatrix>();
        private List<IDepthMask> _depthMasks = new List<IDepthMask>();
        /// <summary>
        /// Multiplexer subscription for masked events, created only when the unit declares a
        /// MaskChanged event; disposed under _lock in OnDisposing.
        /// </summary>
        private EventReceiver.Subscription _maskedEventsSubscr;
        /// <summary>
        /// Created lazily by EnableMaskEvents and guarded by _maskedLock, which is separate from
        /// _lock so masked event delivery does not contend with property acquisition.
        /// </summary>
        private MaskedEventGetter _maskedGetter;
        /// <summary>
        /// Stays null until acquireProperties runs investigateDetectors, which is why
        /// detectorStatusChanged returns early before properties are acquired.
        /// </summary>
        private Detector2ServiceProvider _detectors;

        private readonly Camera _camera;
        private bool _isMasked;
        /// <summary>
        /// Guards the one-time acquireProperties run and the disposal of _maskedEventsSubscr and
        /// _detectors.
        /// </summary>
        private object _lock = new object();
        private object _maskedLock = new object();
        /// <summary>
        /// Set only after acquireProperties completes without an exception, so a failed run is
        /// retried on the next property access.
        /// </summary>
        private bool _propertiesAcquired;

        /// <summary>
        /// Wraps an already-known unit in a Lazy so both constructors share the same base path and
        /// subscription setup.
        /// </summary>
        public EmbeddedDetector2(Camera camera, DeviceDetectorUnit unit) : base(camera.IpDevice, unit.GetUid(), string.Empty, unit.DisplayName, new garvito.ngp.Common.Lazy<DeviceDetectorUnit>(() => unit))
        {
            _camera = camera;
            subscribeTo();
        }

        public EmbeddedDetector2(Camera camera, string name, string displayNameLong, garvito.ngp.Common.Lazy<DeviceDetectorUnit> unit)
            : base(camera.IpDevice, name, string.Empty, displayNameLong, unit)
        {
            _camera = camera;
            subscribeTo();
        }

        // обработчик на изменение EnableRealtimeRecognition
        private void unitPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "EnableRealtimeRecognition") return;

            // Routing depends on the detector kind: face recognizers go to the main and external
            // recognizers, neuro object extractors and everything else (treated as LPR) go only to
            // the main recognizer.
            var unit = Unit.Value;
            if (unit.IsFaceRecognitionDetector)
            {
                if (unit.EnableRealtimeRecognition)
                {
                    HostImpl.RealtimeRecognizer.Unit.Value.AddFaceCamera(_camera.Name);
                    // Only recognizers of type RealtimeRecognizerExternal are updated, and others
                    // in the collection are skipped.
                    foreach (var extRecognizer in HostImpl.ExternalFaceRecognizers)
                    {
                        var rrext = extRecognizer as RealtimeRecognizerExternal;
                        if (rrext != null) rrext.Unit.Value.AddCamera(_camera.Name);
                    }
                }
                else
                {
                    HostImpl.RealtimeRecognizer.Unit.Value.RemoveFaceCamera(_camera.Name);
                    foreach (var extRecognizer in HostImpl.ExternalFaceRecognizers)
                    {
                        var rrext = extRecognizer as RealtimeRecognizerExternal;
                        if (rrext != null) rrext.Unit.Value.RemoveCamera(_camera.Name);
                    }
                }
            }
            else if(unit.IsNeuroObjectExtractor)
            {
                if (unit.EnableRealtimeRecognition)
                {
                    HostImpl.RealtimeRecognizer.Unit.Value.AddNeuroObjectCamera(_camera.Name);
                }
                else
                {
                    HostImpl.RealtimeRecognizer.Unit.Value.RemoveNeuroObjectCamera(_camera.Name);
                }
            }
            else
            {
                if (unit.EnableRealtimeRecognition)
                {
                    HostImpl.RealtimeRecognizer.Unit.Value.AddLPRCamera(_camera.Name);
                }
                else
                {
                    HostImpl.RealtimeRecognizer.Unit.Value.RemoveLPRCamera(_camera.Name);
                }
            }
        }

        /// <summary>
        /// When the unit supports realtime recognition, appends the main realtime recognizer unit
        /// and the unit of every RealtimeRecognizerExternal, so they are chained with this
        /// component. Otherwise it returns the list unchanged.
        /// </summary>
        protected override List<IUnit> CollectComponentUnits(List<IUnit> listToChain)
        {
            if (Unit.Value != null && Unit.Value.IsRealtimeRecognizeble)
            {
                listToChain.AddRange(new IUnit[] { HostImpl.RealtimeRecognizer.Unit.Value });
                listToChain.AddRange(HostImpl.ExternalFaceRecognizers.Where(r => r is RealtimeRecognizerExternal)
                    .Select(r => ((RealtimeRecognizerExternal)r).Unit.Value).ToList());
            }
            return listToChain;
        }

        private void unitAcquired()
        {
            // Hooked before initialisation, so later EnableRealtimeRecognition changes keep the
            // recognizers' camera lists in sync.
            Unit.Value.PropertyChanged += unitPropertyChanged;

            // The flag updates are bracketed by BeginInit and FinishInit, so the unit sees them as
            // one initialisation batch.
            Unit.Value.BeginInit();
            foreach (var vmdaDatabase in HostImpl.VmdaDatabases)
            {
                // Each iteration overwrites the flag, and the break stops at the first database
                // whose sources name this detector as parent. The flag therefore ends true if any
                // database matches, false otherwise. It is left untouched when there are no
                // databases at all.
                Unit.Value.ShouldWriteVmdaData = vmdaDatabase.Sources.ToList().Exists(
                    s => s.ParentDetector == Name);
                if (Unit.Value.ShouldWriteVmdaData) break;
            }
            var maskAccessPoint = string.Empty;
            // Matches ApplicationDataSource offers whose parent_detector equals this component's
            // name exactly. investigateDetectors uses a substring test instead.
            var detectorOffers = HostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("ApplicationDataSource"), (offer =>
            {
                var parentDetector = Trading.GetPropertyValue(offer, "parent_detector", false) as string;
                return parentDetector == Name;
            }));
            if (detectorOffers.Length > 0)
            {
                // Only the first matching offer's origin is used as the mask access point.
                maskAccessPoint = Trading.GetPropertyValue(detectorOffers.First(), "origin", false) as string;
            }
            if (maskAccessPoint != string.Empty)
            {
                // ShouldWriteMaskData is only ever set to true here, when any archive binding for
                // this camera lists the mask access point.
                foreach (var archive in HostImpl.Archives)
                {
                    var binding = archive.GetBinding<IArchiveBinding>(Camera.Name);
                    if (binding != null && binding.MaskAccessPoints.Contains(maskAccessPoint))
                    {
                        Unit.Value.ShouldWriteMaskData = true;
                        break;
                    }
                }
            }
            Unit.Value.FinishInit();
        }

        private void unitAcquired(object sender, EventArgs e)
        {
            unitAcquired();
        }

        private void subscribeTo()
        {
            HostImpl.SubscribeServicesByType<AppDataDetectorUnit>(detectorStatusChanged);
            _camera.DetectorsAcquired += onDetectorsAcquired;
            // Subscribing first and then calling directly when already acquired makes unitAcquired
            // run whether the unit was acquired before or after construction.
            Unit.Acquired += unitAcquired;
            if (Unit.IsAcquired)
            {
                unitAcquired();
            }
            HostImpl.SubscribeServicesByType<AppDataDetectorUnit>(detectorStatusChanged);
        }

        private void onDetectorsAcquired(object sender, EventArgs e)
        {
            var ipDevice = _camera.IpDevice as IpDevice;
            var unit = ipDevice.Unit;
        }

        #region IDetector implementation

        public string TypeName
        {
            get
            {
                try
                {
                    // An absent detector type yields an empty string. Any exception, for example
                    // from an empty Unit, is logged and also yields an empty string.
                    if (Unit.Value.DetectorType == null) return string.Empty;
                    return Unit.Value.DetectorType.Id;
                }
                catch (Exception ex)
                {
                    Log.Warn("Can't get detector type. Probably Unit is empty: {0}", ex);
                    return "";
                }
            }
        }

        public IEnumerable<IDetector2Event> Events
        {
            get
            {
                // Each collection getter runs acquireProperties once under _lock and then returns
                // the list without holding the lock.
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                        acquireProperties();
                }
                return _events;
            }
        }
        
        public IEnumerable<ISceneDescription> SceneDescriptions
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                        acquireProperties();
                }
                return _sceneDescriptions;
            }
        }

        public IEnumerable<IHumanBone> HumanBones
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                        acquireProperties();
                }
                return _humanBones;
            }
        }

        public IEnumerable<ITemperatureMatrix> TemperatureMatrices
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                        acquireProperties();
                }
                return _temperatureMatrices;
            }
        }
        
        public IEnumerable<IDepthMask> DepthMasks
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                        acquireProperties();
                }
                return _depthMasks;
            }
        }

        public bool IsMasked
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                        acquireProperties();
                }
                return _isMasked;
            }
        }

        public bool EnableMaskEvents(bool value)
        {
            // Reading IsMasked may itself trigger acquireProperties. Undeclared masking returns
            // false without creating a getter.
            if (!IsMasked) return false;
            lock (_maskedLock)
            {
                if (_maskedGetter == null)
                {
                    // Builds the analytics id from channel, type and order, e.g. VideoChannelId 3,
                    // TypeName Motion, OrderNum 1 gives "VideoChannel.3/VideoAnalytics.Motion.1".
                    var detectorId = string.Format("VideoChannel.{0}/VideoAnalytics.{1}.{2}", Unit.Value.VideoChannelId,
                        TypeName,
                        Unit.Value.OrderNum);
                    _maskedGetter = new MaskedEventGetter(
                        new garvito.ngp.Common.Lazy<NgpApplicationUnit>(() => Unit.Value.NgpApplication),
                        (_camera.Host.Domain as Domain).SessionId,
                        detectorId);
                }
                // The getter is created once and reused, and each call passes the requested on/off
                // state to it.
                return _maskedGetter.GetMaskEvents(value);
            }
        }

        public event EventHandler<MaskedEventArgs> MaskedEvent;

        #endregion

        public ITypedServiceProvider<IDetector2> Detectors
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                        acquireProperties();
                }
                return _detectors;
            }
        }


        private void acquireProperties()
        {
            try
            {
                // Fresh lists are created on every run, so a retry after an exception does not
                // append duplicates to earlier partial results.
                _sceneDescriptions = new List<ISceneDescription>();
                _humanBones = new List<IHumanBone>();
                _temperatureMatrices = new List<ITemperatureMatrix>();
                _depthMasks = new List<IDepthMask>();
                _events = new List<IDetector2Event>();
                foreach (EventConfig evCfg in Unit.Value.Events)
                {
                    // MaskChanged is compared case-insensitively and is not added to any list. It
                    // only marks the detector as masked and subscribes once, and a second
                    // MaskChanged config only logs a warning.
                    if (string.Equals(evCfg.Name, DetectorType.MaskChanged.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        if (_isMasked) Log.Warn("{0} event type registered more for 1 detector event", DetectorType.MaskChanged.ToString());
                        else
                        {
                            _isMasked = true;
                            _maskedEventsSubscr = HostImpl.MultiplexerEvents.Subscribe<MaskedEventArgs>(Name, (sender, args) =>
                            {
                                // Masked events reach MaskedEvent subscribers only when there is a
                                // handler and the masked getter exists with events enabled. The
                                // enabled flag is read under _maskedLock, but the handler is
                                // invoked outside it.
                                if (_isMasked)
                                {
                                    var masked = MaskedEvent;
                                    if (masked != null)
                                    {
                                        var masEnabled = false;
                                        lock (_maskedLock)
                                        {
                                            if (_maskedGetter != null && _maskedGetter.MaskedEventsIsEnabled) masEnabled = true;
                                        }
                                        if (masEnabled) masked(sender, args);
                                    }
                                }
                            });
                        }
                    }
                    else if (DetectorHelpers.IsOccasionalEvent(evCfg.Type))
                    {
                        // Occasional events become Detector2Event objects. One-phase types report
                        // only a Start phase, and the rest report StartFinish.
                        _events.Add(new Detector2Event(evCfg.Name, evCfg.LocalizedName, _camera, Name,
                            DetectorHelpers.IsOnePhaseEvent(evCfg.Type) ? NotificationPhaseType.Start :
                                NotificationPhaseType.StartFinish));
                    }
                    else if (evCfg.Name == "HumanBoneTargetList")
                    {
                        _humanBones.Add(new HumanBone(evCfg.Name));
                    }
                    else if (evCfg.Name == "TemperatureMatrix")
                    {
                        _temperatureMatrices.Add(new TemperatureMatrix(evCfg.Name));
                    }
                    else if (evCfg.Name == "DepthMask")
                    {
                        _depthMasks.Add(new DepthMask(evCfg.Name));
                    }
                    else
                    {
                        // Any config that is not occasional and not one of the three named data
                        // streams counts as a scene description.
                        _sceneDescriptions.Add(new SceneDescription(evCfg.Name));
                    }
                }
                // Runs after the lists are filled because investigateDetectors decides from their
                // counts whether to look for child detectors.
                investigateDetectors();
                _propertiesAcquired = true;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "acquireProperties Failed!");
            }
        }

        #region IDetector members
        public DetectorMediaTypeEnum MediaType
        {
            get
            {
                return DetectorMediaTypeEnum.VideoSource;
            }
        }

        public string MediaSource
        {
            get
            {
                var isLowAuxNull = _camera.LowQualityAuxillaryRawVideoChannel == null;
                var isHighAuxNull = _camera.HighQualityAuxillaryRawVideoChannel == null;
                // The non-short-circuit & still yields a plain AND: true only when the high and
                // low channels share one access point and there is no low auxiliary raw channel.
                var noAuxChannels = _camera.HighQualityVideoChannel.ChannelAccessPoint ==
                                    _camera.LowQualityVideoChannel.ChannelAccessPoint & isLowAuxNull;
                // With a single shared channel, the high auxiliary raw channel is preferred, else
                // the high decoder. Otherwise the low auxiliary raw channel is preferred, else the
                // low decoder.
                if (noAuxChannels)
                {
                    if (!isHighAuxNull)
                        return _camera.HighQualityAuxillaryRawVideoChannel.ChannelAccessPoint;
                    return _camera.HighQualityVideoChannel.DecoderAccessPoint;
                }
                if (!isLowAuxNull) return _camera.LowQualityAuxillaryRawVideoChannel.ChannelAccessPoint;
                return _camera.LowQualityVideoChannel.DecoderAccessPoint;
            }
        }

        public IVideoComponent Camera
        {
            get { return _camera; }
        }

        public bool IsEmbedded
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region IRemoteSettingsRequester implementation

        /// <summary>
        /// Реализация IRemoteSettingsRequester. На данный момент делает запрос параметров только для детекторов
        /// </summary>
        public void RequestRemoteSettings()
        {
            // Each failure path raises RequestRemoteSettingsCompleted with Failed synchronously
            // and returns without contacting the device.
            var unit = Unit.Value;
            if (unit == null)
            {
                Log.Error("RequestRemoteSettings failed - unit doesn't exist");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            if (!unit.Enabled)
            {
                Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            var ipdevice = _camera.IpDevice as IpDevice;
            if (ipdevice == null)
            {
                Log.Error("Logic error: can't get IpDevice implementation");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            // int.Parse normalises the order number, e.g. channel 2, OrderNum "01", type Motion
            // gives "detector:2:1:Motion". A non-numeric OrderNum throws a FormatException.
            string requestName = string.Format("detector:{0}:{1}:{2}", unit.VideoChannelId, int.Parse(unit.OrderNum),
                unit.DetectorTypeName);
            // The event's delegate is passed by value, so handlers attached after this call are
            // not invoked by the helper.
            RemoteSettingsHelper.RequestRemoteSettings(requestName, this, ipdevice, unit, RequestRemoteSettingsCompleted);
        }

        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
        {
            var handler = RequestRemoteSettingsCompleted;
            if (handler != null) handler(this, new RequestRemoteSettingsCompletedEventArg(result));
        }

        #endregion IRemoteSettingsRequester implementation

        /// <summary>
        /// Removes the automation rules tied to this detector's events before the detector is
        /// deleted.
        /// </summary>
        internal void OnDeleting()
        {
            var rulesToRemove = new List<IAutomaticRulesTrigger>();
            lock (_lock)
            {
                // Reading Events may run acquireProperties. Re-entering _lock is allowed because
                // Monitor locks are reentrant on the same thread.
                rulesToRemove.AddRange(Events);
            }
            if (rulesToRemove.Count > 0)
            {
                //Удаление правил
                try
                {
                    // Failures while removing rules are logged, not propagated, so deletion
                    // continues.
                    HostImpl.RulesPersistenceHelper.RemoveRulesForGroup(rulesToRemove);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
        }

        protected override void OnDisposing()
        {
            // The masked getter is disposed under its own lock so a concurrent EnableMaskEvents
            // cannot use it mid-disposal.
            lock (_maskedLock)
            {
                if (_maskedGetter != null) _maskedGetter.Dispose();
            }

            // Event handlers are detached before the subscription and child detectors are
            // disposed, and base.OnDisposing runs last.
            Unit.Acquired -= unitAcquired;
            HostImpl.Unsubscribe(detectorStatusChanged);
            _camera.DetectorsAcquired -= onDetectorsAcquired;
            lock (_lock)
            {
                if (_maskedEventsSubscr != null) _maskedEventsSubscr.Dispose();
                if (_detectors != null) _detectors.Dispose();
            }
            var ipDevice = _camera.IpDevice as IpDevice;
            var unit = ipDevice.Unit;
            base.OnDisposing();
        }

        #region internal detectors

        /// <summary>
        /// Always creates the provider. Offers are queried only when at least one scene, bone,
        /// temperature or depth stream exists, so a detector with only occasional events gets an
        /// empty provider.
        /// </summary>
        private void investigateDetectors()
        {
            _detectors = new Detector2ServiceProvider(this);
            bool hasScene = _sceneDescriptions.Count > 0;
            bool hasBone = _humanBones.Count > 0;
            bool hasTemperature = _temperatureMatrices.Count > 0;
            bool hasDepthMasks = _depthMasks.Count > 0;
            if (hasScene || hasBone || hasTemperature
                || hasDepthMasks
            )
            {
                // Selects DetectorEventSupplier offers that carry a parent detector value
                // contained in this component's name; offers without that property are rejected.
                var eventSupplierOffers =
                    HostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("DetectorEventSupplier"),
                        offer =>
                            Trading.ContainsProperty(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR)
                                ? Name.Contains(
                                    Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR, false).ToString())
                                : false);
                foreach (var offer in eventSupplierOffers)
                {
                    var origin = _camera.DefaultVideoChannel.DecoderAccessPoint;
                    var mediaSource = Trading.GetPropertyValue(offer, "media_source", false) as string;
                    var accessPoint = Trading.GetPropertyValue(offer, "access_point", false) as string;
                    // Each offer becomes a child Detector2 bound to its media source and access
                    // point. Its unit is created lazily from a name generated from the access
                    // point.
                    _detectors.Add(new Detector2(_camera, mediaSource, accessPoint,
                        new garvito.ngp.Common.Lazy<Detector2BaseUnit>(
                            () => new AppDataDetectorUnit(HostImpl.AdminHelper, Utils.GenerateApplicationName(accessPoint),
                                HostImpl.TradingHelper, HostImpl.Domain.LicenseRestrictionChecker)),
                        this));
                }
            }
        }
        /// <summary>
        /// Adds child detectors whose supplier starts running after acquireProperties, matched by
        /// access point equal to the item name.
        /// </summary>
        private void detectorStatusChanged(SItemStatus itemStatus)
        {
            if (itemStatus.Status != EStatus.IS_Running) return;

            if (!_propertiesAcquired) return;

            var offers = HostImpl.TradingHelper.GetApplicationOffersByFieldValue(ThOfferType.Make("DetectorEventSupplier"),
                OffersPropertyNames.PropertyName.ACCESS_POINT, itemStatus.ItemName);

            if (offers.Length == 0) return;
            // Only the first offer for that access point is considered.
            var offer = offers[0];

            var accessPoint = offer.GetAccessPoint();
            // An access point already in the provider is skipped, so repeated running
            // notifications do not add duplicates. The parent test is the same substring rule used
            // in investigateDetectors.
            if (!_detectors.Exists(accessPoint) &&
                Trading.ContainsProperty(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR) &&
                Name.Contains(
                    Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR, false).ToString()))
            {
                _detectors.Add(new Detector2(_camera,
                    Trading.GetPropertyValue(offer, "media_source", false) as string, accessPoint,
                    new garvito.ngp.Common.Lazy<Detector2BaseUnit>(
                        () => new AppDataDetectorUnit(HostImpl.AdminHelper, Utils.GenerateApplicationName(accessPoint),
                            HostImpl.TradingHelper, HostImpl.Domain.LicenseRestrictionChecker)),
                    this));
            }
        }
        #endregion
    }
}
