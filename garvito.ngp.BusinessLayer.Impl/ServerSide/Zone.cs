/*
 * Serves one zone over CORBA. It keeps the zone's armed flag in the ORM store and the zone's open
 * alerts in memory, each alert with its review lock and timeout timers. Alerts come from a user
 * (RaiseAlert) or from the detector and timezone rule processors (RaiseAlertByRule). Each alert is
 * saved through the ORM, published to the event sink behind a growing synchronization counter, and
 * counts as a writer of its archive until it is reacted or expires. Clients lock an alert to
 * review it, renew or drop the lock, or react with a severity and comment, while the conditional,
 * unconditional and expiration TimeoutSwitchers unlock or close alerts left alone. The alert
 * table, lock fields and counter are guarded by _lockThis, the armed flag by _armedLock, and
 * archive write counts by _lockWriteArchive.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.Application;
using Ch.Elca.Iiop.Idl;
using garvito.ru.MMSS;
using omg.org.CORBA;
using garvito.ru.NVRBL;
using garvito.ru.NVRBL.Zone_package;
using garvito.ngp.Common;
using garvito.ru.ORM;

using Notification = garvito.ru.Notification;
using MmvsFailure = garvito.ru.MMVideo.Failure;
using Failure = garvito.ru.NVRBL.Failure;
using ZStates = garvito.ru.NVRBL.ZoneState;
using TimeSpan = System.TimeSpan;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    using Alert = garvito.ru.NVRBL.Alert;
    using AlertState = garvito.ru.NVRBL.AlertState;
    using AlertSeverity = garvito.ru.NVRBL.AlertSeverity;
    using UserComment = garvito.ru.NVRBL.UserComment;
    using ZoneState = garvito.ru.NVRBL.ZoneState;
    using DetectorEventDetails = garvito.ru.MMSS.DetectorEventDetails;
    using IArchiveBinding = garvito.ngp.BusinessLayer.Archive.IArchiveBinding;

    public class Zone: BaseCorbaService, garvito.ru.NVRBL.Zone
    {
        private readonly NvrLogicService _nvrLogic;
        private readonly string _zoneName;
        /// <summary>
        /// Guards _alerts, the lock and state fields inside each alert, _counter and the swapped
        /// config; the public alert methods, OnAlertDead and OnAlertUnlock all take it.
        /// </summary>
        private readonly object _lockThis = new object();
        /// <summary>
        /// Per-alert bookkeeping: the alert record, how it was raised (which picks its TTL in
        /// GetTimeout) and up to three timers. Only the Zone touches it, under _lockThis.
        /// </summary>
        private class AlertInfo
        {
            private readonly AlertInitiatorType _alertInitiatorType;

            public AlertInfo(AlertInitiatorType alertInitiatorType)
            {
                _alertInitiatorType = alertInitiatorType;
            }

            public AlertInitiatorType AlertInitiatorType
            {
                get { return _alertInitiatorType; }
            }

            public Alert Alert;
            public TimeoutSwitcher ExpirationSwitcher;
            public TimeoutSwitcher ConditionalSwitcher;
            public TimeoutSwitcher UnconditionalSwitcher;

            /// <summary>
            /// The review lock lives in the alert's own state, so a published AlertState carries
            /// who holds it. Setting a non-empty user locks and records that user; setting null or
            /// empty only clears Locked and leaves ChangedBy as it was.
            /// </summary>
            public string LockedBy
            {
                get
                {
                    if (Alert.State.Locked)
                        return Alert.State.ChangedBy;
                    return null;
                }

                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        Alert.State.Locked = true;
                        Alert.State.ChangedBy = value;
                    }
                    else
                        Alert.State.Locked = false;
                }
            }

            /// <summary>
            /// Goes through LockedBy, so a state with Locked set but an empty ChangedBy counts as
            /// unlocked.
            /// </summary>
            public bool IsLocked
            {
                get
                {
                    return !string.IsNullOrEmpty(LockedBy);
                }
            }
            
            /// <summary>
            /// RaiseAlert and RaiseAlertByRule hook this to give back their archive write request;
            /// Reacted is called from ReactAlert and OnAlertDead when an alert reaches a final
            /// state.
            /// </summary>
            public event EventHandler OnReacted;
            public void Reacted()
            {
                if (OnReacted != null)
                    OnReacted(this, null);
            }
        }

        /// <summary>
        /// Open alerts by id. An entry leaves only through RemoveAlert; an alert reacted as last
        /// resort in extended mode stays here in the ongoing state.
        /// </summary>
        private readonly Dictionary<Guid, AlertInfo> _alerts = new Dictionary<Guid, AlertInfo>();
        private readonly object _lockWriteArchive = new object();
        /// <summary>
        /// Per archive name, how many open alerts want that archive written; WriteArchive switches
        /// writing on at the first request and off when the last one is released.
        /// </summary>
        private readonly Dictionary<string, int> _writeArchive = new Dictionary<string, int>();
        private Camera _camera;
        private SharedConfigHelper _sharedHelper;
        private SharedConfig _sharedConfig;
        private bool _extendedMode;
        private IRuleProcessor _ruleProcDetectors;
        private IRuleProcessor _ruleProcTimezones;
        private long _counter; //counter steadily grow regardless of active alerts count, need for client synchronization
        /// <summary>
        /// Alert ids kept per event Source and then per short ObjectId, filled by RegisterAlert and
        /// cleared by RemoveAlertId when an alert closes.
        /// </summary>
        private Dictionary<string, Dictionary<short, List<Guid>>> _activeAlerts;
        /// <summary>
        /// Null until the state has been read from the store; RecallArmState leaves it null when
        /// the read fails, so Armed tries again on its next call.
        /// </summary>
        private bool? _armed;
        private readonly object _armedLock = new object();
        private omg.org.CORBA.TypeCode tc_AlertState = OrbServices.GetSingleton().create_tc_for_type(typeof(AlertState));

        /// <summary>
        /// Reads the armed state first, then the shared config, and subscribes to config changes,
        /// which Dispose undoes. Both rule processors get this zone, the camera and the logic
        /// service.
        /// </summary>
        internal Zone(NvrLogicService nvrLogic, string zoneName, Camera camera, SharedConfigHelper sharedHelper)
        {
            _nvrLogic = nvrLogic;
            _zoneName = zoneName;
            _armed = RecallArmState();
            _camera = camera;
            _sharedHelper = sharedHelper;
            _sharedHelper.GetConfig(out _sharedConfig);
            _sharedHelper.ConfigEvent += SharedConfigChanged;
            // Only the exact string "extended" turns on extended mode, which changes how
            // ReactAlert treats the last-resort severity.
            _extendedMode = (_sharedConfig.NvrLogic.AlertProcessingMode == "extended");
            _ruleProcDetectors = new DetectorRuleProcessor<DetectorSimpleRuleCondition>(this, _camera, nvrLogic);
            _ruleProcTimezones = new DetectorRuleProcessor<TimezoneCondition>(this, _camera, nvrLogic);
            // Starting from UTC ticks rather than zero means a zone created later begins its
            // counter above where an earlier one began.
            _counter = DateTime.UtcNow.Ticks;
            _activeAlerts = new Dictionary<string, Dictionary<short, List<Guid>>>();
        }

        public string Name
        {
            get { return _zoneName; }
        }

        /// <summary>
        /// Handler for the shared config event. Swapping config and mode under _lockThis means
        /// methods that read them under the lock see one consistent pair.
        /// </summary>
        private void SharedConfigChanged(SharedConfig config)
        {
            lock (_lockThis)
            {
                _sharedConfig = config;
                _extendedMode = (_sharedConfig.NvrLogic.AlertProcessingMode == "extended");
            }
        }

        /// <summary>
        /// Unsubscribes first so no config change arrives during teardown, then disposes every
        /// alert's timers under the lock. The alerts themselves stay in the table.
        /// </summary>
        public override void Dispose()
        {
            _sharedHelper.ConfigEvent -= SharedConfigChanged;
            _sharedHelper = null;

            lock (_lockThis)
                foreach (AlertInfo a in _alerts.Values)
                    DisposeSwitchers(a);

            _ruleProcDetectors.Dispose();
            _ruleProcTimezones.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Each timer field is disposed and cleared only when set; the null checks here repeat the
        /// one inside DisposeAndNull.
        /// </summary>
        private static void DisposeSwitchers(AlertInfo a)
        {
            if (a.ExpirationSwitcher != null)
                DisposeAndNull(ref a.ExpirationSwitcher);
            if (a.ConditionalSwitcher != null)
                DisposeAndNull(ref a.ConditionalSwitcher);
            if (a.UnconditionalSwitcher != null)
                DisposeAndNull(ref a.UnconditionalSwitcher);
        }

        /// <summary>
        /// Takes the field by ref so the AlertInfo no longer points at a disposed timer; a later
        /// call on the same field does nothing.
        /// </summary>
        private static void DisposeAndNull(ref TimeoutSwitcher s)
        {
            if (s == null)
                return;

            s.Dispose();
            s = null;
        }

        internal EventDispatchHelper EventDispatchHelper
        {
            get
            {
                return _nvrLogic.EventDispatchHelper;
            }
        }

        public void UpdateRules()
        {
            _ruleProcDetectors.UpdateRules();
            _ruleProcTimezones.UpdateRules();
        }

        /// <summary>
        /// The timezone processor gets the event wrapped with the camera's name unqualified by its
        /// host name; the detector processor gets the raw event as well.
        /// </summary>
        internal void HandleEvent(TimezonesEvent ev)
        {
            string uqTmzName = ObjectName.UnqualifyHost(_camera.Name, _camera.Host.Name);

            var eventsAdapter = new TimezoneEventAdapter(ev, uqTmzName);
            _ruleProcTimezones.HandleEvent(eventsAdapter);
            _ruleProcDetectors.HandleEvent(ev);
        }

        internal void HandleEvent(DetectorEvent ev)
        {
            _ruleProcDetectors.HandleEvent(new DetectorEventsAdapter(ev, _camera.Host));
        }

        /// <summary>
        /// Counts every entry in _alerts, including ongoing last-resort alerts.
        /// </summary>
        public int ActiveAlertsCount
        {
            get
            {
                int count;

                lock (_lockThis)
                    count = _alerts.Count;

                return count;
            }
        }

        /// <summary>
        /// Snapshot for a client: first an EventsSynchronization with the current counter, which is
        /// not advanced here unlike AddServerState, then each alert followed by its state. The
        /// limit counts alerts. Example: limit 2 with five open alerts gives the sync object plus
        /// two alert/state pairs, five items. A limit of zero or less never reaches zero on
        /// decrement, so every alert is returned.
        /// </summary>
        public object[] GetActiveAlerts(int limit)
        {
            var alerts = new List<object>();

            lock (_lockThis)
            {
                alerts.Add(new EventsSynchronization(_counter));
                foreach (var info in _alerts.Values)
                {
                    alerts.Add(info.Alert);
                    alerts.Add(info.Alert.State);
                    if (--limit == 0) break;
                }
            }

            return alerts.ToArray();
        }

        /// <summary>
        /// Takes or releases the review lock of an open alert for a user. Locking stops the
        /// expiration timer and starts the conditional and unconditional TTL timers, either of
        /// which unlocks through OnAlertUnlock. Unlocking by the holder stops both and restarts
        /// expiration with the TTL for the alert's initiator type. Unknown ids throw
        /// InvalidAlertId. Locking an alert held by anyone, the same user included, or unlocking
        /// one held by another user throws AlertLocked, and unlocking a free alert throws
        /// InvalidOperation.
        /// </summary>
        public object[] LockAlert(Notification.Guid aid, string user, bool doLock, out Notification.TimeSpan timeout)
        {
            lock (_lockThis)
            {
                var id = new Guid(aid.value);
                AlertInfo info;
                if (!_alerts.TryGetValue(id, out info))
                    throw new InvalidAlertId();

                if (doLock)
                {
                    if (info.IsLocked)
                    {
                        Utils.Log("Zone {0}: request to lock alert {1} from user {2}, but it is already locked", _zoneName, id, user);
                        throw new AlertLocked();
                    }
                    info.LockedBy = user;
                    DisposeAndNull(ref info.ExpirationSwitcher);
                    Utils.Log("Zone {0}: alert {1} successfully locked by user {2}", _zoneName, id, user);
                    info.ConditionalSwitcher = new TimeoutSwitcher(_sharedConfig.NvrLogic.ConditionalTTL, false, () => OnAlertUnlock(info));
                    info.UnconditionalSwitcher = new TimeoutSwitcher(_sharedConfig.NvrLogic.UnconditionalTTL, false, () => OnAlertUnlock(info));
                }
                else
                {
                    if (info.IsLocked)
                    {
                        if (info.LockedBy == user)
                        {
                            info.LockedBy = null;
                            Utils.Log("Zone {0}: alert {1} successfully unlocked by user {2}", _zoneName, id, user);
                            DisposeAndNull(ref info.ConditionalSwitcher);
                            DisposeAndNull(ref info.UnconditionalSwitcher);
                            info.ExpirationSwitcher = new TimeoutSwitcher(GetTimeout(info), false, () => OnAlertDead(info));
                        }
                        else
                        {
                            Utils.Log("Zone {0}: request to unlock alert {1} from user {2}, but it is already locked by user {3}", _zoneName, id, user, info.LockedBy);
                            throw new AlertLocked();
                        }
                    }
                    else
                    {
                        Utils.Log("Zone {0}: request to unlock alert {1} from user {2}, but it is not locked", _zoneName, id, user);
                        throw new InvalidOperation();
                    }
                }

                // The changed state is stored and then published, with the sync counter prepended
                // by PublishEvents, all before the lock is released.
                SaveEvent(info.Alert.State);
                PublishEvents(new object[] {info.Alert.State});

                // The reported timeout is always the conditional TTL, also after an unlock: the
                // span after which the conditional timer unlocks unless RenewLock restarts it.
                TimeSpan c = _sharedConfig.NvrLogic.ConditionalTTL;
                timeout = new Notification.TimeSpan(c.ToString());
                return new object[] {info.Alert, info.Alert.State};
            }
        }

        /// <summary>
        /// Only the holder can renew, and renewing restarts the conditional timer alone. The
        /// unconditional timer started at locking therefore still ends the lock after
        /// UnconditionalTTL, however often the client renews.
        /// </summary>
        public Notification.TimeSpan RenewLock(Notification.Guid aid, string user)
        {
            lock (_lockThis)
            {
                var id = new Guid(aid.value);
                AlertInfo info;
                if (!_alerts.TryGetValue(id, out info))
                    throw new InvalidAlertId();

                if (!info.IsLocked)
                    throw new InvalidOperation();

                if (info.LockedBy != user)
                    throw new AlertLocked();

                info.ConditionalSwitcher.Dispose();
                info.ConditionalSwitcher = new TimeoutSwitcher(_sharedConfig.NvrLogic.ConditionalTTL, false, () => OnAlertUnlock(info));
            }

            return new Notification.TimeSpan(_sharedConfig.NvrLogic.ConditionalTTL.ToString());
        }

        public bool IsAlertActive(Notification.Guid aid)
        {
            bool result;
            lock (_lockThis)
            {
                result = _alerts.ContainsKey(new Guid(aid.value));
            }
            return result;
        }

        /// <summary>
        /// Reads the armed flag lazily. When the flag is unknown it asks the store outside
        /// _armedLock, then rechecks under the lock so a value set meanwhile by ChangeArmState or
        /// another reader wins. Only the caller that stores the recalled value sends an ALARM_ARMED
        /// or ALARM_DISARMED notification, straight to the event sink without a sync counter. If
        /// the store still cannot be read, the result is false and the next call tries again.
        /// </summary>
        public bool Armed
        {
            get
            {
                bool? armed;
                lock (_armedLock)
                {
                    armed = _armed;
                }

                if (!armed.HasValue)
                {
                    armed = RecallArmState();
                    lock (_armedLock)
                    {
                        if (_armed.HasValue)
                            armed = _armed;
                        else if (armed.HasValue)
                        {
                            _armed = armed;

                            var notification = MakeAlert(TimeSpan.Zero);
                            notification.ReasonMask = _armed.Value ? (int)AlertReason.ALARM_ARMED : (int)AlertReason.ALARM_DISARMED;
                            _nvrLogic.EventSink.SendEvents(new object[] { notification });
                        }
                    }
                }

                return armed ?? false;
            }
        }

        public void ChangeArmState(garvito.ru.NVRBL.EZoneState zoneState_, garvito.ru.ORM.RemoteInitiator remoteInitiator)
        {
            // Any state other than EZS_Disarm arms the zone; the initiator name is taken only for
            // user initiators and is used just for the log.
            bool armState = zoneState_ != garvito.ru.NVRBL.EZoneState.EZS_Disarm;
            InitiatorType inititatorType = remoteInitiator.Discriminator;
            string initiator = inititatorType == InitiatorType.RI_User ? remoteInitiator.GetUserName() : string.Empty;
            lock(_armedLock)
            {
                // A request for the state the zone already has does nothing: no store write and no
                // event.
                if (_armed.HasValue && _armed.Value == armState)
                    return;

                var zoneState = new ZoneState(_zoneName, armState);

                // _armed changes only inside the ORM delegate, after SetZoneState returns. When
                // the write fails, the error delegate logs it, _armed keeps its old value, and the
                // check below publishes nothing.
                _nvrLogic.RobustOrm.ExecuteMethod(orm =>
                                                  {
                                                      orm.SetZoneState(zoneState);
                                                      _armed = armState;
                                                      Utils.Log("Zone {0}: state changed to {1} by initiator {2} of type {3}",
                                                          _zoneName, armState ? "ARMED" : "DISARMED", initiator, inititatorType);
                                                  },
                                                  e => Utils.Log("Could not save state of zone {0}, an error occured: {1}", _zoneName, e.Message)
                                                 );

                if (_armed == armState)
                    PublishEvents(new object[] {zoneState});
            }
        }

        /// <summary>
        /// Reads the zone's stored state through the robust ORM wrapper. A DBError or EmptyResult
        /// from GetZoneState counts as armed, so a zone with no stored row starts armed. Failures
        /// the wrapper reports go to the logging delegate, and the result stays null.
        /// </summary>
        private bool? RecallArmState()
        {
            bool? armed = null;

            _nvrLogic.RobustOrm.ExecuteMethod(orm =>
                                              {
                                                  try
                                                  {
                                                      var zoneState = orm.GetZoneState(_zoneName);
                                                      armed = zoneState.Armed;
                                                  }
                                                  catch(DBError)
                                                  {
                                                      armed = true;
                                                  }
                                                  catch (EmptyResult)
                                                  {
                                                      armed = true;
                                                  }
                                              },
                                              e => Utils.Log("Could not recall state of zone {0}, an error occured: {1}", _zoneName, e.Message)
                                             );
            return armed;
        }

        /// <summary>
        /// Closes the review of a notified alert that the user has locked, recording severity and
        /// comment. The checks run in order: an unknown id throws InvalidAlertId, a state other
        /// than ZAS_NOTIFIED or a missing lock throws InvalidOperation, and a lock held by someone
        /// else throws AlertLocked.
        /// </summary>
        public object[] ReactAlert(Notification.Guid aid, string user, AlertSeverity severity, UserComment comment)
        {
            var id = new Guid(aid.value);
            List<object> notification;
            lock (_lockThis)
            {
                AlertInfo info;
                if (!_alerts.TryGetValue(id, out info))
                    throw new InvalidAlertId();

                if (info.Alert.State.State != ZoneAlertState.ZAS_NOTIFIED)
                    throw new InvalidOperation();

                if (string.IsNullOrEmpty(info.LockedBy))
                    throw new InvalidOperation();

                if (info.LockedBy != user)
                {
                    Utils.Log("Zone {0}: request to react alert {1} from user {2}, but it is already locked by user {3}", _zoneName, id, user, info.LockedBy);
                    throw new AlertLocked();
                }

                // Both lock timers go and the lock is cleared before the new state is chosen. The
                // expiration timer is replaced in the last-resort case below, and RemoveAlert
                // disposes it otherwise.
                DisposeAndNull(ref info.ConditionalSwitcher);
                DisposeAndNull(ref info.UnconditionalSwitcher);
                info.LockedBy = null;
                info.Alert.State.Severity = severity;

                // An empty comment text keeps the alert's existing comment; either way the state
                // carries the alert's comment.
                if (!string.IsNullOrEmpty(comment.CommentText))
                    info.Alert.Comment = comment;
                info.Alert.State.Comment = info.Alert.Comment;
                Utils.Log("Zone {0}: alert {1} successfully reacted by user {2}", _zoneName, id, user);

                // Example: in extended mode with AS_LAST_RESORT, the alert stays open as
                // ZAS_ONGOING with an expiration timer of TimeSpan.MaxValue and no OnReacted call,
                // so its archive write request is kept. Any other severity, or any severity
                // outside extended mode, removes the alert and marks it ZAS_REACTED.
                if (_extendedMode)
                {
                    if (info.Alert.State.Severity == AlertSeverity.AS_LAST_RESORT)
                    {
                        DisposeAndNull(ref info.ExpirationSwitcher);
                        info.ExpirationSwitcher = new TimeoutSwitcher(TimeSpan.MaxValue, false, () => OnAlertDead(info));
                        info.Alert.State.State = ZoneAlertState.ZAS_ONGOING;
                    }
                    else
                    {
                        // RemoveAlert disposes the alert's timers and drops it from _alerts; info
                        // is still held here, so its state can be set afterwards.
                        RemoveAlert(id);
                        info.Alert.State.State = ZoneAlertState.ZAS_REACTED;
                    }
                }
                else
                {
                    RemoveAlert(id);
                    info.Alert.State.State = ZoneAlertState.ZAS_REACTED;
                }

                info.Alert.State.ChangedBy = user;
                info.Alert.State.ChangedAt = new Notification.DateTime(Utils.ToPosixString(DateTime.UtcNow));

                // Fires the OnReacted handlers added when the alert was raised, which release its
                // archive write request.
                if (info.Alert.State.State != ZoneAlertState.ZAS_ONGOING)
                    info.Reacted();

                notification = new List<object>(new object[] { info.Alert.State });
                // The comment is sent as its own item only when it has a real id; MakeAlert gives
                // the placeholder comment Guid.Empty.
                if (new Guid(info.Alert.State.Comment.Id.value) != Guid.Empty)
                    notification.Add(info.Alert.State.Comment);
                SaveEvent(info.Alert.State);
                PublishEvents(notification.ToArray());

                // The alert itself goes only to the caller, in front: the caller gets alert, state
                // and optional comment, while subscribers get sync, state and optional comment.
                notification.Insert(0, info.Alert);
            }

            return notification.ToArray();
        }

        /// <summary>
        /// Builds a fresh alert in ZAS_NOTIFIED, unlocked, raised now plus offset, with an empty
        /// placeholder comment, user info and detector event; callers fill in zone, reason and
        /// initiator. The writing archive defaults to the camera's default archive name, or empty
        /// when there is none.
        /// </summary>
        private Alert MakeAlert(TimeSpan offset)
        {
            var alert = new Alert();
            alert.Id.value = Guid.NewGuid().ToByteArray();
            alert.RaisedAt.value = Utils.ToPosixString(DateTime.UtcNow.Add(offset));
            alert.Zone = string.Empty;
            alert.State.State = ZoneAlertState.ZAS_NOTIFIED;
            alert.State.AlertId = alert.Id;
            alert.State.Locked = false;
            alert.State.ChangedBy = string.Empty;
            alert.State.ChangedAt = alert.RaisedAt;
            alert.State.AlertZone = string.Empty;
            alert.Comment = new UserComment(new Notification.Guid(Guid.Empty.ToByteArray()), String.Empty, String.Empty, String.Empty, String.Empty,
                                            alert.RaisedAt, alert.RaisedAt, alert.RaisedAt,
                                            new CommentRectangle(), String.Empty, new Notification.Guid(Guid.Empty.ToByteArray()));
            alert.State.Comment = alert.Comment;
            alert.WritingArchiveSource = _camera.DefaultArchive != null ? _camera.DefaultArchive.Name : string.Empty;
            alert.UserInfo = new AlertUserInfo(string.Empty);
            // The placeholder detector event reuses the comment's Guid.Empty id and the raise
            // time.
            alert.DetectorEv = new DetectorEvent(alert.Comment.Id, string.Empty,
                                                 string.Empty, -1, string.Empty,
                                                 EAlertState.RAISED, new DetectorEventDetails.Rectangle[] { },
                                                 alert.RaisedAt);
            return alert;
        }

        // The camera's binding on the named archive (its first one for an empty name).
        internal static IArchiveBinding GetArchiveBinding(Camera camera, string archive)
        {
            // With an empty name the first archive in the camera's list matches. With no match or
            // no archives the result is null, which WriteArchive and IsArchiveAvailable accept.
            foreach (var a in camera.Archives)
                if (string.IsNullOrEmpty(archive) || a.Name == archive)
                    return a.GetBinding<IArchiveBinding>(camera.Name);
            return null;
        }

        /// <summary>
        /// One state-control client per storage access point value, created on first use and kept
        /// for the zone's lifetime; later calls only change its desired state.
        /// </summary>
        private readonly Dictionary<string, CommonNotification.StateControlClient> _writeControls = new Dictionary<string, CommonNotification.StateControlClient>();

        // Writing forced on or off: the storage sources of the binding switched through their state controls.
        internal void ForceWrite(IArchiveBinding ab, bool isOn)
        {
            foreach (var ap in ab.StorageAccessPoints)
            {
                if (string.IsNullOrEmpty(ap.Value)) continue;
                CommonNotification.StateControlClient sc;
                // The dictionary is locked only for lookup and insert; setting DesiredState
                // happens outside that lock.
                lock (_writeControls)
                    if (!_writeControls.TryGetValue(ap.Value, out sc))
                        _writeControls[ap.Value] = sc = new CommonNotification.StateControlClient(_nvrLogic.AdminHelper.RootContainer, ap.Value, null, Root.ClientID, ((Host)_camera.Host).Priority);
                sc.DesiredState = isOn ? CommonNotification.StateControlSwitch.On : CommonNotification.StateControlSwitch.Off;
            }
        }

        /// <summary>
        /// Counts write requests per archive: the change from 0 to 1 forces writing on, from 1 to 0
        /// forces it off, and other changes only adjust the count. Example: two alerts on one
        /// archive give counts 1 (switch on) and 2, then their releases give 1 (nothing) and 0
        /// (switch off). A release with no request gives -1, which is not stored, so the count
        /// stays 0 and nothing is switched.
        /// </summary>
        public void WriteArchive(IArchiveBinding ab, bool write)
        {
            if (ab == null)
                return;

            bool? trueForWriteFalseForNot = null;
            lock (_lockWriteArchive)
            {
                int count = 0;
                _writeArchive.TryGetValue(ab.Archive.Name, out count);
                count += write ? 1 : -1;
                if (count >= 0)
                    _writeArchive[ab.Archive.Name] = count;
                if (count == 1)
                {
                    if (write) 
                        trueForWriteFalseForNot = true;
                }
                if (count == 0 && !write)
                {
                    trueForWriteFalseForNot = false;
                }
            }
            // ForceWrite runs outside _lockWriteArchive, so that lock covers only the counting.
            if (trueForWriteFalseForNot != null)
            {
                Utils.Log("Write for archive {0} is switched {1}", ab.Archive.Name, trueForWriteFalseForNot.Value ? "on" : "off");
                ForceWrite(ab, trueForWriteFalseForNot.Value);
            }
        }

        /// <summary>
        /// A null binding counts as unavailable; otherwise the binding's own online flag decides.
        /// </summary>
        public bool IsArchiveAvailable(IArchiveBinding ab)
        {
            if (ab == null) return false;
            return ab.IsOnline;
        }

        /// <summary>
        /// Raises a manual alert from a user: it is built with EVENT_ALARM_MANUAL, enqueued, and
        /// locked at once by that user with both lock timers, so the raiser starts in review. The
        /// archive write request is taken before enqueueing and given back if EnqueueAlert throws
        /// TooManyAlertsPending; otherwise OnReacted releases it when the alert closes.
        /// </summary>
        public object[] RaiseAlert(string user)
        {
            Guid id;
            object[] notification;
            var ai = new AlertInfo(AlertInitiatorType.AIT_USER);
            ai.Alert = MakeAlert(TimeSpan.Zero);
            ai.Alert.State.ChangedBy = user;
            ai.Alert.ReasonMask = (int) AlertReason.EVENT_ALARM_MANUAL;
            ai.Alert.UserInfo.UserId = user;
            ai.Alert.Zone = _zoneName;
            ai.Alert.State.AlertZone = _zoneName;

            var ab = GetArchiveBinding(_camera, string.Empty);
            if (ab != null)
            {
                WriteArchive(ab, true);
                ai.OnReacted += (sender, ea) => WriteArchive(ab, false);
            }

            id = new Guid(ai.Alert.Id.value);
            lock (_lockThis)
            {
                try
                {
                    EnqueueAlert(ai);
                }
                catch (TooManyAlertsPending)
                {
                    if (ab != null)
                        WriteArchive(ab, false);
                    throw;
                }
                // EnqueueAlert already started the expiration timer. It stays, but OnAlertDead
                // ignores the alert while it is locked.
                ai.LockedBy = user;
                ai.ConditionalSwitcher = new TimeoutSwitcher(_sharedConfig.NvrLogic.ConditionalTTL, false, () => OnAlertUnlock(ai));
                ai.UnconditionalSwitcher = new TimeoutSwitcher(_sharedConfig.NvrLogic.UnconditionalTTL, false, () => OnAlertUnlock(ai));
            }
            Utils.Log("Zone {0}: alert {1} raised by user {2}", _zoneName, id, user);

            notification =  new object[] {ai.Alert, ai.Alert.State};
            // The full alert is saved and published after the lock is released; the caller gets
            // the alert and its state.
            SaveEvent(ai.Alert);
            PublishEvents(new object[] {ai.Alert});
            return notification;
        }

        /// <summary>
        /// Raises an alert from a rule for the given archive and alert zone, at now plus offset.
        /// Its reason mask is EVENT_ALARM_BY_RULE OR'ed with the event type. It is saved before it
        /// is enqueued, is not locked, and its expiration timer runs with RuleAlertTTL. Returns the
        /// new id.
        /// </summary>
        internal Notification.Guid RaiseAlertByRule(IEventsAdapter ev, string archive, string alertZone, TimeSpan offset)
        {
            var ai = new AlertInfo(AlertInitiatorType.AIT_RULE);
            ai.Alert = MakeAlert(offset);
            ai.Alert.Zone = alertZone;
            // The adapter must be a DetectorEventsAdapter; its original detector event travels
            // with the alert.
            ai.Alert.DetectorEv = ((DetectorEventsAdapter) ev).Original;
            ai.Alert.State.AlertZone = ai.Alert.Zone;
            ai.Alert.WritingArchiveSource = archive;
            ai.Alert.ReasonMask = (int) AlertReason.EVENT_ALARM_BY_RULE | ev.Type;
            SaveEvent(ai.Alert);

            var ab = GetArchiveBinding(_camera, archive);
            if (ab != null)
            {
                WriteArchive(ab, true);
                ai.OnReacted += (sender, ea) => WriteArchive(ab, false);
            }
            lock (_lockThis)
            {
                EnqueueAlert(ai);
            }
            PublishEvents(new object[] {ai.Alert});
            return ai.Alert.Id;
        }

        /// <summary>
        /// Called with _lockThis held.
        /// </summary>
        private void EnqueueAlert(AlertInfo ai)
        {
            if (ai.AlertInitiatorType == AlertInitiatorType.AIT_USER)
            {
                foreach (AlertInfo unUsed in _alerts.Values)
                {
                    if (ai.AlertInitiatorType == AlertInitiatorType.AIT_USER)
                    {
                        throw new TooManyAlertsPending();
                    }
                }
            }
            // Adds the alert under its id and starts its expiration timer with the TTL for its
            // initiator type; a duplicate id makes Dictionary.Add throw before any timer starts.
            var id = new Guid(ai.Alert.Id.value);
            _alerts.Add(id, ai);
            ai.ExpirationSwitcher = new TimeoutSwitcher(GetTimeout(ai), false, () => OnAlertDead(ai));
        }

        /// <summary>
        /// Rule alerts use RuleAlertTTL and user alerts UserAlertTTL, both read from the current
        /// shared config; any other initiator type throws InvalidAlertStateException.
        /// </summary>
        private TimeSpan GetTimeout(AlertInfo ai)
        {
            switch (ai.AlertInitiatorType)
            {
                case AlertInitiatorType.AIT_RULE:
                    return _sharedConfig.NvrLogic.RuleAlertTTL;
                case AlertInitiatorType.AIT_USER:
                    return _sharedConfig.NvrLogic.UserAlertTTL;
                default:
                    throw new InvalidAlertStateException();
            }
        }

        /// <summary>
        /// Expiration callback. It does nothing if the alert is already gone or is locked under
        /// review. Otherwise it marks the alert ZAS_REACTED with AS_UNDEFINED severity, fires
        /// OnReacted to release the archive, and removes the alert; the state is then saved and
        /// published outside the lock.
        /// </summary>
        private void OnAlertDead(AlertInfo ai)
        {
            Guid id;
            lock (_lockThis)
            {
                id = new Guid(ai.Alert.Id.value);
                if (!_alerts.ContainsKey(id) || ai.IsLocked)
                    return;
                ai.Alert.State.State = ZoneAlertState.ZAS_REACTED;
                ai.Alert.State.Severity = AlertSeverity.AS_UNDEFINED;
                ai.Alert.State.ChangedAt = new Notification.DateTime(Utils.ToPosixString(DateTime.UtcNow));
                ai.Reacted();
                RemoveAlert(id);
            }
            SaveEvent(ai.Alert.State);
            PublishEvents(new object[] {ai.Alert.State});
        }

        /// <summary>
        /// Callback for both lock timers. The first to fire clears the lock, disposes both timers
        /// so the other does not repeat the unlock, and restarts the expiration timer. Unlike an
        /// unlock through LockAlert, it also empties ChangedBy, which the LockedBy setter leaves in
        /// place, and it saves and publishes while still holding the lock.
        /// </summary>
        private void OnAlertUnlock(AlertInfo ai)
        {
            Guid id;
            lock (_lockThis)
            {
                id = new Guid(ai.Alert.Id.value);
                if (!_alerts.ContainsKey(id) || !ai.IsLocked)
                    return;

                DisposeAndNull(ref ai.ConditionalSwitcher);
                DisposeAndNull(ref ai.UnconditionalSwitcher);
                ai.LockedBy = null;
                Utils.Log("Zone {0}: alert {1} successfully unlocked by timeout", _zoneName, id);
                ai.ExpirationSwitcher = new TimeoutSwitcher(GetTimeout(ai), false, () => OnAlertDead(ai));

                ai.Alert.State.ChangedBy = string.Empty;
                SaveEvent(ai.Alert.State);
                PublishEvents(new object[] {ai.Alert.State});
            }
        }

        /// <summary>
        /// Both SaveEvent overloads hand the write to the robust ORM wrapper and log a reported
        /// failure with the zone name.
        /// </summary>
        private void SaveEvent(Alert ev)
        {
            _nvrLogic.RobustOrm.ExecuteMethod(orm => orm.InsertAlert(ev),
                                              e => Utils.Log("Zone {0}: Exception during saving Alert: {1}", _zoneName, e)
                                             );
        }

        private void SaveEvent(AlertState state)
        {
            _nvrLogic.RobustOrm.ExecuteMethod(orm => orm.InsertAlertState(state),
                                              e => Utils.Log("Zone {0}: Exception during saving Alert State: {1}", _zoneName, e)
                                             );
        }

        /// <summary>
        /// A null or empty array sends nothing and so does not advance the counter. An exception
        /// from building or sending is logged and swallowed, so a failed publish does not undo the
        /// state change already made.
        /// </summary>
        private void PublishEvents(object[] notification)
        {
            try
            {
                if (notification != null && notification.Length > 0)
                    _nvrLogic.EventSink.SendEvents(AddServerState(notification));
            }
            catch (Exception e)
            {
                Utils.Log("Zone {0}: Exception during PublishEvents(): {1}", _zoneName, e.Message);
            }
        }

        /// <summary>
        /// Prepends an EventsSynchronization and advances the counter by one per publish. Example:
        /// a counter at 1000 stamps the batch 1000 and leaves 1001. It takes _lockThis, which
        /// callers already holding it simply re-enter.
        /// </summary>
        private object[] AddServerState(object[] events)
        {
            var res = new List<object>();
            lock(_lockThis)
            {
                res.Add(new EventsSynchronization(_counter++));
            }
            res.AddRange(events);
            return res.ToArray();
        }

        /// <summary>
        /// Caller holds _lockThis. It disposes the timers and drops the entry, then clears the id
        /// from the active-alert lists; an unknown id is still logged and cleared.
        /// </summary>
        private void RemoveAlert(Guid guid)
        {
            AlertInfo info;
            if (_alerts.TryGetValue(guid, out info))
            {
                DisposeSwitchers(info);
                _alerts.Remove(guid);
            }
            Utils.Log("Zone {0}: alert {1} closed", _zoneName, guid);
            RemoveAlertId(guid);
        }

        /// <summary>
        /// Adds the id to the list for the event's Source and ObjectId, creating empty entries as
        /// needed.
        /// </summary>
        internal void RegisterAlert(IEventsAdapter ev, Guid id)
        {
            GetActiveAlertsBy(ev).Add(id);
        }

        /// <summary>
        /// True while any alert id is recorded for the event's source and object; the lookup
        /// creates empty entries when none exist yet.
        /// </summary>
        internal bool ContainsActiveAlert(IEventsAdapter ev)
        {
            return GetActiveAlertsBy(ev).Count != 0;
        }

        /// <summary>
        /// Searches every source and object list, because an alert does not record which list holds
        /// its id; emptied lists stay in place.
        /// </summary>
        private void RemoveAlertId(Guid id)
        {
            lock (_activeAlerts)
            {
                foreach (Dictionary<short, List<Guid>> camList in _activeAlerts.Values)
                    foreach (short dTz in camList.Keys)
                    {
                        if (camList[dTz].Contains(id))
                        {
                            Utils.Log("DetectorsRule {0}: Completed processing of alert {1}", this, id);
                            camList[dTz].Remove(id);
                        }
                    }
            }
        }

        #region Zone: the IDL's operations, over the lock-and-react review above

        /// <summary>
        /// Full JSON form of every open alert, without the sync counter.
        /// </summary>
        public AlertFull[] GetActiveAlerts()
        {
            var alerts = new List<AlertFull>();
            lock (_lockThis)
                foreach (var info in _alerts.Values)
                    alerts.Add(ToFull(info.Alert));
            return alerts.ToArray();
        }

        /// <summary>
        /// These IDL wrappers return true on success, and any failure reaches the client as the
        /// exception the wrapped method throws. Here the first item RaiseAlert returns is the
        /// alert.
        /// </summary>
        public bool RaiseUserAlert(string user, out AlertFull alert)
        {
            alert = ToFull((Alert)RaiseAlert(user)[0]);
            return true;
        }

        /// <summary>
        /// Starting a review is LockAlert with doLock set; the lock timeout it reports is dropped.
        /// </summary>
        public bool BeginAlertReview(Notification.Guid alertId, string user, out AlertFull alert)
        {
            Notification.TimeSpan timeout;
            alert = ToFull((Alert)LockAlert(alertId, user, true, out timeout)[0]);
            return true;
        }

        /// <summary>
        /// The renewed TTL returned by RenewLock is dropped.
        /// </summary>
        public bool ContinueAlertRewiew(Notification.Guid alertId, string user)
        {
            RenewLock(alertId, user);
            return true;
        }

        /// <summary>
        /// Cancelling is the unlock path of LockAlert, with the same checks and errors.
        /// </summary>
        public bool CancelAlertReview(Notification.Guid alertId, string user, out AlertFull alert)
        {
            Notification.TimeSpan timeout;
            alert = ToFull((Alert)LockAlert(alertId, user, false, out timeout)[0]);
            return true;
        }

        /// <summary>
        /// Turns the JSON comment into a UserComment: text from the "comment" key of its AnyValues
        /// (empty when missing), id from the JSON event or a new one, and the current time for all
        /// three timestamps. The ORM severity is cast through int to the NVRBL severity, so the
        /// mapping rests on the two enums' numeric values.
        /// </summary>
        public bool ReviewAlert(Notification.Guid aid, string user, garvito.ru.ORM.AlertSeverity severity, JsonEvent comment, out AlertFull alert)
        {
            var values = string.IsNullOrEmpty(comment.AnyValues) ? new Dictionary<string, object>() : EventTypes.GetAnyValues(comment);
            object text;
            values.TryGetValue("comment", out text);
            var now = new Notification.DateTime(Utils.ToPosixString(DateTime.UtcNow));
            var userComment = new UserComment(new Notification.Guid(comment.Id.value ?? Guid.NewGuid().ToByteArray()), comment.ObjectId ?? string.Empty,
                string.Empty, user, text == null ? string.Empty : text.ToString(), now, now, now, new CommentRectangle(), string.Empty,
                new Notification.Guid(Guid.Empty.ToByteArray()));
            alert = ToFull((Alert)ReactAlert(aid, user, (AlertSeverity)(int)severity, userComment)[0]);
            return true;
        }

        // Operations no client of the repo calls.
        public void RaiseSystemAlert(RaiseAlertData data) { throw new BAD_OPERATION(0, CompletionStatus.Completed_No); }
        public void CloseSystemAlert(CloseAlertData data) { throw new BAD_OPERATION(0, CompletionStatus.Completed_No); }
        public void PingAlert(string archive, string client) { throw new BAD_OPERATION(0, CompletionStatus.Completed_No); }

        // An alert and its state as the JSON events the clients read (044 Alert).
        internal static AlertFull ToFull(Alert a)
        {
            // The alert event carries reason mask, initiator and writing archive in AnyValues;
            // initiator_type is always 0 here.
            var alert = new JsonEvent { Id = a.Id, Type = JsonEventType.JE_Alert, Timestamp = a.RaisedAt, ObjectId = a.Zone,
                AnyValues = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object> { { "reason_mask", a.ReasonMask },
                    { "initiator", a.UserInfo.UserId }, { "initiator_type", 0 }, { "writing_archive_source", a.WritingArchiveSource } }) };
            // The state event uses the alert's id with the state's change time, and stores state
            // and severity as their numeric enum values.
            var state = new JsonEvent { Id = a.Id, Type = JsonEventType.JE_AlertState, Timestamp = a.State.ChangedAt, ObjectId = a.Zone,
                AnyValues = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object> { { "alert_id", new Guid(a.Id.value).ToString() },
                    { "state", (int)a.State.State }, { "severity", (int)a.State.Severity }, { "changed_by", a.State.ChangedBy } }) };
            // One empty event fills the three remaining AlertFull slots.
            var none = new JsonEvent { Id = new Notification.Guid(Guid.Empty.ToByteArray()), ObjectId = string.Empty, AnyValues = "{}", BlobData = new byte[0] };
            return new AlertFull(alert, state, none, none, none);
        }

        #endregion

        /// <summary>
        /// Example: the first event from source S with object 3 adds an entry for S holding an
        /// empty list under 3, and returns that list.
        /// </summary>
        private List<Guid> GetActiveAlertsBy(IEventsAdapter ev)
        {
            Dictionary<short, List<Guid>> getDevice;
            if (!_activeAlerts.TryGetValue(ev.Source, out getDevice))
            {
                getDevice = new Dictionary<short, List<Guid>>();
                _activeAlerts.Add(ev.Source, getDevice);
            }
            List<Guid> devTimezone;
            if (!getDevice.TryGetValue(ev.ObjectId, out devTimezone))
            {
                devTimezone = new List<Guid>();
                getDevice.Add(ev.ObjectId, devTimezone);
            }
            return devTimezone;
        }
    }
}
