/*
 * Binds an archive to channels copied from a source archive, either by sampling (when the source
 * is a device's embedded storage or write mode is Permanent) or by storage-level replication. The
 * choice drives how channels are loaded from trading offers, how binding parameters are read and
 * how SaveTo writes configuration. For the replication path it writes a replication entry and
 * StorageSource offers into the storage configuration. It also starts and cancels backup tasks,
 * keeping their ids in _tasks. Offline analytics is delegated to a controller created in the
 * constructor, whose events and state this class exposes.
 */
using ConfiguratorInterface;
using MMSTORAGE_CONFIGURATOR;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Config;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer._New;
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common.OffersPropertyNames;
using Guid = garvito.ru.Notification.Guid;
using SOffer = garvito.ru.InfraServer._New.SOffer;
using StorageSource_package = garvito.ru.MMSS.StorageSource_package;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings
{
	internal class ReplicationArchiveBinding : ArchiveBinding, IOfflineAnaliticsSupportedImpl, IReplicationArchiveBinding
	{
		private const string DATE_TIME_FORMAT = "yyyyMMdd'T'HHmmss.ffff";
		private readonly IOfflineChannelsController _offlineChannelsController;

		public event EventHandler<ReplicationStateEventArgs> AnalyticsStateChanged
		{
			// Subscriptions go straight to the controller, so handlers are attached there and not
			// stored here.
			add { _offlineChannelsController.AnalyticsStateChanged += value; }
			remove { _offlineChannelsController.AnalyticsStateChanged -= value; }
		}

		public string SourceArchiveName { get; private set; }

		public IEnumerable<IVmdaSource> OfflineAnaliticsVmdaSources => _offlineChannelsController.VmdaSources;

		public ReplicationState OfflineAnalyticsState => _offlineChannelsController.OfflineAnalitycsState;

		/// <summary>
		/// True when the source archive's object type is "DeviceIpint", i.e. the source is storage
		/// embedded in a device.
		/// </summary>
		private bool IsEmbeddedStorage => ObjectName.Parse(SourceArchiveName).ObjectType == "DeviceIpint";

		/// <summary>
		/// Selects the sampling path in SaveTo, ProcessLoadChannels and getBindingParams; otherwise
		/// the replication path is used.
		/// </summary>
		private bool IsSamplingReplication => IsEmbeddedStorage || WriteMode == ArchiveWriteMode.Permanent;

		public ReplicationArchiveBinding(string bindingName, IArchiveImpl archiveImpl, string sourceArchiveName, ArchiveWriteMode writeMode)
			: this(bindingName, archiveImpl, sourceArchiveName)
		{
			// WriteMode is assigned only after the chained constructor has already created the
			// offline channels controller.
			WriteMode = writeMode;
		}

		public ReplicationArchiveBinding(string bindingName, IArchiveImpl archiveImpl, string sourceArchiveName)
			: base(bindingName, archiveImpl)
		{
			SourceArchiveName = GuardBl.ArgumentNotNull(sourceArchiveName, "sourceArchiveName");
			// The controller is given this binding, so it exists for the whole lifetime of the
			// binding and is disposed in Dispose.
			_offlineChannelsController = OfflineChannelsControllerFactory.Create(HostImpl, this);
		}

		/// <summary>
		/// Maps each task id returned by MakeBackup to the channel that started it, so
		/// StopBackupSources can cancel each task on its own source.
		/// </summary>
		private Dictionary<Guid, BackupChannel> _tasks = new Dictionary<Guid, BackupChannel>();

		public System.Guid GenerateBackupStorageSourceId(string mediaOrigin, string replicationSource)
		{
			return BackupChannel.GenerateStorageSourceId(mediaOrigin, replicationSource, ArchiveImpl.Host as Host);
		}

		public void StopBackupSources()
		{
			foreach (var task in _tasks)
			{
				Log.Debug("Try to stop replications for <{0}>", task.Value.ChannelAccessPoint);
				// Each task is cancelled by its id on the backup source of the channel that
				// started it.
				task.Value.BackupSrc.ExecuteMethod(source => source.CancelBackup(task.Key));

			}
			// Cleared after the loop, so tasks are not cancelled again on a later call.
			_tasks.Clear();
		}

		public void StartReplication(DateTime beginTime, DateTime endTime)
		{
			// Backups are started only in Permanent write mode; any other mode logs a warning and
			// does nothing.
			if (WriteMode != ArchiveWriteMode.Permanent)
			{
				Log.Warn("Try MakeBackup for permanent replication");
				return;
			}

			// Interval bounds are milliseconds since 1900-01-01; e.g. a beginTime of 1900-01-01
			// 00:00:01 gives 10,000,000 ticks / 10,000 = 1000.
			var minTicksValue = new DateTime(1900, 1, 1).Ticks;
			var intervals = new StorageSource_package.Interval[1];
			intervals[0] = new StorageSource_package.Interval((beginTime.Ticks - minTicksValue) / TimeSpan.TicksPerMillisecond,
															  (endTime.Ticks - minTicksValue) / TimeSpan.TicksPerMillisecond);
			foreach (var backup in Channels.OfType<BackupChannel>())
			{
				backup.BackupSrc.ExecuteMethod(backupSource =>
				{
					// Add throws if MakeBackup returns a task id that is already in _tasks.
					_tasks.Add(backupSource.MakeBackup(intervals).TaskId, backup);
					return true;
				},
				result => Log.Info("Replication for channel<{0}> from<{1}> to<{2}> successful started", backup.ChannelAccessPoint, SourceArchiveName, ArchiveImpl.Name),
				exception => Log.Error(exception, "MakeBackup thrown exception for channel<{0}> from<{1}> to<{2}>", backup.ChannelAccessPoint,
					SourceArchiveName, ArchiveImpl.Name));
			}
		}

		public bool IsReplicationInProgress
		{
			get
			{
				// Any stops at the first channel whose source reports a backup in progress.
				return Channels.OfType<BackupChannel>().Any(channel =>
				{
					var isInProgress = false;
					channel.BackupSrc.ExecuteMethod(backupSource =>
					{
						isInProgress = backupSource.IsBackupInProgress();
					},
					exception =>
					{
						// A failed query is logged and counted as not in progress, so one
						// unreachable source does not block the check.
						Log.Error(exception, "Can't get replication progress status for '{0}'", channel.ChannelAccessPoint);
					});
					return isInProgress;
				});
			}
		}

		public void AddOfflineAnaliticsChannel(string vmdaAccessPoint, string orign)
		{
			AddChannelToCollection(vmdaAccessPoint, new OfflineAnaliticsChannelFactory(Name, vmdaAccessPoint, ArchiveImpl.Name, HostImpl));
			_offlineChannelsController.AddChannel(vmdaAccessPoint, orign);
			// Marks the binding as changed, as AddChannel does.
			IsModified = true;
		}

		public override IEnumerable<SOffer> SaveTo(MMSTORAGE_CONFIGURATOR.Configuration configuration, RelativeNamesConverter nameConverter, List<ConfiguratorInterface.ServiceOffer> proxyOffers)
		{
			// The sampling path saves like any binding; the replication path instead writes a
			// replication entry into the storage configuration.
			if (IsSamplingReplication)
			{
				return base.SaveTo(configuration, nameConverter, proxyOffers);
			}
			return saveToReplicationPart(configuration, proxyOffers);
		}

		public override void AddChannel(string channelAccessPoint)
		{
			// Channels added without a reserve storage back up from the source archive of this
			// binding.
			AddChannel(channelAccessPoint, SourceArchiveName);
		}

		internal void AddChannel(string channelAccessPoint, string reserveStorage)
		{
			AddChannelToCollection(channelAccessPoint, new BackupChannelFactory(Name, reserveStorage, channelAccessPoint, ArchiveImpl.Name, HostImpl));
			IsModified = true;
		}

		private bool enableOfflineAnalytics()
		{
			// Looks up connection info offers for the source archive's local name to learn its
			// vendor and driver.
			var offers = HostImpl.TradingHelper.GetApplicationOffersByAccessPoint(
				ThOfferType.Make("IpComponentConnectionInfo"), CorbaHelpers.GetLocalName(SourceArchiveName));
			// Offline analytics is considered only for embedded storage, and only if some offer
			// names a vendor/driver pair that supports it.
			if (IsEmbeddedStorage)
			{
				return offers.Any(offer => Utils.IsOfflineAnalyticsSupported(offer.GetPropertyValueAs<string>(PropertyName.VENDOR),
																 offer.GetPropertyValueAs<string>(PropertyName.DRIVER)));
			}
			return false;
		}

		public override void AddAction()
		{
			if (enableOfflineAnalytics())
			{
				var analyticsManager = new OfflineAnalyticsManager(HostImpl.TradingHelper);
				analyticsManager.TryToCreate(this, ArchiveImpl, HostImpl);
			}
			base.AddAction();
		}

		public override void RemoveAction()
		{
			if (enableOfflineAnalytics())
			{
				var analyticsManager = new OfflineAnalyticsManager(HostImpl.TradingHelper);
				// Analytics is stopped with isPlanned false before the analytics manager removes
				// its objects, then the base removal runs.
				StopReplicationAndOfflineAnalytics(false);
				analyticsManager.TryToRemove(this, ArchiveImpl, HostImpl);
			}
			base.RemoveAction();
		}

		public IReplicationProgressTracker CreateReplicationTracker() => _offlineChannelsController.GetReplicationProgressTracker();

		public IReplicationProgressTracker CreateOfflineAnalyticsProgressTracker() => _offlineChannelsController.GetOfflineAnalyticsProgressTracker();

		public void StartReplicationAndOfflineAnalytics()
		{
			// Without bounds the window runs from DateTime.MinValue to 30 days after now, in UTC.
			_offlineChannelsController.StartAnalitycs(DateTime.MinValue, DateTime.Now.AddDays(30).ToUniversalTime());
		}

		public void StartReplicationAndOfflineAnalytics(DateTime beginTime, DateTime endTime)
		{
			_offlineChannelsController.StartAnalitycs(beginTime, endTime);
		}

		public void StopReplicationAndOfflineAnalytics(bool isPlanned)
		{
			_offlineChannelsController.StopAnalitycs(isPlanned);
		}

		void IOfflineAnaliticsSupportedImpl.NotifyOfflineAnalyticsState(EOfflineAnalyticsState state)
		{
			OfflineAnalyticsStateChange.Call(this, new OfflineAnalyticsStateChangeEventArgs(state));
		}

		public event EventHandler<OfflineAnalyticsStateChangeEventArgs> OfflineAnalyticsStateChange;
		/// <summary>
		/// Equality is ordinal and ignores case on the binding name, the archive name and the
		/// source archive name, matching GetHashCode.
		/// </summary>
		public override bool Equals(object obj)
		{
			var backup = obj as IReplicationArchiveBinding;
			if (backup == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			return string.Equals(Name, backup.Name, StringComparison.OrdinalIgnoreCase) &&
				   string.Equals(Archive.Name, backup.Archive.Name, StringComparison.OrdinalIgnoreCase) &&
				   string.Equals(SourceArchiveName, backup.SourceArchiveName, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			// XOR of the same three case-insensitive hashes, so equal bindings always hash alike.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(Name) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(SourceArchiveName) ^
				   StringComparer.OrdinalIgnoreCase.GetHashCode(Archive.Name);
		}

		public override void Dispose()
		{
			_offlineChannelsController.Dispose();
			base.Dispose();
		}

		protected override void ProcessLoadChannels()
		{
			// Replication path: channels come from StorageSource offers of this storage and
			// binding that carry a replication source property.
			if (!IsSamplingReplication)
			{
				var offers =
					HostImpl.TradingHelper.GetApplicationOffersByPredicate(
						ThOfferType.Make("StorageSource"),
						new FilterPredicate(
							o => o.GetPropertyValueAs<string>(PropertyName.STORAGE) == ArchiveImpl.Name &&
								 o.GetPropertyValueAs<string>(PropertyName.BINDING_NAME) == Name &&
								 o.ContainsProperty(PropertyName.REPLICATION_SOURCE)));
				var accessPoints = offers.Select(o => o.GetPropertyValueAs<string>(PropertyName.MEDIA_SOURCE)).ToList();
				UpdateChannelsInCollection(accessPoints,
										   accessPoint => new BackupChannelFactory(Name, SourceArchiveName, accessPoint, ArchiveImpl.Name, HostImpl));
			}
			else
			{
				// Sampling path: channels come from BackupSource offers of this storage and
				// binding.
				var offers =
					HostImpl.TradingHelper.GetApplicationOffersByPredicate(
						ThOfferType.Make("BackupSource"),
						new FilterPredicate(o => o.GetPropertyValueAs<string>(PropertyName.STORAGE) == ArchiveImpl.Name &&
							o.GetPropertyValueAs<string>(PropertyName.BINDING_NAME) == Name));
				var accessPoints = offers.Select(o => o.GetPropertyValueAs<string>(PropertyName.MEDIA_SOURCE)).ToList();
				UpdateChannelsInCollection(accessPoints,
										   accessPoint => new BackupChannelFactory(Name, accessPoint, ArchiveImpl.Name, HostImpl));
			}

			// Offline analytics channels are rebuilt after the main channels, from
			// OfflineAnaliticsStorageSource offers of this storage and binding.
			var ociOffers =
				HostImpl.TradingHelper.GetApplicationOffersByPredicate(
					ThOfferType.Make("OfflineAnaliticsStorageSource"),
					o => o.GetPropertyValueAs<string>(PropertyName.STORAGE) == ArchiveImpl.Name &&
						 o.GetPropertyValueAs<string>(PropertyName.BINDING_NAME) == Name);
			if (ociOffers == null)
			{
				return;
			}
			foreach (var ociOffer in ociOffers)
			{
				var vmdaAccessPoint = ociOffer.GetPropertyValueAs<string>(PropertyName.MEDIA_SOURCE);
				var vmdaOffers =
					HostImpl.TradingHelper.GetApplicationOffersByPredicate(
						ThOfferType.Make("ApplicationDataSource"),
						o => o.GetAccessPoint() == vmdaAccessPoint);
				// The origin is read from the first ApplicationDataSource offer whose access point
				// is the analytics access point.
				AddOfflineAnaliticsChannel(vmdaAccessPoint, vmdaOffers.FirstOrDefault().GetPropertyValueAs<string>(PropertyName.ORIGIN));
			}
		}

		protected override void getBindingParams(out BindingParams bindingParams)
		{
			var convertor = new RelativeNamesConverter(ArchiveImpl.Name);
			var uid = ContextSettings.GetHash(Name);
			var name = GetContextName(convertor, Name, uid);
			// PermanentWrite starts as true; the replication path returns with these defaults, as
			// only sampling reads context settings.
			bindingParams = new BindingParams { PermanentWrite = true };
			if (!IsSamplingReplication)
				return;
			var ctxSettings = ArchiveImpl.GetContextSettings(name);
			if (ctxSettings != null)
			{
				var srcSettings = ctxSettings.Backups.Data.FirstOrDefault();
				if (srcSettings != null)
				{
					// A negative Fps means key frames only with no frame rate cap; e.g. Fps -1
					// gives MaxFramerate 0 and UseKeyFramesOnly true, while Fps 25 gives 25 and
					// false.
					bindingParams.MaxFramerate = srcSettings.Fps < 0 ? 0 : srcSettings.Fps;
					bindingParams.UseKeyFramesOnly = srcSettings.Fps < 0;
					bindingParams.BufferingTime = srcSettings.PreRecording;
					// Settings are taken from the first backup entry of the context; AutoConnect
					// above zero turns on permanent write.
					bindingParams.PermanentWrite = srcSettings.AutoConnect > 0;
					bindingParams.Depth = srcSettings.Depth;
				}
			}
		}

		private IEnumerable<SOffer> saveToReplicationPart(MMSTORAGE_CONFIGURATOR.Configuration configuration,
			List<ConfiguratorInterface.ServiceOffer> proxyOffers)
		{
			var result = new List<SOffer>();
			var sources = new Dictionary<string, IList<SourceSettings>>();
			var host = Archive.Host;
			var srcArchiveObjectName = ObjectName.Parse(SourceArchiveName);
			var srcNamesConvertor = new RelativeNamesConverter(srcArchiveObjectName);
			// With a domain the source host is the domain host named by the source archive's
			// parent; without one it is this archive's own host.
			var srcHost = (host.Domain != null ? host.Domain.Hosts.FirstOrDefault(h => h.Name == srcArchiveObjectName.ObjectParent) : host) as Host;
			if (srcHost == null)
			{
				Log.Warn("Source host <{0}> not found", srcArchiveObjectName.ObjectParent);
				return result;
			}

			var isReplicationNew = false;
			// Reuses the replication entry for the source archive if the configuration has one,
			// otherwise builds a new one to append later.
			var replicationSettings =
				configuration.Storage.Replications.Data.FirstOrDefault(
					rs => rs.Storage == SourceArchiveName);
			if (replicationSettings == null)
			{
				isReplicationNew = true;
				replicationSettings = new ReplicationSettings
				{
					Storage = SourceArchiveName
				};
			}
			IList<SourceSettings> srcSettingses;
			if (!sources.TryGetValue(SourceArchiveName, out srcSettingses))
			{
				var archive = srcHost.Archives.Lookup(SourceArchiveName) as Archive;
				if (archive != null)
				{
					// Only source settings for this binding's access points are requested from the
					// source archive.
					srcSettingses = archive.GetSourceSettingsesFor(AccessPoints);
				}
				else
				{
					Log.Warn("Can't get source archive for <{0}>", SourceArchiveName);
					srcSettingses = new List<SourceSettings>();
				}
				sources[SourceArchiveName] = srcSettingses;
			}
			if (srcSettingses == null || !srcSettingses.Any())
				return result;
			// Module id of this archive's service, used as the offer's object name and as prefix
			// of its EventSupplier and MultimediaStorage references.
			var thisModuleId = ObjectName.Parse(CorbaHelpers.GetServiceName(ObjectName.Parse(Archive.Name).ToCosName())).ToString();
			var repSources = new List<ReplicationSource>();
			foreach (var sourceSettings in srcSettingses)
			{
				// Settings whose qualified name is not one of this binding's access points are
				// skipped.
				if (!AccessPoints.Contains(srcNamesConvertor.Qualify(sourceSettings.Name)))
					continue;
				var srcName = srcNamesConvertor.Unqualify(sourceSettings.Name);
				SOffer sourceOffer;
				// A source is listed for replication only if its offer could be built, so the
				// settings and the returned offers stay in step.
				if (createReplicationOffer(replicationSettings.Storage, sourceSettings.Name, sourceSettings.ID, thisModuleId, srcNamesConvertor,
					srcHost, host.Name, proxyOffers, Name, out sourceOffer))
				{
					// Each replicated source takes the binding's Depth.
					repSources.Add(new ReplicationSource { Name = srcName, ID = sourceSettings.ID, Depth = Depth });
					result.Add(sourceOffer);
				}
			}
			if (repSources.Any())
			{
				// Union merges new sources with those already present, so saving twice does not
				// list a source twice.
				replicationSettings.Sources = new BoostVector<ReplicationSource>(replicationSettings.Sources.Data.Union(repSources).ToArray());
				if (isReplicationNew)
				{
					// A new replication entry is appended to a copy of the array, which then
					// replaces the original.
					var newReplications = new List<ReplicationSettings>(configuration.Storage.Replications.Data) { replicationSettings };
					configuration.Storage.Replications.Data = newReplications.ToArray();
				}
			}
			else
			{
				result.Clear();
			}
			return result;
		}

		private bool createReplicationOffer(string sourceStorage, string sourceName, System.Guid sourceId, string uid,
			RelativeNamesConverter srcNamesConverter, Host srcHost, string dstHostName,
			List<ConfiguratorInterface.ServiceOffer> proxyOffers, string bindingName, out SOffer offerInfo)
		{
			var qualifedSourceName = srcNamesConverter.Qualify(sourceName);
			string origin;
			var mediaSourceOffer = srcHost.TradingHelper.GetOneApplicationOfferByAccessPoint(ThOfferType.Make("MediaSource"), qualifedSourceName);
			// Origin and MIME type are read for the qualified source name on the source host, with
			// the media source offer and proxy offers passed in.
			origin = BaseChannel.GetMediaSourceOfferProperty<string>(srcHost, qualifedSourceName, PropertyName.ORIGIN, proxyOffers, mediaSourceOffer);
			var mimeType = BaseChannel.GetMediaSourceOfferProperty<string>(srcHost, qualifedSourceName, PropertyName.MIME_TYPE, proxyOffers, mediaSourceOffer);

			// Without both values no offer is built; an empty SOffer is returned with false so the
			// caller skips the source.
			if (string.IsNullOrEmpty(origin) || string.IsNullOrEmpty(mimeType))
			{
				Log.Warn("Can't get origin<{0}> or mimetype<{1}> from <{2}>, proxy offers count <{3}>, sourceName <{4}>", origin,
					mimeType, srcHost.Name, proxyOffers.Count, sourceName);
				offerInfo = new SOffer();
				return false;
			}
			// The storage source id is derived from the source's Guid, and the offer names the
			// source storage and this binding.
			var storageSource = new Offers.StorageSource(true, qualifedSourceName, MMSTORAGE_CONFIGURATOR.Configuration.MakeStorageSourceId(sourceId),
				origin, mimeType, uid + "/EventSupplier", uid + "/MultimediaStorage", sourceStorage, bindingName);
			offerInfo = ConfiguratorInterface.OfferBase.ConvertToOffer(storageSource, ObjectName.Parse(uid));
			return true;

		}
	}
}
