/*
 * Keeps a client-side view of one remote domain: its name, friendly name, the recorded status of
 * each node, and a container of connected Host objects. The constructor reads the domain name and
 * node statuses from the remote domain, connects the sponsor node (the admin helper's node) at
 * once and schedules timer-based adds for other live nodes. It then subscribes to the sponsor
 * node's event supplier, whose host-status and name events drive later adds, removals and renames
 * through onEvent. Shared configuration changes rebuild the counter agents, nodes join or leave by
 * tickets sent through the remote domain, and Dispose stops pending retry timers before releasing
 * hosts and helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Collections;
using System.Diagnostics;
using System.Timers;
using System.ComponentModel;

using CommonNotification;
using ConfiguratorInterface;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer.Archive;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.SharedKeyValue;
using garvito.ngp.mmss.Monitor;

using garvito.ru.MMSS.Export;
using garvito.ru.Notification;
using Guid = System.Guid;
using DateTime = System.DateTime;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class Domain : IDomain
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        /// <summary>
        /// The order of steps matters: initConsumer must run before SharedConfigHelper is built
        /// because it sets _consumerFactory, and the license checker reads sponsorNode, which
        /// throws if the sponsor host was not added to _hosts above. Any failure disposes the
        /// partly built object and rethrows as InvalidSponsorHostException, so Dispose must cope
        /// with fields that are still null.
        /// </summary>
        internal Domain(IAdminClientHelper adminHelper, Robust<garvito.ru.InfraServer.Domain> domain, Root root)
        {
            try
            {
                SessionId = Guid.NewGuid().ToString();
                Log.Debug("Domain session is: {0}", SessionId);

                _root = root;
                _adminHelper = adminHelper;
                _domain = domain;
                _hosts = new TypedContainer<IHost>();

                // The second lambda is the error handler; throwing there makes a failed remote
                // call end construction, and the outer catch wraps that exception again.
                _domain.ExecuteMethod(d =>
                {
                    _domainName = d.GetName();
                    foreach (var h in d.EnumerateHostStatuses(false, true))
                    {
                        var status = convert(h);
                        // Only the sponsor node is connected synchronously here, with attempt 0;
                        // if addingNode lets an exception escape, the node is recorded as Crashed
                        // instead of failing construction.
                        if (status.Host == _adminHelper.Node)
                        {
                            try
                            {
                                addingNode(status, 0);
                            }
                            catch (Exception e)
                            {
                                Log.Info("Exception during add node to collection {0}", e);
                                Log.Warn("Node {0} is not reachable from client. Mark node as crashed.", status.Host);
                                status.Status = EHostStatus.Crashed;
                                lock (_lockHostStatuses)
                                {
                                    _hostStatuses.Replace(status, 
                                        x => x.Host == status.Host);
                                }
                            }
                            
                        }
                        else if (String.Empty != status.Domain && EHostStatus.Live == status.Status)
                        {
                            scheduleRetryAddingNode(status, 0);
                            status.Status = EHostStatus.Crashed;
                        }

                        lock (_lockHostStatuses)
                        {
                            _hostStatuses.Add(status);
                        }
                    }

                    return;
                }, e => {
                    throw new InvalidSponsorHostException("Can't execute domain operation.", e);
                });

                // initConsumer creates _consumerFactory, which the guard below and
                // SharedConfigHelper both need.
                initConsumer();

                GuardBl.ArgumentNotNull(_consumerFactory, "_consumerFactory");

                _sharedConfigHelper = new SharedConfigHelper(_consumerFactory, adminHelper);
                _sharedConfigHelper.ConfigEvent += OnConfigChanged;

                // sponsorNode throws if the sponsor host is missing from _hosts, so a sponsor that
                // could not be connected fails construction at this step.
                _licenseRestrictionChecker = new LicenseRestrictionChecker(this, sponsorNode.LicenseServiceClient);

                CloudClient = new CloudClient(_adminHelper);

                // Counter agents are built on first access from the current shared config, and
                // each one receives the live host container; OnConfigChanged later replaces this
                // Lazy.
                _counters = new garvito.ngp.Common.Lazy<IList<CounterAgent>>(() =>
                {
                    SharedConfig config;
                    _sharedConfigHelper.GetConfig(out config);
                    return config.NvrLogic.GetCounters()
                        .Select(c => new CounterAgent(c, _hosts))
                        .ToList();
                });
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to create domain. Disposing partially created object");
                Dispose();
                throw new InvalidSponsorHostException("Can't create domain operation.", e);
            }
        }
        
        #region Consumer code

        /// <summary>
        /// Guarded by _lockFriendlyName; an empty value makes the DisplayName getter queue a
        /// background fetch.
        /// </summary>
        private string _friendlyName = string.Empty;
        public ILicenseRestrictionChecker LicenseRestrictionChecker
        {
            get { return _licenseRestrictionChecker; }
        }

        public Root Root
        {
            get { return _root; }
        }

        public void GetSharedConfig(out ISharedConfig config)
        {
            SharedConfig cfg;
            _sharedConfigHelper.GetConfig(out cfg);
            config = cfg;
        }

        /// <summary>
        /// The interface value is wrapped in a new SharedConfig before it reaches the helper;
        /// silently is passed through unchanged.
        /// </summary>
        public void SetSharedConfig(ISharedConfig config, bool silently = false)
        {
            var cfg = new SharedConfig(config);
            _sharedConfigHelper.SetConfig(cfg, silently);
        }

        public event SharedConfigChangedDelegate SharedConfigChanged;

        /// <summary>
        /// Reconciles counter agents by Id under _lockCounters: agents whose Id is still in the
        /// config are updated in place, new Ids get new agents, and agents whose Id disappeared are
        /// disposed. Example: existing {A, B}, config {B, C} gives B updated, C created, A
        /// disposed. If the counters were never read, the old list is treated as empty and every
        /// agent is new.
        /// </summary>
        private void OnConfigChanged(SharedConfig config)
        {
            lock (_lockCounters)
            {
                var fresh = new List<CounterAgent>();
                var stale = _counters.IsAcquired ? _counters.Value : new List<CounterAgent>();
                foreach (var c in config.NvrLogic.GetCounters())
                {
                    var counter = stale.FirstOrDefault(a => a.Id == c.Id);
                    if (counter != null)
                    {
                        counter.Update(c);
                    }
                    else
                    {
                        counter = new CounterAgent(c, _hosts);
                    }
                    
                    fresh.Add(counter);
                }

                foreach (var s in stale)
                {
                    var found = fresh.FirstOrDefault(f => f.Id == s.Id);
                    if (found == null)
                    {
                        s.Dispose();
                    }
                }

                // The new Lazy just returns the list built above, so later reads do not query the
                // config again.
                _counters = new garvito.ngp.Common.Lazy<IList<CounterAgent>>(() => fresh);
            }

            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot cause a null invocation; it runs outside _lockCounters.
            var handler = SharedConfigChanged;
            if (handler != null)
            {
                handler(config);
            }
        }


        /// <summary>
        /// Builds a fresh map on each read, keyed by host name, by casting each host's license
        /// client to LicenseServiceClient; Dictionary.Add throws if two hosts share a name.
        /// </summary>
        public IDictionary<string, List<HardwarePiece>> Hid
        {
            get
            {
                var result = new Dictionary<string, List<HardwarePiece>>();
                foreach (IHost host in Hosts)
                {
                    var pc = ((LicenseServiceClient)host.LicenseServiceClient).Hid();
                    result.Add(host.Name, pc);
                }

                return result;
            }
        }

        /// <summary>
        /// Subscribes to the sponsor node's event supplier; every received batch goes to onEvent on
        /// the consumer's thread.
        /// </summary>
        private void initConsumer()
        {
            var name = string.Format("hosts/{0}/ExecutionManager/EventSupplier", _adminHelper.Node);
            _consumerFactory = new ActiveConsumerFactory(_adminHelper.RootContainer.CreateContainer());
            _consumer = _consumerFactory.Create();
            _consumer.Receive += onEvent;
            _consumer.Run(name);
        }

        /// <summary>
        /// Returns true when no status is recorded for the host or the recorded timestamp equals
        /// the given one; a different timestamp means a newer status has replaced it and this add
        /// is out of date.
        /// </summary>
        bool needToAddHost(SHostStatus hostStatus)
        {
            SHostStatus existingHostStatus;
            var hostStatusAlreadyExist = tryGetHostStatus(hostStatus.Host, out existingHostStatus);
            if (!hostStatusAlreadyExist || hostStatus.Timestamp == existingHostStatus.Timestamp)
            {
                Log.Info("[HOSTSTATUS] needToAddHost hostStatusAlreadyExist = {0} hostStatus.Status={1} existingHostStatus.Status={2}",
                    hostStatusAlreadyExist, hostStatus.Status, existingHostStatus.Status);
                return true;
            }

            Log.Info("[HOSTSTATUS] !needToAddHost hostStatusAlreadyExist = {0} hostStatus.Status={1} existingHostStatus.Status={2}",
                    hostStatusAlreadyExist, hostStatus.Status, existingHostStatus.Status);
            return false;
        }

        /// <summary>
        /// needToAddHost is checked both before and after the Host is constructed, so a status
        /// replaced while the connection was being made is not added. A rejected Host (out of date,
        /// or TryAdd refused) is disposed; a Host constructor failure schedules a retry with
        /// attempt + 1; success marks the recorded status Live.
        /// </summary>
        void addingNode(SHostStatus hostStatus, int attempt = 0)
        {
            if (needToAddHost(hostStatus))
            {
                Log.Info("[HOSTSTATUS] Adding host status {0} endpoints {1}", hostStatus.Host, hostStatus.Endpoints);

                try
                {
                    var host = new Host(hostStatus.Endpoints, this);
                    // onChangedInternal only clears the offers cache; the host name is not used.
                    onChangedInternal(host.Name);
                    if (!needToAddHost(hostStatus) || !_hosts.TryAdd(host))
                    {
                        var hostStatusHost = host.Name;
                        Log.Error("[HOSTSTATUS]Can't add host <{0}> to collection", hostStatusHost);
                        try
                        {
                            host.Dispose();
                        }
                        catch (Exception e)
                        {
                            Log.Warn("[HOSTSTATUS] Exception during disposing of node {0}, err: {1}", hostStatusHost, e);
                        }
                        return;
                    }
                    Log.Info("[HOSTSTATUS] Host<{0}> Endpoints<{1}> Timestamp<{2}> was added to collection successful", 
                        hostStatus.Host, hostStatus.Endpoints, hostStatus.Timestamp);
                    hostStatus.Status = EHostStatus.Live;
                    lock (_lockHostStatuses)
                    {
                        _hostStatuses.Replace(hostStatus, s => s.Host == hostStatus.Host);
                    }
                }
                catch (Exception e)
                {
                    Log.Warn("[HOSTSTATUS] Exception during add node to collection {0}", e);
                    scheduleRetryAddingNode(hostStatus, attempt+1);
                }
            }
            else
            {
                Log.Info("[HOSTSTATUS] Skipped Adding host status {0} endpoints {1}", hostStatus.Host, hostStatus.Endpoints);
            }
        }

        /// <summary>
        /// Marks the matching status (same host and timestamp) as AddingRetry, then either gives up
        /// and marks it Crashed or starts a one-shot timer that calls addingNode again. Delay is
        /// 3000 * attempt + 100 ms: attempt 0 waits 100 ms, attempt 1 waits 3100 ms, attempt 5
        /// waits 15100 ms.
        /// </summary>
        void scheduleRetryAddingNode(SHostStatus hostStatus, int attempt)
        {
            var newStatus = hostStatus;
            newStatus.Status = EHostStatus.AddingRetry;
            lock (_lockHostStatuses)
            {
                _hostStatuses.Replace(newStatus, status => status.Host == hostStatus.Host && 
                    status.Timestamp == hostStatus.Timestamp);
            }
            // With maxAttemptNumber 5, attempts 0 through 5 get a timer and attempt 6 or higher
            // stops retrying.
            if (maxAttemptNumber < attempt)
            {
                Log.Info("Can't add node {0} to collection. Stoped retry, max attempts reached!", hostStatus.Host);

                newStatus.Status = EHostStatus.Crashed;
                lock (_lockHostStatuses)
                {
                    _hostStatuses.Replace(newStatus, status => status.Host == hostStatus.Host && 
                        status.Timestamp == hostStatus.Timestamp);
                }
            }
            else
            {
                Log.Info("Can't add node {0} to collection. Schedule retry attempt no {1}!", hostStatus.Host, attempt);

                var timer = new System.Timers.Timer();
                // Removing the timer from _retryTimers under _lockThis decides who owns it: if
                // Dispose already cleared the list, Remove fails and the handler does nothing. The
                // status passed in is written back before addingNode so that its timestamp still
                // matches the record checked by needToAddHost.
                timer.Elapsed += (s, h) => {
                    lock (_lockThis)
                    {
                        if (!_retryTimers.Remove(timer))
                        {
                            return;
                        }
                    }
                    timer.Dispose();
                    lock (_lockHostStatuses)
                    {
                        _hostStatuses.Replace(hostStatus, status => status.Host == hostStatus.Host && 
                            status.Timestamp == hostStatus.Timestamp);
                    }
                    addingNode(hostStatus, attempt);
                };
                // AutoReset false makes the timer fire once; each further attempt creates its own
                // timer.
                timer.AutoReset = false;
                timer.Interval = 3000 * attempt + 100;
                // Checked under the same lock Dispose uses, so no timer is started after Dispose
                // has set _retryTimersStopped.
                lock (_lockThis)
                {
                    if (_retryTimersStopped)
                    {
                        timer.Dispose();
                        return;
                    }
                    _retryTimers.Add(timer);
                    timer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Removes a host only when a Host object exists and the recorded timestamp equals the
        /// event's; onEvent records the event's status before calling here, so equal timestamps
        /// mean no newer status arrived in between. Removing the sponsor node also notifies Root
        /// that the sponsor host is invalid.
        /// </summary>
        void removingNode(SHostStatus hostStatus)
        {
            var host = _hosts.Lookup(hostStatus.Host) as Host;
            if (host == null)
            {
                Log.Info("[HOSTSTATUS] Can't remove unexisting host {0}", hostStatus.Host);
                return;
            }
            SHostStatus pastHostStatus;
            if (!tryGetHostStatus(hostStatus.Host, out pastHostStatus))
            {
                Log.Info("[HOSTSTATUS] There is not registred hostStatus for {0}", hostStatus.Host);
            }
            if (pastHostStatus.Timestamp == hostStatus.Timestamp)
            {
                Log.Info("[HOSTSTATUS] Removing host status {0} endpoints {1}, status {2}",
                    hostStatus.Host, hostStatus.Endpoints, hostStatus.Status);

                // The host is flagged disconnected and the offers cache cleared before it leaves
                // the container; it is disposed only if this call actually removed it.
                host.IsDisconnected = true;
                onChangedInternal(pastHostStatus.Host);
                if (_hosts.TryRemove(hostStatus.Host))
                {
                    host.Dispose();
                }

                if (hostStatus.Host == _root.AdminHelper.Node)
                {
                    Log.Error("Sponsor node: {0} already has been removed! Sending invalid sponsor host",
                        hostStatus.Host);
                    _root.SendInvalidSponsorHost(InvalidSponsorHostReason.HostDisconnected);
                }
            }
            else
            {
                Log.Info("[HOSTSTATUS] Skipped removing host status {0} endpoints {1}", hostStatus.Host, hostStatus.Endpoints);
            }
        }

        /// <summary>
        /// Statuses from other domains are ignored. Live schedules an add at attempt 0 (100 ms
        /// delay); UnreachableFromHub, Crashed, Stranded and AddingRetry lead to removal; any other
        /// status, such as NotExist, is ignored.
        /// </summary>
        private void processHostStatusNode(SHostStatus newHostStatus)
        {
            if (newHostStatus.Domain != Name)
            {
                return;
            }

            switch (newHostStatus.Status)
            {
                case EHostStatus.Live:
                    scheduleRetryAddingNode(newHostStatus, 0);
                    return;

                case EHostStatus.UnreachableFromHub:
                case EHostStatus.Crashed:
                case EHostStatus.Stranded:
                case EHostStatus.AddingRetry:
                     break;

                default:
                    return;
            }
            
            removingNode(newHostStatus);
        }

        /// <summary>
        /// Handles two event kinds: an ObjName for this domain updates the friendly name, and a
        /// HostStatus updates the recorded statuses and then may add or remove a Host. Other event
        /// bodies are skipped.
        /// </summary>
        void onEvent(object sender, _Event[] events)
        {
            foreach (var _event in events)
            {
                var obj = _event.Body;
                if (obj is garvito.ru.InfraServer.ObjName)
                {
                    var objName = (garvito.ru.InfraServer.ObjName)obj;
                    if (objName.Name == Name)
                    {
                        replaceFriendlyName(objName.FriendlyName);
                    }
                    continue;
                }
                else if(obj is garvito.ru.InfraServer.HostStatus)
                {
                    var hStatus = (garvito.ru.InfraServer.HostStatus)obj;
                    Log.Info("HostStatus event catched. Domain<{0}> Host<{1}> Timestamp<{2}> State<{3}>", 
                        hStatus.DomainName, hStatus.HostName, hStatus.Timestamp, hStatus.State.ToString());

                    // When the sponsor node reports an empty domain name it has left this domain;
                    // Root is told, and the method returns, so the rest of the batch is not
                    // processed.
                    if (String.Empty == hStatus.DomainName && _adminHelper.Node == hStatus.HostName)
                    {
                        //this host leave its domain.
                        _root.SendSponsorHostDomainChanged(_adminHelper.Node);
                        return;
                    }

                    var newHostStatus = convert(hStatus);

                    SHostStatus existingHostStatus;
                    var hostStatusAlreadyExist = tryGetHostStatus(hStatus.HostName, out existingHostStatus);
                    // Only strictly older timestamps are dropped; an equal timestamp is processed
                    // again.
                    if (hostStatusAlreadyExist && existingHostStatus.Timestamp > newHostStatus.Timestamp)
                    {
                        //ignoring outdated state
                        continue;
                    }
                    
                    // A new host is appended; a host that is free or still in this domain has its
                    // record replaced; a host now reported in another domain has its record
                    // removed.
                    lock (_lockHostStatuses)
                    {
                        if (!hostStatusAlreadyExist)
                        {
                            _hostStatuses.Add(newHostStatus);
                        }
                        else if (newHostStatus.Domain == String.Empty || newHostStatus.Domain == Name)
                        {
                            _hostStatuses.Replace(newHostStatus, s => s.Host == newHostStatus.Host);
                        }
                        else
                        {
                            //moving nodes
                            _hostStatuses.Remove(existingHostStatus);
                        }
                    }
  
                    // After the outdated check above, the first condition holds for every event
                    // reaching here, so a refresh is sent exactly when the status is not Live and
                    // no Host object exists for that name; such events skip processHostStatusNode.
                    bool needRefreshNode = !hostStatusAlreadyExist || existingHostStatus.Timestamp <= newHostStatus.Timestamp;
                    needRefreshNode = needRefreshNode && newHostStatus.Status != EHostStatus.Live &&
                        _hosts.Lookup(newHostStatus.Host) == null;
                    if (needRefreshNode)
                    {
                        //remote not living host.
                        _hosts.SendRefreshEvent(newHostStatus.Host);
                        continue;
                    }

                    // Only statuses for this domain go on to the add/remove logic.
                    if (newHostStatus.Domain == Name)
                    {
                        processHostStatusNode(newHostStatus);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Looks up under _lockHostStatuses and returns the first record with this host name; when
        /// none exists the out value is default(SHostStatus).
        /// </summary>
        bool tryGetHostStatus(string hostName, out SHostStatus hostStatus)
        {
            lock (_lockHostStatuses)
            {
                if (_hostStatuses.Exists(s => s.Host == hostName))
                {
                    hostStatus = _hostStatuses.Find(s => s.Host == hostName);
                    return true;
                }
            }
            hostStatus = default(SHostStatus);
            return false;
        }

        /// <summary>
        /// DisplayNameChanged is raised only when the value actually changes, and handlers run
        /// while _lockFriendlyName is held.
        /// </summary>
        void replaceFriendlyName(string friendlyName)
        {
            lock (_lockFriendlyName)
            {
                if (_friendlyName != friendlyName)
                {
                    _friendlyName = friendlyName;
                    onDisplayNameChanged();
                }
            }
        }

        void onDisplayNameChanged()
        {
            EventHandler handler = DisplayNameChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #region public members

        /// <summary>
        /// Lazy iterator: hosts and cameras are read when the caller enumerates, and each host is
        /// cast to Host.
        /// </summary>
        public IEnumerable<ICamera> Cameras
        {
            get
            {
                foreach (Host host in _hosts)
                {
                    foreach (ICamera cam in host.Cameras)
                    {
                        yield return cam;
                    }
                }
            }
        }

        public ITypedContainer<IHost> Hosts
        {
            get
            {
                return _hosts;
            }
        }
        /// <summary>
        /// Copies the container into a new list, so callers can iterate while hosts are added or
        /// removed.
        /// </summary>
        public IEnumerable<IHost> CloneableHosts 
        {
            get
            {
                return new List<IHost>(_hosts);
            }
        }

        /// <summary>
        /// The setter takes _lockThis; the getter reads without a lock.
        /// </summary>
        public String CurrentUser 
        {
            get { return _currentUser;}
            set
            {
                lock (_lockThis)
                {
                    _currentUser = value;
                }
            }
        }

        /// <summary>
        /// Keeps one storage per parent key, created on first request and reused afterwards;
        /// creation reads sponsorNode, so it throws if the sponsor host is absent.
        /// </summary>
        public IStorage GetSharedStorage(string parent)
        {
            lock (_lockThis)
            {
                SharedKVStorageImpl storage = null;
                if (!_kvStorages.TryGetValue(parent, out storage))
                {
                    Log.Debug("GetSharedStorage. creating SharedKVStorageImpl for parent: {0}", parent);
                    storage = new SharedKVStorageImpl(sponsorNode, parent);
                    _kvStorages[parent] = storage;
                }
                return storage;
            }
        }

        /// <summary>
        /// Retry timers are stopped first so no pending retry can add a Host while hosts are being
        /// drained. Event handlers are detached before their sources are disposed. Any exception is
        /// logged rather than thrown, which also skips the remaining steps.
        /// </summary>
        public void Dispose()
        {
            try
            {
                lock (_lockThis)
                {
                    _retryTimersStopped = true;
                    foreach (var retryTimer in _retryTimers)
                    {
                        retryTimer.Dispose();
                    }
                    _retryTimers.Clear();

                    foreach (var kvStorage in _kvStorages)
                    {
                        kvStorage.Value.Dispose();
                    }
                }

                // Takes the first host until the container is empty; TryRemove guards against a
                // host removed concurrently, and only the caller that removed it disposes it.
                while (_hosts != null && _hosts.Any())
                {
                    Host host = _hosts.FirstOrDefault() as Host;
                    if (host != null && _hosts.TryRemove(host))
                    {
                        host.Dispose();
                    }
                }

                if (_licenseRestrictionChecker != null)
                {
                    _licenseRestrictionChecker.Dispose();
                    _licenseRestrictionChecker = null;
                }

                if (_groupsManager != null)
                {
                    _groupsManager.Dispose();
                }

                if (_tzManager != null)
                {
                    _tzManager.Dispose();
                }

                if (_sharedConfigHelper != null)
                {
                    _sharedConfigHelper.ConfigEvent -= OnConfigChanged;
                    _sharedConfigHelper.Dispose();
                }

                if (_consumer != null)
                {
                    _consumer.Receive -= onEvent;
                    _consumer.Dispose();
                    _consumerFactory.Dispose();
                }

                lock (_lockThis)
                {
                    _kvStorages.Clear();
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex, "Domain dispose failed!");
            }
        }

        public IEnumerable<IArchive> Archives
        {
            get
            {
                foreach (IHost host in _hosts)
                {
                    foreach (IArchive archive in host.Archives)
                    {
                        yield return archive;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the friendly name from the remote domain; on error it is logged and the current
        /// name stays as it is.
        /// </summary>
        private void updateFriendlyName()
        {
            string friendlyName = null;
            _domain.ExecuteMethod(domain =>
                {
                    friendlyName = domain.GetFriendlyName();
                }, e => 
                {
                    Log.Error(e, string.Empty);
                });

            if (friendlyName != null)
            {
                replaceFriendlyName(friendlyName);
            }
        }

        /// <summary>
        /// Returns the cached name, which may be empty; while empty, each read queues a background
        /// fetch whose result arrives through DisplayNameChanged.
        /// </summary>
        public String DisplayName
        {
            get
            {
                lock (_lockFriendlyName)
                {
                    if (string.IsNullOrEmpty(_friendlyName))
                    {
                        ThreadPool.QueueUserWorkItem(s => { updateFriendlyName(); });
                    }

                    return _friendlyName;
                }
            }
            // Only sends the new name to the remote domain; the local value changes later through
            // replaceFriendlyName, for example when the ObjName event arrives.
            set
            {
                lock (_lockFriendlyName)
                {
                    if (_friendlyName != value)
                    {
                        _domain.ExecuteMethod(domain =>
                        {
                            domain.SetFriendlyName(value);
                        }, e => 
                        {
                            Log.Error(e,"Can't set domain friendly name");
                        });
                        
                    }
                }
            }
        }

        public event EventHandler DisplayNameChanged;

        public String DisplayId 
        {
            get { return DisplayName; }
        }
        
        private void onChangedInternal(string hostName)
        {
            _adminHelper.OffersManager.ClearCache();
        }

        public ObservableList<SHostStatus> HostStatuses 
        {
            get 
            {
                return _hostStatuses;
            }
        }

        private static string createEndpointString(string address, int port)
        {
            if (String.IsNullOrEmpty(address))
            {
                return String.Empty;
            }

            return String.Format("iiop:1.2@{0}:{1}", address, port);
        }

        /// <summary>
        /// A non-empty address selects the address path; otherwise only the node name is used and
        /// the port is ignored.
        /// </summary>
        public void AddNode(string nodeName, string address, int port)
        {
            //которая будет вызывать TryAddNodeByAddress либо TryAddNodeByName в зависимости от того переданы ли address и port
            if (!String.IsNullOrEmpty(address))
            {
                TryAddNodeByAddress(address, port);
            }
            else
            {
                TryAddNodeByName(nodeName);
            }
        }

        /// <summary>
        /// A Forget ticket carries the node name with empty endpoints and certificate.
        /// </summary>
        public void DropNode(string nodeName) 
        {
            distributeTickets(new garvito.ru.InfraServer.Ticket[] { createNodeTicket(garvito.ru.InfraServer.ETicketType.ETT_Forget, nodeName, String.Empty, String.Empty) });
        }

        /// <summary>
        /// Needs a recorded status to obtain the node's endpoints; an unknown name only logs an
        /// error. The node is queried first, and the Form ticket uses the endpoints and certificate
        /// it reports, not the recorded ones.
        /// </summary>
        public void TryAddNodeByName(string nodeName)
        {
            /* 1. получить endpoints. 2. добавить тикет Form на primary. */

            Log.Debug("TryAddNodeByName");

            SHostStatus hostStatus;
            if (tryGetHostStatus(nodeName, out hostStatus))
            {
                string ep = hostStatus.Endpoints;
                string nNodeName = nodeName;
                string cert = String.Empty;

                var isNodeFree = GetInfoFromHost(ref ep, ref cert, ref nNodeName);
                if (!isNodeFree)
                {
                    throw new NodeIsNotFree();
                }

                distributeTickets(new garvito.ru.InfraServer.Ticket[] { createNodeTicket(garvito.ru.InfraServer.ETicketType.ETT_Form, nodeName, ep, cert) });
            }
            else
            {
                Log.Error("Host status for {0} node was not found. Can't add node to domain!", nodeName);
            }
        }

        /// <summary>
        /// Unlike the name path, the node name comes from the node itself through GetInfoFromHost.
        /// </summary>
        public void TryAddNodeByAddress(string address, int port)
        {
            Log.Debug("TryAddNodeByAddress");

            string ep = createEndpointString(address, port);
            string nNodeName = String.Empty;
            string cert = String.Empty;

            var isNodeFree = false;

            isNodeFree = GetInfoFromHost(ref ep, ref cert, ref nNodeName);
            if (!isNodeFree)
            {
                throw new NodeIsNotFree();
            }

            distributeTickets(new garvito.ru.InfraServer.Ticket[] { createNodeTicket(garvito.ru.InfraServer.ETicketType.ETT_Form, nNodeName, ep, cert) });
        }

        /// <summary>
        /// Resolves the remote HostAgent through a naming container built from the endpoints and
        /// reads whether it belongs to a domain (free when GetDomain returns null), its node name,
        /// certificate and endpoints. Any failure becomes NodeIsNotReachable, and the ref arguments
        /// are written only on success.
        /// </summary>
        private bool GetInfoFromHost(ref string endpoints, ref string certificate, ref string nodeName)
        {
            var isNodeFree = false;
            string ep = endpoints;
            string nn = nodeName;
            string cert = String.Empty;

            try
            {
                Log.Debug("Create new host agent and admin helper for <{0}>", endpoints);
                using (var corbaContainer = CorbaUtils.InitializeNamingServiceContainer(endpoints))
                {
                    var host = new Robust<garvito.ru.InfraServer.HostAgent>
                        (() => corbaContainer.FindExternalObject("HostAgent/HostAgent") as garvito.ru.InfraServer.HostAgent);
                    host.ExecuteMethod(d =>
                    {
                        isNodeFree = (d.GetDomain() == null);
                        nn = d.NodeName;
                        var selfInfo = d.GetSelfInfo();
                        cert = selfInfo.Certificate;
                        ep = selfInfo.Endpoints;
                    }, ex =>
                    {
                        throw new System.ApplicationException("Can't resolve remote node host agent. Connection error!");
                    });
                }
            }
            catch (Exception e)
            {
                Log.Warn("Can't get node info error occured: {0}", e);
                throw new NodeIsNotReachable();
            }
            nodeName = nn;
            endpoints = ep;
            certificate = cert;
            return isNodeFree;
        }

        /// <summary>
        /// Получить server node панели управления
        /// </summary>
        public IHost SponsorNode
        {
            get 
            {
                return sponsorNode;
            }
        }

        #endregion

        /// <summary>
        /// Every member that goes through the sponsor node (license, macros, shared storage, the
        /// constructor's license checker) throws InvalidSponsorHostException when that host is not
        /// in _hosts.
        /// </summary>
        private Host sponsorNode
        {
            get
            {
                var host  = _hosts.Lookup(_adminHelper.Node);
                if (host == null)
                {
                    throw new InvalidSponsorHostException(string.Format("Sponsor node is absent in collection of hosts. {0} node expected", _adminHelper.Node));
                }

                return (Host)host;
            }
        }

        /// <summary>
        /// The ticket is stamped with the current UTC time as a POSIX string and addressed to this
        /// domain's name.
        /// </summary>
        garvito.ru.InfraServer.Ticket createNodeTicket(garvito.ru.InfraServer.ETicketType type, string node, string endpoints, string certificate)
        {
            var ticket = new garvito.ru.InfraServer.Ticket
            {
                Domain = Name,
                Node = node,
                Endpoints = endpoints,
                Type = type,
                Timestamp = DateTime.UtcNow.ToPosixString(),
                Certificate = certificate
            };

            return ticket;
        }

        /// <summary>
        /// Created once under _lockThis on first access and disposed in Dispose.
        /// </summary>
        public IGroupsManager GroupsManager
        {
            get
            {
                lock (_lockThis)
                {
                    if (_groupsManager == null)
                    {
                        _groupsManager = new garvito.ngp.BusinessLayer.Impl.Global.GroupsManager(_adminHelper.RootContainer, _adminHelper.Node,
                                                                  _consumerFactory, Hosts);
                    }

                    return _groupsManager;
                }
            }
        }

        /// <summary>
        /// Created once under _lockThis on first access and disposed in Dispose; TimezonesManager
        /// exposes the same instance.
        /// </summary>
        internal garvito.ngp.BusinessLayer.Impl.Global.TzManager TimezonesManagerImpl
        {
            get
            {
                lock (_lockThis)
                {
                    if (_tzManager == null)
                    {
                        _tzManager = new garvito.ngp.BusinessLayer.Impl.Global.TzManager(
                            _adminHelper.Node,
                            _consumerFactory,
                            _adminHelper.RootContainer,
                            _root.BatchLoader);
                    }

                    return _tzManager;
                }
            }
        }

        public IManager<Timezone> TimezonesManager
        {
            get
            {
                return TimezonesManagerImpl;
            }
        }

        public ICloudClient CloudClient { get; private set; }

        /// <summary>
        /// Logs each ticket and then sends them all in one remote call; a failure is logged and
        /// rethrown as InvalidSponsorHostException.
        /// </summary>
        void distributeTickets(garvito.ru.InfraServer.Ticket[] tickets)
        {
            foreach (var ticket in tickets)
            {
                Log.Info("Try to distribute tickets. Node: {0}, timestamp: {1}, type: {2}, ep: {3}",
                    ticket.Node, ticket.Timestamp, ticket.Type.ToString(), ticket.Endpoints);
            }

            _domain.ExecuteMethod(domain =>
            {
                domain.DistributeTickets(tickets);
            }, e => 
            {
                Log.Error(e, String.Empty);
                throw new InvalidSponsorHostException("Can't distribute tickets.", e);
            });
        }

        /// <summary>
        /// UnreachableFromClient is reported as Crashed, and any unlisted state becomes NotExist,
        /// which processHostStatusNode ignores.
        /// </summary>
        static EHostStatus convert(garvito.ru.InfraServer.EHostState state)
        {
            switch (state)
            {
                case garvito.ru.InfraServer.EHostState.Live:
                    return EHostStatus.Live;
                case garvito.ru.InfraServer.EHostState.UnreachableFromHub:
                    return EHostStatus.UnreachableFromHub;
                case garvito.ru.InfraServer.EHostState.UnreachableFromClient:
                    return EHostStatus.Crashed;
                case garvito.ru.InfraServer.EHostState.Stranded:
                    return EHostStatus.Stranded;
                case garvito.ru.InfraServer.EHostState.Crashed:
                    return EHostStatus.Crashed;
                default:
                    return EHostStatus.NotExist;
            }
        }

        /// <summary>
        /// A host is free when its domain name is null or empty; the POSIX timestamp string is
        /// parsed for the ordering checks in onEvent.
        /// </summary>
        static SHostStatus convert(garvito.ru.InfraServer.HostStatus status)
        {
            var value = new SHostStatus
            {
                IsFree = String.IsNullOrEmpty(status.DomainName),
                Host = status.HostName,
                Status = convert(status.State),
                Timestamp = status.Timestamp.ParsePosixTime(),
                Endpoints = status.Endpoints,
                NativeBLEndpoints = status.NativeBLEndpoints,
                Domain = status.DomainName,
                Certificate = status.Certificate,
                SystemIntegrity = (int)status.SystemIntegrity
            };

            return value;
        }

        public String Name
        {
            get
            {
                return _domainName;
            }
        }
             
        public void LaunchMacro(Guid macroId, string userName)
        {
            sponsorNode.LaunchMacro(macroId, userName);
        }

        /// <summary>
        /// Extra endpoints come as address/port pairs. Example: ("n1", "a", 1, "b", 2) gives
        /// "iiop:1.2@a:1,iiop:1.2@b:2". An odd number of extras throws before any remote call.
        /// </summary>
        public void HintNodeEndpoints(string nodeName, string address0, int port0, params object[] more)
        {
            string endpoints = String.Format("iiop:1.2@{0}:{1}", address0, port0);

            if (more.Length % 2 != 0)
            {
                throw new ArgumentException("number of additional addresses and ports should match");
            }

            for (int i = 0; i < more.Length; i += 2)
            {
                endpoints += String.Format(",iiop:1.2@{0}:{1}", more[i], more[i + 1]);                
            }

            _domain.ExecuteMethod(
                d =>
                {
                    d.HintNodeEndpoints(nodeName, endpoints);
                }, e =>
                {
                    throw new InvalidSponsorHostException("Sponsor host is unreachable", e);
                });
        }

        /// <summary>
        /// Rejects an empty source map, then builds per-camera contexts and common settings from
        /// the tunes and opens a new export session on the monitor.
        /// </summary>
        public IExportController CreateExportController(
            IDictionary<IVideoComponent, IArchiveDataSource> sources,
            garvito.ngp.mmss.Monitor.IMonitorContainer monitor,
            IDictionary<string, object> exportTunes
            )
        {
            if (sources.Count == 0)
            {
                throw new ArgumentException("No camera to export");
            }

            MMContext[] mm_contexts = ExportSettingsHelper.MakeContexts(sources, exportTunes);
            garvito.ru.MMSS.Export.Setting[] mm_data = ExportSettingsHelper.ExtractCommonSettings(exportTunes, this);
            garvito.ru.MMSS.Export.Session session = monitor.CreateExportSession();

            return new ExportSessionController(session, mm_contexts, mm_data);
        }

        /// <summary>
        /// Same steps as the other overload, with contexts supplied ready-made instead of built
        /// from a source map.
        /// </summary>
        public IExportController CreateExportController(IList<ExportContext> contexts, garvito.ngp.mmss.Monitor.IMonitorContainer monitor, IDictionary<string, object> tunes)
        {
            if (contexts.Count == 0)
            {
                throw new ArgumentException("No camera to export");
            }

            MMContext[] mm_contexts = ExportSettingsHelper.MakeContexts(contexts);
            garvito.ru.MMSS.Export.Setting[] mm_data = ExportSettingsHelper.ExtractCommonSettings(tunes, this);
            garvito.ru.MMSS.Export.Session session = monitor.CreateExportSession();

            return new ExportSessionController(session, mm_contexts, mm_data);
        }

        /// <summary>
        /// Built on first read from the sponsor node's license client; the check is not locked.
        /// </summary>
        public ILicense License
        {
            get
            {
                if (_license == null)
                {
                    _license = new License(sponsorNode.LicenseServiceClient as LicenseServiceClient);
                }
                return _license;
            }
        }

        /// <summary>
        /// The list is returned under _lockCounters; the first read builds it from the shared
        /// config.
        /// </summary>
        public IEnumerable<ICounterAgent> Counters
        {
            get
            {
                lock (_lockCounters)
                {
                    return _counters.Value;
                }
            }
        }

        /// <summary>
        /// Attempts 0 through 5 are retried; see scheduleRetryAddingNode.
        /// </summary>
        const int maxAttemptNumber = 5;
        /// <summary>
        /// _lockThis guards retry timers and their stop flag, the storage map, the current user and
        /// the lazy managers; the other locks each guard the field their names pair with.
        /// </summary>
        object _lockThis = new object();
        object _lockFriendlyName = new object();
        object _lockHostStatuses = new object();
        object _lockCounters = new object();
        private Dictionary<string, SharedKVStorageImpl> _kvStorages = new Dictionary<string, SharedKVStorageImpl>();
        private readonly List<System.Timers.Timer> _retryTimers = new List<System.Timers.Timer>();
        /// <summary>
        /// Set only by Dispose; once true, scheduleRetryAddingNode disposes new timers instead of
        /// starting them.
        /// </summary>
        private bool _retryTimersStopped;
        private String _currentUser = string.Empty;
        IAdminClientHelper _adminHelper;
        Robust<garvito.ru.InfraServer.Domain> _domain;
        TypedContainer<IHost> _hosts;
        ActiveConsumer _consumer;
        ActiveConsumerFactory _consumerFactory;
        SharedConfigHelper _sharedConfigHelper;
        Root _root;
        /// <summary>
        /// Writes are made under _lockHostStatuses; HostStatuses hands out this same list.
        /// </summary>
        readonly ObservableList<SHostStatus> _hostStatuses = new ObservableList<SHostStatus>();
        private String _domainName = string.Empty;
        garvito.ngp.BusinessLayer.Impl.Global.GroupsManager _groupsManager;
        garvito.ngp.BusinessLayer.Impl.Global.TzManager _tzManager;
        LicenseRestrictionChecker _licenseRestrictionChecker;
        garvito.ngp.Common.Lazy<IList<CounterAgent>> _counters;
        License _license;
        internal string SessionId { get; private set; }
    }
}
