/*
 * Exposes a detector engine's detectors as a typed collection and creates and deletes their
 * persisted units. Create and Delete edit the engine unit's Detectors collection under a lock on
 * that unit and save it; Update later reconciles this collection with the unit list, wrapping new
 * units in Detector objects and dropping wrappers whose unit changed or disappeared. Creation
 * limits come from the unit type registry: a detector type counts as forbidden when the engine
 * allows only one copy of it and a detector of that type is already in this collection.
 * CreateFactoryMethod hands out a ConfigurableFactoryMethod that routes back into Create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;
using omg.org.CORBA;


namespace garvito.ngp.BusinessLayer.Impl
{
    class DetectorServiceProvider : TypedServiceProvider<IDetector>
    {
        #region Localdata
        private readonly DetectorEngine _detectorEngine;
        #endregion

        #region C'tor
        public DetectorServiceProvider(DetectorEngine detectorEngine)
        {
            _detectorEngine = GuardBl.ArgumentNotNull(detectorEngine, "detectorEngine");
        }
        #endregion

        /// <summary>
        /// Looks up the engine type by driver name, driver version and engine name and returns 0
        /// when the registry does not know it.
        /// </summary>
        public UInt32 MaxDetectorCount
        {
            get
            {
                DetectorEngineType detectorEngineType = ServiceManager.Instance.UnitTypeRegistry.GetDetectorEngineType(_detectorEngine.DetectorEngineUnit.DriverName, _detectorEngine.DetectorEngineUnit.DriverVersion, _detectorEngine.DetectorEngineUnit.DetectorEngineName);
                if (detectorEngineType == null)
                    return 0;

                // When no type may be created any more, including when the engine lists no
                // detector types at all, the current detector count is returned so no free slot is
                // offered.
                if (isDetectorsCreationForbidden(detectorEngineType))
                {
                    int currentDetectorsNumber = _detectorEngine.Detectors.Count;
                    if (currentDetectorsNumber < 0)
                        return 0;
                    return (UInt32)currentDetectorsNumber;
                }

                // Sums the per-type maxima in Int64 and clamps to UInt32.MaxValue; types allowing
                // 4 and 8 detectors give 12.
                Int64 calcSum = 0;
                foreach (UnitType detectorType in detectorEngineType.DetectorTypes)
                {
                    calcSum += detectorType.MaxCount;
                }

                if (calcSum > UInt32.MaxValue)
                    return UInt32.MaxValue;

                return (UInt32)calcSum;
            }
        }

        /// <summary>
        /// True only if each listed detector type is forbidden; an empty type list also yields
        /// true.
        /// </summary>
        private bool isDetectorsCreationForbidden(DetectorEngineType detectorEngineType)
        {
            foreach (UnitType detectorType in detectorEngineType.DetectorTypes)
            {
                if (!IsDetectorCreationForbidden(detectorEngineType.Id, detectorType.Id))
                    return false;
            }
            return true;
        }

        #region Overrides of TypedServiceProvider<IDetector>
        /// <summary>
        /// Returns null when the factory parameters list no detector types, so callers must handle
        /// a missing factory.
        /// </summary>
        public override IConfigurableFactoryMethod<IDetector> CreateFactoryMethod()
        {
            DetectorFactoryParams detectorFactoryParams = new DetectorFactoryParams(_detectorEngine.DetectorEngineUnit, IsDetectorCreationForbidden);
            if (detectorFactoryParams.DetectorTypeEnum == null || detectorFactoryParams.DetectorTypeEnum.Count == 0)
                return null;

            return new ConfigurableFactoryMethod(this, detectorFactoryParams);
        }

        /// <summary>
        /// Both conditions must hold: the engine marks the type as single-copy, and this collection
        /// already holds a detector of that type.
        /// </summary>
        private bool IsDetectorCreationForbidden(string detectorEngineType, string detectorType)
        {
            return DetectorEngine.IsOneCopy(detectorEngineType, detectorType) && IsTypedDetectorExists(detectorType);
        }

        public bool IsAnyDetectorCanBeCreated()
        {
            DetectorEngineType detectorEngineType = ServiceManager.Instance.UnitTypeRegistry.GetDetectorEngineType(_detectorEngine.DetectorEngineUnit.DriverName, _detectorEngine.DetectorEngineUnit.DriverVersion, _detectorEngine.DetectorEngineUnit.DetectorEngineName);
            return detectorEngineType != null && !isDetectorsCreationForbidden(detectorEngineType);
        }

        public bool IsTypedDetectorExists(string detectorType)
        {
            // Every item in the collection must be a Detector, since each is cast before its type
            // name is compared.
            return this.Any(component => ((Detector)component).DetectorUnit.DetectorTypeName == detectorType);
        }

        /// <summary>
        /// Returns the smallest non-negative id not used by any unit; with ids 0, 1 and 3 present
        /// it returns 2. short.MaxValue itself is never handed out, and the method throws once 0 to
        /// 32766 are all taken.
        /// </summary>
        private Int16 createUniqueId(IUnitCollection<DetectorUnit> detectors)
        {
            const short UNKNOWN_DETECTOR_ID = short.MaxValue;
            for (Int16 i = 0; i < UNKNOWN_DETECTOR_ID; i++)
            {
                bool isUnique = true;
                foreach (DetectorUnit detectorUnit in detectors)
                {
                    if (detectorUnit.Id == i)
                    {
                        isUnique = false;
                        break;
                    }
                }

                if (isUnique)
                {
                    return i;
                }
            }

            throw new InvalidOperationException("Detector identifiers range (short) exhausted.");
        }

        /// <summary>
        /// Runs under a lock on the engine unit so two callers cannot pick the same id. An inactive
        /// engine is enabled first. The callback sees the new unit before it is added under its id
        /// string and saved, so it can still adjust it. The method returns null, and the Detector
        /// wrapper appears only when Update next runs.
        /// </summary>
        public IDetector Create(DetectorFactoryParams parameters, ComponentCreationParameters callback)
        {
            lock (_detectorEngine.DetectorEngineUnit)
            {
                if (!_detectorEngine.IsActivated)
                {
                    _detectorEngine.DetectorEngineUnit.Enabled = true;
                }
                Int16 newId = createUniqueId(_detectorEngine.DetectorEngineUnit.Detectors);
                DetectorUnit detector = new DetectorUnit(_detectorEngine.DetectorEngineUnit, newId, parameters.DetectorType.Id);
                detector.DisplayName = parameters.DisplayName;

                if (callback != null)
                {
                    callback(new ComponentCreationParametersImpl(detector, typeof(IDetector)));
                }

                _detectorEngine.DetectorEngineUnit.Detectors.Add(newId.ToString(), detector);
                _detectorEngine.DetectorEngineUnit.Save();
            }
            return null;
        }

        /// <summary>
        /// Name-based creation always throws; detectors are created through the factory method
        /// instead.
        /// </summary>
        public override IDetector Create(string name, params object[] createParams)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Deletability is decided by the engine's static rule from the engine type name and the
        /// detector unit's type name.
        /// </summary>
        public override bool IsDeletable(IDetector instance)
        {
            return DetectorEngine.IsDeletable(_detectorEngine.TypeName, instance.Unit.GetTypeName());
        }

        /// <summary>
        /// Copies the items to a list first because Remove changes the collection being enumerated.
        /// </summary>
        public override void Clear()
        {
            List<IDetector> detectors = new List<IDetector>(this);
            foreach (IDetector detector in detectors)
            {
                Remove(detector.Name);
            }
        }

        /// <summary>
        /// Only the persisted unit is removed and saved; the wrapper stays in this collection until
        /// Update finds its id missing.
        /// </summary>
        public override void Delete(IDetector detector)
        {
            lock (_detectorEngine.DetectorEngineUnit)
            {
                GuardBl.ArgumentNotNull(detector, "name");
                _detectorEngine.DetectorEngineUnit.Detectors.Remove(detector.Id.ToString());
                _detectorEngine.DetectorEngineUnit.IsModified = true;
                _detectorEngine.DetectorEngineUnit.Save();
            }
        }

        /// <summary>
        /// Binds one DetectorFactoryParams instance; Id and Name write through to it, so a Name set
        /// before Create becomes the new detector's display name.
        /// </summary>
        private class ConfigurableFactoryMethod : IConfigurableFactoryMethod<IDetector>
        {
            private readonly Settings _settings;
            private readonly DetectorFactoryParams _unit;
            private readonly DetectorServiceProvider _provider;

            public ConfigurableFactoryMethod(DetectorServiceProvider provider, DetectorFactoryParams unit)
            {
                _provider = GuardBl.ArgumentNotNull(provider, "provider");
                _unit = GuardBl.ArgumentNotNull(unit, "unit");

                _settings = new Settings(_unit);
            }

            #region Implementation of IConfigurableFactoryMethod<IDetector>

            public string Id { get { return _unit.DisplayId; } set { _unit.DisplayId = value; } }
            public string Name { get { return _unit.DisplayName; } set { _unit.DisplayName = value; } }

            public ISettings CreateParameters { get { return _settings; } }

            public IDetector Create()
            {
                return Create(null);
            }

            public IDetector Create(ComponentCreationParameters callback)
            {
                return _provider.Create(_unit, callback);
            }

            public UnitCreationFlags CreationFlags
            {
                get
                {
                    return UnitCreationFlags.CreateObject;
                }
            }

            #endregion Implementation of IConfigurableFactoryMethod<IDetector>
        }

        /// <summary>
        /// First pass: for each unit, a wrapper with the same id but a different unit instance is
        /// removed so it can be rebuilt, and a missing wrapper is created from the engine's camera
        /// and name. Second pass: wrappers whose id key is no longer in the unit list are removed.
        /// </summary>
        internal void Update()
        {
            lock (_detectorEngine.DetectorEngineUnit)
            {
                foreach (DetectorUnit detectorUnit in _detectorEngine.DetectorEngineUnit.Detectors)
                {
                    if (Exists(detectorUnit.Id.ToString()))
                    {
                        IDetector detector = Lookup(detectorUnit.Id.ToString());
                        if (!ReferenceEquals(detector.Unit, detectorUnit))
                        {
                            Remove(detector.Name);
                        }
                    }

                    if (!Exists(detectorUnit.Id.ToString()))
                    {
                        DetectorUnit unit = _detectorEngine.DetectorEngineUnit.Detectors.Find(detectorUnit.Id.ToString());
                        if (unit != null)
                        {
                            Detector detector = new Detector(_detectorEngine.Camera, _detectorEngine.Name, unit);
                            Add(detector);
                        }
                    }
                }

                foreach (IDetector detector in this)
                {
                    if (!_detectorEngine.DetectorEngineUnit.Detectors.Contains(detector.Id.ToString()))
                    {
                        IDetector detectorToRemove = Lookup(detector.Id.ToString());
                        if (detectorToRemove != null)
                        {
                            Remove(detectorToRemove.Name);
                        }
                    }
                }
            }
        }


        #endregion
    }
}
