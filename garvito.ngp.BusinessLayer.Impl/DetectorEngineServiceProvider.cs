/*
 * Manages the detector engines of one camera. It builds factory methods that create new engines,
 * or new detectors inside existing engines, and leaves out types that may not be created. It also
 * deletes engines from the server configuration. Engine creation runs from CreateFactoryMethod
 * through the nested ConfigurableFactoryMethod to Create, which builds a DetectorEngineUnit with
 * CreateDetectorEngineUnit, shows the engine and each auto-created detector to an optional
 * callback, and saves the unit. Detector creation runs through CreateFactoryMethodForDetector and
 * UnbindDetectorFactoryMethod, which hand off to the detector provider of the engine whose type
 * matches.
 */
namespace garvito.ngp.BusinessLayer.Impl {
    #region Usings

    using System;
    using System.Collections.Generic;

    using ConfiguratorInterface;

    using garvito.ngp.Common;
    using garvito.ru.InfraServer;

    using Drarerex.Ngp.BusinessLayer;
    using Drarerex.Ngp.BusinessLayer.Configuration;
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
    using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;

    #endregion

    /// <summary>
    /// Enumerating this provider yields its current IDetectorEngine instances, which the existence
    /// checks and the detector factory scan.
    /// </summary>
    internal class DetectorEngineServiceProvider : TypedServiceProvider<IDetectorEngine>, IDetectorEngineServiceProvider {
        #region Constants

        /// <summary>
        /// New engines are saved disabled; Create assigns this before calling Save.
        /// </summary>
        private const bool DEFAULT_STARTUP_ENABLED = false;

        #endregion
        #region Fields

        private readonly IAdminClientHelper _adminHelper;
        /// <summary>
        /// The camera whose host, microphones, name and decompressed video channel are used for
        /// every engine unit built here.
        /// </summary>
        private readonly Camera _camera;

        #endregion
        #region Constructors

        public DetectorEngineServiceProvider(IAdminClientHelper adminHelper, Camera camera) {
            _camera = camera.ArgumentNotNull("camera");
            _adminHelper = adminHelper.ArgumentNotNull("adminHelper");
        }

        #endregion

        #region Class

        /// <summary>
        /// Exposes a DetectorEngineFactoryParams as a factory method for a single engine. Id and
        /// Name edit the params in place, so the values a caller sets are the ones Create passes
        /// on.
        /// </summary>
        private class ConfigurableFactoryMethod : IConfigurableFactoryMethod<IDetectorEngine> {
            #region Fields

            private readonly Settings _settings;
            private readonly DetectorEngineFactoryParams _unit;
            private readonly DetectorEngineServiceProvider _provider;

            #endregion

            #region Constructors

            public ConfigurableFactoryMethod(
                 DetectorEngineServiceProvider provider,
                 DetectorEngineFactoryParams unit) {
                _provider = provider.ArgumentNotNull("provider");
                _unit = unit.ArgumentNotNull("unit");
                // Settings is built over the same params object that Id, Name and Create read.
                _settings = new Settings(_unit);
            }

            #endregion

            #region Implementation of IConfigurableFactoryMethod<out IDetectorEngine>

            public UnitCreationFlags CreationFlags {
                get {
                    return UnitCreationFlags.Single;
                }
            }

            public string Id {
                get {
                    return _unit.DisplayId;
                }

                set {
                    _unit.DisplayId = value;
                }
            }

            public string Name {
                get {
                    return _unit.DisplayName;
                }

                set {
                    _unit.DisplayName = value;
                }
            }

            public ISettings CreateParameters {
                get {
                    return _settings;
                }
            }

            public IDetectorEngine Create() {
                return Create(null);
            }

            /// <summary>
            /// A DisplayId that does not parse as an unsigned integer, for example "abc" or "-1",
            /// becomes 0. TypeDisplayName is cast to UnitType, and its Id is the engine type string
            /// passed on.
            /// </summary>
            public IDetectorEngine Create(ComponentCreationParameters callback) {
                return _provider.Create(
                    _unit.DisplayName, 
                                        uint.TryParse(_unit.DisplayId, out var displayId) ? displayId : 0, 
                                        _unit.AddonModuleName, 
                                        _unit.AddonModuleVersion, 
                    ((UnitType)_unit.TypeDisplayName).Id, 
                    callback);
            }

            #endregion
        }

        #endregion

        #region Properties

        public Camera Camera {
            get {
                return _camera;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The params receive the forbidden-type predicate. If TypeNameEnum is empty, null is
        /// returned and the caller gets no factory.
        /// </summary>
        public override IConfigurableFactoryMethod<IDetectorEngine> CreateFactoryMethod() {
            var unit = new DetectorEngineFactoryParams(isDetectorEngineCreationForbidden);

            // No one Detector Engine available
            if (unit.TypeNameEnum.Count == 0) {
                // Nothing to create.
                return null;
            }

            return new ConfigurableFactoryMethod(this, unit);
        }

        /// <summary>
        /// An AudioDetectorEngine is forbidden on a camera with no microphones. Otherwise a type is
        /// forbidden only when DetectorEngine.IsOneCopy holds for it and an engine of that type
        /// already exists here. For example, a one-copy type with no existing engine gives false.
        /// </summary>
        private bool isDetectorEngineCreationForbidden(string detectorEngine) {
            if (detectorEngine == "AudioDetectorEngine" &&
                Camera.Equipment.Microphones.Count == 0) {
                return true;
            }

            return DetectorEngine.IsOneCopy(detectorEngine) && isTypedDetectorEngineExists(detectorEngine);
        }

        /// <summary>
        /// Linear scan over the current engines, comparing TypeName by exact, case-sensitive string
        /// equality.
        /// </summary>
        private bool isTypedDetectorEngineExists(string detectorEngineType) {
            foreach (IDetectorEngine detectorEngine in this) {
                if (detectorEngine.TypeName == detectorEngineType) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the first engine with a matching type is asked. If it lacks the detector type,
        /// false is returned without checking later engines of the same type.
        /// </summary>
        private bool isTypedDetectorEngineExists(string detectorEngineType, string detectorType) {
            foreach (IDetectorEngine detectorEngine in this) {
                if (detectorEngine.TypeName == detectorEngineType) {
                    return ((DetectorServiceProvider)detectorEngine.Detectors).IsTypedDetectorExists(detectorType);
                }
            }

            return false;
        }

        /// <summary>
        /// Builds an unsaved configuration unit for an engine and its auto-created detectors. It
        /// throws on a missing driver name, driver version, engine type, data supplier or event
        /// channel. It also throws InvalidConfigurationException when mediaSource is null or empty.
        /// accessPoint, displayName and mediaOrigin are not checked.
        /// </summary>
        public static DetectorEngineUnit CreateDetectorEngineUnit(
            string accessPoint,
            string displayName,
            uint displayId,
            string driverName,
            Version driverVersion,
            string detectorEngineType,
            string mediaOrigin,
            string dataSupplier,
            string mediaSource,
            string eventChannel) {
            driverName.ArgumentNotNullOrEmpty("driverName");
            driverVersion.ArgumentNotNull("driverVersion");
            detectorEngineType.ArgumentNotNullOrEmpty("detectorEngineType");
            dataSupplier.ArgumentNotNullOrEmpty("videoSourceOrigin");
            eventChannel.ArgumentNotNullOrEmpty("eventChannel");

            // there is no local decompressed stream appropriate for this detector engine
            if (string.IsNullOrEmpty(mediaSource)) {
                string message = string.Format(
                    "Mandatory decompressed VideoSource for \"{0}\" not found, try to repair the configuration.",
                    dataSupplier);
                throw new InvalidConfigurationException(message);
            }

            var unit = new DetectorEngineUnit(mediaOrigin, accessPoint, driverName, driverVersion, detectorEngineType, eventChannel);
            unit.DisplayName = displayName;
            // DisplayId is stored as text, the reverse of the uint.TryParse in
            // ConfigurableFactoryMethod.Create.
            unit.DisplayId = displayId.ToString();
            unit.Source = mediaSource;
            unit.DataSupplier = dataSupplier;

            // The registry lookup by driver name, version and engine type supplies the detector
            // types. Only types that DetectorEngine.IsAutoCreated accepts get a DetectorUnit.
            // detectorIndex counts only created detectors, so if the second and fourth types are
            // auto-created they get indexes 0 and 1.
            DetectorEngineType type = ServiceManager.Instance.UnitTypeRegistry.GetDetectorEngineType(driverName, driverVersion, detectorEngineType);
            short detectorIndex = 0;
            foreach (UnitType dt in type.DetectorTypes) {
                if (DetectorEngine.IsAutoCreated(detectorEngineType, dt.Id)) {
                    var detector = new DetectorUnit(unit, detectorIndex++, dt.Id);
                    unit.Detectors.Add(detector.Id.ToString(), detector);
                }
            }

            return unit;
        }

        /// <summary>
        /// Creates and saves a new engine under the camera's host. The host makes a new access
        /// point from "SituationDetector", and the camera name serves as both media origin and data
        /// supplier. The camera's decompressed video channel is the media source, and the host's
        /// main event channel carries events. Camera.Host must be a Host or the cast throws.
        /// Without a decompressed channel, CreateDetectorEngineUnit throws before anything is
        /// saved.
        /// </summary>
        public IDetectorEngine Create(
            string displayName,
            uint displayId,
            string driverName,
            Version driverVersion,
            string detectorEngineType,
            ComponentCreationParameters callback) {
            var host = (Host)Camera.Host;
            DetectorEngineUnit unit = CreateDetectorEngineUnit(
                 host.CreateUid("SituationDetector"),
                 displayName,
                 displayId,
                                driverName,
                                driverVersion,
                detectorEngineType,
                 Camera.Name,
                 Camera.Name,
                 Camera.DecompressedVideoChannel,
                 host.MainEventChannelAccessPoint);
            unit.Enabled = DEFAULT_STARTUP_ENABLED;

            // The callback runs before Save, so it sees the engine and detector units before they
            // are written.
            if (callback != null) {
                onComponentCreating(unit, callback);
            }

            // save changes
            unit.Save();

            return null;
        }

        /// <summary>
        /// Calls the callback once for the engine, then once per detector unit in the order of
        /// unit.Detectors. Each call wraps the unit with the interface type it is exposed as.
        /// </summary>
        private void onComponentCreating(DetectorEngineUnit unit, ComponentCreationParameters callback) {
            unit.ArgumentNotNull("unit");
            callback.ArgumentNotNull("callback");

            var detectorEngineParams = new ComponentCreationParametersImpl(unit, typeof(IDetectorEngine));
            callback(detectorEngineParams);

            foreach (BaseUnit detectorUnit in unit.Detectors) {
                var detectorParams = new ComponentCreationParametersImpl(detectorUnit, typeof(IDetector));
                callback(detectorParams);
            }
        }

        /// <summary>
        /// The engine is looked up before it is removed, then disposed if it implements
        /// IDisposable. The using statement captures the value first, so the null assignment does
        /// not stop disposal. A non-disposable or missing engine gives a null resource, which using
        /// skips.
        /// </summary>
        public override void Remove(string name) {
            var detectorEngine = Lookup(name);
            base.Remove(name);
            using (detectorEngine as IDisposable) {
                detectorEngine = null;
            }
        }

        public override void Clear() {
            // Copies the engines into a list first, so Remove does not change the sequence being
            // enumerated.
            var target = new List<IDetectorEngine>(this);
            foreach (IDetectorEngine detectorEngine in target) {
                Remove(detectorEngine.Name);
            }
        }

        /// <summary>
        /// Stops the engine's server object without its children, removes its stored configuration,
        /// then removes it from this provider. A Failure from RemoveConfig is only logged, so the
        /// local removal still happens when the configuration is already gone.
        /// </summary>
        public override void Delete(IDetectorEngine detectorEngine) {
            detectorEngine.ArgumentNotNull("detectorEngine");

            _adminHelper.StopObject(CorbaHelpers.StringToCosName(detectorEngine.Name), withChildren: false);

            ConfigRepository configRepository = ((Host)Camera.Host).ConfigManager.GetConfigRepository();
            try {
                configRepository.RemoveConfig(CorbaHelpers.StringToCosName(detectorEngine.Name));
            } catch (Failure e) {
                LogBl.Warn(e, "Possible {0} was deleted by other client.", detectorEngine.Name);
            }

            Remove((INamedComponent)detectorEngine);
        }

        public override bool IsDeletable(IDetectorEngine instance) {
            LogBl.Warn("public override bool IsDeletable(IDetectorEngine instance) not implemented properly. (jane.doe@mail.example)");
            return false;
        }

        #endregion

        #region Implementation of IDetectorEngineServiceProvider

        /// <summary>
        /// Returns null when there are no engines. Engines whose type fails
        /// isDetectorEngineCreationForbidden, or whose detector provider reports nothing creatable,
        /// are skipped, and null is returned if none remain. The casts require each engine to be a
        /// DetectorEngine whose Detectors is a DetectorServiceProvider.
        /// </summary>
        public IConfigurableFactoryMethod<IDetector> CreateFactoryMethodForDetector() {
            if (Count == 0) {
                return null;
            }

            // prepare list of creatable detector engines
            var detectorEngines = new List<DetectorEngineUnit>(Count);
            foreach (IDetectorEngine detectorEngine in this) {
                if (isDetectorEngineCreationForbidden(detectorEngine.TypeName)) {
                    continue;
                }
                if (!((DetectorServiceProvider)detectorEngine.Detectors).IsAnyDetectorCanBeCreated()) {
                    continue;
                }

                detectorEngines.Add(((DetectorEngine)detectorEngine).DetectorEngineUnit);
            }

            if (detectorEngines.Count == 0) {
                // nothing to create
                return null;
            }

            // A detector type is forbidden for an engine type when it is one-copy there and the
            // first engine of that type already has such a detector.
            bool isForbidden(string detectorEngine, string detector) {
                return DetectorEngine.IsOneCopy(detectorEngine, detector) &&
                       isTypedDetectorEngineExists(detectorEngine, detector);
            }

            var unit = new DetectorFactoryParams(detectorEngines.ToArray(), isForbidden);
            return new UnbindDetectorFactoryMethod(this, unit);
        }

        #endregion

        #region Nested type: UnbindDetectorFactoryMethod

        /// <summary>
        /// Factory for a detector whose parent engine is chosen through the params'
        /// DetectorEngineType. Id, Name and CreateParameters work on the params as in
        /// ConfigurableFactoryMethod.
        /// </summary>
        private class UnbindDetectorFactoryMethod : IConfigurableFactoryMethod<IDetector> {
            #region Fields

            private readonly Settings _settings;
            private readonly DetectorFactoryParams _unit;
            private readonly DetectorEngineServiceProvider _provider;

            #endregion

            #region Constructors

            public UnbindDetectorFactoryMethod(
                DetectorEngineServiceProvider provider,
                DetectorFactoryParams unit) {
                _provider = provider.ArgumentNotNull("provider");
                _unit = unit.ArgumentNotNull("unit");
                _settings = new Settings(_unit);
            }

            #endregion

            #region Implementation of IConfigurableFactoryMethod<out IDetector>

            public string Id {
                get {
                    return _unit.DisplayId;
                }

                set {
                    _unit.DisplayId = value;
                }
            }

            public string Name {
                get {
                    return _unit.DisplayName;
                }

                set {
                    _unit.DisplayName = value;
                }
            }

            public ISettings CreateParameters {
                get {
                    return _settings;
                }
            }

            public IDetector Create() {
                return Create(null);
            }

            /// <summary>
            /// Delegates to the detector provider of the first engine whose TypeName equals the
            /// chosen engine type's Id. If no engine of that type is present, it throws
            /// InvalidOperationException.
            /// </summary>
            public IDetector Create(ComponentCreationParameters callback) {
                foreach (IDetectorEngine detectorEngine in _provider) {
                    if (detectorEngine.TypeName == ((UnitType)_unit.DetectorEngineType).Id) {
                        return ((DetectorServiceProvider)detectorEngine.Detectors).Create(_unit, callback);
                    }
                }

                throw new InvalidOperationException(String.Format("Parent detector engine {0} was not created.", ((UnitType)_unit.DetectorEngineType).Id));
            }

            public UnitCreationFlags CreationFlags {
                get {
                    return UnitCreationFlags.Single;
                }
            }

            #endregion
        }

        #endregion
    }
}
