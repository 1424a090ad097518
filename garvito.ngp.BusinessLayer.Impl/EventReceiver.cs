/*
 * Receives event batches and cache snapshots from an ActiveConsumer. It converts each event body
 * into a typed EventArgs and delivers it to handlers registered per EventArgs type and per source
 * name. processEvent is the single conversion path: it inspects the body type and any JSON values,
 * picks the source key, and calls an EventVisitor. SendEventVisitor forwards the arguments to live
 * handlers through sendEvent, while CacheEventVisitor records the same arguments in _eventsCache.
 * Subscribe adds a handler and then schedules a replay of that source's cached arguments of the
 * handler's type, which ReceiveEvent runs. Handler tables, the cache and the IP-device timestamp
 * map each use their own lock.
 */
using garvito.ru.ORM;
using System;
using System.Collections.Generic;
using garvito.ru.MMSS.Storage_package;
using garvito.ru.Notification;
using Guid = System.Guid;
using garvito.ru.InfraServer;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Archive;
using Common = garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.MMSS;
using garvito.ru.Equipment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonNotification;
using DateTime = System.DateTime;

namespace garvito.ngp.BusinessLayer.Impl {
    public class EventReceiver  : IDisposable {
        private CommonNotification.ActiveConsumer _activeConsumer;
        private readonly SendEventVisitor _sendVisitor;
        /// <summary>
        /// Last accepted timestamp per equipment unit id, read and written only inside IsValid
        /// under _lockThis.
        /// </summary>
        private Dictionary<string, DateTime> _timestamps = new Dictionary<string, DateTime>();
        private object _lockThis = new object();
        private readonly object _cacheGuard = new object();
        /// <summary>
        /// Cached event arguments keyed first by source (access point) and then by the tag the
        /// cache update used for the item; guarded by _cacheGuard and only ever added to or
        /// overwritten here, never pruned.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Object>> _eventsCache;
        /// <summary>
        /// Maps each registered EventArgs type T to a Dictionary&lt;string,
        /// EventHandler&lt;T&gt;&gt; of source to combined handler; stored as Object because the
        /// value type differs per T, and GetDictionary casts it back.
        /// </summary>
        private Dictionary<Type, Object> _dictDict = new Dictionary<Type, Object>();

        public EventReceiver(ActiveConsumerFactory eventConsumerFactory) {
            _eventsCache = new Dictionary<string, Dictionary<string, object>>();
            _sendVisitor = new SendEventVisitor(this);            
            _activeConsumer = eventConsumerFactory.Create();

            // Every EventArgs type used with Subscribe or sendEvent must be registered here,
            // because GetDictionary indexes _dictDict directly and the dictionary indexer throws
            // KeyNotFoundException for an unregistered type.
            RegisterType<MaskedEventArgs>();
            RegisterType<DetectorEventArgs>();
            RegisterType<AlertFullEventArgs>();
            RegisterType<ZoneStateEventArgs>();
            RegisterType<StateControlChangeEventArgs>();
            RegisterType<EquipmentStateControlChangeEventArgs>();
            RegisterType<DiscardedSamplesEventArgs>();
            RegisterType<ArchiveRecordStateEventArgs>();
            RegisterType<VolumeHealthEventArgs>();
            RegisterType<TrackChangedEventArgs>();
            RegisterType<InfraItemStatusArgs>();
            RegisterType<garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationStateEventArgs>();
            RegisterType<garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationProgressChangeEventArgs>();
            RegisterType<SystemEventArgs>();
            RegisterType<EndpointsStatisticsEventArgs>();
            RegisterType<JoystickStateEventArgs>();
            RegisterType<DeviceNodeOperationEventArgs>();
            RegisterType<GrpcEventReceivedEventArgs>();
            RegisterType<CounterEventArgs>();

            Load<JsonEvent>();
            Load<DiscardedSamplesEvent>();

            // Handlers are attached only after all types are registered, so dispatch never meets a
            // missing table, and before SyncCache, so anything SyncCache raises through these
            // events is handled.
            _activeConsumer.Receive += ReceiveEvent;
            _activeConsumer.ReceiveCacheUpdate += ReceiveCacheUpdateEvent;
            _activeConsumer.SyncCache();
        }

        void Load<T>() {
            System.Reflection.Assembly.GetAssembly(typeof(T));
        }

        /// <summary>
        /// Passes the supplier name straight to the consumer; the constructor has already wired
        /// both event handlers.
        /// </summary>
        public void Run(string eventSupplier) {
            _activeConsumer.Run(eventSupplier);
        }

        public CommonNotification.ActiveConsumer Consumer {
            get { return _activeConsumer; }
        }

        #region Types support
        /// <summary>
        /// Replaces any table already stored for T with a new empty one, so registering a type
        /// twice drops its existing subscriptions.
        /// </summary>
        void RegisterType<T>() where T : EventArgs {
            _dictDict[typeof(T)] = new Dictionary<string, EventHandler<T>>();
        }

        /// <summary>
        /// The as cast matches because RegisterType&lt;T&gt; stores exactly a Dictionary&lt;string,
        /// EventHandler&lt;T&gt;&gt; under typeof(T).
        /// </summary>
        Dictionary<string, EventHandler<T>> GetDictionary<T>() where T : EventArgs {
            return _dictDict[typeof(T)] as Dictionary<string, EventHandler<T>>;
        }

        #endregion



        /// <summary>
        /// Collects matching items while holding _cacheGuard and invokes the handler only after
        /// releasing it, so handler code never runs under the cache lock. Items whose runtime type
        /// is not T are skipped, and a source with no cache entry produces no call. Unlike
        /// sendEvent, the sender passed here is this EventReceiver rather than the source string.
        /// </summary>
        private void doSendCache<T>(string source, EventHandler<T> handler) where T : EventArgs {
            List<T> lst = new List<T>();

            lock (_cacheGuard) {
                Dictionary<string, Object> cache;
                if (!_eventsCache.TryGetValue(source, out cache))
                    return;

                foreach (var item in cache.Values)
                    if (item is T)
                        lst.Add((T)item);
            }

            foreach (var item in lst) {
                handler(this, item);
            }
        }


        #region Subscribe

        /// <summary>
        /// Locks the per-type table itself, the same object that sendEvent and DoUnsubscribe lock.
        /// A second handler for the same source is combined into one multicast delegate; the
        /// returned Subscription removes this handler again.
        /// </summary>
        static Subscription DoSubscribe<T>(string source, EventHandler<T> handler, Dictionary<string, EventHandler<T>> dict) where T : EventArgs {
            lock (dict) {
                if (!dict.ContainsKey(source))
                    dict.Add(source, handler);
                else
                    dict[source] = dict[source] + handler;
            }
            return new Subscription(() => DoUnsubscribe(source, handler, dict));
        }

        /// <summary>
        /// Compares the prospective handler with each entry of the multicast invocation list by
        /// delegate equality; a null broadcaster counts as not registered.
        /// </summary>
        public static bool IsEventHandlerRegistered<T>(EventHandler<T> prospectiveHandler, EventHandler<T> broadcuster) where T : EventArgs {
            if (broadcuster != null) {
                foreach (var existingHandler in broadcuster.GetInvocationList()) {
                    if (existingHandler.Equals(prospectiveHandler)) {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Removing the last handler leaves the key mapped to null rather than deleting it, which
        /// sendEvent treats as no subscribers; removing a handler that was never added leaves the
        /// delegate unchanged.
        /// </summary>
        static void DoUnsubscribe<T>(string source, EventHandler<T> handler, Dictionary<string, EventHandler<T>> dict) where T : EventArgs {
            lock (dict) {
                if (dict.ContainsKey(source))
                    dict[source] = dict[source] - handler;
            }
        }

        /// <summary>
        /// The handler is registered before the replay is scheduled, so it can receive live events
        /// for the source before the cached replay runs.
        /// </summary>
        public Subscription Subscribe<T>(string source, EventHandler<T> handler) where T : EventArgs {
            var result = DoSubscribe(source, handler, GetDictionary<T>());

            // ReceiveEvent runs this wrapper only when it arrives as the single event of a batch;
            // inside a larger batch processEvent matches none of its type checks, logs it as
            // unknown and the replay does not happen.
            _activeConsumer.ScheduleServiceEvent(new SendCacheForObjectEvent(() => doSendCache(source, handler)));
            return result;
        }

        /// <summary>
        /// Handle returned by Subscribe; the first Dispose runs the unsubscribe action and clears
        /// it, so later Dispose calls do nothing.
        /// </summary>
        public class Subscription : IDisposable {
            private System.Action _disposeAction;

            internal Subscription(System.Action disposeAction) {
                _disposeAction = disposeAction;
            }

            public void Dispose() {
                if (_disposeAction != null) {
                    _disposeAction();
                    _disposeAction = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// The handler is read under the table lock and invoked after the lock is released; because
        /// delegates are immutable, a concurrent subscribe or unsubscribe cannot alter the
        /// invocation list being called. Handlers receive the source string as sender.
        /// </summary>
        private void sendEvent<T>(string source, T e) where T : EventArgs {
            EventHandler<T> handler;
            var dictionary = GetDictionary<T>();

            lock (dictionary) dictionary.TryGetValue(source, out handler);
            if (handler != null)
                handler(source, e);
        }


        /// <summary>
        /// Carries the cache replay closure built in Subscribe through the consumer's event stream
        /// to ReceiveEvent.
        /// </summary>
        private class SendCacheForObjectEvent {
            public delegate void ProcessCacheDelegate();
            public ProcessCacheDelegate send;

            public SendCacheForObjectEvent(ProcessCacheDelegate s) {
                send = s;
            }            
        }




        /// <summary>
        /// Live-delivery visitor: each method forwards the converted arguments to the handlers
        /// subscribed for that source and argument type.
        /// </summary>
        private class SendEventVisitor : EventVisitor {
            private EventReceiver _parent;

            public SendEventVisitor(EventReceiver parent) {
                _parent = parent;
            }
            #region EventVisitor
            public void GrpcRetranslatedEvent(string id, GrpcEventReceivedEventArgs ge)
            {
                _parent.sendEvent(id, ge);
            }
            public void MaskedEvent(string id, MaskedEventArgs me)
            {
                _parent.sendEvent(id, me);
            }
            public void DetectorEvent(string id, DetectorEventArgs de)
            {
                _parent.sendEvent(id, de);
            }
            public void StateChanged(string id, StateControlChangeEventArgs se)
            {
                _parent.sendEvent(id, se);
            }
            /// <summary>
            /// Only IP device state events pass through IsValid, so a stale or repeated state for a
            /// unit never reaches subscribers; the cache visitor stores these events unfiltered.
            /// </summary>
            public void IpDeviceState(string id, EquipmentStateControlChangeEventArgs ee)
            {
                if (!_parent.IsValid(ee)) 
                    return;
                            
                _parent.sendEvent(id, ee);
            }
            public void AlertEvent(string id, AlertFullEventArgs ze)
            {
                _parent.sendEvent(id, ze);
            }
            public void ZoneStateEvent(string id, ZoneStateEventArgs args) {
                _parent.sendEvent(id, args);
            }
            public void ArchiveRecordStateEvent(string id, ArchiveRecordStateEventArgs re)
            {
                _parent.sendEvent(id, re);
            }

            public void VolumeHealthEvent(string id, VolumeHealthEventArgs fe)
            {
                _parent.sendEvent(id, fe);
            }

            public void TrackChangedEvent(string id, TrackChangedEventArgs tc)
            {
                _parent.sendEvent(id, tc);
            }

            public void DiscardedSamplesEvent(string id, Archive.DiscardedSamplesEventArgs ds)
            {
                _parent.sendEvent(id, ds);
            }
            public void InfraItemStatusEvent(string id, InfraItemStatusArgs ii)
            {
                _parent.sendEvent(id, ii);
            }
            public void ReplicationStateChangedEvent(string id, garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationStateEventArgs rs)
            {
                _parent.sendEvent(id, rs);
            }
            public void ReplicationProgressChangedEvent(string id, garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationProgressChangeEventArgs rs)
            {
                _parent.sendEvent(id, rs);
            }
            public void SystemEvent(string id, SystemEventArgs args)
            {
                _parent.sendEvent(id, args);
            }
            /// <summary>
            /// Endpoint statistics carry no source id, so they are delivered under the fixed
            /// ENDPOINTS_STATISTICS_EVENT key, which subscribers must use as their source.
            /// </summary>
            public void EndpointsStatisticsEvent(EndpointsStatisticsEventArgs args) {                
                _parent.sendEvent(EndpointsStatisticsEventArgs.ENDPOINTS_STATISTICS_EVENT, args);
            }
            public void JoystickEvent(string id, JoystickStateEventArgs args)
            {
                _parent.sendEvent(id, args);
            }
            public void DeviceNodeOperationEvent(string id, DeviceNodeOperationEventArgs args) {
                _parent.sendEvent(id, args);
            }
            public void CounterEvent(string id, CounterEventArgs args) {
                _parent.sendEvent(id, args);
            }
            #endregion

        }
        /// <summary>
        /// Converts each event body in order and calls at most one visitor method per body, none
        /// for skipped, ignored or unknown bodies. The body type is tested in a fixed sequence and
        /// each handled branch continues to the next event. Nothing here catches exceptions, so a
        /// missing required JSON value or a failed conversion aborts the rest of the batch and
        /// propagates to the caller.
        /// </summary>
        private static void processEvent(_Event[] eventss, EventVisitor visitor) {
            var cnt = eventss.Length;
            for (int i = 0; i < cnt; i++) {
                var ev = eventss[i].Body;

                if (ev is SItemStatus) {
                    var ss = (SItemStatus)ev;
                    // Infrastructure item status is keyed by the item name.
                    visitor.InfraItemStatusEvent(ss.ItemName, new InfraItemStatusArgs(ss));
                    continue;
                }

                if (ev is AlertFull) {
                    var alert = (AlertFull)ev;
                    Log.Debug("AlertFull has been catched for alert: {0}", new Guid(alert.Alert.Id.value).ToString());
                    // Alerts are routed to the parent of the alert's parsed object name, not to
                    // the object itself.
                    visitor.AlertEvent(ObjectName.Parse(alert.Alert.ObjectId).ObjectParent, new AlertFullEventArgs(alert));
                    continue;
                }
                if (ev is WrappedGRPCEvents)
                {
                    var wrappedEvnt = (WrappedGRPCEvents)ev;

                    // Wrapped gRPC events are delivered together as one argument keyed by the
                    // event database name.
                    visitor.GrpcRetranslatedEvent(wrappedEvnt.EventDatabaseName, new GrpcEventReceivedEventArgs(wrappedEvnt.events));
                    continue;
                }

                if (ev is JsonEvent evt) {
                    // Endpoint statistics are converted directly from the event and skip
                    // GetAnyValues, so the values dictionary is never built for them.
                    if (evt.Type == JsonEventType.ESTESystemEndpointStatistics) {
                        var args = EventTypes.ConvertJsonEventToEndpointStatisticsEvent(evt);
                        visitor.EndpointsStatisticsEvent(args);
                        continue;
                    }

                    // The cases below read values with the dictionary indexer, so a required key
                    // that is absent throws KeyNotFoundException.
                    Dictionary<string, Object> values = EventTypes.GetAnyValues(evt);
                    switch (evt.Type) {
                        case JsonEventType.ConnectState:
                            {
                                // state: Int32 ─ статус связи с IP-устройством, возможные варианты:
                                // 	0 ─ не установлен (не идёт опрос);
                                // 	1 ─— установлен (IP-устройство доступно).
                                var state = Convert.ToBoolean(values["state"]) ? ArchiveState.Ok : ArchiveState.None;
                                // Convert.ToBoolean maps any nonzero state to Ok, not just 1, and
                                // zero to None; the event's object id serves both as the source
                                // key and as the record id.
                                visitor.ArchiveRecordStateEvent(evt.ObjectId, new ArchiveRecordStateEventArgs(evt.ObjectId, state));
                            }
                            break;
                        case JsonEventType.VolumeHealthChanged:
                            {
                                // The raw health integer is cast to the MMSS enum and then mapped
                                // by EventTypes.Transform to the state passed on.
                                var state = EventTypes.Transform((ru.MMSS.EVolumeHealth)System.Convert.ToInt32(values["health"]));
                                visitor.VolumeHealthEvent(evt.ObjectId, new VolumeHealthEventArgs(evt.Timestamp.value, evt.ObjectId, values["volume_id"].ToString(), state));
                            }
                            break;
                        // The state integer is cast to EIpDeviceState without a range check, and
                        // the whole values dictionary travels with the arguments.
                        case JsonEventType.IpDeviceState:
                            {
                                /*
                                    IP-устройство:
                                    что: сигнал о переводе IP-устройства в состояние «Доступно» или «Недоступно»;
                                    источник: Камера-устройство;
                                    объект наблюдения: IP-устройство;
                                    чувствительность: 2;
                                    надежность: 4;
                                    сообщение:
                                        state: Int32 ─ состояние устройства, возможные варианты:
                                                2 ─ устройство доступно;
                                                3 ─ устройство недоступно.
                                */
                                visitor.IpDeviceState(evt.ObjectId,
                                    new EquipmentStateControlChangeEventArgs(
                                            evt.ObjectId,
                                            (EIpDeviceState)Convert.ToInt32(values["state"]),
                                            Utils.ParsePosixTime(evt.Timestamp.value),
                                            values
                                        )
                                    );
                            }
                            break;
                        case JsonEventType.GPIoUnitState:
                            {
                                // Only zero means Off; any other state value, such as 1 or 2,
                                // yields On.
                                var state = Convert.ToInt32(values["state"]) == 0 ? StateControlSwitch.Off : StateControlSwitch.On;
                                visitor.StateChanged(evt.ObjectId,
                                    new StateControlChangeEventArgs
                                    (
                                        state,
                                        new Guid(evt.Id.value),
                                        Utils.ParsePosixTime(evt.Timestamp.value)
                                    )
                                );
                            }
                            break;
                        case JsonEventType.DetectorEvent:
                            {
                                var detectorType = values["detector_type"].ToString();
                                var args = EventTypes.ConvertJsonEventToDetectorEventArgs(evt, values);

                                // NodeEvent detections go to the event's object id and skip the
                                // static-object phase check below.
                                if (detectorType == "NodeEvent")
                                    visitor.DetectorEvent(evt.ObjectId, args);
                                else {
                                    // A static object detection still in the Waiting phase is
                                    // dropped: break leaves the switch and no visitor method is
                                    // called.
                                    if (args.Type == DetectorType.StaticObjectDetected)
                                        if (Convert.ToInt32(values["phase"]) == (int)EDetectionPhase.Waiting)
                                            break;

                                    // The listed_face_detected, listed_lpr_detected and Ray types
                                    // are keyed by the event's object id; every other detector
                                    // type is keyed by origin_id, which must then be present.
                                    if (detectorType == "listed_face_detected" || detectorType == "listed_lpr_detected" || detectorType == "Ray") {
                                        visitor.DetectorEvent(evt.ObjectId, args);
                                    } else {
                                        var sourceId = values["origin_id"].ToString();
                                        visitor.DetectorEvent(sourceId, args);
                                    }
                                }
                            }
                            break;
                        case JsonEventType.MaskedEvent:
                            {
                                visitor.MaskedEvent(evt.ObjectId, new MaskedEventArgs(evt.ObjectId, values));
                            }
                            break;
                        case JsonEventType.ZoneState:
                            {
                                var ze = EventMapper.Create<EventList.ArmState>(evt, values);
                                // The initiator is kept only for a Reset state; for any other
                                // state it becomes an empty string.
                                var initiator = ze.state == EZoneState.Reset ? ze.initiator : string.Empty;
                                visitor.ZoneStateEvent(evt.ObjectId, new ZoneStateEventArgs(evt.ObjectId, new ZoneState(ze.state, initiator), Utils.ParsePosixTime(evt.Timestamp.value)));
                            }
                            break;
                        case JsonEventType.ObjectCounterEvent: {
                            // The inner switch picks the concrete event by the numeric type value;
                            // unrecognized types fall to default and produce no call.
                            EJEInternalType type = (EJEInternalType)System.Convert.ToInt32(values["type"]);

                            switch (type) {
                                case EJEInternalType.ObjectCounterChange: {
                                    // The three cause_* values are optional and default to
                                    // Guid.Empty or an empty string; every other key read here is
                                    // required.
                                    CounterEventArgs args = new CounterEventArgs(Utils.ParsePosixTime(evt.Timestamp.value),
                                        Guid.Parse(values["id"].ToString()),
                                        values["name"].ToString(),
                                        (CounterEventArgs.EReason)System.Convert.ToInt32(values["reason"]),
                                        System.Convert.ToUInt64(values["increase"]),
                                        System.Convert.ToUInt64(values["decrease"]),
                                        System.Convert.ToBoolean(values["active"]),
                                        values.ContainsKey("cause_event_id") ? Guid.Parse(values["cause_event_id"].ToString()) : Guid.Empty,
                                        values.ContainsKey("cause_event_source") ? values["cause_event_source"].ToString() : string.Empty,
                                        values.ContainsKey("cause_event_camera") ? values["cause_event_camera"].ToString() : string.Empty);
                                    visitor.CounterEvent(evt.ObjectId, args);
                                } break;
                                case EJEInternalType.ReplicationStateChanged: {
                                    // The event timestamp is parsed, converted to a TimestampQword
                                    // value and cast to long for the replication state arguments.
                                    visitor.ReplicationStateChangedEvent(evt.ObjectId, new garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationStateEventArgs(EventTypes.Transform((ru.MMSS.EReplicationState)System.Convert.ToInt32(values["state"])),
                                        (long)garvito.ngp.mmss.Monitor.TimestampQword.Convert(Utils.ParsePosixTime(evt.Timestamp.value))));
                                }
                                break;
                                case EJEInternalType.ReplicationStateProgress: {
                                    // All three times arrive as values entries, are turned into
                                    // strings and parsed with Utils.ParsePosixTime.
                                    visitor.ReplicationProgressChangedEvent(evt.ObjectId, new garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationProgressChangeEventArgs(Utils.ParsePosixTime(System.Convert.ToString(values["progressTime"])),
                                        Utils.ParsePosixTime(System.Convert.ToString(values["beginTime"])),
                                        Utils.ParsePosixTime(System.Convert.ToString(values["endTime"])),
                                        EventTypes.Transform((ru.MMSS.EBackupProgressState)System.Convert.ToInt32(values["state"]))));
                                }
                                break;
                                case EJEInternalType.JoysticWebapi: {
                                    // Both buttons and axes are optional; an absent key leaves
                                    // that part of joyArgs as the constructor set it.
                                    JoystickStateEventArgs joyArgs = new JoystickStateEventArgs();

                                    Object tmp;
                                    if (values.TryGetValue("buttons", out tmp)) {
                                        // buttons holds a JSON array of integers as text, which is
                                        // deserialized again here.
                                        joyArgs.PressedButtons = JsonConvert.DeserializeObject<List<Int32>>(System.Convert.ToString(tmp));
                                    }
                                    
                                    if (values.TryGetValue("axes", out tmp)) {
                                        List<Dictionary<string, object>> axes = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(System.Convert.ToString(tmp));
                                        if (axes != null) {
                                            foreach (var dict in axes) {
                                                // An axis entry is added only if it has name, value
                                                // and type; incomplete entries are skipped silently.
                                                if (dict.TryGetValue("name", out var xName) &&
                                                    dict.TryGetValue("value", out var xVal) &&
                                                    dict.TryGetValue("type", out var xType)) {
                                                    var js = new JoystickAxisState();
                                                    js.Name = Convert.ToString(xName);
                                                    js.Value = (float)Convert.ToDouble(xVal);
                                                    js.Type = Convert.ToString(xType);
                                                    joyArgs.Axes.Add(js);
                                                }
                                            }
                                        }
                                    }
                                    visitor.JoystickEvent(evt.ObjectId, joyArgs);
                                }
                                break;
                                default:
                                    break;
                            }
                        } break;
                        case JsonEventType.SystemEvent:
                        {
                            // The state value selects the system event type; data is read only for
                            // DevicesFound and ModemFound, and only when the key is present.
                            var args = new SystemEventArgs(evt.ObjectId, (ESystemEventType)Convert.ToInt32(values["state"]));
                            if (args.Type == ESystemEventType.DevicesFound && values.ContainsKey("data"))
                            {
                                foreach (var v in (JArray)values["data"])
                                    args.Data.Add(v["name"].ToString());
                            }
                            else if (args.Type == ESystemEventType.ModemFound && values.ContainsKey("data"))
                            {
                                // Each modem entry becomes one line of the form "port:
                                // manufacturer model", so port P1, manufacturer M and model X give
                                // "P1: M X".
                                foreach (var v in (JArray)values["data"])
                                    args.Data.Add($"{v["port"].ToString()}: {v["manufacturer"].ToString()} {v["model"].ToString()}");
                            }
                            visitor.SystemEvent(evt.ObjectId, args);
                        }
                        break;
                        case JsonEventType.DeviceNodeOperation:
                            visitor.DeviceNodeOperationEvent(evt.ObjectId, EventTypes.ConvertJsonEventToDeviceNodeOperationEventArgs(evt, values));
                            break;
                        default:
                            // JSON event types not listed above are ignored without logging.
                            break;
                    }
                    continue;
                }

                if (ev is TrackChangedEvent) {
                    TrackChangedEvent tce = (TrackChangedEvent)ev;
                    // Track changes are keyed by the telemetry name and carry the tracker name and
                    // track id.
                    visitor.TrackChangedEvent(tce.telemetryName, new TrackChangedEventArgs(tce.trackerName, tce.trackId));
                    continue;
                }

                if (ev is DiscardedSamplesEvent) {
                    DiscardedSamplesEvent dse = (DiscardedSamplesEvent)ev; 
                    // Discarded samples are keyed by the archive name and carry only the
                    // percentage.
                    visitor.DiscardedSamplesEvent(dse.ArchiveName, new Archive.DiscardedSamplesEventArgs(dse.percents));
                    continue;
                }
            
                // These bodies are matched only so they do not reach the unknown-event log below.
                if (ev is CacheableEvent || ev is RenewCachedEvent) {
                    // Skip
                    continue;
                }

                // Anything unmatched, including a null body, is only logged at debug level and
                // dropped.
                Log.Debug("Unknown event! {0}", ev != null ? ev.GetType().Name : "NULL");                
            }
        }

        /// <summary>
        /// A batch of exactly one SendCacheForObjectEvent runs that replay closure on the thread
        /// calling ReceiveEvent and skips normal dispatch; every other batch goes through
        /// processEvent with the live-delivery visitor.
        /// </summary>
        public void ReceiveEvent(object sender, _Event[] events) {
            if (events.Length == 1 && events[0].Body is SendCacheForObjectEvent) {
                ((SendCacheForObjectEvent)events[0].Body).send();
                return;
            }
            processEvent(events, _sendVisitor);
        }

        /// <summary>
        /// Reuses processEvent to turn cache items into the same argument objects live delivery
        /// produces, collecting them in cacheUpdate keyed by source and then by the item's cache
        /// tag.
        /// </summary>
        private class CacheEventVisitor : EventVisitor {
            private string _cacheID;

            public Dictionary<string, Dictionary<string, Object>> cacheUpdate;

            public CacheEventVisitor() {
                cacheUpdate = new Dictionary<string, Dictionary<string, Object>>();
            }
            #region EventVisitor
            public void GrpcRetranslatedEvent(string id, GrpcEventReceivedEventArgs ge) {registerCache(id, ge);  }
            public void MaskedEvent(string id, MaskedEventArgs me) { registerCache(id, me); }
            public void DetectorEvent(string id, DetectorEventArgs de) { registerCache(id, de); }
            public void StateChanged(string id, StateControlChangeEventArgs se) { registerCache(id, se); }
            public void IpDeviceState(string id, EquipmentStateControlChangeEventArgs ee) { registerCache(id, ee); }
            public void AlertEvent(string id, AlertFullEventArgs ze) { registerCache(id, ze); }
            public void ZoneStateEvent(string id, ZoneStateEventArgs args) { registerCache(id, args); }
            public void ArchiveRecordStateEvent(string id, ArchiveRecordStateEventArgs re) { registerCache(id, re); }
            public void VolumeHealthEvent(string id, VolumeHealthEventArgs fe) { registerCache(id, fe); }
            public void TrackChangedEvent(string id, TrackChangedEventArgs tc) { registerCache(id, tc); }
            public void DiscardedSamplesEvent(string id, Archive.DiscardedSamplesEventArgs ds) { registerCache(id, ds); }
            public void InfraItemStatusEvent(string id, InfraItemStatusArgs ii) { registerCache(id, ii); }
            public void ReplicationStateChangedEvent(string id, garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationStateEventArgs rs) { registerCache(id, rs); }
            public void ReplicationProgressChangedEvent(string id, garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationProgressChangeEventArgs rs) { registerCache(id, rs); }
            public void SystemEvent(string id, SystemEventArgs args) { registerCache(id, args); }
            public void EndpointsStatisticsEvent(EndpointsStatisticsEventArgs args) { registerCache(EndpointsStatisticsEventArgs.ENDPOINTS_STATISTICS_EVENT, args); }
            public void JoystickEvent(string id, JoystickStateEventArgs args) { registerCache(id, args); }
            public void DeviceNodeOperationEvent(string id, DeviceNodeOperationEventArgs args) { registerCache(id, args); }
            public void CounterEvent(string id, CounterEventArgs args) { registerCache(id, args); }
            #endregion
            private void registerCache(string accessPoint, Object eventArg) {
                Dictionary<string, Object> dict;
                if (!cacheUpdate.TryGetValue(accessPoint, out dict)) {
                    dict = new Dictionary<string, Object>();
                    cacheUpdate[accessPoint] = dict;
                }
                // A later item with the same source and tag overwrites the earlier one within one
                // update.
                dict[_cacheID] = eventArg;
            }

            /// <summary>
            /// _cacheID must be set before processEvent runs, because registerCache reads it for
            /// every argument the event produces.
            /// </summary>
            public void CacheEvent(string tag, _Event ev) {
                _cacheID = tag;
                _Event[] eventss = new _Event[1];
                eventss[0] = ev;
                processEvent(eventss, this);
            }
        }

        /// <summary>
        /// Conversion happens outside _cacheGuard; only the merge holds it. The merge adds or
        /// overwrites entries per tag and never removes existing ones, so a source cached with tags
        /// A and B that receives an update holding only B keeps A and replaces B.
        /// </summary>
        public void ReceiveCacheUpdateEvent(Dictionary<string, _Event> items) {
            CacheEventVisitor visitor = new CacheEventVisitor();

            foreach (var img in items) {
                visitor.CacheEvent(img.Key, img.Value);
            }

            lock (_cacheGuard) {
                foreach (var e in visitor.cacheUpdate.Keys) {
                    var newCache = visitor.cacheUpdate[e];
                    Dictionary<string, Object> cache;
                    if (!_eventsCache.TryGetValue(e, out cache)) {
                        cache = new Dictionary<string, Object>();
                        _eventsCache[e] = cache;
                    }
                    foreach (var item in newCache) {
                        cache[item.Key] = item.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts an event only if its timestamp is strictly later than the last accepted one for
        /// the same UnitId, then records it. With a stored time t, an event at t is rejected, while
        /// one at t plus one second is accepted and becomes the new reference; the first event for
        /// a unit is always accepted.
        /// </summary>
        private bool IsValid(EquipmentStateControlChangeEventArgs e)
        {
            lock (_lockThis)
            {
                DateTime timestamp = e.TimeStamp;
                DateTime old;
                if (_timestamps.TryGetValue(e.UnitId, out old))
                {
                    if (timestamp <= old)
                        return false;
                }
                _timestamps[e.UnitId] = timestamp;
                return true;
            }
        }

        /// <summary>
        /// Unhooks both handlers before disposing the consumer and clears the field, so a second
        /// Dispose does nothing; the handler tables and the cache are left as they are.
        /// </summary>
        public void Dispose() {
            if (_activeConsumer != null) {
                _activeConsumer.Receive -= ReceiveEvent;
                _activeConsumer.ReceiveCacheUpdate -= ReceiveCacheUpdateEvent;
                _activeConsumer.Dispose();
                _activeConsumer = null;
            }
        }

    }
}
