/*
 * Runs the server-side logic service. It keeps one Zone per camera of the host, passes events from
 * a notification source to those zones, and stores detector, state, device, PTZ and file error
 * events in an event database. The constructor checks the configuration and builds the sink,
 * consumer, shared config, database wrapper, cleaner and scheduler. It then fills the zone map and
 * starts the consumer last. Camera collection changes rebuild the map, and a start status for the
 * named service makes every zone reload its rules. One lock serializes event handling, map
 * rebuilds and the remote queries, while TimeoutSwitcher runs a delegate once or periodically from
 * a timer without overlapping runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using Ch.Elca.Iiop;
using garvito.ngp.Common;
using garvito.ngp.Application;
using MMSS = garvito.ru.MMSS;
using NVRBL = garvito.ru.NVRBL;
using ORM = garvito.ru.ORM;
using Notification = garvito.ru.Notification;
using Equipment = garvito.ru.Equipment;
using InfraServer = garvito.ru.InfraServer;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    class TimeoutSwitcher : IDisposable
    {
        /// <summary>
        /// S_ONCE and S_UNLIMITED allow a run to start; S_EXECUTION blocks overlapping runs; S_NONE
        /// (after a one-shot run) and S_DISPOSED make every later Execute return at once.
        /// </summary>
        private enum EState {S_NONE, S_ONCE, S_UNLIMITED, S_EXECUTION, S_DISPOSED};
        private EState _state;
        public delegate void ExecuteMethodDelegate();
        private readonly ExecuteMethodDelegate _execDelegate;
        private Timer _timer;
        /// <summary>
        /// When true, Dispose first runs the delegate if the switcher is still armed, so a one-shot
        /// action still happens once even if it is cancelled before its delay expires.
        /// </summary>
        private bool _completeAlways;
        private object _lockThis = new object();

        public TimeoutSwitcher(TimeSpan delay, bool completeAlways, ExecuteMethodDelegate execDelegate)
        {
            _completeAlways = completeAlways;
            _execDelegate = execDelegate;
            // This Timer constructor leaves the timer unarmed; it only fires after ChangeTimer
            // sets a due time.
            _timer = new Timer(this.OnTimeout);
            _state = EState.S_ONCE;
            // A period of -1 ms disables repetition, so the callback fires at most once, after
            // delay.
            ChangeTimer(delay, TimeSpan.FromMilliseconds(-1));
        }
        public TimeoutSwitcher(TimeSpan delay, TimeSpan period, ExecuteMethodDelegate execDelegate)
        {
            _completeAlways = false;
            _execDelegate = execDelegate;
            _timer = new Timer(this.OnTimeout);
            _state = EState.S_UNLIMITED;
            // The first run comes after delay and then one every period until Dispose stops the
            // timer.
            ChangeTimer(delay, period);
        }

        private void ChangeTimer(TimeSpan delay, TimeSpan period)
        {
            try
            {
                // A NotSupportedException here is swallowed and the timer stays unarmed; the
                // delegate then runs only if Dispose triggers it through completeAlways.
                _timer.Change(delay, period);
            }
            catch (NotSupportedException)
            {
                // Вот чямнул...
            }
        }

        private void Execute()
        {
            EState backupState = EState.S_NONE;
            lock (this._lockThis)
            {
                if ((EState.S_ONCE != _state) && (EState.S_UNLIMITED != _state))
                    return;
                // One-shot mode falls back to S_NONE after its run so it cannot fire again, while
                // periodic mode restores S_UNLIMITED. Example: a one-shot switcher that already
                // fired does nothing more when disposed with completeAlways.
                backupState = (EState.S_ONCE == _state) ? EState.S_NONE : _state;
                _state = EState.S_EXECUTION;
            }
            try
            {
                // The delegate runs outside the lock, so Dispose and other timer ticks are not
                // blocked by it; any exception it throws is discarded.
                _execDelegate();
            }
            catch
            {
                // Ничего страшного
            }
            lock (_lockThis)
            {
                // If Dispose ran during the call, the state is S_DISPOSED and must not be turned
                // back into a runnable state.
                if (EState.S_EXECUTION == _state)
                    _state = backupState;
            }
        }

        private void OnTimeout(object state)
        {
            Execute();
        }

        #region IDisposable

        public void Dispose()
        {
            // This runs before the timer is stopped. Execute returns immediately if a run is in
            // progress or the one-shot run has already happened.
            if (_completeAlways) Execute();
            lock (_lockThis)
            {
                // Stopping the timer and marking S_DISPOSED together under the lock means any tick
                // that starts afterwards finds a non-runnable state.
                _timer.Change(-1, -1);
                _state = EState.S_DISPOSED;
            }
            this._timer.Dispose();
        }

        #endregion
    }


    public class NvrLogicService : BaseCorbaService, NVRBL.LogicServer
    {
        /// <summary>
        /// Child of the configuration container that holds every Zone created here; zones are added
        /// and removed in step with _zoneMap.
        /// </summary>
        private Application.IContainerTrans _zoneContainer;

        /// <summary>
        /// Keyed by camera name, guarded by _lock, and replaced as a whole by RefreshZoneMap.
        /// </summary>
        private Dictionary<string, Zone> _zoneMap = new Dictionary<string, Zone>();

        private readonly string _objectId;

        private readonly NvrLogicConfiguration _configuration;
        internal NvrLogicConfiguration Configuration { get { return _configuration; } }

        private ConfiguratorInterface.IAdminClientHelper _adminHelper;

        private CommonNotification.SinkConnection _sinkConnection;

        private CommonNotification.ActiveConsumer _eventConsumer;

        private EventDispatchHelper _eventDispatchHelper;

        /// <summary>
        /// Latest shared configuration; SharedConfigChanged swaps it under _lock, and OperationMode
        /// reads it under the same lock.
        /// </summary>
        private SharedConfig _sharedConfig;

        private readonly SharedConfigHelper _sharedConfigHelper;

        private EventsCleaner _eventsCleaner;

        /// <summary>
        /// Serializes event delivery, zone map rebuilds, rule updates, configuration swaps, Dispose
        /// and the remote query methods.
        /// </summary>
        private object _lock = new object();

        private readonly Host _host;

        /// <summary>
        /// Wraps a delegate that looks the event database up by the configured name in the root
        /// container; every event insert goes through it.
        /// </summary>
        private Robust<ORM.AsipDatabase> _robustOrm;

        private TimezonesScheduler _tzScheduler;

        public NvrLogicService(Host host, string objectId,
            NvrLogicConfiguration configuration)
        {
            /// Initialize ///////////////////////////////////////////////////////////////
            _host = host;
            _adminHelper = host.AdminHelper;
            _objectId = objectId;
            _configuration = configuration;
            // Zones created by RefreshZoneMap are registered in this container.
            _zoneContainer = _adminHelper.ConfigContainer.CreateContainer();

            /// Check configuration //////////////////////////////////////////////////////
            if (configuration.EventSink == null || configuration.EventSink == "")
                throw new System.Exception("Cannot start NvrLogic without an event sink");
            if (configuration.EventSource == null || configuration.EventSource == "")
                throw new System.Exception("Cannot start NvrLogic without an event source");
            if (configuration.EventDatabase == null || configuration.EventDatabase == "")
                throw new System.Exception("Cannot start NvrLogic without an event database");

            /// Create consumer and sink /////////////////////////////////////////////////
            _eventDispatchHelper = new EventDispatchHelper(_adminHelper.RootContainer);
            // The sink for the configured channel comes from the dispatch helper, which keeps one
            // connection per channel and disposes it together with the helper.
            _sinkConnection = _eventDispatchHelper.GetSinkConnection(configuration.EventSink);
            _eventConsumer = new CommonNotification.ActiveConsumer();
            // The handler is attached before Run is called at the end of the constructor, so no
            // batch arrives without a handler.
            _eventConsumer.Receive += new CommonNotification.ReceiveDelegate(OnEventsReceive);

            /// Subscribe to _host cameras collection change /////////////////////////////
            _cameraCollectionChangedDelegate = new CollectionChangeEventHandler(Cameras_CollectionChanged);
            // Any change to the host's camera list triggers a full zone map rebuild.
            _host.Cameras.CollectionChanged += _cameraCollectionChangedDelegate;
            // When the named service reports S_Started, every zone reloads its rules; other
            // statuses are ignored.
            _host.SubscribeServiceByName("NvrLogic.0", delegate(InfraServer.SItemStatus status)
            {
                if (status.Status == InfraServer.EStatus.S_Started)
                    UpdateRules();
            });
            /// Create SharedConfig and subscribe to changes /////////////////////////////
            _sharedConfigHelper = new SharedConfigHelper(new CommonNotification.ActiveConsumerFactory(_adminHelper.ConfigContainer), _adminHelper);
            // The initial config is read now; later versions arrive through ConfigEvent.
            _sharedConfigHelper.GetConfig(out _sharedConfig);
            _sharedConfigHelper.ConfigEvent += new ConfigHelper<SharedConfig>.ConfigEventDelegate(SharedConfigChanged);
            // The lookup casts with as, so an object of another type yields null instead of an
            // exception.
            _robustOrm = new Robust<ORM.AsipDatabase>(delegate()
            {
                return _adminHelper.RootContainer.FindExternalObject(_configuration.EventDatabase) as ORM.AsipDatabase;
            });
            // The cleaner receives the value of _robustOrm.Ref read at this point, not the Robust
            // wrapper itself.
            _eventsCleaner = new EventsCleaner(_robustOrm.Ref, _adminHelper, _host.Name, _sharedConfigHelper);

            // Zones need _sharedConfigHelper, so the map is filled only after it exists, and the
            // consumer starts last so incoming events find a populated map.
            _tzScheduler = new TimezonesScheduler(_host);

            /// Initialize Zones /////////////////////////////////////////////////////////
            RefreshZoneMap();

            /// Start receiving events ///////////////////////////////////////////////////
            _eventConsumer.Run(_adminHelper.ConfigContainer, configuration.EventSource);
        }

        public Robust<ORM.AsipDatabase> RobustOrm { get { return _robustOrm; } }

        public CommonNotification.SinkConnection EventSink { get { return _sinkConnection; } }
        public ORM.AsipDatabase ORM { get { return _robustOrm.Ref; } }
        internal EventDispatchHelper EventDispatchHelper { get { return _eventDispatchHelper; } }

        private void SharedConfigChanged(SharedConfig config)
        {
            lock (_lock)
            {
                _sharedConfig = config;
            }
        }

        public ConfiguratorInterface.IAdminClientHelper AdminHelper
        {
            get { return _adminHelper; }
        }

        private CollectionChangeEventHandler _cameraCollectionChangedDelegate;

        /// <summary>
        /// Every kind of collection change, whether add, remove or refresh, leads to the same full
        /// rebuild.
        /// </summary>
        private void Cameras_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            RefreshZoneMap();
        }

        private void UpdateRules()
        {
            lock (_lock)
            {
                // The lock keeps the zone set from changing while the zones reload their rules.
                foreach (Zone zone in _zoneMap.Values)
                    zone.UpdateRules();
            }
        }

        /// <summary>
        /// Reuses the Zone of every camera still present, creates zones for new cameras and
        /// disposes zones whose camera is gone. Example: with old map {A, B} and cameras {B, C}, B
        /// is carried over unchanged, C is created and added to _zoneContainer, and A is removed
        /// from the container and disposed.
        /// </summary>
        private void RefreshZoneMap()
        {
            lock (_lock)
            {
                Utils.Log("Refreshing zone map...");
                Dictionary<string, Zone> oldZoneMap = _zoneMap;
                _zoneMap = new Dictionary<string, Zone>();
                // Camera names must be distinct, because Dictionary.Add throws on a repeated key
                // and would abort the rebuild partway through.
                foreach (Camera camera in _host.Cameras)
                {
                    Zone zone;
                    if (oldZoneMap.TryGetValue(camera.Name, out zone))
                    {
                        _zoneMap.Add(camera.Name, zone);
                        // Removing each matched name leaves in oldZoneMap only the zones whose
                        // camera has disappeared.
                        oldZoneMap.Remove(camera.Name);
                        Utils.Log("Found active zone for camera " + camera.Name);
                    }
                    else
                    {
                        zone = new Zone(this, camera.Name, camera, _sharedConfigHelper);
                        _zoneContainer.Add(zone);
                        _zoneMap.Add(camera.Name, zone);
                        Utils.Log("Added zone for camera " + camera.Name);
                    }
                }
                foreach (string name in oldZoneMap.Keys)
                {
                    Zone zone = oldZoneMap[name];
                    _zoneContainer.Remove(zone);
                    zone.Dispose();
                    Utils.Log("Removed zone for camera " + name);
                }
                Utils.Log("Zone map refresh completed; now it contains {0} zones.", _zoneMap.Count);
            }
        }

        /// <summary>
        /// Every zone receives every timezone event. The map is read without taking _lock here; the
        /// only caller, OnEventsReceive, already holds it.
        /// </summary>
        private void onEventTimezone(NVRBL.TimezonesEvent ev)
        {
            foreach (Zone zone in _zoneMap.Values)
            {
                zone.HandleEvent(ev);
            }
        }

        private void onEventDetector(MMSS.DetectorEvent de)
        {
            string eventOriginName;
            try
            {
                // Events whose origin id cannot be parsed are dropped without logging.
                eventOriginName = ObjectName.Parse(de.OriginId).ToString();
            }
            catch
            {
                return;
            }
            Zone zone = null;
            // Audio detector types reach a camera through its microphones, and manipulator events
            // reach one through its rays. All other types are matched directly against zone names.
            switch (EventTypes.Transform(de.Type))
            {
                case DetectorType.SG_VOICE:
                case DetectorType.SG_MIN_VOLUME:
                case DetectorType.SG_MAX_VOLUME:
                    zone = LookupForAudio(eventOriginName);
                    break;
                case DetectorType.SG_MANIPULATOR:
                    zone = LookupForRay(eventOriginName);
                    break;
                default:
                    zone = LookupForCommon(eventOriginName);
                    break;
            }
            // When no zone matches, the event is not dispatched anywhere.
            if (zone != null)
                zone.HandleEvent(de);
        }

        private void OnEventsReceive(object sender, Notification._Event[] events)
        {
            // The whole batch is handled under _lock, so zone dispatch never overlaps a zone map
            // rebuild. Detector events are stored and then dispatched, while timezone events are
            // only dispatched. State, IP device state, PTZ and file error events are only stored,
            // and any other body type is ignored.
            lock (_lock)
            {
                foreach (Notification._Event e in events)
                {
                    object ev = e.Body;
                    if (ev is MMSS.DetectorEvent)
                    {
                        MMSS.DetectorEvent detectorEvent = (MMSS.DetectorEvent)ev;
                        // Storage errors handed to the second delegate are only logged with their
                        // message.
                        _robustOrm.ExecuteMethod(delegate(ORM.AsipDatabase orm)
                            {
                                orm.InsertDetectorEvent(detectorEvent);
                            },
                            delegate(Exception e)
                            {
                                Utils.Log("Could not save DetectorEvent, an error occured: {0}", e.Message);
                            });
                        onEventDetector(detectorEvent);
                    }
                    else if (ev is NVRBL.TimezonesEvent)
                    {
                        NVRBL.TimezonesEvent tzEvent = (NVRBL.TimezonesEvent)ev;
                        onEventTimezone(tzEvent);
                    }
                    else if (ev is Notification.StateEvent)
                    {
                        Notification.StateEvent stateEvent = (Notification.StateEvent)ev;
                        _robustOrm.ExecuteMethod(delegate(ORM.AsipDatabase orm)
                            {
                                orm.InsertStateEvent(stateEvent);
                            },
                            delegate(Exception e)
                            {
                                Utils.Log("Could not save state event, an error occured: {0}", e.Message);
                            });
                    }
                    else if (ev is Equipment.IpDeviceStateEvent)
                    {
                        Equipment.IpDeviceStateEvent ipEvent = (Equipment.IpDeviceStateEvent)ev;
                        _robustOrm.ExecuteMethod(delegate(ORM.AsipDatabase orm)
                            {
                                orm.InsertIpDeviceStateEvent(ipEvent);
                            },
                            delegate(Exception e)
                            {
                                Utils.Log("Could not save IpDeviceStateEvent, an error occured: {0}", e.Message);
                            });
                    }
                    else if (ev is Equipment.PtzEvent)
                    {
                        Equipment.PtzEvent ptzEvent = (Equipment.PtzEvent)ev;
                        _robustOrm.ExecuteMethod(delegate(ORM.AsipDatabase orm)
                            {
                                orm.InsertPtzEvent(ptzEvent);
                            },
                            delegate(Exception e)
                            {
                                Utils.Log("Could not save PtzEvent, an error occured: {0}", e.Message);
                            });
                    }
                    else if (ev is MMSS.FileError)
                    {
                        MMSS.FileError fileError = (MMSS.FileError)ev;
                        _robustOrm.ExecuteMethod(delegate(ORM.AsipDatabase orm)
                            {
                                orm.InsertVolumeError(fileError);
                            },
                            delegate(Exception e)
                            {
                                Utils.Log("Could not save FileError event, an error occured: {0}", e.Message);
                            });
                    }
                }    
            }
        }

        /// <summary>
        /// Finds the first camera that has a microphone whose name contains the origin name and
        /// returns that camera's zone. It returns null when no microphone matches, so the event is
        /// dropped.
        /// </summary>
        private Zone LookupForAudio(string name)
        {
            foreach (ICamera camera in _host.Cameras)
                foreach (IMicrophone microphone in camera.Equipment.Microphones)
                    if (microphone.Name.Contains(name))
                        return LookupForCommon(camera.Name);
            return null;
        }

        /// <summary>
        /// Works like LookupForAudio but through rays. When no ray matches, it falls back to an
        /// arbitrary zone instead of null.
        /// </summary>
        private Zone LookupForRay(string name)
        {
            foreach (ICamera camera in _host.Cameras)
                foreach (IRay ray in camera.Equipment.Rays)
                    if (ray.Name.Contains(name))
                        return LookupForCommon(camera.Name);
            return LookupForAny();
        }

        /// <summary>
        /// Picks the shortest zone key that contains name as a substring. Example: for name "cam1"
        /// with keys "cam1" and "cam10", both match and "cam1" wins because 4 &lt; 5 characters;
        /// with no match the result is null.
        /// </summary>
        private Zone LookupForCommon(string name)
        {
            string best = null;
            foreach (string camname in _zoneMap.Keys)
            {
                if (camname.Contains(name) && (best == null || camname.Length < best.Length))
                    best = camname;
            }
            return best == null ? null : _zoneMap[best];
        }

        /// <summary>
        /// Returns whichever zone the dictionary enumerates first, which is not a defined order, or
        /// null for an empty map.
        /// </summary>
        private Zone LookupForAny()
        {
            foreach (string camname in _zoneMap.Keys)
            {
                return (_zoneMap[camname]);
            }
            return null;
        }

        #region IDisposable

        public override void Dispose()
        {
            // Detaching the camera handler first means camera changes cannot start a new rebuild
            // during teardown.
            _host.Cameras.CollectionChanged -= _cameraCollectionChangedDelegate;
            lock (_lock)
            {
                _tzScheduler.Dispose();
                _eventsCleaner.Dispose();
                if (_eventDispatchHelper != null)
                {
                    _eventDispatchHelper.Dispose();
                    _eventDispatchHelper = null;
                }
                if (_eventConsumer != null)
                {
                    // Removing a freshly created delegate works because delegate equality compares
                    // the target and the method.
                    _eventConsumer.Receive -= new CommonNotification.ReceiveDelegate(OnEventsReceive);
                    _eventConsumer.Dispose();
                    _eventConsumer = null;
                }
                if (_zoneContainer != null)
                {
                    _zoneContainer.Dispose();
                    _zoneContainer = null;
                }

                // Once the zones are disposed and the map is cleared, GetZoneByName raises
                // InvalidZoneName for every name.
                foreach (Zone zone in _zoneMap.Values)
                {
                    zone.Dispose();
                }
                _zoneMap.Clear();
                _sharedConfigHelper.ConfigEvent -= new ConfigHelper<SharedConfig>.ConfigEventDelegate(SharedConfigChanged);
                _sharedConfigHelper.Dispose();
            }
        }

        #endregion

        #region LogicServer implementation

        /// <summary>
        /// Unlike the detector lookups, this needs an exact, case-sensitive match on the camera
        /// name; unknown names raise InvalidZoneName.
        /// </summary>
        public NVRBL.Zone GetZoneByName(string zoneName)
        {
            lock (_lock)
            {
                Zone zone = null;
                if (_zoneMap.TryGetValue(zoneName, out zone))
                    return zone;
                else
                    throw new NVRBL.LogicServer_package.InvalidZoneName();
            }
        }

        /// <summary>
        /// Ignores both arguments and returns the same constant on every call.
        /// </summary>
        public int NotifyUserLogon(string userName, bool loggedOn)
        {
            return 30;
        }

        public NVRBL.LogicServerOperationMode OperationMode
        {
            get
            {
                lock (_lock)
                {
                    // Only "simple" and "extended" are accepted. Any other value, including a
                    // different letter case, throws ApplicationException.
                    switch (_sharedConfig.NvrLogic.AlertProcessingMode)
                    {
                        case "simple":
                            return NVRBL.LogicServerOperationMode.LSOM_SIMPLE;
                        case "extended":
                            return NVRBL.LogicServerOperationMode.LSOM_EXTENDED;
                        default:
                            throw new ApplicationException("Unknown alert processing mode: " + _sharedConfig.NvrLogic.AlertProcessingMode);
                    }
                }
            }
        }

        public NVRBL.ZoneInfo[] GetAllZones()
        {
            var zones = new List<NVRBL.ZoneInfo>();
            // Entries are collected while holding the lock, and the array is built after it is
            // released; each ZoneInfo pairs the camera name with its zone.
            lock (_lock)
                foreach (KeyValuePair<string, Zone> pair in _zoneMap)
                    zones.Add(new NVRBL.ZoneInfo(pair.Key, pair.Value));
            return zones.ToArray();
        }

        public ORM.AlertFull[] GetActiveAlerts()
        {
            var alerts = new List<ORM.AlertFull>();
            // Concatenates each zone's active alerts in map enumeration order while holding the
            // lock.
            lock (_lock)
                foreach (Zone zone in _zoneMap.Values)
                    alerts.AddRange(zone.GetActiveAlerts());
            return alerts.ToArray();
        }

        // Operations of the repo's IDL that this service's generation does not hold (README: gaps).
        public void LaunchMacro(Notification.Guid macro, ORM.RemoteInitiator initiator) { throw new omg.org.CORBA.BAD_OPERATION(0, omg.org.CORBA.CompletionStatus.Completed_No); }
        /// <summary>
        /// The Completed_No status tells the CORBA caller that the operation took no effect.
        /// </summary>
        public NVRBL.MacroInfo[] GetMacroInfos() { throw new omg.org.CORBA.BAD_OPERATION(0, omg.org.CORBA.CompletionStatus.Completed_No); }
        public string[] GetUserScripts() { throw new omg.org.CORBA.BAD_OPERATION(0, omg.org.CORBA.CompletionStatus.Completed_No); }
        public void LaunchScript(string name, string args) { throw new omg.org.CORBA.BAD_OPERATION(0, omg.org.CORBA.CompletionStatus.Completed_No); }
        public NVRBL.Counter GetCounter(Notification.Guid counterId) { throw new omg.org.CORBA.BAD_OPERATION(0, omg.org.CORBA.CompletionStatus.Completed_No); }
        public NVRBL.ArchiveStatistics[] GetArchivesStates(NVRBL.ArchiveStatisticsRequest[] request) { throw new omg.org.CORBA.BAD_OPERATION(0, omg.org.CORBA.CompletionStatus.Completed_No); }

        #endregion
    }
}
