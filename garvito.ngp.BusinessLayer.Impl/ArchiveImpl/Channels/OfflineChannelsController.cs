/*
 * Drives offline analytics for one archive binding: it imports a recorded time range from a
 * storage source into the binding's backup destinations, then restarts the analytics applications
 * that read that data. Channels are kept by access point, and each distinct application gets one
 * replication-state subscription and one application-status subscription. StartAnalitycs claims
 * the Starting state, then begins a polling task that waits for the destinations and the source
 * history. A second task waits on that one through an event, trims the request to the first
 * available interval, starts replication, restarts the analytics applications and waits for them
 * to report progress. Event handlers, StopAnalitycs and clearState share the state behind
 * _syncProgressData and cancel the current run through _cancelationTokenSource.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Internal;
using Castle.Components.DictionaryAdapter;
using omg.org;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Common.OffersPropertyNames;
using garvito.ngp.Component;
using garvito.ru.InfraServer;
using garvito.ru.MMSS;
using garvito.ru.MMSS.StorageSource_package;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Channels
{
    internal class OfflineChannelsController : IOfflineChannelsController
    {
        /// <summary>
        /// Pairs a channel's analytics source with the application name parsed from its access
        /// point; subscriptions are keyed by that name, so several channels of one application
        /// share them.
        /// </summary>
        private class ChannelInfo
        {
            private readonly string _federalName;
            private readonly IVmdaSource _vmdaSource;

            public string FederalName
            {
                get { return _federalName; }
            }

            public IVmdaSource VmdaSource
            {
                get { return _vmdaSource; }
            }

            public ChannelInfo(string accessPoint, IVmdaSource vmdaSource)
            {
                _federalName = ObjectName.Parse(accessPoint).FederalApplicationName;
                _vmdaSource = vmdaSource;
            }
        }

        /// <summary>
        /// Longest wait, in milliseconds, for the restarted analytics applications to report
        /// replication progress before the run is cleared.
        /// </summary>
        private const int WAIT_OFFLINE_ANALITYCS_STARTED = 60000;
        /// <summary>
        /// Pause in milliseconds between polling attempts in waitSourceAndDestination; with
        /// MAX_ATTEMPT_COUNT it bounds the polling to about 30 attempts of 1000 ms.
        /// </summary>
        private const int WAIT_SOURCE_TIMEOUT = 1000;
        private const int MAX_ATTEMPT_COUNT = 30;
        /// <summary>
        /// Guards _replicationState, _sourceIntervals, the two analytics flags and the token
        /// source; every handler and background task locks it before touching them.
        /// </summary>
        private readonly Host _hostImpl;
        private readonly object _syncProgressData;

        private readonly IOfflineAnaliticsSupportedImpl _binding;
        /// <summary>
        /// Channels keyed by analytics access point; AddChannel ignores an access point that is
        /// already present.
        /// </summary>
        private readonly ConcurrentDictionary<string, ChannelInfo> _channels;
        private readonly ConcurrentDictionary<string, IDisposable> _offlineApplicationStateSubscribers;
        private readonly ConcurrentDictionary<string, IDisposable> _offlineReplicationStateSubscribers;
        /// <summary>
        /// Access point of the source storage, found once in the constructor; an empty string means
        /// none was found, and start, stop and the offline tracker then do nothing.
        /// </summary>
        private readonly string _backupSource;
        /// <summary>
        /// Set when source polling ends, so runReplication can stop waiting early; StopAnalitycs
        /// also sets it to release a waiting run.
        /// </summary>
        private readonly AutoResetEvent _waitSourceAndDestEvent;
        /// <summary>
        /// Set by the replication-state handler once the analytics application works and
        /// replicates, or by StopAnalitycs, to end the 60-second wait in runReplication.
        /// </summary>
        private readonly AutoResetEvent _waitOfflineAnalitycs;

        private CancellationTokenSource _cancelationTokenSource;
        /// <summary>
        /// First history intervals read from the source; null means not yet read, and clearState
        /// resets it so the next run reads them again.
        /// </summary>
        private IEnumerable<Interval> _sourceIntervals;
        private ReplicationState _replicationState = ReplicationState.Idle;
        private bool _isOfflineAnalitycsAppStarted;
        private bool _isOfflineAnalitycsInProgress;
        /// <summary>
        /// Status subscription for the archive application, disposed in Dispose.
        /// </summary>
        private readonly EventReceiver.Subscription _stateChangedSubscription;

        /// <summary>
        /// Guards _isReplicationInProgress between StopAnalitycs and archiveStateChangedHandler.
        /// </summary>
        private readonly Object _progressLocker = new object();
        /// <summary>
        /// Range of the last StartAnalitycs call, kept so archiveStateChangedHandler can run the
        /// same import again after the archive restarts.
        /// </summary>
        private DateTime _beginTime = DateTime.MinValue;
        private DateTime _endTime = DateTime.MinValue;
        /// <summary>
        /// Timestamp of the newest archive status handled; older events are dropped.
        /// </summary>
        private DateTime _lastArchiveStateEventTime = DateTime.MinValue;
        /// <summary>
        /// True while an import is meant to be running; an archive that comes back to AppWorked
        /// with this set starts the import again.
        /// </summary>
        private bool _isReplicationInProgress;


        public event EventHandler<ReplicationStateEventArgs> AnalyticsStateChanged;

        /// <summary>
        /// Returns a list copy, so callers can enumerate it while channels are added or removed;
        /// channels without a source are left out.
        /// </summary>
        public IEnumerable<IVmdaSource> VmdaSources
        {
            get
            {
                return _channels.Values.Select(src => src.VmdaSource).Where(vmda => vmda != null).ToList();
            }
        }

        public ReplicationState OfflineAnalitycsState
        {
            get
            {
                lock (_syncProgressData)
                {
                    return _replicationState;
                }
            }
            // The new value is stored under the lock, but handlers are called only after it is
            // released, and only when the value changed. Monitor locks are reentrant, so callers
            // that already hold _syncProgressData can still set it; in that case handlers run
            // while they hold it.
            private set
            {
                var needNotification = false;
                lock (_syncProgressData)
                {
                    if (_replicationState != value)
                    {
                        _replicationState = value;
                        needNotification = true;
                    }
                }

                if (needNotification)
                {
                    Log.Debug("Call event handlers for analitycsStateChanged <{0}>", _replicationState);
                    EventCallHelper.Call(AnalyticsStateChanged, _binding, new ReplicationStateEventArgs(value));
                }
            }
        }

        public OfflineChannelsController(Host hostImpl, IOfflineAnaliticsSupportedImpl binding)
        {
            _syncProgressData = new object();
            _offlineApplicationStateSubscribers = new ConcurrentDictionary<string, IDisposable>();
            _offlineReplicationStateSubscribers = new ConcurrentDictionary<string, IDisposable>();
            _channels = new ConcurrentDictionary<string, ChannelInfo>();
            _waitSourceAndDestEvent = new AutoResetEvent(false);
            _waitOfflineAnalitycs = new AutoResetEvent(false);

            _hostImpl = hostImpl.ArgumentNotNull("hostImpl");
            _binding = binding.ArgumentNotNull("binding");

            // Found before the subscription below is made, so archive events never see an unset
            // _backupSource.
            _backupSource = getBackupSource(_binding);

            ObjectName archiveName = ObjectName.Parse(binding.Archive.Name);
            _stateChangedSubscription = hostImpl.InfraServerEvents.Subscribe<InfraItemStatusArgs>(archiveName.FederalApplicationName, archiveStateChangedHandler);
            // Starts from the binding's own flag, so an import already running when the controller
            // is built is resumed after an archive restart.
            _isReplicationInProgress = _binding.IsReplicationInProgress;
        }

        /// <summary>
        /// Finds the parent detector from the ApplicationDataSource offer whose access point equals
        /// origin, builds the analytics source, then subscribes to the channel's application unless
        /// another channel of the same application already did.
        /// </summary>
        public void AddChannel(string vmdaAccessPoint, string origin)
        {
            if (_channels.ContainsKey(vmdaAccessPoint))
            {
                Log.Warn("Offline analitycs channels already exist in controller. Need to remove it first");
                return;
            }

            // Stays empty when origin is null or empty or no offer matches; the first matching
            // offer wins.
            string parentDetector = string.Empty;
            if (!string.IsNullOrEmpty(origin))
            {
                Offer[] detectorOffers = _hostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("ApplicationDataSource"),
                    o => (o.GetAccessPoint() == origin));
                if (detectorOffers.Any())
                    parentDetector = detectorOffers.First().GetPropertyValueAs<string>(PropertyName.PARENT_DETECTOR);
            }

            var vmdaSource = new VmdaSource(_hostImpl, VmdaSourceType.AnalyticsChannel, vmdaAccessPoint, "application/vmda", parentDetector);
            Log.Debug("Add channel <{0}> for <{1}> successful", vmdaAccessPoint, _backupSource);

            var channelInfo = new ChannelInfo(vmdaAccessPoint, vmdaSource);
            _channels.TryAdd(vmdaAccessPoint, channelInfo);

            if (!_offlineReplicationStateSubscribers.ContainsKey(channelInfo.FederalName))
            {
                var subscription = _hostImpl.MultiplexerEvents.Subscribe<ReplicationStateEventArgs>(channelInfo.FederalName, offlineAnalitycsChannel_ReplicationStateChanged);
                _offlineReplicationStateSubscribers.TryAdd(channelInfo.FederalName, subscription);
            }
            if (!_offlineApplicationStateSubscribers.ContainsKey(channelInfo.FederalName))
            {
                var subscription = _hostImpl.InfraServerEvents.Subscribe<InfraItemStatusArgs>(channelInfo.FederalName, offlineAnalyticsApp_StateChanged);
                _offlineApplicationStateSubscribers.TryAdd(channelInfo.FederalName, subscription);
            }
        }

        /// <summary>
        /// A missing access point is not an error: subscriptions of applications no channel uses
        /// any longer are pruned either way.
        /// </summary>
        public void RemoveChannel(string vmdaAccessPoint)
        {
            ChannelInfo channelInfo;
            if (_channels.TryRemove(vmdaAccessPoint, out channelInfo))
            {
                Log.Debug("Remove channel <{0}> for <{1}> successful", vmdaAccessPoint, _backupSource);
            }

            // Names still in use after the removal; any subscribed name outside this set is
            // disposed from both dictionaries.
            IEnumerable<string> federalNames = _channels.Select(inf => inf.Value.FederalName);
            IEnumerable<string> fedNamesToRemove = _offlineApplicationStateSubscribers.Keys.Except(federalNames);

            removeSubscribers(fedNamesToRemove, _offlineReplicationStateSubscribers);
            removeSubscribers(fedNamesToRemove, _offlineApplicationStateSubscribers);
        }

        /// <summary>
        /// Returns null when there is no source storage or no BackupSource offer matches this
        /// archive and binding name; otherwise the tracker follows the distinct application names
        /// of the current channels.
        /// </summary>
        public IReplicationProgressTracker GetOfflineAnalyticsProgressTracker()
        {
            var fedNames = _channels.Select(ch => ch.Value.FederalName).Distinct().ToList();

            if (string.IsNullOrEmpty(_backupSource))
                return null;

            Offer[] backupSourceOffers = _hostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("BackupSource"),
                o => (o.GetPropertyValueAs<string>(PropertyName.STORAGE) == _binding.Archive.Name
                && o.GetPropertyValueAs<string>(PropertyName.BINDING_NAME) == _binding.Name));
            if (!backupSourceOffers.Any())
            {
                Log.Error("Can't get backup source");
                return null;
            }

            return new OfflineAnalyticsProgressTracker(_binding, _backupSource, backupSourceOffers.First().GetPropertyValueAs<string>(PropertyName.ACCESS_POINT), fedNames, _hostImpl);
        }

        public IReplicationProgressTracker GetReplicationProgressTracker()
        {
            // A permanently written binding replicates into a BackupSource; any other write mode
            // uses a StorageSource offer.
            string backupSourceOfferType = (_binding.WriteMode == ArchiveWriteMode.Permanently) ? "BackupSource" : "StorageSource";
            Offer[] backupSourceOffers = _hostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make(backupSourceOfferType),
                o => (o.GetPropertyValueAs<string>(PropertyName.STORAGE) == _binding.Archive.Name
                && o.GetPropertyValueAs<string>(PropertyName.BINDING_NAME) == _binding.Name));
            if (!backupSourceOffers.Any())
            {
                Log.Error("Can't get replication source");
                return null;
            }

            return new ReplicationProgressTracker(_backupSource, backupSourceOffers.First().GetPropertyValueAs<string>(PropertyName.ACCESS_POINT), _hostImpl);
        }

        /// <summary>
        /// Claims the Starting state and rejects a reversed range before the background work
        /// starts, so the method returns at once; the result comes later through the state events
        /// and NotifyOfflineAnalyticsState.
        /// </summary>
        public void StartAnalitycs(DateTime beginTime, DateTime endTime)
        {
            Log.Info("Start replication and offline analytics <{0}>: {1}, {2}", _backupSource, beginTime, endTime);
            if (string.IsNullOrEmpty(_backupSource))
            {
                Log.Warn("Embedded storage source not found <{0}>", _binding.SourceArchiveName);
                return;
            }

            // Check and set under one lock, so of two concurrent calls only one gets past Starting
            // or Updating.
            lock (_syncProgressData)
            {
                if (OfflineAnalitycsState == ReplicationState.Starting
                    || OfflineAnalitycsState == ReplicationState.Updating)
                {
                    Log.Warn("Analitycs already started");
                    return;
                }
                OfflineAnalitycsState = ReplicationState.Starting;
            }
            // An equal begin and end also fails, and the state goes to Stopped instead of staying
            // Starting.
            if (endTime <= beginTime)
            {
                Log.Error("Can't start offline analytics import - begin time is greater than end time");
                _binding.NotifyOfflineAnalyticsState(EOfflineAnalyticsState.Failed);
                OfflineAnalitycsState = ReplicationState.Stopped;
                return;
            }
            _beginTime = beginTime;
            _endTime = endTime;
            waitAndRunReplicationAndAnalitycs(beginTime, endTime);
        }

        /// <summary>
        /// Stops analytics in two background steps: first every channel's application, then,
        /// whatever that step's outcome, the backup sources, followed by clearState and a final
        /// notification.
        /// </summary>
        public void StopAnalitycs(bool isPlanned)
        {
            Log.Info("{0} stop offline analytics", isPlanned ? "Planned" : "Emergency");
            lock (_progressLocker)
            {
                // Cleared first, so an archive coming back to AppWorked during the stop does not
                // start a new import.
                _isReplicationInProgress = false;
            }
            if (string.IsNullOrEmpty(_backupSource))
            {
                Log.Warn("Embedded storage source not found <{0}>", _binding.SourceArchiveName);
                return;
            }

            // Cancels the running poll and replication tasks; it is null when no run was started
            // or clearState already ran.
            if (_cancelationTokenSource != null)
            {
                _cancelationTokenSource.Cancel();
            }

            // Releases any task blocked on either event now instead of after its timeout.
            _waitSourceAndDestEvent.Set();
            _waitOfflineAnalitycs.Set();

            Task.Factory.StartNew(() =>
            {
                var analyticsApplicationList = _channels.Select(inf => inf.Value.FederalName).ToList();
                foreach (var applicationName in analyticsApplicationList)
                {
                    Log.Debug("Try to stop offline analytics unit <{0}>", applicationName);

                    _hostImpl.AdminHelper.ExecutionManager.Stop(ObjectName.Parse(applicationName).ToCosName(), false);

                    Log.Debug("Finish stop offline analytics unit <{0}>", applicationName);
                }
            },
            CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default)
                .ContinueWith(task =>
                {
                    Log.Debug("Start stop backup sources");

                    _binding.StopBackupSources();
                    clearState();

                    Log.Debug("Finish stop backup sources");

                    // A planned stop reports Success, any other stop reports Stopped.
                    _binding.NotifyOfflineAnalyticsState(isPlanned ? EOfflineAnalyticsState.Success : EOfflineAnalyticsState.Stopped);
                },
                CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Disposes both subscription dictionaries before removing the channels, so the prune in
        /// RemoveChannel finds nothing left to dispose.
        /// </summary>
        public void Dispose()
        {
            _stateChangedSubscription.Dispose();
            clearState();
            _offlineReplicationStateSubscribers.Values.ForEach(dsp => dsp.Dispose());
            _offlineApplicationStateSubscribers.Values.ForEach(dsp => dsp.Dispose());
            _offlineReplicationStateSubscribers.Clear();
            _offlineApplicationStateSubscribers.Clear();

            foreach (var addrToRemove in _channels.Keys.ToList())
            {
                RemoveChannel(addrToRemove);
            }
        }

        /// <summary>
        /// TryRemove makes each subscription disposed at most once, even if a name repeats or
        /// another thread removed it first.
        /// </summary>
        private void removeSubscribers(IEnumerable<string> namesToRemove, ConcurrentDictionary<string, IDisposable> subscriberCollection)
        {
            foreach (var accessPoint in namesToRemove)
            {
                IDisposable subscription;
                if (subscriberCollection.TryRemove(accessPoint, out subscription))
                {
                    subscription.Dispose();
                }
            }
        }

        /// <summary>
        /// Picks the first StorageSource offer for the source archive that has no
        /// REPLICATION_SOURCE property and returns its access point, or an empty string when none
        /// exists.
        /// </summary>
        private string getBackupSource(IReplicationArchiveBinding binding)
        {
            Offer[] soureReplicationOffers = _hostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("StorageSource"),
                    o => (o.GetPropertyValueAs<string>(PropertyName.STORAGE)
                    == binding.SourceArchiveName && !o.ContainsProperty(PropertyName.REPLICATION_SOURCE)));
            if (!soureReplicationOffers.Any())
            {
                Log.Debug("Can't get offer for embedded storage <{0}>", binding.SourceArchiveName);
                return string.Empty;
            }
            return soureReplicationOffers.First().GetPropertyValueAs<string>(PropertyName.ACCESS_POINT);
        }

        /// <summary>
        /// A fresh token source for each run; both methods start tasks and return at once, and the
        /// two tasks meet through _waitSourceAndDestEvent.
        /// </summary>
        private void waitAndRunReplicationAndAnalitycs(DateTime beginTime, DateTime endTime)
        {
            _cancelationTokenSource = new CancellationTokenSource();
            waitSourceAndDestination(beginTime, endTime);
            runReplication(beginTime, endTime);
        }

        private void waitSourceAndDestination(DateTime beginTime, DateTime endTime)
        {
            // Never set, so WaitOne on it is only a pause of WAIT_SOURCE_TIMEOUT between attempts.
            var waiter = new AutoResetEvent(false);

            var destinations = new EditableList<string>();
            // Defers resolving the source storage until the history is read inside the loop.
            var source = new Robust<StorageSource>(() => _hostImpl.AdminHelper.ResolveObject(_backupSource) as StorageSource);
            Task.Factory.StartNew(() =>
            {
                Interval[] sourceIntervals = null;
                // Each attempt rebuilds the destination list from the binding and removes every
                // destination that now resolves to a BackupSource; only when the list is empty is
                // the source history read.
                for (int i = 0; i < MAX_ATTEMPT_COUNT; i++)
                {
                    destinations.Clear();
                    // Access points with no BackupSource offer give an empty value and are left
                    // out, so they are never waited for.
                    destinations.AddRange(_binding.AccessPoints.Select(accessPoint => new OnlySamplingBackupSourceOfferPropertyValueGetter(_binding.Archive.Name, accessPoint, _hostImpl)).Select(propertyGetter => propertyGetter.GetPropertyValue(PropertyName.ACCESS_POINT)).Where(destAP => !string.IsNullOrEmpty(destAP)));
                    destinations.ForEach(ch => Log.Debug("[{1}] waitSourceAndDestination {0}", ch, GetHashCode()));

                    if (_cancelationTokenSource.Token.IsCancellationRequested)
                        _cancelationTokenSource.Token.ThrowIfCancellationRequested();

                    // Iterates a copy, because resolved destinations are removed from the list
                    // inside the loop.
                    foreach (var destAddress in destinations.ToList())
                    {
                        if (_cancelationTokenSource.Token.IsCancellationRequested)
                            _cancelationTokenSource.Token.ThrowIfCancellationRequested();

                        try
                        {
                            var backupSource = _hostImpl.AdminHelper.ResolveObject(destAddress) as BackupSource;
                            if (backupSource != null)
                            {
                                Log.Info("Destination<{0}> is received", destAddress);
                                destinations.Remove(destAddress);
                            }
                        }
                        catch (Exception)
                        {
                            Log.Debug("Destination <{0}> not found", destAddress);
                        }
                    }

                    if (!destinations.Any())
                    {
                        lock (_syncProgressData)
                        {
                            // History is read at most once per run, under the lock, so
                            // getFirstInterval in the other task sees either null or the complete
                            // list.
                            if (_sourceIntervals == null)
                            {
                                source.ExecuteMethod(s =>
                                {
                                    // Errors from the call are dropped, so a failed read just
                                    // leaves the intervals unset until the next attempt.
                                    s.GetHistory(beginTime.ToPosixString(), endTime.ToPosixString(), 1, 1, out sourceIntervals);
                                }, ex =>
                                {
                                    // noop
                                });
                                if (sourceIntervals != null && sourceIntervals.Any())
                                {
                                    Log.Debug("Archive interval received for <{0}>", _backupSource);
                                    _sourceIntervals = new List<Interval>(sourceIntervals);
                                }
                            }
                        }
                    }

                    // Stops early only when intervals are known and every destination resolved;
                    // otherwise the loop runs out after 30 attempts.
                    if (_sourceIntervals != null && _sourceIntervals.Any() && !destinations.Any())
                    {
                        break;
                    }

                    waiter.WaitOne(WAIT_SOURCE_TIMEOUT);
                }

                // Set on every exit from the loop, also when it runs out, so the waiting
                // replication task goes on and finds the missing intervals itself.
                _waitSourceAndDestEvent.Set();

                if (_sourceIntervals == null || !_sourceIntervals.Any())
                {
                    Log.Warn("Source archive not availalbe <{0}>", _backupSource);
                }
                if (destinations.Any())
                {
                    Log.Warn("Not all destination BackupSources available");
                }
            },

            _cancelationTokenSource.Token, TaskCreationOptions.None, TaskScheduler.Default)
            .ContinueWith(task => waiter.Dispose(), TaskScheduler.Default);
        }

        /// <summary>
        /// Reads the first stored interval under the lock; returns false and a default interval
        /// while none has been read.
        /// </summary>
        private bool getFirstInterval(out Interval firstInterval)
        {
            firstInterval = new Interval();
            lock (_syncProgressData)
            {
                if (_sourceIntervals != null && _sourceIntervals.Any())
                {
                    firstInterval = _sourceIntervals.First();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts replication for the first source interval, then restarts the analytics
        /// applications and checks that they report progress. The token is copied so later checks
        /// still test this run's token after clearState sets the field to null.
        /// </summary>
        private void runReplication(DateTime beginTime, DateTime endTime)
        {
            var token = _cancelationTokenSource.Token;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (_cancelationTokenSource.Token.IsCancellationRequested)
                        _cancelationTokenSource.Token.ThrowIfCancellationRequested();

                    Interval firstInterval;

                    // No interval yet: wait up to 31 × 1000 = 31000 ms, one attempt longer than
                    // the poller needs, or until the poller or StopAnalitycs sets the event.
                    if (!getFirstInterval(out firstInterval))
                    {
                        Log.Info("Start waiting <{0}> seconds for source and destinations for {1}", MAX_ATTEMPT_COUNT + 1, _backupSource);
                        _waitSourceAndDestEvent.WaitOne((MAX_ATTEMPT_COUNT + 1) * WAIT_SOURCE_TIMEOUT);
                    }

                    if (token.IsCancellationRequested)
                        token.ThrowIfCancellationRequested();

                    if (getFirstInterval(out firstInterval))
                    {
                        // Interval bounds are milliseconds since 1900-01-01; for example beginTime
                        // 3600000 gives 1900-01-01 01:00:00.
                        long beginBaseTicks = new DateTime(1900, 1, 1).Ticks;

                        var startTime = new DateTime(beginBaseTicks + TimeSpan.TicksPerMillisecond * firstInterval.beginTime);
                        var stopTime = new DateTime(beginBaseTicks + TimeSpan.TicksPerMillisecond * firstInterval.endTime);
                        Log.Info("Run replication with avaliable interval for import <{0}> to <{1}> for <{2}>", startTime, stopTime, _backupSource);

                        // A minimum beginTime skips trimming and imports the whole first interval.
                        if (beginTime != DateTime.MinValue)
                        {
                            // With no overlap the run fails and its token is canceled, so the
                            // continuations below do not restart anything.
                            if (beginTime > stopTime || endTime < startTime)
                            {
                                Log.Error("Can't start offline analytics import for {0}. Requested interval doesn't intersect with avalable", _backupSource);
                                _binding.NotifyOfflineAnalyticsState(EOfflineAnalyticsState.Failed);
                                OfflineAnalitycsState = ReplicationState.Stopped;
                                _cancelationTokenSource.Cancel();
                                return;
                            }
                            else
                            {
                                // Trims to the overlap: a request of 10:00–12:00 against available
                                // 11:00–13:00 imports 11:00–12:00.
                                if (beginTime > startTime)
                                    startTime = beginTime;

                                if (endTime < stopTime)
                                    stopTime = endTime;
                            }
                        }

                        Log.Info("Starting offline analytics import from <{0}> to <{1}> for <{2}>", startTime, stopTime, _backupSource);

                        _binding.StartReplication(startTime, stopTime);
                        _binding.NotifyOfflineAnalyticsState(EOfflineAnalyticsState.InProgress);
                        OfflineAnalitycsState = ReplicationState.Updating;
                        _isReplicationInProgress = true;
                        return;
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception while starting offline analytics.");
                }

                // Reached when no interval exists after the wait or starting failed; throwing
                // faults the task, so the NotOnFaulted restart step after it is skipped.
                Log.Error("Can't offline analytics for <{0}>: no intervals available", _backupSource);
                _binding.NotifyOfflineAnalyticsState(EOfflineAnalyticsState.AsRecorded);
                OfflineAnalitycsState = ReplicationState.Stopped;
                throw new ApplicationException("Doesn't intervals to backup");
            },
            _cancelationTokenSource.Token, TaskCreationOptions.None, TaskScheduler.Default)
            .ContinueWith(task =>
            {
                // Keys are the application names of the channels, each restarted once so it starts
                // reading the newly imported data.
                foreach (var applicationName in _offlineApplicationStateSubscribers.Keys)
                {
                    if (_cancelationTokenSource.Token.IsCancellationRequested)
                        _cancelationTokenSource.Token.ThrowIfCancellationRequested();

                    Log.Debug("Restart offline analytics unit <{0}>", applicationName);

                    _hostImpl.AdminHelper.ExecutionManager.RestartService(ObjectName.Parse(applicationName).ToCosName());
                }
            },
            _cancelationTokenSource.Token, TaskContinuationOptions.NotOnFaulted, TaskScheduler.Default)
            .ContinueWith(task =>
            {
                if (token.IsCancellationRequested)
                    token.ThrowIfCancellationRequested();

                // Skips the wait when the application already works and replicates.
                lock (_syncProgressData)
                {
                    if (_isOfflineAnalitycsAppStarted && _isOfflineAnalitycsInProgress)
                    {
                        Log.Debug("Offline analitycs already progress");
                        return;
                    }
                }

                Log.Debug("Wait offline analitycs will be started in <{0}> ms", WAIT_OFFLINE_ANALITYCS_STARTED);
                _waitOfflineAnalitycs.WaitOne(WAIT_OFFLINE_ANALITYCS_STARTED);

                if (token.IsCancellationRequested)
                    token.ThrowIfCancellationRequested();

                // If the run is still Updating but the application neither works nor replicates
                // after the wait, the run is ended and the state goes back to Idle.
                lock (_syncProgressData)
                {
                    Log.Debug("Check state after waiting offline start OfflineAnalitycsState<{0}> _isOfflineAnalitycsAppStarted<{1}> _isOfflineAnalitycsInProgress<{2}>",
                        OfflineAnalitycsState, _isOfflineAnalitycsAppStarted, _isOfflineAnalitycsInProgress);
                    if (OfflineAnalitycsState == ReplicationState.Updating)
                    {
                        if (_isOfflineAnalitycsAppStarted && _isOfflineAnalitycsInProgress)
                            return;
                        clearState();
                    }
                }
            }, 
            _cancelationTokenSource.Token, TaskContinuationOptions.NotOnFaulted, TaskScheduler.Default);
        }

        /// <summary>
        /// Ends the current run: the intervals are dropped so the next run reads them again,
        /// pending tasks are canceled, and the state becomes newState (Idle by default).
        /// </summary>
        private void clearState(ReplicationState newState = ReplicationState.Idle)
        {
            lock (_syncProgressData)
            {
                Log.Debug("Clear state for {0}", _backupSource);
                _sourceIntervals = null;
                if (_cancelationTokenSource != null)
                    _cancelationTokenSource.Cancel();
                _cancelationTokenSource = null;
                OfflineAnalitycsState = newState;
            }
        }

        private void offlineAnalyticsApp_StateChanged(object sender, InfraItemStatusArgs s)
        {
            var newState = s.ItemStatus;
            Log.Debug("New Application state for source <{0}>: <{1}>", _backupSource, newState.Status);
            lock (_syncProgressData)
            {
                // AppStopped and AppFailed leave the started flag as it was; any other status sets
                // it to whether the status is AppWorked.
                if (newState.Status != EStatus.AppStopped && newState.Status != EStatus.AppFailed)
                {
                    _isOfflineAnalitycsAppStarted = (newState.Status == EStatus.AppWorked);
                }

                if (!_isOfflineAnalitycsAppStarted)
                {
                    _isOfflineAnalitycsInProgress = false;
                }
            }
        }

        /// <summary>
        /// In temporary write mode the channel's state is copied as the controller state.
        /// Otherwise, during an import, a channel that works and replicates releases the wait in
        /// runReplication, and a channel leaving Updating ends the run with its own state.
        /// </summary>
        private void offlineAnalitycsChannel_ReplicationStateChanged(object sender, ReplicationStateEventArgs replicationStateEventArgs)
        {
            bool notifyFinishImport = false;
            var newState = replicationStateEventArgs.State;
            Log.Debug("New Replication State for source <{0}>: <{1}>", _backupSource, newState);
            lock (_syncProgressData)
            {
                if (_binding.WriteMode == ArchiveWriteMode.Temporarily)
                {
                    OfflineAnalitycsState = newState;
                    return;
                }

                // Recorded before the checks below, which use it to decide whether the wait may
                // end.
                _isOfflineAnalitycsInProgress = newState == ReplicationState.Updating;
                if (OfflineAnalitycsState == ReplicationState.Updating)
                {
                    if (_isOfflineAnalitycsAppStarted && _isOfflineAnalitycsInProgress)
                    {
                        notifyFinishImport = true;
                    }
                    if (newState != ReplicationState.Updating)
                    {
                        clearState(newState);
                    }
                }
                // The import is over only when the binding also reports it has no replication
                // running.
                if (_isReplicationInProgress && newState == ReplicationState.Stopped && !_binding.IsReplicationInProgress)
                    _isReplicationInProgress = false;
            }
            // Set outside the lock so the waiting continuation can take the lock at once.
            if (notifyFinishImport)
            {
                _waitOfflineAnalitycs.Set();
            }
        }

        /// <summary>
        /// Events older than the last one handled are dropped. A crash ends the run; a return to
        /// AppWorked while an import was running starts it again with the saved range.
        /// </summary>
        private void archiveStateChangedHandler(object sender, InfraItemStatusArgs s)
        {
            DateTime tsStatus = Utils.ParsePosixTime(s.ItemStatus.Timestamp);
            if (tsStatus < _lastArchiveStateEventTime)
                return;

            _lastArchiveStateEventTime = tsStatus;

            if (s.ItemStatus.Status == EStatus.AppCrashed)
            {
                clearState();
                return;
            }

            lock (_progressLocker)
            {
                if (s.ItemStatus.Status == EStatus.AppWorked && _isReplicationInProgress)
                {
                    // Sets Updating directly, not Starting, so the handler does not go through
                    // StartAnalitycs and its check against a run already in progress.
                    Log.Info("Trying to restart offline analytics '{0}' after restarted archive process at point {1}", _backupSource, _beginTime.ToString("dd.MM.yyyy HH:mm:ss:fff"));
                    OfflineAnalitycsState = ReplicationState.Updating;
                    waitAndRunReplicationAndAnalitycs(_beginTime, _endTime);
                }
            }
        }
    }
}
