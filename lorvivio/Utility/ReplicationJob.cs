/*
 * Runs one replication-and-offline-analytics import and keeps a lock-guarded picture of its
 * progress. A job is either started fresh from a token and time range or restored from a saved
 * ReplicationJobState. In both cases it subscribes to a progress tracker and to analytics state
 * changes. The event handlers and GetProgress all update ImportProgressInfo under a lock on that
 * object, mapping tracker statuses and analytics states to EImportState and stopping the tracker
 * once a terminal state is reached. Dispose detaches the handlers, disposes the tracker and stops
 * replication if the import had not ended.
 */
using System;

using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common.Logging;
using static garvito.ngp.BusinessLayer.Archive.VolumeInformation;

namespace lorvivio.Utility
{
    public class ImportProgressInfo
    {
        public EImportState State { get; set; }
        public int Percent { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime ReplicationPosition { get; set; }
        public DateTime AnalyticsPosition { get; set; }
        public RecordingInformation RecordingInformation { get; set; }

        /// <summary>
        /// Shallow copy: the returned snapshot shares its RecordingInformation object with the job.
        /// </summary>
        public ImportProgressInfo Clone()
        {
            return MemberwiseClone() as ImportProgressInfo;
        }
    }

    /// <summary>
    /// Plain public fields holding the token, names and time range that the restoring constructor
    /// uses to rebuild a job; both times default to DateTime.MinValue.
    /// </summary>
    public class ReplicationJobState
    {
        public int Token;
        public string BindingName;
        public string ArchiveName;
        public DateTime BeginTime;
        public DateTime EndTime;

        public ReplicationJobState()
        {
            BeginTime = DateTime.MinValue;
            EndTime = DateTime.MinValue;
        }
    }

    class ReplicationJob : IDisposable
    {
        private readonly IOfflineAnaliticsSupported _offlineAnalitics;
        /// <summary>
        /// Set to null only by Dispose, which is why stop() locks on a local copy and rechecks the
        /// field.
        /// </summary>
        private IReplicationProgressTracker _tracker;

        private readonly ReplicationJobState _state = new ReplicationJobState();
        private readonly ImportProgressInfo _progressInfo = new ImportProgressInfo();

        /// <summary>
        /// Cleared by stop(); while it is set, GetProgress refreshes recording information from the
        /// archive.
        /// </summary>
        private volatile bool _isActive = true;
        /// <summary>
        /// One-shot flag for a restored job, consumed by the first progress event.
        /// </summary>
        private bool _needInitializeLoadedJob;

        public ReplicationJob(IOfflineAnaliticsSupported offlineAnalitics, int token, DateTime beginTime, DateTime endTime)
        {
            _offlineAnalitics = offlineAnalitics;
            _tracker = offlineAnalitics.CreateOfflineAnalyticsProgressTracker();
            if (_tracker == null)
            {
                // A job cannot run without a tracker, so construction fails with a message naming
                // the binding, archive and token.
                throw new Exception(generateTrackerErrorMessage(offlineAnalitics, token));
            }

            _state.Token = token;
            _state.BindingName = offlineAnalitics.Name;
            _state.ArchiveName = offlineAnalitics.Archive.Name;
            _state.BeginTime = beginTime;
            _state.EndTime = endTime;

            _progressInfo.StartTime = DateTime.MinValue;
            _progressInfo.ReplicationPosition = DateTime.MinValue;
            _progressInfo.AnalyticsPosition = DateTime.MinValue;

            // Handlers are attached before Start so that no early progress or error event is
            // missed.
            _tracker.Progress += trackerOnProgress;
            _tracker.Error += trackerOnError;
            _tracker.Start(beginTime, endTime, true);

            // обработку события надо начать до вызова, так как оно может придти мгновенно
            _offlineAnalitics.OfflineAnalyticsStateChange += onOfflineAnalyticsStateChange;
            _offlineAnalitics.StartReplicationAndOfflineAnalytics(beginTime, endTime);
            Log.Info("Started import job for {0} on archive {1} with token {2}", offlineAnalitics.Name, offlineAnalitics.Archive.Name, token);
        }

        public ReplicationJob(ReplicationJobState state, IOfflineAnaliticsSupported offlineAnalitics)
        {
            _needInitializeLoadedJob = true;
            _offlineAnalitics = offlineAnalitics;
            _tracker = offlineAnalitics.CreateOfflineAnalyticsProgressTracker();
            if (_tracker == null)
            {
                throw new Exception(generateTrackerErrorMessage(offlineAnalitics, state.Token));
            }

            _state = state;
            // A restored job is treated as running until events say otherwise, so state-change
            // mapping and error handling stay active.
            _progressInfo.State = EImportState.Started;

            _offlineAnalitics.OfflineAnalyticsStateChange += onOfflineAnalyticsStateChange;
            _tracker.Progress += trackerOnProgress;
            _tracker.Error += trackerOnError;
            _tracker.Start(_state.BeginTime, _state.EndTime, true);

            // The first progress event after this call is where trackerOnProgress checks whether
            // replication has to be restarted.
            _tracker.ResendProgressEvents();

            Log.Info("Loaded import job for {0} on archive {1} with token {2}", offlineAnalitics.Name, offlineAnalitics.Archive.Name, _state.Token);
        }

        public ReplicationJobState GetState()
        {
            // Returns the live state object, not a copy.
            return _state;
        }

        private void stop()
        {
            _isActive = false;
            // Copying to a local and rechecking _tracker inside the lock covers Dispose nulling
            // the field under the same lock.
            var tracker = _tracker;
            if (tracker == null)
            {
                return;
            }
            lock (tracker)
            {
                if (_tracker != null)
                {
                    _tracker.Stop();
                }
            }
        }

        private void onOfflineAnalyticsStateChange(object sender, OfflineAnalyticsStateChangeEventArgs offlineAnalyticsStateChangeEventArgs)
        {
            Log.Debug("OfflineAnalytics '{0}' state changed to {1}", BindingName, offlineAnalyticsStateChangeEventArgs.State);

            lock (_progressInfo)
            {
                // Only a pending or running import is remapped, so a terminal state already set is
                // never overwritten; unlisted analytics states leave it unchanged.
                if (stateIsPendingOrStarted())
                {
                    switch (offlineAnalyticsStateChangeEventArgs.State)
                    {
                        case EOfflineAnalyticsState.STARTED:
                            _progressInfo.State = EImportState.Started;
                            break;
                        case EOfflineAnalyticsState.STOP_BY_USER:
                            _progressInfo.State = EImportState.StoppedByUserRequest;
                            break;
                        case EOfflineAnalyticsState.STOPPED_WITH_ERROR:
                            _progressInfo.State = EImportState.StoppedWithError;
                            break;
                        case EOfflineAnalyticsState.STOPPED_WITH_ERROR_SOURCE_NOT_READY:
                            _progressInfo.State = EImportState.StoppedWithErrorNotReady;
                            break;
                        case EOfflineAnalyticsState.STOPPED_WITH_ERROR_WRONG_TIME_RANGE:
                            _progressInfo.State = EImportState.StoppedWithErrorWrongTimeRange;
                            break;
                    }
                }

                // Any state other than Started, whether just set or set earlier, stops the
                // tracker; repeated calls only clear the flag again and call Stop again.
                if (_progressInfo.State != EImportState.Started)
                {
                    stop();
                }
            }
        }

        public ImportProgressInfo GetProgress(bool updateCache)
        {
            lock (_progressInfo)
            {
                if (_isActive)
                {
                    // Refreshes only while active; after stop() the last recording information is
                    // returned unchanged.
                    updateRecordingInformation(updateCache);
                }
                // Cloning under the lock gives the caller a consistent snapshot that later events
                // cannot change.
                return _progressInfo.Clone();
            }
        }

        public string BindingName
        {
            // Reads the live binding name rather than the one saved in _state.
            get { return _offlineAnalitics.Name; }
        }

        public void Dispose()
        {
            // The tracker lock and the progress lock are taken one after the other, never nested,
            // while the event handlers take the progress lock and then the tracker lock inside
            // stop().
            _offlineAnalitics.OfflineAnalyticsStateChange -= onOfflineAnalyticsStateChange;

            // очищаем любые ожидающие обработки события, которые могут приводить к рассогласованию
            lock (_tracker)
            {
                _tracker.Progress -= trackerOnProgress;
                _tracker.Error -= trackerOnError;
                _tracker.Dispose();
                _tracker = null;
            }

            lock (_progressInfo)
            {
                // Replication is stopped only if the import never reached a terminal state.
                if (stateIsPendingOrStarted())
                {
                    _offlineAnalitics.StopReplicationAndOfflineAnalytics(true);
                }
            }
        }

        private void updateRecordingInformation(bool updateCache)
        {
            // Callers hold the _progressInfo lock; updateCache is passed straight through to the
            // archive.
            var recordingInformation = _offlineAnalitics.Archive.GetRecordingInformation(updateCache);
            if (recordingInformation == null)
            {
                return;
            }

            // Worked example: recording 70 plus system 30 against capacity 100 gives 100 >= 100,
            // so the buffer counts as full; zero occupancy or zero capacity skips the check.
            var occuped = recordingInformation.RecordingSize + recordingInformation.SystemSize;
            if (occuped > 0
                && recordingInformation.Capacity > 0
                && occuped >= recordingInformation.Capacity)
            {
                // Sets the state directly and stops replication but not the tracker; any later
                // analytics state change then sees a non-Started state and calls stop().
                _progressInfo.State = EImportState.StoppedWithErrorBuffer;
                _offlineAnalitics.StopReplicationAndOfflineAnalytics(true);
            }

            _progressInfo.RecordingInformation = recordingInformation;
        }

        private bool stateIsPendingOrStarted()
        {
            return _progressInfo.State == EImportState.Pending
                   || _progressInfo.State == EImportState.Started;
        }

        private void trackerOnError(object sender, ReplicationExceptionEventArgs replicationExceptionEventArgs)
        {
            lock (_progressInfo)
            {
                // Errors are acted on only while Started; once a terminal state is set they are
                // ignored.
                if (_progressInfo.State == EImportState.Started)
                {
                    Log.Error(replicationExceptionEventArgs.Error, "Error while receiving replication progress for '{0}'", BindingName);
                    _progressInfo.State = EImportState.StoppedWithError;
                    // обязательно надо закрыть tracker, иначе процесс улетит в бесконечный цикл
                    stop();
                }
            }
        }

        private void trackerOnProgress(object sender, ReplicationProgressEventArgs replicationProgressEventArgs)
        {
            lock (_progressInfo)
            {
                _progressInfo.Percent = replicationProgressEventArgs.Percent;
                // A MinValue start time in the event means none was reported, so an earlier known
                // start time is kept.
                if (replicationProgressEventArgs.StartTime != DateTime.MinValue)
                {
                    _progressInfo.StartTime = replicationProgressEventArgs.StartTime;
                }
                _progressInfo.ReplicationPosition = replicationProgressEventArgs.ReplicationPosition;
                _progressInfo.AnalyticsPosition = replicationProgressEventArgs.AnalyticsPosition;
                switch (replicationProgressEventArgs.Status)
                {
                    case EImportProgressStatus.FINISHED:
                        // If replication never moved past its start, e.g. start and position both
                        // 10:00, the result is FinishedEmpty, and otherwise Finished. The forced
                        // refresh that follows can still replace this with StoppedWithErrorBuffer.
                        // Statuses not listed leave the state unchanged.
                        _progressInfo.State = (_progressInfo.StartTime == _progressInfo.ReplicationPosition) ? EImportState.FinishedEmpty : EImportState.Finished;
                        updateRecordingInformation(true);
                        stop();
                        break;
                    case EImportProgressStatus.ERROR_TIMEOUT:
                        _progressInfo.State = EImportState.StoppedWithErrorTimeout;
                        stop();
                        break;
                    case EImportProgressStatus.ERROR_FINISHED_WITH_NO_DATA:
                        _progressInfo.State = EImportState.StoppedWithErrorNoData;
                        stop();
                        break;
                    case EImportProgressStatus.ERROR_WITH_EXCEPTION:
                        _progressInfo.State = EImportState.StoppedWithError;
                        stop();
                        break;
                }

                // Restarts replication for a restored job only if it still counts as Started and
                // the analytics side reports nothing in progress; the flag is cleared either way,
                // so this runs once.
                if (_needInitializeLoadedJob)
                {
                    if (_progressInfo.State == EImportState.Started
                        && !_offlineAnalitics.IsReplicationInProgress)
                    {
                        _offlineAnalitics.StartReplicationAndOfflineAnalytics(_state.BeginTime, _state.EndTime);
                    }

                    _needInitializeLoadedJob = false;
                }

            }
        }

        private static string generateTrackerErrorMessage(IOfflineAnaliticsSupported offlineAnalitics, int token)
        {
            return string.Format("Can't create offline analytics progress tracker for {0} on archive {1} with token {2}",
                    offlineAnalitics.Name, offlineAnalitics.Archive.Name, token);
        }
    }
}
