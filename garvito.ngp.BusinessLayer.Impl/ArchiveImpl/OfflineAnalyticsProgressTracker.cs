/*
 * Follows an offline analytics unit as it processes video copied into a backup archive, and turns
 * its position into a percentage of the archive's recorded time. Start subscribes to two
 * multiplexer streams: analytics state events keyed by the analytics name, and replication
 * progress keyed by the backup source. Both handlers drop events until _expectEvents is set,
 * either by Start, by a Started state change or by ResendProgressEvents. Each accepted event
 * restarts the watchdog, updates shared state under _locker and calls reportProgress.
 * reportProgress snapshots that state, derives a status, stops the tracker once the status is
 * terminal and raises Progress.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using Newtonsoft.Json;
    using garvito.ngp.BusinessLayer.Archive;
    using garvito.ngp.Common;
    using garvito.ngp.Common.Logging;
    using garvito.ngp.mmss.Monitor;
    using garvito.ru.MMSS;
    using Timer = System.Timers.Timer;

    class OfflineAnalyticsProgressTracker : ReplicationProgressTracker
    {

        /// <summary>
        /// Source of the Started state change that opens the event gate, and of the archive host
        /// and replication flag used by ResendProgressEvents.
        /// </summary>
        private readonly IOfflineAnaliticsSupportedImpl _binding;
        private readonly string _offlineAnalyticsName;
        /// <summary>
        /// Latest processed position of the analytics; it stays MinValue until the first
        /// replication event seeds it with that event's begin time.
        /// </summary>
        private DateTime _lastOfflineAnalyticsTime = DateTime.MinValue;
        /// <summary>
        /// Gate checked by both subscription handlers; volatile because it is written from the
        /// binding's event thread and from ResendProgressEvents while the handlers read it on other
        /// threads.
        /// </summary>
        private volatile bool _expectEvents;
        private IDisposable _processingPositionSubscr;
        /// <summary>
        /// Last nonzero percentage from processAnalyticsProgress; a zero result never overwrites
        /// it.
        /// </summary>
        private int _lastOfflineAnalyticsProgress;
        private ReplicationState _lastOfflineAnalyticsState;
        /// <summary>
        /// Guards _lastReplicationState and the three _lastOfflineAnalytics fields; it is separate
        /// from the base _syncObject, which guards start and stop.
        /// </summary>
        private readonly object _locker = new object();

        public OfflineAnalyticsProgressTracker(IOfflineAnaliticsSupportedImpl binding, string sourceArchive, string backupSource, 
            IEnumerable<string> offlineAnalyticsNames, Host host) 
            : base(sourceArchive, backupSource, host)
        {
            _binding = binding;
            // Only the first name is tracked; an empty sequence makes First throw, so at least one
            // name is required.
            _offlineAnalyticsName = offlineAnalyticsNames.First();

            Log.Debug("Create offline progress tracker for source<{0}> and offlineUnit<{1}>", sourceArchive, _offlineAnalyticsName);
        }

        public override void Start(DateTime beginTime, DateTime endTime, bool ignoreEventsUntilOfflineAnalyticsStart)
        {
            lock (_syncObject)
            {
                // Repeated Start calls are ignored, so handlers are attached once per start/stop
                // cycle.
                if (_started)
                    return;

                _watchdogTimer.Elapsed += watchdogTimerOnElapsed;

                _watchdogElapsed = false;
                // With ignoreEventsUntilOfflineAnalyticsStart true, events arriving before the
                // analytics reports Started are logged and dropped. The watchdog is not started
                // here; the first accepted event or the Started state change starts it.
                _expectEvents = !ignoreEventsUntilOfflineAnalyticsStart;

                Log.Debug("Start OfflineAnalyticsProgressTracker for {0} with expectEvents flag={1}", _offlineAnalyticsName, _expectEvents);
                _binding.OfflineAnalyticsStateChange += onOfflineAnalyticsStateChange;

                _beginTime = beginTime;
                _endTime = endTime;

                // Analytics position events arrive under the analytics name, and each accepted one
                // restarts the watchdog before its progress is processed.
                _processingPositionSubscr = _host.MultiplexerEvents.Subscribe<ReplicationStateEventArgs>(_offlineAnalyticsName, (sender, args) =>
                {
                    if (!_expectEvents)
                    {
                        Log.Warn("Received unexpected ReplicationStateEvent");
                        return;
                    }

                    restartWatchDogTimer();
                    processAnalyticsProgress(args);
                });

                // Replication progress arrives under the backup source name and updates the shared
                // replication state from which the status is derived.
                _replicationProgressSubscr = _host.MultiplexerEvents.Subscribe<ReplicationProgressChangeEventArgs>(_backupSource, (sender, args) =>
                {
                    if (!_expectEvents)
                    {
                        Log.Warn("Received unexpected ReplicationProgressChangeEventArgs");
                        return;
                    }

                    restartWatchDogTimer();
                    processReplicationProgress(args);
                });

                _started = true;
            }
        }

        public override void Stop()
        {
            lock (_syncObject)
            {
                if (!_started)
                    return;

                // Both subscriptions are released before _started is cleared; the next Start
                // creates new ones.
                _processingPositionSubscr.Dispose();
                _replicationProgressSubscr.Dispose();

                _started = false;

                _binding.OfflineAnalyticsStateChange -= onOfflineAnalyticsStateChange;
                // Clearing the intervals and the reported end time makes the next history
                // computation request a fresh history, since any real end time then differs from
                // MinValue.
                _sourceIntervals = null;
                _lastReportedEndTime = DateTime.MinValue;
            }

            // The timer is locked on its own, apart from _syncObject, because restartWatchDogTimer
            // and the Started handler also lock it.
            lock (_watchdogTimer)
            {
                _watchdogTimer.Elapsed -= watchdogTimerOnElapsed;
                _watchdogTimer.Stop();
            }
        }

        private void onOfflineAnalyticsStateChange(object sender, OfflineAnalyticsStateChangeEventArgs offlineAnalyticsStateChangeEventArgs)
        {
            // Only Started matters here: it opens the gate and arms the watchdog, so that silence
            // after the analytics starts ends in a timeout.
            if (offlineAnalyticsStateChangeEventArgs.State == EOfflineAnalyticsState.Started)
            {
                _expectEvents = true;
                lock (_watchdogTimer)
                {
                    _watchdogTimer.Start();
                }
            }
        }

        private void reportProgress()
        {
            ReplicationProgressState progressState;
            ReplicationState offlineUintState;
            int offlineOperationProgress;
            DateTime offlineUnitTimestamp;
            
            // The shared state is copied under the lock so that the status and the event are built
            // from one consistent set of values, outside the lock.
            lock (_locker)
            {
                progressState = _lastReplicationState.Clone();
                offlineUintState = _lastOfflineAnalyticsState;
                offlineOperationProgress = _lastOfflineAnalyticsProgress;
                offlineUnitTimestamp = _lastOfflineAnalyticsTime;
            }

            // Success, NoData and a state-based timeout only count once the analytics state is
            // ROS_COMPLETE; InternalError and an elapsed watchdog end tracking regardless.
            EImportProgressStatus status = convertReplicationProgressState(progressState, offlineOperationProgress, 
                offlineUintState == ReplicationState.ROS_COMPLETE);

            // Any terminal status stops the tracker and reports 100 percent, whatever the computed
            // percentage was.
            if (status != EImportProgressStatus.InProgress)
            {
                Stop();

                offlineOperationProgress = 100;
            }

            Log.Info("Report offline analytics progress for {0}: status={1}, percent={2}, position={3}", _offlineAnalyticsName,
                status,
                offlineOperationProgress,
                offlineUnitTimestamp.ToString(DATE_TIME_FORMAT));

            // The analytics position goes in as the last argument, next to the replication begin
            // and progress times.
            reportArguments(new ReplicationProgressEventArgs(
                offlineOperationProgress,
                status,
                progressState.BeginTime,
                progressState.ProgressTime,
                offlineUnitTimestamp));
        }

        private void processReplicationProgress(garvito.ngp.BusinessLayer.Impl.ArchiveImpl.ReplicationProgressChangeEventArgs args)
        {
            lock (_locker)
            {
                // The range check applies only when both bounds were given to Start; out-of-range
                // events are dropped here, not applied.
                if (_beginTime != DateTime.MinValue && _endTime != DateTime.MinValue)
                {
                    if (args.ProgressTime < _beginTime || args.ProgressTime > _endTime)
                    {
                        Log.Warn("Received replication progress with progress time <{0}> in not valid interval ({1} - {2}) for {3}", args.ProgressTime.ToString(DATE_TIME_FORMAT),
                            _beginTime.ToString(DATE_TIME_FORMAT), _endTime.ToString(DATE_TIME_FORMAT), _offlineAnalyticsName);

                        return;
                    }
                }

                _lastReplicationState.Update(args);
                // The analytics position is seeded with the replication begin time, so the first
                // report carries a real date instead of MinValue.
                if (_lastOfflineAnalyticsTime == DateTime.MinValue)
                {
                    _lastOfflineAnalyticsTime = args.BeginTime;
                }
                

                Log.Debug("Changed replication progress for {3}: {0} of ({1}, {2})."
                          + " State = {4}",
                    _lastReplicationState.ProgressTime.ToString(DATE_TIME_FORMAT),
                    _lastReplicationState.BeginTime.ToString(DATE_TIME_FORMAT),
                    _lastReplicationState.EndTime.ToString(DATE_TIME_FORMAT),
                    _offlineAnalyticsName,
                    args.State
                    );  
            }
            

            // Reported outside the lock, because reportProgress takes the lock itself and may call
            // Stop.
            reportProgress();
        }

        private void processAnalyticsProgress(ReplicationStateEventArgs args)
        {
            // Zero is what the one-argument ReplicationStateEventArgs constructor sets; such an
            // event has no position to place in the history, so it is skipped.
            if (args.Timestamp == 0)
            {
                Log.Error("Received offline analytics '{0}' progress event with zero timestamp", _offlineAnalyticsName);
                return;
            }

            ReplicationProgressState lastReplicationState;
            lock (_locker)
                lastReplicationState = _lastReplicationState.Clone();

            try
            {
                TimeSpan? total = null;
                // History is requested again whenever the replication end time changes, so that
                // newly recorded time extends the total.
                bool refreshHistory = _lastReportedEndTime != lastReplicationState.EndTime;
                // The helper returns thousandths of a percent: for a 3600 s history with 900 s
                // before the timestamp it returns 25000, which gives 25 here.
                var replicationOperationProgress = (int) (processProgressUsingSourceHistory(args.Timestamp, _beginTime,
                    lastReplicationState.EndTime, refreshHistory, out total) / 1000);

                Log.Debug("Changed offline analytics progress for {4}: timestamp={0}, state={1}, total={2}, progress={3}", convertTimestamp(args.Timestamp).ToString(DATE_TIME_FORMAT),
                    args.State.ToString(), total,
                    replicationOperationProgress, _offlineAnalyticsName);

                lock (_locker)
                {
                    // A zero result, for example after a failed history request, keeps the
                    // previous percentage instead of dropping back to zero.
                    if (replicationOperationProgress != 0)
                        _lastOfflineAnalyticsProgress = replicationOperationProgress;

                    _lastOfflineAnalyticsState = args.State;
                    _lastOfflineAnalyticsTime = convertTimestamp(args.Timestamp);
                }

                reportProgress();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while processing offline analitycs progress {0}", _offlineAnalyticsName);
                reportError(ex);
            }
        }

        private static DateTime convertTimestamp(long timestamp)
        {
            // ZERO_TIME is the tick count of 1900-01-01 and a tick is 100 ns, so 10000 ticks make
            // a millisecond; timestamp 1000 gives 1900-01-01 00:00:01.
            return new DateTime(ZERO_TIME + 10000*timestamp);
        }

        private void watchdogTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Elapsed can fire after Stop has cleared _started but before the handler is removed;
            // such calls are ignored.
            if (!_started)
            {
                return;
            }

            Log.Info("Offline analytics {0} watchdog event timeout elapsed, tracker is stopping.", _offlineAnalyticsName);

            // The flag forces a TimeoutError status, so reportProgress stops the tracker.
            _watchdogElapsed = true;
            reportProgress();
        }

        private void restartWatchDogTimer()
        {
            lock (_watchdogTimer)
            {
                // Stop followed by Start resets the countdown to the full 45 s; it also starts the
                // timer if it was not running yet.
                _watchdogTimer.Stop();
                _watchdogTimer.Start();
            }
        }

        public override void ResendProgressEvents()
        {
            // Without a concrete Host there is no event database to query, and the gate is left as
            // it was.
            var host = _binding.Archive.Host as Host;
            if (host == null)
                return;

            host.EventDatabase.ExecuteMethod(db =>
            {
                // request latest plastun event
                var filters = new[]
                {
                    new SearchFilter
                    {
                        // Filter for the latest replication state event of this analytics unit.
                        type = "ET_ReplicationStateEvent",
                        subjects = new[] { _offlineAnalyticsName },
                        values = new string[]{},
                        texts = new string[]{}
                    }
                };

                var json = JsonConvert.SerializeObject(
                    new Dictionary<string, IEnumerable<SearchFilter>> { { "filters", filters } },
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                var ids = db.ReadConfigEvents(new ru.Notification.Guid(Guid.NewGuid().ToByteArray()), json, 1, 0);
                if (ids.Length == 0)
                    return;

                Log.Debug("Found progress event for {0}", _offlineAnalyticsName);
                // The returned strings are event JSON, and only the first one is used.
                var arg = JsonConvert.DeserializeObject<Dictionary<string, object>>(ids[0]);
                if (arg == null || !arg.ContainsKey("body"))
                {
                    Log.Error("Inconsistent json deserialization, please check and fix");
                    return;
                }

                // The body comes back as a nested JSON object, so it is serialized again and read
                // as a flat dictionary to reach its timestamp and state.
                arg = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(arg["body"]));
                if (arg == null || !arg.ContainsKey("timestamp") || !arg.ContainsKey("state"))
                {
                    Log.Error("Inconsistent json deserialization, please check and fix");
                    return;
                }

                // The stored state and POSIX time string are converted into the same state and
                // timestamp form that live events carry.
                var reevent = new ReplicationStateEventArgs(EventTypes.Transform((EReplicationState) Convert.ToInt32(arg["state"])),
                    (long) TimestampQword.Convert(Utils.ParsePosixTime(arg["timestamp"].ToString())));

                lock (_locker)
                {
                    // Seeds the replication state so that its progress time is the event time. It
                    // is set to in progress or finished from the binding's current replication
                    // flag, which decides whether the replayed event can yield Success.
                    _lastReplicationState.Update(new ReplicationProgressChangeEventArgs(convertTimestamp(reevent.Timestamp),
                        DateTime.MinValue, DateTime.MinValue,
                        _binding.IsReplicationInProgress ? EReplicationProgressState.InProgress : EReplicationProgressState.Finished));
                }

                // Replays the stored event through the same path as a live one, which reports the
                // progress.
                processAnalyticsProgress(reevent);
            }, ex => Log.Error(ex, "Error while trying to send latest progress events for '{0}'", _offlineAnalyticsName));

            // Opens the gate after the replay, so later live events are processed even if no
            // Started state change arrives.
            _expectEvents = true;
        }
    }
}
