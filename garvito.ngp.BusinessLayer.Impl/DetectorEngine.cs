/*
 * Wraps one detector engine configuration unit of a camera. A static rule table answers audio,
 * auto-create and single-copy questions by engine and detector name. An instance builds the
 * engine's detectors, tracks activation and keeps the engine's VMDA source registration in line
 * with its settings. The constructor subscribes to unit, camera and VMDA database events. On
 * Loaded it reconciles VMDA sources, refreshes detectors, recomputes the camera stream and
 * re-reads activation, in that order. The camera stream is derived from DataSupplier, which
 * BeforeSave rewrites from the chosen stream, so the two agree across saves.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
	using System;
	using System.ComponentModel;

	using Drarerex.Ngp.BusinessLayer.Configuration;
	using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
	using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;

	using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;
	using Drarerex.Ngp.BusinessLayer.Configuration.Domain;

	using omg.org.CosTrading;

	using garvito.ngp.Common;

	internal class DetectorEngine : IDetectorEngine
	{
		const string VMDA = "VMDA";
		/// <summary>
		/// Wildcard detector name in the restriction table; a row carrying it matches any non-empty
		/// detector of its engine.
		/// </summary>
		const string ANY_DETECTOR = "*";

		/// <summary>
		/// Hides only the VMDA detector of Iit2Engine; every other engine and detector pair is
		/// visible.
		/// </summary>
		public static bool IsVisible(string detectorEngine, string detector)
		{
			return !(detectorEngine == "Iit2Engine" && detector == VMDA);
		}

		/// <summary>
		/// Passes an empty detector, so only table rows with an empty detector name are considered;
		/// of those only AudioDetectorEngine is flagged audio, and an engine absent from the table
		/// is not audio.
		/// </summary>
		public static bool IsAudio(string detectorEngine)
		{
			return Array.Exists(_restrictions, r => IsMatch(r, detectorEngine, string.Empty) && r.IsAudio);
		}

		public static bool IsAutoCreated(string detectorEngine)
		{
			return IsAutoCreated(detectorEngine, string.Empty);
		}

		/// <summary>
		/// An engine whose name starts with Test, in any letter case, counts as auto-created before
		/// the table is consulted. Otherwise a flagged row must match: Iit2Engine with VMDA gives
		/// true, Iit2Engine with an empty detector gives false, and Iit2Engine with any other
		/// detector matches no row and gives false.
		/// </summary>
		public static bool IsAutoCreated(string detectorEngine, string detector)
		{
			if (detectorEngine.StartsWith("Test", StringComparison.OrdinalIgnoreCase))
				return true;

			return Array.Exists(_restrictions, r => IsMatch(r, detectorEngine, detector) && r.IsAutoCreated);
		}

		/// <summary>
		/// The detector argument is not consulted; only the audio and core engines are protected,
		/// whatever detector is named.
		/// </summary>
		public static bool IsDeletable(string detectorEngine, string detector)
		{
			return detectorEngine != "AudioDetectorEngine" && detectorEngine != "CoreDetectorEngine";
		}

		public static bool IsOneCopy(string detectorEngine)
		{
			return IsOneCopy(detectorEngine, string.Empty);
		}

		/// <summary>
		/// True only for AudioDetectorEngine, with an empty or any detector name, since its rows
		/// are the only ones flagged as one copy.
		/// </summary>
		public static bool IsOneCopy(string detectorEngine, string detector)
		{
			return Array.Exists(_restrictions, r => IsMatch(r, detectorEngine, detector) && r.IsOneCopy);
		}

		/// <summary>
		/// A null or empty detector matches only the engine's row with an empty detector name; a
		/// named detector matches a row naming it exactly or the wildcard row. Engine names compare
		/// exactly, case included.
		/// </summary>
		private static bool IsMatch(Restriction restriction, string detectorEngine, string detector)
		{
			if (string.IsNullOrEmpty(detector))
				return restriction.EngineName == detectorEngine && string.IsNullOrEmpty(restriction.DetectorName);

			return restriction.EngineName == detectorEngine && (detector == restriction.DetectorName || restriction.DetectorName == ANY_DETECTOR);
		}

		/// <summary>
		/// Read through Array.Exists, so one matching row with the flag set is enough; a row with
		/// false never cancels another row's true.
		/// </summary>
		static readonly Restriction[] _restrictions  = new Restriction[]
		{
			// engine name               | detector name  | is audio | is auto created | is one copy
			new Restriction("AudioDetectorEngine", string.Empty , true , true         , true       ),
			new Restriction("AudioDetectorEngine", ANY_DETECTOR , true , true         , true       ),
			new Restriction("CoreDetectorEngine" , string.Empty , false, true         , false      ),
			new Restriction("CoreDetectorEngine" , ANY_DETECTOR , false, true         , false      ),
			new Restriction("Iit2Engine"         , string.Empty , false, false        , false      ),
			new Restriction("Iit2Engine"         , VMDA         , false, true         , false      ),
			new Restriction("IitFaceCaptureEngine", string.Empty, false, true         , false      ),
		};
		public const string NgpTypeName = "SituationDetector";

		public DetectorEngine(Camera camera, DetectorEngineUnit detectorEngineUnit)
		{
			_camera = camera;
			_detectors = new DetectorServiceProvider(this);

			// Name is derived from the unit's uid, so the unit has to be stored before the
			// activation check and detector creation below read Name.
			_detectorEngineUnit = GuardBl.ArgumentNotNull(detectorEngineUnit, "detectorEngineUnit");

			_detectorEngineUnit.Loaded += detectorEngineUnit_Loaded;
			_detectorEngineUnit.BeforeSave += detectorEngineUnit_BeforeSave;

			_isActivated = _camera.HostImpl.IsServiceActive(Name);

			// Builds one Detector per configured detector unit and turns on the VMDA-data and
			// key-frame QoS properties when a matching detector is present; this loop only sets
			// these flags to true and never clears them.
			foreach (DetectorUnit det in _detectorEngineUnit.Detectors)
			{
				Detector detector = new Detector(camera, Name, det);
				_detectors.Add(detector);

				if (det.DetectorTypeName == VMDA && det.DetectorEngineTypeName == "Iit2Engine")
				{
					_detectorEngineUnit.ShouldShowWriteVmdaDataProperty = true;
				}

				if (det.DetectorEngineTypeName == "CoreDetectorEngine")
				{
					_detectorEngineUnit.ShowKeyFrameQoSProperty = true;
				}
			}

			// Subscribes to each existing database and replays its current sources through
			// OnSourceAdded, so ShouldWriteVmdaData reflects a source registered before this
			// engine existed; databases added later are hooked through CollectionChanged.
			foreach (IVmdaDatabase vmdaDatabase in _camera.Host.VmdaDatabases)
			{
				vmdaDatabase.OnSourceAdded += OnSourceAdded;
				vmdaDatabase.OnSourceRemoved += OnSourceRemoved;

				foreach (IVmdaSource source in vmdaDatabase.Sources)
					OnSourceAdded(source);
			}

			_camera.Host.VmdaDatabases.CollectionChanged += vmdaDatabases_CollectionChanged;

			_camera.DisplayVideoChannelChanged += camera_DisplayVideoChannelChanged;
			// Derives CameraStream from the stored DataSupplier before the read-only and
			// visibility flags below are set.
			updateCameraStream();

			_detectorEngineUnit.CameraStreamReadonly = !_camera.IsMultiStreamSupported;
			// Audio engines hide the stream choice, which fits BeforeSave skipping audio engines
			// entirely.
			_detectorEngineUnit.ShouldShowCameraStreamProperty = !IsAudio(_detectorEngineUnit.DetectorEngineType.Id);
		}

		/// <summary>
		/// A DataSupplier equal to the camera name means Archive; any other value, such as the
		/// display channel's access point written by BeforeSave, means Alert. The VMDA sources of
		/// the newly selected channel are reset only when the stream actually changes.
		/// </summary>
		void updateCameraStream()
		{
			CameraStreamEnum streamEnum = CameraStreamEnum.Archive;

			if (_detectorEngineUnit.DataSupplier != _camera.Name)
			{
				streamEnum = CameraStreamEnum.Alert;
			}

			if (_detectorEngineUnit.CameraStream != streamEnum)
			{
				_detectorEngineUnit.CameraStream = streamEnum;

				if (streamEnum == CameraStreamEnum.Alert)
				{
					_camera.DisplayVideoChannel.ResetVmdaSources();
				}
				else
				{
					_camera.ArchiveVideoChannel.ResetVmdaSources();
				}
			}
		}

		public CameraStreamEnum CameraStream
		{
			get
			{
				return _detectorEngineUnit.CameraStream;
			}
		}

		/// <summary>
		/// Returns the first host database holding a source with the same name, matching by name
		/// rather than by reference, or null if none does.
		/// </summary>
		IVmdaDatabase doesVmdaSourceConnectedToVmdaDatabase(IVmdaSource vmdaSource)
		{
			foreach (IVmdaDatabase vmdaDatabase in _camera.Host.VmdaDatabases)
			{
				foreach (IVmdaSource source in vmdaDatabase.Sources)
				{
					if (source.Name == vmdaSource.Name)
					{
						return vmdaDatabase;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Searches the channel that matches CameraStream, display for Alert and archive otherwise,
		/// for the source whose SupplierName equals this engine's uid; any missing link along the
		/// way returns null.
		/// </summary>
		IVmdaSource getVmdaSourceForDetectorEngine()
		{
			if (_camera == null)
				return null;

			IGrabberChannel videoChannel = _detectorEngineUnit.CameraStream == CameraStreamEnum.Alert
							? _camera.DisplayVideoChannel
							: _camera.ArchiveVideoChannel;

			if (videoChannel == null)
				return null;

			ITypedServiceProvider<IVmdaSource> sources = videoChannel.VmdaSources;

			if (sources == null)
				return null;

			foreach (IVmdaSource source in sources)
			{
				if (source.SupplierName == Name)
				{
					return source;
				}
			}

			return null;
		}

		/// <summary>
		/// Compares by name with the engine's current source, so a source reported by any database
		/// counts when its name matches.
		/// </summary>
		bool IsSource(IVmdaSource source)
		{
			IVmdaSource currentSource = getVmdaSourceForDetectorEngine();

			return currentSource != null && source.Name == currentSource.Name;
		}

		/// <summary>
		/// Together with OnSourceRemoved this keeps ShouldWriteVmdaData equal to whether this
		/// engine's source sits in a database; sources of other engines are ignored.
		/// </summary>
		void OnSourceAdded(IVmdaSource source)
		{
			if (IsSource(source))
				_detectorEngineUnit.ShouldWriteVmdaData = true;
		}

		void OnSourceRemoved(IVmdaSource source)
		{
			if (IsSource(source))
				_detectorEngineUnit.ShouldWriteVmdaData = false;
		}

		/// <summary>
		/// Only Add and Remove change subscriptions; other actions such as Refresh are ignored.
		/// </summary>
		void vmdaDatabases_CollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			IVmdaDatabase element = (IVmdaDatabase)e.Element;
			switch (e.Action)
			{
				case CollectionChangeAction.Add:
					element.OnSourceAdded += OnSourceAdded;
					element.OnSourceRemoved += OnSourceRemoved;
					break;
				case CollectionChangeAction.Remove:
					element.OnSourceAdded -= OnSourceAdded;
					element.OnSourceRemoved -= OnSourceRemoved;
					break;
			}
		}

		void camera_DisplayVideoChannelChanged(object sender, DisplayVideoChannelEventArgs e)
		{
			updateVmdaSources();
		}

		/// <summary>
		/// Writes the media source matching the chosen stream into DataSupplier, which
		/// updateCameraStream reads back later. The decoder is looked up only when the supplier
		/// changes, and with no decoder offer Source becomes an empty string.
		/// </summary>
		void detectorEngineUnit_BeforeSave(object sender, EventArgs e)
		{
			if (IsAudio(_detectorEngineUnit.DetectorEngineType.Id))
				return;

			string mediaSource = _detectorEngineUnit.CameraStream == CameraStreamEnum.Alert ? _camera.DisplayVideoChannel.ChannelAccessPoint : _camera.Name;

			if (_detectorEngineUnit.DataSupplier != mediaSource)
			{
				string decoder = getDecoderName(mediaSource, "Video");

				_detectorEngineUnit.DataSupplier = mediaSource;
				_detectorEngineUnit.Source = decoder;
			}
		}

		/// <summary>
		/// Brings the database membership of this engine's source in line with ShouldWriteVmdaData:
		/// removes it if present but not wanted, adds it to the first host database if wanted but
		/// absent, and does nothing when the engine has no source or the host has no database.
		/// </summary>
		void updateVmdaSources()
		{
			IVmdaSource vmdaSource = getVmdaSourceForDetectorEngine();

			if (vmdaSource != null)
			{
				IVmdaDatabase vmdaDatabase = doesVmdaSourceConnectedToVmdaDatabase(vmdaSource);

				bool isSourceAddedToDatabase = vmdaDatabase != null;

				if (isSourceAddedToDatabase && !_detectorEngineUnit.ShouldWriteVmdaData)
				{
					LogBl.Debug("[DetectorEngine]: Remove source from vmda {0}", vmdaSource.Name);
					vmdaDatabase.RemoveSource(vmdaSource);
				}

				if (!isSourceAddedToDatabase && _detectorEngineUnit.ShouldWriteVmdaData)
				{
					foreach (IVmdaDatabase aVmdaDatabase in _camera.Host.VmdaDatabases)
					{
						LogBl.Debug("[DetectorEngine]: Add source from vmda {0}", vmdaSource.Name);
						aVmdaDatabase.AddSource(vmdaSource);
						break; // use any vmda database because one vmda for host is desirable
					}
				}
			}
		}

		/// <summary>
		/// With sourceType Video the offer type is VideoSource and the constraint asks for an
		/// uncompressed source of the given media source whose access point contains VideoDecoder.
		/// The first offer's access_point is parsed and returned, so the trading order decides
		/// among several; no offer gives an empty string.
		/// </summary>
		string getDecoderName(string mediaSource, string sourceType)
		{
			var host = (Host)_camera.Host;

			string type = string.Format("{0}Source", sourceType);
			string constraint = string.Format("media_source=='{0}' and compressed==FALSE and '{1}Decoder' ~ access_point", mediaSource, sourceType);
			Offer[] offers = host.Trading.FindOffers(type, constraint, true);

			foreach (Offer offer in offers)
			{
				ObjectName decoderName = ObjectName.Parse((string)Trading.ExtractProperties(offer)["access_point"]);

				return decoderName.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Reconciles VMDA sources with the stored ShouldWriteVmdaData before detectors and stream
		/// are refreshed, then re-reads activation from the host.
		/// </summary>
		void detectorEngineUnit_Loaded(object sender, EventArgs args)
		{
			updateVmdaSources();

			_detectors.Update();

			updateCameraStream();

			this.RefreshIsActivated(_camera.HostImpl.IsServiceActive(this.Name));
		}

		public Camera Camera
		{
			get
			{
				return _camera;
			}
		}

		public DetectorEngineUnit DetectorEngineUnit
		{
			get
			{
				return _detectorEngineUnit;
			}
		}

		public string Name
		{
			get
			{
				return _detectorEngineUnit.GetUid();
			}
		}

		public string PeerId
		{
			get
			{
				// Only the ObjectId part of the parsed uid, not the whole name.
				return ObjectName.Parse(_detectorEngineUnit.GetUid()).ObjectId;
			}
		}

		public bool IsActivated
		{
			get
			{
				return _isActivated;
			}
		}

		/// <summary>
		/// IsActivatedChanged fires only on a real change, but every detector is refreshed on every
		/// call.
		/// </summary>
		public void RefreshIsActivated(bool isActivated)
		{
			if (_isActivated != isActivated)
			{
				_isActivated = isActivated;
				onIsActivatedChanged();
			}

			foreach (Detector detector in this.Detectors)
			{
				detector.RefreshIsActivated(isActivated);
			}
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName
		{
			get
			{
				return _detectorEngineUnit.DisplayName;
			}
		}

		public string DisplayId
		{
			get
			{
				return _detectorEngineUnit.DisplayId;
			}
		}

		public event EventHandler DisplayNameChanged;

		private void onIsActivatedChanged()
		{
			if (this.IsActivatedChanged != null)
				this.IsActivatedChanged(this, EventArgs.Empty);
		}

		public event EventHandler IsActivatedChanged;

		public ISettings GetSettings()
		{
			return new Settings(_detectorEngineUnit);
		}

		public string TypeName
		{
			get
			{
				// Empty when no engine type is set; IsAudio callers and BeforeSave read
				// DetectorEngineType.Id without this check.
				if (_detectorEngineUnit.DetectorEngineType == null)
					return string.Empty;

				return _detectorEngineUnit.DetectorEngineType.Id;
			}
		}

		public string TypeDisplayName
		{
			get
			{
				if (_detectorEngineUnit != null && _detectorEngineUnit.DetectorEngineType != null)
				{
					return _detectorEngineUnit.DetectorEngineType.ToString();
				}
				LogBl.Error("[DetectorEngine]: Can't get TypeDisplayName");
				return String.Empty;
			}
		}

		public uint MaxDetectorCount
		{
			get
			{
				return _detectors.MaxDetectorCount;
			}
		}

		public IDetectorHostUnit Unit
		{
			get
			{
				return _detectorEngineUnit;
			}
		}

		public ITypedServiceProvider<IDetector> Detectors
		{
			get
			{
				return _detectors;
			}
		}

		public ICamera GetCamera()
		{
			return _camera;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The _disposed flag turns repeated calls into no-ops. Source handlers are detached from
		/// the databases present at disposal time, which includes any added later through
		/// CollectionChanged, and the unit is disposed last.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			if (disposing)
			{
				if (_detectorEngineUnit != null)
				{
					_detectorEngineUnit.Loaded -= this.detectorEngineUnit_Loaded;
					_detectorEngineUnit.BeforeSave -= this.detectorEngineUnit_BeforeSave;

					_camera.Host.VmdaDatabases.CollectionChanged -= vmdaDatabases_CollectionChanged;
					_camera.DisplayVideoChannelChanged -= camera_DisplayVideoChannelChanged;

					foreach (IVmdaDatabase vmdaDatabase in _camera.Host.VmdaDatabases)
					{
						vmdaDatabase.OnSourceAdded -= OnSourceAdded;
						vmdaDatabase.OnSourceRemoved -= OnSourceRemoved;
					}

					if (_detectorEngineUnit != null)
						_detectorEngineUnit.Dispose();
				}
			}

			_disposed = true;
		}

		# endregion

		#region Private Fields

		readonly DetectorServiceProvider _detectors;
		readonly DetectorEngineUnit _detectorEngineUnit;
		bool _isActivated = false;

		readonly Camera _camera;

		bool _disposed = false;

		#endregion
	}
}
