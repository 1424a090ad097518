/*
 * Wraps a remote license service for this node. It asks the service, through a
 * Robust<LicenseService> wrapper, for status, restrictions, hardware info, the key bitstream and
 * mode flags, and keeps most answers in fields guarded by one lock. Infrastructure events drop
 * those caches so that a later read fetches again, and the same events are re-raised as this
 * class's own events. The lead node name is not asked of the service: it is kept as JSON in a
 * shared key-value record, and a record-change subscription clears its cache. The constructor adds
 * both subscriptions and Dispose removes them.
 */
using System;
using System.IO;

using System.Collections.Generic;
using System.Text;
using System.Linq;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.SharedKeyValue;

using CommonNotification;
using garvito.ru.Notification;

using Newtonsoft.Json;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.LicenseService_package;

using garvito.ngp.Common.Config;
using File = System.IO.File;

namespace garvito.ngp.BusinessLayer.Impl
{
    using LicenseFailed = garvito.ru.InfraServer.LicenseService_package.LicenseFailed;
    /// <summary>
    /// Remote calls made to fill a cache run while _lock is held, so a slow service also blocks
    /// other readers of this instance.
    /// </summary>
    internal class LicenseServiceClient : ILicenseServiceClient, IDisposable
    {
        /// <summary>
        /// Guards every cached field below.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Key of the shared-storage record whose JSON value holds the lead node name setting.
        /// </summary>
        private const string LICENSE_SERVICE_0_SHARED_DATABASE_KEY = "LicenseService.0";
        private const string LEAD_LICENSE_SERVICE_NODE_NAME_SETTING_NAME = "leadLicenseServiceNodeName";

        private Host _node;
        private Robust<LicenseService> _licenseService = null;
        /// <summary>
        /// Unknown also means "not loaded": the getter asks the service only while the field holds
        /// Unknown, and local status events overwrite it.
        /// </summary>
        private LicenseServiceStatus _licenseServiceStatus = LicenseServiceStatus.Unknown;
	    /// <summary>
	    /// Null means the name must be read again from shared storage; licenseServiceRecordChanged
	    /// resets it to null.
	    /// </summary>
	    private Common.Lazy<string> _leadLicenseServiceNodeName;

        /// <summary>
        /// Null or empty makes LicenseRestrictions reload; remote status events set it to null.
        /// </summary>
        private List<IRestriction> _restrictionsLicense;
        /// <summary>
        /// Empty means not loaded; local status events clear it.
        /// </summary>
        private List<HardwarePiece> _hid = new List<HardwarePiece>();
        /// <summary>
        /// Null until fetched; cleared on every local status change.
        /// </summary>
        private byte[] _licenseKey = null;

        /// <summary>
        /// Null means not yet read from the service.
        /// </summary>
        private bool? _isSupervisorMode = null;
        private bool? _isGlobalMode = null;

        #region Events
        public event EventHandler<LicenseServiceStatusArgs> LicenseServiceStatusChanged;
        public event EventHandler<LicenseServerRemoteStatusArgs> LicenseServerRemoteStatusChanged;
        public event EventHandler<LicenseServerRemoteLeasesDeclinedArgs> LicenseServerRemoteLeasesDeclinedEvent;
        public event EventHandler LicenseExpiredSoon;
	    public event EventHandler LeadLicenseServiceNodeNameChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// Subscribes to infrastructure events and to the services settings section of shared
        /// storage; Dispose detaches both handlers.
        /// </summary>
        public LicenseServiceClient(Robust<LicenseService> licenseService, Host node)
        {
            _licenseService = licenseService;
            _node = node;

            _node.InfraServerEvents.Consumer.Receive += onLicenseServiceEvent;
			_node.Domain.GetSharedStorage(SharedKVStorageImpl.NGP_SERVICES_SETTINGS_SHARED_DATABASE_SECTION_NAME).RecordChanged += licenseServiceRecordChanged;
        }

	    private void licenseServiceRecordChanged(object sender, RecordChangedEventArgs e)
	    {
			// Only the license service record matters, and both Changed and Commit count; other
			// change kinds are ignored.
			if ((e.Change == EChange.Changed || e.Change == EChange.Commit) && e.Key == LICENSE_SERVICE_0_SHARED_DATABASE_KEY)
			{
				lock (_lock)
				{
					// Dropping the cached name makes the next read of LeadLicenseServiceNodeName
					// go back to storage. This is the only way a value written by the setter
					// reaches the cache.
					_leadLicenseServiceNodeName = null;
				}

				// The handler is copied to a local so an unsubscribe between the null check and
				// the call can't leave a null delegate; it is raised outside the lock.
				var handler = LeadLicenseServiceNodeNameChanged;
				if (handler != null) handler(this, new EventArgs());
				Log.Debug("Lead license service node name chahged");
			}
	    }
        #endregion

        #region Public methods

        public bool DistributeLicenseKey(string distributingKey)
        { return distributeLicenseKey(distributingKey); }

        /// <summary>
        /// Encodes the key as ASCII and counts success only when the service returns LS_DKS_OK. Any
        /// other return code, or a non-license error sent to the failure callback, leaves false.
        /// </summary>
        private bool distributeLicenseKey(string distributingKey)
        {
            var succeeded = false;

            var key = Encoding.ASCII.GetBytes(distributingKey);
            _licenseService.ExecuteMethod((licenseService) =>
            {
                succeeded = licenseService.DistributeLicenseKey(new DistributeArgs(key)) == EDT_Retcode.LS_DKS_OK;
            }, (e) =>
            {
                proceedLicenseServiceOperationException(e);
            });
            return succeeded;
        } 

        public bool DropLicenseKey()
        {
            try
            {
                // The demo key file is resolved against the application base directory, not the
                // working directory. Any exception reaching here, such as a missing file, is
                // logged and turns into false.
                var demoLicensePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GlobalConsts.DEMO_LICENSE_PATH);
                return distributeLicenseKey(File.ReadAllText(demoLicensePath));
            }
            catch (Exception e)
            {
                garvito.ngp.Common.Logging.Log.Error(e, "Can't find demo-license.key");
            }
            return false;
        }

        #region LicenseServiceStatus
        public LicenseServiceStatus LicenseServiceStatus
        {
            get
            {

                lock (_lock)
                {
                    // Asks the service only while the cached value is Unknown. If the service
                    // reports a status with no mapping, convert yields Unknown again, so the next
                    // read asks once more.
                    if (_licenseServiceStatus == LicenseServiceStatus.Unknown)
                        _licenseService.ExecuteMethod((licenseService) =>
                        {
                            _licenseServiceStatus = convert(licenseService.GetStatus());
                        }, (e) =>
                        {
                            proceedLicenseServiceOperationException(e);
                        });
                }

                return _licenseServiceStatus;
            }
        }
        #endregion

        #region LicenseExpiring
        public bool IsLicenseExpiring
        {
            get
            {
                var res = false;
                // Not cached: each read calls the service. A non-license failure leaves false, and
                // a LicenseFailed one is rethrown as LicenseFailedException.
                _licenseService.ExecuteMethod((service) => { res = service.IsLicenseExpiring(); }, (e) => { proceedLicenseServiceOperationException(e); });

                return res;
            }
        }
        #endregion

        #region Is Possible To Launch
        /// <summary>
        /// Probes whether quantity units of serviceName can be started. REMOTE_AIR_POOL_EMPTY is
        /// the only failure turned into false. Other LicenseFailed reasons are rethrown as
        /// LicenseFailedException, and non-license errors are only logged, which leaves true.
        /// </summary>
        public bool IsPossibleToLaunch(string serviceName, ushort quantity)
        {
            var result = true;

            _licenseService.ExecuteMethod((service) => { service.Probe(serviceName, quantity); }, (e) =>
            {
                if (e is LicenseFailed && ((LicenseFailed)e).reason == LF_Reason.REMOTE_AIR_POOL_EMPTY)
                    result = false;
                else
                    proceedLicenseServiceOperationException(e);
            });

            return result;
        }
        #endregion

        #region Lead License Service Node Name
        public string LeadLicenseServiceNodeName
        {
            get
            {
                // Stays empty when the record is missing, its value is empty, or the JSON lacks
                // the setting key.
                var value = string.Empty;

                lock (_lock)
                {
                    if (_leadLicenseServiceNodeName == null || _leadLicenseServiceNodeName.Value == null)
                    {
						// The record value is UTF-8 JSON of a string-to-object dictionary. The
						// setting goes through Convert.ToString, so a non-string JSON value is
						// returned in its string form.
						var records = _node.Domain.GetSharedStorage(SharedKVStorageImpl.NGP_SERVICES_SETTINGS_SHARED_DATABASE_SECTION_NAME).Get(new[] { LICENSE_SERVICE_0_SHARED_DATABASE_KEY });
						if (records.Count() > 0)
						{
							var record = records.First();
							if (record.Value.Length != 0)
							{
								var settings = JsonConvert.DeserializeObject<Dictionary<string, object>>(Encoding.UTF8.GetString(record.Value));
								if (settings.ContainsKey(LEAD_LICENSE_SERVICE_NODE_NAME_SETTING_NAME))
								{
									// Only the parsed dictionary is captured. When the key is
									// absent nothing is stored, so each read then queries storage
									// again.
									_leadLicenseServiceNodeName = new Common.Lazy<string>(() => Convert.ToString(settings[LEAD_LICENSE_SERVICE_NODE_NAME_SETTING_NAME]));
								}
							}
						}
                    }
                    
					if (_leadLicenseServiceNodeName != null)
						value = _leadLicenseServiceNodeName.Value;
					Log.Debug(string.Format("Get lead license service node name: {0}", value));
                }
                
                return value;
            }
            set
            {
                lock (_lock)
                {
					// Writing the value already cached returns at once and sends nothing to
					// storage. The cache is not updated by the setter itself.
					if (_leadLicenseServiceNodeName != null && _leadLicenseServiceNodeName.Value != null)
					{
						if (value == _leadLicenseServiceNodeName.Value)
							return;					
					}
                }

                // The record is replaced by a dictionary holding only this setting, so any other
                // keys stored in the record before are not carried over.
                var settings = new Dictionary<string, object>();
                settings.Add(LEAD_LICENSE_SERVICE_NODE_NAME_SETTING_NAME, value);
                
				var storage = _node.Domain.GetSharedStorage(SharedKVStorageImpl.NGP_SERVICES_SETTINGS_SHARED_DATABASE_SECTION_NAME);
				var revision = String.Empty;

				// The record's current revision goes with the commit when the record already
				// exists; for a new record an empty revision is sent.
				if (storage.GetNames(true).Contains(LICENSE_SERVICE_0_SHARED_DATABASE_KEY))
				{
					revision = storage.GetRevisions(new[] { LICENSE_SERVICE_0_SHARED_DATABASE_KEY }).FirstOrDefault().Revision;
				}
	

				storage.Commit(new[] { new Record(LICENSE_SERVICE_0_SHARED_DATABASE_KEY, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(settings)), revision) }, Enumerable.Empty<RecordInfo>());
                
				Log.Debug(string.Format("Set lead license service node name: {0}", value));
            }
        }
        #endregion

        #region License Restrictions
        /// <summary>
        /// Rebuilt whenever the list is null or empty, so an empty or failed load is retried on the
        /// next read. Callers receive the cached list instance itself.
        /// </summary>
        internal List<IRestriction> LicenseRestrictions
        {
            get
            {
                lock (_lock)
                {
                    if (_restrictionsLicense == null || _restrictionsLicense.Count == 0)
                    {
                        // The new empty list is stored before the remote call, so a failure leaves
                        // an empty list rather than null.
                        _restrictionsLicense = new List<IRestriction>();
                        _licenseService.ExecuteMethod((licenseService) =>
                        {
                            var restrictions = licenseService.GetLicenseRestrictions();
                            var fulldata = $"Full restrictions on remote site: ";

                            foreach (var r in restrictions)
                            {
                                // The try sits inside the loop, so one unparsable feature is
                                // logged and skipped while the rest are still added.
                                try
                                {
                                    // A vendorable feature string carries a vendor after
                                    // License.VENDORABLE_RESTRICTION_SPLITTER. The part before it
                                    // is parsed as the feature, and the part after it becomes the
                                    // restriction's vendor.
                                    if (License.IsVendorableFeature(r.FeatureType))
                                    {
                                        var _data = r.FeatureType.Split(License.VENDORABLE_RESTRICTION_SPLITTER);
                                        // если режим вендозависимый, то не разрешаем вендорам в зоне видимости работать независимо друг от друга, даже если это любые
                                        if (_data[1] == License.DEVICE_IPINT_ANY)
                                        {
                                            continue;
                                        }

                                        _restrictionsLicense.Add(new Restriction(License.ParseLicensedFeatureType(_data[0]), r.Count, _data[1]));
                                    }
                                    else
                                    {
                                        _restrictionsLicense.Add(new Restriction(License.ParseLicensedFeatureType(r.FeatureType), r.Count));
                                    }

                                    // Only restrictions that were added reach the debug summary;
                                    // entries skipped by continue do not.
                                    fulldata = $"{fulldata} {r.FeatureType}:{r.Count}";
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex, "Can't parse feature type: {0}", r.FeatureType);
                                }
                            }

                            Log.Debug(fulldata);
                        }, (exception) => { Log.Error(exception, "Can't load license restrictions"); });
                    }
                }
                return _restrictionsLicense;
            }
        }
        #endregion

        /// <summary>
        /// Returns the cached hardware list when it is non-empty; otherwise it fetches host info,
        /// removes duplicates and caches the result. An empty result is not cached: a single
        /// HardwarePiece of type "error" is returned instead, and the next call fetches again.
        /// </summary>
        internal List<HardwarePiece> Hid()
        {
            List<HardwarePiece> _hid_item = new List<HardwarePiece>();
            lock (_lock)
            {
                if (_hid.Count != 0)
                    return _hid;
            }

            _hid_item = new List<HardwarePiece>();
            lock (_lock)
            {
	            _licenseService.ExecuteMethod((licenseService) =>
	                    {
	                        // hwinfo is a string parsed by BoostConfig.Deserialize into
	                        // THardwareInfo; each key/value pair of its Data becomes one piece.
	                        using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(licenseService.GetHostInfo().hwinfo)))
			                foreach (var hardware in BoostConfig.Deserialize<THardwareInfo>(stream).HardwareInfo
			                        .Data)
			                {
			                    var hw = new HardwarePiece(hardware.Key, hardware.Value);
			
			                    // A piece with the same Type and Info as one already in the list
			                    // is only logged, not added again.
			                    if (!_hid_item.Exists((i) => i.Type == hw.Type && i.Info == hw.Info))
			                    {
			                        _hid_item.Add(new HardwarePiece(hardware.Key, hardware.Value));
			                    }
			                    else
			                    {
			                        Log.Warn("server returns the same hids for node");
			                    }
			                }
			                ((License)_node.Domain.License).FillWeightsHardware(ref _hid_item);
                        }, (e) =>
	                    {
	                         Log.Error(e, "Can't get node hids");
	                    });
            }

            if (_hid_item.Count == 0)
            {
                // A new list is built on each failure, so nothing a caller does to it can touch
                // the cache.
                return new List<HardwarePiece>(new[] { new HardwarePiece("error", string.Empty) });
            }
            else
            {
                lock (_lock)
                {
                    _hid = _hid_item;
                }

                return _hid_item;
            }
        }

        #endregion

        /// <summary>
        /// Removes the two handlers added in the constructor; while they stay attached, the storage
        /// and the event consumer keep this instance reachable.
        /// </summary>
        public void Dispose()
		{
			_node.Domain.GetSharedStorage(SharedKVStorageImpl.NGP_SERVICES_SETTINGS_SHARED_DATABASE_SECTION_NAME).RecordChanged -= licenseServiceRecordChanged;
            _node.InfraServerEvents.Consumer.Receive -= onLicenseServiceEvent;
        }

        #region Private methods
        /// <summary>
        /// Turns a service failure into this layer's result. LicenseFailed is rethrown as
        /// LicenseFailedException with the mapped reason and the original message. Any other
        /// exception is logged as a warning and as an error, then swallowed, which leaves the
        /// caller's default result.
        /// </summary>
        private void proceedLicenseServiceOperationException(Exception e)
        {
            if (!(e is LicenseFailed)) Log.Warn("Unknown exeption while license service operation proceeding! Type: {0}, Message: {1}", e.GetType(), e.Message);

            if (e is LicenseFailed)
            {
                throw new LicenseFailedException(convert(((LicenseFailed)e).reason), e.Message);
            }
            else
            {
                Log.Error(new LicenseFailedException(LicenseFailedReason.UnknownError), string.Empty);
            }

        }

        /// <summary>
        /// Both pool-empty reasons map to LicensesSpent; any reason not listed maps to
        /// UnknownError.
        /// </summary>
        private static LicenseFailedReason convert(LF_Reason reason)
        {
            switch (reason)
            {
                case LF_Reason.LICENSE_EXPIRE_SOON:
                    return LicenseFailedReason.LicenseExpireSoon;
                case LF_Reason.NODE_IS_NOT_LEADER:
                    return LicenseFailedReason.NodeIsNotLeader;
                case LF_Reason.NOT_ENOUGH_FEATURE:
                    return LicenseFailedReason.FeatureIsNotAvailable;
                case LF_Reason.STARTING_UP:
                    return LicenseFailedReason.StartingUp;
                case LF_Reason.UNLICENSED:
                    return LicenseFailedReason.Unlicensed;
                case LF_Reason.REMOTE_AIR_POOL_EMPTY:
                case LF_Reason.DISTRIBUTED_AIR_POOL_EMPTY: return LicenseFailedReason.LicensesSpent;
                default:
                    return LicenseFailedReason.UnknownError;
            }
        }

        /// <summary>
        /// LS_ST_LICENSE_EXPIRING has no case and would map to Unknown, but onLicenseServiceEvent
        /// handles that status before calling convert.
        /// </summary>
        private static LicenseServiceStatus convert(LS_Status status)
        {
            switch (status)
            {
                case LS_Status.LS_ST_LEADER:
                    return LicenseServiceStatus.Leader;
                case LS_Status.LS_ST_FOLLOWER:
                    return LicenseServiceStatus.Follower;
                case LS_Status.LS_ST_INDEPENDENT:
                    return LicenseServiceStatus.Independent;
                case LS_Status.LS_ST_HOSTLOCK:
                    return LicenseServiceStatus.HostLock;
                case LS_Status.LS_ST_LICENSE_EXPIRED:
                    return LicenseServiceStatus.LicenseExpired;
                case LS_Status.LS_ST_SUPERVISOR:
                    return LicenseServiceStatus.Supervisor;
                case LS_Status.LS_ST_SHUTDOWN:
                    return LicenseServiceStatus.Shutdown;
                case LS_Status.LS_ST_NO_LICENSE_PRESENT:
                    return LicenseServiceStatus.NoLicensePresent;
                case LS_Status.LS_ST_LEADER_NO_KEY_LOADED:
                    return LicenseServiceStatus.LeaderNop;
                default:
                    return LicenseServiceStatus.Unknown;
            }
        }
        #endregion

        #region Events proceding
        /// <summary>
        /// Events are handled in array order; bodies of any other type are ignored.
        /// </summary>
        private void onLicenseServiceEvent(object sender, _Event[] events)
        {
            foreach (var e in events)
            {
                var body = e.Body;
                if (body is LS_EventStatusChanging)
                {
                    var status = ((LS_EventStatusChanging)body);

                    // An expiring notice only raises LicenseExpiredSoon; the cached status and the
                    // caches stay as they were.
                    if (status.new_status == LS_Status.LS_ST_LICENSE_EXPIRING)
                    {
                        var handler = LicenseExpiredSoon;
                        Log.Info("LicenseExpiredSoon has been catched");
                        if (handler != null) handler(this, new EventArgs());
                    }
                    else if (status.old_status != status.new_status)
                    {
                        Log.Info("LS_EventStatusChanging event has been catched. Old status: {0}. New status: {1}", status.old_status.ToString(), status.new_status.ToString());
                        // Example: a cached Leader and an event to Follower raise
                        // LicenseServiceStatusChanged(Leader, Follower). The old value passed on
                        // is the cached one, which can be Unknown or differ from the event's
                        // old_status.
                        var newStatus = convert(status.new_status);
                        LicenseServiceStatus oldStatus;

                        lock (_lock)
                        {
                            oldStatus = _licenseServiceStatus;
                            _licenseServiceStatus = newStatus;
                            // A new local status resets the cached key and hardware list, so the
                            // next read of each fetches again.
                            _licenseKey = null;
                            _hid.Clear();
                        }

                        var handler = LicenseServiceStatusChanged;
                        if (handler != null) handler(this, new LicenseServiceStatusArgs(oldStatus, newStatus));
                    }
                }
                else if (body is LS_EventRemoteStatusChanging)
                {
                    var status = ((LS_EventRemoteStatusChanging)body);

                    Log.Debug("LS_EventRemoteStatusChanging has been catched. Old status: {0}. New status: {1}", status.old_status.ToString(), status.new_status.ToString());

                    var newStatus = convert(status.new_status);
                    // Both remote statuses pass through convert, so unmapped values arrive as
                    // Unknown; the cached local status is left untouched.
                    var oldStatus = convert(status.old_status);

                    lock (_lock)
                    {
                        _restrictionsLicense = null; //trigger of license restrictions reload on demand
                    }

                    var handler = LicenseServerRemoteStatusChanged;
                    if (handler != null) handler(this, new LicenseServerRemoteStatusArgs(oldStatus, newStatus, status.node));
                }
                else if (body is LS_DeclineLeasesEvent)
                {
                    var resetReason = ((LS_DeclineLeasesEvent)body);
                    Log.Warn("LS_DeclineLeasesEvent has been catched");

                    var handler = LicenseServerRemoteLeasesDeclinedEvent;
                    // The declined lease ids are handed to subscribers as a new array built by
                    // ToArray.
                    if (handler != null) handler(this, new LicenseServerRemoteLeasesDeclinedArgs(resetReason.node, resetReason.ids.ToArray()));
                }
            }
        }
        #endregion

        #region Internal properties
        /// <summary>
        /// Fetched once and kept until a local status change clears it, with the remote call made
        /// under the lock. A non-license failure leaves null, which is returned and retried on the
        /// next read.
        /// </summary>
        internal byte[] LicenseKey
        {
            get
            {
                lock (_lock)
                {
                    if (_licenseKey == null)
                    {
                        _licenseService.ExecuteMethod((licenseService) =>
                        {
                            _licenseKey = licenseService.GetKeyBitstream();
                        }, (e) =>
                        {
                            proceedLicenseServiceOperationException(e);
                        });
                    }

                    return _licenseKey;
                }
            }
        }

        public bool IsSupervisorMode
        {
            get
            {
                lock (_lock)
                {
                    // Cached after the first read; no event handled here resets it.
                    if (_isSupervisorMode == null)
                    {
                        _licenseService.ExecuteMethod((licenseService) =>
                        {
                            _isSupervisorMode = licenseService.IsSupervisorMode();
                        });
                    }
                }

                return _isSupervisorMode.Value;
            }
        }

        public bool IsGlobalMode
        {
            get
            {
                lock (_lock)
                {
                    // A failed read is logged and reported as false. The field stays null, so the
                    // next read asks again.
                    if (_isGlobalMode == null)
                    {
                        _licenseService.ExecuteMethod((licenseService) =>
                        {
                            _isGlobalMode = licenseService.IsGlobalMode();
                        }, (e) =>
                        {
                            Log.Error(e, "Can't read license service global mode is turned on or turned off");
                        });
                    }
                }

                return _isGlobalMode == null ? false : _isGlobalMode.Value;
            }
        }

        /// <summary>
        /// The path's last segment matches LICENSE_SERVICE_0_SHARED_DATABASE_KEY.
        /// </summary>
        public string LicenseServiceSettingsName
        { get { return "roles/NgpServicesSettings/LicenseService.0";} }

        #endregion
    }
}
