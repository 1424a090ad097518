/*
 * Keeps a per-host count of licensed features in use (archives, archive quota, video channels,
 * detectors, IP device features, VMDA databases, recognizers) and compares the totals across all
 * hosts with the license's global limits, raising RestrictionViolationDetected when a limit is
 * exceeded. Startup is deferred: the constructor records every host as pending, each host's
 * IpDevicesBuilded event removes it, and when the last one arrives start() subscribes to
 * configuration lock/unlock and builds the cache. After that, collection and configuration
 * handlers, mostly run on thread-pool threads under _lock, adjust the cached counts incrementally
 * or rebuild a whole host. Public queries read the cache, and CheckFeatureRestriction tests
 * proposed additions against it, summing requests made within one configuration lock. A license
 * service status change rebuilds the whole cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Drarerex.Ngp.BusinessLayer;
using Drarerex.Ngp.BusinessLayer.Common.Helpers;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.ExportSession;
using Drarerex.Ngp.BusinessLayer.Host;
using Drarerex.Localization;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
	/// <summary>
	/// Потокобезопасный.
	/// </summary>
	public class LicenseRestrictionChecker : ILicenseRestrictionChecker, IDisposable, ILicenseRestrictionCheckerInternal
	{
		/// <summary>
		/// Source of the hosts collection, the license with its global restrictions and vendors,
		/// and the root configuration lock/unlock events.
		/// </summary>
		private Domain _domain;
		/// <summary>
		/// Its two status events both trigger a full cache rebuild once the checker has started.
		/// </summary>
		private ILicenseServiceClient _licenseService;

		/// <summary>
		/// Non-null only between ConfigLocked and ConfigUnlocked; keyed by host name, it holds the
		/// running total of restriction requests made during that lock so repeated checks add up
		/// instead of each being tested alone.
		/// </summary>
		private Dictionary<String, List<Restriction>> _cacheConfiguring; //configuring cache
		/// <summary>
		/// Keyed by host name, each list holds Restriction objects whose Count is the amount in use
		/// and whose Max is the licensed limit. It stays null until start(), and isStarted() is
		/// defined by it being non-null.
		/// </summary>
		private Dictionary<String, List<Restriction>> _cacheConfigured; //configured cache IMPORTANT: Only activated IpDevices!!! 			
		/// <summary>
		/// Keyed by element name (IP device, VMDA database, face searcher), not by host; it stores
		/// the last seen feature counts of each element so configuration change handlers can add
		/// only the difference to the host totals.
		/// </summary>
		private Dictionary<String, List<Restriction>> _helpingSubcache;

		/// <summary>
		/// Guards every cache and the pending-host list. Monitor locks are reentrant, so helpers
		/// such as checkRestriction and LicensedFeature can lock again while a handler already
		/// holds it.
		/// </summary>
		private Object _lock = new Object();

		/// <summary>
		/// Hosts that have not yet raised IpDevicesBuilded; start() runs only when this list
		/// becomes empty through ipDevicesBuilded.
		/// </summary>
		private List<String> _ipDevicesNotBuildedNodeNames = new List<string>();

		private TaskChain _ipDeviceConfigurationChangedChain = new TaskChain();

		/// <summary>
		/// Only records and subscribes here; no cache is built until every host has reported its IP
		/// devices as built.
		/// </summary>
		public LicenseRestrictionChecker(Domain domain, ILicenseServiceClient licenseService)
		{
			_domain = domain;
			_licenseService = licenseService;

			_licenseService.LicenseServerRemoteStatusChanged += licenseServiceStatusChanged;
			_licenseService.LicenseServiceStatusChanged += licenseServiceStatusChanged;

			// Subscribed before the existing hosts are enumerated, so hosts added later are also
			// tracked as pending or counted.
			_domain.Hosts.CollectionChanged += hostsCollectionChanged;

			foreach (IHost node in _domain.Hosts)
			{
				// Every existing host starts as pending; the cast below requires each element of
				// Hosts to be a Host.
				_ipDevicesNotBuildedNodeNames.Add(node.Name);
				((Host) node).IpDevicesBuilded += ipDevicesBuilded;
			}
		}

		/// <summary>
		/// Runs once per host because the handler detaches itself. With hosts A, B and C pending,
		/// the events from A and B only shrink the list; the event from C empties it, so start()
		/// runs, _isStarted becomes true and Started is raised.
		/// </summary>
		private void ipDevicesBuilded(object sender, EventArgs e)
		{
			Boolean startedNow = false;

			lock (_lock)
			{
				var node = sender as Host;
				_ipDevicesNotBuildedNodeNames.Remove(node.Name);
				node.IpDevicesBuilded -= ipDevicesBuilded;

				if (_ipDevicesNotBuildedNodeNames.Count == 0)
				{
					// start() returns at once if the cache already exists, so a second empty-list
					// event cannot subscribe twice.
					start();
					_isStarted = true;
					startedNow = true;
				}
			}

			// Started is raised after the lock is released, so subscribers can call back into the
			// checker without blocking other threads on _lock meanwhile.
			if (startedNow)
			{
				// Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
				// between the check and the call.
				var handler = Started;
				if (handler != null) handler(this, null);
			}
		}

		/// <summary>
		/// Before start nothing is done, because the deferred start() builds from the license state
		/// current at that moment anyway.
		/// </summary>
		private void licenseServiceStatusChanged(object sender, EventArgs e)
		{
			lock (_lock)
			{
				if (isStarted())
				{
					Log.Info("License service status was changed. License service should be restrarted");

					//recount
					buildCacheAndSubscribe();
				}

			}
		}

		/// <summary>
		/// Internal notion of "started" (cache exists); the public _isStarted flag is set only
		/// after start() has returned inside ipDevicesBuilded.
		/// </summary>
		private Boolean isStarted()
		{
			return _cacheConfigured != null;
		}

		/// <summary>
		/// Перестраиваем кэш, и подписываемся на изменения в коллекции сервис контейнеров устройств.
		/// </summary>
		private void buildCacheAndSubscribe()
		{
			// Both caches are replaced by empty dictionaries, so all counts and element snapshots
			// are recomputed from scratch rather than adjusted.
			Log.Info("License checker (re)started");

			_cacheConfigured = new Dictionary<string, List<Restriction>>();
			_helpingSubcache = new Dictionary<string, List<Restriction>>();

			foreach (Host node in _domain.Hosts)
			{
				// Detaching first keeps the handlers passed to LicenseRestrictions from being
				// attached twice to the same host.
				unsubscribeNode(node);
				buildNodeCacheAndSubscribe(node);
			}
		}

		/// <summary>
		/// Recounts one host: its entry in _cacheConfigured is replaced, element snapshots are
		/// refreshed, Max values are set from the license, and the host's current state is checked
		/// against the limits.
		/// </summary>
		private void buildNodeCacheAndSubscribe(Host node)
		{
			// An existing entry means the host is being recounted; its old list and its IP
			// devices' snapshots are dropped before the new ones are added.
			if (_cacheConfigured.ContainsKey(node.Name))
			{
				Log.Warn("Node: {0} already presented in cache! Cache will be cleared and rebuild for this node", node.Name);
				_cacheConfigured.Remove(node.Name);
				node.IpDevices.ToList().ForEach(ip => _helpingSubcache.Remove(ip.Name));
			}

			_cacheConfigured.Add(node.Name, new List<Restriction>());

			// The returned restrictions become the host's entry; the handler delegates passed in
			// are the same ones unsubscribeNode removes.
			var lcount = node.LicenseRestrictions(node.Name,
			                                      ipDeviceConfigurationChanged, 
			                                      archivesCollectionChanged,
			                                      ipDevicesCollectionChanged, 
			                                      camerasCollectionChanged, 
			                                      detectorsCollectionChanged,
			                                      vmdaDatabasesCollectionChanged, 
			                                      vmdaDatabaseConfigurationChanged,
			                                      realtimeRecognizerConfigurationChanged,
			                                      realTimeRecognizerExternalCollectionChanged,
			                                      realtimeRecognizerExternalConfigurationChanged);
			_cacheConfigured[node.Name].AddRange(lcount);
			// Snapshots each IP device, VMDA database and the face searcher of the host, for the
			// diffing done in the configuration change handlers.
			addToSubcache(node);

			_domain.License.Vendors.ForEach(v => 
				{
					addToSubcache(node);
				});

			// Runs over every host in the cache, not only this one. On a demo license each Max
			// first becomes Int32.MaxValue; any global restriction with the same feature and
			// vendor then overrides it, e.g. a global VideoChannel count of 16 gives Max 16, while
			// features without a global entry keep Int32.MaxValue.
			foreach (var kv in _cacheConfigured)
			{
				kv.Value.ForEach(x =>
					{
						try
						{
							if (_domain.License.IsDemo)
							{
								x.Max = Int32.MaxValue;
							}

							var glimit = (_domain.License as License).RestrictionsGlobal.ToList().Find(r => r.Feature == x.Feature && r.Vendor == x.Vendor);
							if (glimit != null)
							{
								x.Max = glimit.Count;
							}
						}
						catch (Exception ex)
						{
							// A failure on one restriction is logged and the loop goes on with the
							// rest, so one bad entry does not stop the recount.
							Log.Error(ex);
						}
					});
			}

			// Checking right after the recount reports limits that the existing configuration
			// already exceeds.
			checkRestrictions(node.Name);
		}

		/// <summary>
		/// Checks each listed feature type with no vendor against its global limit for this host
		/// and raises one event for all violations found; vendor-specific limits and unlisted
		/// feature types are not checked here.
		/// </summary>
		private void checkRestrictions(String nodeName)
		{
			var rvs = checkRestriction(new Restriction(LicensedFeatureType.Archive), nodeName);
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.ArchiveQuota), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VideoChannel), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.RealTimeRecognition), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabaseObjectLink), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabaseObject), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VideoDetector), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.IpDevice), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabase), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.IpDeviceWithVmda), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.Gps), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.AlarmConnection), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.Telemetry), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.Gpio), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.HeatMapGenerator), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.RealTimeRecognitionExternal), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VideoWallWithBlueScreen), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.RemoteReporting), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.IpDeviceBackup), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.FaceSearcher), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.ExportAgent), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.Audit), nodeName));
			rvs.AddRange(checkRestriction(new Restriction(LicensedFeatureType.CloudClient), nodeName));

			notify(rvs);
		}

		/// <summary>
		/// An empty list raises nothing. Otherwise the event runs on a thread-pool thread, so
		/// callers holding _lock never run subscriber code inside it; the handler list is captured
		/// at the moment of the call.
		/// </summary>
		private void notify(List<RestrictionViolation> violations)
		{
			if (violations.Count > 0)
			{
				var handlers = RestrictionViolationDetected;
				if (handlers != null)
				{
					ThreadPool.QueueUserWorkItem(_ => handlers(this, new RestrictionsViolationDetectedArgs(violations)));
				}
			}
		}

		/// <summary>
		/// A fresh dictionary on each ConfigLocked means totals from an earlier lock session never
		/// carry over.
		/// </summary>
		private void createConfiguringCache(object sender, EventArgs e)
		{
			lock (_lock)
			{
				_cacheConfiguring = new Dictionary<string, List<Restriction>>();
			}
		}

		/// <summary>
		/// After unlock, checkFeatureRestrictionExSafe tests each request on its own against the
		/// configured counts.
		/// </summary>
		private void destroyConfiguringCache(object sender, EventArgs e)
		{
			lock (_lock)
			{
				_cacheConfiguring = null;
			}
		}

		#region Public API

		public event EventHandler<RestrictionsViolationDetectedArgs> RestrictionViolationDetected;
		public event EventHandler Started;

		// Means hosts have been updated and put to cache
		public event EventHandler<NodeLicenseRestrictionsCountedArgs> Recounted;

		/// <summary>
		/// Assigned only in ipDevicesBuilded, and only to true.
		/// </summary>
		private Boolean _isStarted;

		public Boolean IsStarted
		{
			get { return _isStarted; }
		}

		/// <summary>
		/// Does not build anything itself; the property value is discarded and only the read
		/// matters. The cache is built later by start(), reached through ipDevicesBuilded.
		/// </summary>
		public void Start()
		{
			// For initial HostInfo collection
			foreach (Host node in _domain.Hosts)
			{
				var ipdevices = node.IpDevices;
			}
		}

		/// <summary>
		/// Reached only from ipDevicesBuilded; the guard keeps the lock/unlock handlers from being
		/// attached twice.
		/// </summary>
		private void start()
		{
			if (isStarted())
			{
				return;
			}

			_domain.Root.ConfigLocked += createConfiguringCache;
			_domain.Root.ConfigUnlocked += destroyConfiguringCache;

			buildCacheAndSubscribe();
		}

		/// <summary>
		/// Returns, for every host, the restrictions of one vendor. Null and "" both select the
		/// vendorless entries, an unknown vendor gives an empty map with a warning, and not started
		/// gives an empty map. The lists are new, but their Restriction objects are the live cache
		/// entries.
		/// </summary>
		public Dictionary<String, List<IRestriction>> LicensedFeatures(String vendor = null)
		{
			if (!checkIsStarted())
			{
				return new Dictionary<string, List<IRestriction>>();
			}

			if (string.Empty == vendor)
			{
				vendor = null;
			}

			if (!String.IsNullOrEmpty(vendor) && !_domain.License.Vendors.Contains(vendor))
			{
				Log.Warn("The vendor: {0} isn't presented in the license key", vendor);
				return new Dictionary<String, List<IRestriction>>();
			}

			lock (_lock)
			{
				return _cacheConfigured.ToDictionary(k => k.Key, v => v.Value.FindAll(r => r.Vendor == vendor).ConvertAll(r => (IRestriction) r));
			}
		}

		/// <summary>
		/// Returns, per host, the one restriction matching feature and vendor; hosts without a
		/// match are absent. For hosts A with Count 3 and B with Count 5 it yields {A: 3, B: 5},
		/// which checkRestriction sums to 8. Two matches on one host would make ToDictionary throw.
		/// </summary>
		public Dictionary<String, IRestriction> LicensedFeature(LicensedFeatureType feature, String vendor = null)
		{
			if (!checkIsStarted())
			{
				return new Dictionary<string, IRestriction>();
			}

			if (string.Empty == vendor)
			{
				vendor = null;
			}

			if (!String.IsNullOrEmpty(vendor) && !_domain.License.Vendors.Contains(vendor))
			{
				Log.Warn("The vendor: {0} isn't presented in the license key", vendor);
				return new Dictionary<String, IRestriction>();
			}

			lock (_lock)
			{
				return _cacheConfigured.SelectMany(kv => kv.Value.Where(r => r.Feature == feature && r.Vendor == vendor)
															.Select(rr => new KeyValuePair<String, IRestriction>(kv.Key, rr))).ToDictionary(k => k.Key,
																																			v => v.Value);
			}
		}

		/// <summary>
		/// Unlike the not-started and unknown-vendor cases, which return an empty list, an unknown
		/// host name throws ArgumentException.
		/// </summary>
		public List<IRestriction> LicensedFeaturesNode(String nodeName, String vendor = null)
		{
			if (!checkIsStarted())
			{
				return new List<IRestriction>();
			}

			if (string.Empty == vendor)
			{
				vendor = null;
			}

			if (!String.IsNullOrEmpty(vendor) && !_domain.License.Vendors.Contains(vendor))
			{
				Log.Warn("The vendor: {0} isn't presented in the license key", vendor);
				return new List<IRestriction>();
			}

			lock (_lock)
			{
				if (!_cacheConfigured.ContainsKey(nodeName))
				{
					Log.Error("Can't find node '{0}' in cache node collection. Logic error possible", nodeName);
					throw new ArgumentException("nodeName");
				}

				return _cacheConfigured[nodeName].ToList().FindAll(r => r.Vendor == vendor).ConvertAll(r => (IRestriction) r);
			}
		}

		/// <summary>
		/// Returns null when not started, when the vendor is unknown (without a warning here), or
		/// when no entry matches; an unknown host name throws ArgumentException.
		/// </summary>
		public IRestriction LicensedFeatureNode(String nodeName, LicensedFeatureType feature, String vendor = null)
		{
			if (!checkIsStarted())
			{
				return null;
			}

			if (string.Empty == vendor)
			{
				vendor = null;
			}

			if (!String.IsNullOrEmpty(vendor) && !_domain.License.Vendors.Contains(vendor))
			{
				return null;
			}

			lock (_lock)
			{
				if (!_cacheConfigured.ContainsKey(nodeName))
				{
					Log.Error("Can't find node '{0}' in cache node collection. Logic error possible", nodeName);
					throw new ArgumentException("nodeName");
				}

				return _cacheConfigured[nodeName].ToList().Find(r => r.Feature == feature && r.Vendor == vendor);
			}
		}

		/// <summary>
		/// args[0] is a feature name string, args[1] an Int32 count and the optional args[2] a
		/// vendor string; fewer than two items or other types throw. For (name, 2, "v") it checks a
		/// vendorless restriction of 2 and a "v" restriction of 2 on the access point's parent
		/// object. Returns true when not started.
		/// </summary>
		public Boolean CheckFeatureRestrictionExSafe(String accessPoint, IEnumerable<Object> restrictionArgs)
		{
			if (!checkIsStarted())
			{
				return true;
			}

			var args = new List<Object>(restrictionArgs);

			var list = new List<IRestriction>();
			list.Add(new Restriction(License.ParseLicensedFeatureType((String) args[0]), (Int32) args[1], null));
			if (args.Count > 2)
			{
				list.Add(new Restriction(list[0].Feature, (Int32) args[1], (String) args[2]));
			}
			return checkFeatureRestrictionExSafe(ObjectName.Parse(accessPoint).ObjectParent, list).Count == 0;
		}

		/// <summary>
		/// Same argument layout as CheckFeatureRestrictionExSafe, but throws
		/// LicenseRestrictionException instead of returning false; before start it returns without
		/// any check.
		/// </summary>
		public void CheckFeatureRestriction(String accessPoint, IEnumerable<Object> restrictionArgs)
		{
			if (!checkIsStarted())
			{
				return;
			}

			var args = new List<Object>(restrictionArgs);

			var list = new List<IRestriction>();
			list.Add(new Restriction(License.ParseLicensedFeatureType((String) args[0]), (Int32) args[1], null));
			if (args.Count > 2)
			{
				list.Add(new Restriction(list[0].Feature, (Int32) args[1], (String) args[2]));
			}
			CheckFeatureRestriction(ObjectName.Parse(accessPoint).ObjectParent, list);
		}

		/// <summary>
		/// Throws LicenseRestrictionException if error
		/// </summary>
		public void CheckFeatureRestriction(String nodeName, IRestriction cfgRestriction)
		{
			CheckFeatureRestriction(nodeName, new IRestriction[] {cfgRestriction});
		}

		/// <summary>
		/// Throws LicenseRestrictionException if error
		/// </summary>
		public void CheckFeatureRestriction(String nodeName, IEnumerable<IRestriction> cfgRestrictions)
		{
			// When not started, the helper returns an empty list, so nothing is thrown.
			var violations = checkFeatureRestrictionExSafe(nodeName, cfgRestrictions);
			if (violations.Count > 0)
			{
				throw new LicenseRestrictionException(violations);
			}
		}

		/// <summary>
		/// Потокобезопасный
		/// </summary>
		/// <param name="nodeName">Хост</param>
		/// <param name="cfgRestrictions">Конфигурируемые фичи</param>
		/// <returns>Список нарушенных лимитов для хоста</returns>
		private List<RestrictionViolation> checkFeatureRestrictionExSafe(String nodeName, IEnumerable<IRestriction> cfgRestrictions)
		{
			if (!checkIsStarted())
			{
				return new List<RestrictionViolation>();
			}

			// The argument is copied before the lock is taken, so a lazily evaluated sequence runs
			// outside it.
			var cfgs = new List<IRestriction>(cfgRestrictions);
			lock (_lock)
			{
				// Without a lock session nothing accumulates, and every request is compared with
				// the configured counts on its own.
				if (_cacheConfiguring == null)
				{
					Log.Warn("Configuration lock switched off");
				}

				var violations = new List<RestrictionViolation>();
				// Each item is cast to Restriction, so any other IRestriction implementation
				// throws InvalidCastException here.
				foreach (Restriction cfgRestriction in cfgs)
				{
					Log.Debug("feature checking: {0}, count: {1}", cfgRestriction.Feature, cfgRestriction.Count);
					// тут Count это суммарное значение изменяемого элемента
					Restriction fromCacheRestriction = null;
					// During a lock session the first request for a feature and vendor on a host
					// is stored as-is, and later ones are added to it. For example, requests of 2
					// then 3 for the same feature leave 5 stored, and the second request is
					// checked with Count 5.
					if (_cacheConfiguring != null)
					{
						if (_cacheConfiguring.ContainsKey(nodeName))
						{
							fromCacheRestriction = _cacheConfiguring[nodeName].Find(
								r => r.Feature == cfgRestriction.Feature && r.Vendor == cfgRestriction.Vendor);
							if (fromCacheRestriction == null)
							{
								_cacheConfiguring[nodeName].Add(cfgRestriction);
							}
							else
							{
								fromCacheRestriction.Count += cfgRestriction.Count;
								cfgRestriction.Count = fromCacheRestriction.Count; // Count will be used later
							}
						}
						else
						{
							_cacheConfiguring.Add(nodeName, new List<Restriction> { cfgRestriction });
						}
					}
					// Zero or negative counts, such as removals, are never checked and so never
					// yield violations.
					if (cfgRestriction.Count > 0)
					{
						// Passing false makes checkRestriction add this requested count to the
						// configured total instead of assuming it is already in the cache.
						violations.AddRange(checkRestriction(cfgRestriction, nodeName, false));
					}
				}
				return violations;
			}
		}

		#endregion

		#region License restricted elements tracking logic

		/// <summary>
		/// Refreshes the snapshots of all elements of one host; IP devices and VMDA databases are
		/// cast to their concrete types.
		/// </summary>
		private void addToSubcache(IHost node)
		{
			node.IpDevices.ToList().ForEach(ip => addToSubcache((IpDevice) ip));
			node.VmdaDatabases.ToList().ForEach(vd => addToSubcache((VmdaDatabase) vd));
			addToSubcache(node.FaceSearcher);
		}

		/// <summary>
		/// An existing entry is emptied before refilling, so the snapshot equals the face
		/// searcher's current features.
		/// </summary>
		private void addToSubcache(IFaceSearcher faceSearcher)
		{
			if (!_helpingSubcache.ContainsKey(faceSearcher.Name))
			{
				_helpingSubcache.Add(faceSearcher.Name, new List<Restriction>());
			}
			else
			{
				_helpingSubcache[faceSearcher.Name].Clear();
			}
			_helpingSubcache[faceSearcher.Name].AddRange(faceSearcher.LicensedFeatures.Cast<Restriction>());
		}

		/// <summary>
		/// Same replace-on-refresh rule as for the face searcher, keyed by the IP device's name.
		/// </summary>
		private void addToSubcache(IpDevice ipDevice)
		{
			if (!_helpingSubcache.ContainsKey(ipDevice.Name))
			{
				_helpingSubcache.Add(ipDevice.Name, new List<Restriction>());
			}
			else
			{
				_helpingSubcache[ipDevice.Name].Clear();
			}
			_helpingSubcache[ipDevice.Name].AddRange(ipDevice.LicensedFeatures.Cast<Restriction>());
		}

		private void addToSubcache(VmdaDatabase vmdaDatabase)
		{
			if (!_helpingSubcache.ContainsKey(vmdaDatabase.Name))
			{
				_helpingSubcache.Add(vmdaDatabase.Name, new List<Restriction>());
			}
			_helpingSubcache[vmdaDatabase.Name].AddRange(vmdaDatabase.LicensedFeatures.Cast<Restriction>());
		}

		/// <summary>
		/// Core limit test. With no global restriction for the feature and vendor, nothing is
		/// reported. Otherwise the counts of all hosts are summed through LicensedFeature, since
		/// the limit is global. With featureIsConfigured the change is already counted and the sum
		/// must not exceed the limit; otherwise the requested Count is added first. For a global
		/// limit of 10, a sum of 9 and a request of 2 gives 11, so one violation.
		/// </summary>
		private List<RestrictionViolation> checkRestriction(Restriction checkingRestriction, String nodeName, Boolean featureIsConfigured = true)
		{
			lock (_lock)
			{
				var violations = new List<RestrictionViolation>();
				var globalCfgRestriction = (_domain.License as License).RestrictionsGlobal.ToList().Find(
					r => r.Feature == checkingRestriction.Feature && r.Vendor == checkingRestriction.Vendor);
				if (globalCfgRestriction != null)
				{
					var configuredRestriction = new Restriction(checkingRestriction.Feature, checkingRestriction.Vendor);
					LicensedFeature(checkingRestriction.Feature, checkingRestriction.Vendor).ToList().ForEach(r =>
					                                                                                              {
					                                                                                              	configuredRestriction.Count +=
					                                                                                              		r.Value.Count;
					                                                                                              });
					// Configured path: the cache already holds the change, so only the stored
					// totals are compared.
					if (featureIsConfigured)
					{
						if (configuredRestriction.Count > globalCfgRestriction.Count)
						{
							var canConfigurate = true;
							// A recognition overflow can be moved onto free video channel capacity
							// of this host. With global recognition 4 and total 6 the overflow is
							// 2. With VideoChannel Max 10 and Count 7 there are 3 free, so 2 > 3
							// is false: VideoChannel becomes 9, the host's recognition Count is
							// set to 4 and no violation is reported. An overflow of 4 would be
							// reported.
							if (checkingRestriction.Feature == LicensedFeatureType.RealTimeRecognition)
							{
								var ipLicense = _cacheConfigured[nodeName].Find(r => r.Feature == LicensedFeatureType.VideoChannel && String.IsNullOrEmpty(r.Vendor));
								if (ipLicense != null)
								{
									var addedRecogCount = configuredRestriction.Count - globalCfgRestriction.Count;
									canConfigurate = addedRecogCount > ipLicense.Max - ipLicense.Count;
									if (!canConfigurate)
									{
										ipLicense.Count += addedRecogCount;
										var recogCfgLicense = _cacheConfigured[nodeName].Find(r => r.Feature == LicensedFeatureType.RealTimeRecognition && String.IsNullOrEmpty(r.Vendor));
										recogCfgLicense.Count = globalCfgRestriction.Count;
									}
								}
							}

							if (canConfigurate)
							{
								Log.Info("Global restriction violation was detected in configuration. Feature: {0}, count: {1}, configurated already: {2}, max: {3}", checkingRestriction.Feature.ToString(), checkingRestriction.Count, configuredRestriction.Count, globalCfgRestriction.Count);
								// The reported restriction carries only feature and vendor, with
								// the summed total and the global maximum.
								violations.Add(new RestrictionViolation(new Restriction(checkingRestriction.Feature, checkingRestriction.Vendor), configuredRestriction.Count, globalCfgRestriction.Count, null));
							}
						}
					}
					else
					{
						if ((configuredRestriction.Count + checkingRestriction.Count) > globalCfgRestriction.Count)
						{
							Log.Info("Global restriction violation was detected while configuration. Feature: {0}, count: {1}, configurated already: {2}, max: {3}", checkingRestriction.Feature.ToString(), checkingRestriction.Count, configuredRestriction.Count, globalCfgRestriction.Count);
							// The requested restriction itself is reported, so the caller sees the
							// count it asked for next to the configured total and the maximum.
							violations.Add(new RestrictionViolation(checkingRestriction, configuredRestriction.Count, globalCfgRestriction.Count, null));
						}
					}
				}
				return violations;
			}
		}

		/// <summary>
		/// Detaches the host collection handler and every per-host handler; it is called from
		/// Dispose when the checker has started.
		/// </summary>
		private void unsubscribe()
		{
			lock (_lock)
			{
				_domain.Hosts.CollectionChanged -= hostsCollectionChanged;

				foreach (IHost node in _domain.Hosts)
				{
					unsubscribeNode(node);
				}
			}
		}

		/// <summary>
		/// Removes the same handlers that buildNodeCacheAndSubscribe passes to LicenseRestrictions,
		/// so a later rebuild can attach them once again. Nested detector lists are detached along
		/// with each camera's own detector list.
		/// </summary>
		private void unsubscribeNode(IHost node)
		{
			Log.Info("Unsubscribe node {0}", node.Name);
			lock (_lock)
			{
				node.Archives.CollectionChanged -= archivesCollectionChanged;

				foreach (var camera in node.Cameras)
				{
					camera.Detectors.CollectionChanged -= detectorsCollectionChanged;
					foreach (IDetector2 detector in camera.Detectors)
					{
						detector.Detectors.CollectionChanged -= detectorsCollectionChanged;
					}
				}
				node.Cameras.CollectionChanged -= camerasCollectionChanged;

				foreach (IpDevice ipDevice in node.IpDevices)
				{
					ipDevice.ConfigurationChanged -= ipDeviceConfigurationChanged;
				}
				node.IpDevices.CollectionChanged -= ipDevicesCollectionChanged;

				foreach (var vmdaDatabase in node.VmdaDatabases)
				{
					vmdaDatabase.ConfigurationChanged -= vmdaDatabaseConfigurationChanged;
				}
				node.VmdaDatabases.CollectionChanged -= vmdaDatabasesCollectionChanged;

				node.FaceSearcher.ConfigurationChanged -= realtimeRecognizerConfigurationChanged;

				foreach (var extRecognizer in node.ExternalFaceRecognizers)
				{
					extRecognizer.ConfigurationChanged -= realtimeRecognizerExternalConfigurationChanged;
				}
				node.VmdaDatabases.CollectionChanged -= realTimeRecognizerExternalCollectionChanged;
			}
		}

		/// <summary>
		/// Before start, hosts are only added to or removed from the pending list. After start, an
		/// added host is counted in full and Recounted is raised outside the lock, while a removed
		/// host is detached and its cache entry dropped.
		/// </summary>
		private void hostsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			Boolean notify = false;
			Host node;

			lock (_lock)
			{
				node = e.Element as Host;
				if (node != null)
				{
					Log.Info("hostsCollectionChanged: {0}, action - {1}, isStarted - {2}", node.Name, e.Action, isStarted());
				}

				if (!isStarted())
				{
					// A host added before start joins the pending list so that start() waits for
					// its IP devices as well.
					if (e.Action == CollectionChangeAction.Add)
					{
						_ipDevicesNotBuildedNodeNames.Add(node.Name);
						node.IpDevicesBuilded += ipDevicesBuilded;
					}

					// A removed host, or one whose IpDevicesInvestigated is already true, leaves
					// the pending list right away, so an added host of that kind never blocks
					// start.
					if (e.Action == CollectionChangeAction.Remove || node.IpDevicesInvestigated) // не достроен
					{
						_ipDevicesNotBuildedNodeNames.Remove(node.Name);
						node.IpDevicesBuilded -= ipDevicesBuilded;
					}
					return;
				}

				if (e.Action == CollectionChangeAction.Add)
				{
					// Detaching before the recount keeps a host that is somehow already subscribed
					// from getting duplicate handlers.
					unsubscribeNode(node);
					buildNodeCacheAndSubscribe(node);
					notify = true;
				}

				if (e.Action == CollectionChangeAction.Remove)
				{
					unsubscribeNode(node);
					_cacheConfigured.Remove(node.Name);
				}
			}

			if (notify)
			{
				var handler = Recounted;
				if (handler != null) handler(this, new NodeLicenseRestrictionsCountedArgs(node.Name));
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread so the collection owner is not blocked. Refresh is ignored;
		/// Add increments the host's vendorless Archive count by 1 and ArchiveQuota by the archive
		/// size, and any other action decrements both; both limits are checked afterwards.
		/// </summary>
		private void archivesCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					if (e.Action == CollectionChangeAction.Refresh)
					{
						return;
					}

					Host node;
					Archive.IArchive archive;
					if (!castArguments(sender, e.Element, out archive, out node))
					{
						return;
					}

					lock (_lock)
					{
						try
						{
							var violations = new List<RestrictionViolation>();
							Int32 toCount = 0;
							// Quota is counted in whole GiB per volume file, with integer division
							// truncating each file separately: files of 1.5 GiB and 0.9 GiB give 1
							// + 0 = 1.
							archive.VolumeFiles.ToList().ForEach(f =>
							                                     	{
							                                     		toCount += (Int32) (f.Size/1024/1024/1024);
							                                     	});

							// Creating an empty entry avoids a missing-key exception, though a
							// Find on an empty list still returns null.
							if (!_cacheConfigured.ContainsKey(node.Name))
							{
								_cacheConfigured.Add(node.Name, new List<Restriction>());
							}

							if (e.Action == CollectionChangeAction.Add)
							{
								_cacheConfigured[node.Name].Find(r => r.Feature == LicensedFeatureType.Archive && String.IsNullOrEmpty(r.Vendor)).Count += 1;
								_cacheConfigured[node.Name].Find(r => r.Feature == LicensedFeatureType.ArchiveQuota && String.IsNullOrEmpty(r.Vendor)).Count += toCount;
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.Archive), node.Name));
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.ArchiveQuota), node.Name));
							}
							else
							{
								_cacheConfigured[node.Name].Find(r => r.Feature == LicensedFeatureType.Archive && String.IsNullOrEmpty(r.Vendor)).Count -= 1;
								_cacheConfigured[node.Name].Find(r => r.Feature == LicensedFeatureType.ArchiveQuota && String.IsNullOrEmpty(r.Vendor)).Count -= toCount;
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.Archive), node.Name));
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.ArchiveQuota), node.Name));
							}
							notify(violations);
						}
						catch (Exception ex)
						{
							// Any exception in the block, including an unreadable volume list,
							// leads to a full recount of the host instead of an incremental
							// adjustment.
							Log.Warn(ex,
							         "Can't get access to volume files for archive: {0}. Rebuid license restriction cache for node: {1}",
							         archive.Name, node.Name);
							unsubscribeNode(node);
							buildNodeCacheAndSubscribe(node);
						}
					}
				});
		}

		/// <summary>
		/// On a thread-pool thread. Add subscribes to the device's configuration changes, adds each
		/// positive feature count to the host's vendorless entries, checks each one and snapshots
		/// the device. Remove detaches, subtracts only for activated devices and drops the
		/// snapshot. Exceptions are logged.
		/// </summary>
		private void ipDevicesCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					if (e.Action == CollectionChangeAction.Refresh)
					{
						return;
					}

					Host node;
					IIpDevice element;
					if (!castArguments(sender, e.Element, out element, out node))
					{
						return;
					}

					try
					{
						var ipDevice = element as IpDevice;

						Log.Debug("ipDevicesCollectionChanged {0}, action - {1}", ipDevice.Name, e.Action);
						lock (_lock)
						{
							var violations = new List<RestrictionViolation>();
							//recalc COUNT always because feature max size count may be changed
							var features = ipDevice.LicensedFeatures;
							if (features == null)
							{
								Log.Warn("Featurs of ipDevice {0} is null!", ipDevice.Name);
							}

							if (!_cacheConfigured.ContainsKey(node.Name))
							{
								_cacheConfigured.Add(node.Name, new List<Restriction>());
							}

							var isDevice = false;

							if (e.Action == CollectionChangeAction.Add)
							{
								ipDevice.ConfigurationChanged += ipDeviceConfigurationChanged;
								foreach (var feature in features)
								{
									if (feature.Count > 0)
									{
										Log.Debug("Inc. {0} feature count {1}", feature.Feature, feature.Count);
										_cacheConfigured[node.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count += feature.Count;
										violations.AddRange(checkRestriction(new Restriction(feature.Feature), ipDevice.Host.Name));
										if (feature.Feature == LicensedFeatureType.RealTimeRecognition)
										{
											isDevice = true;
										}
									}
								}
								// The snapshot is taken after counting, so later configuration
								// changes are diffed against the values counted here.
								addToSubcache(ipDevice);
							}

							if (e.Action == CollectionChangeAction.Remove)
							{
								ipDevice.ConfigurationChanged -= ipDeviceConfigurationChanged;
								if (ipDevice.IsActivated)
								{
									foreach (var feature in features)
									{
										if (feature.Count > 0)
										{
											Log.Debug("Dec. {0} feature count {1}", feature.Feature, feature.Count);
											_cacheConfigured[node.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count -= (Int32) feature.Count;
											violations.AddRange(checkRestriction(new Restriction(feature.Feature), ipDevice.Host.Name));
											if (feature.Feature == LicensedFeatureType.RealTimeRecognition)
											{
												isDevice = true;
											}
										}
									}
								}
								if (!_helpingSubcache.Remove(ipDevice.Name))
								{
									Log.Warn("IpDevice: {0} was't registered in subcache. Logic error is possible", ipDevice.Name);
								}
							}
							// Violations are raised before the possible recount below, so they
							// reflect the incremental counts.
							notify(violations);

							//if device to device changes occurred, recalc cache, because features of device are not 0
							if (isDevice)
							{
								unsubscribeNode(node);
								buildNodeCacheAndSubscribe(node);
							}
						}
					}
					catch (Exception ex)
					{
						Log.Error(ex, "Some logic error with featurs checking");
					}
				});
		}

		/// <summary>
		/// Any configuration change of a camera or IP device recounts its whole host on a
		/// thread-pool thread instead of adjusting single counts; other sender types are ignored.
		/// </summary>
		private void ipDeviceConfigurationChanged(object sender, EventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					if (sender is ICamera)
					{
						unsubscribeNode((sender as ICamera).Host as Host);
						buildNodeCacheAndSubscribe((sender as ICamera).Host as Host);
					}
					else if (sender is IIpDevice)
					{
						unsubscribeNode((sender as IIpDevice).Host as Host);
						buildNodeCacheAndSubscribe((sender as IIpDevice).Host as Host);
					}
				});
		}

		/// <summary>
		/// Incremental variant: a camera switched On or Off changes the host's vendorless
		/// VideoChannel count by one, while an IP device switched On or Off changes each of its
		/// other positive features by that feature's count; the affected features are then checked.
		/// </summary>
		private void doIpDeviceConfigurationChanged(object sender, EventArgs e)
		{
			lock (_lock)
			{
				var violations = new List<RestrictionViolation>();
				if (sender is ICamera) //camera
				{
					var camera = sender as ICamera;
					var hostName = camera.Host.Name;

					var args = e as StateChangeEventArgs;
					if (args != null)
					{
						if (!_cacheConfigured.ContainsKey(hostName))
						{
							_cacheConfigured.Add(hostName, new List<Restriction>());
						}

						if (args.NewState == CommonNotification.StateControlSwitch.Off) //deactivation
						{
							Log.Debug("Dec. {0} feature count {1}, host - {2}, dev - {3}",
							          LicensedFeatureType.VideoChannel, 1, hostName, camera.Name);
							_cacheConfigured[hostName].Find(r => r.Feature == LicensedFeatureType.VideoChannel && String.IsNullOrEmpty(r.Vendor)).Count -= 1;
						}
						else if (args.NewState == CommonNotification.StateControlSwitch.On) //activation
						{
							Log.Debug("Inc. {0} feature count {1}, host - {2}, dev - {3}",
							          LicensedFeatureType.VideoChannel, 1, hostName, camera.Name);
							_cacheConfigured[hostName].Find(r => r.Feature == LicensedFeatureType.VideoChannel && String.IsNullOrEmpty(r.Vendor)).Count += 1;
						}
					}

					violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VideoChannel), hostName));
				}
				else
				{
					var ip = (IpDevice) sender;
					// A device without a snapshot gets one before its features are read.
					if (!_helpingSubcache.ContainsKey(ip.Name))
					{
						addToSubcache(ip);
					}
					var cachedFeatures = new List<IRestriction>(ip.LicensedFeatures);
					foreach (var feature in cachedFeatures)
					{
						if (LicensedFeatureType.VideoChannel != feature.Feature) //don't need to count 'VideoChannel' as feature of device. This feature was counted special way (see correspondent block of code above)
						{
							var args = e as StateChangeEventArgs;
							if (args != null)
							{
								if (!_cacheConfigured.ContainsKey(ip.Host.Name))
								{
									_cacheConfigured.Add(ip.Host.Name, new List<Restriction>());
								}

								if (args.NewState == CommonNotification.StateControlSwitch.Off && feature.Count > 0) //deactivation
								{
									Log.Debug("Dec. {0} feature count {1}, host - {2}, dev - {3}",
									          feature.Feature, feature.Count, ip.Host.Name, ip.Name);
									_cacheConfigured[ip.Host.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count -= feature.Count;
								}
								else if (args.NewState == CommonNotification.StateControlSwitch.On && feature.Count > 0) //activation
								{
									Log.Debug("Inc. {0} feature count {1}, host - {2}, dev - {3}",
									          feature.Feature, feature.Count, ip.Host.Name, ip.Name);
									_cacheConfigured[ip.Host.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count += feature.Count;
								}
							}

							violations.AddRange(checkRestriction(new Restriction(feature.Feature), ip.Host.Name));
						}
					}
				}
				notify(violations);
			}
		}

		/// <summary>
		/// On a thread-pool thread. On Add, the camera's detector lists are subscribed and its
		/// detectors are counted by a case-insensitive TypeName match against the VideoDetector,
		/// VmdaDatabaseObject and VmdaDatabaseObjectLink names; Remove reverses this. A detector
		/// whose type name contains several of these names counts under each.
		/// </summary>
		private void camerasCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					if (e.Action == CollectionChangeAction.Refresh)
					{
						return;
					}

					var camera = (ICamera) e.Element;
					Log.Debug("camerasCollectionChanged {0}, action - {1}", camera.Name, e.Action);

					lock (_lock)
					{
						var detectors = camera.Detectors;

						Int32 detectorCount = 0;
						List<RestrictionViolation> violations = new List<RestrictionViolation>();

						if (e.Action == CollectionChangeAction.Add)
						{
							camera.Detectors.CollectionChanged += detectorsCollectionChanged;
							foreach (IDetector2 detector in camera.Detectors)
							{
								detector.Detectors.CollectionChanged += detectorsCollectionChanged;
							}

							if (!_cacheConfigured.ContainsKey(camera.Host.Name))
							{
								_cacheConfigured.Add(camera.Host.Name, new List<Restriction>());
							}

							// With three detectors of which two have a type name containing the
							// VideoDetector name, detectorCount is 2 and the host's vendorless
							// count rises by 2; a count of 0 skips both the update and the check.
							detectorCount = detectors.ToList().FindAll(d => d.TypeName.ToLower().Contains(
								License.LicensedFeatureTypeToString(LicensedFeatureType.VideoDetector).ToLower())).Count;
							if (detectorCount != 0)
							{
								_cacheConfigured[camera.Host.Name].Find(r => r.Feature == LicensedFeatureType.VideoDetector && String.IsNullOrEmpty(r.Vendor)).Count += detectorCount;
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VideoDetector), camera.Host.Name));
							}

							detectorCount = detectors.ToList().FindAll(d => d.TypeName.ToLower().Contains(
								License.LicensedFeatureTypeToString(LicensedFeatureType.VmdaDatabaseObject).ToLower())).Count;
							if (detectorCount != 0)
							{
								_cacheConfigured[camera.Host.Name].Find(r => r.Feature == LicensedFeatureType.VmdaDatabaseObject && String.IsNullOrEmpty(r.Vendor)).Count += detectorCount;
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabaseObject), camera.Host.Name));
							}

							detectorCount = detectors.ToList().FindAll(d => d.TypeName.ToLower().Contains(
								License.LicensedFeatureTypeToString(LicensedFeatureType.VmdaDatabaseObjectLink).ToLower())).Count;
							if (detectorCount != 0)
							{
								_cacheConfigured[camera.Host.Name].Find(r => r.Feature == LicensedFeatureType.VmdaDatabaseObjectLink && String.IsNullOrEmpty(r.Vendor)).Count += detectorCount;
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabaseObjectLink), camera.Host.Name));
							}
						}

						// Mirrors the Add branch: the same matching subtracts the same amounts and
						// detaches the same detector lists.
						if (e.Action == CollectionChangeAction.Remove)
						{
							camera.Detectors.CollectionChanged -= detectorsCollectionChanged;
							foreach (IDetector2 detector in camera.Detectors)
							{
								detector.Detectors.CollectionChanged -= detectorsCollectionChanged;
							}

							if (!_cacheConfigured.ContainsKey(camera.Host.Name))
							{
								_cacheConfigured.Add(camera.Host.Name, new List<Restriction>());
							}

							detectorCount = detectors.ToList().FindAll(d => d.TypeName.ToLower().Contains(
								License.LicensedFeatureTypeToString(LicensedFeatureType.VideoDetector).ToLower())).Count;
							if (detectorCount != 0)
							{
								_cacheConfigured[camera.Host.Name].Find(r => r.Feature == LicensedFeatureType.VideoDetector && String.IsNullOrEmpty(r.Vendor)).Count -= detectorCount;
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VideoDetector), camera.Host.Name));
							}

							detectorCount = detectors.ToList().FindAll(d => d.TypeName.ToLower().Contains(
								License.LicensedFeatureTypeToString(LicensedFeatureType.VmdaDatabaseObject).ToLower())).Count;
							if (detectorCount != 0)
							{
								_cacheConfigured[camera.Host.Name].Find(r => r.Feature == LicensedFeatureType.VmdaDatabaseObject && String.IsNullOrEmpty(r.Vendor)).Count -= detectorCount;
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabaseObject), camera.Host.Name));
							}

							detectorCount = detectors.ToList().FindAll(d => d.TypeName.ToLower().Contains(
								License.LicensedFeatureTypeToString(LicensedFeatureType.VmdaDatabaseObjectLink).ToLower())).Count;
							if (detectorCount != 0)
							{
								_cacheConfigured[camera.Host.Name].Find(r => r.Feature == LicensedFeatureType.VmdaDatabaseObjectLink && String.IsNullOrEmpty(r.Vendor)).Count -= detectorCount;
								violations.AddRange(checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabaseObjectLink), camera.Host.Name));
							}
						}
						notify(violations);
					}
				});
		}

		/// <summary>
		/// On a thread-pool thread. Only detectors whose TypeName contains one of
		/// Detector2.LICENING_DETECTOR_TYPES are counted; the feature and the vendor are parsed
		/// from that TypeName. Each Add or Remove changes the vendorless entry by one, and a vendor
		/// entry as well when a vendor is parsed.
		/// </summary>
		private void detectorsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					if (e.Action == CollectionChangeAction.Refresh)
					{
						return;
					}

					var detector = (IDetector2) e.Element;

					var suitableFeature = Detector2.LICENING_DETECTOR_TYPES.FirstOrDefault(d => detector.TypeName.Contains(d));
					if (suitableFeature == null)
					{
						return;
					}
					var feature = License.ParseLicensedFeatureType(detector.TypeName);
					var vendor = License.ParseLicensedFeatureVendor(detector.TypeName);

					lock (_lock)
					{
						if (!_cacheConfigured.ContainsKey(detector.Host.Name))
						{
							_cacheConfigured.Add(detector.Host.Name, new List<Restriction>());
						}

						if (e.Action == CollectionChangeAction.Add)
						{
							//check feature presented in host features - if need +1 if ok
							var id = _cacheConfigured[detector.Host.Name].FindIndex(r => r.Feature == feature && String.IsNullOrEmpty(r.Vendor));
							// A missing vendorless entry is created with Count 1 instead of being
							// incremented, so the first detector of a new feature is counted once.
							if (id < 0)
							{
								_cacheConfigured[detector.Host.Name].Add(new Restriction(feature, 1, vendor));
							}
							else
							{
								_cacheConfigured[detector.Host.Name].Find(r => r.Feature == feature && String.IsNullOrEmpty(r.Vendor)).Count += 1;
							}

							//check feature + vendor presented in host features - if need +1 if ok
							if (!String.IsNullOrEmpty(vendor))
							{
								// The vendor entry is incremented on top of the vendorless one;
								// for a vendor "v" both the vendorless and the "v" entries rise by
								// 1.
								_cacheConfigured[detector.Host.Name].Find(r => r.Feature == feature && r.Vendor == vendor).Count += 1;
							}
						}
						else if (e.Action == CollectionChangeAction.Remove)
						{
							_cacheConfigured[detector.Host.Name].Find(r => r.Feature == feature && String.IsNullOrEmpty(r.Vendor)).Count -= 1;
							if (!String.IsNullOrEmpty(vendor))
							{
								_cacheConfigured[detector.Host.Name].Find(r => r.Feature == feature && r.Vendor == vendor).Count -= 1;
							}
						}

						// Only the vendorless limit of the detector's feature is checked here.
						var violations = checkRestriction(new Restriction(feature), detector.Host.Name);
						notify(violations);
					}
				});
		}

		/// <summary>
		/// On a thread-pool thread. Add and Remove add or subtract every feature count of the
		/// database into the host's vendorless entries and keep its snapshot in step; afterwards
		/// only the VmdaDatabase limit is checked.
		/// </summary>
		private void vmdaDatabasesCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					if (e.Action == CollectionChangeAction.Refresh)
					{
						return;
					}

					var vmdaDatabase = e.Element as VmdaDatabase;
					if (vmdaDatabase == null)
					{
						Log.Error("Can't get VmdaDatabase when collection changed.");
						return;
					}

					lock (_lock)
					{
						if (!_cacheConfigured.ContainsKey(vmdaDatabase.Host.Name))
						{
							_cacheConfigured.Add(vmdaDatabase.Host.Name, new List<Restriction>());
						}

						if (e.Action == CollectionChangeAction.Add)
						{
							vmdaDatabase.ConfigurationChanged += vmdaDatabaseConfigurationChanged;
							var features = vmdaDatabase.LicensedFeatures;
							foreach (var feature in features)
							{
								_cacheConfigured[vmdaDatabase.Host.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count += feature.Count;
							}
							addToSubcache(vmdaDatabase);
						}

						if (e.Action == CollectionChangeAction.Remove)
						{
							vmdaDatabase.ConfigurationChanged -= vmdaDatabaseConfigurationChanged;
							var features = vmdaDatabase.LicensedFeatures;
							foreach (var feature in features)
							{
								_cacheConfigured[vmdaDatabase.Host.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count -= feature.Count;
							}
							if (!_helpingSubcache.Remove(vmdaDatabase.Name))
							{
								Log.Warn("VmdaDatabase: {0} was't registered in subcache. Logic error is possible", vmdaDatabase.Name);
							}
						}

						var violations = checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabase), vmdaDatabase.Host.Name);
						notify(violations);
					}
				});
		}

		/// <summary>
		/// Diffs the database's current features against its snapshot: actual 5 and snapshot 3 add
		/// 2 to both the host entry and the snapshot, so the snapshot again equals the last seen
		/// value. It relies on an entry created by addToSubcache.
		/// </summary>
		private void vmdaDatabaseConfigurationChanged(object sender, EventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					lock (_lock)
					{
						var vmdaDatabase = (VmdaDatabase) sender;
						var features = vmdaDatabase.LicensedFeatures;

						foreach (var feature in features)
						{
							var actual = feature.Count;
							var cached = _helpingSubcache[vmdaDatabase.Name].Find(r => r.Feature == feature.Feature).Count;

							var diff = (actual - cached);
							if (diff != 0)
							{
								if (!_cacheConfigured.ContainsKey(vmdaDatabase.Host.Name))
								{
									_cacheConfigured.Add(vmdaDatabase.Host.Name, new List<Restriction>());
								}
								_cacheConfigured[vmdaDatabase.Host.Name].Find(
									r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count += diff;
								_helpingSubcache[vmdaDatabase.Name].Find(r => r.Feature == feature.Feature).Count += diff;
							}
						}

						var violations = checkRestriction(new Restriction(LicensedFeatureType.VmdaDatabase),
						                                  vmdaDatabase.Host.Name);
						notify(violations);
					}
				});
		}

		/// <summary>
		/// Same snapshot diffing as for VMDA databases, keyed by the recognizer's name, but each
		/// changed feature is checked and reported separately.
		/// </summary>
		private void realtimeRecognizerConfigurationChanged(object sender, EventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					lock (_lock)
					{
						var recognizer = (RealtimeRecognizer) sender;
						var features = recognizer.LicensedFeatures;
						foreach (var feature in features)
						{
							var actual = feature.Count;
							var cached = _helpingSubcache[recognizer.Name].Find(r => r.Feature == feature.Feature).Count;

							var diff = (actual - cached);
							if (diff != 0)
							{
								if (!_cacheConfigured.ContainsKey(recognizer.Host.Name))
								{
									_cacheConfigured.Add(recognizer.Host.Name, new List<Restriction>());
								}
								_cacheConfigured[recognizer.Host.Name].Find(
									r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count += diff;
								_helpingSubcache[recognizer.Name].Find(r => r.Feature == feature.Feature).Count += diff;

								var violations = checkRestriction(new Restriction(feature.Feature), recognizer.Host.Name);
								notify(violations);
							}
						}
					}
				});
		}

		/// <summary>
		/// On a thread-pool thread. Entries for every feature and vendor pair of the recognizer are
		/// created first, so the lookups in the Add and Remove branches find a target. Vendorless
		/// features go to vendorless entries and vendor features to their own entry; only the
		/// vendorless RealTimeRecognitionExternal limit is checked.
		/// </summary>
		private void realTimeRecognizerExternalCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					if (e.Action == CollectionChangeAction.Refresh)
					{
						return;
					}

					var recognizer = e.Element as RealtimeRecognizerExternal;
					if (recognizer == null)
					{
						Log.Error("Can't get RealtimeRecognizerExternal when collection changed.");
						return;
					}

					lock (_lock)
					{
						var features = recognizer.LicensedFeatures;

						if (!_cacheConfigured.ContainsKey(recognizer.Host.Name))
						{
							_cacheConfigured.Add(recognizer.Host.Name, new List<Restriction>());
						}

						foreach (var feature in features)
						{
							if (_cacheConfigured[recognizer.Host.Name].Find(r => r.Feature == feature.Feature && r.Vendor == feature.Vendor) == null)
							{
								_cacheConfigured[recognizer.Host.Name].Add(new Restriction(feature.Feature, feature.Vendor));
							}
						}

						if (e.Action == CollectionChangeAction.Add)
						{
							recognizer.ConfigurationChanged += realtimeRecognizerExternalConfigurationChanged;
							foreach (var feature in features)
							{
								if (String.IsNullOrEmpty(feature.Vendor))
								{
									_cacheConfigured[recognizer.Host.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count += feature.Count;
								}
								else
								{
									_cacheConfigured[recognizer.Host.Name].Find(r => r.Feature == feature.Feature && r.Vendor == feature.Vendor).Count += feature.Count;
								}
							}
						}

						if (e.Action == CollectionChangeAction.Remove)
						{
							recognizer.ConfigurationChanged -= realtimeRecognizerExternalConfigurationChanged;
							foreach (var feature in features)
							{
								if (String.IsNullOrEmpty(feature.Vendor))
								{
									_cacheConfigured[recognizer.Host.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count -= feature.Count;
								}
								else
								{
									_cacheConfigured[recognizer.Host.Name].Find(r => r.Feature == feature.Feature && r.Vendor == feature.Vendor).Count -= feature.Count;
								}
							}
						}

						var violations = checkRestriction(new Restriction(LicensedFeatureType.RealTimeRecognitionExternal), recognizer.Host.Name);
						notify(violations);
					}
				});
		}

		private void realtimeRecognizerExternalConfigurationChanged(object sender, EventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_ =>
				{
					lock (_lock)
					{
						var realTimeRecognizerExternal = (RealtimeRecognizerExternal) sender;
						var features = realTimeRecognizerExternal.LicensedFeatures;

						//clear cached counters (delete doesn't works)
						_cacheConfigured[realTimeRecognizerExternal.Host.Name].ToList().ForEach(cachedFeature =>
							{
								if (!features.Any(actualFeature => cachedFeature.Feature == actualFeature.Feature && cachedFeature.Vendor == actualFeature.Vendor))
								{
									if (String.IsNullOrEmpty(cachedFeature.Vendor))
									{
										_cacheConfigured[realTimeRecognizerExternal.Host.Name].Find(r => r.Feature == cachedFeature.Feature && String.IsNullOrEmpty(r.Vendor)).Count = 0;
									}
									else
									{
										_cacheConfigured[realTimeRecognizerExternal.Host.Name].Find(r => r.Feature == cachedFeature.Feature && r.Vendor == cachedFeature.Vendor).Count = 0;
									}
								}
							});

						// Here the reference value is the host's own cached count, not a
						// per-element snapshot: cached 2 and actual 3 gives a diff of +1, leaving
						// the host entry equal to this recognizer's count.
						foreach (var feature in features)
						{
							var vendor = feature.Vendor;
							var actual = feature.Count;
							var cached = 0;

							if (String.IsNullOrEmpty(vendor))
							{
								cached = _cacheConfigured[realTimeRecognizerExternal.Host.Name].Find(r => r.Feature == feature.Feature &&
								                                                                          String.IsNullOrEmpty(r.Vendor)).Count;
							}
							else
							{
								// A missing vendor entry is created before it is read, so the Find
								// that follows cannot return null.
								if (_cacheConfigured[realTimeRecognizerExternal.Host.Name].Find(r => r.Feature == feature.Feature &&
								                                                                     r.Vendor == feature.Vendor) == null)
								{
									_cacheConfigured[realTimeRecognizerExternal.Host.Name].Add(new Restriction(feature.Feature, feature.Vendor));
								}

								cached = _cacheConfigured[realTimeRecognizerExternal.Host.Name].Find(r => r.Feature == feature.Feature &&
								                                                                          r.Vendor == feature.Vendor).Count;
							}

							var diff = (actual - cached);
							if (diff != 0)
							{
								if (!_cacheConfigured.ContainsKey(realTimeRecognizerExternal.Host.Name))
								{
									_cacheConfigured.Add(realTimeRecognizerExternal.Host.Name, new List<Restriction>());
								}

								if (String.IsNullOrEmpty(vendor))
								{
									_cacheConfigured[realTimeRecognizerExternal.Host.Name].Find(r => r.Feature == feature.Feature && String.IsNullOrEmpty(r.Vendor)).Count += diff;
								}
								else
								{
									_cacheConfigured[realTimeRecognizerExternal.Host.Name].Find(r => r.Feature == feature.Feature && r.Vendor == feature.Vendor).Count += diff;
								}

								// Each feature whose count changed is checked with its own vendor
								// and reported on its own.
								var violations = checkRestriction(new Restriction(feature.Feature, feature.Vendor), realTimeRecognizerExternal.Host.Name);
								notify(violations);
							}
						}
					}
				});
		}

		#endregion

		/// <summary>
		/// Takes the host from the sender's ITypedServiceProvider&lt;T&gt;.ParentHost and the
		/// element as T. Returns false with an error log if either cannot be obtained; the out
		/// values are then null.
		/// </summary>
		private Boolean castArguments<T>(object sender, object element, out T elemtnImpl, out Host host) where T : class, IComponent
		{
			host = null;
			elemtnImpl = null;
			var provaider = sender as ITypedServiceProvider<T>;
			if (provaider != null)
			{
				host = provaider.ParentHost as Host;
			}
			if (host == null)
			{
				Log.Error("Can't get Host from TypedServiceProvider<{0}> collection", typeof (T));
				return false;
			}

			elemtnImpl = element as T;
			if (elemtnImpl == null)
			{
				Log.Error("Can't cast element to <{0}>: SourceType<{1}>", typeof (T),
				          element != null ? element.GetType().FullName : "NULL");
				return false;
			}
			return true;
		}

		/// <summary>
		/// The license service and configuration lock handlers are detached in every case. Under
		/// the lock, a started checker removes all host and element handlers, while one still
		/// waiting removes only the pending IpDevicesBuilded handlers. The caches are left as they
		/// are.
		/// </summary>
		public void Dispose()
		{
			_licenseService.LicenseServiceStatusChanged -= licenseServiceStatusChanged;
			_licenseService.LicenseServerRemoteStatusChanged -= licenseServiceStatusChanged;
			_domain.Root.ConfigLocked -= createConfiguringCache;
			_domain.Root.ConfigUnlocked -= destroyConfiguringCache;
			lock (_lock)
			{
				if (isStarted())
				{
					unsubscribe();
				}
				else
				{
					foreach (IHost node in _domain.Hosts)
					{
						((Host) node).IpDevicesBuilded -= ipDevicesBuilded;
					}
				}
			}
		}

		/// <summary>
		/// Used by the public API to return neutral results before the cache exists; it logs a
		/// warning on every such call.
		/// </summary>
		private Boolean checkIsStarted()
		{
			lock (_lock)
			{
				if (!isStarted())
				{
					Log.Warn("License checker isn't started. Restriction cache wasn't build");
					return false;
				}
				return true;
			}
		}
	}
}
