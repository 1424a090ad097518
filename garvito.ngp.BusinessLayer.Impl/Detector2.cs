/*
 * Wraps one detector's configuration unit as a service component on a camera and keeps external
 * state in step with that unit. Changes to the unit's properties update its source stream and
 * register or unregister the camera with the realtime and external recognizers. On the first read
 * of any collection property, the unit's configured events are sorted once, under a lock, into
 * rule-triggering events, a single masked-event subscription and four kinds of data stream. When
 * any data stream exists, child Detector2 instances are found through trading offers that name
 * this detector as their parent, and more are added when a matching application starts. Deletion
 * gathers events from the whole child tree so their rules can be removed. Disposal undoes every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.NGPConfiguration;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.Terms;
using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// A child detector is built with its parent passed in, which ties its activation to the
    /// parent's. All lazily filled collections are guarded by _lock and filled at most once after a
    /// successful acquisition.
    /// </summary>
    internal class Detector2 : ServiceComponent<Detector2BaseUnit>, IDetector2
    {
        /// <summary>
        /// Starts as the constructor argument and is replaced by the unit's Source each time the
        /// unit is saved.
        /// </summary>
        public string MediaSource { get { return _mediaSource; } }

        private List<IDetector2Event> _events;
        private List<ISceneDescription> _sceneDescriptions;
        private List<IHumanBone> _humanBones;
        private List<ITemperatureMatrix> _temperatureMatrices;
        private List<IDepthMask> _depthMasks;

        /// <summary>
        /// Created in acquireProperties for the first masked event found; disposed under _lock in
        /// OnDisposing.
        /// </summary>
        private EventReceiver.Subscription _maskedEventsSubscr;
        /// <summary>
        /// Created on demand in EnableMaskEvents; both its creation and its enabled check run under
        /// _maskedLock.
        /// </summary>
        private MaskedEventGetter _maskedGetter;

        /// <summary>
        /// Null until investigateDetectors runs, so it stays null if acquisition throws before
        /// reaching that call.
        /// </summary>
        private Detector2ServiceProvider _detectors;

        private readonly IVideoComponentInternal _camera;
        private string _mediaSource;
        private readonly IDetector2 _parentDetector;
        /// <summary>
        /// Set to true by the first configured event whose name contains "mask" in any letter case,
        /// except the exact name "DepthMask".
        /// </summary>
        private bool _isMasked;

        private object _lock = new object();
        private object _maskedLock = new object();
        /// <summary>
        /// Becomes true only after acquireProperties finishes without an exception, so every getter
        /// retries acquisition until it succeeds.
        /// </summary>
        private bool _propertiesAcquired;

        /// <summary>
        /// The status subscription covers every AppDataDetectorUnit service, and
        /// detectorStatusChanged filters those events by offer. The unit's handlers are attached
        /// either now, if the unit is already loaded, or later through Acquired, so they are
        /// attached in both cases.
        /// </summary>
        public Detector2(IVideoComponentInternal camera, string mediaSource, string name, garvito.ngp.Common.Lazy<Detector2BaseUnit> unit, IDetector2 parentDetector = null)
            : base(camera.Host as Host, name, unit)
        {
            _mediaSource = mediaSource;
            _camera = GuardBl.ArgumentNotNull(camera, "camera");
            HostImpl.SubscribeServicesByType<AppDataDetectorUnit>(detectorStatusChanged);
            unit.Acquired += unitAcquired;

            if (unit.IsAcquired)
            {
                unitAcquired();
            }

            if (parentDetector != null)
            {
                _parentDetector = parentDetector;
            }
        }

        /// <summary>
        /// Adapts the Acquired event signature to the parameterless overload.
        /// </summary>
        private void unitAcquired(object sender, EventArgs e)
        {
            unitAcquired();
        }

        /// <summary>
        /// OnDisposing detaches these two handlers only when the unit is acquired, which mirrors
        /// this attachment.
        /// </summary>
        private void unitAcquired()
        {
            Unit.Value.PropertyChanged += unitPropertyChanged;
            Unit.Value.Saved += unitSaved;
        }

        /// <summary>
        /// Copies the saved unit's Source into the field that MediaSource returns.
        /// </summary>
        private void unitSaved(object sender, EventArgs e)
        {
            // Что бы при смене настроек список метаданных точно менялся. 
            _mediaSource = Unit.Value.Source;
        }

        /// <summary>
        /// Dispatches on the changed property's name and ignores any other name. Every branch
        /// except "Enabled" uses a direct cast to AVDetectorUnit, so those branches require the
        /// unit to be of that type.
        /// </summary>
        private void unitPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CameraStream")
            {
                // Source stays null for any CameraStream value other than High or Low, and the
                // comparison below then writes null when Source differs from null.
                string source = null;
                switch (((AVDetectorUnit)Unit.Value).CameraStream)
                {
                    case CameraStreamEnum.High:
                        // The high stream uses the auxiliary raw channel's access point when there
                        // is one, and otherwise the decoder access point of the high-quality video
                        // channel.
                        source = _camera.HighQualityAuxillaryRawVideoChannel == null ?
                            _camera.HighQualityVideoChannel.DecoderAccessPoint :
                            _camera.HighQualityAuxillaryRawVideoChannel.ChannelAccessPoint;
                        break;
                    case CameraStreamEnum.Low:
                        // With no auxiliary low channel, the low-quality channel access point is
                        // derived from the camera name and its decoder access point is looked up
                        // through the trading helper.
                        source = _camera.LowQualityAuxillaryRawVideoChannel == null ?
                            GrabberChannel.InvestigateDecoderAccessPoint(Utils.SourceAccessPoint2LowQualityChannelAccessPoint(_camera.Name), HostImpl.TradingHelper) :
                            _camera.LowQualityAuxillaryRawVideoChannel.ChannelAccessPoint;
                        break;
                }
                // Writing and marking the unit dirty only on a real change leaves the unit clean
                // when the computed source is the same as before.
                if (source != Unit.Value.Source)
                {
                    Unit.Value.Source = source;
                    Unit.Value.SetDirty();
                }
            }
            else if (e.PropertyName == "CameraStreamReadonly")
            {
                AVDetectorUnit avDetector = (AVDetectorUnit)Unit.Value;
                // A read-only stream is forced to High. If the unit raises PropertyChanged for
                // this assignment, the CameraStream branch then recomputes Source for the high
                // stream.
                if (avDetector.CameraStreamReadonly)
                {
                    avDetector.CameraStream = CameraStreamEnum.High;
                }
            }
            else if (e.PropertyName == "EnableExternalRealtimeRecognition")
            {
                AVDetectorUnit avDetector = (AVDetectorUnit)Unit.Value;
                // Only face recognition detectors react to this toggle. Each external recognizer
                // gets the camera added or removed by name.
                if (avDetector.IsFaceRecognitionDetector)
                {
                    if (avDetector.EnableExternalRealtimeRecognition)
                    {
                        foreach (var recognizer in HostImpl.ExternalFaceRecognizers)
                        {
                            // Recognizers in the collection that are not
                            // RealtimeRecognizerExternal are skipped.
                            RealtimeRecognizerExternal externalRealtimeRecognizer = recognizer as RealtimeRecognizerExternal;
                            if (externalRealtimeRecognizer != null)
                            {
                                externalRealtimeRecognizer.Unit.Value.AddCamera(_camera.Name);
                            }
                        }
                    }
                    else
                    {
                        foreach (var recognizer in HostImpl.ExternalFaceRecognizers)
                        {
                            RealtimeRecognizerExternal externalRealtimeRecognizer = recognizer as RealtimeRecognizerExternal;
                            if (externalRealtimeRecognizer != null)
                            {
                                externalRealtimeRecognizer.Unit.Value.RemoveCamera(_camera.Name);
                            }
                        }
                    }
                }
            }
            else if (e.PropertyName == "EnableRealtimeRecognition")
            {
                AVDetectorUnit avDetector = (AVDetectorUnit)Unit.Value;
                // The registry follows the detector kind: face first, then neuro object, and
                // anything else is treated as LPR. The "Enabled" branch below instead requires
                // IsLprDetector for LPR.
                if (avDetector.IsFaceRecognitionDetector)
                {
                    if (avDetector.EnableRealtimeRecognition)
                        HostImpl.RealtimeRecognizer.Unit.Value.AddFaceCamera(_camera.Name);
                    else
                        HostImpl.RealtimeRecognizer.Unit.Value.RemoveFaceCamera(_camera.Name);
                }
                else if (avDetector.IsNeuroObjectExtractor)
                {
                    if (avDetector.EnableRealtimeRecognition)
                        HostImpl.RealtimeRecognizer.Unit.Value.AddNeuroObjectCamera(_camera.Name);
                    else
                        HostImpl.RealtimeRecognizer.Unit.Value.RemoveNeuroObjectCamera(_camera.Name);
                }
                else
                {
                    if (avDetector.EnableRealtimeRecognition)
                        HostImpl.RealtimeRecognizer.Unit.Value.AddLPRCamera(_camera.Name);
                    else
                        HostImpl.RealtimeRecognizer.Unit.Value.RemoveLPRCamera(_camera.Name);
                }
            }
            else if (e.PropertyName == "Enabled")
            {
                // A soft cast, so a unit that is not an AVDetectorUnit makes this branch do
                // nothing.
                AVDetectorUnit avDetector = Unit.Value as AVDetectorUnit;
                if (avDetector != null)
                {
                    // Registration changes only when realtime recognition is on. For example,
                    // Enabled=true with recognition off adds nothing, and Enabled=false with
                    // recognition off removes nothing.
                    if (avDetector.Enabled)
                    {
                        if (avDetector.EnableRealtimeRecognition)
                        {
                            if (avDetector.IsFaceRecognitionDetector)
                                HostImpl.RealtimeRecognizer.Unit.Value.AddFaceCamera(_camera.Name);
                            else if (avDetector.IsNeuroObjectExtractor)
                                HostImpl.RealtimeRecognizer.Unit.Value.AddNeuroObjectCamera(_camera.Name);
                            else if (avDetector.IsLprDetector)
                                HostImpl.RealtimeRecognizer.Unit.Value.AddLPRCamera(_camera.Name);
                        }
                    }
                    else if (avDetector.EnableRealtimeRecognition)
                    {
                        if (avDetector.IsFaceRecognitionDetector)
                            HostImpl.RealtimeRecognizer.Unit.Value.RemoveFaceCamera(_camera.Name);
                        else if (avDetector.IsNeuroObjectExtractor)
                            HostImpl.RealtimeRecognizer.Unit.Value.RemoveNeuroObjectCamera(_camera.Name);
                        else if (avDetector.IsLprDetector)
                            HostImpl.RealtimeRecognizer.Unit.Value.RemoveLPRCamera(_camera.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the type is null. Any exception, such as from an unloaded
        /// unit, is logged and also turns into an empty string.
        /// </summary>
        public string TypeName
        {
            get
            {
                try
                {
                    if (Unit.Value.DetectorType == null)
                    {
                        return string.Empty;
                    }
                    return Unit.Value.DetectorType.Id;
                }
                catch (Exception e)
                {
                    Log.Warn("Can't get detector type. Probably Unit is empty: {0}", e);
                    return "";
                }
            }
        }

        /// <summary>
        /// The first read runs acquireProperties under _lock. The internal list itself is returned,
        /// so the clearing in RemoveEventsRecursively is visible through it. If acquisition threw,
        /// the list holds only what was added before the failure, and the next read retries.
        /// </summary>
        public IEnumerable<IDetector2Event> Events
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                    {
                        acquireProperties();
                    }
                    return _events;
                }
            }
        }
        /// <summary>
        /// Uses the same lazy pattern as Events. This list holds non-occasional events that match
        /// none of the fixed data-stream names.
        /// </summary>
        public IEnumerable<ISceneDescription> SceneDescriptions
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                    {
                        acquireProperties();
                    }
                    return _sceneDescriptions;
                }
            }
        }
        /// <summary>
        /// Uses the same lazy pattern as Events. This list holds the "HumanBoneTargetList" stream
        /// when it is configured.
        /// </summary>
        public IEnumerable<IHumanBone> HumanBones
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                    {
                        acquireProperties();
                    }
                    return _humanBones;
                }
            }
        }
        /// <summary>
        /// Uses the same lazy pattern as Events. This list holds the "TemperatureMatrix" stream
        /// when it is configured.
        /// </summary>
        public IEnumerable<ITemperatureMatrix> TemperatureMatrices
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                    {
                        acquireProperties();
                    }
                    return _temperatureMatrices;
                }
            }
        }
        /// <summary>
        /// Uses the same lazy pattern as Events. This list holds the "DepthMask" stream when it is
        /// not an occasional event type.
        /// </summary>
        public IEnumerable<IDepthMask> DepthMasks
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                    {
                        acquireProperties();
                    }
                    return _depthMasks;
                }
            }
        }
        /// <summary>
        /// Reading this can trigger the whole acquisition, including creation of the masked-event
        /// subscription.
        /// </summary>
        public bool IsMasked
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                    {
                        acquireProperties();
                    }
                    return _isMasked;
                }
            }
        }

        /// <summary>
        /// Returns false without creating a getter when the detector has no masked event. Otherwise
        /// it creates one getter per detector, from a lazy over this unit and the domain's session
        /// id, and returns that getter's result for the requested value.
        /// </summary>
        public bool EnableMaskEvents(bool value)
        {
            // IsMasked takes _lock before _maskedLock is taken here, so the two locks are not held
            // together on this path.
            if (!IsMasked)
            {
                return false;
            }

            lock (_maskedLock)
            {
                if (_maskedGetter == null)
                {
                    _maskedGetter = new MaskedEventGetter(
                        new garvito.ngp.Common.Lazy<NgpApplicationUnit>(() => Unit.Value),
                        (_camera.Host.Domain as Domain).SessionId);
                }
                return _maskedGetter.GetMaskEvents(value);
            }
        }

        /// <summary>
        /// Raised from the multiplexer subscription only while a masked getter exists and reports
        /// that masked events are enabled.
        /// </summary>
        public event EventHandler<MaskedEventArgs> MaskedEvent;

        /// <summary>
        /// Can return null while acquisition keeps failing before investigateDetectors runs.
        /// </summary>
        public ITypedServiceProvider<IDetector2> Detectors
        {
            get
            {
                lock (_lock)
                {
                    if (!_propertiesAcquired)
                    {
                        acquireProperties();
                    }
                    return _detectors;
                }
            }
        }

        /// <summary>
        /// Audio when the helper classifies the detector type as audio, otherwise Video.
        /// </summary>
        public DetectorMediaTypeEnum MediaType
        {
            get
            {
                return DetectorHelpers.IsAudioDetector(Unit.Value.DetectorType) ? DetectorMediaTypeEnum.Audio : DetectorMediaTypeEnum.Video;
            }
        }


        public IVideoComponent Camera
        {
            get
            {
                return _camera;
            }
        }

        public bool IsEmbedded { get { return false; } }

        /// <summary>
        /// A child is active only while both it and its parent are active. A top-level detector
        /// uses the base state alone.
        /// </summary>
        public override bool IsActivated
        {
            get
            {
                if (_parentDetector == null)
                    return base.IsActivated;
                else
                    return base.IsActivated && _parentDetector.IsActivated;
            }
            protected set
            {
                base.IsActivated = value;
            }
        }

        public static readonly string[] LICENING_DETECTOR_TYPES = { "SceneDescription", "LPRDetector", "TvaFaceDetector", "SmokeDetector", "FireDetector", "PeopleCounter",
            "QueueDetector", "FaceEvasionDetector", "FaceTemperatureDetector", "PPEDetector", "NeuroTracker", "NeuroCounter", "VLFaceDetector"};

        #region private

        /// <summary>
        /// Rebuilds all five lists, then sorts each configured event. For example, a "FaceMask"
        /// event sets _isMasked and subscribes, an occasional event becomes a Detector2Event, and a
        /// non-occasional "HumanBoneTargetList" goes into _humanBones. Order matters: the mask test
        /// comes before the occasional test, and the fixed data-stream names are checked only for
        /// non-occasional types.
        /// </summary>
        private void acquireProperties()
        {
            try
            {
                _sceneDescriptions = new List<ISceneDescription>();
                _humanBones = new List<IHumanBone>();
                _temperatureMatrices = new List<ITemperatureMatrix>();
                _events = new List<IDetector2Event>();
                _depthMasks = new List<IDepthMask>();
                var eventConfigs = Unit.Value.Events;
                foreach (EventConfig eventConfig in eventConfigs)
                {
                    // ToLower makes the mask test case-insensitive, while the DepthMask exclusion
                    // compares the exact name, so only "DepthMask" spelled exactly is kept out of
                    // the masked branch.
                    if (eventConfig.Name.ToLower().Contains("mask") && eventConfig.Name != "DepthMask")
                    {
                        // A second masked event only logs a warning, so there is at most one
                        // subscription per acquisition.
                        if (_isMasked)
                        {
                            Log.Warn("Masked event type has been registered more than once for the detector");
                            continue;
                        }
                        _isMasked = true;
                        // Subscribes on the multiplexer under this detector's Name.
                        _maskedEventsSubscr = HostImpl.MultiplexerEvents.Subscribe<MaskedEventArgs>(Name,
                            (sender, args) =>
                            {
                                if (_isMasked)
                                {
                                    // Copying the handler to a local keeps the null check and the
                                    // call on the same delegate.
                                    var handler = MaskedEvent;
                                    if (handler != null)
                                    {
                                        bool haveSubscribers = false;
                                        // The enabled state is read under _maskedLock, but the
                                        // handler is called after the lock is released, so
                                        // subscribers run without _maskedLock held.
                                        lock (_maskedLock)
                                        {
                                            if (_maskedGetter != null && _maskedGetter.MaskedEventsIsEnabled)
                                            {
                                                haveSubscribers = true;
                                            }
                                        }
                                        if (haveSubscribers)
                                        {
                                            handler(sender, args);
                                        }
                                    }
                                }
                            });
                    }
                    else if (DetectorHelpers.IsOccasionalEvent(eventConfig.Type))
                    {
                        
                        // Two-phase event types get the Event phase and all other occasional types
                        // get Plain. The camera and this detector's Name identify the event
                        // supplier.
                        _events.Add(new Detector2Event(eventConfig.Name, 
                            eventConfig.LocalizedName,
                            _camera,
                            Name,
                            DetectorHelpers.IsTwoPhaseEvent(eventConfig.Type) ? NotificationPhaseType.Event : NotificationPhaseType.Plain));
                    }
                    else
                    {
                        // Non-occasional events go to a specific list by exact name, and any other
                        // name becomes a scene description.
                        if (eventConfig.Name == "HumanBoneTargetList")
                        {
                            _humanBones.Add(new HumanBone(eventConfig.Name));
                            continue;
                        }

                        if (eventConfig.Name == "TemperatureMatrix")
                        {
                            _temperatureMatrices.Add(new TemperatureMatrix(eventConfig.Name));
                            continue;
                        }

                        if (eventConfig.Name == "DepthMask")
                        {
                            _depthMasks.Add(new DepthMask(eventConfig.Name));
                            continue;
                        }

                        _sceneDescriptions.Add(new SceneDescription(eventConfig.Name));
                    }
                }
                // Runs before the flag is set, so if child discovery throws, the flag stays false
                // and the next property read repeats the whole acquisition.
                investigateDetectors();
                _propertiesAcquired = true;
            }
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, so the getter that triggered
                // acquisition still returns the current field values.
                Log.Warn(ex, "acquireProperties Failed!");
            }

        }

        /// <summary>
        /// Creates a new provider each time it runs. Child offers are looked up only when at least
        /// one data-stream list is non-empty, so a detector with only occasional or masked events
        /// gets an empty provider.
        /// </summary>
        private void investigateDetectors()
        {
            _detectors = new Detector2ServiceProvider(this);
            bool isSceneDescriptor = _sceneDescriptions.Count > 0;
            bool isHumanSkeleton = _humanBones.Count > 0;
            bool isTemperatureMatrix = _temperatureMatrices.Count > 0;
            bool isDepthMask = _depthMasks.Count > 0;

            if (isSceneDescriptor || isHumanSkeleton || isTemperatureMatrix || isDepthMask)
            {
                Offer[] offers = HostImpl.TradingHelper.GetApplicationOffersByPredicate(
                    ThOfferType.Make("DetectorEventSupplier"),
                    offer =>
                    {
                        if (Trading.ContainsProperty(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR))
                        {
                            // A substring test: an offer matches when its parent-detector value
                            // appears anywhere inside this detector's Name. Offers without that
                            // property never match.
                            return Name.Contains(Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR, false).ToString());
                        }

                        return false;
                    });

                foreach (var offer in offers)
                {
                    // Both values are read with "as string", so a non-string property gives null.
                    string mediaSource = Trading.GetPropertyValue(offer, "media_source", false) as string;
                    var appName = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.ACCESS_POINT, false) as string;
                    // Each child gets this detector as its parent. Its AppDataDetectorUnit is
                    // built only when its lazy unit is first used.
                    _detectors.Add(new Detector2(_camera, mediaSource, appName,
                        new garvito.ngp.Common.Lazy<Detector2BaseUnit>(() =>
                        {
                            return new AppDataDetectorUnit(HostImpl.AdminHelper, Utils.GenerateApplicationName(appName), HostImpl.TradingHelper, 
                                (ILicenseRestrictionCheckerInternal)HostImpl.Domain.LicenseRestrictionChecker);
                        }), this));
                }
            }
        }

        #endregion

        /// <summary>
        /// Gathers the triggers from this detector and all its children, then removes their rules
        /// in one call. A failure there is logged and does not stop the deletion.
        /// </summary>
        internal void OnDeleting()
        {
            // Получим список правил, для последующего удаления
            List<IAutomaticRulesTrigger> triggers = new List<IAutomaticRulesTrigger>();
            RemoveEventsRecursively(ref triggers);

            if (triggers.Count > 0)
            {
                try
                {
                    HostImpl.RulesPersistenceHelper.RemoveRulesForGroup(triggers);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Рекурсивное собирает события. При этом события этого детектора удаляются из событий,
        /// прицепленных к правилам.
        /// </summary>
        protected void RemoveEventsRecursively(ref List<IAutomaticRulesTrigger> triggers)
        {
            // Re-entering _lock through the Detectors and Events getters works because Monitor
            // locks can be re-entered by the same thread. Each child locks its own _lock.
            lock (_lock)
            {
                if (Detectors != null)
                    foreach (Detector2 channel in Detectors)
                    {
                        channel.RemoveEventsRecursively(ref triggers);
                    }
                else
                    Log.Error("Detectors provider is null!");
                // The events are handed to the caller before the list is cleared, so the triggers
                // list keeps the event objects.
                triggers.AddRange(Events);

                // _propertiesAcquired stays true, so Events returns an empty list from now on
                // instead of rebuilding it.
                _events.Clear();
            }
        }

        protected override void OnConfigurationRemoved()
        {
            // Removes this detector from the camera's detector collection by Name.
            _camera.Detectors.Remove(Name);
        }

        /// <summary>
        /// For realtime-recognizable AV units, appends the realtime recognizer's unit and each
        /// RealtimeRecognizerExternal unit to the given list. It returns that same list and leaves
        /// it unchanged for other units.
        /// </summary>
        protected override List<IUnit> CollectComponentUnits(List<IUnit> listToChain)
        {
            // realtime_recognizer
            if (Unit.Value is AVDetectorUnit)
            {
                if (((AVDetectorUnit)Unit.Value).IsRealtimeRecognizeble)
                {
                    listToChain.AddRange(new IUnit[]
                    {
                        HostImpl.RealtimeRecognizer.Unit.Value
                    });

                    listToChain.AddRange(HostImpl.ExternalFaceRecognizers.Where(r => r is RealtimeRecognizerExternal).Select(r => ((RealtimeRecognizerExternal)r).Unit.Value).ToList());
                }
            }
            return listToChain;
        }

        /// <summary>
        /// Teardown order: the masked getter is disposed under its own lock, the status and
        /// Acquired subscriptions are removed, then the masked subscription and child provider are
        /// disposed under _lock, the property handlers are detached, and the base class runs last.
        /// </summary>
        protected override void OnDisposing()
        {
            lock (_maskedLock)
            {
                if (_maskedGetter != null)
                {
                    _maskedGetter.Dispose();
                }
            }
            HostImpl.Unsubscribe(detectorStatusChanged);
            Unit.Acquired -= unitAcquired;
            lock (_lock)
            {
                if (_maskedEventsSubscr != null)
                {
                    _maskedEventsSubscr.Dispose();
                }
                if (_detectors != null)
                {
                    _detectors.Dispose();
                }
            }
            if (Unit.IsAcquired)
            {
                Unit.Value.PropertyChanged -= unitPropertyChanged;
                Unit.Value.Saved -= unitSaved;
            }
            base.OnDisposing();
        }

        /// <summary>
        /// Вызывается при изменениях в детекторах. Если к каналу были добавлены именно детекторы,
        /// то после инвентаризации нужно инвентаризировать и определенные события этого детектора.
        /// </summary>
        private void detectorStatusChanged(SItemStatus itemStatus)
        {
            // Only ASTarted statuses are handled, and only after properties have been acquired.
            // Before that, the first acquisition finds existing children through
            // investigateDetectors.
            if (itemStatus.Status == EStatus.ASTarted && _propertiesAcquired)
            {
                // Looks up detector event supplier offers whose access point equals the started
                // item's name.
                Offer[] offers = HostImpl.TradingHelper.GetApplicationOffersByFieldValue(
                                             ThOfferType.Make("DetectorEventSupplier"),
                                             OffersPropertyNames.PropertyName.ACCESS_POINT, itemStatus.ItemName);

                if (offers.Length != 0)
                {
                    // Only the first matching offer is used.
                    Offer offer = offers[0];
                    string appName = offer.GetAccessPoint();
                    // The Exists check stops repeated start notifications from adding the same
                    // child twice. The parent test is the same substring match as in
                    // investigateDetectors.
                    if (!Detectors.Exists(appName) && Trading.ContainsProperty(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR)
                        && Name.Contains(Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.PARENT_DETECTOR, false).ToString()))
                    {
                        // The child is built the same way as in investigateDetectors, with its
                        // media source taken from the offer and this detector as its parent.
                        _detectors.Add(new Detector2(_camera, Trading.GetPropertyValue(offer, "media_source", false) as string, appName, 
                            new garvito.ngp.Common.Lazy<Detector2BaseUnit>(() =>
                            {
                                return new AppDataDetectorUnit(HostImpl.AdminHelper, Utils.GenerateApplicationName(appName),
                                    HostImpl.TradingHelper,
                                    (ILicenseRestrictionCheckerInternal) HostImpl.Domain.LicenseRestrictionChecker);
                            }), this));
                    }
                }
            }
        }
    }

    /// <summary>
    /// A minimal named component: Site is plain settable storage, and the name is fixed at
    /// construction.
    /// </summary>
    internal class Detector2BaseEvent : INamedComponent
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        /// <summary>
        /// Raises Disposed on every call and does no other cleanup.
        /// </summary>
        public void Dispose() { if (Disposed != null) Disposed(this, EventArgs.Empty); }
        private string _name;
        public Detector2BaseEvent(string name)
        {
            _name = name;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
    }

    /// <summary>
    /// One rule-triggering event of a detector. It records the camera, the supplier detector's
    /// name, the notification phase and the localized display name.
    /// </summary>
    internal class Detector2Event : Detector2BaseEvent, IDetector2Event, IAutomaticRulesTrigger
    {
        public Detector2Event(string name, string locName, IVideoComponent camera, string eventSupplierName, NotificationPhaseType phaseType)
            : base(name)
        {
            // Host is null when the camera's host is not a Host instance.
            Host = camera.Host as Host;
            Camera = camera;
            EventSupplierName = eventSupplierName;
            PhaseType = phaseType;
            LocalizedName = locName;
        }

        public IVideoComponent Camera { get; private set; }
        public Host Host { get; private set; }
        public string EventSupplierName { get; private set; }
        public NotificationPhaseType PhaseType { get; private set; }
        public string LocalizedName { get; private set; }

        private object _lockThis = new object();
        private AutomaticRulesTrigger _autoRulesTriggerImpl = null;
        /// <summary>
        /// Creates the trigger at most once under _lockThis, so concurrent callers of the two rule
        /// methods share one instance.
        /// </summary>
        private AutomaticRulesTrigger rulesTrigger
        {
            get
            {
                lock (_lockThis)
                {
                    if (_autoRulesTriggerImpl == null)
                        _autoRulesTriggerImpl = new AutomaticRulesTrigger(this);
                    return _autoRulesTriggerImpl;
                }
            }
        }

        public IMacro GetAutomaticRules()
        {
            return rulesTrigger.GetAutomaticRules();
        }

        public void SetAutomaticRules(IMacro macro)
        {
            rulesTrigger.SetAutomaticRules(macro);
        }
    }

    /// <summary>
    /// Id and Name read and write through the params unit's short and full display names, so
    /// setting them changes that unit.
    /// </summary>
    internal class Detector2Factory : IConfigurableFactoryMethod
    {
        public string Id { get { return _creatingUnit.DisplayNameShort; } set { _creatingUnit.DisplayNameShort = value; } }
        public string Name { get { return _creatingUnit.DisplayName; } set { _creatingUnit.DisplayName = value; } }
        public string ServerId { get; set; }

        public ISettings CreateParameters { get { return _settings; } }

        private readonly Detector2FactoryParams _creatingUnit;
        private readonly Detector2ServiceProvider _provider;
        private readonly Settings _settings;

        /// <summary>
        /// Always reports UsedAsItem.
        /// </summary>
        public UnitCreationFlags CreationFlags { get { return UnitCreationFlags.UsedAsItem; } }

        public Detector2Factory(Detector2ServiceProvider provider, Detector2FactoryParams unit)
        {
            _provider = GuardBl.ArgumentNotNull(provider, "provider");
            _creatingUnit = GuardBl.ArgumentNotNull(unit, "unit");
            // The settings are built from the same params object that Create later hands to the
            // provider.
            _settings = new Settings(_creatingUnit);
        }

        public void Create()
        {
            Create(null);
        }

        /// <summary>
        /// Forwards a constant name string, the params unit and the callback to the provider. The
        /// parameterless Create passes a null callback.
        /// </summary>
        public void Create(ComponentCreationParameters callback)
        {
            _provider.Create("someName_uslessParam", _creatingUnit, callback);
        }
    }
}
