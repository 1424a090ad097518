/*
 * Keeps an in-memory list of a host's alerts that are not yet closed and tells subscribers when
 * any of them change. The list is rebuilt in full from the logic server's active alerts at
 * construction (if the server is already started), whenever the server starts, and whenever the
 * event consumer reconnects. Between rebuilds, single alert events from the multiplexer
 * subscription are merged into it. Each batch is merged under _lock, and the alerts it changed are
 * then announced on a thread-pool thread through AlertStateChanged and to the camera's zone.
 * QueryAlerts reads history from the event database on its own and never touches the list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using IDL = garvito.ru.ORM;
using IdlNotification = garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class AlertsManager : ReadAlertsConverter, IAlertsManager
    {
        private readonly Host _node;
        /// <summary>
        /// Holds only alerts whose state is not Closed; every access goes through _lock.
        /// </summary>
        private readonly List<Alert> _alerts;
        private EventReceiver.Subscription _alertsSubscription;
        private EventHandler<AlertFullEventArgs> _alertEventHandler;
        private readonly object _lock = new object();

        public AlertsManager(Host node)
        {
            this._node = node;
            _alerts = new List<Alert>();
            _alertEventHandler = onAlertFullEvent;
            _node.MultiplexerEvents.Consumer.Reconnected += reconnected;
            // The subscription is made before the first synchronization, so live alert events are
            // already being merged while the active-alert snapshot loads.
            _alertsSubscription = node.MultiplexerEvents.Subscribe(node.Name, _alertEventHandler);
            _node.LogicServer.IsStartedChanged += logicServerIsStartedChanged;
            if (_node.LogicServer.IsStarted)
                synchronizeAlerts();
        }

        private void logicServerIsStartedChanged(object sender, System.EventArgs e)
        {            
            if(_node.LogicServer.IsStarted)
                synchronizeAlerts();
        }

        public IEnumerable<IAlert> ActiveAlerts
        {
            get
            {
                // Returns a copy taken under the lock, so callers can enumerate it while events
                // keep changing the list.
                lock (_lock)
                    return new List<IAlert>(_alerts);
            }
        }

        /// <summary>
        /// This is an iterator, so the database query runs only when enumeration starts; if
        /// ReadAlerts fails, the error is logged and the sequence is empty.
        /// </summary>
        public IEnumerable<IAlert> QueryAlerts(IEnumerable<string> zoneNames, TimeRange rangeRaised)
        {
            IDL.AlertFull[] fullAlerts = new IDL.AlertFull[]{};
            _node.EventDatabase.ExecuteMethod(eventDatabase =>
                {
                    var filter = new AlertsSearchFilter
                                        {
                                            subjects = zoneNames,
                                            values = new string[]{ },
                                            texts = new string[] {  }
                                        };

                    // Produces a JSON object whose "filters" key holds a one-element array with
                    // the zone-name filter and empty value and text lists.
                    var filters = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, IEnumerable<AlertsSearchFilter>> { { "filters" , new[] { filter } } });  
                    fullAlerts = ConvertReadAlertsResult(
                        eventDatabase.ReadAlerts(
                            new IdlNotification.Guid(Guid.NewGuid().ToByteArray()),
                            new IdlNotification.TimeRange(
                                new IdlNotification.DateTime(rangeRaised.Begin.ToPosixString()),
                                new IdlNotification.DateTime(rangeRaised.End.ToPosixString())),
                            filters, 
                            10*1000, 
                            0,
                            true));
            },
            e=> Log.Error(e, "Can't execute ReadAlerts"));

            foreach (var alert in fullAlerts)
            {
                yield return new Alert(alert);
            }
        }

        public event EventHandler<AlertEventArgs> AlertStateChanged;

        public void Dispose()
        {
            // Taking the lock makes teardown wait for any merge in progress before the handlers
            // are detached.
            lock (_lock)
            {
                _node.LogicServer.IsStartedChanged -= logicServerIsStartedChanged;
                _node.MultiplexerEvents.Consumer.Reconnected -= reconnected;
                _alertsSubscription.Dispose();
            }
        }

        /// <summary>
        /// A full resync empties the list and replays every active alert through the same merge
        /// path, so each one is announced again as changed. If the logic call fails, the list stays
        /// empty and only a warning is logged.
        /// </summary>
        private void synchronizeAlerts()
        {
            Log.Debug("Begin alerts syncronization for all zones of node: {0}", _node.Name);

            lock (_lock)
            {
                _alerts.Clear();
            }

            _node.LogicServer.ExecuteMethod(
                logic => onAlertFullEvents(logic.GetActiveAlerts()),
                e => Log.Warn(e, "Couldn't get active alerts. Possible reason is nvr logic is dead or hanged up. Message: {0}", e.Message ));
        }

        private void onAlertFullEvent(object sender, AlertFullEventArgs args)
        {
            OnAlertFullEvent(args.Alert);
        }

        internal void OnAlertFullEvent(IDL.AlertFull alert)
        {
            onAlertFullEvents(new[]{ alert });
        }

        private void onAlertFullEvents(IEnumerable<IDL.AlertFull> fullAlerts)
        {
            foreach (var alert in fullAlerts)
            {
                var alert_tmp = alert;
                Log.Debug("Server sended some event for alert: {0} for camera: {1}", new Guid(alert_tmp.Alert.Id.value).ToString(), alert_tmp.Alert.ObjectId);
            }

            // Changed alerts are collected inside the lock but announced only after it is
            // released.
            var changed = new List<IAlert>();
            lock (_lock)
            {
                foreach (var alert in fullAlerts)
                {
                    var event_info = alert.Alert;
                    var event_any_values = EventTypes.GetAnyValues(event_info); 
                    var reasonMask = Convert.ToInt32(event_any_values["reason_mask"]);
                    // Skips alerts whose reason_mask shares no bit with 20: a mask of 4 gives 4 &
                    // 20 = 4 and is processed, while 8 gives 8 & 20 = 0 and is ignored.
                    if ((reasonMask & 20) == 0) continue;

                    var alertId = new Guid(event_info.Id.value);
                    var obsoleteAlert = _alerts.Find(a => a.Id == alertId);
                    if (obsoleteAlert == null)
                    {
                        Log.Debug("alert {0} has been raised for zone {1}", alertId, event_info.ObjectId);
                        obsoleteAlert = new Alert(alert);
                        changed.Add(obsoleteAlert);
                        // An unknown alert that arrives already closed is still announced as
                        // changed but is not stored.
                        if (obsoleteAlert.State == AlertState.Closed)
                        {
                            Log.Warn("Logic error: alert {0} for zone {1} not in the map but should be. It's new state is closed. It will not be added", obsoleteAlert.Id, event_info.ObjectId);
                        }
                        else
                        {
                            _alerts.Add(obsoleteAlert);
                        }
                    }
                    else
                    {
                        Log.Debug("alert {0} state has been changed to {2} for zone {1}", alertId, event_info.ObjectId, obsoleteAlert.State.ToString());
                        // AttachInfo returning false means this state was already applied, so no
                        // announcement is made. The closure check below still runs either way.
                        if (obsoleteAlert.AttachInfo(alert.State, alert.UserComment))
                            changed.Add(obsoleteAlert);
                        else
                            Log.Debug("state of alert {0} already has been updated", obsoleteAlert.Id.ToString());

                        // check should we remove alert or not
                        if (obsoleteAlert.State == AlertState.Closed)
                        {
                            _alerts.Remove(obsoleteAlert);
                        }
                    }
                } // foreach
            }

            // Notifications run on the thread pool, outside _lock, so handlers cannot stall
            // merging. Announcements from different batches may therefore arrive in any order.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                var temp = AlertStateChanged;
                if (temp != null)
                {
                    foreach (var a in changed)
                    {
                        Log.Debug("alert {0} changed state to {1}, timestamp: {2}", a.Id.ToString(), a.State, a.ClassifiedAt);
                        temp(this, new AlertEventArgs(a));
                    }
                }
                else
                {
                    Log.Debug("no subscribers for AlertStateChanged event");
                }

                foreach (var chAlert in changed)
                {
                    // A zone is notified only when the camera is found by name and its Zone is the
                    // concrete Zone type.
                    var camera = _node.Cameras.Lookup(chAlert.CameraName);
                    if (camera != null)
                    {
                        var zone = camera.Zone as Zone;
                        if (zone != null)
                            zone.SendObsoleteZoneAlerEvent(chAlert);
                    }
                }
            });
        }

        /// <summary>
        /// After the event consumer reconnects, the whole list is rebuilt from the logic server.
        /// </summary>
        private void reconnected(object sender, EventArgs e)
        {
            synchronizeAlerts();
        }
    }
}
