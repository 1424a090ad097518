/*
 * Manages the collection of detectors that hang off one video component: either detectors attached
 * to the camera's audio/video channel, or child detectors that consume the app-data endpoints of a
 * parent detector. A null source array selects the first mode, and the constructors build a bit
 * mask of creatable detector kinds that CreateFactoryMethod hands to the factory. Create builds
 * and saves a new unit, or registers an embedded one on the channel unit, and Delete reverses that
 * across VMDA databases, nested detectors, recognizers and the host. When the camera's unit is
 * acquired, the provider subscribes to the IP device's Loaded event and mirrors the channel unit's
 * detectors as EmbeddedDetector2 items. The shared _lock serialises every change to the channel
 * unit's detector collection.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// List of detectors of AV channel (Embedded), parent detector
    /// (Detector not Embedded), or app data
    /// </summary>
    internal class Detector2ServiceProvider : TypedServiceProvider<IDetector2>
    {
        /// <summary>
        /// Assigned only when the component is a Camera and no sources were given; it stays null
        /// for app-data providers, which makes embeddedDetectorsSupportedTypes return an empty
        /// list.
        /// </summary>
        garvito.ngp.Common.Lazy<VideoChannelUnit> _videoChannelUnit;
        readonly IVideoComponentInternal _camera;
        /// <summary>
        /// Set only by the parent-detector constructor; while it is non-null,
        /// updateEmbeddedDetectors returns without doing anything.
        /// </summary>
        readonly IDetector2 _parentDetector;
        readonly string _holderName;
        /// <summary>
        /// Null marks an audio/video provider (see isAVDetectorProvider); any non-null array, even
        /// an empty one, marks an app-data provider.
        /// </summary>
        readonly TypedEndpoint[] _sources;
        /// <summary>
        /// Held by Create, updateEmbeddedDetectors and deleteEmbeddedDetector while they read or
        /// change the channel unit's detector collection.
        /// </summary>
        readonly object _lock = new object();

        /// <summary>
        /// Bits are ORed in by both constructors and passed unchanged into Detector2FactoryParams.
        /// </summary>
        int _detectorCreationMask = 0;

        /// <summary>
        /// Sets the holder name to the camera name; the parent-detector constructor overwrites it
        /// afterwards.
        /// </summary>
        public Detector2ServiceProvider(IVideoComponentInternal camera, TypedEndpoint[] sources = null)
        {
            _holderName = camera.Name;
            _camera = camera;
            _sources = sources;

            // Only a component with no sources can own embedded detectors, so the unit
            // subscription is set up only here.
            if (_sources == null || _sources.Length == 0)
            {
                if (camera is Camera)
                {
                    var cameraAsOneVideoChannel = camera as Camera;
                    _videoChannelUnit = cameraAsOneVideoChannel.Unit; // create unit
                    // Subscribing first and then testing IsAcquired covers a unit that was already
                    // acquired before the handler was attached.
                    _videoChannelUnit.Acquired += unitAcquired;
                    if (_videoChannelUnit.IsAcquired)
                        unitAcquired();
                }

            }            

            // Audio/video mode sets bit 1, and adds bit 2 only when the underlying IpDevice lists
            // at least one microphone.
            if (isAVDetectorProvider())
            {
                _detectorCreationMask |= 1;
                if (_camera is Camera)
                {
                    var ipCam = (_camera as Camera).IpDevice as IpDevice;
                    if (ipCam != null)
                    {
                        // MoveNext on a fresh enumerator only tests whether the sequence is
                        // non-empty, without counting it.
                        if (ipCam.EquipmentRaw.Microphones.GetEnumerator().MoveNext())
                            _detectorCreationMask |= 2;
                    }
                }

            }
            else
            {
                // One bit per endpoint type, with 128 for any other type. For example, endpoints
                // of types FRAGMENT_DESCRIPTION and VMDA give 256 | 128 = 384.
                foreach (TypedEndpoint endpoint in _sources)
                {
                    switch (endpoint.type)
                    {
                        case AppDataType.FRAGMENT_DESCRIPTION:
                            _detectorCreationMask |= 256;
                            break;
                        case AppDataType.HUMAN_SKELETON:
                            _detectorCreationMask |= 512;
                            break;
                        case AppDataType.HUMANBONE:
                            _detectorCreationMask |= 4096;
                            break;
                        case AppDataType.AGENT_AFFECT:
                            _detectorCreationMask |= 8192;
                            break;
                        default:
                            _detectorCreationMask |= 128;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Chains to the main constructor with the parent unit's endpoints. Because that array is
        /// non-null, this provider always runs in app-data mode.
        /// </summary>
        public Detector2ServiceProvider(IDetector2 parentDetector)
            :this(parentDetector.Camera as IVideoComponentInternal,
                    parentDetector.IsEmbedded ? ((EmbeddedDetector2)parentDetector).Unit.Value.GetEndpoints()
                                              : ((Detector2)parentDetector).Unit.Value.GetEndpoints())
        {
            _holderName = parentDetector.Name;
            // Lower-cased substring tests, so one type name can set several bits. Bit 256 is the
            // same bit that a FRAGMENT_DESCRIPTION endpoint sets.
            if (parentDetector.TypeName.ToLower().Contains("face"))
                _detectorCreationMask |= 4;
            if (parentDetector.TypeName.ToLower().Contains("neurotracker"))
                _detectorCreationMask |= 2048;
            if (parentDetector.TypeName.ToLower().Contains("scenedescription"))
                _detectorCreationMask |= 1024;
            if (parentDetector.TypeName.ToLower().Contains("posedetector"))
                _detectorCreationMask |= 256;

            _parentDetector = parentDetector;
        }

        /// <summary>
        /// Returns null when the factory parameters end up with no type names, so callers must
        /// handle a missing factory.
        /// </summary>
        public override IConfigurableFactoryMethod CreateFactoryMethod()
        {
            Detector2FactoryParams p = null;
            if (isAVDetectorProvider())
                p = new Detector2FactoryParams(embeddedDetectorsSupportedTypes(), _detectorCreationMask);
            else
            {
                // In app-data mode the factory also receives the type names of the parent's
                // existing child detectors.
                p = new Detector2FactoryParams(embeddedDetectorsSupportedTypes(),
                                               _detectorCreationMask,
                                               new List<IDetector2>(_parentDetector.Detectors)
                                                    .ConvertAll(d => d.TypeName)); ;
            }
            if (p.TypeNameEnum.Count == 0) return null;
            return new Detector2Factory(this, p);
        }

        /// <summary>
        /// In app-data mode, refuses the add and logs when every source endpoint is null or empty;
        /// audio/video providers skip the check.
        /// </summary>
        public override void Add(IComponent component, string name)
        {
            if (_sources != null)
            {
                if (_sources.FirstOrDefault(s => !string.IsNullOrEmpty(s.endpoint)) == null)
                {
                    Log.Error("the {0} item creation doesn't make sense because the _source is empty", name);
                    return;
                }                
            }
            base.Add(component, name);
        }

        /// <summary>
        /// createParams[0] must be a Detector2FactoryParams; an optional createParams[1] is handed
        /// to callCallback. On bad parameters the method logs and returns without throwing.
        /// </summary>
        public override void Create(string name, params object[] createParams)
        {
            Log.Info("CreateDetector for <{0}>", _camera.Name);
            if (createParams.Length < 1) { Log.Error("Incorrect detector creation params!"); return; }
            var detectorMmss = createParams[0] as Detector2FactoryParams;
            if (detectorMmss == null) { Log.Error("Incorrect detector creation params!"); return; }

            // Only types listed in LICENING_DETECTOR_TYPES are checked, with a restriction of
            // count 1 built from the parsed feature type and vendor.
            if (Detector2.LICENING_DETECTOR_TYPES.Contains(detectorMmss.DetectorType.Id))
                ((LicenseRestrictionChecker)_camera.Host.Domain.LicenseRestrictionChecker).CheckFeatureRestriction(_camera.Host.Name, new Restriction(License.ParseLicensedFeatureType(detectorMmss.DetectorType.Id), 1, License.ParseLicensedFeatureVendor(detectorMmss.DetectorType.Id)));

            Host host = _camera.Host as Host;
            BaseUnit newUnit = null;
            if (isAVDetectorProvider())
            {
                // These defaults stay in place for audio detectors: base channel true,
                // multi-stream false.
                bool isBaseVideoChannel = true;
                bool isAvMultiChannel = false;
                if (Drarerex.Ngp.BusinessLayer.Configuration.Parser.Terms.DetectorHelpers.IsVideoDetector(detectorMmss.DetectorType))
                {
                    isAvMultiChannel = _camera.IsMultiStreamAvailable;
                }

                string decoderAccessPoint = string.Empty;

                if (Drarerex.Ngp.BusinessLayer.Configuration.Parser.Terms.DetectorHelpers.IsVideoDetector(detectorMmss.DetectorType))
                { 
                    // No low quality stream available
                    bool hasNoLowStream = _camera.LowQualityAuxillaryRawVideoChannel == null;
                    bool hasNoHighStream = _camera.HighQualityAuxillaryRawVideoChannel == null;

                    // isBaseVideoChannel determines if the VMDA is in file mode or in channel mode
                    isBaseVideoChannel = _camera.HighQualityVideoChannel.ChannelAccessPoint == _camera.LowQualityVideoChannel.ChannelAccessPoint && hasNoLowStream;

                    // Prefers the auxiliary raw channel when it exists, and otherwise uses the
                    // regular channel's decoder. For example, with separate access points and no
                    // low auxiliary stream, the result is
                    // LowQualityVideoChannel.DecoderAccessPoint.
                    decoderAccessPoint = !isBaseVideoChannel
                        ? hasNoLowStream ? _camera.LowQualityVideoChannel.DecoderAccessPoint : _camera.LowQualityAuxillaryRawVideoChannel.ChannelAccessPoint
                        : hasNoHighStream ? _camera.HighQualityVideoChannel.DecoderAccessPoint : _camera.HighQualityAuxillaryRawVideoChannel.ChannelAccessPoint;
                }
                else if (Drarerex.Ngp.BusinessLayer.Configuration.Parser.Terms.DetectorHelpers.IsAudioDetector(detectorMmss.DetectorType))
                {
                    // audio

                    if (_camera.Equipment.Microphones.GetEnumerator().MoveNext())
                        decoderAccessPoint = _camera.Equipment.Microphones.First().DecoderAccessPoint;
                    else
                    {
                        Log.Error("Can't create audio detector! The camera {0} does not have microphones(ip device does not provides audio sources assotiated with this video channel)", _camera.Name);
                        // An audio detector needs a microphone; here the first microphone's
                        // decoder access point is used, and without one nothing is created.
                        return;
                    }
                }

                // Tries first to create the detector inside the channel unit, using the supported
                // factory whose type name matches the detector type id exactly (ordinal
                // comparison).
                lock (_lock)
                {
                    if (_videoChannelUnit != null)
                    {
                        IUnitCollectionItemFactory supportedDtector = _videoChannelUnit.Value.Detectors.SupportedTypes.FirstOrDefault(f => f.TypeName.Equals(detectorMmss.DetectorType.Id, StringComparison.Ordinal));
                        if (supportedDtector != null)
                        {
                            var createdDetector = supportedDtector.CreateInstance() as DeviceDetectorUnit;
                            if (createdDetector != null)
                            {
                                _videoChannelUnit.Value.Detectors.Add(createdDetector.Guid, createdDetector);
                                newUnit = createdDetector;
                            }
                        }
                    }
                }

                // Falls back to a standalone AVDetectorUnit when there is no channel unit, no
                // matching factory, or the instance is not a DeviceDetectorUnit.
                if (newUnit == null)
                {
                    UnitProperty runInSepProc;
                    detectorMmss.DetectorType.Properties.TryGetValue(detectorMmss.DetectorType.Id + "/RunInSeparateProcess", out runInSepProc);
                    // The flag comes from the property's DefaultValue under the key "<type
                    // id>/RunInSeparateProcess"; a missing property means false.
                    var standaloneGroupedDetectors = runInSepProc != null ? (int)runInSepProc.DefaultValue != 0 : false;                    
                    newUnit = new AVDetectorUnit(_camera.Name, decoderAccessPoint, createDetectorId<AVDetectorUnit>(host),
                                               detectorMmss.AddonModuleName, detectorMmss.AddonModuleVersion, detectorMmss.DetectorType.Id,
                                               host.MainEventChannelAccessPoint, host.AdminHelper, isBaseVideoChannel, isAvMultiChannel, standaloneGroupedDetectors, host.Domain.LicenseRestrictionChecker, host.TradingHelper);

                }

            }
            else
            {

                // Counts existing children of the same type. For example, with MaxCount 1 and one
                // such child already present, creation is refused.
                int getImplementationCount = _parentDetector.Detectors.Count(d => d.TypeName == detectorMmss.DetectorType.Id);
                if (getImplementationCount >= detectorMmss.DetectorType.MaxCount)
                {
                    Log.Error("Can't create detector because the {0} can't be more than {1}", detectorMmss.DetectorType.Id, detectorMmss.DetectorType.MaxCount);
                    return;
                }

                // Picks the first source whose type matches the detector's declared input type; a
                // null or empty endpoint aborts creation.
                AppDataType requiredSourceType = AppDataUtils.GetInputAppDataType(detectorMmss.DetectorType.Input);
                var singleSource = _sources.FirstOrDefault(s => s.type == requiredSourceType);
                if (singleSource == null || string.Empty == singleSource.endpoint)
                {
                    Log.Error("[AppData, HumanBone]DetectorUnit can't be created because it's source is null or empty");
                    return;
                }

                UnitProperty useParentsSource;
                detectorMmss.DetectorType.Properties.TryGetValue(detectorMmss.DetectorType.Id + "/UseParentsSource", out useParentsSource);
                // Stays null when the property is absent, and only a true value passes the
                // parent's MediaSource on to the new unit.
                bool? useParentMediaSource = (useParentsSource != null) ? (int)useParentsSource.DefaultValue != 0 : default(bool?);

                string mediaSource = null;
                if (useParentMediaSource == true)
                    mediaSource = _parentDetector.MediaSource;

                newUnit = new AppDataDetectorUnit(_camera.Name, singleSource.endpoint, createDetectorId<AppDataDetectorUnit>(host), detectorMmss.AddonModuleName, detectorMmss.AddonModuleVersion, detectorMmss.DetectorType.Id, host.MainEventChannelAccessPoint, host.AdminHelper, host.TradingHelper, host.Domain.LicenseRestrictionChecker, mediaSource);
            }            
            // The display names are set before the callback runs, and the unit is saved only after
            // the callback returns.
            newUnit.DisplayName = detectorMmss.DisplayName;
            newUnit.DisplayNameShort = detectorMmss.DisplayNameShort;

            callCallback(newUnit, createParams);

            newUnit.Save();
        }

        /// <summary>
        /// Works in this order: VMDA markup, nested detectors (recursively), recognizer links,
        /// execution, the host object, and finally removal from this provider.
        /// </summary>
        public override void Delete(IDetector2 detector)
        {
            // delete detector markup from vmda database  
            foreach (IVmdaDatabase vmdaDb in detector.Host.VmdaDatabases)
            {
                // Walks a snapshot of the sources, so removals inside the loop go to the database
                // unit's own collection and not to the list being walked.
                var sourcesToRemove = new List<IVmdaSource>(vmdaDb.Sources);
                sourcesToRemove.ForEach(s =>
                {
                    if (s.ParentDetector == detector.Name)
                    {
                        var pVmdaDb = vmdaDb as VmdaDatabase;
                        var endpoints = detector.IsEmbedded ? (detector as EmbeddedDetector2).Unit.Value.GetEndpoints()
                       : (detector as Detector2).Unit.Value.GetEndpoints();

                        string endpoint = String.Empty;

                        foreach (var ep in endpoints)
                        {
                            switch (ep.type)
                            {
                                // These three endpoint types carry VMDA markup; the schema is
                                // cleaned up only when the source was actually removed.
                                case AppDataType.VMDA:
                                case AppDataType.FRAGMENT_DESCRIPTION:
                                case AppDataType.HUMAN_SKELETON:
                                    endpoint = ep.endpoint;
                                    if (pVmdaDb.Unit.Value.Sources.Remove(endpoint))
                                        pVmdaDb.Cleanup(endpoint, "vmda_schema");
                                    break;
                            }
                        }

                        // Runs once for each source whose ParentDetector matches the deleted
                        // detector's name.
                        pVmdaDb.Unit.Value.Save();


                    }
                });
            }

            // mark for deletion nested detectors
            if (detector.Detectors != null)
                foreach (var dtr in detector.Detectors)
                    Delete(dtr);
            else
                Log.Error("Detectors provider is null!");


            // Embedded detectors are also removed from the channel unit; non-embedded ones are
            // unlinked from recognizers when they are face or LPR detectors.
            if (detector.IsEmbedded)
            {
                ((EmbeddedDetector2)detector).OnDeleting();
                deleteEmbeddedDetector(detector as EmbeddedDetector2);
            }
            else
            {
                var detectorAsAvDetector = (detector as Detector2);
                var avDetectorUnit = detectorAsAvDetector.Unit.Value as AVDetectorUnit;

                // A unit without a detector type skips the recognizer cleanup but still receives
                // OnDeleting.
                if (avDetectorUnit != null && avDetectorUnit.DetectorType != null)
                {
                    var h = (detectorAsAvDetector.Host as Host);
                    if (avDetectorUnit.IsFaceRecognitionDetector)
                    {
                        // Face detectors are removed from the host recognizer and from every
                        // external recognizer that is a RealtimeRecognizerExternal.
                        h.RealtimeRecognizer.Unit.Value.RemoveFaceCamera(_camera.Name);
                        h.RealtimeRecognizer.Unit.Value.Save();

                        foreach (var cu in h.ExternalFaceRecognizers)
                        {
                            var externalRecognizer = cu as RealtimeRecognizerExternal;
                            if (externalRecognizer != null)
                            {
                                externalRecognizer.Unit.Value.RemoveCamera(_camera.Name);
                                externalRecognizer.Unit.Value.Save();
                            }
                        }
                    }
                    else if (avDetectorUnit.IsLprDetector)
                    {
                        h.RealtimeRecognizer.Unit.Value.RemoveLPRCamera(_camera.Name);
                        h.RealtimeRecognizer.Unit.Value.Save();
                    }
                }
                detectorAsAvDetector.OnDeleting();
            }            

            // Only standalone detectors own a host process and an admin object; embedded ones live
            // inside the channel unit.
            if (!detector.IsEmbedded)
            {
                Host host = (_camera.Host as Host);
                host.AdminHelper.ExecutionManager.Stop(detector.Name, false);
                host.AdminHelper.DeleteObject(detector.Name);
            }

            (_camera.Host as Host).HeatMapBuilderImpl.Unit.Value.Save();

            // Removed from this collection last, after all external references have been cleaned
            // up.
            Remove(detector);
        }

        /// <summary>
        /// Runs only when a second creation parameter exists; a value of the wrong type is logged
        /// as a warning and ignored.
        /// </summary>
        void callCallback(BaseUnit body, params object[] createParams)
        {
            if (createParams.Length > 1)
            {
                var callback = createParams[1] as ComponentCreationParameters;
                if (callback == null) { Log.Warn("Incorrect callback param!"); return; }
                callback(new ComponentCreationParametersImpl(body, typeof(IDetector2)));
            }
        }

        /// <summary>
        /// Builds the new unit's id from the host and the application type of T.
        /// </summary>
        static string createDetectorId<T>(Host host) where T : NgpApplicationUnit
        {
            return host.CreateUid(NgpApplicationUnit.GetNgpType<T>());
        }

        /// <summary>
        /// Called once the camera unit is acquired; it defers the detector sync until the IP device
        /// unit reports Loaded.
        /// </summary>
        void unitAcquired()
        {
            var ipd = (_camera as Camera).ServiceComponent as IpDevice;
            ipd.Unit.Value.Loaded += updateEmbeddedDetectors;
        }

        /// <summary>
        /// Reconciles this provider with the channel unit's detector list, in two passes under
        /// _lock.
        /// </summary>
        void updateEmbeddedDetectors(object sender, EventArgs args)
        {
            if (_parentDetector != null) return;
            lock (_lock)
            {

                // 1. iterate through the video channel unit detectors
                foreach (var channelDetector in _videoChannelUnit.Value.Detectors)
                {
                    var detectorHolderName = channelDetector.GetUid();
                    // Skips the entry whose uid equals this provider's holder name.
                    if (_holderName == detectorHolderName) continue;

                    EmbeddedDetector2 detector = Lookup(detectorHolderName) as EmbeddedDetector2;
                    if (detector != null)
                    {
                        // A wrapper whose unit instance differs from the channel's current one is
                        // dropped, so the Exists check below recreates it.
                        if (detector.Unit.Value != channelDetector)
                        {
                            Log.Debug("Try remove embedded detector to recreate {0}", detector.Name);
                            Remove(detector.Name);
                            detector.Dispose();
                        }
                    }

                    // Uses Find by Guid to confirm the entry still exists before building the
                    // wrapper; components that are not Camera get no wrapper.
                    if (!Exists(detectorHolderName))
                    {
                        var channelUnit = _videoChannelUnit.Value.Detectors.Find(channelDetector.Guid);
                        if (channelUnit != null)
                        {
                            var camera = _camera as Camera;
                            if (camera != null)
                            {
                                detector = new EmbeddedDetector2(camera, channelUnit);
                                Add(detector);
                                Log.Debug("Embedded detector {0} added", detector.Name);
                            }
                        }
                    }
                }

                // 2. remove all detector which video channel didn't have
                var detectorToRemove = (from ed in this.OfType<EmbeddedDetector2>() where !_videoChannelUnit.Value.Detectors.Contains(ed.Unit.Value.Guid) select ed).ToList();
                // The query is materialised with ToList first, so removing items does not disturb
                // the enumeration over this collection.
                foreach (var ed in detectorToRemove)
                {
                    Log.Debug("EmbeddedDetector Remove {0}", ed.Name);
                    Remove(ed.Name);
                    ed.Dispose();
                }
            }


        }

        /// <summary>
        /// Adapts the event signature to the parameterless overload.
        /// </summary>
        void unitAcquired(object sender, EventArgs e)
        {
            unitAcquired();
        }

        /// <summary>
        /// Returns an empty list when there is no channel unit, which is the case for app-data
        /// providers and for non-Camera components.
        /// </summary>
        IEnumerable<IUnitCollectionItemFactory> embeddedDetectorsSupportedTypes()
        {
            if (_videoChannelUnit == null)
                return new List<IUnitCollectionItemFactory>(); // manual detector creation
            return _videoChannelUnit.Value.Detectors.SupportedTypes;
        }

        /// <summary>
        /// Removes the unit by Guid, marks the channel unit dirty and saves it; a LazyNullException
        /// is logged as a warning and not rethrown.
        /// </summary>
        void deleteEmbeddedDetector(EmbeddedDetector2 detector)
        {
            lock (_lock)
            {
                try
                {
                    _videoChannelUnit.Value.Detectors.Remove(detector.Unit.Value.Guid);
                    _videoChannelUnit.Value.SetDirty();
                    _videoChannelUnit.Value.Save();
                }
                catch (LazyNullException ex)
                {
                    Log.Warn("Exception during deleting of embedded detector {0}", ex);
                }
            }
        }

        /// <summary>
        /// True only for a null source array; an empty array still counts as app-data mode.
        /// </summary>
        bool isAVDetectorProvider()
        {
            return _sources == null;
        }

        /// <summary>
        /// Detaches the event handlers attached for the channel unit before base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (_videoChannelUnit != null)
            {
                (_camera as Camera).Unit.Acquired -= unitAcquired;
                if (_videoChannelUnit.IsAcquired)
                    _videoChannelUnit.Value.NgpApplication.Loaded -= updateEmbeddedDetectors;
            }
            base.Dispose();
        }
    }
}
