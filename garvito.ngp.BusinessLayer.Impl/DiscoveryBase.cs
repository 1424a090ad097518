/*
 * Runs network discovery for an offer type through a remote DeviceDiscovery service and reports
 * progress to subscribers. Search starts the remote discovery and a one-second timer for each
 * offer type. The timer polls progress, clears cached results when new data arrives and calls the
 * subscribed handlers when the promille or the state changes. Results collects offers lazily from
 * every host's trading service and caches them until a poll reports new data. Autodetect probes a
 * single address synchronously. All dictionaries are keyed by offer type name, and _lock guards
 * the results cache, the handler table, the progress baselines and the timer slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.Discovery;
using GuiClient;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Autodetect throws this with a code mapped from the service's error by convertErrorCode.
    /// </summary>
    public class DiscoveryException : Exception
    {
        public DiscoveryException(DiscoveryErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }

        public DiscoveryErrorCode ErrorCode { get; private set; }
    }

    public class DiscoveryBase : IDiscoveryBase
    {
        private readonly Robust<DeviceDiscovery> _deviceDiscovery;
        private Domain _domain;
        /// <summary>
        /// In milliseconds, used as both the first delay and the period of each progress timer.
        /// </summary>
        private readonly long PROGRESS_CHECK_TIMEOUT = 1000;

        private Dictionary<string, Timer> _progressTimers = new Dictionary<string, Timer>();
        /// <summary>
        /// Last progress seen per offer type. Null means no poll has finished since Search, so the
        /// first poll notifies only if it reports new data.
        /// </summary>
        private Dictionary<string, Progress?> _prevDiscoveryProgress = new Dictionary<string, Progress?>();

        private object _lock = new object();

        /// <summary>
        /// Cached offers per offer type. An entry is removed when a poll reports HasNewData, so the
        /// next Results call reloads it.
        /// </summary>
        private Dictionary<string, IEnumerable<Offer>> _discoveryResults = new Dictionary<string, IEnumerable<Offer>>();

        /// <summary>
        /// One multicast delegate per offer type, combined and split under _lock.
        /// </summary>
        private Dictionary<string, EventHandler<SearchProgressChangedEventArgs>> _handlers = new Dictionary<string, EventHandler<SearchProgressChangedEventArgs>>();

        public DiscoveryBase(Robust<DeviceDiscovery> deviceDescovery, Domain domain)
        {
            _deviceDiscovery = deviceDescovery;
            _domain = domain;
        }

        public void Search(string offerType)
        {
            // Resets the baseline, so polls of the new run are not compared with progress left
            // from an earlier run.
            lock (_lock)
            {
                _prevDiscoveryProgress[offerType] = null;
            }
            // On failure, subscribers get Terminated with 0 promille and the current time, and
            // then an InvalidOperationException wrapping the error is thrown.
            _deviceDiscovery.ExecuteMethod(
                deviceDiscovery => deviceDiscovery.Discover(offerType),
                e =>
                    {
                        Log.Error("Discovery failed for {0}", offerType);
                        notifyDiscoveryProgress(offerType, ProgressState.Terminated, 0, false, DateTime.Now.Ticks);
                        throw new InvalidOperationException(
                            string.Format("[DeviceDiscovery]: Discover(\"{0}\") failed.", offerType), e);
                    });

            lock (_lock)
            {
                // The key is added here. The new timer is assigned to the slot afterwards, under
                // the lock, and any earlier timer for the same offer type is disposed.
                if (!_progressTimers.ContainsKey(offerType))
                {
                    _progressTimers.Add(offerType, null);
                }
            }
            var timer = new Timer(
                state =>
                {
                    // timer callback.
                    var discoveryProgress = new Progress();
                    _deviceDiscovery.ExecuteMethod(
                        deviceDiscovery =>
                            {
                                // success continuation.
                                discoveryProgress = deviceDiscovery.GetDiscoveryProgress(offerType);

                                if (discoveryProgress.HasNewData)
                                {
                                    // necessary to reload results
                                    lock (_lock)
                                    {
                                        _discoveryResults.Remove(offerType);
                                    }
                                }
                                // Notifies when a previous poll exists and either its promille or
                                // its state differs, or whenever new data is reported. Example: a
                                // previous poll of 300 and a new poll of 300 in the same state
                                // with no new data give no event, while a new poll of 450 gives
                                // one.
                                bool notify;
                                lock (_lock)
                                {
                                    notify = (_prevDiscoveryProgress.ContainsKey(offerType) && _prevDiscoveryProgress[offerType].HasValue
                                         && (_prevDiscoveryProgress[offerType].Value.Promille != discoveryProgress.Promille
                                             || _prevDiscoveryProgress[offerType].Value.State != discoveryProgress.State))
                                        || discoveryProgress.HasNewData;
                                    // Stored after the comparison, so the next tick compares against
                                    // this poll.
                                    _prevDiscoveryProgress[offerType] = discoveryProgress;
                                }
                                if (notify)
                                {
                                    notifyDiscoveryProgress(offerType, discoveryProgress.State, discoveryProgress.Promille,
                                                            discoveryProgress.HasNewData, discoveryProgress.FinishedTime);
                                }

                                // Complete and Terminated end polling for this offer type. Every
                                // other state keeps the timer ticking each second.
                                if (discoveryProgress.State == ProgressState.Complete ||
                                    discoveryProgress.State == ProgressState.Terminated)
                                {
                                    lock (_lock)
                                    {
                                        _progressTimers[offerType].Dispose();
                                    }
                                }
                            },
                        ex =>
                            {
                                // fail continuation.
                                if (NetworkConnectionException.IsNetworkConnectionProblem(ex))
                                {
                                    Log.Error("Network error while requesting search progress - {0}", ex);
                                    notifyDiscoveryProgress(offerType, ProgressState.Terminated, 0, false,
                                                            DateTime.Now.Ticks);
                                    lock (_lock)
                                    {
                                        _progressTimers[offerType].Dispose(); // from now disable timer.
                                    }
                                }
                            }
                        );
                },
                null,
                PROGRESS_CHECK_TIMEOUT,
                PROGRESS_CHECK_TIMEOUT);
            lock (_lock)
            {
                Timer oldTimer;
                if (_progressTimers.TryGetValue(offerType, out oldTimer) && oldTimer != null)
                {
                    oldTimer.Dispose();
                }
                _progressTimers[offerType] = timer;
            }
        }
        public IEnumerable<Offer> Results(string offerType)
        {
            lock (_lock)
            {
                // Offers load only on a cache miss. The lock is held for the whole load, so
                // concurrent Results calls, subscriptions and timer cache clears wait for it.
                if (!_discoveryResults.ContainsKey(offerType))
                {
                    var offers = new List<Offer>();                    
                    object lockOffers = new object();
                    try
                    {                        
                        // Queries each host's trading service in parallel and merges the offers
                        // under lockOffers, because List<T>.AddRange is not thread-safe.
                        Parallel.ForEach(_domain.Hosts, node =>
                        {
                            Offer[] tmp = ((node as Host).AdminHelper as AdminClientHelper).Trading.FindOffers(offerType);
                            lock (lockOffers)
                            {
                                offers.AddRange(tmp);
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        Log.Error("Can't find offers for type {0} - {1}", offerType, e);
                        return offers;
                    }
                    _discoveryResults.Add(offerType, offers);
                }
                
                return _discoveryResults[offerType];
            }
        }

        public IEnumerable<Offer> Autodetect(string offerType, string connectInfo, string brand)
        {
            // Example: connectInfo "a" with brand "b" becomes "a|b". A null or empty brand leaves
            // connectInfo unchanged.
            connectInfo = !string.IsNullOrEmpty(brand)
                              ? connectInfo + "|" + brand
                              : connectInfo; // concatenate connectInfo and brand.
            Offer[] offers = null;
            _deviceDiscovery.ExecuteMethod(
                deviceDiscovery => offers = deviceDiscovery.Probe(offerType, connectInfo),
                e =>
                    {
                        var msg = string.Format("[DeviceDiscovery]: Probe(\"{0}\",\"{1}\") failed.", offerType,
                                                connectInfo);
                        Log.Error(e, msg);
                        // Service-level discovery errors become a DiscoveryException with a mapped
                        // code. Any other failure is wrapped in an InvalidOperationException with
                        // the same message.
                        var discE = e as GeneralDiscoveryException;
                        if (discE != null)
                        {
                            throw new DiscoveryException(convertErrorCode(discE.ErrorCode));
                        }
                        throw new InvalidOperationException(msg, e);
                    }
                );
            return offers; // And return raw data.
        }

        public void Subscribe(string offerTypeName, EventHandler<SearchProgressChangedEventArgs> handler)
        {
            lock (_lock)
            {
                EventHandler<SearchProgressChangedEventArgs> currenthandler;
                // TryGetValue leaves currenthandler null for a new offer type, and adding a
                // handler to null yields that handler.
                _handlers.TryGetValue(offerTypeName, out currenthandler);
                currenthandler += handler;
                _handlers[offerTypeName] = currenthandler;
            }
        }
        public void Unsubscribe(EventHandler<SearchProgressChangedEventArgs> handler)
        {
            lock (_lock)
            {
                // Loops over a copy of the keys, because entries are removed or replaced inside
                // the loop. The handler is removed from every offer type, and a type left with no
                // handlers loses its entry.
                foreach (var key in new List<string>(_handlers.Keys))
                {
                    var currenthandler = _handlers[key];
                    currenthandler -= handler;

                    if (currenthandler == null)
                    {
                        _handlers.Remove(key);
                    }
                    else
                    {
                        _handlers[key] = currenthandler;
                    }
                }
            }
        }

        private void notifyDiscoveryProgress(string offerTypeName, ProgressState state, int promille, bool hasNewData,
                                              long finishedTime)
        {
            // The delegate is read under the lock but called outside it. Handlers therefore run,
            // often on timer thread-pool threads, without holding _lock, and they do not block
            // Results or other subscribers.
            EventHandler<SearchProgressChangedEventArgs> handler = null;
            lock (_lock)
            {
                if (_handlers.ContainsKey(offerTypeName))
                {
                    handler = _handlers[offerTypeName];
                }
            }
            if (handler != null)
            {
                handler(this, new SearchProgressChangedEventArgs(convertDiscoveryState(state), promille, hasNewData, finishedTime));
            }
        }

        /// <summary>
        /// Any state other than NotStarted, InProgress and Complete, including Terminated, maps to Failed.
        /// </summary>
        private static DiscoveryState convertDiscoveryState(ProgressState state)
        {
            switch (state)
            {
                case ProgressState.NotStarted:
                    return DiscoveryState.NotStarted;
                case ProgressState.InProgress:
                    return DiscoveryState.Running;
                case ProgressState.Complete:
                    return DiscoveryState.Completed;
                default:
                    return DiscoveryState.Failed;
            }
        }

        /// <summary>
        /// Service errors not listed here map to EGeneralError.
        /// </summary>
        private static DiscoveryErrorCode convertErrorCode(EDiscoveryError ec)
        {
            switch (ec)
            {
                case EDiscoveryError.EAuthorizationFailed:
                    return DiscoveryErrorCode.EAuthorizationFailed;
                case EDiscoveryError.EConnectionError:
                    return DiscoveryErrorCode.EConnectionError;
                default:
                    return DiscoveryErrorCode.EGeneralError;
            }
        }
    }
}
