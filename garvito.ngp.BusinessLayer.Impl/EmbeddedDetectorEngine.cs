/*
 * Exposes the detectors configured on one camera's video channel as IDetector components and keeps
 * tracker detectors in step with the host's VMDA databases. The constructor wraps each
 * DeviceDetectorUnit in a Detector held by the nested DetectorServiceProvider. The provider
 * rebuilds that set through Update whenever the application unit raises Loaded, and it creates and
 * deletes units under a lock on the application unit. Source added and removed events from the
 * VMDA databases set or clear a tracker unit's ShouldWriteVmdaData flag. Saving a tracker unit
 * then adds or removes the camera's VMDA source in a database to match that flag, and Dispose
 * undoes these subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using garvito.ngp.Common;
using garvito.ngp.Component;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class EmbeddedDetectorEngine : IDetectorEngine
	{
		/// <summary>
		/// Persistence stub whose Save and Load only log and whose IsModified stays false;
		/// GetSettings wraps one shared instance of it, so engine settings have nothing to store.
		/// </summary>
		protected class EmptyUnit: IPersistent
		{
			public void Save()
			{
                LogBl.Info("EmbeddedDetectorEngine.Unit.Save() do nothing.");
			}
			public void Load()
			{
                LogBl.Info("EmbeddedDetectorEngine.Unit.Load() do nothing.");
			}
			public bool IsModified
			{
				get {return false;}
			}
			public event EventHandler IsModifiedChanged;
		}	

		public EmbeddedDetectorEngine(Camera camera, VideoChannelUnit videoChannelUnit)
		{
			_camera = GuardBl.ArgumentNotNull(camera, "camera");

			// The provider is built before _videoChannelUnit is assigned, so it receives the
			// argument directly and runs its own null check on it.
			_detectors = new DetectorServiceProvider(this, videoChannelUnit);

			_videoChannelUnit = GuardBl.ArgumentNotNull(videoChannelUnit, "videoChannelUnit");

			foreach (DeviceDetectorUnit deviceDetectorUnit in _videoChannelUnit.Detectors)
			{
				// Only tracker detectors follow VMDA database membership, so only they get the
				// Saved handler; Dispose removes it using the same test.
				if (deviceDetectorUnit.IsTrackerDetector)
				{
					deviceDetectorUnit.Saved += deviceDetectorUnit_Saved;
				}
				_detectors.Add(new Detector(camera, Name, deviceDetectorUnit));
			}

			foreach (IVmdaDatabase vmdaDatabase in _camera.Host.VmdaDatabases)
			{
				vmdaDatabase.OnSourceAdded += OnSourceAdded;
				vmdaDatabase.OnSourceRemoved += OnSourceRemoved;

				// Sources already present are replayed through OnSourceAdded, so the flags also
				// reflect sources that were added before the subscription above.
				foreach (IVmdaSource vmdaSource in vmdaDatabase.Sources)
				{
					OnSourceAdded(vmdaSource);
				}
			}
		}

		public ICamera GetCamera()
		{
			return _camera;
		}

		/// <summary>
		/// Acts only on the one source that IsSource attributes to this engine. The first tracker
		/// unit whose AccessPointIdentifierSuffix occurs in the source name, compared in lower
		/// case, is then marked to write VMDA data. If the name contains the suffixes of two units,
		/// only the first in collection order changes, because of the break.
		/// </summary>
		void OnSourceAdded(IVmdaSource source)
		{
			if (IsSource(source))
			{
				foreach (DeviceDetectorUnit deviceDetectorUnit in _videoChannelUnit.Detectors)
				{
					if (deviceDetectorUnit.IsTrackerDetector &&
						source.Name.ToLower().Contains(deviceDetectorUnit.AccessPointIdentifierSuffix.ToLower()))
					{
						deviceDetectorUnit.ShouldWriteVmdaData = true;
						break;
					}
				}
			}
			
		}

		/// <summary>
		/// Mirrors OnSourceAdded: the same match clears ShouldWriteVmdaData on the first matching
		/// tracker unit.
		/// </summary>
		void OnSourceRemoved(IVmdaSource source)
		{
			if (IsSource(source))
			{
				foreach (DeviceDetectorUnit deviceDetectorUnit in _videoChannelUnit.Detectors)
				{
					if (deviceDetectorUnit.IsTrackerDetector &&
						source.Name.ToLower().Contains(deviceDetectorUnit.AccessPointIdentifierSuffix.ToLower()))
					{
						deviceDetectorUnit.ShouldWriteVmdaData = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs after a tracker unit is saved and makes database membership of the engine's VMDA
		/// source match the unit's ShouldWriteVmdaData. A source that is present but not wanted is
		/// removed from the database that holds it, and one that is wanted but absent is added. If
		/// the engine has no source, only an error is logged.
		/// </summary>
		void deviceDetectorUnit_Saved(object sender, EventArgs e)
		{
            DeviceDetectorUnit deviceDetectorUnit = (DeviceDetectorUnit) sender;

		    IVmdaSource vmdaSource = getVmdaSourceForDeviceDetector();
		    if (vmdaSource == null)
		    {
                LogBl.Error("[DeviceDetector]: Can't find vmda source for {0} detector", deviceDetectorUnit.Id);
		    }
		    else
		    {
		        IVmdaDatabase vmdaDatabase = doesVmdaSourceConnectedToVmdaDatabase(vmdaSource);
		        var isVmdaSourceConnectedToVmdaDatabase = vmdaDatabase != null;

		        if (isVmdaSourceConnectedToVmdaDatabase && !deviceDetectorUnit.ShouldWriteVmdaData)
		        {
                    LogBl.Debug("[DeviceDetector]: Remove source from vmda {0}", vmdaSource.Name);
		            vmdaDatabase.RemoveSource(vmdaSource);
		        }

		        if (!isVmdaSourceConnectedToVmdaDatabase && deviceDetectorUnit.ShouldWriteVmdaData)
		        {
		            // The loop exits after its first pass, so only the first database receives the
		            // source; with no databases nothing is added.
		            foreach (IVmdaDatabase vmdaDataBase in _camera.Host.VmdaDatabases)
		            {
                        LogBl.Debug("[DeviceDetector]: Add source from vmda {0}", vmdaSource.Name);
                        vmdaDataBase.AddSource(vmdaSource);
		                break;
		            }
		        }
		    }
		    // Unsubscribing before subscribing keeps a single CollectionChanged handler attached,
		    // however many times units are saved.
		    _camera.Host.VmdaDatabases.CollectionChanged -= vmdaDatabases_CollectionChanged;
		    _camera.Host.VmdaDatabases.CollectionChanged += vmdaDatabases_CollectionChanged;
		}

	    /// <summary>
	    /// Returns the first database holding a source whose Name equals the given one by exact,
	    /// case-sensitive comparison, or null when none does.
	    /// </summary>
	    private IVmdaDatabase doesVmdaSourceConnectedToVmdaDatabase(IVmdaSource vmdaSource)
	    {
	        foreach (IVmdaDatabase vmdaDataBase in _camera.Host.VmdaDatabases)
	        {
	            foreach (IVmdaSource vdmaSource in vmdaDataBase.Sources)
	            {
	                if (vdmaSource.Name == vmdaSource.Name)
	                    return vmdaDataBase;
	            }
	        }

	        return null;
	    }

	    /// <summary>
	    /// Finds the source on the camera's default video channel whose SupplierName equals this
	    /// engine's Name, and the first match wins. Returns null when any link in that chain is
	    /// null or nothing matches.
	    /// </summary>
	    private IVmdaSource getVmdaSourceForDeviceDetector()
		{
			if (_camera != null
				&& _camera.DefaultVideoChannel != null
				&& _camera.DefaultVideoChannel.VmdaSources != null)
			{
				foreach (IVmdaSource vmdaSource in _camera.DefaultVideoChannel.VmdaSources)
				{
					if (vmdaSource.SupplierName == Name)
						return vmdaSource;
				}
			}

			return null;
		}

		bool IsSource(IVmdaSource source)
		{
			IVmdaSource vdmaSource = getVmdaSourceForDeviceDetector();

			return vdmaSource != null && source.Name == vdmaSource.Name;
		}	

		/// <summary>
		/// Attaches or detaches the source handlers on databases that are added to or removed from
		/// the host later; other actions are ignored. This handler is attached only after the first
		/// tracker save.
		/// </summary>
		void vmdaDatabases_CollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			var vmdaData = (IVmdaDatabase)e.Element;
			switch (e.Action)
			{
				case CollectionChangeAction.Add:
					vmdaData.OnSourceAdded += OnSourceAdded;
					vmdaData.OnSourceRemoved += OnSourceRemoved;
					break;
				case CollectionChangeAction.Remove:
					vmdaData.OnSourceAdded -= OnSourceAdded;
					vmdaData.OnSourceRemoved -= OnSourceRemoved;
					break;
			}
		}

		/// <summary>
		/// Factory handed out by CreateFactoryMethod. Id and Name write through to the shared
		/// DeviceDetectorFactoryParams, so edits made before Create reach the new unit.
		/// </summary>
		private class FactoryMethod : IConfigurableFactoryMethod<IDetector>
		{
			public FactoryMethod (DetectorServiceProvider provider, DeviceDetectorFactoryParams parameters)
			{
				_provider = GuardBl.ArgumentNotNull(provider, "provider");
				
				_parameters = parameters;

				_settings = new Settings(_parameters);
			}

			public string Id
			{
				get {return _parameters.DisplayId;}
				set {_parameters.DisplayId = value;}
			}

			public string Name
			{
				get {return _parameters.DisplayName;}
				set {_parameters.DisplayName = value;}
			}
		
			public ISettings CreateParameters
			{
				get {return _settings;}
			}

			public IDetector Create()
			{
				return Create(null);
			}

			public IDetector Create(ComponentCreationParameters callback)
			{
				return _provider.Create(_parameters, callback);
			}

			public UnitCreationFlags CreationFlags
			{
				get
				{
					return UnitCreationFlags.AllowNameOverride;
				}
			}

			private readonly DetectorServiceProvider _provider;
			private readonly DeviceDetectorFactoryParams _parameters;
			private readonly Settings _settings;
		}

		public Camera Camera
		{
			get {return _camera;}
		}

		public string TypeName
		{
			get {return GetType().Name;}
		}

		public string TypeDisplayName
		{
			get {return Resources.EmbeddedDetectorEngine;}
		}

		public uint MaxDetectorCount
		{
			get {return _detectors.MaxDetectorCount;}
		}

		public IDetectorHostUnit Unit
		{
			get {return null;}
		}

		public ITypedServiceProvider<IDetector> Detectors
		{
			get {return _detectors;}
		}

		public string DisplayName
		{
			get {return null;}
		}

		public string DisplayId
		{
			get {return 0.ToString();}
		}

		public bool IsActivated
		{
			get { return _camera.IsActivated; }
		}

		public event EventHandler DisplayNameChanged;
		public event EventHandler IsActivatedChanged;

		/// <summary>
		/// Keyed collection of Detector wrappers that mirrors _videoChannelUnit.Detectors; unit
		/// changes and the rebuild in Update all take the lock on the application unit object.
		/// </summary>
		private class DetectorServiceProvider : TypedServiceProvider<IDetector>
		{
			public DetectorServiceProvider (EmbeddedDetectorEngine detectorEngine, VideoChannelUnit videoChannelUnit)
			{
				_detectorEngine = GuardBl.ArgumentNotNull(detectorEngine, "detectorEngine");

                _videoChannelUnit = GuardBl.ArgumentNotNull(videoChannelUnit, "videoChannelUnit");

                NgpApplicationUnit applicationUnit = _videoChannelUnit.GetApplicationUnit() as NgpApplicationUnit;
                // Each load of the application unit rebuilds the wrappers through Update; Detach
                // must run to drop this subscription, and Dispose calls it.
                applicationUnit.Loaded += onUnitLoaded;
            }

			public uint MaxDetectorCount
			{
				get
				{
					// The total is summed in a long and clamped so it cannot wrap: a sum of
					// 5,000,000,000 returns 4,294,967,295.
					long summaryCount = 0;

					foreach (IUnitCollectionItemFactory factory in _videoChannelUnit.Detectors.SupportedTypes)
					{
						summaryCount += factory.MaximumCount;
					}

					if (summaryCount <= UInt32.MaxValue)
						return (UInt32) summaryCount;
					else
						return UInt32.MaxValue;
				}
			}

			void onUnitLoaded(object sender, EventArgs args)
			{
				Update();
			}

			internal void Detach()
			{
				NgpApplicationUnit applicationUnit = _videoChannelUnit.GetApplicationUnit() as NgpApplicationUnit;
				applicationUnit.Loaded -= onUnitLoaded;
			}		

			/// <summary>
			/// Returns null when the channel offers no detector types, so callers must handle a
			/// missing factory.
			/// </summary>
			public override IConfigurableFactoryMethod<IDetector>  CreateFactoryMethod ()
			{
                DeviceDetectorFactoryParams factoryParams = new DeviceDetectorFactoryParams(_videoChannelUnit.Detectors);

				if (factoryParams.DetectorTypeEnum.Count == 0)
					return null;
				else
					return new FactoryMethod(this, factoryParams);
			}
			
			/// <summary>
			/// Ids come from the video channel; reaching Int16.MaxValue throws, so 32766 is the
			/// highest id ever assigned.
			/// </summary>
			private short createUniqueId(IUnitCollection<DeviceDetectorUnit> detectors)
			{

			    short id = _videoChannelUnit.createDetectorUniqueId();
                if (Int16.MaxValue == id)
					throw new InvalidOperationException("Detector identifiers range (short) exhausted.");

			    return id;
			}
			
			/// <summary>
			/// Builds a unit from the factory whose TypeName equals the requested type id, names it
			/// and passes it to the callback. It then gives the unit an id, stores it under that id
			/// as a string and saves it. No wrapper is built here and null is returned; Update
			/// creates wrappers for the units it finds.
			/// </summary>
			public IDetector Create(DeviceDetectorFactoryParams parameters, ComponentCreationParameters callback)
			{
                lock (_videoChannelUnit.GetApplicationUnit())
				{	
					DeviceDetectorUnit unit = null;

					foreach (IUnitCollectionItemFactory factory in _videoChannelUnit.Detectors.SupportedTypes)
					{
						// There is no break, so if several factories share the type name, the
						// instance from the last one is kept.
						if (factory.TypeName == parameters.DetectorType.Id)
						{
							unit = (DeviceDetectorUnit)factory.CreateInstance();
						}
					}

					GuardBl.Verify(unit != null, "Detector {0} created.", parameters.DetectorType.Id);
					unit.DisplayName = parameters.DisplayName;
					
					if (callback != null)
					{
						// The callback runs before the id is assigned and before the unit is in
						// the collection.
						callback(new ComponentCreationParametersImpl(unit, typeof(IDetector)));													
					}

					unit.Id = createUniqueId(_videoChannelUnit.Detectors);
					_videoChannelUnit.Detectors.Add(unit.Id.ToString(), unit);
					unit.Save();
				}

				return null;
			}

				public override bool IsDeletable(IDetector instance)
				{
					LogBl.Warn("public override bool IsDeletable(IDetector instance) not implemented properly. (dev.team@mail.example)");
					return true;
				}

				public override void Clear()
				{
					// Copies the items first because Remove changes this collection while it is
					// being enumerated.
					var detectors = new List<IDetector>(this);

					foreach (IDetector detector in detectors)
					{
						Remove(detector.Name);
					}
				}
				
				/// <summary>
				/// Only the unit is removed here; the wrapper is dropped by Update, which removes
				/// wrappers whose id no longer names a unit.
				/// </summary>
				public override void Delete(IDetector detector)
				{
					lock (_videoChannelUnit.GetApplicationUnit())
					{
						GuardBl.ArgumentNotNull(detector, "detector");
						_videoChannelUnit.Detectors.Remove(detector.Id.ToString());
						_videoChannelUnit.IsModified = true;
						_videoChannelUnit.Save();
					}
				}
		
			/// <summary>
			/// Reconciles wrappers with units in three passes. A wrapper whose Unit is not the same
			/// object as the current unit with its id is removed, and a missing wrapper is then
			/// created from that unit. Any wrapper whose id no longer names a unit is removed last.
			/// </summary>
			internal void Update()
			{
                LogBl.Debug(string.Format("EmbeddedDetectorEngine Update {0} ...", _detectorEngine.Name));
				// remove component matching to detection unit with newer instance
				lock (_videoChannelUnit.GetApplicationUnit())
				{
					foreach (DeviceDetectorUnit unit in _videoChannelUnit.Detectors)
					{
						if (Exists(unit.Id.ToString()))
						{
							IDetector detector = Lookup(unit.Id.ToString());
							if (!object.ReferenceEquals(detector.Unit, unit))
							{
                                LogBl.Debug(string.Format("EmbeddedDetector Update {0}", detector.Name));
								Remove(detector.Name);
							}
						}
					
						// create component matching to unit
						if(!Exists(unit.Id.ToString()))
						{
							DeviceDetectorUnit deviceDetectorUnit = _videoChannelUnit.Detectors.Find(unit.Id.ToString());
							if (deviceDetectorUnit != null)
							{							
								Detector detector = new Detector(this._detectorEngine.Camera, _detectorEngine.Name, deviceDetectorUnit);
								Add(detector);
                                LogBl.Debug(string.Format("EmbeddedDetector Add {0}", detector.Name));
							}
						}
					}
					// remove components that does not have corresponding units
					foreach(Detector detector in this)
					{
						if (!_videoChannelUnit.Detectors.Contains(detector.Id.ToString()))
						{
							IDetector deletedDetector = Lookup(detector.Id.ToString());
							if (deletedDetector != null)
							{
                                LogBl.Debug(string.Format("EmbeddedDetector Remove {0}", deletedDetector.Name));
								Remove(deletedDetector.Name);
							}
						}
					}
				}
                LogBl.Debug(string.Format("EmbeddedDetectorEngine Update {0} done.", _detectorEngine.Name));
			}	

			private EmbeddedDetectorEngine _detectorEngine;
			private VideoChannelUnit _videoChannelUnit;
		}
		
		/// <summary>
		/// Derived from the camera name; it is the supplier name used to find this engine's VMDA
		/// source and the name passed to each Detector.
		/// </summary>
		public string Name
		{
			get {return IpDevice.GenerateName(_camera.Name);}
		}  

		public string PeerId
		{
			get {return DisplayId;}
		}

		public ISettings GetSettings()
		{
			return new Settings(_unit);
		}

		private static EmptyUnit _unit = new EmptyUnit();

		private readonly DetectorServiceProvider _detectors;
		private readonly Camera _camera;
		private readonly VideoChannelUnit _videoChannelUnit;

		/// <summary>
		/// Reverses the constructor's subscriptions on the databases present now, along with the
		/// collection handler, the provider's Loaded handler and the tracker Saved handlers.
		/// </summary>
		public void Dispose()
		{
				foreach (IVmdaDatabase vmdaDatabase in _camera.Host.VmdaDatabases)
				{
						vmdaDatabase.OnSourceAdded -= OnSourceAdded;
						vmdaDatabase.OnSourceRemoved -= OnSourceRemoved;
				}
				_camera.Host.VmdaDatabases.CollectionChanged -= vmdaDatabases_CollectionChanged;
				_detectors.Detach();
				foreach (var deviceDetectorUnit in _videoChannelUnit.Detectors)
				{
						if (deviceDetectorUnit.IsTrackerDetector)
						{
								deviceDetectorUnit.Saved -= deviceDetectorUnit_Saved;
						}
				}
		}

	    public CameraStreamEnum CameraStream
	    {
	        get { return CameraStreamEnum.Primary; }
	    }
	}
}
