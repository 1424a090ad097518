/*
 * Tracks plain replication into a backup archive and reports it as a percentage of the source
 * archive's recorded time, with an estimate of the time left. Start subscribes to replication
 * progress for the backup source. Each event updates _lastReplicationState, computes progress
 * against the source history, raises Progress and then restarts a 45 s watchdog, whose expiry
 * reports a TimeoutError. processProgressUsingSourceHistory, convertReplicationProgressState and
 * the report helpers are shared with derived trackers, which keep their own event handling. Start
 * and stop are guarded by _syncObject, and the timer by locking the timer itself.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using ConfiguratorInterface;
    using garvito.ngp.BusinessLayer.Archive;
    using garvito.ngp.Common;
    using garvito.ngp.Common.Logging;
    using garvito.ru.MMSS;
    using StorageSource_package = garvito.ru.MMSS.StorageSource_package;

    class ReplicationProgressTracker : IReplicationProgressTracker
    {
        protected readonly object _syncObject = new object();
        private readonly object _progressLock = new object();
        /// <summary>
        /// Passed to GetHistory together with a limit of 1024.
        /// </summary>
        protected const int MIN_GAP = 60000;
        /// <summary>
        /// Timer interval in milliseconds: 45 s without a processed event raises the watchdog.
        /// </summary>
        protected const double WATCHDOG_TIMEOUT = 45000;
        protected const string DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm:ss:fff";

        /// <summary>
        /// Latest replication state, updated in place from each event and read for the position and
        /// the status.
        /// </summary>
        protected readonly ReplicationProgressState _lastReplicationState = new ReplicationProgressState();
        protected readonly string _backupSource;
        protected readonly Robust<StorageSource> _source;
        protected readonly IAdminClientHelper _adminHelper;
        protected readonly Host _host;
        protected readonly Timer _watchdogTimer = new Timer(WATCHDOG_TIMEOUT);
        protected bool _started;
        protected DateTime _beginTime;
        protected DateTime _endTime;
        /// <summary>
        /// End time used by the last history request; a different end time can trigger a new
        /// request.
        /// </summary>
        protected DateTime _lastReportedEndTime = DateTime.MinValue;

        protected IDisposable _replicationProgressSubscr;

        /// <summary>
        /// Set by the watchdog; while it is true every status computes as TimeoutError, until Start
        /// clears it.
        /// </summary>
        protected volatile bool _watchdogElapsed;
        /// <summary>
        /// Recorded intervals of the source archive in milliseconds since 1900-01-01; the loop in
        /// processProgressUsingSourceHistory treats them as ordered by begin time.
        /// </summary>
        protected StorageSource_package.Interval[] _sourceIntervals;

        /// <summary>
        /// Progress of the previous report in thousandths of a percent; together with
        /// _lastReportingTime it drives the time-left estimate.
        /// </summary>
        private long _lastRepotedProgress;
        private string localSrvName;
        private TimeSpan? _calculatedTimeLeft = null;
        private DateTime _lastReportingTime = DateTime.MinValue;

        /// <summary>
        /// Epoch of the millisecond timestamps exchanged with the archive.
        /// </summary>
        protected static readonly long ZERO_TIME = new DateTime(1900, 1, 1).Ticks;


        public ReplicationProgressTracker(string sourceArchive, string backupSource, Host host)
        {
            _backupSource = backupSource;
            _adminHelper = host.AdminHelper;
            _host = host;
            // The source archive is resolved by name through the admin helper inside the Robust
            // wrapper, which is what runs the history requests.
            _source = new Robust<StorageSource>(() => _adminHelper.ResolveObject(sourceArchive) as StorageSource);

            Log.Debug("Create simple progress tracker [{1}] for source<{0}>", sourceArchive, GetHashCode());

            localSrvName = CorbaHelpers.GetLocalName(sourceArchive);
        }

        public void Start(bool ignoreEventsUntilOfflineAnalyticsStart)
        {
            // MinValue bounds mean no range check, and in reportProgress they mean history up to
            // the current time.
            Start(DateTime.MinValue, DateTime.MinValue, ignoreEventsUntilOfflineAnalyticsStart);
        }



        /// <summary>
        /// The third argument is ignored here; derived trackers use it.
        /// </summary>
        public virtual void Start(DateTime beginTime, DateTime endTime, bool noUsed)
        {
            lock (_syncObject)
            {
                if (_started)
                    return;

                _calculatedTimeLeft = null;
                _lastRepotedProgress = 0;
                // Setting the reporting time here lets the first report that shows progress
                // already produce a time-left estimate.
                _lastReportingTime = DateTime.Now;

                _watchdogTimer.Elapsed += watchdogTimerOnElapsed;
                _watchdogElapsed = false;
                
                Log.Debug("Start ReplicationProgressTracker [{3}][{0}] from {1} to {2}", localSrvName, beginTime, endTime, GetHashCode());

                _beginTime = beginTime;
                _endTime = endTime;
                // The watchdog is restarted after each event, so it only begins counting once the
                // first event has arrived.
                _replicationProgressSubscr = _host.MultiplexerEvents.Subscribe<ReplicationProgressChangeEventArgs>(_backupSource, (sender, args) =>
                {
                    lock (_progressLock)
                    {
                        processReplicationProgress(args);
                    }
                    restartWatchDogTimer();
                });

                _started = true;
            }
        }

        public virtual void Stop()
        {
            Log.Debug("Stop ReplicationProgressTracker [{1}][{0}]", localSrvName, GetHashCode());
            lock (_syncObject)
            {
                if (!_started)
                    return;

                _replicationProgressSubscr.Dispose();
                _started = false;
            }

            lock (_watchdogTimer)
            {
                _watchdogTimer.Elapsed -= watchdogTimerOnElapsed;
                _watchdogTimer.Stop();
            }
        }

        public event EventHandler<ReplicationProgressEventArgs> Progress;
        public event EventHandler<ReplicationExceptionEventArgs> Error;

        public void Dispose()
        {
            // Stop detaches the handler and stops the timer before the timer is disposed.
            Stop();
            _watchdogTimer.Dispose();
        }

        protected long processProgressUsingSourceHistory(long timestamp, DateTime begintime, DateTime endtime, bool refreshHistory, out TimeSpan? total)
        {
            long progress = 0;
            try
            {
                if (refreshHistory)
                {
                    // Emptied before the request, so a failed request leaves no intervals from the
                    // previous end time.
                    _sourceIntervals = new StorageSource_package.Interval[] {};

                    Log.Debug("Request history [{0}] from {1} to {2}", localSrvName, begintime.ToPosixString(), endtime.ToPosixString());
                    // A failure is rethrown from the error callback and lands in the catch below,
                    // which reports it and returns zero.
                    _source.ExecuteMethod(s => s.GetHistory(begintime.ToPosixString(), endtime.ToPosixString(), 1024, MIN_GAP,
                        out _sourceIntervals), ex =>
                        {
                            // huston, we have a problem!
                            throw ex;
                        });
                    _lastReportedEndTime = endtime;
                }

                // subtract current agregate
                var sortedList = new List<StorageSource_package.Interval>();
                // Collects the history before the timestamp: whole intervals that end before it,
                // plus the interval that contains it, cut off at the timestamp. The first interval
                // starting at or after the timestamp ends the loop.
                foreach (var interval in _sourceIntervals)
                {
                    if (interval.beginTime >= timestamp)
                        break;

                    // it means, that we are counting some space of interval
                    if (interval.endTime > timestamp)
                    {
                        sortedList.Add(new StorageSource_package.Interval(interval.beginTime, timestamp));
                        break;
                    }
                    sortedList.Add(interval);
                }

                // Each interval's millisecond length is truncated to whole seconds before summing.
                var totalSec = _sourceIntervals.Aggregate(0L, (sum, next) => sum + (next.endTime - next.beginTime)/1000);
                total = TimeSpan.FromSeconds(totalSec);
                var timeProgress = sortedList.ToArray().Aggregate(0L, (sum, next) => sum + (next.endTime - next.beginTime) / 1000);

                if (totalSec != 0)
                {
                    // The result is in thousandths of a percent: 900 s done out of 3600 s gives
                    // 900*100*1000/3600 = 25000. A zero total leaves progress at 0.
                    progress = timeProgress * 100 * 1000 / totalSec;
                }

                Log.Debug("[{0}]: totalSec={1}, progressTime={2}, progress={3}", localSrvName, totalSec, timeProgress, progress);
            }
            catch (Exception ex)
            {
                // On failure total is null and progress is 0.
                total = null;
                Log.Error(ex, "Error while processing replication progress for {0}", localSrvName);
                reportError(ex);
            }
            return progress;
        }

        /// <summary>
        /// additionalFinishCheck gates NoData, the state timeout and Success; InternalError and an
        /// elapsed watchdog count regardless. Success also needs a nonzero percent, so a finished
        /// replication whose percent computes to 0 stays InProgress.
        /// </summary>
        protected EImportProgressStatus convertReplicationProgressState(ReplicationProgressState replicationState, int percent, bool additionalFinishCheck = true)
        {
            EImportProgressStatus status = EImportProgressStatus.InProgress;
            if (replicationState.State == EReplicationProgressState.InternalError)
                status = EImportProgressStatus.InternalError;
            else if (replicationState.State == EReplicationProgressState.NoData && additionalFinishCheck)
                status = EImportProgressStatus.NoData;
            else if (_watchdogElapsed || (replicationState.State == EReplicationProgressState.TimeoutError && additionalFinishCheck))
                status = EImportProgressStatus.TimeoutError;
            else if ((percent != 0 && replicationState.State == EReplicationProgressState.Finished) && additionalFinishCheck)
                status = EImportProgressStatus.Success;
            return status;
        }

        private void reportProgress(DateTime beginTime, DateTime endTime)
        {
            TimeSpan? total = null;

            // An open end falls back to the end given to Start, or to the current time if Start
            // had none.
            if (endTime == DateTime.MinValue)
                endTime = _endTime == DateTime.MinValue ? DateTime.Now : _endTime;

            if (beginTime == DateTime.MinValue)
                beginTime = _beginTime;

            // History is refreshed only when the end has moved forward by more than a minute,
            // which limits requests while the end is the current time and keeps moving.
            bool refreshHistory = endTime != _lastReportedEndTime && endTime - _lastReportedEndTime > TimeSpan.FromMinutes(1);

            // ProgressTime converted to milliseconds since 1900-01-01, the unit of the history
            // intervals.
            long timestamp = (_lastReplicationState.ProgressTime.Ticks - ZERO_TIME) / 10000;

            long progress = processProgressUsingSourceHistory(timestamp, beginTime, endTime, refreshHistory, out total);

            // Converts thousandths of a percent into a whole percent, truncated: 25999 gives 25.
            int percent = (int)progress/1000;

            var status = convertReplicationProgressState(_lastReplicationState, percent);

            // Terminal status: report 100 percent with zero time left, reset the estimate and stop
            // the watchdog.
            if (status != EImportProgressStatus.InProgress)
            {
                Log.Debug("EImportProgressStatus: {0} for {1}", status, localSrvName);
                _lastRepotedProgress = 0;
                _lastReportingTime = DateTime.MinValue;
                percent = 100;
                _calculatedTimeLeft = TimeSpan.Zero;
                lock (_watchdogTimer)
                {
                    _watchdogTimer.Elapsed -= watchdogTimerOnElapsed;
                    _watchdogTimer.Stop();
                }
                    
            }
            else if (progress - _lastRepotedProgress > 0)
            {
                if (_lastReportingTime != DateTime.MinValue)
                    _calculatedTimeLeft = TimeSpan.FromMilliseconds((DateTime.Now - _lastReportingTime).TotalMilliseconds * ((100000 - progress)/(double)(progress - _lastRepotedProgress)));
                _lastRepotedProgress = progress;
                _lastReportingTime = DateTime.Now;
            } 
            else
            {
                // With no gain the reference point moves to the current time, so the next estimate
                // is measured from here.
                if (progress - _lastRepotedProgress <= 0)
                {
                    _lastRepotedProgress = progress;
                    _lastReportingTime = DateTime.Now;
                }
            }

            Log.Info("Replic-progress [{5}][{0}]: status={1}, percent={2}, position={3}, expectedTimeLeft={4}", localSrvName,
                status,
                percent,
                _lastReplicationState.ProgressTime,
                _calculatedTimeLeft, GetHashCode());

            reportArguments(new ReplicationProgressEventArgs(
                percent,
                status,
                _lastReplicationState.BeginTime,
                _lastReplicationState.ProgressTime,
                DateTime.MinValue,
                _calculatedTimeLeft,
                total));
        }

        protected void reportArguments(ReplicationProgressEventArgs args)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from making it null
            // between the check and the call.
            var progress = Progress;
            if (progress != null) progress(this, args);
        }

        protected void reportError(Exception ex)
        {
            var handler = Error;
            if (handler != null) handler(this, new ReplicationExceptionEventArgs(ex));
        }

        private void processReplicationProgress(ReplicationProgressChangeEventArgs args)
        {
            // Out-of-range progress is only logged here and is still applied.
            if (_beginTime != DateTime.MinValue && _endTime != DateTime.MinValue)
            {
                if (args.ProgressTime < _beginTime || args.ProgressTime > _endTime)
                {
                    Log.Warn("Received replication progress with progress time <{0}> in not valid interval ({1} - {2}) of {3}",
                        args.ProgressTime.ToString(DATE_TIME_FORMAT),
                        _beginTime.ToString(DATE_TIME_FORMAT),
                        _endTime.ToString(DATE_TIME_FORMAT),
                        localSrvName);
                }
            }

            _lastReplicationState.Update(args);

            Log.Debug("Changed replic-progress of {4} for: {0} of ({1}, {2})."
                      + " State = {3}"
                      ,
                _lastReplicationState.ProgressTime.ToString(DATE_TIME_FORMAT),
                _lastReplicationState.BeginTime.ToString(DATE_TIME_FORMAT),
                _lastReplicationState.EndTime.ToString(DATE_TIME_FORMAT),
                args.State,
                localSrvName
                );

            // The event's own begin and end times bound the history; MinValue values fall back to
            // defaults inside reportProgress.
            reportProgress(_lastReplicationState.BeginTime, _lastReplicationState.EndTime);
        }

        private void watchdogTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Elapses that arrive after Stop are ignored.
            if (!_started)
            {
                return;
            }

            Log.Info("Replication watchdog event timeout elapsed, tracker is stopping.");

            lock (_progressLock)
            {
                _watchdogElapsed = true;
                reportProgress(DateTime.MinValue, DateTime.MinValue);
            }
        }

        private void restartWatchDogTimer()
        {
            lock (_watchdogTimer)
            {
                _watchdogTimer.Stop();
                _watchdogTimer.Start();
            }
        }

        /// <summary>
        /// The base tracker has nothing to resend.
        /// </summary>
        public virtual void ResendProgressEvents() { }
    }
}
