/*
 * Wraps one detector unit belonging to a camera, exposing the unit's ids, display name and
 * settings, and keeping an activation flag. The flag is true only when the host reports the
 * service as active and the unit's Enabled flag is also true. The constructor takes the service
 * name from eventSupplierName, asks the camera's host whether that service is active, and derives
 * the starting flag from that answer. The automatic alarm rules are read and written through an
 * AutomaticRulesTrigger, which is created on first use and bound to this detector.
 */
using System;

using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
using Drarerex.Ngp.BusinessLayer.Configuration.Peers;
using garvito.ngp.Common;

using ConfiguratorInterface;


namespace garvito.ngp.BusinessLayer.Impl
{
	using Drarerex.Ngp.BusinessLayer.Configuration.Locale;
	using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;

	#region DetectorBase

	internal class Detector : IDetector, IAutomaticRulesTrigger
	{
		private readonly DetectorBaseUnit _detectorUnit;
		private readonly string _eventSupplierName;
		private readonly Camera _camera;
		private bool _isActivated;
		private AutomaticRulesTrigger _autoRulesTriggerImpl;
		private object _lockThis = new object();

		public Detector(Camera camera, string eventSupplierName, DetectorBaseUnit detectorUnit)
		{
			_camera = camera.ArgumentNotNull("camera");

			_eventSupplierName = eventSupplierName.ArgumentNotNullOrEmpty("eventSupplierName");

			_detectorUnit = detectorUnit.ArgumentNotNull("detectorUnit");

			// A handler cannot be attached before the constructor returns, so a change raised from
			// here has no listeners; afterwards, callers report new service states through
			// RefreshIsActivated.
			var camActivated = camera.HostImpl.IsServiceActive(ObjectName.Parse(eventSupplierName).FederalApplicationName);
			RefreshIsActivated(camActivated);
		}

		public string EventSupplierName
		{
			get { return _eventSupplierName; }
		}

		public Camera Camera
		{
			get { return _camera; }
		}

		#region IDetector, IFriendlyNamedComponent

		public string DisplayName
		{
			get { return _detectorUnit.DisplayName; }
			protected set { _detectorUnit.DisplayName = value; }
		}


		public string DisplayId
		{
			get { return _detectorUnit.DisplayId; }
		}


		public bool IsActivated
		{
			get { return _isActivated; }
		}

		public event EventHandler DisplayNameChanged;
		public event EventHandler IsActivatedChanged;
		
		#endregion

		#region INamedComponent

		/// <summary>
		/// The same decimal text as PeerId, since Id is the unit's Id.
		/// </summary>
		public string Name
		{
			get { return Id.ToString(); }
		}

		public string PeerId
		{
			get { return _detectorUnit.Id.ToString(); }
		}

		#endregion

		#region IConfigurable

		public ISettings GetSettings()
		{
			return new Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.Settings(_detectorUnit);
		}

		#endregion

		/// <summary>
		/// The stored flag combines the reported service state with the unit's Enabled flag: for
		/// example, an active service with a disabled unit gives false. Because the flag is flipped
		/// only when it differs from that result, IsActivatedChanged is raised only on real
		/// transitions.
		/// </summary>
		public void RefreshIsActivated(bool isActivated)
		{
			if(_isActivated != (isActivated && _detectorUnit.Enabled))
			{
				_isActivated = !_isActivated;	//все равно вызывается событие!
				onIsActivatedChanged();
			}
		}

		private void onIsActivatedChanged()
		{
			if(IsActivatedChanged != null)
				IsActivatedChanged(this, EventArgs.Empty);
		}

		#region IDetectorComponent members

		public short Id
		{
			get { return _detectorUnit.Id; }
		}

		public DetectorBaseUnit DetectorUnit
		{
			get { return _detectorUnit; }
		}

		public bool IsVisible
		{
			// Visibility is decided by DetectorEngine from the unit's engine type name and
			// detector type name, not by the activation flag.
			get { return DetectorEngine.IsVisible(_detectorUnit.DetectorEngineTypeName, _detectorUnit.DetectorTypeName); }
		}

		public IDetectorUnit Unit
		{
			get { return _detectorUnit; }
		}

		#endregion

		#region IAutomaticRulesTrigger Members

		public ICamera GetCamera()
		{
			return _camera;
		}

		/// <summary>
		/// The check and creation happen under _lockThis, so concurrent first readers all get the
		/// same trigger instance.
		/// </summary>
		private AutomaticRulesTrigger RulesTrigger
		{
			get
			{
				AutomaticRulesTrigger ret;
				lock(_lockThis)
				{
					if(_autoRulesTriggerImpl == null)
						_autoRulesTriggerImpl = new AutomaticRulesTrigger(this);
					ret = _autoRulesTriggerImpl;
				}
				return ret;
			}
		}

		/// <summary>
		/// Правила генерации событий (устанавливаемые формой настройки тревог).
		/// </summary>
		public DetectorAutoRulesEx AutomaticRules
		{
			get
			{
				// If the trigger holds plain rules, each read wraps them in a new
				// DetectorAutoRulesEx with Guid.Empty, so repeated reads do not return the same
				// object.
				DetectorAutoRules wrapped = RulesTrigger.AutomaticRules;

				DetectorAutoRulesEx ret = wrapped as DetectorAutoRulesEx;
				if(ret == null)
					ret = new DetectorAutoRulesEx(wrapped, Guid.Empty);
				return ret;
			}
			set
			{
				RulesTrigger.AutomaticRules = value;
			}
		}

		#endregion
	}
	#endregion DetectorBase
}
