/*
 * Turns the IP devices reported by the host's discovery service into configurable factory methods,
 * and runs autodetect requests for single addresses on the thread pool. When the first subscriber
 * attaches to SearchProgressChanged, the class subscribes to the discovery service. Each progress
 * notification that reports new devices rebuilds the device list: obsolete models are dropped, one
 * device is kept per LAN address, and the result is compared with the previous list to add or
 * remove entries in the supported and unsupported context maps. Autodetect requests are keyed by
 * AutodetectInfo in _contextMap, and each finishes at most once through its Active flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;
using garvito.ngp.Common.Logging;
using Log = garvito.ngp.Common.Logging.Log;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class IpDeviceDiscoveryProvider : IDiscoveryProvider, IAutodetect
    {
        private IpDeviceServiceProvider _ipDeviceServiceProvider = null;
        /// <summary>
        /// Last filtered and deduplicated device list built by updateInfo, kept as the baseline for
        /// the next refresh's diff.
        /// </summary>
        private List<IDeviceInfo> _deviceList = null;
        /// <summary>
        /// Guards _deviceDictionary and _unsupportedContexts, which updateInfo writes and
        /// FactoryMethods reads from different threads.
        /// </summary>
        private object _deviceDictionaryLocker = null;
        /// <summary>
        /// Supported devices grouped by DeviceKey; one context may hold several device infos and is
        /// removed once it becomes empty.
        /// </summary>
        private Dictionary<DeviceKey, FactoryMethodContext> _deviceDictionary = null;
        /// <summary>
        /// Unsupported devices, keyed by the device info itself, with exactly one context per info.
        /// </summary>
        private IDictionary<IDeviceInfo, FactoryMethodContext> _unsupportedContexts = new Dictionary<IDeviceInfo, FactoryMethodContext>();
        /// <summary>
        /// Built from the repository on first access and never rebuilt, so repository changes made
        /// later are not seen.
        /// </summary>
        private List<IDeviceInfo> _repoDevList;
        private List<IDeviceInfo> _repoObsoleteDevList;
        /// <summary>
        /// Number of threads currently inside updateInfoSingleCall; only the one that raises it
        /// from 0 to 1 does the refresh.
        /// </summary>
        private long _enterCounter;
        /// <summary>
        /// Active autodetect requests by their AutodetectInfo; the dictionary itself is also the
        /// lock object for its own access.
        /// </summary>
        private Dictionary<AutodetectInfo, AutodetectContext> _contextMap = new Dictionary<AutodetectInfo, AutodetectContext>();

        #region IpDeviceDiscoveryProvider Members

        public IpDeviceDiscoveryProvider(IpDeviceServiceProvider provider)
        {
            _deviceList = new List<IDeviceInfo>();
            _deviceDictionary = new Dictionary<DeviceKey, FactoryMethodContext>();

            _enterCounter = 0;

            _ipDeviceServiceProvider = provider;
            _deviceDictionaryLocker = new object();
        }
        #endregion IpDeviceDiscoveryProvider Members

        #region Device Info Support Check

        /// <summary>
        /// One DeviceInfo per model of every device type, each carrying the driver name and version
        /// of its type; isSupported matches discovered devices against this list.
        /// </summary>
        private IEnumerable<IDeviceInfo> allDeviceInfos
        {
            get
            {
                if (_repoDevList == null)
                {
                    _repoDevList = new List<IDeviceInfo>();
                    foreach (DeviceType deviceType in RepositoryManager.Get().UnitTypeRegistry.DeviceTypes)
                    {
                        foreach (Model model in deviceType.Models)
                        {
                            var device = new DeviceInfo(model.Vendor,
                                                        model.Name,
                                                        model.Firmware,
                                                        deviceType.Driver.Name,
                                                        deviceType.Driver.Version.ToString());
                            _repoDevList.Add(device);
                        }
                    }
                }

                return _repoDevList;
            }
        }
        
        /// <summary>
        /// Same shape as allDeviceInfos but only for models flagged IsObsolete; updateInfo uses it
        /// to discard such devices.
        /// </summary>
        private IEnumerable<IDeviceInfo> allObsoleteDeviceInfos
        {
            get
            {
                if (_repoObsoleteDevList == null)
                {
                    _repoObsoleteDevList = new List<IDeviceInfo>();
                    foreach (DeviceType deviceType in RepositoryManager.Get().UnitTypeRegistry.DeviceTypes)
                    {
                        IEnumerable<Model> obsoleteModels = deviceType.Models.Where(m => m.IsObsolete);
                        foreach (Model model in obsoleteModels)
                        {
                            _repoObsoleteDevList.Add(new DeviceInfo(model.Vendor,
                                                                    model.Name,
                                                                    model.Firmware,
                                                                    deviceType.Driver.Name,
                                                                    deviceType.Driver.Version.ToString()));
                        }
                    }
                }

                return _repoObsoleteDevList;
            }
        }

        /// <summary>
        /// Linear scan that returns true as soon as any repository entry satisfies the condition,
        /// and false for an empty repository.
        /// </summary>
        private bool isSupported(IDeviceInfo condition)
        {
            foreach (IDeviceInfo info in allDeviceInfos)
                if (DiscoveredDeviceFactoryParams.IsSatisfyCondition(info, condition))
                    return true;
            return false;
        }

        /// <summary>
        /// Для одновременного находящихся в обработке вызовов обновляется только первый.
        /// Остальные вызовы игнорируются.
        /// </summary>
        private void updateInfoSingleCall()
        {
            try
            {
                // Increment and decrement are paired through finally, so the counter returns to
                // its prior value even on the early return. A call arriving while a refresh runs
                // sees 2 or more and exits, so its notification is dropped rather than queued.
                var enterCounter = Interlocked.Increment(ref _enterCounter);
                if (enterCounter != 1)
                    return;

                updateInfo();
            }
            finally
            {
                Interlocked.Decrement(ref _enterCounter);
            }
        }

        private void updateInfo()
        {
            // Copies the service's current devices so the filtering below never changes the
            // service's own collection.
            var newDeviceList = new List<IDeviceInfo>(_ipDeviceServiceProvider.Host.DiscoveryIpDevice.Devices);

            //игнорируем  устаревшие устройства
            List<IDeviceInfo> obsolete = newDeviceList.Where(d => allObsoleteDeviceInfos.Any(
                obsoleteDevice => d.Vendor == obsoleteDevice.Vendor &&
                d.Model == obsoleteDevice.Model &&
                d.DriverName == obsoleteDevice.DriverName &&
                d.DriverVersion == obsoleteDevice.DriverVersion)).ToList();

            foreach (IDeviceInfo obsolete_info in obsolete)
            {
                Log.Debug("discard obsolete device: Vendor={0}, Model={1}, driverName={2}, driverVersion={3}",
                          obsolete_info.Vendor, obsolete_info.Model, obsolete_info.DriverName, obsolete_info.DriverVersion);
            }

            // Except also collapses duplicates among the remaining entries, using IDeviceInfo
            // equality.
            newDeviceList = newDeviceList.Except(obsolete).ToList();

            //игнорируем повторы
            SortedDictionary<String, IDeviceInfo> reps = new SortedDictionary<string,IDeviceInfo>();
            // Keeps one device per LAN address, preferring the lower DevicePriority value. For
            // example, at one address a generic ONVIF entry replaces a generic native one, and a
            // specific model replaces both. On equal priority the first seen stays because the
            // comparison is strict.
            foreach (IDeviceInfo info in newDeviceList)
            {
                if (reps.ContainsKey(info.LANAddress))
                {
                    if (getDevicePriority(reps[info.LANAddress]) > getDevicePriority(info))
                    {
                        reps[info.LANAddress] = info;
                    }
                }
                else
                {
                    reps[info.LANAddress] = info;
                }                
            }            
            // Values come out ordered by LAN address because reps is a SortedDictionary.
            newDeviceList = reps.Values.ToList();            

            // The previous list object is reused as scratch space below; _deviceList already
            // points to the new copy.
            var oldDeviceList = _deviceList;

            _deviceList = new List<IDeviceInfo>(newDeviceList);

            // After this loop newDeviceList holds only added devices and oldDeviceList only
            // vanished ones. For example, old {A,B} and new {B,C} leave added {C} and removed {A}.
            for (int i = 0; i < _deviceList.Count; i++)
            {
                if (oldDeviceList.Contains(_deviceList[i]))
                {
                    newDeviceList.Remove(_deviceList[i]);
                    oldDeviceList.Remove(_deviceList[i]);
                }
            }

            // Both maps change under the lock that FactoryMethods takes, so a reader never sees a
            // half-applied diff.
            lock (_deviceDictionaryLocker)
            {
                foreach (IDeviceInfo deviceInfo in newDeviceList)
                {
                    bool supported = isSupported(deviceInfo);

                    if (!oldDeviceList.Contains(deviceInfo))
                    {
                        Log.Debug("[DiscoveryProvider]: Found new device - {0}, supported - {1}", deviceInfo, supported);
                    }

                    // Supported devices that share a DeviceKey accumulate in a single context.
                    if (supported)
                    {
                        DeviceKey deviceKey = new DeviceKey(deviceInfo);

                        FactoryMethodContext factoryContext;

                        if (!_deviceDictionary.TryGetValue(deviceKey, out factoryContext))
                        {
                            factoryContext = new FactoryMethodContext(_ipDeviceServiceProvider);
                            _deviceDictionary.Add(deviceKey, factoryContext);
                        }

                        factoryContext.AddDeviceInfo(deviceInfo);
                    }
                    else if (!_unsupportedContexts.ContainsKey(deviceInfo))
                    {
                        FactoryMethodContext factoryContext = new FactoryMethodContext(_ipDeviceServiceProvider);
                        factoryContext.AddDeviceInfo(deviceInfo);
                        _unsupportedContexts.Add(deviceInfo, factoryContext);
                    }
                }

                // A vanished device leaves its keyed context, and the key is dropped once that
                // context holds no more infos. It is also removed from the unsupported map.
                foreach (IDeviceInfo deviceInfo in oldDeviceList)
                {
                    DeviceKey deviceKey = new DeviceKey(deviceInfo);

                    FactoryMethodContext factoryContext;

                    if (_deviceDictionary.TryGetValue(deviceKey, out factoryContext))
                    {
                        factoryContext.RemoveDeviceInfo(deviceInfo);

                        if (factoryContext.IsEmpty())
                        {
                            _deviceDictionary.Remove(deviceKey);
                        }
                    }
                    if (_unsupportedContexts.ContainsKey(deviceInfo))
                        _unsupportedContexts.Remove(deviceInfo);
                }
            }
        }

        /// <summary>
        /// Declaration order is the preference order: lower values win in the comparison inside
        /// updateInfo.
        /// </summary>
        private enum DevicePriority
        {
            Native, OnvifGeneric, NativeGeneric,
        }
        /// <summary>
        /// Case-insensitive: a model named "generic" with driver "onvif" is OnvifGeneric, any other
        /// generic model is NativeGeneric, and all other models are Native.
        /// </summary>
        private DevicePriority getDevicePriority(IDeviceInfo deviceInfo)
        {
            if (deviceInfo.Model.ToLower() == "generic")
                if (deviceInfo.DriverName.ToLower() == "onvif")
                    return DevicePriority.OnvifGeneric;
                else
                    return DevicePriority.NativeGeneric;
            else
                return DevicePriority.Native;
        }

        #endregion

        /// <summary>
        /// Returns at once; the search runs on a pool thread and only InvalidOperationException is
        /// caught and logged. Devices found reach this class through searchProgressChangedHandler,
        /// and only while someone is subscribed to SearchProgressChanged.
        /// </summary>
        public void StartSearch()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    _ipDeviceServiceProvider.Host.DiscoveryIpDevice.Search();
                }
                catch (InvalidOperationException e)
                {
                    Log.Error(e, "_discovery.Search() failed.");
                }
            });
        }

        public IpDeviceServiceProvider IpDeviceServiceProvider
        {
            get { return _ipDeviceServiceProvider; }
        }

        /// <summary>
        /// Returns a snapshot list, supported contexts first and then unsupported ones, so callers
        /// can enumerate it without holding the lock.
        /// </summary>
        public virtual IEnumerable<IConfigurableFactoryMethod> FactoryMethods
        {
            get
            {
                var result = new List<IConfigurableFactoryMethod>();

                lock (_deviceDictionaryLocker)
                {
                    foreach (FactoryMethodContext context in _deviceDictionary.Values)
                    {
                        result.Add(context.FactoryMethod);
                    }
                    foreach (FactoryMethodContext context in _unsupportedContexts.Values)
                    {
                        result.Add(context.FactoryMethod);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Событие для получения информации о процессе поиска новых устройств
        /// </summary>
        public event EventHandler<SearchProgressChangedEventArgs> SearchProgressChanged
        {
            // The discovery subscription is made only when the first handler is added, so the
            // service holds one registration however many handlers attach.
            add
            {
                if (_searchProgressChanged == null)
                {
                    _ipDeviceServiceProvider.Host.DiscoveryIpDevice.Subscribe("IPINT30_IP_MMSS_Device", searchProgressChangedHandler);
                }

                _searchProgressChanged += value;
            }
            // The discovery subscription is released once the last handler is removed.
            remove
            {
                _searchProgressChanged -= value;

                if (_searchProgressChanged == null)
                {
                    _ipDeviceServiceProvider.Host.DiscoveryIpDevice.Unsubscribe(searchProgressChangedHandler);
                }
            }
        }

        private event EventHandler<SearchProgressChangedEventArgs> _searchProgressChanged;

        /// <summary>
        /// The refresh runs before forwarding, so subscribers normally see FactoryMethods already
        /// updated. That does not hold when a concurrent refresh causes this one to be skipped.
        /// </summary>
        private void searchProgressChangedHandler(object sender, SearchProgressChangedEventArgs args)
        {
            if (args.NewDevicesFound)
            {
                updateInfoSingleCall();
            }

            // Copying the delegate first keeps a handler removed after the null check from causing
            // a null invocation.
            EventHandler<SearchProgressChangedEventArgs> handler = _searchProgressChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Returns false when a request with an equal AutodetectInfo is still registered. Otherwise
        /// it registers the context, queues the detection and returns true.
        /// </summary>
        public bool StartAutodetect(AutodetectInfo info)
        {
            Log.Info("Autodetect started");

            var connectionInfo = getConnectionString(info);

            var context = new AutodetectContext(info);

            lock (_contextMap)
            {
                if (_contextMap.ContainsKey(info))
                    return false;
                else
                    _contextMap[info] = context;
            }

            
            ThreadPool.QueueUserWorkItem( delegate(object state)
                                              {
                                                  // The state is the context passed as the second
                                                  // argument of QueueUserWorkItem.
                                                  var autodetectContext = state as AutodetectContext;
                                                  if (autodetectContext == null)
                                                      return;

                                                  // Skips all work when StopAutodetect already ran
                                                  // before the pool thread picked this up.
                                                  lock (autodetectContext)
                                                  {
                                                      if (!autodetectContext.Active)
                                                          return;
                                                  }

                                                  var autodetectState = AutodetectState.Failed;
                                                  IpDeviceConfigurableFactoryMethod factoryMethod = null;

                                                  try
                                                  {
                                                      // Blocking call; any exception from here to the
                                                      // factory method construction yields Failed with a
                                                      // null factory method.
                                                      IEnumerable<IDeviceInfo> devicesInfo = _ipDeviceServiceProvider.Host.DiscoveryIpDevice.Autodetect( connectionInfo, autodetectContext.AutodetectInfo.Brand);

                                                      var factoryParams = new DiscoveredDeviceFactoryParams(devicesInfo);

                                                      factoryMethod = new IpDeviceConfigurableFactoryMethod(_ipDeviceServiceProvider, factoryParams);

                                                      autodetectState = AutodetectState.Success;
                                                  }
                                                  catch(Exception e)
                                                  {
                                                      Log.Error(e, "Autodetect failed");
                                                      autodetectState = AutodetectState.Failed;
                                                  }

                                                  // Re-checks Active, so a result that arrives after
                                                  // StopAutodetect is discarded. The finish event is
                                                  // raised while this context is locked, so handlers
                                                  // run under that lock.
                                                  lock (autodetectContext)
                                                  {
                                                      if (autodetectContext.Active)
                                                      {
                                                          autodetectContext.Active = false;
                                                          notifyAutodetectFinished(context.AutodetectInfo, autodetectState, factoryMethod);
                                                      }
                                                  }
                                              }, context);

            return true;
        }

        /// <summary>
        /// Joins address, port, login and password with colons in that order; a colon inside any
        /// part is not escaped.
        /// </summary>
        private static string getConnectionString(AutodetectInfo info)
        {
            return String.Format("{0}:{1}:{2}:{3}",
                                 info.IpAddress,
                                 info.Port,
                                 info.Login,
                                 info.Password);
        }

        /// <summary>
        /// Null is ignored, and an unknown or already finished request is only logged. Otherwise
        /// the request is marked inactive and reported as Interrupted, and the running worker's
        /// later result is dropped by its Active check.
        /// </summary>
        public void StopAutodetect(AutodetectInfo info)
        {
            if (info == null)
                return;

            AutodetectContext context;

            lock (_contextMap)
            {
                if (!_contextMap.TryGetValue(info, out context))
                {
                    Log.Error("Autodetect for {0}:{1}:{2} already finished", info.IpAddress, info.Port, info.Login);
                    return;
                }
            }

            lock (context)
            {
                if (context.Active)
                {
                    context.Active = false;
                    notifyAutodetectFinished(info, AutodetectState.Interrupted, null);
                }
            }

            Log.Info("Autodetect stopped");
        }

        public event EventHandler<AutodetectFinishedEventArgs> AutodetectFinished;

        /// <summary>
        /// Removes the map entry before raising the event, so a handler can start a new autodetect
        /// for the same info. The event runs on the calling thread, which is either the pool thread
        /// or the StopAutodetect caller.
        /// </summary>
        private void notifyAutodetectFinished(AutodetectInfo info, AutodetectState state, IConfigurableFactoryMethod detectedDevice)
        {
            lock (_contextMap)
            {
                _contextMap.Remove(info);
            }

            EventHandler<AutodetectFinishedEventArgs> eventHandler = AutodetectFinished;
            if (eventHandler != null)
                eventHandler(this, new AutodetectFinishedEventArgs(info, state, detectedDevice));

            Log.Info("Autodetect finished");
        }

        /// <summary>
        /// Active starts true and is cleared by whichever of the worker and StopAutodetect finishes
        /// first. It is always read and written under a lock on the context instance.
        /// </summary>
        class AutodetectContext
        {
            public AutodetectContext(AutodetectInfo autodetectInfo)
            {
                Active = true;
                AutodetectInfo = autodetectInfo;
            }

            public bool Active { get; set; }
            public AutodetectInfo AutodetectInfo { get; private set; }
        }
    }
}
