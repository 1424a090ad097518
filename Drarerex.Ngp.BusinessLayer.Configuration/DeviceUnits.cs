/*
 * The units of an IP device and of its parts (video channels with their detectors, microphones, speakers,
 * telemetries, I/O devices with rays and relays, text event sources, embedded storages, device nodes), the
 * detector and player units, and the factory parameters 044 hands its creation pages. The parts are child
 * units kept inside the device's own values (UnitCollection). Written from 044's and 049's callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    /// <summary>A part of a device: a child unit known by its key inside the device's values.</summary>
    public partial class DevicePartUnit : BaseUnit
    {
        public DevicePartUnit(string id) : base(id) { }
        public string Uid { get { return Id; } }
        public string OrderNum { get { return GetValue("OrderNum", "0"); } set { SetValue("OrderNum", value); } }
    }

    public class SpeakerUnit : DevicePartUnit { public SpeakerUnit(string id) : base(id) { } }
    public class MicrophoneUnit : DevicePartUnit { public MicrophoneUnit(string id) : base(id) { } }
    public partial class TelemetryUnit : DevicePartUnit { public TelemetryUnit(string id) : base(id) { } }
    public partial class TextEventSourceUnit : DevicePartUnit { public TextEventSourceUnit(string id) : base(id) { } }
    public class EmbeddedStorageUnit : DevicePartUnit { public EmbeddedStorageUnit(string id) : base(id) { } }
    public partial class RayUnit : DevicePartUnit { public RayUnit(string id) : base(id) { } }
    public partial class RelayUnit : DevicePartUnit { public RelayUnit(string id) : base(id) { } }

    public partial class IoDeviceUnit : RelatedBaseUnit
    {
        public IoDeviceUnit(string id) : base(id)
        {
            Rays = new UnitCollection<RayUnit>(this, "Rays", k => new RayUnit(k));
            Relays = new UnitCollection<RelayUnit>(this, "Relays", k => new RelayUnit(k));
        }
        public IUnitCollection<RayUnit> Rays { get; private set; }
        public IUnitCollection<RelayUnit> Relays { get; private set; }
    }

    /// <summary>A detector that runs inside the device (on a video channel).</summary>
    public partial class DeviceDetectorUnit : DevicePartUnit
    {
        public DeviceDetectorUnit(string id, string detectorTypeName) : base(id)
        {
            if (detectorTypeName != null) DetectorTypeName = detectorTypeName;
            VisualElements = new Domain.VisualElementCollection(this);
        }
        public string Guid { get { return Id; } }
        public string DetectorTypeName { get { return GetValue("DetectorTypeName", string.Empty); } set { SetValue("DetectorTypeName", value); } }
    }

    public partial class VideoChannelUnit : DevicePartUnit
    {
        public VideoChannelUnit(string id, DeviceUnit device) : base(id)
        {
            NgpApplication = device;
            Detectors = new UnitCollection<DeviceDetectorUnit>(this, "Detectors", k => new DeviceDetectorUnit(k, null) { NgpApplication = device },
                device == null ? null : device.SupportedDetectorTypes.Select(t => (IUnitCollectionItemFactory)new DeviceDetectorFactory(new DetectorType(t, 1) { Driver = device.Driver },
                    () => new DeviceDetectorUnit(System.Guid.NewGuid().ToString(), t) { NgpApplication = device })).ToList());
            VideoStreamings = new UnitCollection<VideoStreaming>(this, "VideoStreamings", k => new VideoStreaming(k));
        }
        /// <summary>The device application the channel belongs to.</summary>
        public DeviceUnit NgpApplication { get; private set; }
        public BaseUnit GetApplicationUnit() { return NgpApplication; }
        public int ChannelId { get { return GetValue("ChannelId", 0); } set { SetValue("ChannelId", value); } }
        public IUnitCollection<DeviceDetectorUnit> Detectors { get; private set; }
    }

    public partial class DeviceNodeUnit : DevicePartUnit
    {
        public DeviceNodeUnit(string id) : base(id)
        {
            ChildNodes = new UnitCollection<DeviceNodeUnit>(this, "ChildNodes", k => new DeviceNodeUnit(k));
        }

        public DeviceNodeUnit(DeviceUnit device, BaseUnit parent, DeviceNodeType type) : this(System.Guid.NewGuid().ToString())
        {
            TypeId = type.Id;
            Icon = type.Icon;
            _type = type;
        }

        private DeviceNodeType _type;

        public string Icon { get { return GetValue("Icon", string.Empty); } set { SetValue("Icon", value); } }

        /// <summary>The visualisations of the node's type (none for a node loaded without it).</summary>
        public IDictionary<VisualisationType, string> Visualisations
        {
            get { return _type != null ? _type.Visualisations : new Dictionary<VisualisationType, string>(); }
        }

        public string TypeId { get { return GetValue("TypeId", string.Empty); } set { SetValue("TypeId", value); } }
        public IUnitCollection<DeviceNodeUnit> ChildNodes { get; private set; }

        /// <summary>Adds to a new node one node of each kind its type holds, and so on down.</summary>
        public static void CreateDefault(DeviceUnit device, DeviceNodeUnit node, IEnumerable<DeviceNodeType> children)
        {
            foreach (var type in children)
            {
                var child = new DeviceNodeUnit(device, node, type);
                node.ChildNodes.Add(child.Uid, child);
                CreateDefault(device, child, type.Children);
            }
        }
    }

    /// <summary>An IP device: its driver, address and credentials, and its parts.</summary>
    public partial class DeviceUnit : NgpApplicationUnit
    {
        public DeviceUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew)
        {
            VideoChannels = new UnitCollection<VideoChannelUnit>(this, "VideoChannels", k => new VideoChannelUnit(k, this));
            Microphones = new UnitCollection<MicrophoneUnit>(this, "Microphones", k => new MicrophoneUnit(k));
            Speakers = new UnitCollection<SpeakerUnit>(this, "Speakers", k => new SpeakerUnit(k));
            Telemetries = new UnitCollection<TelemetryUnit>(this, "Telemetries", k => new TelemetryUnit(k));
            IoDevices = new UnitCollection<IoDeviceUnit>(this, "IoDevices", k => new IoDeviceUnit(k));
            TextEventSources = new UnitCollection<TextEventSourceUnit>(this, "TextEventSources", k => new TextEventSourceUnit(k));
            EmbeddedStorages = new UnitCollection<EmbeddedStorageUnit>(this, "EmbeddedStorages", k => new EmbeddedStorageUnit(k));
            DeviceNodes = new UnitCollection<DeviceNodeUnit>(this, "DeviceNodes", k => new DeviceNodeUnit(k));
        }

        public DeviceUnit(string id, IAdminHelper adminHelper, TradingHelper tradingHelper, ILicenseRestrictionCheckerInternal checker)
            : this(id, adminHelper, false) { }

        /// <summary>A new device of a driver's model.</summary>
        public DeviceUnit(string id, string driverName, Version driverVersion, string vendor, string model, string deviceDescription,
            string login, string password, string firmware, string eventChannel, IAdminHelper adminHelper, TradingHelper tradingHelper,
            ILicenseRestrictionCheckerInternal checker) : this(id, adminHelper, true)
        {
            DriverName = driverName;
            DriverVersion = driverVersion == null ? string.Empty : driverVersion.ToString();
            Vendor = vendor;
            Model = model;
            DeviceDescription = deviceDescription;
            Login = login;
            Password = password;
            Firmware = firmware;
            EventChannel = eventChannel;
        }

        public string DriverName { get { return GetValue("DriverName", string.Empty); } set { SetValue("DriverName", value); } }
        public string DriverVersion { get { return GetValue("DriverVersion", string.Empty); } set { SetValue("DriverVersion", value); } }
        public string Vendor { get { return GetValue("Vendor", string.Empty); } set { SetValue("Vendor", value); } }
        public string Model { get { return GetValue("Model", string.Empty); } set { SetValue("Model", value); } }
        public string Firmware { get { return GetValue("Firmware", string.Empty); } set { SetValue("Firmware", value); } }
        public string ActualFirmware { get { return GetValue("ActualFirmware", Firmware); } set { SetValue("ActualFirmware", value); } }
        public string DeviceDescription { get { return GetValue("DeviceDescription", string.Empty); } set { SetValue("DeviceDescription", value); } }
        public string Login { get { return GetValue("Login", string.Empty); } set { SetValue("Login", value); } }
        public string Password { get { return GetValue("Password", string.Empty); } set { SetValue("Password", value); } }
        public string EventChannel { get { return GetValue("EventChannel", string.Empty); } set { SetValue("EventChannel", value); } }
        public string IPAddress { get { return GetValue("IPAddress", string.Empty); } set { SetValue("IPAddress", value); } }
        public int IPPort { get { return GetValue("IPPort", 80); } set { SetValue("IPPort", value); } }
        public string MACAddress { get { return GetValue("MACAddress", string.Empty); } set { SetValue("MACAddress", value); } }
        public bool BlockingConfiguration { get { return GetValue("BlockingConfiguration", false); } set { SetValue("BlockingConfiguration", value); } }
        public double GeoLocationLatitude { get { return GetValue("GeoLocationLatitude", 0.0); } set { SetValue("GeoLocationLatitude", value); } }
        public double GeoLocationLongitude { get { return GetValue("GeoLocationLongitude", 0.0); } set { SetValue("GeoLocationLongitude", value); } }
        public double GeoLocationAzimuth { get { return GetValue("GeoLocationAzimuth", 0.0); } set { SetValue("GeoLocationAzimuth", value); } }

        /// <summary>The kinds of device node the driver offers for the device (its list, comma-separated).</summary>
        public IEnumerable<string> SupportedDeviceNodeTypes
        {
            get { return GetValue("SupportedDeviceNodeTypes", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        /// <summary>The detector types the device's channels can run (the driver's list, comma-separated).</summary>
        public IEnumerable<string> SupportedDetectorTypes
        {
            get { return GetValue("SupportedDetectorTypes", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        public override bool IsGenericDevice() { return DriverName == "Generic"; }

        /// <summary>The device's driver, as a detector type of the device names it.</summary>
        internal Driver Driver { get { Version v; return new Driver(DriverName, Version.TryParse(DriverVersion, out v) ? v : null); } }
        public bool IsDeviceNodesSupported { get { return DeviceNodes.Count != 0; } }

        public IUnitCollection<VideoChannelUnit> VideoChannels { get; private set; }
        public IUnitCollection<MicrophoneUnit> Microphones { get; private set; }
        public IUnitCollection<SpeakerUnit> Speakers { get; private set; }
        public IUnitCollection<TelemetryUnit> Telemetries { get; private set; }
        public IUnitCollection<IoDeviceUnit> IoDevices { get; private set; }
        public IUnitCollection<TextEventSourceUnit> TextEventSources { get; private set; }
        public IUnitCollection<EmbeddedStorageUnit> EmbeddedStorages { get; private set; }
        public IUnitCollection<DeviceNodeUnit> DeviceNodes { get; private set; }
    }

    /// <summary>A device served over gRPC (the ACFA driver).</summary>
    public partial class GrpcDeviceUnit : DeviceUnit
    {
        public GrpcDeviceUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public GrpcDeviceUnit(string id, IAdminHelper adminHelper, TradingHelper tradingHelper, ILicenseRestrictionCheckerInternal checker)
            : base(id, adminHelper, tradingHelper, checker) { }
        public GrpcDeviceUnit(string id, string driverName, Version driverVersion, string vendor, string model, string deviceDescription,
            string login, string password, string firmware, string eventChannel, IAdminHelper adminHelper, TradingHelper tradingHelper,
            ILicenseRestrictionCheckerInternal checker)
            : base(id, driverName, driverVersion, vendor, model, deviceDescription, login, password, firmware, eventChannel, adminHelper, tradingHelper, checker) { }
    }

    /// <summary>A detector application of a camera.</summary>
    public abstract partial class Detector2BaseUnit : NgpApplicationUnit
    {
        protected Detector2BaseUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { VisualElements = new Domain.VisualElementCollection(this); }
        public string Camera { get { return GetValue("Camera", string.Empty); } set { SetValue("Camera", value); } }
        public string Source { get { return GetValue("Source", string.Empty); } set { SetValue("Source", value); } }
        public string AddonModuleName { get { return GetValue("AddonModuleName", string.Empty); } set { SetValue("AddonModuleName", value); } }
        public string AddonModuleVersion { get { return GetValue("AddonModuleVersion", string.Empty); } set { SetValue("AddonModuleVersion", value); } }
        public string DetectorTypeName { get { return GetValue("DetectorType", string.Empty); } set { SetValue("DetectorType", value); } }
        public string EventChannel { get { return GetValue("EventChannel", string.Empty); } set { SetValue("EventChannel", value); } }
    }

    public partial class AVDetectorUnit : Detector2BaseUnit
    {
        public AVDetectorUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }

        public AVDetectorUnit(string camera, string source, string id, string addonModuleName, string addonModuleVersion, string detectorType,
            string eventChannel, IAdminHelper adminHelper, bool isBaseVideoChannel, bool isAvMultiChannel, bool standaloneGroupedDetectors,
            object licenseRestrictionChecker, TradingHelper tradingHelper) : this(id, adminHelper, true)
        {
            Camera = camera; Source = source; AddonModuleName = addonModuleName; AddonModuleVersion = addonModuleVersion;
            DetectorTypeName = detectorType; EventChannel = eventChannel;
            ShowCameraStreamProperty = isAvMultiChannel;
        }

        public bool IsFaceRecognitionDetector { get { return DetectorKinds.IsFace(DetectorTypeName); } }
        public bool IsLprDetector { get { return DetectorKinds.IsLpr(DetectorTypeName); } }
    }

    public class AppDataDetectorUnit : Detector2BaseUnit
    {
        public AppDataDetectorUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }

        public AppDataDetectorUnit(IAdminHelper adminHelper, string id, TradingHelper tradingHelper, object licenseRestrictionChecker)
            : this(id, adminHelper, false) { }

        public AppDataDetectorUnit(string camera, string source, string id, string addonModuleName, string addonModuleVersion, string detectorType,
            string eventChannel, IAdminHelper adminHelper, TradingHelper tradingHelper, object licenseRestrictionChecker, string mediaSource)
            : this(id, adminHelper, true)
        {
            Camera = camera; Source = source; AddonModuleName = addonModuleName; AddonModuleVersion = addonModuleVersion;
            DetectorTypeName = detectorType; EventChannel = eventChannel;
        }
    }

    public partial class AVIFilePlayerUnit : NgpApplicationUnit
    {
        public AVIFilePlayerUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public AVIFilePlayerUnit(IAdminHelper adminHelper, string id, string sink, string eventChannel, bool isNew) : this(id, adminHelper, isNew)
        {
            if (isNew) { Sink = sink; EventChannel = eventChannel; }
        }
        public string StateControl { get { return Id; } }
        public string Sink { get { return GetValue("Sink", string.Empty); } set { SetValue("Sink", value); } }
        public string EventChannel { get { return GetValue("EventChannel", string.Empty); } set { SetValue("EventChannel", value); } }
    }

    public class MultiPlayerUnit : NgpApplicationUnit
    {
        public MultiPlayerUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew)
        {
            Players = new List<garvito.ngp.Common.Lazy<AVIFilePlayerUnit>>();
        }
        /// <summary>The players of a sink (a new one's too): no object of its own; saving it saves its players, with its Enabled.</summary>
        public MultiPlayerUnit(IAdminHelper adminHelper, string sink, string eventChannel) : this(sink, null, true) { }
        public override void Save() { foreach (var player in Players) { player.Value.Enabled = Enabled; player.Value.Save(); } base.Save(); }
        public IList<garvito.ngp.Common.Lazy<AVIFilePlayerUnit>> Players { get; private set; }
        public override void Dispose() { Players.Clear(); base.Dispose(); }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{

    /// <summary>The creation of a device node under a device or under another node.</summary>
    public class DeviceNodeFactoryParams
    {
        /// <summary>A node under a parent that holds nodes of the named types already; the type is chosen afterwards.</summary>
        public DeviceNodeFactoryParams(RepositoryManager repository, DeviceUnit device, BaseUnit parent, IEnumerable<string> existingNodeTypes)
        {
            Device = device; Parent = parent;
            DeviceNodeTypes = device.SupportedDeviceNodeTypes.Select(t => new UnitTypeWrapper(new DeviceNodeType(t))).ToList();
        }
        /// <summary>The kinds of node the device's driver offers (the choices of DeviceNodeType).</summary>
        public IList<UnitTypeWrapper> DeviceNodeTypes { get; private set; }
        public DeviceUnit Device { get; private set; }
        public BaseUnit Parent { get; private set; }
        [VariableValueEnum("DeviceNodeTypes")]
        public DeviceNodeType DeviceNodeType { get; set; }
        public string DisplayName { get; set; }
        public string DisplayId { get; set; }
    }


    /// <summary>The creation of a detector on a camera: the types it may have.</summary>
    public class Detector2FactoryParams
    {
        public Detector2FactoryParams(IEnumerable<IUnitCollectionItemFactory> embeddedTypes, object creationMask, IEnumerable<string> parentDetectorTypes = null)
        {
            EmbeddedTypes = embeddedTypes.ToList();
            TypeNameEnum = EmbeddedTypes.Select(t => t.TypeName).ToList();
            DetectorTypes = EmbeddedTypes.Select(t => new UnitTypeWrapper(t is DeviceDetectorFactory ? ((DeviceDetectorFactory)t).DetectorUnitType
                : new DetectorType(t.TypeName, 1))).ToList();
        }
        public IList<IUnitCollectionItemFactory> EmbeddedTypes { get; private set; }
        public IList<string> TypeNameEnum { get; private set; }
        /// <summary>The types the detector may have (the choices of DetectorType).</summary>
        public IList<UnitTypeWrapper> DetectorTypes { get; private set; }
        [VariableValueEnum("DetectorTypes")]
        public DetectorType DetectorType { get; set; }
        public string AddonModuleName { get; set; }
        public string AddonModuleVersion { get; set; }
        public string DisplayName { get; set; }
        public string DisplayNameShort { get; set; }
    }
}
