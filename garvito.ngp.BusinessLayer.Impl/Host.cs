/*
 * Represents one node of the domain for client code. It connects through a host agent and admin
 * helper, and reuses the domain root's pair when the endpoints equal the root's sponsor endpoints.
 * It listens to the node's multiplexer and execution-manager event channels, and builds its
 * collections of archives, IP devices, cameras, notifiers, databases, recognizers and export
 * agents from trading offers, mostly on first access and each under its own lock. Status events
 * are first filtered by timestamp. While the root configuration is locked they are queued, and
 * otherwise they go to handlers keyed by object type or "type.id", which create or refresh those
 * objects. Searches, comments, audit, permissions and scripts are forwarded to remote services
 * through Robust wrappers, and Dispose releases subscriptions, receivers and child objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using Drarerex.Localization;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.Rules;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using omg.org.CosNaming;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using garvito.ngp.Common;
using garvito.ngp.Component;
using garvito.ngp.Common.Logging;
using garvito.ngp.Common.Config;
using ConfiguratorInterface;
using garvito.ru.Acfa;
using garvito.ru.Audit;
using garvito.ru.Discovery;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.Global;
using garvito.ru.InfraServer._New;
using garvito.ru.ORM;
using garvito.ru.Notification;
using TimeSpan = System.TimeSpan;
using garvito.ru.Notification.StateControl_package;
using garvito.ru.NVRBL;
using garvito.ru.Videowall;
using Castle.Core.Internal;
using CommonNotification;
using DateTime = System.DateTime;
using Guid = System.Guid;
using EStatus = garvito.ru.InfraServer.EStatus;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Node object exposed through IHost; the IComponent members Site and Disposed let it sit in a
    /// component container, and IDisposable drives the teardown in dispose.
    /// </summary>
    public class Host : IHost, IFriendlyNamedComponent, INamedComponent, IComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponentSetter, IDisposable
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        /// <summary>
        /// Value stored in _nodeIsChecking by heartBeatTimerElapsed while a heartbeat call to the
        /// host agent is in flight; a successful call resets it to NODE_IS_NOT_CHECHKING.
        /// </summary>
        private readonly int NODE_IS_CHECHKING = 1;
        /// <summary>
        /// Shared between timer ticks and changed with Interlocked.CompareExchange, so two
        /// overlapping ticks cannot both see the idle value.
        /// </summary>
        private int _nodeIsChecking;
        private readonly int NODE_IS_NOT_CHECHKING = 0;

        /// <summary>
        /// Signature of the status handlers kept in _handlers; one multicast instance per key
        /// receives every SItemStatus for that object type or "type.id".
        /// </summary>
        public delegate void OnEventDelegate(SItemStatus status);

        /// <summary>
        /// Heartbeat timer whose Elapsed handler is heartBeatTimerElapsed; destroyHeartBeatTimer
        /// stops, unhooks and disposes it, both from a failed check and from dispose.
        /// </summary>
        private System.Timers.Timer _heartBeatTimer = new System.Timers.Timer();

        /// <summary>
        /// Maps an object type name or "type.id" name to the combined delegate of its subscribers;
        /// every read and write locks the dictionary object itself, and init replaces it with a
        /// fresh instance before the internal handlers are registered.
        /// </summary>
        private Dictionary<string, OnEventDelegate> _handlers =
            new Dictionary<string, OnEventDelegate>();

        /// <summary>
        /// Cache of ACFADeviceBase wrappers keyed by the id passed to ACFADevice; it is read and
        /// filled without a lock.
        /// </summary>
        public Dictionary<string, ACFADeviceBase> _acfa =
            new Dictionary<string, ACFADeviceBase>();

        /// <summary>
        /// Guards the camera and text-event-source containers in buildCameras and dispose;
        /// createIpDevice takes it while already holding the IP device provider lock.
        /// </summary>
        private object _lockCameras = new object();
        /// <summary>
        /// Guards the lazy license client, object searcher and event database, and serialises
        /// multimedia storage status handling.
        /// </summary>
        private object _lockThis = new object();
        /// <summary>
        /// Guards both timestamp dictionaries used by isValid.
        /// </summary>
        private object _lockEvents = new object();

        /// <summary>
        /// Last accepted timestamp and status per item name for state events, i.e. every status
        /// other than created, changed or removed.
        /// </summary>
        private Dictionary<string, Tuple<DateTime, EStatus>> _stateEventTimestamps =
            new Dictionary<string, Tuple<DateTime, EStatus>>();

        /// <summary>
        /// Last accepted timestamp and status per item name for configuration events (created,
        /// changed, removed), kept apart so a state event never invalidates a configuration event
        /// with the same or older time.
        /// </summary>
        private Dictionary<string, Tuple<DateTime, EStatus>> _configurationEventsTimestamps =
            new Dictionary<string, Tuple<DateTime, EStatus>>();

        /// <summary>
        /// Robust wrapper around the node's HostAgent; used for names, time zone, platform
        /// information and the heartbeat.
        /// </summary>
        private Robust<HostAgent> _hostAgent;

        /// <summary>
        /// Guards _archives; investigateMultimediaStorages, archivesUpdateRequest, the Archives
        /// getter and dispose all take it, and being a monitor it can be re-entered by the same
        /// thread.
        /// </summary>
        private object _archivesLock = new object();

        /// <summary>
        /// Node name obtained from the admin helper in init; Name returns it and most access points
        /// are built from it.
        /// </summary>
        private string _nodeName;

        private object _lockFriendlyName = new object();
        /// <summary>
        /// Cached friendly name; read and written under _lockFriendlyName, refreshed from ObjName
        /// events in replaceFriendlyName.
        /// </summary>
        private string _friendlyName;

        /// <summary>
        /// Platform information cached after the first successful PlatformInfo call.
        /// </summary>
        private Dictionary<string, string> _platformInfoDictionary;
        /// <summary>
        /// Configuration container from the admin helper; every FindExternalObject lookup for
        /// remote services goes through it.
        /// </summary>
        private garvito.ngp.Common.IContainer _container;
        /// <summary>
        /// Naming-service container created only when this host does not share the root's
        /// connection; its presence tells dispose to deinitialize the naming service for Endpoints.
        /// </summary>
        private garvito.ngp.Common.IContainer _hostNamingServiceContainer;

        /// <summary>
        /// Creates the event consumers used by both event receivers, the config helper, the
        /// videowall coordinators and the time zone manager.
        /// </summary>
        private ActiveConsumerFactory _activeConsumerFactory;
        /// <summary>
        /// Subscription to system events addressed to this node; disposed in processDisconnected.
        /// </summary>
        private EventReceiver.Subscription _systemEventSubscr;

        /// <summary>
        /// Maps a remote object name to the callback that updates its StartableRobust.IsStarted;
        /// filled by createStartableRobust and used by processRemoteObjectStarted and
        /// processDisconnected.
        /// </summary>
        private ConcurrentDictionary<string, Action<garvito.ru.InfraServer.EStatus>> _startedRobustObjectActions;

        private Domain _domain;
        private StartableRobust<LogicServer> _logicServer;
        private LicenseServiceClient _licenseServiceClient;
        private EndpointsStatistics _endpointsStatistics;
        private LogicServiceConfigHelper _configHelper;
        private AlertsManager _alertManager;

        /// <summary>
        /// Lazily created wrapper around the event database whose name comes from the logic service
        /// configuration; stays null while that name is empty.
        /// </summary>
        private Robust<garvito.ru.ORM.AsipDatabase> _eventDatabase;

        /// <summary>
        /// Lazily created recognizer shared by FaceSearcher, LPRSearcher and RealtimeRecognizer;
        /// guarded by _realtimeRecognizerLock.
        /// </summary>
        private RealtimeRecognizer _realtimeRecognizer;
        private object _realtimeRecognizerLock = new object();

        private ObjectSearcher _objectSearcher;
        private EventReader _eventReader;
        /// <summary>
        /// Current serial port names; replaced wholesale under _serialPortsLock by discovery
        /// replies and SERIAL_PORT_EVENT system events.
        /// </summary>
        private List<String> _serialPorts = new List<string>();
        private object _serialPortsLock = new object();

        /// <summary>
        /// GSM modem port mapped to a "port: manufacturer model" description; replaced wholesale
        /// under _gsmModemsLock.
        /// </summary>
        private Dictionary<string, string> _gsmModems = new Dictionary<string, string>();
        private object _gsmModemsLock = new object();

        private readonly object _lockLoader = new object();
        /// <summary>
        /// Batch loader taken from the domain root when a domain is present; created on first
        /// access by BatchLoader.
        /// </summary>
        private BatchLoader _loader;

        /// <summary>
        /// Node time zone offset cached after the first successful read; null means not yet known.
        /// </summary>
        private TimeSpan? _timeZone;
        private readonly object _lockTimeZone = new object();

        /// <summary>
        /// Time zone manager taken from the domain when present; created on first access by
        /// TimeZoneManger.
        /// </summary>
        private TzManager _tzManager;
        private readonly object _lockTzManager = new object();

        /// <summary>
        /// Set while the domain root configuration is locked; onEvent then queues status events
        /// instead of dispatching them, and CheckOffersChanged skips clearing the offers cache.
        /// </summary>
        private volatile bool _configLocked;

        private readonly object _eventQueueLock = new object();
        /// <summary>
        /// Status events waiting for a handler or for the configuration unlock; guarded by
        /// _eventQueueLock and coalesced per item name by DefferEvent.
        /// </summary>
        private readonly List<SItemStatus> _eventsQueue = new List<SItemStatus>();

        /// <summary>
        /// Admin helper for this node, either the root's or one created in init; supplies node
        /// name, containers, offers manager and configuration repository.
        /// </summary>
        private ConfiguratorInterface.IAdminClientHelper _adminHelper;

        /// <summary>
        /// Receiver on the node's multiplexer event channel; carries system events and GUI macro
        /// events.
        /// </summary>
        private EventReceiver _multiplexerEventsReceiver;
        /// <summary>
        /// Receiver on the node's execution manager channel; carries item status, friendly name and
        /// cleanup events.
        /// </summary>
        private EventReceiver _infraServerEventsReceiver;

        /// <summary>
        /// Application setting key that selects the id of the main event channel in
        /// MainEventChannelAccessPoint.
        /// </summary>
        private const string NVR_MAIN_CHANNEL_ID_KEY = "NvrMainChannelId";
        private const string DETECTOR_EVENT_SUPPLIER = "DetectorEventSupplier";
        /// <summary>
        /// Channel id used when the setting is missing or empty.
        /// </summary>
        private const string NVR_MAIN_CHANNEL_ID_DEFAULT_VALUE = "1";
        
        /// <summary>
        /// Trading helper registered for this host in init; every offer query of this class goes
        /// through it.
        /// </summary>
        private ConfiguratorInterface.TradingHelper _tradingHelper;

        /// <summary>
        /// Device discovery wrapper built in init around the domain's discovery service.
        /// </summary>
        private IDiscoveryBase _discovery;
        /// <summary>
        /// Wrapper around the serial port discovery service, queried once during init for serial
        /// and GSM ports.
        /// </summary>
        private Robust<SerialPortDiscovery> _serialPortDiscovery;
        /// <summary>
        /// Collection of IP devices; besides serving as the collection it is the lock object for
        /// every existence check and insertion of devices.
        /// </summary>
        private IpDeviceServiceProvider _ipDeviceServiceProvider;
        /// <summary>
        /// Becomes true after the first IP device investigation finishes; investigateIpDevices
        /// makes other callers wait until then.
        /// </summary>
        private bool _ipDeviceReinvestigationDone;

        /// <summary>
        /// Cameras built from IP device video channels by buildCameras.
        /// </summary>
        private CameraContainer _cameraContainer;
        /// <summary>
        /// Text event sources built from IP device equipment by buildCameras.
        /// </summary>
        private TextEventSourceContainer _textEventSourceContainer;

        /// <summary>
        /// Set at the end of a successful dispose so a second call does nothing.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Audio notifiers, one per linked audio monitor; built on first access of AudioNotifiers
        /// under _lockAudio.
        /// </summary>
        private AudioNotifierServiceProvider _audioNotifiers;
        private readonly object _lockAudio = new object();

        /// <summary>
        /// Priority reported by the Priority property; init sets it to normal and no other shown
        /// code changes it.
        /// </summary>
        private EPriority _priority;

        /// <summary>
        /// Sink for events sent to this node's event channel 1 consumer; comments and audit events
        /// go through it.
        /// </summary>
        private SinkConnection _eventSink;
        /// <summary>
        /// Sink for domain-scoped events sent to the execution manager channel; group membership
        /// events go through it.
        /// </summary>
        private SinkConnection _globalEventSink;

        private NotifierServiceProvider _gsmNotifiers;
        private readonly object _lockGsm = new object();

        private NotifierServiceProvider _mailNotifiers;
        private readonly object _lockMail = new object();

        private VmdaDbServiceProvider _vmdaDatabases;
        private readonly object _lockVmda = new object();

        private RecognizerExternalServiceProvider _externalFaceRecognizers;
        private readonly object _lockRExternal = new object();

        private HeatMapBuilderService _heatMapBuilder;
        private readonly object _lockHeatMap = new object();

        private NTPServiceProvider _ntpService;
        private readonly object _lockNtpService = new object();

        private MMExportAgentProvider _exportAgents;
        private readonly object _lockExportAgents = new object();

        /// <summary>
        /// Domain name copied from the domain in init.
        /// </summary>
        private string _domainName;

        /// <summary>
        /// Archive collection built on first use by investigateMultimediaStorages and then kept up
        /// to date by status events and update requests.
        /// </summary>
        private ArchiveCollection _archives;

        /// <summary>
        /// Resolves access points for this host; built in init from the host name and the trading
        /// helper.
        /// </summary>
        private IAccessPointResolver _accessPointResolver;

        /// <summary>
        /// Remote file browser root for this node, used by MakeRemoteFile.
        /// </summary>
        private RemoteFolderImpl _fileSystem;

        private RulesPersistenceHelper _rulesPersistenceHelper;
        private readonly object _RPHSync = new object();

        /// <summary>
        /// Videowall coordinators created on first access of VideowallCoordinators from
        /// _remoteVideoWallCoordinators.
        /// </summary>
        private garvito.ngp.Common.Lazy<List<IVidewallCoordinator>> _videowallCoordinators;
        /// <summary>
        /// Keyed by coordinator access point; each value pairs the coordinator's event supplier
        /// name with its startable robust wrapper.
        /// </summary>
        private Dictionary<string, Pair<string, StartableRobust<Coordinator>>> _remoteVideoWallCoordinators;
        /// <summary>
        /// Last power state derived from a closing, restart or nearing-collapse system event.
        /// </summary>
        private EPowerChanged _powerCurrentState;

        private WebServer _webServer;
        private readonly object _lockWebServer = new object();

        /// <summary>
        /// Current disconnect state; every change runs processDisconnected.
        /// </summary>
        private bool _isDisconnected;
        
        /// <summary>
        /// Starts as true so the first caller of investigateIpDevices performs the investigation;
        /// update requests set it again.
        /// </summary>
        private bool _needIpDeviceReinvestigation = true;
        /// <summary>
        /// Guards _needIpDeviceReinvestigation and _ipDeviceReinvestigationDone and serves as the
        /// monitor that waiting investigators sleep on.
        /// </summary>
        private readonly object _invesigateLock = new object();
        
        #region Handle infra events

        public EventReceiver InfraServerEvents
        {
            get { return _infraServerEventsReceiver; }
        }

        #endregion

        #region Handle multiplexer events

        /// <summary>
        /// Creates the license client on first access under _lockThis; its Robust resolves the
        /// license service of this node by name each time it needs the remote object.
        /// </summary>
        public ILicenseServiceClient LicenseServiceClient
        {
            get
            {
                lock (_lockThis)
                {
                    if (_licenseServiceClient == null)
                    {
                        _licenseServiceClient =
                            new LicenseServiceClient(
                                new Robust<LicenseService>(
                                    () => _container.FindExternalObject(string.Format("hosts/{0}/LicenseService/Server", Name)) as LicenseService),
                                this);
                    }
                }
                return _licenseServiceClient;
            }
        }

        /// <summary>
        /// Sums license usage of this node into one Restriction per feature and vendor, and hooks
        /// the caller's handlers onto every collection and item whose change can alter the totals.
        /// Device features come from the first SOS or IP server feature of each enabled device;
        /// cameras and text sources are counted; databases, recognizers, detectors and archives
        /// contribute their own LicensedFeatures. Every LicensedFeatureType is present in the
        /// result, with zero when nothing used it.
        /// </summary>
        internal List<Restriction> LicenseRestrictions(string nodeName,
            EventHandler ipDeviceConfigurationChanged,
            CollectionChangeEventHandler archivesCollectionChanged,
            CollectionChangeEventHandler ipDevicesCollectionChanged,
            CollectionChangeEventHandler camerasCollectionChanged,
            CollectionChangeEventHandler detectorsCollectionChanged,
            CollectionChangeEventHandler vmdaDatabasesCollectionChanged,
            EventHandler vmdaDatabaseConfigurationChanged,
            EventHandler realtimeRecognizerConfigurationChanged,
            CollectionChangeEventHandler realTimeRecognizerExternalCollectionChanged,
            EventHandler realTimeRecognizerExternalConfigurationChanged)
        {
            var restrictions = new List<Restriction>();

            var restrictionsList = new List<IRestriction>();
            foreach (var ipDevice in IpDevices)
            {
                if (ipDevice.Enabled)
                {
                    // Enumerable.First throws when an enabled device has neither an SosDeviceUsage
                    // nor an IpServerUsage entry, so every enabled device must carry one of them.
                    restrictionsList
                        .Add(ipDevice
                        .LicensedFeatures
                        .First(
                                r =>
                                    r.Feature == LicensedFeatureType.SosDeviceUsage ||
                                    r.Feature == LicensedFeatureType.IpServerUsage));
                }
                // Attached to each device whether enabled or not, so enabling a device later still
                // reaches the caller.
                ipDevice.ConfigurationChanged += ipDeviceConfigurationChanged;
            }
            IpDevices.CollectionChanged += ipDevicesCollectionChanged;

            var restrictionForSosCamera = new Restriction(LicensedFeatureType.SosCameraUsage, 0, null);
            var restrictionForCamera = new Restriction(LicensedFeatureType.CameraUsage, 0, null);

            // Reading Cameras runs investigateIpDevices first, so the camera set is complete
            // before counting.
            foreach (var camera in Cameras)
            {
                if (((Camera)camera).Enabled)
                {
                    var ipDevice = (IpDevice)camera.IpDevice;
                    // Cameras on devices that are not IP servers count as SosCameraUsage whenever
                    // the camera is enabled; cameras on IP servers count as CameraUsage only when
                    // the device is also enabled. Example: two enabled cameras on an enabled IP
                    // server and one enabled camera on another device give CameraUsage 2 and
                    // SosCameraUsage 1.
                    if (!ipDevice.IsIpServer)
                    {
                        restrictionForSosCamera.Count++;
                    }
                    else if (ipDevice.Enabled)
                    {
                        restrictionForCamera.Count++;
                    }
                }
            }
            restrictionsList.Add(restrictionForSosCamera);
            restrictionsList.Add(restrictionForCamera);

            var textEventSourcesRestriction = new Restriction(LicensedFeatureType.TextEventSourcesUsage, 0, null);
            foreach (var source in TextEventSources)
            {
                if (((TextEventSource)source).Enabled)
                {
                    textEventSourcesRestriction.Count++;
                }
            }
            restrictionsList.Add(textEventSourcesRestriction);

            foreach (var db in VmdaDatabases)
            {
                restrictionsList.AddRange(db.LicensedFeatures);
                db.ConfigurationChanged += vmdaDatabaseConfigurationChanged;
            }
            VmdaDatabases.CollectionChanged += vmdaDatabasesCollectionChanged;

            // The recognizer getter creates the recognizer if it does not exist yet, so its
            // features are always included.
            restrictionsList.AddRange(RealtimeRecognizer.LicensedFeatures);
            RealtimeRecognizer.ConfigurationChanged += realtimeRecognizerConfigurationChanged;

            foreach (var db in ExternalFaceRecognizers)
            {
                restrictionsList.AddRange(db.LicensedFeatures);
                db.ConfigurationChanged += realTimeRecognizerExternalConfigurationChanged;
            }
            ExternalFaceRecognizers.CollectionChanged += realTimeRecognizerExternalCollectionChanged;

            foreach (var camera in Cameras)
            {
                foreach (var detectorCam in camera.Detectors)
                {
                    // Stand-alone detectors must implement IServiceComponent, which GuardBl
                    // enforces; embedded ones contribute only through their sub-detectors.
                    if (!detectorCam.IsEmbedded)
                    {
                        var detCrml = detectorCam as IServiceComponent;
                        GuardBl.ArgumentNotNull(detCrml, "Detector2 item");
                        restrictionsList.AddRange(detCrml.LicensedFeatures);
                    }
                    foreach (var detector in detectorCam.Detectors)
                    {
                        // Sub-detectors that do not implement IServiceComponent are skipped rather
                        // than rejected.
                        var detCrml = detector as IServiceComponent;
                        if (detCrml != null)
                        {
                            restrictionsList.AddRange(detCrml.LicensedFeatures);
                        }
                    }
                    // The same detectors handler is attached to each detector's sub-collection and
                    // to the camera's own detector collection, so changes at either level are
                    // reported.
                    detectorCam.Detectors.CollectionChanged += detectorsCollectionChanged;
                }
                camera.Detectors.CollectionChanged += detectorsCollectionChanged;
            }
            Cameras.CollectionChanged += camerasCollectionChanged;

            foreach (var archive in Archives)
            {
                restrictionsList.AddRange(((ArchiveImpl.Archive)archive).LicensedFeatures);
            }
            Archives.CollectionChanged += archivesCollectionChanged;

            // Merges entries by feature and vendor into new Restriction objects, so the features
            // owned by devices and services are not altered by the summing. Example: (CameraUsage,
            // vendor null, 2) and (CameraUsage, vendor null, 3) become one (CameraUsage, null, 5).
            restrictionsList.ForEach(f =>
            {
                var index = restrictions.FindIndex(item => item.Feature == f.Feature && item.Vendor == f.Vendor);
                if (index < 0)
                    restrictions.Add(new Restriction(f.Feature, f.Count, f.Vendor));
                else
                    restrictions[index].Count += f.Count;
            });

            // Fills in every enum value that has no entry at all, matching by feature only, so a
            // vendor-specific entry already counts as present.
            foreach (LicensedFeatureType ft in Enum.GetValues(typeof(LicensedFeatureType)).Cast<LicensedFeatureType>())
            {
                var index = restrictions.FindIndex(item => item.Feature == ft);
                if (index < 0)
                    restrictions.Add(new Restriction(ft, 0, null));
            }

            return restrictions;
        }

        #endregion


        /// <summary>
        /// Address of this node's event channel 0 supplier, on which the multiplexer receiver runs.
        /// </summary>
        private static string createChannelSupplierAddess(string node)
        {
            return string.Format("hosts/{0}/EventChannel.0/EventSupplier", node);
        }

        /// <summary>
        /// If init fails, the partly built object is torn down through dispose before the exception
        /// is rethrown, so subscriptions made before the failure are released.
        /// </summary>
        internal Host(string endpoints, Domain domain)
        {
            try
            {
                init(endpoints, domain);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed creating new Host with endpoints {0}. Calling dispose", endpoints);
                dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Order matters here: the host agent and admin helper must exist before the node name and
        /// container, those before the trading helper, and _startedRobustObjectActions before any
        /// createStartableRobust call; the event receivers are only started after their handlers
        /// are attached.
        /// </summary>
        private void init(string endpoints, Domain domain)
        {
            Log.Info("Creating Host object for endpoints {0} objectid={1}", endpoints, GetHashCode());
            Endpoints = endpoints;
            // Endpoints are compared without regard to case; when they equal the root's sponsor
            // endpoints the root's agent and helper are shared instead of opening a second
            // connection.
            if (string.Equals(domain.Root.SponsorEndpoints, Endpoints, StringComparison.OrdinalIgnoreCase))
            {
                Log.Debug("Get host agent and admin helper from Root <{0}>", endpoints);
                _hostAgent = domain.Root.HostAgent;
                _adminHelper = domain.Root.AdminHelper;
            }
            else
            {
                Log.Debug("Create new host agent and admin helper for <{0}>", endpoints);
                // A separate naming-service container is opened for these endpoints; dispose
                // deinitializes it because _hostNamingServiceContainer is then non-null.
                _hostNamingServiceContainer = CorbaUtils.InitializeNamingServiceContainer(endpoints);
                _hostAgent =
                    new Robust<HostAgent>(
                        () => _hostNamingServiceContainer.FindExternalObject("HostAgent/HostAgent") as HostAgent);

                _adminHelper = new GuiClient.AdminClientHelper(_hostNamingServiceContainer,
                                                               domain.Root.ConfiguartionTransaction, domain.Root.BatchLoader,
                                                               _hostAgent);
            }

            // Name returns _nodeName, so every access point built below depends on this assignment
            // coming first.
            _nodeName = _adminHelper.Node;
            _container = _adminHelper.ConfigContainer;
            _friendlyName = getFriendlyName();
            Log.Info("Node name is {0}", _nodeName);

            // Registers this host with the offers manager; all offer queries of the host go
            // through the resulting trading helper.
            _tradingHelper = new ConfiguratorInterface.TradingHelper(_adminHelper.OffersManager.RegisterHost(Name));
            _startedRobustObjectActions = new ConcurrentDictionary<string, Action<EStatus>>();
            _activeConsumerFactory = new ActiveConsumerFactory(_container);
            _multiplexerEventsReceiver = new EventReceiver(_activeConsumerFactory);
            _infraServerEventsReceiver = new EventReceiver(_activeConsumerFactory);
            string logicServerName = string.Format("hosts/{0}/NvrLogic.0/NvrLogicService", Name);
            // Created through createStartableRobust so status events for the logic server switch
            // its IsStarted flag.
            _logicServer = createStartableRobust<LogicServer>(logicServerName, () => _container.FindExternalObject(logicServerName) as LogicServer);
            _alertManager = new AlertsManager(this);

            _eventReader = new EventReader(this);

            _fileSystem = new RemoteFolderImpl(
                    new Robust<Folder>(
                        () => _container.FindExternalObject(string.Format("hosts/{0}/FileBrowser.0/Root", Name)) as Folder),
                    null,
                    string.Empty);

            // Discovery resolves the domain-wide discovery service, not a node-specific one.
            _discovery = new Discovery(new Robust<DeviceDiscovery>(() => _container.FindExternalObject("Discovery.0/Discovery") as DeviceDiscovery), domain);

            // System events are received only from this node's multiplexer address and dispatched
            // to onSystemEvent.
            _systemEventSubscr = _multiplexerEventsReceiver.Subscribe<SystemEventArgs>(string.Format("hosts/{0}", Name), onSystemEvent);

            // Queries serial and GSM ports once at startup; later changes arrive as system events.
            initSerialPortDiscovery();

            // _domain is assigned only here, so code called earlier in init must not depend on it.
            _domain = domain;
            _domainName = domain.Name;
            _multiplexerEventsReceiver.Consumer.Receive += GuiActionReceived;

            _ipDeviceServiceProvider = new IpDeviceServiceProvider(this);
            _ipDeviceServiceProvider.UpdateRequest += ipDeviceServiceProviderUpdateRequest;
            _cameraContainer = new CameraContainer(this);
            _textEventSourceContainer = new TextEventSourceContainer(this);

            // Reads coordinator offers now; coordinator objects themselves are built later on
            // first access.
            initVideoWallCoordinators();

            // A missing main event channel is only logged; construction continues.
            if (!IsServiceExists("EventConsumer", MainEventChannelAccessPoint))
            {
                Log.Error("Mandatory EventChannel \"{0}\" not found. Try to repair the configuration.", MainEventChannelAccessPoint);
            }

            // Starts from an empty handler map just before registerInternalInfraEventConsumers
            // adds the internal handlers.
            _handlers = new Dictionary<string, OnEventDelegate>();
            // Lock and unlock notifications from the root drive the deferral of status events.
            _domain.Root.ConfigLocked += rootConfigLocked;
            _domain.Root.ConfigUnlocked += rootConfigUnlocked;

            // Handlers go onto the infra consumer before runConsumerInfra starts it further down.
            subscribeInfraEvents();
            registerInternalInfraEventConsumers();

            // Starts receiving multiplexer events, including system events and GUI macro events.
            _multiplexerEventsReceiver.Run(createChannelSupplierAddess(Name));

            _priority = EPriority.PRIORITY_NORMAL;

            _eventSink = new SinkConnection(_adminHelper.RootContainer, "EventChannel.1/EventConsumer");
            _globalEventSink = new SinkConnection(_adminHelper.RootContainer, "ExecutionManager/EventChannel");

            _accessPointResolver = AccessPointResolverFactory.Create(_adminHelper.HostName, _tradingHelper);

            // Starts the execution manager receiver only after all status handlers are registered.
            runConsumerInfra();
            _endpointsStatistics = new EndpointsStatistics(this);
            _configHelper = new LogicServiceConfigHelper(_activeConsumerFactory, _adminHelper);
            // Logic configuration changes from the helper are passed on through
            // LogicConfigChanged.
            _configHelper.ConfigEvent += OnConfigChanged;
        }

        public IFaceSearcher FaceSearcher
        {
            get { return realtimeRecognizer; }
        }

        public ILPRSearcher LPRSearcher
        {
            get { return realtimeRecognizer; }
        }

        internal RealtimeRecognizer RealtimeRecognizer
        {
            get { return realtimeRecognizer; }
        }

        /// <summary>
        /// Creates the recognizer on first use under _realtimeRecognizerLock; dispose takes the
        /// same lock before disposing it.
        /// </summary>
        private RealtimeRecognizer realtimeRecognizer
        {
            get
            {
                lock (_realtimeRecognizerLock)
                {
                    if (_realtimeRecognizer == null)
                    {
                        _realtimeRecognizer = new RealtimeRecognizer(this);
                    }
                }
                return _realtimeRecognizer;
            }
        }

        /// <summary>
        /// Heartbeat tick. CompareExchange marks a check as running; if the flag was already set,
        /// the previous tick's check never reset it, so the node is treated as lost: the timer is
        /// destroyed and the host removed from the domain. Otherwise the agent is asked for its
        /// friendly name; success clears the flag, and failure also removes the host. Example: tick
        /// 1 sets the flag and its call does not return; tick 2 finds 1 and removes the host.
        /// </summary>
        private void heartBeatTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
          
            if (Interlocked.CompareExchange(ref _nodeIsChecking, NODE_IS_CHECHKING, NODE_IS_NOT_CHECHKING) == NODE_IS_CHECHKING)
            {
                destroyHeartBeatTimer();

                if (!_domain.Hosts.TryRemove(this))
                {
                    Log.Error("Can not delete node <{0}> from domain collection", _nodeName);
                }
                return;
            }

            _hostAgent.ExecuteMethod(hostAgent =>
            {
                // Assigning goes through the DisplayName setter, which writes back to the agent
                // only when the value differs from the cached name.
                DisplayName = hostAgent.GetFriendlyName();
                _nodeIsChecking = NODE_IS_NOT_CHECHKING;
            },
                e =>
                {
                    destroyHeartBeatTimer();

                    if (!_domain.Hosts.TryRemove(this))
                    {
                        Log.Error("Can not delete node <{0}> from domain collection", _nodeName);
                    }
                });
        }

        /// <summary>
        /// Stops the timer before unhooking so no further Elapsed calls are raised, then releases
        /// it.
        /// </summary>
        private void destroyHeartBeatTimer()
        {
            _heartBeatTimer.Stop();
            _heartBeatTimer.Elapsed -= heartBeatTimerElapsed;
            _heartBeatTimer.Dispose();
        }

        /// <summary>
        /// Raised by the IP device provider; marks a reinvestigation as needed and runs it at once
        /// on the raising thread.
        /// </summary>
        private void ipDeviceServiceProviderUpdateRequest(object sender, EventArgs e)
        {
            lock (_invesigateLock)
            {
                _needIpDeviceReinvestigation = true;
            }
            investigateIpDevices();
        }

        /// <summary>
        /// Asks the discovery service for serial and GSM ports. Each reply is JSON with a "data"
        /// array: serial entries give "name", GSM entries give "port", "manufacturer" and "model".
        /// When "data" is present the stored collection is replaced under its lock, and the change
        /// event is raised on the thread pool even when it is absent. Failures are only logged.
        /// </summary>
        private void initSerialPortDiscovery()
        {
            _serialPortDiscovery = new Robust<SerialPortDiscovery>(() => _container.FindExternalObject("PortDiscovery.0/Discovery") as SerialPortDiscovery);
            _serialPortDiscovery.ExecuteMethod(
                discovery =>
                {
                    string json = discovery.GetPorts();
                    var deserializedData = JsonConvert.DeserializeObject<Dictionary<string,object>>(json);
                    // Without braces the if governs the whole lock block, so a reply without
                    // "data" leaves the old list untouched.
                    if (deserializedData.ContainsKey("data"))
                        lock (_serialPortsLock)
                        {
                            _serialPorts.Clear();
                            foreach(JToken j in (JArray)deserializedData["data"])
                            {
                                _serialPorts.Add(j["name"].ToString());
                            }
                        }
                    // The handler list is copied before queuing, so unsubscribing later does not
                    // affect this notification.
                    var handlers = SerialPortsChanged;
                    if (handlers != null)
                    {
                        ThreadPool.QueueUserWorkItem(obj =>
                        {
                            handlers(this, new EventArgs());
                        });
                    }
                },
                e => { Log.Error("Can't get serial ports from server"); });

            _serialPortDiscovery.ExecuteMethod(
                discovery =>
                {
                    string json = discovery.GetGSMPorts();
                    var deserializedData = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                    if (deserializedData.ContainsKey("data"))
                        lock (_gsmModemsLock)
                        {
                            _gsmModems.Clear();
                            foreach (JToken j in (JArray)deserializedData["data"])
                            {
                                // Each GSM modem is keyed by port and described as "port:
                                // manufacturer model", e.g. port COM3, manufacturer M, model X
                                // gives "COM3: M X"; Dictionary.Add throws if the reply repeats a
                                // port.
                                _gsmModems.Add(j["port"].ToString(),
                                            string.Format("{0}: {1} {2}",
                                                j["port"].ToString(),
                                                j["manufacturer"].ToString(),
                                                j["model"].ToString()));
                            }
                        }
                    var handlers = GsmModemsChanged;
                    if (handlers != null)
                    {
                        ThreadPool.QueueUserWorkItem(obj =>
                        {
                            handlers(this, new EventArgs());
                        });
                    }
                },
                e =>
                {
                    Log.Error("Can't get gsm ports from server");
                });
        }

        /// <summary>
        /// Reads videowall coordinator offers and keeps one startable robust per access point with
        /// its event supplier. A failed query is logged and leaves the offer list empty. The
        /// coordinator objects are built lazily on first access of VideowallCoordinators.
        /// </summary>
        private void initVideoWallCoordinators()
        {
            _remoteVideoWallCoordinators = new Dictionary<string, Pair<string, StartableRobust<Coordinator>>>();
            var offers = new Offer[0];
            try
            {
                offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("VideowallCoordinator"), string.Empty);
            }
            catch (Exception)
            {
                Log.Warn("Can't initVideoWallCoordinators");
            }
            offers.ForEach(o =>
            {
                var accessPoint = Trading.GetPropertyValueAs<string>(o, OffersPropertyNames.PropertyName.ACCESS_POINT, false);
                var eventSupplier = Trading.GetPropertyValueAs<string>(o, OffersPropertyNames.PropertyName.EVENT_SUPPLIER, false);

                // Each coordinator is registered in _startedRobustObjectActions under its access
                // point, so its status events set IsStarted.
                var robust = createStartableRobust<Coordinator>(accessPoint, () => _container.FindExternalObject(accessPoint) as Coordinator);

                // The pair holds the event supplier name first and the robust wrapper second; a
                // repeated access point overwrites the earlier entry.
                _remoteVideoWallCoordinators[accessPoint] = new Pair<string, StartableRobust<Coordinator>>(
                    new KeyValuePair<string, StartableRobust<Coordinator>>(eventSupplier, robust));
            });

            // Builds one VideowallCoordinator per remote entry when first read; dispose only
            // disposes them if this list has been created.
            _videowallCoordinators = new garvito.ngp.Common.Lazy<List<IVidewallCoordinator>>(
                    () =>
                        _remoteVideoWallCoordinators.Select(
                            kvp =>
                                new VideowallCoordinator(_activeConsumerFactory,
                                    _container, kvp.Key, kvp.Value.first, kvp.Value.second, AdminHelper.ConfigRepository)).Cast
                                    <IVidewallCoordinator>().ToList());
        }

        public IEndpointsStatistics EndpointStatistics
        {
            get { return _endpointsStatistics; }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while events replace the
        /// stored list.
        /// </summary>
        internal List<String> SerialPorts
        {
            get
            {
                lock (_serialPortsLock)
                {
                    return new List<string>(_serialPorts);
                }
            }
        }

        internal event EventHandler SerialPortsChanged;

        /// <summary>
        /// Returns a copy made under the lock.
        /// </summary>
        internal Dictionary<string, string> GsmModemPorts
        {
            get
            {
                lock (_gsmModemsLock)
                {
                    return new Dictionary<string, string>(_gsmModems);
                }
            }
        }

        internal event EventHandler GsmModemsChanged;

        /// <summary>
        /// Handles system events for this node; the node check is a substring test of NodeName
        /// against Name. Power events update the power state, port events replace the port lists,
        /// and on/off events are only logged. Listeners are notified on the thread pool.
        /// </summary>
        private void onSystemEvent(object sender, SystemEventArgs args)
        {
            if (args.NodeName.Contains(Name))
            {
                switch (args.Type)
                {
                    case ESystemEventType.CLOSING_SYSTEM_EVENT:
                    case ESystemEventType.RESTART_SYSTEM_EVENT:
                    case ESystemEventType.NEARING_COLLAPSE_EVENT:
                        // The queued lambda reads _powerCurrentState when it runs, so it reports
                        // the state current at that time.
                        _powerCurrentState = convertSystemEventTypeToPowerMode(args.Type);
                        var handlers = PowerChanged;
                        if (handlers != null)
                            ThreadPool.QueueUserWorkItem(obj => { handlers(this, new PowerChangedEventArgs(_powerCurrentState)); });
                        break;
                    case ESystemEventType.SERIAL_PORT_EVENT:
                        lock (_serialPortsLock)
                        {
                            _serialPorts.Clear();
                            foreach (var port in args.Data)
                            {
                                _serialPorts.Add(port);
                            }
                        }
                        var handlersSerial = SerialPortsChanged;
                        if (handlersSerial != null)
                            ThreadPool.QueueUserWorkItem(obj => { handlersSerial(this, new EventArgs()); });
                        break;
                    case ESystemEventType.MODEM_PORT_EVENT:
                        lock (_gsmModemsLock)
                        {
                            _gsmModems.Clear();
                            foreach (var item in args.Data)
                            {
                                // Each modem item must contain a colon; the key is the text before
                                // the first one, matching the format built at discovery, e.g.
                                // "COM4: M X" gives key "COM4".
                                var port = item.Substring(0, item.IndexOf(':'));
                                _gsmModems.Add(port, item);
                            }
                        }
                        var handlersGsm = GsmModemsChanged;
                        if (handlersGsm != null)
                            ThreadPool.QueueUserWorkItem(obj => { handlersGsm(this, new EventArgs()); });
                        break;
                    case ESystemEventType.ON_EVENT:
                    case ESystemEventType.OFF_EVENT:
                        Log.Debug("Switch on | off events not implemented. Discovery results for serial ports and modems should be refreshed");
                        break;
                }
            }
            else
            {
                Log.Warn("SystemEvent from other node ({0}) has been catched. Do nothing", args.NodeName);
            }
        }

        public IAccessPointResolver AccessPointResolver
        {
            get { return _accessPointResolver; }
        }

        public string Addresses
        {
            get
            {
                var addrs = Name;
                try
                {
                    var host = _domain.HostStatuses.Find(hs => hs.Host == Name);
                    foreach (var addr in host.Endpoints.Split(','))
                        addrs += ',' + addr.Split('@')[1];
                }
                catch (Exception e)
                {
                    Log.Warn("Incorrect endpoint format/ The error: {0}", e.Message);
                }
                return addrs;
            }
        }

        public ICorbaRoot CorbaRoot
        {
            get { return _domain.Root.CorbaRoot; }
        }

        public EPriority Priority
        {
            get { return _priority; }
        }

        /// <summary>
        /// Double-checked creation: the unlocked read returns an existing loader, the locked
        /// re-check prevents two creations.
        /// </summary>
        internal BatchLoader BatchLoader
        {
            get
            {
                if (_loader != null) return _loader;

                lock (_lockLoader)
                {
                    if (_loader != null) return _loader;

                    _loader = _domain != null ? _domain.Root.BatchLoader : new BatchLoader();
                }
                return _loader;
            }
        }

        /// <summary>
        /// Turns each GuiMacroEvent body into GuiActionArgs, with the rules action id bytes as a
        /// Guid, and raises GuiActionEvent; other bodies are skipped.
        /// </summary>
        private void GuiActionReceived(object sender, _Event[] events)
        {
            foreach (var ev in events)
            {
                var body = ev.Body;
                if (!(body is GuiMacroEvent))
                {
                    continue;
                }
                var guiMacroEvent = (GuiMacroEvent)body;
                var action = new GuiActionArgs(new Guid(guiMacroEvent.RulesActionId.value), guiMacroEvent.Data);
                OnGuiAction(action);
            }
        }

        /// <summary>
        /// Handlers run on a thread pool thread, and the handler list is read there, not at queue
        /// time.
        /// </summary>
        private void OnGuiAction<T>(T args) where T : GuiActionArgs
        {
            ThreadPool.QueueUserWorkItem((state) =>
            {
                var eventHandler = GuiActionEvent;
                if (eventHandler != null)
                {
                    eventHandler(args);
                }
            });
        }

        /// <summary>
        /// Reads the node's offset in minutes from the agent on first use and caches it; the
        /// unlocked fast path returns the cached value. Example: 180 minutes gives 03:00:00. On
        /// failure nothing is cached, zero is returned and the next call asks again.
        /// </summary>
        public TimeSpan TimeZone
        {
            get
            {
                if (_timeZone != null)
                {
                    return _timeZone.Value;
                }

                lock (_lockTimeZone)
                {
                    _hostAgent.ExecuteMethod(hostAgent =>
                    {
                        _timeZone = new TimeSpan(0, hostAgent.TimeZone, 0);
                    },
                                             e =>
                                             {
                                                 Log.Error(e, "Could not determine the time zone");
                                             });
                }
                return _timeZone != null ? _timeZone.Value : new TimeSpan();
            }
        }

        /// <summary>
        /// Converts the time to Unix seconds from its ticks, without regard to DateTimeKind, and
        /// asks the agent for the offset in minutes at that moment. Example: 1970-01-02 00:00 gives
        /// 86400 seconds. MinValue or a failed call yields zero.
        /// </summary>
        public TimeSpan GetTimeZoneOffset(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                Log.Error("Could not determine the time zone. Incorrect DateTime received");
                return TimeSpan.Zero;
            }

            long unixTimeSeconds = (time.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
            var result = new TimeSpan();
            _hostAgent.ExecuteMethod(
                hostAgent => { result = new TimeSpan(0, hostAgent.GetTimeZoneOffset(unixTimeSeconds), 0); },
                e => { Log.Error(e, "Could not determine the time zone"); });
            return result;
        }

        /// <summary>
        /// Double-checked creation; uses the domain's manager when a domain exists, otherwise a
        /// node-local one that takes BatchLoader.
        /// </summary>
        internal TzManager TimeZoneManger
        {
            get
            {
                if (_tzManager != null) return _tzManager;

                lock (_lockTzManager)
                {
                    if (_tzManager != null) return _tzManager;

                    _tzManager = _domain != null
                                     ? _domain.TimezonesManagerImpl
                                     : new TzManager(Name, _activeConsumerFactory, _container, BatchLoader);
                }
                return _tzManager;
            }
        }

        internal ConfiguratorInterface.IAdminClientHelper AdminHelper
        {
             get { return _adminHelper; }
        }

        /// <summary>
        /// Adds the handler to the delegate under the name, then, unless configuration is locked,
        /// replays queued events whose type or "type.id" equals the name. ProcessEvent calls every
        /// handler registered for that type and id, not only the new one. Events matched by type
        /// stay queued so id-specific subscribers can still get them; events matched by "type.id"
        /// are removed once handled. Example: subscribing "T" handles T.1 and T.2 but keeps them;
        /// subscribing "T.1" handles and removes T.1.
        /// </summary>
        public void SubscribeServiceByName(string name, OnEventDelegate handler)
        {
            Log.Debug("SubscribeServiceByName {0}", name);
            lock (_handlers)
            {
                OnEventDelegate eventHandler;
                // TryGetValue leaves null for a new name, and adding to null yields the handler
                // itself.
                _handlers.TryGetValue(name, out eventHandler);
                eventHandler += handler;
                _handlers[name] = eventHandler;
            }

            // Находим все ранее полученные события подходящие к данному хэндлеру
            // и пытаемся их обработать
            List<SItemStatus> copyEventsQueue = null;
            // When locked, the queue is drained by rootConfigUnlocked instead, so no replay
            // happens here.
            if (!_configLocked)
            {
                lock (_eventQueueLock)
                {
                    // The queue is copied so handlers run without holding _eventQueueLock.
                    copyEventsQueue = new List<SItemStatus>(_eventsQueue);
                }
            }

            if (copyEventsQueue != null)
            {
                List<SItemStatus> processedList = new List<SItemStatus>();
                foreach (SItemStatus evStatus in copyEventsQueue)
                {
                    var itemNameObj = ObjectName.Parse(evStatus.ItemName);
                    if (itemNameObj.ObjectType == name || itemNameObj.ObjectTypeDotId == name)
                    {
                        if (ProcessEvent(evStatus,
                                          false /*не перекидывать не обработанные события повторно в буфер*/))
                        {
                            // Событие обработано. Если подписка была по типу объекта для обработанного события - убираем из списка необработанных
                            if (itemNameObj.ObjectTypeDotId == name)
                            {
                                processedList.Add(evStatus);
                            }
                        }
                    }
                }

                // Удаляем обработанные события
                if (processedList.Count != 0)
                {
                    lock (_eventQueueLock)
                    {
                        foreach (SItemStatus deletedEv in processedList)
                        {
                            _eventsQueue.Remove(deletedEv);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The key is the registered type name of the unit class, so events are routed by object
        /// type.
        /// </summary>
        public void SubscribeServicesByType<TServiceType>(OnEventDelegate handler)
            where TServiceType : NgpApplicationUnit
        {
            var name = NgpApplicationUnit.GetNgpType<TServiceType>();
            SubscribeServiceByName(name, handler);
        }

        /// <summary>
        /// Registers the same handler under both unit type names.
        /// </summary>
        public void SubscribeServicesByType<T1, T2>(OnEventDelegate handler)
            where T1 : NgpApplicationUnit
            where T2 : NgpApplicationUnit
        {
            SubscribeServicesByType<T1>(handler);
            SubscribeServicesByType<T2>(handler);
        }

        /// <summary>
        /// Removes the handler from one key and drops the key when no handler remains, so
        /// CallHandlers then sees no handler and queues new events for that key.
        /// </summary>
        public void Unsubscribe(string objectName, OnEventDelegate handler)
        {
            lock (_handlers)
            {
                if (_handlers.ContainsKey(objectName))
                {
                    OnEventDelegate eventHandler;
                    _handlers.TryGetValue(objectName, out eventHandler);
                    eventHandler -= handler;
                    if (eventHandler == null)
                    {
                        _handlers.Remove(objectName);
                    }
                    else
                    {
                        _handlers[objectName] = eventHandler;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the handler from every key; the keys are copied first because entries are
        /// removed or replaced during the loop.
        /// </summary>
        public void Unsubscribe(OnEventDelegate handler)
        {
            lock (_handlers)
            {
                foreach (var type in new List<string>(_handlers.Keys))
                {
                    OnEventDelegate eventHandler = _handlers[type];
                    eventHandler -= handler;
                    if (eventHandler == null)
                    {
                        _handlers.Remove(type);
                    }
                    else
                    {
                        _handlers[type] = eventHandler;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the three power-related system event types; any other value throws, and
        /// onSystemEvent only calls it for those three.
        /// </summary>
        private EPowerChanged convertSystemEventTypeToPowerMode(ESystemEventType value)
        {
            switch (value)
            {
                case ESystemEventType.CLOSING_SYSTEM_EVENT:
                    return EPowerChanged.PowerChangedShutdown;
                case ESystemEventType.RESTART_SYSTEM_EVENT:
                    return EPowerChanged.PowerChangedRestart;
                case ESystemEventType.NEARING_COLLAPSE_EVENT:
                    return EPowerChanged.PowerChangedWaitShutDown;
                default:
                    throw new ArgumentException();
            }
        }

        public event EventHandler<EventsCleanupArgs> EventsCleanup;
        public event EventHandler<PowerChangedEventArgs> PowerChanged;
        public event GuiActionHandler GuiActionEvent;

        /// <summary>
        /// Both the status handler and the cleanup handler receive every batch from the execution
        /// manager channel; each filters bodies by type.
        /// </summary>
        private void subscribeInfraEvents()
        {

            _infraServerEventsReceiver.Consumer.Receive += onEvent;
            _infraServerEventsReceiver.Consumer.Receive += OnCleanupEvent;
        }

        /// <summary>
        /// Started last in init, after handlers are attached.
        /// </summary>
        private void runConsumerInfra()
        {
            _infraServerEventsReceiver.Run(string.Format("hosts/{0}/ExecutionManager/EventSupplier", Name));
        }

        /// <summary>
        /// Returns this host when the parent parsed from the access point equals Name, otherwise
        /// the domain's host of that name, or null without a domain.
        /// </summary>
        public IHost GetObjectHost(string accessPoint)
        {
            string nodeName = ObjectName.Parse(accessPoint).ObjectParent;
            if (nodeName == Name)
            {
                return this;
            }
            if (_domain != null)
            {
                return _domain.Hosts.Lookup(nodeName);
            }
            return null;
        }

        /// <summary>
        /// Routes status events of each service type to the method that adds or updates the
        /// matching object; mail and GSM notifiers share one handler.
        /// </summary>
        private void registerInternalInfraEventConsumers()
        {
            SubscribeServicesByType<AVIFilePlayerUnit>(multimediaPlayersStatusChanged);
            SubscribeServicesByType<MailNotifierUnit, GsmNotifierUnit>(gsmEMailNotifiersStatusChanged);
            SubscribeServicesByType<MMExportAgentUnit>(mmExportAgentStatusChanged);
            SubscribeServicesByType<AudioMonitorUnit>(audioMonitorStatusChanged);
            SubscribeServicesByType<VmdaDatabaseUnit>(vmdaDbStatusChanged);
            SubscribeServicesByType<MultimediaStorageUnit>(multimediaStorageStatusChanged);
            SubscribeServicesByType<DeviceUnit>(deviceIpintStatusChanged);
            SubscribeServicesByType<GrpcDeviceUnit>(deviceAcfaStatusChanged);
            SubscribeServicesByType<RealtimeRecognizerExternalUnit>(ExternalRecognizersStatusChanged);
        }

        /// <summary>
        /// Keeps the archive collection in step with a multimedia storage unit. The archive name is
        /// the node-qualified item name plus "/MultimediaStorage". Removal detaches bindings,
        /// updates cameras and disposes the archive; creation adds it only when exactly one offer
        /// matches; start or change adds a missing archive from the first offer or refreshes an
        /// existing one.
        /// </summary>
        private void multimediaStorageStatusChanged(SItemStatus itemStatus)
        {
            var unitName = ObjectName.Parse(itemStatus.ItemName).QualifyNode(Name) + "/MultimediaStorage";
            lock (_lockThis)
            {
                // Ensures the collection exists before lookups; when it is first built here it
                // already contains the archive from current offers.
                investigateMultimediaStorages();

                switch (itemStatus.Status)
                {
                    case EStatus.POE_REMOVED:
                        {
                            var archive = Archives.Lookup(unitName);
                            if (archive != null)
                            {
                                unsubscriveFromArchive(archive as IArchiveImpl);
                                
                                // The bindings are copied to a list because each one is removed
                                // from the archive inside the loop.
                                var bindings = archive.GetAllBindings().OfType<IArchiveBindingImpl>().ToList();
                                foreach (var b in bindings)
                                {
                                    archive.RemoveBinding(b);
                                    // Every removed binding also removes the archive link from its
                                    // camera.
                                    updateCameraToArchiveLink(b, ChangeAction.RemoveConfig);
                                }

                                archive.Dispose();
                            }
                            Archives.Remove(unitName);
                            break;
                        }
                    case EStatus.POE_CREATED:
                        {
                            // The trailing "/" limits matching to access points under this unit.
                            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("MultimediaStorage"), itemStatus.ItemName + "/");
                            if (offers.Length == 1)
                            {
                                addNewArchive(offers[0]);
                            }
                            break;
                        }
                    case EStatus.POE_STARTED:
                    case EStatus.POE_CHANGED:
                        {
                            var archive = Archives.Lookup(unitName) as IArchiveImpl;
                            if (archive == null)
                            {
                                // Without the trailing "/", unlike the created case; the first
                                // offer found is used.
                                var offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("MultimediaStorage"), itemStatus.ItemName);
                                if (offers.Any())
                                {
                                    addNewArchive(offers.First());
                                    break;
                                }
                            }

                            // Update runs only for an archive that already existed; a newly added
                            // one is not updated again.
                            if (archive != null)
                                archive.Update();

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Detaches the three binding handlers attached in subscribeToArchive; null is ignored.
        /// </summary>
        private void unsubscriveFromArchive(IArchiveImpl archive)
        {
            if (archive == null)
            {
                return;
            }
            Log.Debug("Unsubscrive from archive<{0}>", archive.Name);
            archive.BindingAddedToConfiguration -= archive_BindingAddedToConfiguration;
            archive.BindingRemovedFromConfiguration -= archive_BindingRemovedFromConfiguration;
            archive.BindingUpdated -= archive_BindingUpdated;
        }

        /// <summary>
        /// Attaches handlers so binding changes in the archive's configuration update the cameras'
        /// archive links.
        /// </summary>
        private void subscribeToArchive(IArchiveImpl archive)
        {
            if (archive == null)
            {
                return;
            }
            Log.Debug("Subscribe to archive<{0}>", archive.Name);
            archive.BindingAddedToConfiguration += archive_BindingAddedToConfiguration;
            archive.BindingRemovedFromConfiguration += archive_BindingRemovedFromConfiguration;
            archive.BindingUpdated += archive_BindingUpdated;
        }

        /// <summary>
        /// Uses the first source component of the binding; null when there is none or it is not an
        /// IVideoComponentInternal.
        /// </summary>
        private IVideoComponentInternal getCameraForBinding(IArchive archive, IArchiveBinding binding)
        {
            return archive.GetSourceComponentBy(binding).FirstOrDefault() as IVideoComponentInternal;
        }

        private void archive_BindingRemovedFromConfiguration(object sender, ArchiveBindingEventArgs e)
        {
            updateCameraToArchiveLink(e.Binding, ChangeAction.RemoveConfig);
        }

        private void archive_BindingAddedToConfiguration(object sender, ArchiveBindingEventArgs e)
        {
            updateCameraToArchiveLink(e.Binding, ChangeAction.SetConfig);
        }

        private void archive_BindingUpdated(object sender, ArchiveBindingEventArgs e)
        {
            updateCameraToArchiveLink(e.Binding, ChangeAction.UpdateConfig);
        }

        /// <summary>
        /// Forwards a binding change to the camera fed into the archive. A null binding is logged
        /// with the stack trace. A missing camera is reported as an error only for set and update,
        /// not for removal.
        /// </summary>
        private void updateCameraToArchiveLink(IArchiveBinding binding, ChangeAction changeAction)
        {
            if (binding == null)
            {
                Log.Warn("Binding is null {0}{1}", Environment.NewLine, Environment.StackTrace);
                return;
            }

            var archive = binding.Archive;
            Log.Debug("Call for binding <{0}> archive<{1}> changeAction<{2}>", binding.Name, archive, changeAction);

            var camera = getCameraForBinding(archive, binding);
            if (camera != null)
            {
                camera.UpdateLinkToArchives(archive, changeAction);
            }
            else
            {
                if (changeAction != ChangeAction.RemoveConfig)
                {
                    Log.Error("Can't update camera link to archive. Can't find camera for binding {0}", binding.Name);
                }
            }
        }

        /// <summary>
        /// Only creation is handled; the export service access point is the item name plus
        /// "/ExportService".
        /// </summary>
        private void mmExportAgentStatusChanged(SItemStatus itemStatus)
        {
            if (itemStatus.Status == EStatus.POE_CREATED)
            {
                investigateExportAgent(string.Format("{0}/ExportService", itemStatus.ItemName));
            }
        }

        /// <summary>
        /// Picks the notifier type from the item name, e-mail when it contains "EMailModule" and
        /// GSM otherwise, and on creation either builds the whole collection from offers when it
        /// does not exist yet or adds just this notifier.
        /// </summary>
        private void gsmEMailNotifiersStatusChanged(SItemStatus itemStatus)
        {
            var notifierType = (itemStatus.ItemName.Contains("EMailModule")) ? NotifierType.EMail : NotifierType.GSM;

            lock (getNotifiersLockByType(notifierType))
            {
                if (itemStatus.Status == EStatus.POE_CREATED)
                {
                    if (notifierType == NotifierType.GSM && _gsmNotifiers == null ||
                        notifierType == NotifierType.EMail && _mailNotifiers == null)
                    {
                        investigateNotifiers(notifierType);
                    }
                    else
                    {
                        var coll = getNotifiersCollectionByType(notifierType);
                        if (coll != null)
                        {
                            investigateNotifier(notifierType, itemStatus.ItemName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A new player is added only when the audio notifiers already exist; otherwise the first
        /// read of AudioNotifiers reads all offers including it.
        /// </summary>
        private void multimediaPlayersStatusChanged(SItemStatus itemStatus)
        {
            if (itemStatus.Status == EStatus.POE_CREATED)
            {
                lock (_lockAudio)
                {
                    if (_audioNotifiers != null)
                    {
                        investigateAudioNotifier(string.Format("{0}/StateControl", itemStatus.ItemName));
                    }
                }
            }
        }

        /// <summary>
        /// Finds state-control offers linked to the new audio monitor and adds the first one to the
        /// audio notifiers.
        /// </summary>
        private void audioMonitorStatusChanged(SItemStatus itemStatus)
        {
            if (itemStatus.Status == EStatus.POE_CREATED)
            {
                var offers = _tradingHelper.GetApplicationOffersByFieldValue(ThOfferType.Make("AudioNotifierStateControl"), "linked_component", itemStatus.ItemName);
                if (offers.Any())
                    addHostAudioNotifier(offers.First());
            }
        }

        /// <summary>
        /// Adds the new database only when the collection already exists; the first read of
        /// VmdaDatabases picks it up otherwise.
        /// </summary>
        private void vmdaDbStatusChanged(SItemStatus itemStatus)
        {
            lock (_lockVmda)
            {
                if ((_vmdaDatabases != null) && (itemStatus.Status == EStatus.POE_CREATED))
                {
                    investigateVmdaDatabase(String.Format("{0}/Database", itemStatus.ItemName));
                }
            }
        }

        /// <summary>
        /// Same pattern as for VMDA databases, with the recognizer access point under the item
        /// name.
        /// </summary>
        private void ExternalRecognizersStatusChanged(SItemStatus itemStatus)
        {
            lock (_lockRExternal)
            {
                if ((_externalFaceRecognizers != null) && (itemStatus.Status == EStatus.POE_CREATED))
                {
                    investigateExternalRecognizer(String.Format("{0}/RecognizerExternal", itemStatus.ItemName));
                }
            }
        }

        #region Events processing

        /// <summary>
        /// On unlock the offers cache is cleared, then queued events are processed in arrival order
        /// with reprocess false, so an event still without a handler is dropped instead of queued
        /// again. The flag is cleared only after the queue is empty, while the lock is held;
        /// onEvent tests the flag under the same lock, so events arriving meanwhile keep being
        /// queued and are drained in this same loop.
        /// </summary>
        private void rootConfigUnlocked(object sender, EventArgs e)
        {
            _adminHelper.OffersManager.ClearCache();
            lock (_eventQueueLock)
            {
                while (_eventsQueue.Count != 0)
                {
                    var statEvent = _eventsQueue[0];
                    _eventsQueue.RemoveAt(0);
                    ProcessEvent(statEvent, false);
                }
                _configLocked = false;
            }
        }

        /// <summary>
        /// Set without the queue lock; onEvent reads it inside the lock.
        /// </summary>
        private void rootConfigLocked(object sender, EventArgs e)
        {
            _configLocked = true;
        }

        /// <summary>
        /// Processes one status event in this order: start-state callbacks, offers cache clearing,
        /// handlers for the type, then handlers for "type.id". The id pass may queue the event only
        /// if reprocess was requested and the type pass handled it. Example: only "T.1" has a
        /// handler; the type pass finds none and queues the event, the id pass handles it, and true
        /// is returned.
        /// </summary>
        private bool ProcessEvent(SItemStatus statEvent, bool reprocess)
        {
            Log.Debug("ProcessEvent: {0}, {1}, \"{2}\", {3}", statEvent.Timestamp, statEvent.Status, statEvent.ItemName, statEvent.Changeset);
            processRemoteObjectStarted(statEvent.ItemName, statEvent.Status);
            var itemNameObj = ObjectName.Parse(statEvent.ItemName);
            CheckOffersChanged(statEvent);
            bool processedByType = CallHandlers(itemNameObj.ObjectType, statEvent, reprocess);
            bool processedById = CallHandlers(itemNameObj.ObjectTypeDotId, statEvent, reprocess && processedByType);
            return processedByType || processedById;
        }

        /// <summary>
        /// Takes the first callback whose key contains the item name, e.g. key
        /// "hosts/N/NvrLogic.0/NvrLogicService" matches item "hosts/N/NvrLogic.0"; only that one
        /// callback runs.
        /// </summary>
        private void processRemoteObjectStarted(string itemName, EStatus status)
        {
            var action = _startedRobustObjectActions.FirstOrDefault(kvp => kvp.Key.Contains(itemName));
            if (action.Value != null)
            {
                action.Value(status);
            }
        }

        /// <summary>
        /// Must be called holding _eventQueueLock. Before appending, older queued events for the
        /// same item are dropped when the new one supersedes them: UNAVAILABLE replaces anything
        /// but CREATED or CHANGED, CHANGED replaces CHANGED, REMOVED replaces everything, and a
        /// state (started, failed, sinked, restarted) replaces another state. Example: [X STARTED]
        /// plus X FAILED gives [X FAILED]; [X CREATED] plus X UNAVAILABLE keeps both.
        /// </summary>
        private void DefferEvent(SItemStatus statEvent)
        {
            var newStatus = statEvent.Status;
            for (int i = 0; i < _eventsQueue.Count; i++)
            {
                if (_eventsQueue[i].ItemName != statEvent.ItemName)
                {
                    continue;
                }

                var oldStatus = _eventsQueue[i].Status;
                bool newIsState = newStatus == EStatus.POE_STARTED || newStatus == EStatus.POE_FAILED ||
                                  newStatus == EStatus.POE_SINKED || newStatus == EStatus.POE_RESTARTED;
                bool oldIsState = oldStatus == EStatus.POE_STARTED || oldStatus == EStatus.POE_FAILED ||
                                  oldStatus == EStatus.POE_SINKED || oldStatus == EStatus.POE_RESTARTED;

                if ((newStatus == EStatus.POE_UNAVAILABLE && oldStatus != EStatus.POE_CREATED && oldStatus != EStatus.POE_CHANGED) ||
                    (newStatus == EStatus.POE_CHANGED && oldStatus == newStatus) ||
                    newStatus == EStatus.POE_REMOVED ||
                    (newIsState && oldIsState))
                {
                    _eventsQueue.RemoveAt(i);
                    // Steps back after removal so the element moved into slot i is examined too.
                    i--;
                }
            }
            _eventsQueue.Add(statEvent);
        }

        /// <summary>
        /// For each status body, stale events are discarded, events arriving while configuration is
        /// locked are queued, and the rest are processed with reprocess true. ObjName bodies naming
        /// this node update the friendly name.
        /// </summary>
        private void onEvent(object sender, _Event[] events)
        {
            foreach (var ev in events)
            {
                var body = ev.Body;
                if (body is SItemStatus)
                {
                    var statEvent = (SItemStatus)body;
                    if (!isValid(statEvent))
                    {
                        continue;
                    }
                    Log.Debug("OnEvent: {0}, {1}, \"{2}\", {3}", statEvent.Timestamp, statEvent.Status, statEvent.ItemName, statEvent.Changeset);
                    lock (_eventQueueLock)
                    {
                        if (_configLocked)
                        {
                            DefferEvent(statEvent);
                            // continue leaves the lock block, so the queue lock is released before
                            // the next event.
                            continue;
                        }
                    }
                    // Processed outside the queue lock so handlers may subscribe or query without
                    // holding it.
                    ProcessEvent(statEvent, true);
                }
                else if (body is garvito.ru.InfraServer.ObjName)
                {
                    var objName = (garvito.ru.InfraServer.ObjName)body;
                    if (objName.Name == Name)
                    {
                        replaceFriendlyName(objName.FriendlyName);
                    }
                }
            }
        }

        /// <summary>
        /// Compares and stores under the lock but raises DisplayNameChanged after releasing it, and
        /// only when the name really changed.
        /// </summary>
        private void replaceFriendlyName(string friendlyName)
        {
            bool changed = false;
            lock (_lockFriendlyName)
            {
                if (_friendlyName != friendlyName)
                {
                    _friendlyName = friendlyName;
                    changed = true;
                }
            }
            if (changed)
            {
                onDisplayNameChanged();
            }
        }

        private void onDisplayNameChanged()
        {
            var handlers = DisplayNameChanged;
            if (handlers != null)
            {
                handlers(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Drops out-of-order events per item name, keeping configuration and state events in
        /// separate maps. An older timestamp is rejected with a warning; an equal timestamp is
        /// accepted only if its status differs from the last one, which is then recorded; a newer
        /// or first timestamp is accepted and recorded. Example: last (10, STARTED); (10, FAILED)
        /// is accepted; another (10, FAILED) is rejected; (9, anything) is rejected.
        /// </summary>
        private bool isValid(SItemStatus ev)
        {
            bool result = true;
            DateTime timestamp = Utils.ParsePosixTime(ev.Timestamp);
            var timestamps = ev.Status == EStatus.POE_CREATED || ev.Status == EStatus.POE_CHANGED || ev.Status == EStatus.POE_REMOVED
                                 ? _configurationEventsTimestamps
                                 : _stateEventTimestamps;
            lock (_lockEvents)
            {
                Tuple<DateTime, EStatus> last;
                if (timestamps.TryGetValue(ev.ItemName, out last) && timestamp <= last.Item1)
                {
                    result = false;
                    if (timestamp < last.Item1)
                    {
                        Log.Warn("Event not valid: {0}, {1}, \"{2}\", {3}", ev.Timestamp, ev.Status, ev.ItemName, ev.Changeset);
                    }
                    else if (ev.Status != last.Item2)
                    {
                        timestamps[ev.ItemName] = new Tuple<DateTime, EStatus>(timestamp, ev.Status);
                        result = true;
                        Log.Debug("Event same TS: {0}, {1}, \"{2}\", {3}, old - {4}", ev.Timestamp, ev.Status, ev.ItemName, ev.Changeset, last.Item2);
                    }
                    else
                    {
                        Log.Debug("Event not valid: {0}, {1}, \"{2}\", {3}", ev.Timestamp, ev.Status, ev.ItemName, ev.Changeset);
                    }
                }
                else
                {
                    timestamps[ev.ItemName] = new Tuple<DateTime, EStatus>(timestamp, ev.Status);
                }
            }
            return result;
        }

        /// <summary>
        /// Raises EventsCleanup synchronously on the receiving thread for each cleanup state in the
        /// batch, converting its POSIX timestamp.
        /// </summary>
        private void OnCleanupEvent(object sender, _Event[] events)
        {
            EventHandler<EventsCleanupArgs> handlers = EventsCleanup;
            if (handlers == null)
                return;

            foreach (_Event ev in events)
            {
                object o = ev.Body;
                if (!(o is EventsCleanupState))
                    continue;
                EventsCleanupState state = (EventsCleanupState)o;
                var e = new EventsCleanupArgs(state.Host, Utils.ParsePosixTime(state.Timestamp.value),
                                              state.AutomaticMode);
                handlers(this, e);
            }
        }

        /// <summary>
        /// Snapshots the delegate under the map lock and invokes it outside. With no handler the
        /// event is queued when reprocess is set and false is returned. A handler that throws is
        /// logged and still counts as handled, so the event is not queued.
        /// </summary>
        private bool CallHandlers(string id, SItemStatus statEvent, bool reprocess)
        {
            OnEventDelegate handler = null;
            lock (_handlers)
            {
                _handlers.TryGetValue(id, out handler);
            }
            try
            {
                if (handler != null)
                {
                    Log.Debug("Processing event ({0}; {1}; \"{2}\"; {3});", statEvent.Timestamp, statEvent.Status, statEvent.ItemName, statEvent.Changeset);
                    handler(statEvent);
                    Log.Debug("Event processed ({0}; {1}; \"{2}\"; {3});", statEvent.Timestamp, statEvent.Status, statEvent.ItemName, statEvent.Changeset);
                }
                else
                {
                    Log.Debug("Can't find handlers for {0}, send event to cache.", id);
                    if (reprocess)
                    {
                        lock (_eventQueueLock)
                        {
                            DefferEvent(statEvent);
                        }
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Event failed: {0}; {1}; \"{2}\"; {3};", statEvent.Timestamp, statEvent.Status, statEvent.ItemName, statEvent.Changeset);
            }
            return true;
        }

        /// <summary>
        /// Offer changes invalidate the offers cache; while locked the cache is cleared at unlock
        /// instead.
        /// </summary>
        private void CheckOffersChanged(SItemStatus statEvent)
        {
            if (_configLocked)
            {
                return;
            }
            if (statEvent.Status == EStatus.POE_CREATED || statEvent.Status == EStatus.POE_REMOVED || statEvent.Status == EStatus.POE_CHANGED)
            {
                _adminHelper.OffersManager.ClearCache();
            }
        }

        #endregion

        public IEventReader EventReader
        {
            get { return _eventReader; }
        }

        public EventReceiver MultiplexerEvents
        {
            get { return _multiplexerEventsReceiver; }
        }

        /// <summary>
        /// Fills the cache on the first successful call with the six standard keys plus every
        /// additional pair; an additional name equal to an existing key makes Add throw. A failed
        /// call is logged and rethrown from the error delegate.
        /// </summary>
        public Dictionary<string, string> PlatformInfo
        {
            get
            {
                if (_platformInfoDictionary == null)
                {
                    _hostAgent.ExecuteMethod(hostAgent =>
                    {
                        var info = hostAgent.GetPlatformInfo();
                        _platformInfoDictionary = new Dictionary<string, string>();
                        _platformInfoDictionary.Add(PlatformInfoKeys.OsSysName, info.OsSysName);
                        _platformInfoDictionary.Add(PlatformInfoKeys.OsRelease, info.OsRelease);
                        _platformInfoDictionary.Add(PlatformInfoKeys.OsVersion, info.OsVersion);
                        _platformInfoDictionary.Add(PlatformInfoKeys.OsMachine, info.OsMachine);
                        _platformInfoDictionary.Add(PlatformInfoKeys.ComputerName, info.ComputerName);
                        _platformInfoDictionary.Add(PlatformInfoKeys.NgpVersion, info.NgpVersion);
                        foreach (var pair in info.AdditionalInfo)
                        {
                            _platformInfoDictionary.Add(pair.name, pair.value);
                        }
                    },
                        e =>
                        {
                            Log.Error(e, "Could not obtain information of node platform: {0}", Name);
                            throw e;
                        });
                }
                return _platformInfoDictionary;
            }
        }

        /// <summary>
        /// Starts from -1 for both values; a failed call is logged and rethrown.
        /// </summary>
        public PlatformStat PlatformStat
        {
            get
            {
                var plStat = new PlatformStat(-1d, -1d);
                _hostAgent.ExecuteMethod(hostAgent =>
                {
                    var stat = hostAgent.GetPlatformStat();
                    plStat = new PlatformStat(stat.CpuTotalUsage, stat.NetMaxUsage);
                },
                    e =>
                    {
                        Log.Error(e, "Could not obtain information about current system state");
                        throw e;
                    });
                return plStat;
            }
        }

        /// <summary>
        /// Reports only the agent's server address; when it is not a valid IP address, or the call
        /// left it null, an empty array is returned.
        /// </summary>
        public IpInterfaceAddress[] Interfaces
        {
            get
            {
                string serverAddress = null;
                string clientAddress;
                int port;
                _hostAgent.ExecuteMethod(agent =>
                {
                    agent.GetTransportInfo(out serverAddress, out clientAddress, out port);
                });

                System.Net.IPAddress address;
                if (System.Net.IPAddress.TryParse(serverAddress, out address))
                {
                    var item = new IpInterfaceAddress();
                    item.Address = address;
                    return new[] { item };
                }
                return new IpInterfaceAddress[0];
            }
        }

        /// <summary>
        /// Runs investigateIpDevices first, which may wait for a running investigation, so the
        /// container is complete when returned.
        /// </summary>
        public ITypedContainer<ICamera> Cameras
        {
            get
            {
                investigateIpDevices();
                return _cameraContainer;
            }
        }

        public IDomain Domain
        {
            get { return _domain; }
        }

        /// <summary>
        /// Builds the collection on first access; the returned object is live and changes with
        /// later status events.
        /// </summary>
        public ITypedServiceProvider<IArchive> Archives
        {
            get
            {
                lock (_archivesLock)
                {
                    investigateMultimediaStorages();
                    return _archives;
                }
            }
        }

        /// <summary>
        /// Created once under _lockThis; used by all face, object and contact searches.
        /// </summary>
        internal ObjectSearcher ObjectSearcher
        {
            get
            {
                lock (_lockThis)
                {
                    if (_objectSearcher == null)
                    {
                        _objectSearcher = new ObjectSearcher(this);
                    }
                }
                return _objectSearcher;
            }
        }

        /// <summary>
        /// Builds the wrapper on first access when the logic configuration names an event database;
        /// the name is qualified relative to "hosts/&lt;Name&gt;/EventDatabase.0". With no name it
        /// logs, returns null and tries again on the next call.
        /// </summary>
        public Robust<garvito.ru.ORM.AsipDatabase> EventDatabase
        {
            get
            {
                lock (_lockThis)
                {
                    if (_eventDatabase == null)
                    {
                        string dbName = LogicServiceConfig.EventDatabase;
                        if (string.IsNullOrEmpty(dbName))
                        {
                            Log.Error("Have no database connection string");
                        }
                        else
                        {
                            _eventDatabase = new Robust<garvito.ru.ORM.AsipDatabase>(
                                () => _container.FindExternalObject(
                                    new RelativeNamesConverter("hosts/" + Name + "/EventDatabase.0").Qualify(dbName)) as garvito.ru.ORM.AsipDatabase);
                        }
                    }
                }
                return _eventDatabase;
            }
        }

        internal Discovery DiscoveryIpDevice
        {
            get { return _discovery as Discovery; }
        }

        /// <summary>
        /// Returns the cached wrapper for the id or creates one that resolves
        /// "ACFA.&lt;id&gt;/ACFADevice" on demand.
        /// </summary>
        internal ACFADeviceBase ACFADevice(string id)
        {
            ACFADeviceBase device;
            if (!_acfa.TryGetValue(id, out device))
            {
                device = new ACFADeviceBase(
                    new Robust<garvito.ru.Acfa.ACFADevice>(
                        () => _container.FindExternalObject("ACFA." + id + "/ACFADevice") as garvito.ru.Acfa.ACFADevice),
                    _domain);
                _acfa.Add(id, device);
            }
            return device;
        }

        /// <summary>
        /// Same investigation gate as Cameras before returning the provider.
        /// </summary>
        public ITypedServiceProvider<IIpDevice> IpDevices
        {
            get
            {
                investigateIpDevices();
                return _ipDeviceServiceProvider;
            }
        }

        public ITypedContainer<ITextEventSource> TextEventSources
        {
            get
            {
                investigateIpDevices();
                return _textEventSourceContainer;
            }
        }

        /// <summary>
        /// Combines archives with activated embedded storages of all devices that have source
        /// components; Union removes duplicates.
        /// </summary>
        public IEnumerable<IReplicationSource> GetReplicationSources()
        {
            var storages = IpDevices.SelectMany(ipDev => ipDev.Equipment.EmbeddedStorages);
            var embeddedSources = storages
                .Where(storage => storage.IsActivated && storage.GetAllSourceComponent().Any())
                .OfType<IReplicationSource>();
            return Archives.Union(embeddedSources).ToList();
        }

        /// <summary>
        /// Marks a reinvestigation as needed and runs it on the thread pool so the caller does not
        /// block.
        /// </summary>
        public void StartUpdateIpDevices()
        {
            lock (_invesigateLock)
            {
                _needIpDeviceReinvestigation = true;
            }
            ThreadPool.QueueUserWorkItem(state => { investigateIpDevices(); });
        }

        /// <summary>
        /// True when at least one offer of the type exists at exactly or under the access point, as
        /// decided by the trading helper.
        /// </summary>
        public bool IsServiceExists(string offerType, string accessPoint)
        {
            return _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make(offerType), accessPoint).Length != 0;
        }

        /// <summary>
        /// Accepts an offer only when its linked_component is an audio monitor; one
        /// HostAudioNotifier per monitor collects every player offer linked to it, each added as a
        /// source.
        /// </summary>
        private void addHostAudioNotifier(Offer offer)
        {
            var obj = Trading.GetPropertyValue(offer, "linked_component", false);
            var pointStr = obj as string;
            if (!string.IsNullOrEmpty(pointStr))
            {
                var key = ObjectName.Parse(pointStr);
                if (key.ObjectType == GlobalConsts.AUDIO_MONITOR)
                {
                    var notifier = _audioNotifiers.Lookup(pointStr) as HostAudioNotifier;
                    if (notifier == null)
                    {
                        notifier = new HostAudioNotifier(this, pointStr, offer.GetFriendlyName());
                        _audioNotifiers.Add(notifier);
                        Log.Debug("Found audio notifier {0}", notifier.Name);
                    }
                    notifier.AddAudioSource(offer.GetAccessPoint());
                    Log.Debug("Added player {0} to audio notifier {1}", offer.GetAccessPoint(), notifier.Name);
                }
            }
        }

        private void investigateAudioNotifier(string accessPoint)
        {
            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(
                ThOfferType.Make("AudioNotifierStateControl"), accessPoint);
            if (offers.Any())
                addHostAudioNotifier(offers.First());
        }

        /// <summary>
        /// Replaces the collection and fills it from all state-control offers; callers hold
        /// _lockAudio.
        /// </summary>
        private void investigateAudioNotifiers()
        {
            _audioNotifiers = new AudioNotifierServiceProvider(this);

            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(
                ThOfferType.Make("AudioNotifierStateControl"), string.Empty);

            foreach (var offer in offers)
                addHostAudioNotifier(offer);
        }

        /// <summary>
        /// Relies on _vmdaDatabases already existing; vmdaDbStatusChanged checks that under
        /// _lockVmda first.
        /// </summary>
        private void investigateVmdaDatabase(string accessPoint)
        {
            _vmdaDatabases.Add(new VmdaDatabase(this, accessPoint));
        }

        private void investigateVmdaDatabases()
        {
            _vmdaDatabases = new VmdaDbServiceProvider(this);
            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("VMDA_DB"), string.Empty);
            foreach (var offer in offers)
            {
                _vmdaDatabases.Add(new VmdaDatabase(this, offer.GetAccessPoint()));
            }
        }

        /// <summary>
        /// Uses the first heat map builder offer; with none the field stays null and the next
        /// access tries again.
        /// </summary>
        private void investigateHeatMapBuilders()
        {
            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("HeatMapBuilder"), string.Empty);
            if (offers.Length == 0)
                return;
            _heatMapBuilder = new HeatMapBuilderService(this, offers.FirstOrDefault().GetAccessPoint());
        }

        /// <summary>
        /// Adds the single NTP service only when its configuration has been created.
        /// </summary>
        private void investigateNtpService()
        {
            _ntpService = new NTPServiceProvider(this);
            if (_ntpService.ConfCreated())
            {
                _ntpService.Add(new NTPService(this));
            }
        }

        /// <summary>
        /// Relies on the recognizer collection already existing; ExternalRecognizersStatusChanged
        /// checks that first.
        /// </summary>
        private void investigateExternalRecognizer(string accessPoint)
        {
            _externalFaceRecognizers.Add(new RealtimeRecognizerExternal(this, accessPoint));
        }

        private void investigateExternalRecognizers()
        {
            _externalFaceRecognizers = new RecognizerExternalServiceProvider(this);
            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("RealtimeRecognizerExternal"), string.Empty);
            foreach (var offer in offers)
            {
                _externalFaceRecognizers.Add(new RealtimeRecognizerExternal(this, offer.GetAccessPoint()));
            }
        }

        /// <summary>
        /// Offer type names for the two notifier kinds; other values give null.
        /// </summary>
        private string getNotifierOfferTypeNameByType(NotifierType type)
        {
            switch (type)
            {
                case NotifierType.GSM:
                    return "GSMModule";

                case NotifierType.EMail:
                    return "EMailModule";
            }
            return null;
        }

        /// <summary>
        /// Creates the collection for the type on first use; callers hold that type's lock from
        /// getNotifiersLockByType.
        /// </summary>
        private NotifierServiceProvider getNotifiersCollectionByType(NotifierType type)
        {
            NotifierServiceProvider collection = null;
            switch (type)
            {
                case NotifierType.GSM:
                    if (_gsmNotifiers == null)
                        _gsmNotifiers = new NotifierServiceProvider(this, type);
                    collection = _gsmNotifiers;
                    break;
                case NotifierType.EMail:
                    if (_mailNotifiers == null)
                        _mailNotifiers = new NotifierServiceProvider(this, type);
                    collection = _mailNotifiers;
                    break;
                default:
                    return null;
            }
            return collection;
        }

        /// <summary>
        /// Separate locks let GSM and e-mail notifiers be investigated concurrently.
        /// </summary>
        private object getNotifiersLockByType(NotifierType type)
        {
            switch (type)
            {
                case NotifierType.GSM:
                    return _lockGsm;
                case NotifierType.EMail:
                    return _lockMail;
            }
            return null;
        }

        private void investigateNotifier(NotifierType type, string accessPoint)
        {
            var collection = getNotifiersCollectionByType(type);
            collection.Add(new Notifier(this, type, accessPoint));
        }

        /// <summary>
        /// Adds a notifier for each offer of the type whose access point is not yet in the
        /// collection, so repeated calls add no duplicates.
        /// </summary>
        private void investigateNotifiers(NotifierType type)
        {
            var collection = getNotifiersCollectionByType(type);
            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make(getNotifierOfferTypeNameByType(type)),
                                                                          string.Empty);
            foreach (var offer in offers)
            {
                var accessPoint = offer.GetAccessPoint();
                if (!collection.Exists(accessPoint))
                    collection.Add(new Notifier(this, type, accessPoint));
            }
        }

        /// <summary>
        /// Adds one export agent when the collection exists and does not contain it; the friendly
        /// name comes from an offer whose access point equals the given one, otherwise the agent is
        /// created without it.
        /// </summary>
        private void investigateExportAgent(string accessPoint)
        {
            lock (_lockExportAgents)
            {
                if (_exportAgents != null && !_exportAgents.Exists(accessPoint))
                {
                    var offers = _tradingHelper.GetApplicationOffersByFieldValue(
                        ThOfferType.Make("MultimediaExport"),
                        OffersPropertyNames.PropertyName.ACCESS_POINT, accessPoint);
                    _exportAgents.Add(
                        (offers.Any()
                             ? new MMExportAgent(this, accessPoint, offers.First().GetFriendlyName())
                             : new MMExportAgent(this, accessPoint)));
                }
            }
        }

        /// <summary>
        /// Rebuilds the collection from all export offers; each access point is the offer's access
        /// point plus "/ExportService", and only those containing "MMExportAgent" are kept.
        /// </summary>
        private void investigateExportAgents()
        {
            _exportAgents = new MMExportAgentProvider(this);
            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("MultimediaExport"), string.Empty);
            foreach (var offer in offers)
            {
                var ap = string.Format("{0}/ExportService", Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.ACCESS_POINT, false));
                if (ap.Contains("MMExportAgent"))
                {
                    if (!_exportAgents.Exists(ap))
                    {
                        _exportAgents.Add(new MMExportAgent(this, ap, offer.GetFriendlyName()));
                    }
                }
            }
        }

        /// <summary>
        /// Creates an archive from a storage offer whose object id is a color. An id starting with
        /// "0x" is parsed as a hexadecimal ARGB value, e.g. "0xFF00FF00" gives opaque green; any
        /// other id must produce a color whose name equals it ignoring case, e.g. "red" gives Red.
        /// Unparsable ids and empty access points are skipped.
        /// </summary>
        private void addNewArchive(Offer offer)
        {
            var ap = offer.GetAccessPoint();

            if (string.IsNullOrEmpty(ap))
            {
                return;
            }

            var accessPoint = ObjectName.Parse(ap);

            Color archiveId;

            string idStr = accessPoint.ObjectId;

            if (idStr.StartsWith("0x"))
            {
                int value;
                if (!int.TryParse(idStr.Substring(2), NumberStyles.HexNumber, CultureInfo.CurrentUICulture.NumberFormat, out value))
                {
                    return;
                }
                archiveId = Color.FromArgb(value);
            }
            else
            {
                archiveId = Color.FromName(idStr);

                if (!archiveId.IsNamedColor || archiveId.Name.ToLower() != idStr.ToLower())
                {
                    return;
                }
            }

            var ci = new ArchiveCreationParams(archiveId, ap, offer.GetFriendlyName(), 0, null);

            var archive = new ArchiveImpl.Archive(ci, _adminHelper, this);
            // The Archives getter re-enters _archivesLock on the same thread; since _archives is
            // already set, it does not recurse into building the collection. Handlers are attached
            // only when the archive was really added.
            if (Archives.TryAdd(archive))
            {
                subscribeToArchive(archive);
            }
        }

        /// <summary>
        /// Builds the collection once from all storage offers whose access point matches the
        /// archive pattern; _archives is set before adding so nested Archives reads see it.
        /// </summary>
        private void investigateMultimediaStorages()
        {
            lock (_archivesLock)
            {
                if (_archives == null)
                {
                    _archives = new ArchiveCollection(Name, _adminHelper, this);
                    _archives.UpdateRequest += archivesUpdateRequest;
                    var offers = _tradingHelper.GetApplicationOffersByRegEx(ThOfferType.Make("MultimediaStorage"), OffersPropertyNames.PropertyName.ACCESS_POINT, ArchiveImpl.Archive.ACCESS_POINT_PATTERN);
                    foreach (var offer in offers)
                    {
                        addNewArchive(offer);
                    }
                }
            }
        }

        /// <summary>
        /// Adds archives for new matching offers only; existing archives are left as they are and
        /// none are removed.
        /// </summary>
        private void archivesUpdateRequest(object sender, EventArgs e)
        {
            lock (_archivesLock)
            {
                var offers = _tradingHelper.GetApplicationOffersByRegEx(ThOfferType.Make("MultimediaStorage"), OffersPropertyNames.PropertyName.ACCESS_POINT, ArchiveImpl.Archive.ACCESS_POINT_PATTERN);

                foreach (var offer in offers)
                {
                    var accessPoint = offer.GetAccessPoint();

                    if (!_archives.Exists(accessPoint))
                    {
                        addNewArchive(offer);
                    }
                }
            }
        }

        public StartableRobust<LogicServer> LogicServer
        {
            get { return _logicServer; }
        }

        public IAlertsManager AlertsManager
        {
            get { return _alertManager; }
        }

        /// <summary>
        /// Built on first access and returned while _lockAudio is held.
        /// </summary>
        public ITypedServiceProvider<IHostSpeaker> AudioNotifiers
        {
            get
            {
                lock (_lockAudio)
                {
                    if (_audioNotifiers == null)
                    {
                        investigateAudioNotifiers();
                    }
                    return _audioNotifiers;
                }
            }
        }

        /// <summary>
        /// Built on first access; investigateNotifiers creates the collection even when no offers
        /// exist.
        /// </summary>
        public ITypedServiceProvider<INotifier> GsmNotifiers
        {
            get
            {
                lock (_lockGsm)
                {
                    if (_gsmNotifiers == null)
                    {
                        investigateNotifiers(NotifierType.GSM);
                    }
                    return _gsmNotifiers;
                }
            }
        }

        public ITypedServiceProvider<INotifier> MailNotifiers
        {
            get
            {
                lock (_lockMail)
                {
                    if (_mailNotifiers == null)
                    {
                        investigateNotifiers(NotifierType.EMail);
                    }
                    return _mailNotifiers;
                }
            }
        }

        /// <summary>
        /// Built on first access; the field is returned after the lock is released.
        /// </summary>
        public ITypedServiceProvider<IVmdaDatabase> VmdaDatabases
        {
            get
            {
                lock (_lockVmda)
                {
                    if (_vmdaDatabases == null)
                    {
                        investigateVmdaDatabases();
                    }
                }
                return _vmdaDatabases;
            }
        }

        public ITypedServiceProvider<IRecognizerExternal> ExternalFaceRecognizers
        {
            get
            {
                lock (_lockRExternal)
                {
                    if (_externalFaceRecognizers == null)
                    {
                        investigateExternalRecognizers();
                    }
                }
                return _externalFaceRecognizers;
            }
        }

        /// <summary>
        /// Null while no heat map builder offer exists; each access then queries offers again.
        /// </summary>
        public IHeatMapBuilder HeatMapBuilder
        {
            get
            {
                lock (_lockHeatMap)
                {
                    if (_heatMapBuilder == null)
                    {
                        investigateHeatMapBuilders();
                    }
                }
                return _heatMapBuilder;
            }
        }

        /// <summary>
        /// Same lazy construction as HeatMapBuilder, typed as the implementation class.
        /// </summary>
        internal HeatMapBuilderService HeatMapBuilderImpl
        {
            get
            {
                lock (_lockHeatMap)
                {
                    if (_heatMapBuilder == null)
                    {
                        investigateHeatMapBuilders();
                    }
                }
                return _heatMapBuilder;
            }
        }

        /// <summary>
        /// Built on first access; empty when no NTP configuration exists.
        /// </summary>
        public ITypedServiceProvider<INTPSynchronizer> NTPSynchronizers
        {
            get
            {
                lock (_lockNtpService)
                {
                    if (_ntpService == null)
                    {
                        investigateNtpService();
                    }
                    return _ntpService;
                }
            }
        }

        /// <summary>
        /// Built on first access; later export agents are added by mmExportAgentStatusChanged.
        /// </summary>
        public ITypedServiceProvider<IMMExportAgent> ExportAgents
        {
            get
            {
                lock (_lockExportAgents)
                {
                    if (_exportAgents == null)
                    {
                        investigateExportAgents();
                    }
                    return _exportAgents;
                }
            }
        }

        public Robust<HostAgent> HostAgentRobust
        {
            get { return _hostAgent; }
        }

        public RemoteFolder FileSystem
        {
            get { return _fileSystem; }
        }

        /// <summary>
        /// Field names are the JSON property names of a comment event body; null group and alert
        /// ids are omitted by the serializer settings in MakeJsonComment.
        /// </summary>
        private struct JsonComment
        {
            public string group_id;
            public string user_id;
            public string storage_id;
            public string begins_at;
            public string ends_at;
            public bool is_protected;
            public string boundary;
            public string geometry;
            public string comment;
            public string alert_id;

            public JsonComment(UserComment userComment)
            {
                // An empty Guid is stored as null so the property disappears from the JSON.
                group_id = userComment.GroupId == Guid.Empty ? null : userComment.GroupId.ToString();
                user_id = userComment.User;
                storage_id = userComment.Storage;
                begins_at = new garvito.ru.Notification.DateTime(Utils.ToPosixString(userComment.BeginsAt)).value;
                ends_at = new garvito.ru.Notification.DateTime(Utils.ToPosixString(userComment.EndsAt)).value;
                is_protected = userComment.IsProtected;
                // Boundary is written as "((left;top);(right;bottom))", e.g. 0.1, 0.2, 0.5, 0.6
                // gives "((0.1;0.2);(0.5;0.6))"; string.Format uses the current culture for the
                // decimal separator.
                boundary = string.Format("(({0};{1});({2};{3}))", userComment.Boundary.Left, userComment.Boundary.Top,
                                         userComment.Boundary.Right, userComment.Boundary.Bottom);
                geometry = userComment.Geometry;
                comment = userComment.CommentText;
                alert_id = userComment.AlertId == Guid.Empty ? null : userComment.AlertId.ToString();
            }
        }

        /// <summary>
        /// Wraps a user comment as a JsonEvent of type Comment, keyed by the comment id, with the
        /// comment's source as object and a JSON body without null fields.
        /// </summary>
        internal JsonEvent MakeJsonComment(UserComment comment)
        {
            JsonEvent ev = new JsonEvent(new garvito.ru.Notification.Guid(comment.Id.ToByteArray()), JsonEventType.Comment,
                                         new garvito.ru.Notification.DateTime(Utils.ToPosixString(comment.IssuedAt)),
                                         comment.Source,
                                         JsonConvert.SerializeObject(
                                             new JsonComment(comment),
                                             new JsonSerializerSettings
                                             {
                                                 NullValueHandling = NullValueHandling.Ignore
                                             }
                                         ),
                                         new byte[0]);
            return ev;
        }

        /// <summary>
        /// Serializes the audit data plus its numeric type into a JSON body. For the keys device,
        /// component, user, role and archive, the value without spaces in lower case contributes
        /// every suffix starting at index 1, for substring search. Example: "Cam 1" becomes "cam1"
        /// and adds "am1", "m1", "1"; the lexems string is " am1 m1 1".
        /// </summary>
        private JsonEvent makeAuditEvent(AuditEvent auditEvent)
        {
            // Convert EventTypes to JsonEvent structure
            var dict = auditEvent.Data.ToDictionary(k => k.Key, v => (object)v.Value);
            dict.Add("type", (int)auditEvent.Type);
            var lexems = new List<string>();
            foreach (KeyValuePair<string, string> kvp in auditEvent.Data)
            {
                if (kvp.Key == "device" ||
                    kvp.Key == "component" ||
                    kvp.Key == "user" ||
                    kvp.Key == "role" ||
                    kvp.Key == "archive")
                {
                    var noSpaceLower = kvp.Value.Replace(" ", String.Empty).ToLower();
                    if (noSpaceLower != String.Empty)
                    {
                        for (int i = 1; i < noSpaceLower.Length; i++)
                        {
                            lexems.Add(noSpaceLower.Substring(i));
                        }
                    }
                }
            }
            if (lexems.Count > 0)
            {
                string lexemsString = String.Empty;
                // Each suffix is prefixed with a space, so the result begins with a space.
                lexems.ForEach(l => lexemsString = $"{lexemsString} {l}");
                dict.Add("lexems", lexemsString);
            }
            return new JsonEvent(new garvito.ru.Notification.Guid(auditEvent.Id.ToByteArray()), JsonEventType.Audit,
                                 new garvito.ru.Notification.DateTime(Utils.ToPosixString(auditEvent.EventTime)),
                                 string.Format("hosts/{0}/Audit.0", Name),
                                 JsonConvert.SerializeObject(dict),
                                 new byte[0]);
        }

        /// <summary>
        /// Broadcast-scope event named after the JSON event type and addressed to its object id.
        /// </summary>
        public static _Event MakeEvent(JsonEvent ev)
        {
            return Utility.MakeEvent(ev.Type.ToString(), ev.ObjectId, ev, EEventScope.ES_BROADCAST);
        }

        /// <summary>
        /// Sends the comment and a COMMENT_ADD audit event in one call. comment.Source and
        /// comment.Storage must name an existing camera and archive, because the lookup results are
        /// used directly.
        /// </summary>
        public void InsertUserComment(UserComment comment)
        {
            AuditEvent audit = new AuditEvent();
            audit.Data = new Dictionary<string,string>();
            audit.Data.Add("user", comment.User.ToString());
            var camera = Cameras.Lookup(comment.Source);
            audit.Data.Add("device", $"{camera.DisplayId}.{camera.DisplayName}");
            audit.Data.Add("archive", Archives.Lookup(comment.Storage).DisplayName);
            audit.Data.Add("host", camera.Host.DisplayId);
            audit.Type = AuditEventType.COMMENT_ADD;
            audit.EventTime = DateTime.UtcNow;

            _eventSink.SendEvents(new[]
                {
                    MakeEvent(MakeJsonComment(comment)),
                    Utility.MakeEvent("AuditEvent", "", makeAuditEvent(audit), EEventScope.ES_DOMAIN)
                });
        }

        /// <summary>
        /// Sends a domain-scoped audit event through the node event sink.
        /// </summary>
        public void InsertAuditEvent(AuditEvent e)
        {
            _eventSink.SendEvents(new[]
                {
                    Utility.MakeEvent("AuditEvent", "", makeAuditEvent(e), EEventScope.ES_DOMAIN)
                });
        }

        #region Endpoint statistics

        /// <summary>
        /// Asks the logic server for recording statistics over the range; result times are
        /// milliseconds from 1900-01-01, e.g. BeginTime 1000 gives 1900-01-01 00:00:01. A failed
        /// call is logged and yields an empty list.
        /// </summary>
        public List<SEndpointArchiveStatistics> QueryRecordingStates(List<SEndpointArchiveStatisticsRequest> request, TimeRange range)
        {
            Log.Debug("QueryRecordingStates request for {0} endpoints", request.Count);

            List<ArchiveStatisticsRequest> requestedData = new List<ArchiveStatisticsRequest>();
            foreach (var d in request)
                requestedData.Add(
                    new ArchiveStatisticsRequest(
                        d.EndpointName,
                        d.ArchiveNames,
                        Utils.ToPosixString(range.Begin),
                        Utils.ToPosixString(range.End)
                    )
                );

            var result = new ArchiveStatistics[0];
            LogicServer.ExecuteMethod(logicServer => { result = logicServer.GetArchivesStates(requestedData.ToArray()); },
                e =>
                {
                    Log.Error(e, "Can't get endpoints statistic provider.");
                });

            var response = new List<SEndpointArchiveStatistics>();
            Log.Debug("QueryRecordingStates result: {0}", result.Length);
            long ticks = new DateTime(1900, 1, 1).Ticks;
            foreach (var r in result)
            {
                long beginTicks = ticks + (TimeSpan.TicksPerMillisecond * r.BeginTime);
                long endTicks = ticks + (TimeSpan.TicksPerMillisecond * r.EndTime);
                response.Add(
                    new SEndpointArchiveStatistics(
                        r.Endpoint,
                        r.ArchiveName,
                        new TimeRange(new DateTime(beginTicks), new DateTime(endTicks)),
                        r.AverageRecordTime
                    )
                );
            }
            return response;
        }

        #endregion

        /// <summary>
        /// A null source becomes one empty-string source rather than no sources.
        /// </summary>
        public IEnumerable<UserComment> QueryUserComments(TimeRange range, string source, string storage, string commentText)
        {
            if (source == null) { source = String.Empty; }
            return QueryUserComments(range, new string[] { source }, storage, commentText);
        }

        /// <summary>
        /// Reads up to 100000 bookmarks from the event database and maps each JSON document to a
        /// UserComment. Values are read under "body"; missing ones become empty strings,
        /// isProtected defaults to false, and an unparsable guid leaves Guid.Empty. An empty
        /// storage means no archive filter. Any error inside is logged and rethrown as DbError.
        /// </summary>
        public IEnumerable<UserComment> QueryUserComments(
            TimeRange range,
            IEnumerable<string> sources,
            string storage,
            string commentText)
        {
            if (sources == null) { sources = new string[0]; }
            List<UserComment> comments = new List<UserComment>();
            List<string> archives = new List<string>();
            if (!String.IsNullOrEmpty(storage)) { archives.Add(storage); }

            EventDatabase.ExecuteMethod(
                eventDatabase =>
                {
                    try
                    {
                        var ts = new garvito.ru.Notification.TimeRange(
                            new garvito.ru.Notification.DateTime(Utils.ToPosixString(range.Begin)),
                            new garvito.ru.Notification.DateTime(Utils.ToPosixString(range.End)));
                        Guid t = Guid.NewGuid();
                        var jsonBookmarks = eventDatabase.ReadBookmarks(
                            new garvito.ru.Notification.Guid(t.ToByteArray()),
                            ts,
                            sources.ToArray(),
                            archives.ToArray(),
                            100000,
                            0,
                            false,
                            commentText);
                        foreach (var j in jsonBookmarks)
                        {
                            JObject body = JObject.Parse(j);
                            object guid = (body["body"]?["guid"]) ?? string.Empty;
                            object source = (body["body"]?["camera"]?["accessPoint"]) ?? string.Empty;
                            object archive = (body["body"]?["archive"]?["accessPoint"]) ?? string.Empty;
                            object user = (body["body"]?["user"]) ?? string.Empty;
                            object message = (body["body"]?["message"]) ?? string.Empty;
                            object begintime = (body["body"]?["range"]?["beginTime"]) ?? string.Empty;
                            object endtime = (body["body"]?["range"]?["endTime"]) ?? string.Empty;
                            object idate = (body["body"]?["timestamp"]) ?? string.Empty;
                            object boundary = (body["body"]?["boundaryDeprecated"]) ?? string.Empty;
                            object geometry = (body["body"]?["geometryDeprecated"]) ?? string.Empty;
                            object alertid = (body["body"]?["alertId"]) ?? string.Empty;
                            object isprotected = (body["body"]?["isProtected"]) ?? false;
                            Guid commentId;
                            Guid.TryParse(guid.ToString(), out commentId);
                            UserComment comment = new UserComment(
                                commentId,
                                Guid.Empty,
                                source.ToString(),
                                archive.ToString(),
                                user.ToString(),
                                message.ToString(),
                                Utils.ParsePosixTime(begintime.ToString()),
                                Utils.ParsePosixTime(endtime.ToString()),
                                Utils.ParsePosixTime(idate.ToString()),
                                Utils.StringToRectangleF(boundary.ToString()),
                                geometry.ToString());
                            if (alertid != null && !String.IsNullOrEmpty(alertid.ToString()))
                                comment.AlertId = new Guid(alertid.ToString());
                            if (isprotected != null)
                                comment.IsProtected = Convert.ToBoolean(isprotected);
                            comments.Add(comment);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                        throw new DbError(e.Message);
                    }
                });
            return comments;
        }

        /// <summary>
        /// Face search by a precomputed vector; no image and no ids are sent.
        /// </summary>
        public IDictionary<DetectorEventArgs, float> FindAppropriateFaces(byte[] faceVector, TimeRange range, float minimalScore,
                                                                          IEnumerable<string> cameraNames)
        {
            return FindAppropriateObjects(isFace: true, objectVector: new ObjectVector(faceVector), range: range,
                                          minimalScore: minimalScore, cameraNames: cameraNames);
        }

        public IDictionary<DetectorEventArgs, float> FindAppropriateObjects(bool isFace, ObjectVector objectVector,
            TimeRange range, float minimalScore, IEnumerable<string> cameraNames)
        {
            return findAppropriateObjects(isFace, null, range, minimalScore, cameraNames, Enumerable.Empty<Guid>(), objectVector);
        }
            
        /// <summary>
        /// Face search by image and known face ids.
        /// </summary>
        public IDictionary<DetectorEventArgs, float> FindAppropriateFaces(Image image, TimeRange range, float minimalScore, IEnumerable<string> cameraNames,
            IEnumerable<Guid> faceIds)
        {
            return FindAppropriateObjects(true, image, range, minimalScore, cameraNames, faceIds);
        }

        /// <summary>
        /// Returns null when there is neither an image nor any object id, without contacting the
        /// searcher.
        /// </summary>
        public IDictionary<DetectorEventArgs, float> FindAppropriateObjects(bool isFace, Image image, TimeRange range, float minimalScore, IEnumerable<string> cameraNames,
            IEnumerable<Guid> objectIds)
        {
            if (image == null && objectIds.Count() == 0)
            {
                return null;
            }
            return findAppropriateObjects(isFace, image, range, minimalScore, cameraNames, objectIds, new ObjectVector(new byte[] { }));
        }

        /// <summary>
        /// Finds contacts of the searched object within the cameras' sources, at most limit results
        /// per page. pageToken is sent as a POSIX time and replaced with the value the searcher
        /// returns. When cameras were given but none has a suitable detector, an empty array is
        /// returned.
        /// </summary>
        public IEnumerable<string> FindContacts(Image image, TimeRange range, float minimalScore, IEnumerable<string> cameraNames,
            IEnumerable<Guid> objectIds, ObjectVector objectVector, int limit, ref DateTime pageToken,
            int contactInterval)
        {
            string[] result = new string[] { };
            Log.Debug("FindContacts: object search start");

            byte[] blobImage;
            List<string> origins;
            Dictionary<string, string> offlineDetectors;
            findObjectsCommon(true, image, minimalScore, cameraNames, objectIds, objectVector,
                              out blobImage, out origins, out offlineDetectors);
            var sources = cameraNames.ToList();
            //return empty list if any camera name udefined and nothing for search
            if (cameraNames.Any() && origins.Count == 0)
            {
                return result;
            }
            // Offline event suppliers mapped to one of the cameras are added as extra sources.
            cameraNames.ForEach(camera => offlineDetectors.ForEach(
                offlineDetector =>
                {
                    if (offlineDetector.Value == camera) sources.Add(offlineDetector.Key);
                }
            ));
            var vector = new garvito.ru.ORM.ObjectVector(objectVector.vector, objectVector.type, objectVector.subtype,
                objectVector.version);
            var token = new garvito.ru.Notification.DateTime(Utils.ToPosixString(pageToken));
            this.ObjectSearcher.Ref.ExecuteMethod(os =>
                                    {
                                        result = os.FindContacts(new garvito.ru.Notification.Guid(Guid.NewGuid().ToByteArray()),
                                            blobImage,
                                            new garvito.ru.Notification.TimeRange(
                                                new garvito.ru.Notification.DateTime(Utils.ToPosixString(range.Begin)),
                                                new garvito.ru.Notification.DateTime(Utils.ToPosixString(range.End))),
                                                minimalScore,
                                            sources.ToArray(), objectIds.ToList().ConvertAll(g =>
                                                new garvito.ru.Notification.Guid(g.ToByteArray())).ToArray(),
                                            vector, limit, ref token, contactInterval);

                                    },
                                                          e =>
                                                          {
                                                              Log.Error(e, "Can't execute FindContacts");
                                                          });
            pageToken = Utils.ParsePosixTime(token.value);
            return result;
        }

        /// <summary>
        /// Results from offline suppliers carry the supplier as detector; for those the event args
        /// are rebuilt with the mapped camera as origin. Example: detector S mapped to camera C
        /// gives args with Origin C and Detector S. Other results pass through unchanged.
        /// </summary>
        private IDictionary<DetectorEventArgs, float> overrideOfflineAnalyticsResults(
            Dictionary<string, string> detectorMap,
            Dictionary<DetectorEventArgs, float> results)
        {
            var rv = new Dictionary<DetectorEventArgs, float>();
            foreach (var result in results)
            {
                DetectorEventArgs eventArgs = result.Key;
                if (detectorMap.ContainsKey(eventArgs.Detector))
                {
                    eventArgs = new DetectorEventArgs(
                        eventArgs.EventID, eventArgs.Timestamp, eventArgs.State, eventArgs.Details,
                        detectorMap[eventArgs.Detector],
                        eventArgs.Detector, eventArgs.Type, eventArgs.MultiPhaseSyncId,
                        null);
                }
                rv.Add(eventArgs, result.Value);
                Log.Debug("FindAppropriateFaces: Detector: {0}, Origin: {1}, Timestamp: {2}", eventArgs.Detector, eventArgs.Origin, eventArgs.Timestamp);
            }
            return rv;
        }

        /// <summary>
        /// Shared search for faces or objects: prepares the image, origins and offline suppliers,
        /// searches the camera names plus mapped offline suppliers with at most 2000 results,
        /// converts each hit to DetectorEventArgs with its score, and maps offline results back to
        /// their cameras. Failures are logged and give an empty result.
        /// </summary>
        private IDictionary<DetectorEventArgs, float> findAppropriateObjects(
            bool isFace,
            Image image,
            TimeRange range,
            float minimalScore,
            IEnumerable<string> cameraNames,
            IEnumerable<Guid> objectIds,
            ObjectVector objectVector
            )
        {
            Log.Debug("findAppropriateObjects: object search start");

            byte[] blobImage;
            List<string> origins;
            Dictionary<string, string> offlineDetectors;
            findObjectsCommon(isFace, image, minimalScore, cameraNames, objectIds, objectVector,
                              out blobImage, out origins, out offlineDetectors);
            var sources = cameraNames.ToList();
            //return empty list if any camera name udefined and nothing for search
            if (cameraNames.Any() && origins.Count == 0)
            {
                return new Dictionary<DetectorEventArgs, float>();
            }
            cameraNames.ToList().ForEach(camera => offlineDetectors.ForEach(
                offlineDetector =>
                {
                    if (offlineDetector.Value == camera) sources.Add(offlineDetector.Key);
                }
            ));

            var vector = new garvito.ru.ORM.ObjectVector(objectVector.vector, objectVector.type, objectVector.subtype,
                objectVector.version);

            var result = new Dictionary<DetectorEventArgs, float>();
            this.ObjectSearcher.Ref.ExecuteMethod(os =>
            {
                int searchTime = 0;
                var res = os.FindSimilarObjects(new garvito.ru.Notification.Guid(Guid.NewGuid().ToByteArray()),
                    isFace,
                    blobImage,
                    new garvito.ru.Notification.TimeRange(
                        new garvito.ru.Notification.DateTime(Utils.ToPosixString(range.Begin)),
                        new garvito.ru.Notification.DateTime(Utils.ToPosixString(range.End))),
                    minimalScore,
                    sources.ToArray(), objectIds.ToList().ConvertAll(g => new garvito.ru.Notification.Guid(g.ToByteArray())).ToArray(),
                    vector, 2000, ref searchTime);
                res.ToList().ForEach(r => result.Add(
                    EventTypes.ConvertGrpc_FACE_OR_OBJECT_APPEARED_EventToDetectorEventArgs(r._event), r.Score));
            },
                e =>
                {
                    Log.Error(e);
                });

            Log.Debug("findAppropriateObjects: object search finish, results: {0}", result.Count);

            return this.overrideOfflineAnalyticsResults(offlineDetectors, result);
        }

        /// <summary>
        /// Returns facility, role and operation ids from the access control lists of the requested
        /// objects. Each name is parsed, its access point removed and converted to a CosNaming
        /// path; paths equal in length and in the first three ids and third kind are requested
        /// once. A name that cannot be converted is logged and skipped. A failed repository call
        /// throws ApplicationException. Only entries whose facility is one of the requested names
        /// are kept.
        /// </summary>
        public Dictionary<string, Dictionary<Guid, List<Guid>>> loadChildPermissions(string[] objectNames)
        {
            SConfigPacket[] packets = new garvito.ru.InfraServer._New.SConfigPacket[0];

            _adminHelper.ConfigRepository.ExecuteMethod(repo =>
            {
                List<NameComponent[]> cosPath = new List<NameComponent[]>();

                foreach (var o in objectNames)
                {
                    try
                    {
                        var nComponent = ObjectName.Parse(o).ReplaceAccessPoint(string.Empty).ToCosName();
                        // The comparison reads three components, so shorter paths throw and are
                        // caught per name by the catch below.
                        if (!cosPath.Exists(x => (x.Length == nComponent.Length) && (x[0].id == nComponent[0].id) && (x[1].id == nComponent[1].id) && (x[2].id == nComponent[2].id)
                             && (x[2].kind == nComponent[2].kind)))
                        {
                            cosPath.Add(nComponent);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Can't convert " + (o ?? "<NULL>") + " to cosName.");
                    }
                }
                packets = repo.GetSeveralConfigParts(cosPath.ToArray(), CONF_META.ConstVal);
            },
                ex =>
                {
                    throw new ApplicationException("Can't load permissions", ex);
                });

            List<string> objNames = objectNames.ToList();
            var permArray = packets.SelectMany(p => p.Meta.AccessControlList).ToList();
            var permissions = new Dictionary<string, Dictionary<Guid, List<Guid>>>();
            Log.Debug("LoadChildsPermissions for {0}", objectNames.Length);
            permArray.ForEach(f =>
            {
                if (objectNames.Contains(f.facility))
                {
                    Dictionary<Guid, List<Guid>> roleOper;
                    if (!permissions.TryGetValue(f.facility, out roleOper))
                    {
                        roleOper = new Dictionary<Guid, List<Guid>>();
                        permissions.Add(f.facility, roleOper);
                    }
                    List<Guid> opers;
                    if (!roleOper.TryGetValue(new Guid(f.roleId), out opers))
                    {
                        opers = new List<Guid>();
                        roleOper.Add(new Guid(f.roleId), opers);
                    }
                    // Operations are appended as they come, so a repeated entry appears twice in
                    // the list.
                    opers.Add(new Guid(f.operationId));
                }
            });
            Log.Debug("LoadChildsPermissions for {0} done", permissions.Count);

            return permissions;
        }

        /// <summary>
        /// Face variant of FindAlienObjects.
        /// </summary>
        public IDictionary<DetectorEventArgs, float> FindAlienFaces(Image image, TimeRange range, float minimalScore, IEnumerable<string> cameraNames, IEnumerable<Guid> faceIds)
        {
            return FindAlienObjects(isFace: true, image: image, range: range, minimalScore: minimalScore,
                cameraNames: cameraNames, objectIds: faceIds);
        }

        /// <summary>
        /// Without an image and ids, looks for objects that were never identified; otherwise for
        /// objects that match none of the given ones. Unlike findAppropriateObjects, the search
        /// runs over detector origins rather than camera names. When cameras were given but yielded
        /// no origins the result is empty.
        /// </summary>
        public IDictionary<DetectorEventArgs, float> FindAlienObjects(bool isFace, Image image, TimeRange range, float minimalScore, IEnumerable<string> cameraNames, IEnumerable<Guid> objectIds)
        {
            byte[] blobImage;
            // origins nammes of sources to search in
            List<string> origins;
            Dictionary < string, string > offlineDetectors;
            findObjectsCommon(isFace, image, minimalScore, cameraNames, objectIds, new ObjectVector(new byte[0]),
                              out blobImage, out origins, out offlineDetectors);
            var result = new Dictionary<DetectorEventArgs, float>();

            //return empty list if camera names was defined and nothing found
            if (cameraNames.Count() > 0 && origins.Count == 0)
            {
                return result;
            }
            this.ObjectSearcher.Ref.ExecuteMethod(
                os =>
                {
                    SimilarObject[] resp = new SimilarObject[] { };
                    var lObjectIds = new List<Guid>(objectIds);
                    if (blobImage.Length == 0 && lObjectIds.Count == 0) // Strangers = All faces were not identified
                    {
                        int searchTime = 0;
                        resp = os.FindStrangers(new garvito.ru.Notification.Guid(Guid.NewGuid().ToByteArray()),
                                                            isFace, minimalScore,
                                                            new garvito.ru.Notification.TimeRange(
                                                                new garvito.ru.Notification.DateTime(
                                                                    Utils.ToPosixString(range.Begin)),
                                                                new garvito.ru.Notification.DateTime(
                                                                    Utils.ToPosixString(range.End))),
                                                            origins.ToArray(),
                                                            2000, ref searchTime);
                    }
                    else // Aliens = Faces are not match with list of face ids
                    {
                        resp = os.FindStrangersByObjects(new garvito.ru.Notification.Guid(Guid.NewGuid().ToByteArray()),
                                                            isFace,
                                                            minimalScore,
                                                            blobImage,
                                                            lObjectIds.ConvertAll(g =>
                                                                new garvito.ru.Notification.Guid(g.ToByteArray()))
                                                                .ToArray(),
                                                            origins.ToArray());
                    }
                    resp.ToList().ForEach(r => result.Add(
                        EventTypes.ConvertGrpc_FACE_OR_OBJECT_APPEARED_EventToDetectorEventArgs(r._event), r.Score));
                },
                e =>
                {
                    Log.Error(e);
                });
            // Offline supplier results are mapped back to their cameras as in
            // findAppropriateObjects.
            return this.overrideOfflineAnalyticsResults(offlineDetectors, result);
        }

        /// <summary>
        /// Same data as loadChildPermissions with operation lists turned into arrays.
        /// </summary>
        public Dictionary<string, Dictionary<Guid, Guid[]>> LoadChildsPermissions(string[] objectNames)
        {
            var result = loadChildPermissions(objectNames);
            var ret = new Dictionary<string, Dictionary<Guid, Guid[]>>();
            foreach(var kvp1 in result)
                {
                    foreach (var kvp in kvp1.Value)
                    {
                        if (!ret.ContainsKey(kvp1.Key))
                        {
                            ret.Add(kvp1.Key, new Dictionary<Guid, Guid[]>());
                        }
                        ret[kvp1.Key].Add(kvp.Key, kvp.Value.ToArray());
                    }
                }
            return ret;
        }

        public Dictionary<string, Dictionary<Guid, List<Guid>>> LoadAllChildsPermissions(string[] objectNames)
        {
            return loadChildPermissions(objectNames);
        }

        #region Face vectors
        /// <summary>
        /// Returns only the raw vector bytes of the face recorded at that time.
        /// </summary>
        public byte[] QueryFaceVector(DateTime faceTime)
        {
            return QueryObjectVector(true, faceTime).vector;
        }

        /// <summary>
        /// Asks the searcher for the object vector at the given time; a failed call is logged and
        /// returns a vector built from a default remote value.
        /// </summary>
        public ObjectVector QueryObjectVector(bool isFace, DateTime time)
        {
            garvito.ru.ORM.ObjectVector objectVector = new garvito.ru.ORM.ObjectVector();
            this.ObjectSearcher.Ref.ExecuteMethod(os =>
            {
                objectVector = os.QueryObjectVector(isFace, new garvito.ru.Notification.DateTime(Utils.ToPosixString(time)));
            },
                                                  e =>
                                                  {
                                                      Log.Error(e, "Can't execute QueryObjectVector");
                                                  });
            return new ObjectVector(objectVector.VectorData, objectVector.Type, objectVector.Subtype, objectVector.Version);
        }
        #endregion

        /// <summary>
        /// Validates inputs, clamps minimalScore above 1 down to 1, and transcodes the image to
        /// JPEG or uses an empty buffer. For each known camera it collects the names of
        /// non-embedded detectors whose type declares faceAppeared (faces) or ObjectDescriptorEvent
        /// (objects) into origins. It also maps offline event suppliers of that camera to the
        /// camera name, when a detector or sub-detector of the camera with that event exists. Those
        /// suppliers are appended to origins too.
        /// </summary>
        private void findObjectsCommon(bool isFace, Image image, float minimalScore, IEnumerable<string> cameraNames,
            IEnumerable<Guid> objectIds, ObjectVector objectVector, out byte[] blobImage, out List<string> origins,
                                       out Dictionary<string, string> offlineDetectors)
        {
            GuardBl.ArgumentNotNull(cameraNames, "cameraNames");
            GuardBl.ArgumentNotNull(objectIds, "objectIds");
            GuardBl.ArgumentNotNull(objectVector, "objectVector");

            if (minimalScore > 1)
            {
                Log.Warn("FindAppropriateObjects: minimalScore should be equal to 1 or less. Current value: {0} is corrected", minimalScore);
                minimalScore = (float)1.0;
            }

            blobImage = (image == null) ? new byte[] { } : RealtimeRecognizer.TranscodeToJpegBuffer(image);

            // origins nammes of sources to search in
            var sources = new Dictionary<string, string>();
            var origs = new List<string>();

            cameraNames.ToList().ForEach(cameraName =>
            {
                var camera = Cameras.Lookup(cameraName) as Camera;
                if (camera != null)
                {
                    Camera.ExtractDetectorsName(camera.Detectors, ref origs, d => {
                        if (!d.IsEmbedded)
                        {
                            var detector2 = d as Detector2;
                            var eventId = isFace ? "faceAppeared" : "ObjectDescriptorEvent";
                            var rv = detector2.Unit.Value.DetectorType.Events.FirstOrDefault(t => t.EventId == eventId) != null;
                            if (rv)
                            {
                                const string soSuffix = "EventSupplier.";
                                // a crunch for the poor design of the offline analytics
                                var offEventSuppliers = OfflineAnalyticsManager.FindOfflineEventSuppliersByCamera(_tradingHelper, cameraName);
                                foreach (var s in offEventSuppliers)
                                {
                                    var posSo = s.IndexOf(soSuffix);
                                    if (posSo != -1)
                                    {
                                        // The supplier text after "EventSupplier." is turned into
                                        // a detector access point with ':' replaced by '.', e.g.
                                        // "...EventSupplier.T:5" gives
                                        // "hosts/<node>/T.5/EventSupplier".
                                        var detectorAP =
                                            $"hosts/{_nodeName}/{s.Substring(posSo + soSuffix.Length).Replace(':', '.')}/EventSupplier";

                                        foreach (var det2 in camera.Detectors)
                                        {
                                            if (det2.Name == detectorAP)
                                            {
                                                // the name of the detector is ok, but its event name may not be as we expected (multidetector)
                                                if (det2.Events.Any(ev => ev.Name == eventId))
                                                {
                                                    sources[s] = cameraName;
                                                    // Stops at the first detector of the camera that
                                                    // matches, for this supplier.
                                                    break;
                                                }
                                            }

                                            // not found, look up in subdetectors
                                            var subDet = det2.Detectors.ToList().Find(d2 => d2.Name == detectorAP);
                                            if (subDet != null)
                                            {
                                                // the name of the detector is ok, but its event name may not be as we expected (multidetector)
                                                if (subDet.Events.Any(ev => ev.Name == eventId))
                                                {
                                                    sources[s] = cameraName;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            return rv;
                        }
                        return false;
                    });
                }
            });
            offlineDetectors = sources;
            // origins and origs are the same list, so the supplier names added below extend the
            // detector names.
            origins = origs;

            foreach (var os in sources)
            {
                origins.Add(os.Key);
            }
        }

        /// <summary>
        /// Public teardown; dispose does the work and the finalizer call is suppressed.
        /// </summary>
        public void Dispose()
        {
            Log.Info("Disposing Host object. NodeName:{1}, ObjectId = {0},", GetHashCode(), Name);
            dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed parts are disposed only when disposing is true; archives, receivers, consumer
        /// factory and naming container are released in both cases. A second call does nothing once
        /// _disposed is set. Any exception is logged and swallowed, and _disposed then stays false.
        /// </summary>
        private void dispose(bool disposing)
        {
            try
            {

                if (!_disposed)
                {
                    if (disposing)
                    {
                        _eventReader?.Dispose();

                        lock (_realtimeRecognizerLock)
                        {
                            if (_realtimeRecognizer != null)
                            {
                                Log.Debug("face searcher disposing");
                                _realtimeRecognizer.Dispose();
                            }
                        }

                        Log.Debug("unsubscribing");
                        // Stops the heartbeat before the host is unhooked from events.
                        destroyHeartBeatTimer();
                        // Only the device handler is removed explicitly; the others go away with
                        // the handler map's owner.
                        Unsubscribe(NgpApplicationUnit.GetNgpType<DeviceUnit>(), deviceIpintStatusChanged);
                        if (_domain != null)
                        {
                            // Without this the root would keep calling into a disposed host on
                            // every lock and unlock.
                            _domain.Root.ConfigLocked -= rootConfigLocked;
                            _domain.Root.ConfigUnlocked -= rootConfigUnlocked;
                        }
                        _alertManager?.Dispose();
                        if (_globalEventSink != null)
                            IsDisconnected = true;

                        if (_multiplexerEventsReceiver != null)
                        {
                            _multiplexerEventsReceiver.Consumer.Receive -= GuiActionReceived;
                        }
                        if (_infraServerEventsReceiver != null)
                        {
                            _infraServerEventsReceiver.Consumer.Receive -= onEvent;
                            _infraServerEventsReceiver.Consumer.Receive -= OnCleanupEvent;
                        }

                        Log.Debug("web server is disposing");
                        if (_webServer != null)
                        {
                            _webServer.Dispose();
                        }

                        Log.Debug("rules persistence helper is disposing");
                        if (_rulesPersistenceHelper != null)
                        {
                            _rulesPersistenceHelper.Dispose();
                        }

                        Log.Debug("ip device service provider is disposing");
                        if (_ipDeviceServiceProvider != null)
                        {
                            // Uses the provider as the lock object, like every existence check and
                            // insertion.
                            lock (_ipDeviceServiceProvider)
                            {
                                _ipDeviceServiceProvider.UpdateRequest -= ipDeviceServiceProviderUpdateRequest;
                                _ipDeviceServiceProvider.Dispose();
                            }
                        }

                        Log.Debug("cameras container is disposing");
                        lock (_lockCameras)
                        {
                            if (_cameraContainer != null)
                            {
                                ((IDisposable)_cameraContainer).Dispose();
                            }
                        }

                        Log.Debug("videowall coordinators are disposing");
                        if (_remoteVideoWallCoordinators != null)
                        {
                            _remoteVideoWallCoordinators.Clear();
                        }
                        // Coordinators are disposed only if the lazy list was created, so disposal
                        // does not create them.
                        if ((_videowallCoordinators != null) && (_videowallCoordinators.IsAcquired))
                        {
                            foreach (IVidewallCoordinator item in _videowallCoordinators.Value)
                            {
                                ((VideowallCoordinator)item).Dispose();
                            }
                        }

                        Log.Debug("event sink is disposing");
                        if (_eventSink != null)
                        {
                            // The endpoint statistics are disposed under the event sink check.
                            _endpointsStatistics.Dispose();
                        }

                        Log.Debug("audio notifiers are disposing");
                        if (_audioNotifiers != null)
                        {
                            _audioNotifiers.Dispose();
                        }

                        Log.Debug("config helper is disposing");
                        if (_configHelper != null)
                        {
                            _configHelper.ConfigEvent -= OnConfigChanged;
                            _configHelper.Dispose();
                        }
                    }

                    Log.Debug("archives are disposing");
                    lock (_archivesLock)
                    {
                        if (_archives != null)
                        {
                            foreach (var archive in _archives)
                                 archive.Dispose();
                        }
                    }

                    Log.Debug("event receivers are disposing");
                    if (_multiplexerEventsReceiver != null)
                    {
                        _multiplexerEventsReceiver.Dispose();
                    }
                    if (_infraServerEventsReceiver != null)
                    {
                        _infraServerEventsReceiver.Dispose();
                    }

                    Log.Debug("active consumer factory is disposing");
                    if (_activeConsumerFactory != null)
                    {
                        _activeConsumerFactory.Dispose();
                    }
                    
                    Log.Debug("host root container is disposing");
                    if (_hostNamingServiceContainer != null)
                    {
                        // Only a host that opened its own naming container deinitializes it; a
                        // host sharing the root's connection leaves it open.
                        CorbaUtils.DeinitializeNamingServiceContainer(Endpoints);
                    }

                    _disposed = true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Host dispose failed!");
            }
        }

        /// <summary>
        /// Double-checked creation under _RPHSync; the helper works on the whole domain.
        /// </summary>
        internal RulesPersistenceHelper RulesPersistenceHelper
        {
            get
            {
                if (_rulesPersistenceHelper != null) return _rulesPersistenceHelper;

                lock (_RPHSync)
                {
                    if (_rulesPersistenceHelper == null)
                    {
                        _rulesPersistenceHelper = new RulesPersistenceHelper(_domain);
                    }
                }
                return _rulesPersistenceHelper;
            }
        }

        public ConfiguratorInterface.TradingHelper TradingHelper
        {
            get { return _tradingHelper; }
        }

        public string Name
        {
            get { return _nodeName; }
        }

        public string Endpoints { get; private set; }

        /// <summary>
        /// The first read builds one coordinator per remote coordinator found during init.
        /// </summary>
        public List<IVidewallCoordinator> VideowallCoordinators
        {
            get { return _videowallCoordinators.Value; }
        }

        public EPowerChanged PowerCurrentState
        {
            get { return _powerCurrentState; }
        }

        /// <summary>
        /// Launches the macro on the logic server with the user name as initiator; a failure is
        /// only logged.
        /// </summary>
        public void LaunchMacro(Guid macroId, string userName)
        {
            _logicServer.ExecuteMethod(
                            logicServer =>
                            {
                                RemoteInitiator initiator = new RemoteInitiator();
                                initiator.SetUserName(userName);
                                logicServer.LaunchMacro(new garvito.ru.Notification.Guid(macroId.ToByteArray()), initiator);
                            },
                            e =>
                            {
                                Log.Error("Can't launch macro: {0}, user: {1}", macroId, userName);
                            });
        }

        /// <summary>
        /// Returns the logic server's script names, or an empty list when the call fails.
        /// </summary>
        public IEnumerable<string> GetUserScripts()
        {
            List<string> scripts = new List<string>();
            _logicServer.ExecuteMethod(
                            logicServer =>
                            {
                                scripts.AddRange(logicServer.GetUserScripts());
                            },
                            e =>
                            {
                                Log.Error("Can't get available scripts");
                            });
            Log.Debug("{0} user scripts found", scripts.Count);
            return scripts;
        }

        /// <summary>
        /// True only when the remote call returned without error.
        /// </summary>
        public bool LaunchScript(string name, string args = "")
        {
            bool result = false;
            _logicServer.ExecuteMethod(
                            logicServer =>
                            {
                                logicServer.LaunchScript(name, args);
                                result = true;
                            },
                            e =>
                            {
                                Log.Error("Can't launch script: {0}", name);
                            });
            return result;
        }

        #region display name

        /// <summary>
        /// Paths starting with two backslashes are network paths: the folder is opened with the
        /// credentials and the file taken from it. Example: \\srv\share\a.avi gives folder
        /// \\srv\share and file a.avi. Other paths are opened directly without credentials.
        /// </summary>
        internal RemoteFile MakeRemoteFile(string path, string username, string password)
        {
            var isNetwork = path.StartsWith("\\\\");
            var folderPath = System.IO.Path.GetDirectoryName(path);
            var fileName = System.IO.Path.GetFileName(path);
            Log.Info("CreateRemoteFile IsNetwork<{0}> Path<{1}> FolderPath<{2}> FileName<{3}>",
                      isNetwork, path, folderPath, fileName);
            return isNetwork ? FileSystem.GetFolder(folderPath, username, password).GetFile(fileName) :
                               FileSystem.GetFile(path);
        }

        /// <summary>
        /// Null when the agent call fails; DisplayName then tries again on its next read.
        /// </summary>
        private string getFriendlyName()
        {
            string result = null;
            _hostAgent.ExecuteMethod(hostAgent =>
            {
                result = hostAgent.GetFriendlyName();
            },
                                     e =>
                                     {
                                         Log.Error(e, "Get display name occurs error");
                                     });
            return result;
        }

        /// <summary>
        /// The getter fetches the name when nothing is cached. The setter only sends a different
        /// name to the agent; the cache is updated later when the ObjName event reaches
        /// replaceFriendlyName.
        /// </summary>
        public string DisplayName
        {
            get
            {
                lock (_lockFriendlyName)
                {
                    if (_friendlyName == null)
                        _friendlyName = getFriendlyName();
                }
                return _friendlyName;
            }

            set
            {
                lock (_lockFriendlyName)
                {
                    if (value != _friendlyName)
                        _hostAgent.ExecuteMethod(hostAgent =>
                        {
                            hostAgent.SetFriendlyName(value);
                        },
                                                 e =>
                                                 {
                                                     Log.Error(e, "Set display name occurs error");
                                                 });
                }
            }
        }

        public event EventHandler DisplayNameChanged;

        #endregion

        /// <summary>
        /// Same as DisplayName, so reading it can contact the agent.
        /// </summary>
        public string DisplayId
        {
            get
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// Double-checked creation; the service control access point is
        /// "hosts/&lt;node&gt;/HttpServer.0/ServiceControl".
        /// </summary>
        public IWebServer WebServerEx
        {
            get
            {
                if (_webServer != null) return _webServer;

                lock (_lockWebServer)
                {
                    if (_webServer != null) return _webServer;

                    _webServer = new WebServer(this, string.Format("{0}/ServiceControl", CreateUid("HttpServer", "0")));
                }
                return _webServer;
            }
        }

        /// <summary>
        /// Wraps the acquire delegate and registers a status callback under targetName: STARTED
        /// sets IsStarted, SINKED clears it, other statuses are ignored. A name already registered
        /// only logs a warning, and the new object then gets no callback.
        /// </summary>
        private StartableRobust<T> createStartableRobust<T>(string targetName, Robust<T>.AcquireObjectDelegate acquireDelegate) where T : class
        {
            var targedObject = new StartableRobust<T>(acquireDelegate);

            Action<EStatus> act = (newStatus) =>
            {
                switch (newStatus)
                {
                    case EStatus.POE_STARTED:
                        targedObject.IsStarted = true;
                        break;

                    case EStatus.POE_SINKED:
                        targedObject.IsStarted = false;
                        break;
                }
            };
            if (!_startedRobustObjectActions.TryAdd(targetName, act))
            {
                Log.Warn("Try to registry start action for existing object");
            }
            return targedObject;
        }


        /// <summary>
        /// Marks every tracked remote object as stopped, then disposes the system subscription,
        /// both consumers and both sinks.
        /// </summary>
        private void processDisconnected()
        {
            foreach (var act in _startedRobustObjectActions)
            {
                act.Value(EStatus.POE_SINKED);
            }

            _systemEventSubscr.Dispose();
            _infraServerEventsReceiver.Consumer.Dispose();
            _multiplexerEventsReceiver.Consumer.Dispose();
            _eventSink.Dispose();
            _globalEventSink.Dispose();
        }

        /// <summary>
        /// Any change of value, including back to false, runs processDisconnected; setting the same
        /// value does nothing.
        /// </summary>
        public bool IsDisconnected
        {
            get { return _isDisconnected; }
            set
            {
                if (_isDisconnected == value) return;

                _isDisconnected = value;
                processDisconnected();
            }
        }

        public event LogicConfigChangedDelegate LogicConfigChanged;

        /// <summary>
        /// Passes the configuration content to subscribers synchronously.
        /// </summary>
        private void OnConfigChanged(LogicConfig cfg)
        {
            var handlers = LogicConfigChanged;
            if (handlers != null)
                handlers(cfg.Config);
        }

        #region Имя точки входа событий
        /// <summary>
        /// Reads and writes the logic service configuration through the config helper; the setter
        /// passes false as the second argument of SetConfig.
        /// </summary>
        public ILogicServiceConfig LogicServiceConfig
        {
            get
            {
                LogicConfig cfg;
                _configHelper.GetConfig(out cfg);
                return cfg.Config;
            }

            set
            {
                LogicConfig cfg = new LogicConfig(value);
                _configHelper.SetConfig(cfg, false);
            }
        }
        #endregion

        /// <summary>
        /// Creates the device on creation events when it is missing; createIpDevice checks again
        /// under the provider lock.
        /// </summary>
        private void deviceIpintStatusChanged(SItemStatus itemStatus)
        {
            bool exists;
            lock (_ipDeviceServiceProvider)
            {
                exists = _ipDeviceServiceProvider.Exists(itemStatus.ItemName);
            }
            if (itemStatus.Status == EStatus.POE_CREATED)
            {
                // This check speeds up initialization at reading of the first config
                if (!exists)
                {
                    createIpDevice(itemStatus.ItemName);
                }
            }
        }

        /// <summary>
        /// Same as deviceIpintStatusChanged but creates the device with the ACFA flag set.
        /// </summary>
        private void deviceAcfaStatusChanged(SItemStatus itemStatus)
        {
            bool exists;
            lock (_ipDeviceServiceProvider)
            {
                exists = _ipDeviceServiceProvider.Exists(itemStatus.ItemName);
            }

            if (itemStatus.Status == EStatus.POE_CREATED)
            {
                // This check speeds up initialization at reading of the first config
                if (!exists)
                {
                    createIpDevice(itemStatus.ItemName, true);
                }
            }
        }

        internal event EventHandler IpDevicesBuilded;

        internal bool IpDevicesInvestigated
        {
            get { return _ipDeviceReinvestigationDone; }
        }
        /// <summary>
        /// Lists all known devices as unconfirmed, then goes through the VideoSource offers under
        /// the device unit type and the other device offer kinds; each offer confirms an existing
        /// device or creates a new one.
        /// </summary>
        private void investigateIpDevicesUnsafe()
        {
            var offers = _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("VideoSource"),
                                                        NgpApplicationUnit.GetNgpType<DeviceUnit>());

            Dictionary<string, object> unconfirmedDevices;
            lock (_ipDeviceServiceProvider)
            {
                unconfirmedDevices = new Dictionary<string, object>(_ipDeviceServiceProvider.Count);
                foreach (var ipDevice in _ipDeviceServiceProvider)
                {
                    unconfirmedDevices.Add(ipDevice.Name, null);
                }
            }

            foreach (var offer in offers)
            {
                investigateOffer(unconfirmedDevices, offer);
            }
            investigateIpDevicesWithoutVideoSource(unconfirmedDevices);
        }

        /// <summary>
        /// Gate for device discovery. A caller that finds the flag set clears it and runs the
        /// investigation; other callers wait on the monitor until the first run has finished and
        /// then return at once. Example: T1 clears the flag and runs; T2 finds it clear before
        /// completion and waits; T1 sets done and pulses, and T2 returns. IpDevicesBuilded is
        /// raised after every run, even a failed one, outside the lock.
        /// </summary>
        private void investigateIpDevices()
        {
            bool needProcess;
            lock (_invesigateLock)
            {
                needProcess = _needIpDeviceReinvestigation;
                _needIpDeviceReinvestigation = false;

                while (!needProcess && !_ipDeviceReinvestigationDone)
                {
                    // Monitor.Wait releases _invesigateLock while waiting, so the running
                    // investigation can take it to signal completion.
                    Monitor.Wait(_invesigateLock);
                }
            }

            if (needProcess)
            {
                try
                {
                    investigateIpDevicesUnsafe();
                }
                catch (Exception e)
                {
                    Log.Error(e, "investigateIpDevices Failed!");
                }
                finally
                {
                    lock (_invesigateLock)
                    {
                        _ipDeviceReinvestigationDone = true;
                        Monitor.PulseAll(_invesigateLock);
                    }

                    var handlers = IpDevicesBuilded;
                    if (handlers != null)
                    {
                        handlers(this, new EventArgs());
                    }
                }
            }

        }

        /// <summary>
        /// Confirms or creates devices from offers that carry no video source: relays, rays, IO
        /// devices, text sources whose access point equals their origin, audio sources of device
        /// units, and device nodes. Device nodes whose access point contains "ACFA" are created
        /// with the ACFA flag. An exception stops the remaining groups and is logged.
        /// </summary>
        private void investigateIpDevicesWithoutVideoSource(Dictionary<string, object> unconfirmedDevices)
        {
            try
            {
                var rsoffers =
                    _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("RelayStateControl"),
                                                                     "relay");
                foreach (var offer in rsoffers)
                {
                    investigateOffer(unconfirmedDevices, offer);
                }

                var reoffers =
                    _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("RayEventSupplier"),
                                                                     "ray");
                foreach (var offer in reoffers)
                {
                    investigateOffer(unconfirmedDevices, offer);
                }

                var idoffers =
                    _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("IoDeviceOffer"),
                                                                     "ioDevice");
                foreach (var offer in idoffers)
                {
                    investigateOffer(unconfirmedDevices, offer);
                }

                var taoffers =
                    _tradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("TextSource"),
                                                                     offer =>
                                                                     {
                                                                         var point = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.ACCESS_POINT, false).ToString();
                                                                         var origin = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.ORIGIN, false).ToString();
                                                                         return point == origin;
                                                                     }
                                                                     );

                foreach (var offer in taoffers)
                {
                    investigateOffer(unconfirmedDevices, offer);
                }

                var auoffers =
                    _tradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("AudioSource"),
                                                                     offer =>
                                                                     {
                                                                         var point = Trading.GetPropertyValue(offer, OffersPropertyNames.PropertyName.ACCESS_POINT, false).ToString();
                                                                         return point.Contains(NgpApplicationUnit.GetNgpType<DeviceUnit>()) && point.Contains("audio");
                                                                     }
                                                                     );

                foreach (var offer in auoffers)
                {
                    investigateOffer(unconfirmedDevices, offer);
                }

                var dnoffers =
                    _tradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("DeviceNode"), "");

                foreach (var offer in dnoffers)
                {
                    investigateOffer(unconfirmedDevices, offer, offer.GetAccessPoint().Contains("ACFA"));
                }

            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// The device name is derived from the offer's access_point; an existing device is taken
        /// off the unconfirmed list, a missing one is created, and a creation failure is logged
        /// without stopping the caller.
        /// </summary>
        private void investigateOffer(Dictionary<string, object> unconfirmedDevices, Offer offer, bool isACFA = false)
        {
            var apAPointName = Utils.GenerateApplicationName(Trading.GetPropertyValue(offer, "access_point", false) as string);

            bool exists;
            lock (_ipDeviceServiceProvider)
            {
                exists = _ipDeviceServiceProvider.Exists(apAPointName);
            }
            if (exists)
            {
                lock (unconfirmedDevices)
                {
                    unconfirmedDevices.Remove(apAPointName);
                }
            }
            else
            {
                try
                {
                    createIpDevice(apAPointName, isACFA);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Can't create ip device <{0}>", apAPointName);
                }
            }
        }

        /// <summary>
        /// Under the provider lock: returns an existing device, otherwise creates one only when its
        /// configuration can be loaded, builds its cameras and text sources, and adds it. Returns
        /// null when the configuration is not available. buildCameras takes _lockCameras inside
        /// this lock, so the order is provider first, then cameras.
        /// </summary>
        private IIpDevice createIpDevice(string accessPoint, bool isACFA = false)
        {
            IpDevice result = null;

            // This check speeds up initialization at reading of the first config
            lock (_ipDeviceServiceProvider)
            {
                result = _ipDeviceServiceProvider.Lookup(accessPoint) as IpDevice;
                if (result != null)
                {
                    return result;
                }

                //проверять что конфигурации этого объекта загружена
                if (isValidConfiguration(accessPoint))
                {
                    result = new IpDevice(this, accessPoint, isACFA);
                    buildCameras(result);
                    _ipDeviceServiceProvider.Add(result);
                }
                else
                {
                    Log.Warn("Can't create camera <{0}>, because configuration can't be loaded.", accessPoint);
                }
            }
            return result;
        }

        /// <summary>
        /// Requests configuration parts with mask 1|2|4|8, i.e. 15, and treats the object as valid
        /// when bit 1 of the returned mask is set; e.g. 14 fails and 15 passes. A failed call is
        /// logged and counts as invalid.
        /// </summary>
        private bool isValidConfiguration(string accessPoint)
        {
            bool result = false;
            AdminHelper.ConfigRepository.ExecuteMethod(configRepo =>
            {
                var packet = configRepo.GetConfigPart(ObjectName.Parse(accessPoint).ToCosName(), 1 | 2 | 4 | 8);
                result = (packet.Mask & 1) > 0;
            },
                                                       e =>
                                                       {
                                                           Log.Error(e, "Configuration for <{0}> can't be loaded", accessPoint);
                                                       });
            return result;
        }

        /// <summary>
        /// Empty string when the repository call fails.
        /// </summary>
        public string GetSuggestedObjectId(string ngpTypeName)
        {
            string result = string.Empty;
            _adminHelper.ConfigRepository.ExecuteMethod(configRepo =>
            {
                result = configRepo.SuggestObjectId(ngpTypeName);
            },
                                                        e =>
                                                        {
                                                            Log.Error(e, "Can't get suggested object id");
                                                        });
            return result;
        }

        /// <summary>
        /// Combines the node, type and the repository's suggested id.
        /// </summary>
        public string CreateUid(string ngpTypeName)
        {
            return CreateUid(ngpTypeName, GetSuggestedObjectId(ngpTypeName));
        }

        /// <summary>
        /// Builds "hosts/&lt;node&gt;/&lt;type&gt;.&lt;id&gt;", e.g. type HttpServer and id 0 on
        /// node N give "hosts/N/HttpServer.0".
        /// </summary>
        public string CreateUid(string ngpTypeName, string id)
        {
            return string.Format("hosts/{0}/{1}.{2}", _adminHelper.Node, ngpTypeName, id);
        }

        /// <summary>
        /// Reads the application configuration on every call; with no usable setting the channel id
        /// is "1", giving "hosts/&lt;Name&gt;/EventChannel.1/EventConsumer".
        /// </summary>
        public string MainEventChannelAccessPoint
        {
            get
            {
                var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                var appSetting = config.AppSettings.Settings[NVR_MAIN_CHANNEL_ID_KEY];
                var channelId = appSetting != null && !string.IsNullOrEmpty(appSetting.Value)
                                   ? appSetting.Value
                                   : NVR_MAIN_CHANNEL_ID_DEFAULT_VALUE;

                return string.Format("hosts/{0}/EventChannel.{1}/EventConsumer", Name, channelId);
            }
        }

        #region Communelator functions

        /// <summary>
        /// The link is made on the camera's device; a camera without a device throws
        /// InvalidOperationException.
        /// </summary>
        public void AddLink(ICamera camera, INamedComponent component)
        {
            GuardBl.ArgumentNotNull(camera, "camera");
            GuardBl.ArgumentNotNull(component, "component");

            Log.Debug("Host.AddLink({0},{1})", camera.Name, component.Name);

            if (camera.IpDevice == null)
            {
                throw new InvalidOperationException();
            }
            ((IpDevice)camera.IpDevice).AddLink(camera, component);
        }
        /// <summary>
        /// Links a component to the device itself.
        /// </summary>
        public void AddLink(IIpDevice device, INamedComponent component)
        {
            GuardBl.ArgumentNotNull(device, "device");
            GuardBl.ArgumentNotNull(component, "component");

            Log.Debug("Host.AddLink({0},{1})", device.Name, component.Name);

            ((IpDevice)device).AddLink(device, component);
        }

        /// <summary>
        /// The link is removed on the camera's device; a camera without a device throws
        /// InvalidOperationException.
        /// </summary>
        public void DeleteLink(ICamera camera, INamedComponent component)
        {
            GuardBl.ArgumentNotNull(camera, "camera");
            GuardBl.ArgumentNotNull(component, "component");

            Log.Debug("Host.DeleteLink({0},{1})", camera.Name, component.Name);

            if (camera.IpDevice == null)
            {
                throw new InvalidOperationException();
            }
            ((IpDevice)camera.IpDevice).DeleteLink(camera, component);
        }

        public void DeleteLink(IIpDevice device, INamedComponent component)
        {
            GuardBl.ArgumentNotNull(device, "device");
            GuardBl.ArgumentNotNull(component, "component");

            Log.Debug("Host.DeleteLink({0},{1})", device.Name, component.Name);

            ((IpDevice)device).DeleteLink(device, component);
        }

        /// <summary>
        /// Adds the camera to the group in the device configuration, saves it and announces the
        /// inclusion.
        /// </summary>
        public void AddMembership(ICamera camera, Guid group)
        {
            var ipDevice = camera.IpDevice as IpDevice;
            ipDevice.Unit.Value.AddMembership(group, camera.Name);

            ipDevice.Unit.Value.SaveMetaOffersConfig();
            SendGroupChangedEvent(camera.Name, group, true);
        }
        /// <summary>
        /// Same as for a camera, with the device's own name as member.
        /// </summary>
        public void AddMembership(IIpDevice device, Guid group)
        {
            var ipDevice = device as IpDevice;
            ipDevice.Unit.Value.AddMembership(group, ipDevice.Name);

            ipDevice.Unit.Value.SaveMetaOffersConfig();
            SendGroupChangedEvent(ipDevice.Name, group, true);
        }

        /// <summary>
        /// Saves and announces only when the camera was actually a member.
        /// </summary>
        public void RemoveMembership(ICamera camera, Guid group)
        {
            var ipDevice = camera.IpDevice as IpDevice;
            if (ipDevice.Unit.Value.RemoveMembership(group, camera.Name))
            {
                ipDevice.Unit.Value.SaveMetaOffersConfig();
                SendGroupChangedEvent(camera.Name, group, false);
            }
        }

        /// <summary>
        /// Saves and announces only when the device was actually a member.
        /// </summary>
        public void RemoveMembership(IIpDevice device, Guid group)
        {
            var ipDevice = device as IpDevice;
            if (ipDevice.Unit.Value.RemoveMembership(group, ipDevice.Name))
            {
                ipDevice.Unit.Value.SaveMetaOffersConfig();
                SendGroupChangedEvent(ipDevice.Name, group, false);
            }
        }

        /// <summary>
        /// Removes the camera from all groups; when any were removed, the configuration is saved
        /// once and an exclusion event is sent per group.
        /// </summary>
        public void RemoveAllMemberships(ICamera camera)
        {
            var ipDevice = camera.IpDevice as IpDevice;
            var groups = ipDevice.Unit.Value.RemoveAllMemberships(camera.Name);
            if (groups.Count > 0)
            {
                ipDevice.Unit.Value.SaveMetaOffersConfig();
                foreach (var g in groups)
                {
                    SendGroupChangedEvent(camera.Name, new Guid(g), false);
                }
            }
        }

        /// <summary>
        /// Same as for a camera, with the device's own name.
        /// </summary>
        public void RemoveAllMemberships(IIpDevice device)
        {
            var ipDevice = device as IpDevice;
            var groups = ipDevice.Unit.Value.RemoveAllMemberships(ipDevice.Name);
            if (groups.Count > 0)
            {
                ipDevice.Unit.Value.SaveMetaOffersConfig();
                foreach (var g in groups)
                {
                    SendGroupChangedEvent(ipDevice.Name, new Guid(g), false);
                }
            }
        }

        /// <summary>
        /// Sends a domain-scoped group membership event through the global sink, with the object
        /// name as its only target.
        /// </summary>
        public void SendGroupChangedEvent(string obj, Guid group, bool included)
        {
            SGroupMemberEvent ev;
            ev.GroupId = new garvito.ru.Notification.Guid(group.ToByteArray());
            ev.ObjectId = obj;
            ev.State = included ? EGroupMemberState.GMS_INCLUDED : EGroupMemberState.GMS_EXCLUDED;

            _globalEventSink.SendEvents(
                new[] {new _Event(EEventScope.ES_DOMAIN, "SGroupMemberEvent", new[] {ev.ObjectId}, ev, false)});
        }

        #endregion

        /// <summary>
        /// Creates one camera per video channel whose original access point is not yet known, and
        /// adds text event sources not yet present; each check and insertion holds _lockCameras.
        /// </summary>
        private void buildCameras(IpDevice ipDevice)
        {
            foreach (var grabber in ipDevice.Equipment.VideoChannels.Select(grabber => grabber as GrabberChannel).ToArray())
            {
                lock (_lockCameras)
                {
                    if (!_cameraContainer.Exists(grabber.OriginalAccessPoint))
                    {
                        var camera = new Camera(ipDevice, this, grabber.OriginalAccessPoint, grabber.FriendlyName);
                        _cameraContainer.Add(camera);
                    }
                }
            }

            foreach (var source in ipDevice.Equipment.TextEventSources)
            {
                lock (_lockCameras)
                {
                    if (!_textEventSourceContainer.Exists(source.Name))
                    {
                        _textEventSourceContainer.Add(source);
                    }
                }
            }
        }
    }
}
