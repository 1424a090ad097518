/*
 * Represents one camera's zone on a host and lets the client arm or disarm it, raise manual
 * alarms, review alarms and read past ones, all through a remote zone object. That object is
 * resolved lazily, first from a batch loader shared per host and otherwise straight from the logic
 * server. It runs only while the logic server reports itself started. Arm-state changes come back
 * as multiplexer events and update the cached state, which raises ArmedStateChanged. A review that
 * begins successfully starts a 60-second heartbeat that keeps it open until it is completed,
 * cancelled or refused. Every remote call writes into a local result that stays false or empty
 * when the call fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer.Global;
using garvito.ru.ORM;
using AlertSeverity = garvito.ngp.BusinessLayer.AlertSeverity;
using Timer = System.Timers.Timer;

namespace garvito.ngp.BusinessLayer.Impl
{
    class Zone : ReadAlertsConverter, IZone
    {
        /// <summary>
        /// Wraps the remote zone. Its factory runs when a call needs the zone, and its IsStarted
        /// flag always mirrors the logic server's, so calls go through only while that server is
        /// started.
        /// </summary>
        readonly StartableRobust<ru.NVRBL.Zone> _zoneServer;
        readonly IVideoComponent _camera;
        readonly Host _host;
        /// <summary>
        /// The arm state reported by the server. It starts as Inactive and changes only in
        /// onZoneStateEvent, never in the ZoneState setter.
        /// </summary>
        ZoneState _zoneState = new ZoneState(EZoneState.Inactive);
        /// <summary>
        /// Guards _rules, _zoneState and teardown of the subscription and time zone manager. The
        /// timer state has its own lock, _lockTimer.
        /// </summary>
        readonly object _lockThis;
        readonly TzManager _tzManager;
        TimezonesAutoRules _rules;
        readonly EventHandler<ZoneStateEventArgs> _zoneStateEventHandler;

        public ITimezonesAutoRules AutoRules
        {
            get
            {
                lock(_lockThis)
                {
                    // The rules are created on first read here, or by onTzManagerChanged if the
                    // time zone manager reports a change first.
                    return _rules ?? (_rules = new TimezonesAutoRules(_camera, _tzManager));
                }
            }
        }

        /// <summary>
        /// This is the interval in milliseconds for System.Timers.Timer: 60 * 1000 = 60000 ms, so
        /// one keep-alive per minute.
        /// </summary>
        const double CONTINUE_ALERT_HEARTBEAT = 60*1000;
        Timer _timerContinueAlert;
        readonly object _lockTimer = new object();
        /// <summary>
        /// The id of the alert whose review the heartbeat keeps alive. It is written by startTimer
        /// and read by onContinueAlert, both under _lockTimer.
        /// </summary>
        Guid _activeAlertId;


        readonly EventReceiver.Subscription _zoneStateSubscription;

        public Zone( IVideoComponent cam, Host host )
        {
            _camera = cam;
            _host = host;
            _zoneStateEventHandler = onZoneStateEvent;
            _lockThis = new object();

            _host.LogicServer.IsStartedChanged += logicServerIsStartedChanged;

            // The zone is looked up by camera name, first in the batch loader cached on the host
            // under "<host name>.ZoneBatchLoader" and, if that gives nothing, straight from the
            // logic server. If both fail, the factory returns null.
            _zoneServer = new StartableRobust<ru.NVRBL.Zone>( delegate
            {
                var batchLoader = _host.BatchLoader.Get(_host.Name + ".ZoneBatchLoader", () => new ZoneBatchLoader(_host));
                ru.NVRBL.Zone zone = null;
                if (batchLoader != null)
                    zone = batchLoader.GetZoneByName(_camera.Name);

                if (zone == null)
                {
                    _host.LogicServer.ExecuteMethod(logicServer => zone = logicServer.GetZoneByName(_camera.Name),
                                                    e => Log.Error(e,"Can't load zone {0} for server = {1}!",_host.Name, _camera.Name));
                }

                return zone;
            } );
            // Copies the logic server's current started state once. Later changes arrive through
            // the handler subscribed above.
            updateZoneServerStarted();

            // State events are keyed by camera name, so only this camera's zone updates
            // _zoneState.
            _zoneStateSubscription = _host.MultiplexerEvents.Subscribe<ZoneStateEventArgs>( _camera.Name, _zoneStateEventHandler );

            _tzManager = _host.TimeZoneManger;
            _tzManager.ChangedHandler += onTzManagerChanged;

        }

        void logicServerIsStartedChanged( object sender, EventArgs e )
        {
            updateZoneServerStarted();
        }

        void onTzManagerChanged( object sender, EventArgs e )
        {
            lock (_lockThis)
            {
                if (_rules == null)
                    _rules = new TimezonesAutoRules(_camera, _tzManager);
                else
                    _rules.Refresh();
            }
        }

        /// <summary>
        /// Stops the heartbeat first so no keep-alive call runs against a zone being torn down. It
        /// then unhooks the logic server and the state subscription, and disposes the time zone
        /// manager taken from the host.
        /// </summary>
        public virtual void Dispose()
        {
            lock (_lockTimer)
            {
                if (_timerContinueAlert != null)
                {
                    _timerContinueAlert.Stop();
                    _timerContinueAlert.Elapsed -= new System.Timers.ElapsedEventHandler(onContinueAlert);
                    _timerContinueAlert.Dispose();
                }
            }

            _host.LogicServer.IsStartedChanged -= logicServerIsStartedChanged;

            lock(_lockThis)
            {
                _zoneStateSubscription.Dispose();
                _tzManager.ChangedHandler -= onTzManagerChanged;
                _tzManager.Dispose();
            }
        }

        public IVideoComponent Camera
        {
            get
            {
                return _camera;
            }
        }

        /// <summary>
        /// Any value not listed is sent to the server as Inactive.
        /// </summary>
        ru.NVRBL.EZoneState convert( EZoneState state )
        {
            switch (state)
            {
            case EZoneState.Inactive:
                return ru.NVRBL.EZoneState.Inactive;
            case EZoneState.Observed:
                return ru.NVRBL.EZoneState.Observed;
            case EZoneState.Recording:
                return ru.NVRBL.EZoneState.Recording;
            default:
                return ru.NVRBL.EZoneState.Inactive;
            }
        }

        /// <summary>
        /// Setting sends the request only. The getter keeps returning the old state until the
        /// server's state event reaches onZoneStateEvent, so reading straight after writing can
        /// give the previous value.
        /// </summary>
        public ZoneState ZoneState
        {
            get
            {
                return _zoneState;
            }
            set
            {
                Log.Info("Change arm state for zone <{0}> to <{1}>", _camera.Name, value);
                _zoneServer.ExecuteMethod(
                    delegate(ru.NVRBL.Zone zone)
                    {
                        RemoteInitiator initiator = new RemoteInitiator ();
                        // A state without a user is attributed to the domain's current user.
                        if(String.IsNullOrEmpty(value.User))
                            initiator.SetUserName(_host.Domain.CurrentUser);
                        else
                            initiator.SetUserName(value.User);

                        zone.ChangeArmState(convert(value.State), initiator);
                    },
                    e => Log.Error(e, "Couldn't change arm state for zone <{0}>", _camera.Name));
            }
        }

        public IEnumerable<IAlert> ActiveAlerts
        {
            get
            {
                // Narrows the host-wide active alerts to this camera. ToList hands callers a
                // snapshot, not a live query.
                var alerts = _host.AlertsManager.ActiveAlerts.Where(a => a.CameraName == _camera.Name);
                return alerts.ToList();
            }
        }

        public event EventHandler ArmedStateChanged;

        public event EventHandler<AlertEventArgs> AlertStateChanged;

        /// <summary>
        /// Builds an event with every field set to a non-null value: empty strings, a zero-length
        /// blob, the DateTime.MinValue timestamp and the Unknown type. It seeds the out alerts
        /// below.
        /// </summary>
        static JsonEvent makeEmptyJsonEvent()
        {
            return new JsonEvent
            {
                AnyValues = String.Empty,
                BlobData = new byte[0],
                Id = new garvito.ru.Notification.Guid(Guid.Empty.ToByteArray()),
                ObjectId = String.Empty,
                Timestamp = new garvito.ru.Notification.DateTime(Utils.ToPosixString(DateTime.MinValue)),
                Type = JsonEventType.CASE_Unknown
            };
        }

        static AlertFull makeEmptyAlertFull()
        {
            return new AlertFull
            {
                Alert = makeEmptyJsonEvent(),
                Detector = makeEmptyJsonEvent(),
                Macro = makeEmptyJsonEvent(),
                State = makeEmptyJsonEvent(),
                UserComment = makeEmptyJsonEvent()
            };
        }

        /// <summary>
        /// Returns false both when the server refuses and when the call fails, because r is only
        /// assigned inside the callback. On success the returned alert is pushed to the alerts
        /// manager at once.
        /// </summary>
        public bool RaiseAlert()
        {
            Log.Debug("Try to raise manual alert by user: {0}, on host {1}", _host.Domain.CurrentUser, _host.Name);
            bool r = false;
            _zoneServer.ExecuteMethod(delegate(ru.NVRBL.Zone zone)
                                          {
                                              AlertFull alert = makeEmptyAlertFull();
                                              r = zone.RaiseUserAlert(_host.Domain.CurrentUser, out alert);
                                              if (r)
                                                  ((AlertsManager)_host.AlertsManager).OnAlertFullEvent(alert);
                                          },
                                      e=>Log.Error(e, "Can't raise user alert on host {1} by user {0}", _host.Domain.CurrentUser, _host.Name));

            Log.Debug("Is manual alert raised: {0} by user: {1}", r, _host.Domain.CurrentUser);
            return r;
        }

        /// <summary>
        /// One timer is created and then reused. Starting a review of another alert only changes
        /// _activeAlertId, so the heartbeat follows the most recent review.
        /// </summary>
        void startTimer(Guid alertId)
        {
            lock(_lockTimer)
            {
                _activeAlertId = alertId;
                if (_timerContinueAlert == null)
                {
                    _timerContinueAlert = new Timer(CONTINUE_ALERT_HEARTBEAT);
                    _timerContinueAlert.Elapsed += new System.Timers.ElapsedEventHandler(onContinueAlert);
                }
                _timerContinueAlert.Start();
            }
        }

        /// <summary>
        /// Stops the timer but keeps it, so startTimer can restart it. Only Dispose releases it.
        /// </summary>
        void stopTimer()
        {
            lock (_lockTimer)
            {
                if (_timerContinueAlert != null)
                    _timerContinueAlert.Stop();
            }
        }

        /// <summary>
        /// Runs on a System.Timers.Timer callback thread every 60 s until stopped. The alert id is
        /// copied under the lock and the remote call is made outside it.
        /// </summary>
        void onContinueAlert(object sender, System.Timers.ElapsedEventArgs args)
        {
            _zoneServer.ExecuteMethod(delegate(ru.NVRBL.Zone zone)
            {
                Guid id;
                lock (_lockTimer)
                    id = _activeAlertId;
                // If the server refuses to extend the review, or the call throws, the heartbeat
                // stops. No further keep-alives are sent until a new review begins.
                if (!zone.ContinueAlertRewiew(new garvito.ru.Notification.Guid(id.ToByteArray()), _host.Domain.CurrentUser))
                    stopTimer();
            },
                                  e => { Log.Error(e, "Can't continue duration of alert review"); stopTimer(); });
        }

        /// <summary>
        /// On success the alert is published and the heartbeat starts, for example keep-alives at
        /// 60 s, 120 s and so on until CompleteAlertReview or CancelAlertReview succeeds.
        /// </summary>
        public bool BeginAlertReview(Guid alertId)
        {
            Log.Debug("BeginAlertReview for alert: {0}, on host {1}", alertId.ToString(), _host.Name);
            bool r = false;
            _zoneServer.ExecuteMethod(delegate(ru.NVRBL.Zone zone)
                                          {
                                              AlertFull alert = makeEmptyAlertFull();
                                              r = zone.BeginAlertReview(new garvito.ru.Notification.Guid(alertId.ToByteArray()), _host.Domain.CurrentUser, out alert);
                                              if (r)
                                              {
                                                  ((AlertsManager)_host.AlertsManager).OnAlertFullEvent(alert);
                                                  startTimer(alertId);
                                              }
                                          },
                                      e=>Log.Error(e, "Can't begin alert review on host {1}, alert id is {0}", alertId.ToString(), _host.Name));

            Log.Debug("Review for alert: {0} is started: {1}", alertId.ToString(), r);
            return r;
        }

        public bool CompleteAlertReview(Guid alertId, AlertSeverity severity)
        {
            // With no user comment, the review carries a ReviewByUser event with empty text, an
            // empty blob and the DateTime.MinValue timestamp.
            return completeAlertReview(alertId, convertSeverity(severity), new JsonEvent(new garvito.ru.Notification.Guid(Guid.Empty.ToByteArray()),
                                                                                                        JsonEventType.CASE_ReviewByUser,
                                                                                                        new garvito.ru.Notification.DateTime(Utils.ToPosixString(DateTime.MinValue)),
                                                                                                        String.Empty,
                                                                                                        String.Empty,
                                                                                                        new byte[0]));
        }

        public bool CompleteAlertReview( Guid alertId, AlertSeverity severity, UserComment comment)
        {
            // Changes the caller's comment object so that it names this alert before it is turned
            // into a JSON event.
            comment.AlertId = alertId;
            return completeAlertReview(alertId, convertSeverity(severity), _host.MakeJsonComment(comment));
        }

        /// <summary>
        /// Suspicion maps to Suspected. Any value not listed maps to Null.
        /// </summary>
        static ru.ORM.AlertSeverity convertSeverity( AlertSeverity severity)
        {
            switch (severity)
            {
                case   AlertSeverity.Suspicion:return ru.ORM.AlertSeverity.Suspected;
                case   AlertSeverity.Confirmed: return ru.ORM.AlertSeverity.Confirmed;
                case   AlertSeverity.False: return ru.ORM.AlertSeverity.False;
                default: return  ru.ORM.AlertSeverity.Null;
            }
        }

        /// <summary>
        /// Shared by both CompleteAlertReview overloads. A successful review stops the heartbeat
        /// whichever alert it was serving.
        /// </summary>
        bool completeAlertReview(Guid alertId, ru.ORM.AlertSeverity severity, JsonEvent comment)
        {
            Log.Debug("CompleteAlertReview for alert: {0}, on host {1}", alertId.ToString(), _host.Name);
            bool r = false;
            _zoneServer.ExecuteMethod(delegate(ru.NVRBL.Zone zone)
                                          {
                                              AlertFull alert = makeEmptyAlertFull();
                                              r = zone.ReviewAlert(new garvito.ru.Notification.Guid(alertId.ToByteArray()), _host.Domain.CurrentUser, severity, comment, out alert);
                                              if (r)
                                              {
                                                  ((AlertsManager)_host.AlertsManager).OnAlertFullEvent(alert);
                                                  stopTimer();
                                              }
                                          },
                                      e => Log.Error(e, "Can't review alert on host {1}, alert id is {0}", alertId.ToString(), _host.Name));

            Log.Debug("Review for alert: {0} is finished: {1}", alertId.ToString(), r);
            return r;
        }

        public bool CancelAlertReview(Guid alertId)
        {
            Log.Debug("CancelAlertReview for alert: {0}, on host {1}", alertId.ToString(), _host.Name);
            bool r = false;
            // Follows the same pattern as completeAlertReview. Only a successful cancel stops the
            // heartbeat.
            _zoneServer.ExecuteMethod(delegate(ru.NVRBL.Zone zone)
                                          {
                                              AlertFull alert = makeEmptyAlertFull();
                                              r = zone.CancelAlertReview(new garvito.ru.Notification.Guid(alertId.ToByteArray()), _host.Domain.CurrentUser, out alert);
                                              
                                              if (r)
                                              {
                                                  ((AlertsManager)_host.AlertsManager).OnAlertFullEvent(alert);
                                                  stopTimer();
                                              }
                                          },
                                      e=>Log.Error(e, "Can't cancel atert review on host {1}, alert id is {0}", alertId.ToString(), _host.Name));

            Log.Debug("Review for alert: {0} is canceled: {1}", alertId.ToString(), r);
            return r;
        }

        /// <summary>
        /// Because this is an iterator, the database query runs when enumeration starts and again
        /// on each new enumeration. If the query fails, fullAlerts stays empty and nothing is
        /// yielded.
        /// </summary>
        public IEnumerable<IAlert> QueryAlerts( TimeRange rangeRaised )
        {
            AlertFull[] fullAlerts = new AlertFull[0];
            _host.EventDatabase.ExecuteMethod(
                eventDatabase =>
                {
                    AlertsSearchFilter filter = new AlertsSearchFilter ();
                    filter.subjects = new[] { _camera.Name };
                    filter.values = new string[0];
                    filter.texts = new string[0];
  
                    // The filter keeps this camera as the only subject and is serialised as
                    // {"filters":[filter]}.
                    var filters = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, IEnumerable<AlertsSearchFilter>>
                                                                                                    {
                                                                                                        {"filters", new[]{filter}}
                                                                                                    });

                    // Each query uses a fresh request id and asks for page 0 with at most 10000
                    // alerts raised in the given range.
                    fullAlerts = ConvertReadAlertsResult(eventDatabase.ReadAlerts(new garvito.ru.Notification.Guid( Guid.NewGuid().ToByteArray()),
                                                                                    new garvito.ru.Notification.TimeRange(new garvito.ru.Notification.DateTime(Utils.ToPosixString(rangeRaised.Begin)),
                                                                                                   new garvito.ru.Notification.DateTime(Utils.ToPosixString(rangeRaised.End))),
                                                                                    filters,
                                                                                    10000,
                                                                                    0/*pagenumber*/,
                                                                                    true
                                                                                    ));
                },
                e => Log.Error(e, "Can't execute ReadAlerts")
                );

            foreach (var fullAlert in fullAlerts)
                yield return new Alert(fullAlert);
        }

        internal void SendObsoleteZoneAlerEvent(IAlert a)
        {
            // Copies the delegate first, so an unsubscribe between the null check and the call
            // cannot leave a null handler.
            var handler = AlertStateChanged;
            if (handler != null)
                handler(this, new AlertEventArgs(a));
        }

        void updateZoneServerStarted()
        {
            _zoneServer.IsStarted = _host.LogicServer.IsStarted;
        }

        /// <summary>
        /// Only the State value is compared. An event that changes just the user neither replaces
        /// _zoneState nor raises ArmedStateChanged. Handlers run while _lockThis is held and
        /// receive null event args.
        /// </summary>
        void onZoneStateEvent(object sender, ZoneStateEventArgs args)
        {
            lock(_lockThis)
            {
                if (args.State.State != _zoneState.State)
                {
                    _zoneState = args.State;
                    var handler = ArmedStateChanged;
                    if (handler != null)
                        handler(this, null);
                }
            }
        }
    }
}
