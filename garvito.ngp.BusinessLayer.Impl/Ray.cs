/*
 * Models an alarm-input sensor and an external face recognizer as server components. Ray listens
 * to detector events on its access point: raw events go straight to DetectorEvent subscribers,
 * while the others switch its on/off state and raise StateChanged only when the state really
 * changes. Automatic rules are available only while a camera is attached, through a trigger
 * created lazily under the camera lock. Remote settings are requested through a shared helper
 * after the configuration unit is checked. RealtimeRecognizerExternal forwards events that carry a
 * listed-face detail, reports its single configured list and fetches face images from the external
 * object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel.SettingsComparer;
using omg.org.CosNaming;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.Generic;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using IRemoteSettingsRequester = garvito.ngp.BusinessLayer.IRemoteSettingsRequester;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class Ray : EquipmentEventComponent<RayUnit>, garvito.ngp.BusinessLayer.IRay, IState, IAutomaticRulesTrigger, ICameraBackReferenceSetter, IRemoteSettingsRequester
    {
        public Ray(IpDevice ipDevice, string accessPoint, string friendlyNameOffer, garvito.ngp.Common.Lazy<RayUnit> rayUnit)
            : base(ipDevice, accessPoint, garvito.ngp.Common.Utils.ComplexAccessPoint2Id(accessPoint), friendlyNameOffer, rayUnit)
        {
            _ipDevice = ipDevice;

            _detectorEventsSubscr = HostImpl.MultiplexerEvents.Subscribe<DetectorEventArgs>(accessPoint, OnDetectorEvent);
        }

        private void OnDetectorEvent(object sender, DetectorEventArgs args)
        {
            // Raw events carry no state change and leave CurrentState as it is.
            if (args.State == DetectorEventArgs.AlertState.Raw) // just forward raw events
            {
                var handler = DetectorEvent;
                if (handler != null)
                    handler(sender, args);
                return;
            }

            // Start maps to On; every other non-raw state maps to Off.
            CurrentState = args.State == DetectorEventArgs.AlertState.Start
                ? CommonNotification.StateControlSwitch.On
                : CommonNotification.StateControlSwitch.Off;
        }

        private CommonNotification.StateControlSwitch _state;
        public CommonNotification.StateControlSwitch CurrentState
        {
            get { return _state; }
            // The setter is private, so only detector events change the state; assigning the
            // current value again raises no event.
            private set
            {
                if (_state != value)
                {
                    _state = value;
                    onStateChanged();
                }
            }
        }

        private void onStateChanged()
        {
            Log.Debug("New state<{0}>", _state);
            var handler = StateChanged;
            if (handler != null)
                handler(this, new StateChangeEventArgs(CurrentState));
        }

        public event EventHandler<StateChangeEventArgs> StateChanged;

        public event EventHandler<DetectorEventArgs> DetectorEvent;


        // IAutomaticRulesTrigger
        public garvito.ngp.BusinessLayer.IMacro GetAutomaticRules()
        {
            // Without a camera this reports no rules instead of failing, while SetAutomaticRules
            // throws in the same case.
            return rulesTrigger == null ? null : rulesTrigger.GetAutomaticRules();
        }

        public void SetAutomaticRules(garvito.ngp.BusinessLayer.IMacro macro)
        {
            if (rulesTrigger == null)
                throw new ApplicationException("Ray has no camera");

            rulesTrigger.SetAutomaticRules(macro);
        }

        /// <summary>
        /// Returns null while no camera is set. The trigger is created once and kept, so clearing
        /// the camera and setting it again reuses the same instance.
        /// </summary>
        private AutomaticRulesTrigger rulesTrigger
        {
            get
            {
                lock (_lockCamera)
                {
                    if (_camera == null)
                        return null;
                    if (_autoRulesTriggerImpl == null)
                        _autoRulesTriggerImpl = new AutomaticRulesTrigger(this);
                    return _autoRulesTriggerImpl;
                }
            }
        }

        public IVideoComponent Camera
        {
            get
            {
                // Shares _lockCamera with rulesTrigger, so the camera check and the lazy creation
                // of the trigger happen as one step.
                lock (_lockCamera)
                    return _camera;
            }
            set
            {
                lock (_lockCamera)
                {
                    if (_camera != value)
                    {
                        _camera = value;
                    }
                }
            }
        }

        // IRemoteSettingsRequester

        public void RequestRemoteSettings()
        {
            // A missing or disabled unit is reported with Error through
            // RequestRemoteSettingsCompleted, not by an exception, so callers always get a
            // completion event.
            var rayUnit = Unit.Value;
            if (rayUnit == null)
            {
                Log.Error("RequestRemoteSettings failed - Unit doesn't exist");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Error);
                return;
            }

            if (!rayUnit.Enabled)
            {
                Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Error);
                return;
            }

            // The request is addressed to the sensor's IO device; for example, an IoDeviceId of 3
            // gives "ioDevice:3".
            string path = string.Format("ioDevice:{0}", rayUnit.IoDeviceId);

            Log.Debug(string.Format("RequestRemoteSettings {0} ray:{1}", path, rayUnit.Id));

            // Passing the event hands the helper the handlers subscribed at this moment; handlers
            // added after the call are not reached by this request.
            RemoteSettingsHelper.RequestRemoteSettings(path, this, _ipDevice, rayUnit, RequestRemoteSettingsCompleted);
        }

        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
        {
            var handler = RequestRemoteSettingsCompleted;
            if (handler != null)
                handler(this, new RequestRemoteSettingsCompletedEventArg(result));
        }

        protected override void OnDisposing()
        {
            // Releases the subscription made in the constructor before the base class disposes.
            _detectorEventsSubscr.Dispose();
            base.OnDisposing();
        }

        private readonly IpDevice _ipDevice;
        private string _displayId;
        private AutomaticRulesTrigger _autoRulesTriggerImpl;
        private EventReceiver.Subscription _detectorEventsSubscr;
        private IVideoComponent _camera;
        private object _lockCamera = new object();

        public override string DisplayId
        {
            get
            {
                // Computed on first use and then cached: the service component's display id, then
                // the IO device id and the sensor id taken from the name, joined with dots.
                if (string.IsNullOrWhiteSpace(_displayId))
                {
                    _displayId = string.Join(".", 
                        ServiceComponent.DisplayId,
                        garvito.ngp.Common.Utils.RayAccessPoint2IODeviceId(Name),
                        garvito.ngp.Common.Utils.ComplexAccessPoint2Id(Name));
                }
                return _displayId;
            }
        }
    }

    class RealtimeRecognizerExternal : ServiceComponent<RealtimeRecognizerExternalUnit>, garvito.ngp.BusinessLayer.IRecognizerExternal
    {
        private Common.Robust<garvito.ru.ORM.RealtimeRecognizerExternal> _realtimeRecognizerExternal;
        private Host _node;
        private EventReceiver.Subscription _subscr;
        private readonly object _lock = new object();
        public RealtimeRecognizerExternal(Host node, string accessPoint)
            : base(node, accessPoint, new Common.Lazy<RealtimeRecognizerExternalUnit>(() => new RealtimeRecognizerExternalUnit(accessPoint, node.AdminHelper, false)))
        {
            _node = node;

            // Wraps a lookup of the external recognizer object by this component's name in the
            // configuration container.
            _realtimeRecognizerExternal = new Common.Robust<garvito.ru.ORM.RealtimeRecognizerExternal>(
                () => node.AdminHelper.ConfigContainer.FindExternalObject(Name) as garvito.ru.ORM.RealtimeRecognizerExternal);

            // Receives detector events published under the component name.
            _subscr = node.MultiplexerEvents.Subscribe<DetectorEventArgs>(Name, OnListedFaceDetected);
        }

        private void OnListedFaceDetected(object sender, DetectorEventArgs args)
        {
            // The event is raised at most once per detector event, as soon as any detail is a
            // listed-face detection; events without such a detail are dropped.
            foreach (var detail in args.Details)
            {
                if (detail is DetectorEventDetails.ExternalListedFaceDetectedInfo)
                {
                    var handler = ListedObjectDetectedEvent;
                    if (handler != null)
                        handler(sender, args);
                    return;
                }
            }
        }

        public event EventHandler<DetectorEventArgs> ListedObjectDetectedEvent;

        protected override void OnDisposing()
        {
            _subscr.Dispose();
            base.OnDisposing();
        }

        public void DeleteService()
        {
            // Any failure is logged and rethrown as StorageOperationException, carrying the
            // original message and the original's inner exception.
            try
            {
                (HostImpl.AdminHelper).DeleteObject(ObjectName.Parse(Name).ToCosName());
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw new StorageOperationException(e.Message, e.InnerException);
            }
        }
        
        #region IRecognizerExternal

        public IEnumerable<SObjectList> GetObjectLists
        {
            get 
            {
                // Always a single list built from the configuration unit, with DateTime.MinValue
                // as its timestamp.
                List<SObjectList> _listInfo = new List<SObjectList>();
                _listInfo.Add(new SObjectList(Unit.Value.ListId, Unit.Value.ListName, DateTime.MinValue, Unit.Value.ListMinimalScore));
                return _listInfo;
            }
        }

        public byte[] GetListedObjectImage(string listId, string objectId)
        {
            // Stays an empty array when the call fails or returns nothing; both cases are logged.
            var imageRaw = new byte[0];

            _realtimeRecognizerExternal.ExecuteMethod(realtimeRecognizer =>
            {
                // The list id must be a GUID string; its 16 bytes are passed to the recognizer's
                // own Guid type.
                garvito.ru.Notification.Guid _listId = new garvito.ru.Notification.Guid(new Guid(listId).ToByteArray());
                imageRaw = realtimeRecognizer.GetListedFaceImage(_listId, objectId);

            },
            e =>
            {
                Log.Error("Can't get image of face {0} from list {1}", objectId, listId);
            });

            if (imageRaw.Length == 0)
            {
                Log.Error("Can't found image of face {0} from list {1}", objectId, listId);
            }
           
            return imageRaw;
        }

        #endregion

        /// <summary>
        /// When the configuration is removed, this recognizer is also taken out of the host's list
        /// of external face recognizers.
        /// </summary>
        protected override void OnConfigurationRemoved()
        {
            (HostImpl.ExternalFaceRecognizers).Remove(this);
        }

    }
}
