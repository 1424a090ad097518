/*
 * Declares the offers a configured component can publish, each as a ServiceOffer or MetaOffer
 * subclass. Each class's OfferAttribute carries an interface identifier and, for most, an
 * InterfaceName. Public fields and properties tagged with PropertyAttribute are the offer's
 * properties, with options such as Name, Mandatory, IsReference and IsWideString set per member.
 * Objects of the ServiceOffer types are what a configurator's WindowToConfig can place in its
 * offers list, so constructors here mostly copy arguments into those members and pick a default
 * id. Media sources resolve their origin through a fallback chain, state controls share a
 * connector default, event suppliers fix their event types, and storage sources turn empty
 * references into null.
 */
using System.Linq;
using ConfiguratorInterface;

namespace Offers
{
    /// <summary>
    /// The constructor always passes "audio" as the id, and mimetype keeps its initializer unless
    /// assigned afterwards.
    /// </summary>
    [OfferAttribute("IDL:garvito.ru/MMSS/SinkEndpoint:1.0", InterfaceName = "SinkEndpoint")]
    public class AudioMonitor : ServiceOffer
    {
        [PropertyAttribute]
        public string mimetype = "application/audio";

        public AudioMonitor()
            : base("audio")
        {
        }
    }

    [OfferAttribute("IDL:garvito.ru/MMSS/SourceEndpoint:1.0", InterfaceName = "SourceEndpoint")]
    public class MediaSource : ServiceOffer
    {
        /// <summary>
        /// Only the exact empty string triggers the fallback to access_point; a null assigned
        /// through the setter is returned as null. For example, new MediaSource("v", "", "x")
        /// reports access_point as its origin, while new MediaSource("v", "cam", "x") reports
        /// "cam".
        /// </summary>
        private string _origin = string.Empty;
        [PropertyAttribute("origin", true)]
        public string origin
        {
            get { return _origin == string.Empty ? access_point : _origin; }
            set { _origin = value; }
        }

        [PropertyAttribute]
        public string mimetype = "application/data";

        /// <summary>
        /// Leaves the id to ServiceOffer's parameterless constructor and the origin empty, so
        /// origin resolves to access_point.
        /// </summary>
        public MediaSource() { }

        public MediaSource(string id, string origin, string mimetype)
            : base(id)
        {
            _origin = origin;
            this.mimetype = mimetype;
        }
    }

    [OfferAttribute("IDL:garvito.ru/MMSS/SourceEndpoint:1.0", InterfaceName = "SourceEndpoint")]
    public class VideoSource : MediaSource
    {
        [PropertyAttribute]
        public bool compressed;

        [PropertyAttribute(Name = "fps", Mandatory = false)]
        public int? fps;

        [PropertyAttribute(Name = "resolution", Mandatory = false)]
        public string resolution;

        [PropertyAttribute(Name = "comment", Mandatory = false, IsWideString = true)]
        public string comment;

        /// <summary>
        /// Source falls back through two levels. An empty or null _source yields origin, which
        /// itself yields access_point when _origin is empty. With both empty, as after the
        /// parameterless constructor, Source equals access_point.
        /// </summary>
        private string _source = string.Empty;

        [PropertyAttribute(Name = "media_source", IsReference = true)]
        public string Source
        {
            get { return string.IsNullOrEmpty(_source) ? origin : _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Uncompressed "application/video" with empty origin and source, so both Source and origin
        /// fall back to access_point.
        /// </summary>
        public VideoSource()
            : this("application/video", false, string.Empty, string.Empty)
        {
        }

        public VideoSource(string mimetype, bool isCompressed, string origin)
            : this(mimetype, isCompressed, origin, string.Empty)
        {
        }

        /// <summary>
        /// Overloads without an id use "video". The two four-argument overloads differ only in
        /// where the bool sits: (mimetype, isCompressed, origin, source) versus (id, mimetype,
        /// isCompressed, origin).
        /// </summary>
        public VideoSource(string mimetype, bool isCompressed, string origin, string source)
            : base("video", origin, mimetype)
        {
            compressed = isCompressed;
            _source = source;
        }

        public VideoSource(string id, string mimetype, bool isCompressed, string origin)
            : this(id, mimetype, isCompressed, origin, string.Empty)
        {
        }

        public VideoSource(string id, string mimetype, bool isCompressed, string origin, string source)
            : base(id, origin, mimetype)
        {
            compressed = isCompressed;
            _source = source;
        }
    }

    [OfferAttribute("IDL:garvito.ru/MMSS/SourceEndpoint:1.0", InterfaceName = "SourceEndpoint")]
    public class AudioSource : MediaSource
    {
        [PropertyAttribute]
        public bool compressed;

        /// <summary>
        /// Overloads without an id use "audio". The two-argument form is uncompressed. The
        /// parameterless one also leaves the origin empty, so it resolves to access_point.
        /// </summary>
        public AudioSource()
            : this("application/audio", false, string.Empty)
        {
        }

        public AudioSource(string mimetype, string originSource)
            : this(mimetype, false, originSource)
        {
        }

        public AudioSource(string mimetype, bool isCompressed, string originSource)
            : base("audio", originSource, mimetype)
        {
            compressed = isCompressed;
        }

        public AudioSource(string id, string mimetype, bool isCompressed, string originSource)
            : base(id, originSource, mimetype)
        {
            compressed = isCompressed;
        }
    }

    [OfferAttribute("IDL:garvito.ru/MMSS/SourceEndpoint:1.0", InterfaceName = "SourceEndpoint")]
    public class TextSource : MediaSource
    {
        /// <summary>
        /// No constructor takes a consumer, so Consumer stays null until it is set; the member is
        /// tagged optional.
        /// </summary>
        private string _consumer = null;
        [PropertyAttribute(Name = "consumer", Mandatory = false, IsReference = true)]
        public string Consumer
        {
            get { return _consumer; }
            set { _consumer = value; }
        }

        public TextSource(string id, string mimetype, string originSource)
            : base(id, originSource, mimetype)
        {
        }
    }

    [OfferAttribute("IDL:garvito.ru/MMSS/SourceEndpoint:1.0", InterfaceName = "SourceEndpoint")]
    public class ApplicationDataSource : MediaSource
    {
        [PropertyAttribute(true)]
        public string data_supplier;

        [PropertyAttribute(true)]
        public string parent_detector;

        [PropertyAttribute(Mandatory = false)]
        public int? magic;

        /// <summary>
        /// The constructor passes an empty origin, so origin resolves to access_point.
        /// data_supplier and parent_detector carry the links instead, and magic stays null unless
        /// assigned.
        /// </summary>
        public ApplicationDataSource(string id, string dataSupplier, string mimetype, string parentDetector)
            : base(id, string.Empty, mimetype)
        {
            data_supplier = dataSupplier;
            parent_detector = parentDetector;
        }
    }

    /// <summary>
    /// Same members and constructor as ApplicationDataSource, published under the same interface
    /// identifier; only the class differs.
    /// </summary>
    [OfferAttribute("IDL:garvito.ru/MMSS/SourceEndpoint:1.0", InterfaceName = "SourceEndpoint")]
    public class HumanBoneDataSource : MediaSource
    {
        [PropertyAttribute(true)]
        public string data_supplier;

        [PropertyAttribute(true)]
        public string parent_detector;

        [PropertyAttribute(Mandatory = false)]
        public int? magic;

        public HumanBoneDataSource(string id, string dataSupplier, string mimetype, string parentDetector)
            : base(id, string.Empty, mimetype)
        {
            data_supplier = dataSupplier;
            parent_detector = parentDetector;
        }
    }

    [OfferAttribute("IDL:garvito.ru/Equipment/Telemetry:1.0", InterfaceName = "TelemetryControl")]
    public class TelemetryControl : ServiceOffer
    {
        /// <summary>
        /// Every capability member is tagged optional and starts at zero or false, so only values a
        /// caller assigns differ from those. Pan, tilt, zoom, focus and iris each get a speed, a
        /// step and a direct min/max position pair. Pan and tilt share supportsMoveFlags, while
        /// zoom, focus and iris have their own flags integers.
        /// </summary>
        [PropertyAttribute(Name = "supportsMoveFlags", Mandatory = false)]
        public int supportsMoveFlags = 0;

        [PropertyAttribute(Name = "supportsZoomFlags", Mandatory = false)]
        public int supportsZoomFlags = 0;

        [PropertyAttribute(Name = "supportsFocusFlags", Mandatory = false)]
        public int supportsFocusFlags = 0;

        [PropertyAttribute(Name = "supportsIrisFlags", Mandatory = false)]
        public int supportsIrisFlags = 0;

        [PropertyAttribute(Name = "maximumPresetCount", Mandatory = false)]
        public int maximumPresetCount = 0;

        [PropertyAttribute(Name = "supportsPointMove", Mandatory = false)]
        public bool supportsPointMove = false;

        [PropertyAttribute(Name = "supportsAreaZoom", Mandatory = false)]
        public bool supportsAreaZoom = false;

        [PropertyAttribute(Name = "panSpeed", Mandatory = false)]
        public int panSpeed = 0;

        [PropertyAttribute(Name = "tiltSpeed", Mandatory = false)]
        public int tiltSpeed = 0;

        [PropertyAttribute(Name = "panStep", Mandatory = false)]
        public int panStep = 0;

        [PropertyAttribute(Name = "tiltStep", Mandatory = false)]
        public int tiltStep = 0;

        [PropertyAttribute(Name = "directPanMinPosition", Mandatory = false)]
        public int directPanMinPosition = 0;

        [PropertyAttribute(Name = "directPanMaxPosition", Mandatory = false)]
        public int directPanMaxPosition = 0;

        [PropertyAttribute(Name = "directTiltMinPosition", Mandatory = false)]
        public int directTiltMinPosition = 0;

        [PropertyAttribute(Name = "directTiltMaxPosition", Mandatory = false)]
        public int directTiltMaxPosition = 0;

        [PropertyAttribute(Name = "zoomSpeed", Mandatory = false)]
        public int zoomSpeed = 0;

        [PropertyAttribute(Name = "directZoomMinPosition", Mandatory = false)]
        public int directZoomMinPosition = 0;

        [PropertyAttribute(Name = "directZoomMaxPosition", Mandatory = false)]
        public int directZoomMaxPosition = 0;

        [PropertyAttribute(Name = "zoomStep", Mandatory = false)]
        public int zoomStep = 0;

        [PropertyAttribute(Name = "focusSpeed", Mandatory = false)]
        public int focusSpeed = 0;

        [PropertyAttribute(Name = "directFocusMinPosition", Mandatory = false)]
        public int directFocusMinPosition = 0;

        [PropertyAttribute(Name = "directFocusMaxPosition", Mandatory = false)]
        public int directFocusMaxPosition = 0;

        [PropertyAttribute(Name = "focusStep", Mandatory = false)]
        public int focusStep = 0;

        [PropertyAttribute(Name = "irisSpeed", Mandatory = false)]
        public int irisSpeed = 0;

        [PropertyAttribute(Name = "directIrisMinPosition", Mandatory = false)]
        public int directIrisMinPosition = 0;

        [PropertyAttribute(Name = "directIrisMaxPosition", Mandatory = false)]
        public int directIrisMaxPosition = 0;

        [PropertyAttribute(Name = "irisStep", Mandatory = false)]
        public int irisStep = 0;

        [PropertyAttribute(Name = "supportsPresetTour", Mandatory = false)]
        public bool supportsPresetTour = false;

        /// <summary>
        /// The id-less constructor leaves the id to ServiceOffer's parameterless constructor, like
        /// the parameterless forms elsewhere in this file.
        /// </summary>
        public TelemetryControl(string id) : base(id) { }
        public TelemetryControl() { }
    }

    [OfferAttribute("IDL:garvito.ru/Equipment/DeviceNode:1.0", InterfaceName = "DeviceNode")]
    public class DeviceNode : ServiceOffer
    {
        /// <summary>
        /// Declared mandatory and explicitly not a reference, so the parent's access point is kept
        /// as a plain string value; the parameterless constructor leaves it null.
        /// </summary>
        [PropertyAttribute(Name = "parent_access_point", Mandatory = true, IsReference = false)]
        public string parent_access_point;

        public DeviceNode() { }
        public DeviceNode(string id, string parentAccessPoint) : base(id)
        {
            parent_access_point = parentAccessPoint;
        }
    }

    [OfferAttribute("IDL:garvito.ru/Notification/StateControl:1.0", InterfaceName = "StateControl")]
    public class StateControl : ServiceOffer
    {
        [PropertyAttribute]
        public bool defaultState = false;

        /// <summary>
        /// connector starts as "-", which the shorter constructors keep. Only the four-argument
        /// form passes a friendly name to the base, as its second argument.
        /// </summary>
        [PropertyAttribute(true)]
        public string connector = "-";

        public StateControl() { }
        public StateControl(string id, bool defaultState) : base(id) { this.defaultState = defaultState; }
        public StateControl(string id, bool defaultState, string connector) : base(id) { this.defaultState = defaultState; this.connector = connector; }
        public StateControl(string id, bool defaultState, string connector, string friendlyName) : base(id, friendlyName) { this.defaultState = defaultState; this.connector = connector; }
    }

    /// <summary>
    /// Adds no members; its only constructor requires a connector, which StateControl itself lets
    /// callers omit.
    /// </summary>
    [OfferAttribute("IDL:garvito.ru/Notification/StateControl:1.0", InterfaceName = "StateControl")]
    public class RelayStateControl : StateControl
    {
        public RelayStateControl(string id, bool defaultState, string connector) : base(id, defaultState, connector) { }
    }

    [OfferAttribute("IDL:garvito.ru/Notification/StateControl:1.0", InterfaceName = "StateControl")]
    public class AudioNotifierStateControl : StateControl
    {
        [PropertyAttribute(true)]
        public string linked_component;

        /// <summary>
        /// The three-argument form keeps the "-" connector and passes no friendly name; the
        /// five-argument form sets both.
        /// </summary>
        public AudioNotifierStateControl(string id, string linkedComponent, bool defaultState) : base(id, defaultState) { linked_component = linkedComponent; }
        public AudioNotifierStateControl(string id, string linkedComponent, bool defaultState, string connector, string friendlyName) : base(id, defaultState, connector, friendlyName) { linked_component = linkedComponent; }
    }

    [OfferAttribute("IDL:garvito.ru/Notification/StateControl:1.0", InterfaceName = "StateControl")]
    public class PtzTourStateControl : StateControl
    {
        [PropertyAttribute(true)]
        public string telemetryControl;

        /// <summary>
        /// Built through StateControl's three-argument constructor, so it sets no friendly name;
        /// telemetryControl is stored as given.
        /// </summary>
        public PtzTourStateControl(string id, bool defaultState, string connector, string telemetryControl) : base(id, defaultState, connector) { this.telemetryControl = telemetryControl; }
    }

    /// <summary>
    /// Unlike the other SourceEndpoint offers, it sets an explicit Name in its OfferAttribute.
    /// archive is a reference that starts as an empty string.
    /// </summary>
    [OfferAttribute("IDL:garvito.ru/MMSS/SourceEndpoint:1.0", Name = "DefaultArchiveTag", InterfaceName = "SourceEndpoint")]
    public class DefaultArchiveTag : ServiceOffer
    {
        [PropertyAttribute(IsReference = true)]
        public string archive = string.Empty;

        public DefaultArchiveTag() { }
        public DefaultArchiveTag(string id, string archive) : base(id) { this.archive = archive; }
    }

    /// <summary>
    /// VMDA_DB and HeatMapBuilder declare no properties, so each offer carries only its attribute's
    /// identifiers and the base's values.
    /// </summary>
    [OfferAttribute("IDL:garvito.ru/vmda/Database:1.0", InterfaceName = "Database")]
    public class VMDA_DB : ServiceOffer
    {
        public VMDA_DB() : base() { }
    }

    [OfferAttribute("IDL:garvito.ru/heatMap/HeatMapBuilder:1.0", InterfaceName = "HeatMapBuilder")]
    public class HeatMapBuilder : ServiceOffer
    {
        public HeatMapBuilder() : base() { }
    }

    [OfferAttribute("IDL:garvito.ru/Equipment/Observer:1.0", InterfaceName = "Observer")]
    public class TagAndTrackPro : ServiceOffer
    {
        [PropertyAttribute(true)]
        public string telemetry_control;

        /// <summary>
        /// The telemetry control link is stored as given; no other member is set beyond the base
        /// id.
        /// </summary>
        public TagAndTrackPro(string id, string telemetryControl) : base(id)
        {
            telemetry_control = telemetryControl;
        }
    }

    /// <summary>
    /// Has no OfferAttribute itself, so subclasses supply one. The event_types array is stored by
    /// reference, so a caller that later changes its array changes the offer. Membership and
    /// Association copy their arrays instead.
    /// </summary>
    public class EventBase : ServiceOffer
    {
        [PropertyAttribute]
        public bool expandable;

        [PropertyAttribute]
        public string[] event_types;

        public EventBase(string id, bool expandable, string[] event_types) : base(id)
        {
            this.expandable = expandable;
            this.event_types = event_types;
        }
    }

    [OfferAttribute("IDL:garvito.ru/Notification/EventSupplier:1.0", Name = "EventSupplier", InterfaceName = "EventSupplier")]
    public class EventSupplier : EventBase
    {
        /// <summary>
        /// params lets callers list event types directly. A single type becomes a one-element
        /// array, and no arguments give an empty array.
        /// </summary>
        public EventSupplier(string id, bool expandable, params string[] event_types)
            : base(id, expandable, event_types)
        {
        }
    }

    [OfferAttribute("IDL:garvito.ru/Notification/EventSupplier:1.0", InterfaceName = "EventSupplier")]
    public class DetectorEventSupplier : EventSupplier
    {
        private const string EVENT_TYPE = "IDL:garvito.ru/MMSS/DetectorEvent:1.0";

        [PropertyAttribute(true)]
        public string media_source;

        [PropertyAttribute(Name = "parent_detector", IsReference = true, Mandatory = false)]
        public string parent_detector;

        [PropertyAttribute]
        public bool is_embedded;

        /// <summary>
        /// The chained constructors default parent_detector to null and is_embedded to false. All
        /// of them publish as non-expandable with the single EVENT_TYPE.
        /// </summary>
        public DetectorEventSupplier(string id, string media_source) : this(id, media_source, null, false) { }

        public DetectorEventSupplier(string id, string media_source, string parent_detector) : this(id, media_source, parent_detector, false) { }

        public DetectorEventSupplier(string id, string media_source, bool is_embedded) : this(id, media_source, null, is_embedded) { }

        public DetectorEventSupplier(string id, string media_source, string parent_detector, bool is_embedded)
            : base(id, false, EVENT_TYPE)
        {
            this.media_source = media_source;
            this.parent_detector = parent_detector;
            this.parent_detector = parent_detector;
            this.is_embedded = is_embedded;
        }
    }

    [OfferAttribute("IDL:garvito.ru/Notification/EventSupplier:1.0", InterfaceName = "EventSupplier")]
    public class RayEventSupplier : EventSupplier
    {
        private const string EVENT_TYPE = "IDL:garvito.ru/MMSS/DetectorEvent:1.0";

        /// <summary>
        /// Uses the same fixed event type and non-expandable setting as DetectorEventSupplier, but
        /// carries no media source or detector links.
        /// </summary>
        public RayEventSupplier(string id) : base(id, false, EVENT_TYPE) { }
    }

    [OfferAttribute("IDL:garvito.ru/Notification/EventSupplier:1.0", InterfaceName = "EventSupplier")]
    public class IoDeviceOffer : EventSupplier
    {
        [PropertyAttribute]
        public bool supportsJoystick;

        /// <summary>
        /// Passes an explicit empty array, so event_types is empty rather than null.
        /// </summary>
        public IoDeviceOffer(string id, bool supportsJoystick) : base(id, false, new string[] { })
        {
            this.supportsJoystick = supportsJoystick;
        }
    }

    /// <summary>
    /// Shared base for storage-backed sources; it has no OfferAttribute, so each subclass picks the
    /// identifier.
    /// </summary>
    public class StorageSourceBase : ServiceOffer
    {
        [PropertyAttribute(true)]
        public string storage;

        [PropertyAttribute]
        public bool defaultState;

        [PropertyAttribute(true)]
        public string mediaSource;

        [PropertyAttribute(true)]
        public string origin;

        [PropertyAttribute]
        public string mimetype;

        [PropertyAttribute(true)]
        public string connector;

        [PropertyAttribute(Mandatory = false, IsReference = true)]
        public string bindingName;

        /// <summary>
        /// defaultState and mediaSource come before id, and many adjacent string parameters can be
        /// swapped without a compile error. The second base argument is a fixed string naming
        /// mediaSource and access_point, where StateControl and MultimediaStorage pass a friendly
        /// name. An empty bindingName becomes null; null stays null, and any other value is kept.
        /// </summary>
        public StorageSourceBase(bool defaultState, string mediaSource, string id, string origin, string mimetype, string connector, string storage, string bindingName)
            : base(id, "$mediaSource @ $access_point")
        {
            this.defaultState = defaultState;
            this.mediaSource = mediaSource;
            this.origin = origin;
            this.mimetype = mimetype;
            this.connector = connector;
            this.storage = storage;
            this.bindingName = bindingName == string.Empty ? null : bindingName;
        }
    }

    [OfferAttribute("IDL:garvito.ru/MMSS/StorageSource:1.0", InterfaceName = "Sources/src")]
    public class StorageSource : StorageSourceBase
    {
        [PropertyAttribute(Mandatory = false, IsReference = true)]
        public string replicationSource;

        /// <summary>
        /// replicationSource comes just before bindingName. Each becomes null when empty, so "" and
        /// null give the same offer.
        /// </summary>
        public StorageSource(bool defaultState, string mediaSource, string id, string origin, string mimetype, string connector, string storage, string replicationSource, string bindingName)
            : base(defaultState, mediaSource, id, origin, mimetype, connector, storage, bindingName)
        {
            this.replicationSource = replicationSource == string.Empty ? null : replicationSource;
        }
    }

    [OfferAttribute("IDL:garvito.ru/MMSS/BackupSource:1.0", InterfaceName = "Sources/src")]
    public class BackupSource : StorageSourceBase
    {
        [PropertyAttribute(true)]
        public string reserveSource;

        /// <summary>
        /// reserveSource is stored as given, so an empty string stays empty here, unlike
        /// bindingName.
        /// </summary>
        public BackupSource(bool defaultState, string mediaSource, string id, string origin, string mimetype, string connector, string storage, string reserveSource, string bindingName)
            : base(defaultState, mediaSource, id, origin, mimetype, connector, storage, bindingName)
        {
            this.reserveSource = reserveSource;
        }
    }

    /// <summary>
    /// Uses the same identifier as StorageSource but has no replicationSource member.
    /// </summary>
    [OfferAttribute("IDL:garvito.ru/MMSS/StorageSource:1.0", InterfaceName = "Sources/src")]
    public class OfflineAnaliticsStorageSource : StorageSourceBase
    {
        public OfflineAnaliticsStorageSource(bool defaultState, string mediaSource, string id, string origin, string mimetype, string connector, string storage, string bindingName)
            : base(defaultState, mediaSource, id, origin, mimetype, connector, storage, bindingName)
        {
        }
    }

    [OfferAttribute("IDL:garvito.ru/MMSS/Storage:1.0", InterfaceName = "MultimediaStorage")]
    public class MultimediaStorage : ServiceOffer
    {
        public MultimediaStorage() : base()
        {
        }

        /// <summary>
        /// Passes an empty id together with the friendly name to the base.
        /// </summary>
        public MultimediaStorage(string friendlyName) : base(string.Empty, friendlyName)
        {
        }
    }

    [OfferAttribute("IDL:garvito.ru/Notification/EventSupplier:1.0", InterfaceName = "EventSupplier")]
    public class TextEventSupplier : EventSupplier
    {
        private const string EVENT_TYPE = "IDL:garvito.ru/MMSS/DetectorEvent:1.0";

        /// <summary>
        /// Same fixed event type as DetectorEventSupplier and RayEventSupplier, with no extra
        /// members.
        /// </summary>
        public TextEventSupplier(string id) : base(id, false, EVENT_TYPE) { }
    }

    /// <summary>
    /// These three offers set no InterfaceName in their attribute and declare no properties.
    /// </summary>
    [OfferAttribute("IDL:garvito.ru/RemoteReporting/GSMNotifier:1.0")]
    public class GSMModule : ServiceOffer { public GSMModule() : base() { } }

    [OfferAttribute("IDL:garvito.ru/RemoteReporting/EMailNotifier:1.0")]
    public class EMailModule : ServiceOffer { public EMailModule() : base() { } }

    [OfferAttribute("IDL:garvito.ru/MMSS/ExportService/MMExportAgent:1.0")]
    public class MultimediaExport : ServiceOffer { public MultimediaExport() : base() { } }

    /// <summary>
    /// A MetaOffer describing a device connection, keyed by the access point passed to the base.
    /// Driver, IP address, MAC address, vendor and model carry no Mandatory setting. The other
    /// members are tagged Mandatory = false, and the friendly name and id are marked as wide
    /// strings.
    /// </summary>
    [OfferAttribute("IDL:garvito.ru/Discovery/Device:1.0")]
    public class IpComponentConnectionInfo : MetaOffer
    {
        [PropertyAttribute(Name = "driver")]
        public string Driver;

        [PropertyAttribute(Name = "driver_version", Mandatory = false)]
        public string DriverVersion;

        [PropertyAttribute(Name = "ip_address")]
        public string IpAddress;

        [PropertyAttribute(Name = "ip_port", Mandatory = false)]
        public string IpPort;

        [PropertyAttribute(Name = "mac_address")]
        public string MacAddress;

        [PropertyAttribute(Name = "vendor")]
        public string Vendor;

        [PropertyAttribute(Name = "model")]
        public string Model;

        [PropertyAttribute(Name = "firmware_version", Mandatory = false)]
        public string Firmware;

        [PropertyAttribute(Name = "breakUnusedConnections", Mandatory = false)]
        public bool BreakUnusedConnections;

        [PropertyAttribute(Name = "geoLocationLatitude", Mandatory = false)]
        public string GeoLocationLatitude;

        [PropertyAttribute(Name = "geoLocationLongitude", Mandatory = false)]
        public string GeoLocationLongitude;

        [PropertyAttribute(Name = "geoLocationAzimuth", Mandatory = false)]
        public string GeoLocationAzimuth;

        [PropertyAttribute(Name = "friendly_name", Mandatory = false, IsWideString = true)]
        public string FriendlyName;

        [PropertyAttribute(Name = "friendly_id", Mandatory = false, IsWideString = true)]
        public string FriendlyId;

        /// <summary>
        /// The short form fills breakUnusedConnections with false and all three geo-location
        /// strings with "0.0", then delegates to the full constructor.
        /// </summary>
        public IpComponentConnectionInfo(
            string accessPoint,
            string driver,
            string driverVersion,
            string ipAddress,
            string ipPort,
            string macAddress,
            string vendor,
            string model,
            string friendlyName,
            string friendlyId) :
            this(accessPoint, driver, driverVersion, ipAddress, ipPort, macAddress, vendor, model,
            false, "0.0", "0.0", "0.0", friendlyName, friendlyId)
        {
        }

        /// <summary>
        /// Geo-location values are kept as strings exactly as passed; nothing here parses or checks
        /// them.
        /// </summary>
        public IpComponentConnectionInfo(
            string accessPoint,
            string driver,
            string driverVersion,
            string ipAddress,
            string ipPort,
            string macAddress,
            string vendor,
            string model,
            bool breakUnusedConnections,
            string geoLocationLatitude,
            string geoLocationLongitude,
            string geoLocationAzimuth,
            string friendlyName,
            string friendlyId)
            : base(accessPoint)
        {
            this.Driver = driver;
            this.DriverVersion = driverVersion;
            this.IpAddress = ipAddress;
            this.IpPort = ipPort;
            this.MacAddress = macAddress;
            this.Vendor = vendor;
            this.Model = model;
            this.BreakUnusedConnections = breakUnusedConnections;
            this.GeoLocationLatitude = geoLocationLatitude;
            this.GeoLocationLongitude = geoLocationLongitude;
            this.GeoLocationAzimuth = geoLocationAzimuth;
            this.FriendlyName = friendlyName;
            this.FriendlyId = friendlyId;
        }
    }

    [OfferAttribute("IDL:omg.org/CORBA/Object:1.0")]
    public class Membership : MetaOffer
    {
        /// <summary>
        /// groups is copied with ToArray, so later changes to the caller's array don't reach the
        /// offer. A null argument makes ToArray throw ArgumentNullException.
        /// </summary>
        [PropertyAttribute(Name = "groups", IsReference = false)]
        public string[] Groups;

        public Membership(string accessPoint, string[] groups)
            : base(accessPoint)
        {
            Groups = groups.ToArray();
        }
    }

    [OfferAttribute("IDL:omg.org/CORBA/Object:1.0")]
    public class Association : MetaOffer
    {
        /// <summary>
        /// Unlike Membership, the ids are tagged as references; the array is copied the same way
        /// and fails the same way on null.
        /// </summary>
        [PropertyAttribute(Name = "object_ids", IsReference = true)]
        public string[] ObjectIds;

        public Association(string accessPoint, string[] objectIds)
            : base(accessPoint)
        {
            ObjectIds = objectIds.ToArray();
        }
    }

    [OfferAttribute("IDL:NorviVio.ru/ORM/RealtimeRecognizer:1.0", InterfaceName = "Recognizer")]
    public class RealtimeRecognizer : ServiceOffer { public RealtimeRecognizer() : base() { } }

    [OfferAttribute("IDL:NorviVio.ru/ORM/RealtimeRecognizerExternal:1.0", InterfaceName = "RecognizerExternal")]
    public class RealtimeRecognizerExternal : ServiceOffer
    {
        /// <summary>
        /// The external name is the only property and is tagged optional and not a reference.
        /// </summary>
        [PropertyAttribute(Name = "external_recognizer_name", IsReference = false, Mandatory = false)]
        public string ExternalRecognizerName;

        public RealtimeRecognizerExternal(string externalRecognizerName)
            : base()
        {
            ExternalRecognizerName = externalRecognizerName;
        }
    }
}
