/*
 * Routes detector, timezone and similar events for one zone to the actions of configured rules.
 * UpdateRules caches the configured groups whose condition has type TRuleCondition. Each event is
 * matched against those groups, and the rules of the first group that matches, if the armed state
 * and timezone allow it, are handed to a processor chosen by the exact runtime type of the rule's
 * action; alert actions are raised directly instead. Timezone begin and end events keep a set of
 * active timezones that the matching step reads. Every processor records started, completed and
 * failed phases. Recording and relay processors also keep per-rule queues of undo callbacks, which
 * timers, rule removal and disposal run later.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Archive;
namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    /// <summary>
    /// Only groups whose condition is a TRuleCondition are kept, so each instance reacts to one
    /// kind of condition.
    /// </summary>
    internal class DetectorRuleProcessor<TRuleCondition> : IRuleProcessor, IDisposable where TRuleCondition : RuleCondition
    {
        private Host _host;
        private Zone _zone;
        private NvrLogicService _nvrLogic;
        /// <summary>
        /// Holds one processor for each action type, keyed by exact runtime type;
        /// GenerateAlertAction has no entry because RaiseAlert handles it, and any other action
        /// type without an entry makes ProcessActions throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, BaseActionProcessor> _processorsMap;
        public DetectorRuleProcessor(Zone zone, Camera camera, NvrLogicService nvrLogic)
        {
            _host = (Host)camera.Host;
            _zone = zone;
            _nvrLogic = nvrLogic;
            // The cast throws InvalidCastException when AdminHelper does not implement
            // IClientHelper, so construction fails before any processor exists.
            var container = ((ConfiguratorInterface.IClientHelper)_nvrLogic.AdminHelper).RootContainer;
            var orm = _nvrLogic.RobustOrm;
            var sink = _nvrLogic.EventSink;
            // add action processors here
            _processorsMap = new Dictionary<Type, BaseActionProcessor>();
            // The zone's own camera is passed so that LookupCamera can return it without a host
            // lookup when a rule names it.
            _processorsMap.Add(typeof(RecordMultimediaAction), new RecordMultimediaProcessor(ref camera, _host, _nvrLogic));
            _processorsMap.Add(typeof(RelayAction), new RelayActionProcessor(container, orm, _host, sink));
            _processorsMap.Add(typeof(AudioNotificationAction), new AudioNotificationProcessor(container, orm, _host, sink));
            _processorsMap.Add(typeof(GotoPTZPresetAction), new GotoPTZPresetActionProcessor(container, orm, _host, sink));
            // The email, SMS and GUI processors get the zone: the first two to reach its
            // EventDispatchHelper, the GUI one for its name.
            _processorsMap.Add(typeof(SendEmailAction), new SendEmailActionProcessor(container, orm, _host, sink, _zone));
            _processorsMap.Add(typeof(SendSMSAction), new SendSMSActionProcessor(container, orm, _host, sink, _zone));
            _processorsMap.Add(typeof(GuiAction), new GuiActionProcessor(container, orm, _zone, _host, sink));

            // end add action processors
            UpdateRules();
        }

        /// <summary>
        /// Each processor disposes its timers and then runs all of its pending undo callbacks, so
        /// recordings and relays started here are stopped or released.
        /// </summary>
        public void Dispose()
        {
            foreach (var proc in _processorsMap.Values)
            {
                proc.Dispose();
            }
        }

        /// <summary>
        /// A snapshot of one configured rules group, built by UpdateRules and read by LookupRules
        /// under the _groups lock.
        /// </summary>
        private class Group
        {
            public bool OnlyIfArmed;
            public TRuleCondition Condition;
            /// <summary>
            /// Set from RulesGroupEx only; otherwise Guid.Empty, which IsTimezoneValid treats as
            /// "no timezone restriction".
            /// </summary>
            public Guid Timezone;
            public List<Rule> Rules;
        }

        /// <summary>
        /// Also serves as the lock object, so a rebuild and an event lookup never overlap.
        /// </summary>
        private List<Group> _groups = new List<Group>();
        /// <summary>
        /// Rebuilds the cache and cancels work left over from rules that are no longer configured.
        /// It first collects the ids of all cached rules, then removes every id it meets again
        /// while rebuilding. Example: old rules A and B, new configuration A and C, so ids ends as
        /// {B} and B's pending recordings and relay states are undone. A rule that moved into a
        /// group of another condition type also counts as removed. The constructor calls this after
        /// the processors exist, and it must stay that way because the cancel calls below index
        /// _processorsMap.
        /// </summary>
        public virtual void UpdateRules()
        {
            lock (_groups)
            {
                // The dictionary is used as a set; its values are never read.
                var ids = new Dictionary<Guid, object>();
                foreach (var group in _groups)
                {
                    foreach (var rule in group.Rules)
                    {
                        ids[rule.Id] = null;
                    }
                }
                // Clear does not change the old Rules lists, so a HandleEvent that still iterates
                // a list returned earlier is not disturbed.
                _groups.Clear();
                foreach (var pair in _nvrLogic.Configuration.Groups)
                {
                    var cond = pair.Condition as TRuleCondition;
                    if (cond != null)
                    {
                        var rules = new List<Rule>();
                        foreach (var rule in pair.Rules)
                        {
                            rules.Add(rule);
                            ids.Remove(rule.Id);
                        }
                        // Groups with no rules are dropped, so they can never match an event.
                        if (rules.Count != 0)
                        {
                            var group = new Group();
                            group.Condition = cond;
                            group.OnlyIfArmed = pair.OnlyIfArmed;
                            group.Rules = rules;
                            var ext = pair as RulesGroupEx;
                            group.Timezone = ext != null ? ext.Timezone : Guid.Empty;
                            _groups.Add(group);
                        }
                    }
                }
                // Only the recording and relay processors queue undo callbacks, so only they are
                // cancelled here; the cancellation runs while the _groups lock is held.
                _processorsMap[typeof(RecordMultimediaAction)].CancelAll(ids.Keys);
                _processorsMap[typeof(RelayAction)].CancelAll(ids.Keys);
            }
        }

        /// <summary>
        /// Returns the rules of the first cached group whose condition matches, in configuration
        /// order; later matching groups are ignored. Ended events skip both the armed check and the
        /// timezone check, so the end of an event that began while the zone was armed or a timezone
        /// was active still reaches the processors that release recordings and relays.
        /// </summary>
        private IEnumerable<Rule> LookupRules(IEventsAdapter ev)
        {
            lock (_groups)
            {
                // The event's condition is built once and compared with each group's condition in
                // turn.
                var cond = ev.MakeCondition();
                foreach (var group in _groups)
                {
                    if (cond.Matches(group.Condition))
                    {
                        if (!group.OnlyIfArmed || _zone.Armed || ev.HasEnded)
                        {
                            if (ev.HasEnded || IsTimezoneValid(group))
                            {
                                return group.Rules;
                            }
                        }
                    }
                }
            }
            // With no match an empty list is returned, and ProcessActions then does nothing.
            return new List<Rule>();
        }

        /// <summary>
        /// The ids of timezones between their begin and end boundaries, used as a set; guarded by
        /// _lockThis and not by the _groups lock.
        /// </summary>
        private Dictionary<Guid, object> _activeTimezones = new Dictionary<Guid, object>();
        private object _lockThis = new object();

        /// <summary>
        /// True for a group with no timezone, or when that timezone is currently active.
        /// </summary>
        private bool IsTimezoneValid(Group g)
        {
            lock (_lockThis)
            {
                return g.Timezone == Guid.Empty || _activeTimezones.ContainsKey(g.Timezone);
            }
        }

        /// <summary>
        /// Lookup takes the _groups lock, but actions run after it is released, so slow actions do
        /// not block UpdateRules.
        /// </summary>
        public void HandleEvent(IEventsAdapter ev)
        {
            var rules = LookupRules(ev);
            ProcessActions(rules, ev);
        }

        /// <summary>
        /// Any boundary other than TZ_BEGIN removes the timezone. A repeated begin leaves a single
        /// entry, and an end for an inactive timezone changes nothing.
        /// </summary>
        public void HandleEvent(garvito.ru.NVRBL.TimezonesEvent tz)
        {
            // The timezone id arrives as raw Guid bytes.
            var id = new Guid(tz.Zone.value);
            lock (_lockThis)
            {
                if (tz.Boundary == garvito.ru.NVRBL.TimezonesBoundary.TZ_BEGIN)
                {
                    _activeTimezones[id] = null;
                }
                else
                {
                    _activeTimezones.Remove(id);
                }
            }
        }

        /// <summary>
        /// Rules run one after another on the caller's thread. An exception from one processor
        /// stops the remaining rules, because only some processors catch their own errors.
        /// </summary>
        private void ProcessActions(IEnumerable<Rule> rules, IEventsAdapter ev)
        {
            foreach (var rule in rules)
            {
                if (rule.Action is GenerateAlertAction)
                {
                    RaiseAlert((GenerateAlertAction)rule.Action, ev);
                }
                else
                {
                    // The lookup uses the exact action type, so a subclass of a mapped action type
                    // would not be found.
                    _processorsMap[rule.Action.GetType()].Process(rule.Action, ev, rule.Id);
                }
            }
        }

        /// <summary>
        /// Resolves the target zone by its host-qualified name. An alert is raised when the mode is
        /// RAM_Always, or when the mode is RAM_AlwaysIfNoActiveAlert and the zone has no active
        /// alert for this event. Every outcome is logged: alert fired, raising failed, event
        /// already ended, or alert already active.
        /// </summary>
        private void RaiseAlert(GenerateAlertAction action, IEventsAdapter ev)
        {
            var zone = LookupZone(ObjectName.QualifyHost(action.Zone, _host.Name));
            if (action.Mode == garvito.ngp.BusinessLayer.RuleAction.ERaiseAlertMode.RAM_AlwaysIfNoActiveAlert && !zone.ContainsActiveAlert(ev)
                || action.Mode == garvito.ngp.BusinessLayer.RuleAction.ERaiseAlertMode.RAM_Always)
            {
                // Ended events never raise an alert; only beginning or instantaneous events do.
                if (ev.HasBegun || ev.HasHappened)
                {
                    try
                    {
                        var archive = ObjectName.QualifyHost(action.Archive, _host.Name);
                        // The returned alert id is registered with the zone, so a later
                        // RAM_AlwaysIfNoActiveAlert rule sees the alert as active through
                        // ContainsActiveAlert.
                        var alertId = new Guid(zone.RaiseAlertByRule(ev, archive, zone.Name, action.Offset).value);
                        zone.RegisterAlert(ev, alertId);
                        // Format slots: {0} this processor, {1} event source, {2} detector object
                        // id, {3} alert id.
                        Utils.Log("DetectorsRule@{0}: Caught event from detector #{2} @{1}, fired alarm {3}",
                            this, ev.Source, ev.ObjectId, alertId);
                    }
                    catch (Exception e)
                    {
                        // Raising failures are logged and swallowed, so the other rules of the
                        // group still run.
                        Utils.Log("DetectorsRule@{0}: Could not raise alert for detector #{2} @{1}: {3}",
                            this, ev.Source, ev.ObjectId, e.Message);
                    }
                }
                else
                {
                    Utils.Log("DetectorsRule {0}: Caught event from detector #{2} @{1}, state is ENDED, no alert was fired",
                        this, ev.Source, ev.ObjectId);
                }
            }
            else
            {
                Utils.Log("DetectorsRule {0}: Caught event from detector #{2} @{1}, but the rule is already in alarm state for this detector",
                   this, ev.Source, ev.ObjectId);
            }
        }

        /// <summary>
        /// Returns this processor's own zone when the name matches, and otherwise asks the service;
        /// the as cast yields null when the name resolves to something that is not a Zone.
        /// </summary>
        private Zone LookupZone(string name)
        {
            if (name == _zone.Name)
            {
                return _zone;
            }
            return _nvrLogic.GetZoneByName(name) as Zone;
        }

        // each action can be processed in the unique way
        private abstract class BaseActionProcessor : IActionProcessor, IDisposable
        {
            protected garvito.ngp.Application.IContainer _container;
            protected Common.Robust<garvito.ru.ORM.AsipDatabase> _orm;
            protected Host _host;
            protected CommonNotification.SinkConnection _sink;

            /// <summary>
            /// One state control per qualified uid, created on first use and then reused. The
            /// controllerId passed on that first call stays in effect: a relay used by two
            /// detectors keeps the controller id of the detector that triggered it first.
            /// </summary>
            private Dictionary<string, CommonNotification.StateControlClient> _stateControls = new Dictionary<string, CommonNotification.StateControlClient>();
            /// <summary>
            /// Timers keyed by a caller-chosen id; creating a timer with the same id replaces the
            /// old one.
            /// </summary>
            private Dictionary<string, TimeoutSwitcher> _switchers = new Dictionary<string, TimeoutSwitcher>();
            /// <summary>
            /// For each rule, a FIFO queue of undo callbacks, one for each effect started and not
            /// yet undone; CancelOne undoes the oldest. Guarded by _lockThis.
            /// </summary>
            protected Dictionary<Guid, Queue<CancelDelegate>> _cancelers = new Dictionary<Guid, Queue<CancelDelegate>>();
            private object _lockThis = new object();

            /// <summary>
            /// Stamped into every action execution event that InsertEvent builds.
            /// </summary>
            protected abstract garvito.ru.NVRBL.RuleActionType ActionType { get; }

            public BaseActionProcessor(garvito.ngp.Application.IContainer container, Common.Robust<garvito.ru.ORM.AsipDatabase> orm, Host host, CommonNotification.SinkConnection sink)
            {
                _container = container;
                _orm = orm;
                _host = host;
                _sink = sink;
            }

            /// <summary>
            /// The timers are copied under the lock and disposed outside it. All pending undo
            /// callbacks then run with the current time.
            /// </summary>
            public void Dispose()
            {
                List<TimeoutSwitcher> switchers;
                lock (_switchers)
                {
                    switchers = new List<TimeoutSwitcher>(_switchers.Values);
                }
                foreach (var switcher in switchers)
                {
                    switcher.Dispose();
                }
                CancelAll();
            }

            /// <summary>
            /// Called once for each matching rule and event; the processor decides from the event's
            /// phase flags (begun, happened, ended) whether to start, schedule or ignore.
            /// </summary>
            public abstract void Process(Action action, IEventsAdapter ev, Guid ruleId);

            protected string QualifyHost(string name)
            {
                // Parses the configured object name and adds this host's name to it, so names from
                // rules resolve against the local host.
                return ObjectName.Parse(name).QualifyHost(_host.Name).ToString();
            }

            /// <summary>
            /// The lookup and the creation both happen under the lock, so concurrent events for the
            /// same uid share one client.
            /// </summary>
            protected CommonNotification.StateControlClient GetStateControl(string uid, string controllerId)
            {
                CommonNotification.StateControlClient ret;
                lock (_stateControls)
                {
                    if (!_stateControls.TryGetValue(uid, out ret))
                    {
                        ret = new CommonNotification.StateControlClient(_container, uid, null, controllerId, _host.Priority);
                        _stateControls[uid] = ret;
                    }
                }
                return ret;
            }

            /// <summary>
            /// Disposing a timer that has the same id before storing a new one restarts the timeout
            /// instead of stacking timers. Example: audio uses the notifier name as id, so a second
            /// trigger within the timeout pushes the switch-off back.
            /// </summary>
            protected void ResetSwitcher(string switcherId, TimeSpan timeout, bool completeAlways, TimeoutSwitcher.ExecuteMethodDelegate exec)
            {
                lock (_switchers)
                {
                    if (_switchers.ContainsKey(switcherId))
                    {
                        _switchers[switcherId].Dispose();
                    }
                    _switchers[switcherId] = new TimeoutSwitcher(timeout, completeAlways, exec);
                }
            }

            /// <summary>
            /// Called from inside timer callbacks to drop the timer that just fired; a missing id
            /// is ignored.
            /// </summary>
            protected void RemoveSwitcher(string id)
            {
                TimeoutSwitcher switcher;
                lock (_switchers)
                {
                    if (_switchers.TryGetValue(id, out switcher))
                    {
                        _switchers.Remove(id);
                        switcher.Dispose();
                    }
                }
            }

            protected void ActionStarted(IEventsAdapter ev, Guid rule)
            {
                InsertEvent(ev.When, ev, rule, garvito.ru.NVRBL.ActionExecutionPhase.AEP_STARTED);
            }

            protected void ActionCompleted(IEventsAdapter ev, Guid rule)
            {
                InsertEvent(ev.When, ev, rule, garvito.ru.NVRBL.ActionExecutionPhase.AEP_COMPLETED);
            }

            /// <summary>
            /// The overloads that take a time are used by delayed undo callbacks, so completion is
            /// stamped with the time passed to the callback rather than the event's own time.
            /// </summary>
            protected void ActionCompleted(garvito.ru.Notification.DateTime when, IEventsAdapter ev, Guid rule)
            {
                InsertEvent(when, ev, rule, garvito.ru.NVRBL.ActionExecutionPhase.AEP_COMPLETED);
            }

            protected void ActionFailed(IEventsAdapter ev, Guid rule)
            {
                InsertEvent(ev.When, ev, rule, garvito.ru.NVRBL.ActionExecutionPhase.AEP_FAILED);
            }

            protected void ActionFailed(garvito.ru.Notification.DateTime when, IEventsAdapter ev, Guid rule)
            {
                InsertEvent(when, ev, rule, garvito.ru.NVRBL.ActionExecutionPhase.AEP_FAILED);
            }

            protected delegate void CancelDelegate(garvito.ru.Notification.DateTime when);
            /// <summary>
            /// The queue is created lazily on a rule's first callback and is kept when it empties.
            /// </summary>
            protected void QueueCanceler(Guid rule, CancelDelegate canceler)
            {
                lock (_lockThis)
                {
                    if (!_cancelers.ContainsKey(rule))
                    {
                        _cancelers[rule] = new Queue<CancelDelegate>();
                    }
                    _cancelers[rule].Enqueue(canceler);
                }
            }

            /// <summary>
            /// Runs the oldest undo callback while holding the lock, so undo callbacks for this
            /// processor never overlap. Does nothing when the rule has no pending callbacks, which
            /// makes extra timer firings harmless.
            /// </summary>
            public void CancelOne(garvito.ru.Notification.DateTime when, Guid rule)
            {
                lock (_lockThis)
                {
                    if (!_cancelers.ContainsKey(rule) || _cancelers[rule].Count == 0)
                    {
                        return;
                    }
                    var canceler = _cancelers[rule].Dequeue();
                    DoCancel(when, canceler);
                }
            }

            /// <summary>
            /// Stamps every undo callback with one UTC timestamp taken at the start. The loop
            /// re-enters _lockThis through CancelOne, which is allowed because Monitor locks are
            /// reentrant.
            /// </summary>
            public void CancelAll(Guid rule)
            {
                lock (_lockThis)
                {
                    var ts = new garvito.ru.Notification.DateTime(Utils.ToPosixString(DateTime.UtcNow));
                    while (_cancelers.ContainsKey(rule) && _cancelers[rule].Count > 0)
                    {
                        CancelOne(ts, rule);
                    }
                }
            }

            public void CancelAll(IEnumerable<Guid> rules)
            {
                foreach (var rule in rules)
                {
                    CancelAll(rule);
                }
            }

            /// <summary>
            /// Safe to enumerate the keys, because CancelOne only dequeues and never adds or
            /// removes dictionary keys.
            /// </summary>
            private void CancelAll()
            {
                lock (_lockThis)
                {
                    foreach (var rule in _cancelers.Keys)
                    {
                        CancelAll(rule);
                    }
                }
            }

            /// <summary>
            /// A failing callback is logged and swallowed, so the loops in CancelAll go on with the
            /// remaining callbacks.
            /// </summary>
            private void DoCancel(garvito.ru.Notification.DateTime when, CancelDelegate cancelOp)
            {
                try
                {
                    cancelOp(when);
                }
                catch (Exception e)
                {
                    Utils.Log("Couldn't cancel the operation: " + e.Message);
                }
            }

            /// <summary>
            /// Builds an execution record with a fresh id, the rule id, this processor's action
            /// type, the phase and the given time. Detector events copy the original detector data;
            /// other events get a detector event with empty fields and DateTime.MinValue. For
            /// timezone events the record is built and then dropped. For all others it is written
            /// to the database on a thread-pool thread, where failures are only logged, and it is
            /// sent to the event sink at once on the caller's thread.
            /// </summary>
            private void InsertEvent(garvito.ru.Notification.DateTime when, IEventsAdapter ev, Guid rule, garvito.ru.NVRBL.ActionExecutionPhase phase)
            {
                var actionEvent = new garvito.ru.NVRBL.ActionExecutionEvent();
                actionEvent.Id = new garvito.ru.Notification.Guid(Guid.NewGuid().ToByteArray());
                actionEvent.RuleId = new garvito.ru.Notification.Guid(rule.ToByteArray());
                actionEvent.ActionType = ActionType;
                actionEvent.RaisedAt = when;
                actionEvent.Phase = phase;

                if (ev is DetectorEventsAdapter)
                {
                    var det = (DetectorEventsAdapter)ev;
                    actionEvent.DetectorEv =
                        new garvito.ru.MMSS.DetectorEvent(det.Id, ev.Source, det.Original.OriginId, det.Original.DetectorId,
                            det.Original.Type,
                            garvito.ru.MMSS.EAlertState.AT_NONE, det.Original.Rectangles, det.Original.TimeStamp);
                }
                else
                {
                    actionEvent.DetectorEv = new garvito.ru.MMSS.DetectorEvent(new garvito.ru.Notification.Guid(Guid.Empty.ToByteArray()),
                        string.Empty, string.Empty, 0, string.Empty, garvito.ru.MMSS.EAlertState.AT_NONE,
                        new garvito.ru.MMSS.DetectorEventDetails.Rectangle[0],
                        new garvito.ru.Notification.DateTime(garvito.ngp.Common.Utils.ToPosixString(DateTime.MinValue)));
                }
                if (!(ev is TimezoneEventAdapter))    // timezones are local ones. No need to save or notify
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(
                        delegate
                        {
                            _orm.ExecuteMethod(delegate(garvito.ru.ORM.AsipDatabase orm)
                            {
                                orm.InsertActionExecutionEvent(actionEvent);
                            },
                                delegate(Exception e)
                                {
                                    Utils.Log("Could not insert entry to ORM: " + e.Message);
                                });
                        }
                        );
                    _sink.SendEvents(actionEvent);
                }
            }

            /// <summary>
            /// Only sets the desired state; applying it is up to StateControlClient.
            /// </summary>
            protected void SetState(CommonNotification.StateControlClient control, CommonNotification.StateControlSwitch state)
            {
                control.DesiredState = state;
            }

            protected void SetNeutral(CommonNotification.StateControlClient control)
            {
                SetState(control, CommonNotification.StateControlSwitch.Neutral);
            }

            protected void TurnOn(CommonNotification.StateControlClient control)
            {
                SetState(control, CommonNotification.StateControlSwitch.On);
            }

            protected void TurnOff(CommonNotification.StateControlClient control)
            {
                SetState(control, CommonNotification.StateControlSwitch.Off);
            }
        }

        /// <summary>
        /// Turns archive writing on for a beginning or instantaneous event. It queues an undo
        /// callback that turns writing off, and runs that callback PostEventTimeout after an
        /// instantaneous or ended event.
        /// </summary>
        private class RecordMultimediaProcessor : BaseActionProcessor
        {
            private Camera _camera;
            private IDomain _domain;
            private NvrLogicService _nvrLogic;

            /// <summary>
            /// Read from the registry once at construction. When it is set, writing is forced
            /// through ForceWrite, and the per-archive counter is skipped, so every undo callback
            /// stops writing.
            /// </summary>
            private readonly bool _disableRecordCounter;

            public RecordMultimediaProcessor(ref Camera cam, Host host, NvrLogicService nvrLogic)
                : base(((ConfiguratorInterface.IClientHelper)nvrLogic.AdminHelper).RootContainer, nvrLogic.RobustOrm, host, nvrLogic.EventSink)
            {
                _camera = cam;
                _domain = host.Domain;
                _nvrLogic = nvrLogic;
                _disableRecordCounter = DisableRecordCounter();
            }

            /// <summary>
            /// True when the value exists under either the 32-bit redirected branch or the native
            /// branch of the key. Only its presence is checked, so any value, even zero, turns
            /// counting off.
            /// </summary>
            private static bool DisableRecordCounter()
            {
                const string paramName = "DisableRecordCounter";
                const string subKeyName = "SOFTWARE\\{0}NorviVio\\ValvaRio";
                return ContainsRegistryParam(string.Format(subKeyName, "Wow6432Node\\"), paramName) ||
                       ContainsRegistryParam(string.Format(subKeyName, string.Empty), paramName);
            }

            private static bool ContainsRegistryParam(string subKeyName, string paramName)
            {
                // OpenSubKey returns null for a missing key, and the null check below handles
                // that.
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyName))
                {
                    return key != null && key.GetValue(paramName) != null;
                }
            }

            private void WriteArchive(Zone zone, IArchiveBinding binding, bool write)
            {
                if (_disableRecordCounter)
                {
                    zone.ForceWrite(binding, write);
                }
                else
                {
                    zone.WriteArchive(binding, write);
                }
            }

            public override void Process(Action action, IEventsAdapter ev, Guid ruleId)
            {
                TryToProcess((RecordMultimediaAction)action, ev, ruleId);
            }

            /// <summary>
            /// Returns silently when the camera cannot be resolved. A beginning or instantaneous
            /// event starts writing. If the archive is not available right after writing is
            /// enabled, writing is turned off again and the action is marked failed without queuing
            /// an undo. An instantaneous or ended event then schedules the stop.
            /// </summary>
            private void TryToProcess(RecordMultimediaAction action, IEventsAdapter ev, Guid ruleId)
            {
                var archive = QualifyHost(action.Archive);
                var camera = LookupCamera(QualifyHost(action.Camera));
                if (camera == null)
                {
                    return;
                }

                var ab = Zone.GetArchiveBinding(camera, archive);
                // The zone is looked up by the target camera's name, which can be a camera on
                // another host.
                var zone = _nvrLogic.GetZoneByName(camera.Name) as Zone;
                if (ev.HasHappened || ev.HasBegun)
                {
                    if (ab == null)
                    {
                        Utils.Log("Couldn't find binding for archive: [{0}].", archive);
                        return;
                    }

                    // Started is recorded before the write, so a later failure shows as a started
                    // action followed by a failed one.
                    ActionStarted(ev, ruleId);
                    WriteArchive(zone, ab, true);
                    if (!zone.IsArchiveAvailable(ab))
                    {
                        WriteArchive(zone, ab, false);
                        Utils.Log("Could not write to archive");
                        ActionFailed(ev, ruleId);
                        return;
                    }

                    // important in case if the rule properties were changed while processing
                    Increment(archive);
                    // The counter and the undo callback are paired. The callback returns without
                    // touching the archive when Decrement finds no positive count for it, and
                    // otherwise turns writing off and records completion or failure with the time
                    // it is given.
                    QueueCanceler(ruleId, (ts) =>
                    {
                        if (!Decrement(archive)) { return; }
                        WriteArchive(zone, ab, false);
                        if (!zone.IsArchiveAvailable(ab))
                        {
                            Utils.Log("Could not stop archive writing");
                            ActionFailed(ts, ev, ruleId);
                            return;
                        }
                        ActionCompleted(ts, ev, ruleId);
                    });
                }

                if (ev.HasHappened || ev.HasEnded) // in case of End it is 100% that the counter is already incremented and we have some work to do
                {
                    // The timer id joins the event id and the rule id, so the begin and end of one
                    // event for one rule share one timer, while other rules get their own. When it
                    // fires, it undoes the oldest pending recording of the rule and stamps it with
                    // this event's time, then removes itself.
                    var evId = new Guid(ev.Id.value);
                    var switcherId = evId.ToString() + ruleId.ToString();
                    ResetSwitcher(switcherId, action.PostEventTimeout, true, () =>
                    {
                        CancelOne(ev.When, ruleId);
                        RemoveSwitcher(switcherId);
                    });
                }
            }

            /// <summary>
            /// Returns the zone's own camera for an exact name match, null for a name that cannot
            /// be parsed, and otherwise searches this host or, for a foreign host named as the
            /// object parent, that host in the domain.
            /// </summary>
            private Camera LookupCamera(string name)
            {
                if (_camera.Name == name)
                {
                    return _camera;
                }
                ObjectName parsed;
                try
                {
                    parsed = ObjectName.Parse(name);
                }
                catch
                {
                    return null;
                }

                if (parsed.ObjectParent == _host.Name)
                {
                    return LookupCamera(_host, name);
                }
                else
                {
                    var host = _domain.Hosts.Lookup(parsed.ObjectParent) as Host;
                    return LookupCamera(host, name);
                }
            }

            /// <summary>
            /// A host unknown to the domain yields null, as does a camera that is missing or not a
            /// Camera.
            /// </summary>
            private static Camera LookupCamera(Host host, string camera)
            {
                if (host == null)
                {
                    return null;
                }
                return host.Cameras.Lookup(camera) as Camera;
            }

            /// <summary>
            /// The number of recordings started for each qualified archive name that have not yet
            /// been undone, guarded by the processor's own _lockThis.
            /// </summary>
            private Dictionary<string, int> _counters = new Dictionary<string, int>();
            private object _lockThis = new object();
            /// <summary>
            /// A missing archive reads as 0 from TryGetValue, so the first start stores 1.
            /// </summary>
            private void Increment(string archive)
            {
                if (_disableRecordCounter) { return; }
                lock (_lockThis)
                {
                    int num;
                    _counters.TryGetValue(archive, out num);
                    _counters[archive] = ++num;
                }
            }

            /// <summary>
            /// Returns false without change when the count is missing or zero; returns true when
            /// counting is disabled.
            /// </summary>
            private bool Decrement(string archive)
            {
                if (_disableRecordCounter) { return true; }
                lock (_lockThis)
                {
                    int num;
                    if (!_counters.TryGetValue(archive, out num) || num == 0) { return false; }
                    _counters[archive] = --num;
                }
                return true;
            }

            protected override garvito.ru.NVRBL.RuleActionType ActionType
            {
                get { return garvito.ru.NVRBL.RuleActionType.RAT_REC_MULTIMEDIA; }
            }
        }

        /// <summary>
        /// On any event that has not ended, drives the relay to the inverse of its default state
        /// and queues an undo that returns it to neutral. An instantaneous or ended event then
        /// schedules that undo after the action's timeout.
        /// </summary>
        private class RelayActionProcessor : BaseActionProcessor
        {
            public RelayActionProcessor(garvito.ngp.Application.IContainer container, garvito.ngp.Common.Robust<garvito.ru.ORM.AsipDatabase> orm, Host host, CommonNotification.SinkConnection sink)
                : base(container, orm, host, sink)
            {
            }

            public override void Process(Action a, IEventsAdapter ev, Guid ruleId)
            {
                var action = (RelayAction)a;
                // The controller id joins the event source and the detector object id; because of
                // the cache in GetStateControl it only matters the first time this relay is used.
                var stateControl = GetStateControl(QualifyHost(action.Relay), ev.Source + ev.ObjectId.ToString());
                if (!ev.HasEnded)
                {
                    var state = Invert(stateControl.DefaultState);
                    ActionStarted(ev, ruleId);
                    SetState(stateControl, state);
                    QueueCanceler(ruleId, (ts) =>
                    {
                        SetNeutral(stateControl);
                        ActionCompleted(ts, ev, ruleId);
                    });
                }
                if (ev.HasHappened || ev.HasEnded)
                {
                    var id = new Guid(ev.Id.value);
                    var switcherId = id.ToString() + ruleId.ToString();
                    // Shares the event-and-rule timer id scheme with recording, so the end of an
                    // event replaces the timer its beginning did not create only for instantaneous
                    // events.
                    ResetSwitcher(switcherId, action.Timeout, false, () =>
                    {
                        CancelOne(ev.When, ruleId);
                        RemoveSwitcher(switcherId);
                    });
                }
            }

            protected override garvito.ru.NVRBL.RuleActionType ActionType
            {
                get { return garvito.ru.NVRBL.RuleActionType.RAT_RELAY; }
            }

            /// <summary>
            /// On and Off swap; every other value, Neutral included, maps to Neutral.
            /// </summary>
            private static CommonNotification.StateControlSwitch Invert(CommonNotification.StateControlSwitch state)
            {
                switch (state)
                {
                    case CommonNotification.StateControlSwitch.On: return CommonNotification.StateControlSwitch.Off;
                    case CommonNotification.StateControlSwitch.Off: return CommonNotification.StateControlSwitch.On;
                    default: return CommonNotification.StateControlSwitch.Neutral;
                }
            }
        }

        /// <summary>
        /// Turns the notifier on for beginning or instantaneous events and ignores ended ones. No
        /// undo callback is queued, so rule removal does not silence it. The only stop is the
        /// timer, keyed by the notifier name, which sets it neutral after the timeout and records
        /// completion with the triggering event's time. Processor disposal disposes that timer as
        /// well.
        /// </summary>
        private class AudioNotificationProcessor : BaseActionProcessor
        {
            public AudioNotificationProcessor(garvito.ngp.Application.IContainer container, garvito.ngp.Common.Robust<garvito.ru.ORM.AsipDatabase> orm, Host host, CommonNotification.SinkConnection sink)
                : base(container, orm, host, sink)
            {
            }

            public override void Process(Action a, IEventsAdapter ev, Guid ruleId)
            {
                var action = (AudioNotificationAction)a;
                var stateControl = GetStateControl(QualifyHost(action.Notifier), ev.Source + ev.ObjectId.ToString());
                if (ev.HasBegun || ev.HasHappened)
                {
                    ActionStarted(ev, ruleId);
                    TurnOn(stateControl);
                    ResetSwitcher(QualifyHost(action.Notifier), action.Timeout, false, () =>
                    {
                        SetNeutral(stateControl);
                        ActionCompleted(ev, ruleId);
                    });
                }
            }

            protected override garvito.ru.NVRBL.RuleActionType ActionType
            {
                get { return garvito.ru.NVRBL.RuleActionType.RAT_AUDIO_NOTIFICATION; }
            }
        }

        private class GotoPTZPresetActionProcessor : BaseActionProcessor
        {
            private Dictionary<string, Common.Robust<garvito.ru.Equipment.Telemetry>> _telemetries = new Dictionary<string, Common.Robust<garvito.ru.Equipment.Telemetry>>();

            public GotoPTZPresetActionProcessor(garvito.ngp.Application.IContainer container, garvito.ngp.Common.Robust<garvito.ru.ORM.AsipDatabase> orm, Host host, CommonNotification.SinkConnection sink)
                : base(container, orm, host, sink)
            {
            }

            /// <summary>
            /// Ended events are ignored. Otherwise a telemetry session is acquired at this host's
            /// priority, the preset is requested at the configured speed, and the session is
            /// released. The started and completed phases are both recorded inside the callback; an
            /// exception records failure.
            /// </summary>
            public override void Process(Action a, IEventsAdapter ev, Guid ruleId)
            {
                var action = (GotoPTZPresetAction)a;
                if (ev.HasEnded)
                {
                    return;
                }
                GetTelemetry(QualifyHost(action.Telemetry)).ExecuteMethod(
                    delegate(garvito.ru.Equipment.Telemetry telemetry)
                    {
                        ActionStarted(ev, ruleId);
                        int sessionId;
                        garvito.ru.Equipment.Telemetry_package.UserSessionInformation blocking;
                        // The blocking session information returned here is not used; the preset
                        // request is sent with whatever session id comes back.
                        telemetry.AcquireSessionId(new garvito.ru.Equipment.Telemetry_package.UserSessionInformation("NvrLogic", _host.Name), (int)_host.Priority, out sessionId, out blocking);
                        telemetry.GoPreset(sessionId, action.PresetNumber, action.Speed);
                        telemetry.ReleaseSessionId(sessionId);
                        ActionCompleted(ev, ruleId);
                    },
                    delegate(Exception e)
                    {
                        Utils.Log("Could not go to preset: " + e.Message);
                        ActionFailed(ev, ruleId);
                    });
            }

            /// <summary>
            /// One Robust wrapper per telemetry uid, created under the lock and reused. Its acquire
            /// delegate captures the uid and resolves the external object through the container
            /// whenever the wrapper needs it.
            /// </summary>
            private Common.Robust<garvito.ru.Equipment.Telemetry> GetTelemetry(string uid)
            {
                Common.Robust<garvito.ru.Equipment.Telemetry> ret;
                Common.Robust<garvito.ru.Equipment.Telemetry>.AcquireObjectDelegate acq = null;
                lock (_telemetries)
                {
                    if (!_telemetries.TryGetValue(uid, out ret))
                    {
                        if (acq == null)
                        {
                            acq = ()=> (garvito.ru.Equipment.Telemetry)_container.FindExternalObject(uid);
                        }
                        ret = new Common.Robust<garvito.ru.Equipment.Telemetry>(acq);
                        _telemetries[uid] = ret;
                    }
                }
                return ret;
            }

            protected override garvito.ru.NVRBL.RuleActionType ActionType
            {
                get { return garvito.ru.NVRBL.RuleActionType.RAT_GOTO_PTZ_PRESET; }
            }
        }

        private class SendEmailActionProcessor : BaseActionProcessor
        {
            private Zone _zone;

            public SendEmailActionProcessor(garvito.ngp.Application.IContainer container, garvito.ngp.Common.Robust<garvito.ru.ORM.AsipDatabase> orm, Host host, CommonNotification.SinkConnection sink, Zone zone)
                : base(container, orm, host, sink)
            {
                _zone = zone;
            }

            /// <summary>
            /// Ignores ended events. It builds the email from the action, stamped with the event
            /// time, and sends it both to the notifier's sink and to this processor's sink. The
            /// email is then saved to the database and the completion recorded. Any exception along
            /// the way is logged and recorded as a failure.
            /// </summary>
            public override void Process(Action a, IEventsAdapter de, Guid ruleId)
            {
                var action = (SendEmailAction)a;
                if (de.HasEnded)
                {
                    return;
                }
                try
                {
                    var evId = new Guid(de.Id.value);
                    ActionStarted(de, ruleId);
                    var msg = new garvito.ru.NotificationService.EMail();
                    msg.Message = action.MessageText;
                    msg.MessageTime = de.When;
                    // An empty recipient list becomes a new empty array; otherwise the recipients
                    // are copied into a new array.
                    msg.Recipients = action.Recipients.Length == 0 ? new string[0] : action.Recipients.ToArray();
                    msg.Subject = action.Subject;
                    var sink = _zone.EventDispatchHelper.GetSinkConnection(QualifyHost(action.Notifier));
                    var evt = new object[] { msg };
                    sink.SendEvents(evt);
                    _sink.SendEvents(evt);
                    // The database write runs on the caller's thread, unlike InsertEvent, so
                    // completion is recorded only after this call returns.
                    _orm.ExecuteMethod(delegate(garvito.ru.ORM.AsipDatabase orm)
                    {
                        orm.InsertEMail(msg);
                    });
                    ActionCompleted(de, ruleId);
                }
                catch (Exception e)
                {
                    Utils.Log("Could not send e-mail: " + e.Message);
                    ActionFailed(de, ruleId);
                }
            }

            protected override garvito.ru.NVRBL.RuleActionType ActionType
            {
                get { return garvito.ru.NVRBL.RuleActionType.RAT_SEND_EMAIL; }
            }
        }

        private class SendSMSActionProcessor : BaseActionProcessor
        {
            private Zone _zone;

            public SendSMSActionProcessor(garvito.ngp.Application.IContainer container, garvito.ngp.Common.Robust<garvito.ru.ORM.AsipDatabase> orm, Host host, CommonNotification.SinkConnection sink, Zone zone)
                : base(container, orm, host, sink)
            {
                _zone = zone;
            }

            /// <summary>
            /// Same flow as the email processor, but for a single recipient: ignores ended events,
            /// sends to the notifier's sink and this processor's sink, saves the SMS, then records
            /// completion or failure.
            /// </summary>
            public override void Process(Action a, IEventsAdapter ev, Guid ruleId)
            {
                var action = (SendSMSAction)a;
                if (ev.HasEnded)
                {
                    return;
                }
                try
                {
                    ActionStarted(ev, ruleId);
                    var msg = new garvito.ru.NotificationService.SMS();
                    msg.Recipient = action.Recipient;
                    msg.Message = action.MessageText;
                    msg.SendTime = ev.When;
                    var sink = _zone.EventDispatchHelper.GetSinkConnection(QualifyHost(action.Notifier));
                    var evt = new object[] { msg };
                    sink.SendEvents(evt);
                    _sink.SendEvents(evt);
                    _orm.ExecuteMethod(delegate(garvito.ru.ORM.AsipDatabase orm)
                        {
                            orm.InsertSMS(msg);
                        });
                    ActionCompleted(ev, ruleId);
                }
                catch (Exception e)
                {
                    Utils.Log("Could not send SMS: " + e.Message);
                    ActionFailed(ev, ruleId);
                }
            }

            protected override garvito.ru.NVRBL.RuleActionType ActionType
            {
                get { return garvito.ru.NVRBL.RuleActionType.RAT_SEND_SMS; }
            }
        }

        private class GuiActionProcessor : BaseActionProcessor
        {
            private Zone _zone;
            public GuiActionProcessor(garvito.ngp.Application.IContainer container, garvito.ngp.Common.Robust<garvito.ru.ORM.AsipDatabase> orm, Zone zone, Host host, CommonNotification.SinkConnection sink)
                : base(container, orm, host, sink)
            {
                _zone = zone;
            }

            /// <summary>
            /// Ignores ended events and records the start. It then sends a GUI event for detector
            /// and timezone events and records completion. For any other kind of event it returns
            /// right after the start, so no completion or failure is ever recorded for it.
            /// </summary>
            public override void Process(Action a, IEventsAdapter ev, Guid ruleId)
            {
                var action = (GuiAction)a;
                if (ev.HasEnded)
                {
                    return;
                }
                try
                {
                    ActionStarted(ev, ruleId);
                    if (ev is DetectorEventsAdapter)
                    {
                        Process(action, (DetectorEventsAdapter)ev, ruleId);
                    }
                    else if (ev is TimezoneEventAdapter)
                    {
                        // InsertEvent drops timezone records, so this branch produces only the GUI
                        // event and no execution records.
                        Process(action, (TimezoneEventAdapter)ev, ruleId);
                    }
                    else
                    {
                        // don't notify about end alert in gui!
                        return;
                    }
                    ActionCompleted(ev, ruleId);
                }
                catch (Exception e)
                {
                    Utils.Log("Could not process an action for GUI: "+e.Message);
                    ActionFailed(ev, ruleId);
                }

            }

            protected override garvito.ru.NVRBL.RuleActionType ActionType
            {
                get { return garvito.ru.NVRBL.RuleActionType.RAT_GUI_ACTION; }
            }

            /// <summary>
            /// The GUI event carries the action's id and data, the zone name, the detector source
            /// and object id. It is stamped with the current UTC time, not with the event time.
            /// </summary>
            private void Process(GuiAction action, DetectorEventsAdapter ev, Guid ruleId)
            {
                var guiEvent = new garvito.ru.NVRBL.GuiDetectorEvent(new garvito.ru.Notification.Guid(action.Id.ToByteArray()),
                    action.Data, _zone.Name, ev.Source, (int)ev.ObjectId, new garvito.ru.Notification.DateTime(Utils.ToPosixString(DateTime.UtcNow)));
                _sink.SendEvents(guiEvent);
            }

            /// <summary>
            /// Carries the timezone from the original event together with the action's id and data,
            /// stamped with the current UTC time.
            /// </summary>
            private void Process(GuiAction action, TimezoneEventAdapter ev, Guid ruleId)
            {
                var guiEvent = new garvito.ru.NVRBL.GuiTimezoneEvent(new garvito.ru.Notification.Guid(action.Id.ToByteArray()),
                    action.Data, _zone.Name, ev.Original.Zone, new garvito.ru.Notification.DateTime(Utils.ToPosixString(DateTime.UtcNow)));
                _sink.SendEvents(guiEvent);
            }
        }

        /// <summary>
        /// The contract each action processor fulfils: run an action for an event on behalf of a
        /// rule, and release its resources on dispose.
        /// </summary>
        internal interface IActionProcessor : IDisposable
        {
            void Process(Action action, IEventsAdapter ev, Guid ruleId);
        }
    }
}
