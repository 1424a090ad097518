/*
 * Represents one IP device around a lazily created device unit, which is a gRPC unit or a classic
 * unit depending on a constructor flag. Connection details come from trading offers and are cached
 * under a lock until the configuration changes. Linking and unlinking a component updates the
 * unit's links first, then the typed equipment containers when the link is to this device itself,
 * and then saves the meta-offers config. Firmware requests run on the thread pool and report
 * through an event. gRPC devices lazily resolve an ACFA device, which receives settings pushed by
 * the unit's apply event.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorInterface;
using omg.org.CosTrading;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Common.OffersPropertyNames;
using garvito.ngp.Component;
using garvito.ngp.BusinessLayer.Impl.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class IpDevice : ServiceComponent<DeviceUnit>, IIpDevice
    {
        /// <summary>
        /// Null until the first successful offer lookup. OnConfigurationChanged sets it back to
        /// null, and every access goes through _lockConnectionInfo.
        /// </summary>
        private ConnectionInfo _connectionInfo;
        private readonly LazyEquipmentHolder _equipmentRaw;
        private readonly EquipmentHolderDevice _equipment;
        private readonly string _objectType;
        private readonly object _lockConnectionInfo = new object();
        private readonly bool _isGrpc;
        /// <summary>
        /// Only filled for gRPC units, on the first read of ACFADevice once the configuration is
        /// loaded. _deviceNode is created in the same locked step.
        /// </summary>
        private ACFADeviceBase _acfaDevice;
        /// <summary>
        /// Marks that IsIpServer has already been computed, so that _isIpServer is calculated only
        /// once.
        /// </summary>
        private bool _isIpServerAcquired;
        private bool _isIpServer;
        private IDeviceNode _deviceNode;
        /// <summary>
        /// Serialises both the one-time IsIpServer computation and the lazy creation of _acfaDevice
        /// and _deviceNode.
        /// </summary>
        private object _lockThis = new object();

        /// <summary>
        /// The unit factory picks GrpcDeviceUnit or DeviceUnit from isGrpc. The license checker is
        /// passed through an `as` cast, so it arrives as null when the domain's checker does not
        /// implement the internal interface.
        /// </summary>
        public IpDevice(Host host, string accessPoint, bool isGrpc=false)
            : base(host, Utils.GenerateApplicationName(accessPoint), 
            new Common.Lazy<DeviceUnit>(() => isGrpc? new GrpcDeviceUnit(accessPoint, host.AdminHelper, host.TradingHelper, host.Domain.LicenseRestrictionChecker as ILicenseRestrictionCheckerInternal)
                : new DeviceUnit(accessPoint, host.AdminHelper, host.TradingHelper, host.Domain.LicenseRestrictionChecker as ILicenseRestrictionCheckerInternal)))
        {
            if (isGrpc)
            {
                // When the unit is not a GrpcDeviceUnit, no apply handler is attached and
                // IsActivated is left as it was.
                GrpcDeviceUnit c = Unit.Value as GrpcDeviceUnit;
                if (c != null)
                {
                    // Settings pushed by the gRPC unit as JSON are forwarded to the ACFA device
                    // through ApplySettings.
                    c.apply += ApplySettings;
                    IsActivated = true;
                }  
            }
            _isGrpc = isGrpc;
            _objectType = ObjectName.Parse(accessPoint).ObjectType;

            _equipmentRaw = new LazyEquipmentHolder(this);
            _equipment = new EquipmentHolderDevice(_equipmentRaw, accessPoint, host);

            // The information object is resolved by path from the device name. For a device named
            // "D", the path is "D/DeviceInformation".
            DeviceInformation = new Common.Robust<ru.Equipment.DeviceInformation>(() => host.AdminHelper.ResolveObject(Name + "/DeviceInformation") as ru.Equipment.DeviceInformation);

            subscribeStateEvent();
        }

        /// <summary>
        /// ACFADevice is non-null only for a gRPC unit whose configuration is loaded. This handler
        /// is attached only on the gRPC path.
        /// </summary>
        public void ApplySettings(object sender, JsonStringEventArgs e)
        {
            ACFADevice.ApplySettings(e.jsonString);
        }

        public Common.Robust<ru.Equipment.DeviceInformation> DeviceInformation { get; private set; }
        internal IEquipmentHolder EquipmentRaw { get { return _equipmentRaw; } }
        public IEquipmentHolder Equipment { get { return _equipment; } }

        public bool IsConfigurationLoaded
        {
            get
            {
                // Requires both that the lazy unit has been acquired and that the value it
                // produced is non-null.
                return Unit.IsAcquired && Unit.Value != null;
            }
        }

        public bool IsGeneric
        {
            get
            {
                // Casts the unit to NgpApplicationUnit without checking IsConfigurationLoaded.
                // ResetEquipment checks that first before calling it.
                return ((NgpApplicationUnit) Unit.Value).IsGenericDevice();
            }
        }

        public void ResetToDefaultProperties()
        {
            // Does nothing when no configuration is loaded. Otherwise it clears the offers cache
            // after the reset so that later offer reads reflect the new properties.
            if (!IsConfigurationLoaded)
            {
                return;
            }
            DeviceUnit unit = Unit.Value;
            unit.ResetToDefaultProperties();
            HostImpl.AdminHelper.OffersManager.ClearCache();
        }

        public bool BlockingConfiguration
        {
            // This property and the ones that follow read Unit.Value directly, with no loaded
            // check.
            get
            {
                return Unit.Value.BlockingConfiguration;
            }
            set
            {
                Unit.Value.BlockingConfiguration = value;
            }
        }

        public bool IsBlockingConfigurationSupported
        {
            get
            {
                return Unit.Value.IsBlockingConfigurationSupported;
            }
        }

        public bool IsJoystickSupported
        {
            get
            {
                // False when the device has no I/O channels.
                return Equipment.IoDeviceChannels.Any(c => c.IsJoystickSupported);
            }
        }

        public bool IsDeviceNodesSupported
        {
            get
            {
                return Unit.Value.IsDeviceNodesSupported;
            }
        }

        public EDeviceConfigurationStatus DeviceConfigurationStatus
        {
            get
            {
                return Unit.Value.DeviceConfigurationStatus;
            }
        }

        public void ResetEquipment()
        {
            // gRPC devices reload the ACFA configuration instead, and this happens without the
            // IsConfigurationLoaded check.
            if (_isGrpc)
            {
                doLoadGrpcConfig();
                return;
            }

            if (!IsConfigurationLoaded)
            {
                return;
            }

            try
            {
                DeviceUnit unit = Unit.Value;
                if (IsGeneric)
                {
                    // Builds the autodetect key "ip:port:login:password". For example, address
                    // "host", port 80, login "u" and password "p" give "host:80:u:p".
                    string discoveryFirstDeviceName = string.Format("{0}:{1}:{2}:{3}", IPAddress, IPPort, unit.Login, unit.Password);
                    IEnumerable<IDeviceInfo> deviceDescriptions = HostImpl.DiscoveryIpDevice.Autodetect(discoveryFirstDeviceName, Vendor);
                    // Takes the first detected device that has a non-empty description. If there
                    // is none, the method returns early and the offers cache is not cleared.
                    IDeviceInfo newDeviceInfo = deviceDescriptions.FirstOrDefault((deviceInfo) => !string.IsNullOrEmpty(deviceInfo.DeviceDescription));
                    if (newDeviceInfo == null)
                    {
                        Log.Error("[ResetEquipment]: cannot get device description");
                        return;
                    }
                    unit.UpdateGenericTopology(newDeviceInfo.DeviceDescription);
                }
                else
                {
                    unit.ResetEquipment();
                }
                HostImpl.AdminHelper.OffersManager.ClearCache();
            }
            catch (Exception ex)
            {
                // Exceptions from autodetection or the reset are logged and not rethrown.
                Log.Error(ex, "[ResetEquipment]: Error occurred");
            }
        }

        /// <summary>
        /// Returns at once. The result arrives later through RequestActualFirmwareCompleted, raised
        /// on a thread-pool thread.
        /// </summary>
        public void RequestActualFirmware()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            { 
                doRequestActualFirmware();
            });
        }

        public event EventHandler<RequestActualFirmwareEventArgs> RequestActualFirmwareCompleted;

        public IConnectionInfo ConnectionInfo
        {
            get
            {
                // The offer query and the cache fill both run inside the lock, so concurrent
                // readers never build two instances.
                lock (_lockConnectionInfo)
                {
                    if (_connectionInfo == null)
                    {
                        Offer[] offers = HostImpl.TradingHelper.GetApplicationOffersByAccessPoint(
                            ThOfferType.Make("IpComponentConnectionInfo"), Name);

                        bool found = false;
                        foreach (var offer in offers)
                        {
                            Dictionary<string, object> offerProperties = Trading.ExtractProperties(offer);
                            object accessPoint;
                            offerProperties.TryGetValue(PropertyName.ACCESS_POINT, out accessPoint);

                            // Offers are filtered again by an exact, case-sensitive match of
                            // ACCESS_POINT against Name. Only the first match is cached.
                            if (accessPoint != null && (accessPoint as string) == Name)
                            {
                                _connectionInfo = new ConnectionInfo(offerProperties);
                                found = true;
                                break;
                            }
                        }

                        // A miss is not cached. Each later call queries the offers again and
                        // returns a new empty object until an offer appears.
                        if (!found)
                        {
                            Log.Warn("Can't find IpComponentConnectionInfo offer for device: {0}", Name);
                            return new EmptyConnectionInfo();
                        }
                    }
                    return _connectionInfo;
                }
            }
        }

        public string MACAddress
        {
            get 
            { 
                // This property and the four after it go through ConnectionInfo each time. Without
                // an offer they yield null strings and port 0.
                return ConnectionInfo.MACAddress; 
            }
        }

        public string IPAddress
        {
            get 
            { 
                return ConnectionInfo.LANAddress; 
            }
        }

        public ushort IPPort
        {
            get 
            { 
                return ConnectionInfo.LANPort; 
            }
        }

        public string Vendor
        {
            get 
            { 
                return ConnectionInfo.Vendor; 
            }
        }

        public string Model
        {
            get 
            { 
                return ConnectionInfo.Model;
            }
        }
        
        public T FindComponent<T>(string name) where T : IComponent
        {
            // Looks the component up in the raw holder and returns default(T) when no container
            // exists for T.
            ITypedContainer<T> provider = EquipmentRaw.GetProvider<T>();

            return provider != null ? provider.Lookup(name) : default(T);
        }

        public void RequestRemoteSettings()
        {
            DeviceUnit unit = Unit.Value;
            // A missing unit or a disabled unit fails synchronously, and the Fail event is raised
            // on the caller's thread.
            if (unit == null)
            {
                Log.Error("RequestRemoteSettings failed - unit doesn't exist");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Fail);
                return;
            }

            if (!unit.Enabled)
            {
                Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Fail);
                return;
            }
            // Passes the event's current delegate value, so handlers added after this call are not
            // notified of this request.
            RemoteSettingsHelper.RequestRemoteSettings("device", this, this, unit, RequestRemoteSettingsCompleted);
        }

        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
        {
            if (RequestRemoteSettingsCompleted != null)
            {
                RequestRemoteSettingsCompleted.Invoke(this, new RequestRemoteSettingsCompletedEventArg(result));
            }
        }

        /// <summary>
        /// Stores the device-side links first: for an I/O channel, each ray and each relay, and
        /// then the component itself. The config is saved at the end in every case. Equipment
        /// containers are updated only when the link target is this device.
        /// </summary>
        internal void AddLink(IDeviceComponent camera, INamedComponent component)
        {
            GuardBl.ArgumentNotNull(camera, "camera");
            GuardBl.ArgumentNotNull(component, "component");

            var ioDeviceChannel = component as IIoDeviceChannel;
            if (ioDeviceChannel != null)
            {
                foreach (var ray in ioDeviceChannel.Rays)
                {
                    Unit.Value.AddLink(camera.Name, ray.Name);
                }
                foreach (var relay in ioDeviceChannel.Relays)
                {
                    Unit.Value.AddLink(camera.Name, relay.Name);
                }
            }
            Unit.Value.AddLink(camera.Name, component.Name);
            if (ReferenceEquals(camera, this))
            {
                // The first matching case wins. A component that is both an I/O channel and a ray
                // is therefore filed as an I/O channel, because that case comes earlier.
                switch (component)
                {
                    case IGrabberChannel grabberChannel:
                        {
                            LinkComponent(grabberChannel);
                            break;
                        }
                    case IMicrophone microphone:
                        {
                            LinkComponent(microphone);
                            break;
                        }
                    case ISpeaker speaker:
                        {
                            LinkComponent(speaker);
                            break;
                        }
                    case ITelemetry telemetry:
                        {
                            LinkComponent(telemetry);
                            break;
                        }
                    case IIoDeviceChannel ioChannel:
                        {
                            LinkComponent(ioChannel);
                            break;
                        }
                    case ITextEventSource textEventSource:
                        {
                            LinkComponent(textEventSource);
                            break;
                        }
                    case IEmbeddedStorage embeddedStorage:
                        {
                            LinkComponent(embeddedStorage);
                            break;
                        }
                    case IRay ray:
                        {
                            LinkComponent(ray);
                            break;
                        }
                    case IRelay relay:
                        {
                            LinkComponent(relay);
                            break;
                        }
                    case IDeviceNode deviceNode:
                        {
                            LinkComponent(deviceNode);
                            break;
                        }
                    default:
                        {
                            Log.Debug(
                                "Could not link component {0} to IP device {1}, unknown component type {2}",
                                component.Name, Name, component.GetType());
                            break;
                        }
                }
            }
            Unit.Value.SaveMetaOffersConfig();
        }

        private void LinkComponent<T>(T component) where T : class, INamedComponent
        {
            Log.Debug("IpDevice(this={0}).LinkComponent({1})", Name, component.Name);
            ITypedContainer<T> provider = EquipmentHolderCamera.GetContainer(component, Equipment);
            // Skipping names that already exist keeps repeated AddLink calls from adding
            // duplicates. With no container the component is simply not added.
            if (provider != null && !provider.Exists(component.Name))
            {
                provider.Add(component);
            }
        }

        internal void DeleteLink(IDeviceComponent camera, INamedComponent component)
        {
            GuardBl.ArgumentNotNull(camera, "camera");
            GuardBl.ArgumentNotNull(component, "component");

            bool result = true;
            var ioDeviceChannel = component as IIoDeviceChannel;
            if (ioDeviceChannel != null)
            {
                foreach (var ray in ioDeviceChannel.Rays)
                {
                    // `&&` short-circuits, so after the first failed DeleteLink the remaining
                    // links are not attempted.
                    result = result && Unit.Value.DeleteLink(camera.Name, ray.Name);
                }
                foreach (var relay in ioDeviceChannel.Relays)
                {
                    result = result && Unit.Value.DeleteLink(camera.Name, relay.Name);
                }
            }
            result = result && Unit.Value.DeleteLink(camera.Name, component.Name);
            // If any deletion failed, the equipment containers and the saved config are both left
            // untouched.
            if (result)
            {
                if (ReferenceEquals(camera, this))
                {
                    switch (component)
                    {
                        case IGrabberChannel grabberChannel:
                            {
                                UnlinkComponent(grabberChannel);
                                break;
                            }
                        case IMicrophone microphone:
                            {
                                UnlinkComponent(microphone);
                                break;
                            }
                        case ISpeaker speaker:
                            {
                                UnlinkComponent(speaker);
                                break;
                            }
                        case ITelemetry telemetry:
                            {
                                UnlinkComponent(telemetry);
                                break;
                            }
                        case IIoDeviceChannel ioChannel:
                            {
                                UnlinkComponent(ioChannel);
                                break;
                            }
                        case ITextEventSource textEventSource:
                            {
                                UnlinkComponent(textEventSource);
                                break;
                            }
                        case IEmbeddedStorage embeddedStorage:
                            {
                                UnlinkComponent(embeddedStorage);
                                break;
                            }
                        case IRay ray:
                            {
                                UnlinkComponent(ray);
                                break;
                            }
                        case IRelay relay:
                            {
                                UnlinkComponent(relay);
                                break;
                            }
                        case IDeviceNode deviceNode:
                            {
                                UnlinkComponent(deviceNode);
                                break;
                            }
                        default:
                            {
                                Log.Debug(
                                    "Could not unlink component {0} from IP device {1}, unknown component type {2}",
                                    component.Name, Name, component.GetType());
                                break;
                            }
                    }
                }
                Unit.Value.SaveMetaOffersConfig();
            }
        }

        private void UnlinkComponent<T>(T component)
            where T : class, INamedComponent
        {
            Log.Debug("IpDevice(this={0}).UnlinkComponent({1})", Name, component.Name);
            // The container is chosen by the static type T through Equipment.GetProvider. Nothing
            // happens when no container exists.
            ITypedContainer<T> provider = Equipment.GetProvider<T>();
            if (provider != null)
            {
                provider.Remove(component);
            }
        }

        public override bool Equals(object obj)
        {
            // Equal either by reference or when obj is an IpDeviceConfigurableFactoryMethod whose
            // own Equals accepts this device. Any other type gives false.
            if (this == obj)
            {
                return true;
            }
            IpDeviceConfigurableFactoryMethod ipDeviceConfigurable = obj as IpDeviceConfigurableFactoryMethod;
            return ipDeviceConfigurable != null && ipDeviceConfigurable.Equals(this);
        }

        protected override void OnDisposing()
        {
            // The raw equipment holder is disposed before the base teardown runs.
            _equipmentRaw.Dispose();
            base.OnDisposing();
        }

        internal bool IsIpServer
        {
            get
            {
                lock (_lockThis)
                {
                    if (!_isIpServerAcquired)
                    {
                        // The flag is set before the scan, so the result is computed at most once
                        // and is not refreshed by OnConfigurationChanged.
                        _isIpServerAcquired = true;
                        List<string> accessPoints = new List<string>();
                        List<IGrabberChannel> cameraChannels = Equipment.VideoChannels.ToList();
                        foreach (var c in cameraChannels)
                        {
                            GrabberChannel streamer = c as GrabberChannel;
                            if (!accessPoints.Contains(streamer.OriginalAccessPoint))
                            {
                                accessPoints.Add(streamer.OriginalAccessPoint);
                            }
                            // True once two distinct original access points are seen. For channels
                            // with access points A, A and B, the count reaches 2 at B.
                            if (accessPoints.Count > 1)
                            {
                                _isIpServer = true;
                                break;
                            }
                        }
                    }
                }
                return _isIpServer;
            }
        }

        protected override void OnConfigurationChanged()
        {
            base.OnConfigurationChanged();
            // Invalidates the equipment view and drops the cached connection info, so the next
            // access re-reads the offers.
            _equipment.Invalidate();
            lock (_lockConnectionInfo)
            {
                _connectionInfo = null;
            }
        }

        protected override void CustomizeLicensedFeatures(List<IRestriction> licenseFeatures)
        {
            // Each device adds one to the IPS count. For example, an existing count of 2 becomes
            // 3, and an absent entry is created with count 1.
            int index = licenseFeatures.FindIndex(f => f.Feature == LicensedFeatureType.IPS);
            if (index < 0)
            {
                licenseFeatures.Add(new Restriction(LicensedFeatureType.IPS, 1));
            }
            else
            {
                Restriction restriction = (Restriction)licenseFeatures[index];
                restriction.Count++;
            }

            // Ensures an IPCamera entry exists with count 0 without changing an existing count.
            index = licenseFeatures.FindIndex(f => f.Feature == LicensedFeatureType.IPCamera);
            if (index < 0)
            {
                licenseFeatures.Add(new Restriction(LicensedFeatureType.IPCamera, 0));
            }
        }

        protected override void OnConfigurationRemoved()
        {
            // For every grabber channel, the camera registered under its original access point is
            // removed from the container and disposed. The device then removes itself from the
            // host's IP device list.
            CameraContainer cameraContainer = HostImpl.Cameras as CameraContainer;

            var cameraChannels = Equipment.VideoChannels.OfType<GrabberChannel>();
            foreach (var c in cameraChannels)
            {
                Camera camera = cameraContainer.Lookup(c.OriginalAccessPoint) as Camera;
                if (camera != null)
                {
                    cameraContainer.CommonRemove(camera.Name, false);
                    camera.Dispose();
                }
            }

            HostImpl.IpDevices.Remove(this);
        }

        public IACFADevice ACFADevice
        {
            get
            {
                // Double-checked creation. It returns null for non-gRPC units, for units that are
                // not loaded, and for units that are not a GrpcDeviceUnit.
                if (_isGrpc && _acfaDevice == null && IsConfigurationLoaded)
                {
                    GrpcDeviceUnit unit = Unit.Value as GrpcDeviceUnit;
                    if (unit != null)
                    {
                        lock (_lockThis)
                        {
                            if (_acfaDevice == null)
                            {
                                _acfaDevice = HostImpl.ACFADevice(unit.ShortName);
                                // The device node is built over a lazy that produces a null unit.
                                Common.Lazy<DeviceNodeUnit> deviceNodeUnit = new Common.Lazy<DeviceNodeUnit>(() => null);
                                _deviceNode = new DeviceNode(this, Name, null, null, deviceNodeUnit, true);
                            }
                        }
                    }
                        
                }
                return _acfaDevice;
            }
        }

        public IDeviceNode DeviceNode
        {
            get
            {
                // Reading ACFADevice here triggers the lazy creation, so _deviceNode is filled
                // before it is returned.
                if (ACFADevice == null)
                {
                    return null;
                }
                return _deviceNode;
            }
        }

        private void doLoadGrpcConfig()
        {
            try
            {
                if (ACFADevice != null)
                {
                    GrpcDeviceUnit unit = Unit.Value as GrpcDeviceUnit;
                    if (unit != null)
                    {
                        // The config name is "ACFA." plus the unit's short name. For example, "D1"
                        // gives "ACFA.D1".
                        ACFADevice.LoadConfig("ACFA." + unit.ShortName);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[doLoadGrpcConfig]: Error while getting device description");
            }
        }

        private void doRequestActualFirmware()
        {
            string deviceFirmware = string.Empty;
            ru.Equipment.EAcquiringFirmwareResult result = ru.Equipment.EAcquiringFirmwareResult.Unknown;
            // Shows a placeholder text while the request runs. An exception replaces it with the
            // failure text and leaves result as Unknown.
            Unit.Value.ActualFirmware = Resources.ActualFirmwareRequest_RequestInProgress;

            DeviceInformation.ExecuteMethod(deviceInformation =>
            {
                result = deviceInformation.AcquireActualFirmware(out deviceFirmware);
            }
            ,
            ex =>
            {
                Unit.Value.ActualFirmware = Resources.ActualFirmwareRequest_Failed;
                Log.Error(ex, "doRequestActualFirmware failed");
            });

            // Only a successful result stores the reported firmware on the unit.
            if (result == ru.Equipment.EAcquiringFirmwareResult.Success)
            {
                Unit.Value.ActualFirmware = deviceFirmware;
            }

            // The event fires on every outcome. An exception is reported as state None, because
            // result stays Unknown.
            if (RequestActualFirmwareCompleted != null)
            {
                RequestActualFirmwareCompleted.Invoke(this, new RequestActualFirmwareEventArgs(convertAcquiringFirmwareResult(result), deviceFirmware));
            }
        }

        private static ERequestFirmwareOperationState convertAcquiringFirmwareResult(ru.Equipment.EAcquiringFirmwareResult result)
        {
            // Failed and Success map directly. Unknown and any other value map to None.
            switch (result)
            {
                case ru.Equipment.EAcquiringFirmwareResult.Failed:
                    return ERequestFirmwareOperationState.Failed;
                case ru.Equipment.EAcquiringFirmwareResult.Success:
                    return ERequestFirmwareOperationState.Success;
                default:
                    return ERequestFirmwareOperationState.None;
            }
        }

        protected override void onEquipmentEvent(object sender, EquipmentStateControlChangeEventArgs e)
        {
            // Both disable reasons deactivate the device and ENABLED activates it. Other event
            // types leave IsActivated unchanged.
            if(e.Type == EEquipmentEventType.DISABLED || e.Type == EEquipmentEventType.DISABLED_DUE_TO_EXPIRED_LICENSE)
            {
                IsActivated = false;
            }
            else if(e.Type == EEquipmentEventType.ENABLED)
            {
                IsActivated = true;
            }
        }
    }
}
