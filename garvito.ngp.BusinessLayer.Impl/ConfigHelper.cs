/*
 * Keeps a typed service configuration in step with a configuration repository. The latest loaded
 * copy is cached under _lockThis. Subclasses supply the item name, the mask and the conversion
 * both ways between TConfig and repository packets. Reads load from the repository and hand out
 * clones. Writes commit one packet and retry on repository conflicts. Change notifications for
 * this item trigger a reload off the notification thread and raise ConfigEvent.
 */
using System;
using System.Threading;
using CommonNotification;
using omg.org.CosNaming;
using garvito.ngp.BusinessLayer.NetCore;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.Notification;
using GuiClient;
using ConfiguratorInterface;
using DateTime = System.DateTime;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using ConfigRepository_package = garvito.ru.InfraServer._New.ConfigRepository_package;

namespace garvito.ngp.BusinessLayer.Impl
{
	abstract class ConfigHelper<TConfig> : IDisposable where TConfig : ICloneable, IVersionableConfig, new()
	{
		public delegate void ConfigEventDelegate(TConfig config);

		private Robust<ConfigRepository> _repo;
		private TConfig _config = new TConfig();
		private DateTime _timestamp = DateTime.MinValue;
		private object _lockThis = new object();
		private ConsumerHelper _consumerHelper;


		public ConfigHelper(string sponsorNode, ActiveConsumerFactory consumerFactory, Robust<ConfigRepository> repo)
		{
			_repo = repo;
			_consumerHelper = new ConsumerHelper(consumerFactory, sponsorNode, OnChanged);
		}

		// without change notifications (WebServerConfigurator)
		internal ConfigHelper(IAdminClientHelper adminHelper, Robust<ConfigRepository> repo)
		{
			_repo = repo;
		}

		internal ConfigHelper(IAdminClientHelper adminHelper, Robust<ConfigRepository> repo, ConsumerTester tester)
		{
			_repo = repo;

			tester.ReceiveDelegate = OnChanged;
		}

		public virtual void GetConfig(out TConfig config)
		{
			try
			{
				LoadConfig();
				// A clone is returned, so callers cannot change the cached copy.
				lock (_lockThis)
					config = (TConfig)_config.Clone();
			}
			catch (Exception ex)
			{
				config = default(TConfig);
				Log.Error(ex, "Couldn't obtaint a service configuration");
				throw new ApplicationException(ex.Message, ex);
			}
		}

		/// <summary>
		/// When the caller gives no revision, the current one is loaded before every attempt, so
		/// conflicts retry against fresh state. XRetry always retries. The loop ends only on a
		/// successful commit or a thrown ApplicationException.
		/// </summary>
		public virtual void SetConfig(TConfig config, bool silently = false)
		{
			if (config == null)
				return;

			bool loadRevision = string.IsNullOrEmpty(config.Revision);
			do
			{
				if (loadRevision)
				{
					try
					{
						LoadConfig();
						lock (_lockThis)
							config.Revision = _config.Revision;
					}
					catch { }
				}

				try
				{
					SaveConfig(config);
				}
				catch (ConfigRepository_package.XRetry)
				{
					continue;
				}
				catch (ConfigRepository_package.XCurrentStateChanged ex)
				{
					// A revision supplied by the caller that no longer matches is not retried; the
					// caller has to reload.
					if (!loadRevision)
					{
						if (!silently)
							Log.Error(ex, "Could not commit new configuration");
						throw new ApplicationException(ex.Message, ex);
					}
					continue;
				}
				catch (Exception ex)
				{
					if (!silently)
						Log.Error("Could not commit new configuration");
					throw new ApplicationException(ex.Message, ex);
				}
				break;
			}
			while (true);
		}

		public event ConfigEventDelegate ConfigEvent;

		protected abstract String ConfigName { get; }

		protected NameComponent[] ConfigCosName
		{
			get { return CorbaHelpers.StringToCosName(ConfigName); }
		}

		protected abstract int ConfigMask { get; }


		protected abstract void Convert(TConfig src, ref SConfigPacket dst);

		protected abstract void Convert(SConfigPacket src, out TConfig dst);

		/// <summary>
		/// The subclass Convert fills the packet after name, mask and revision are set. The
		/// revision returned by the commit is written back into the caller's config.
		/// </summary>
		private void SaveConfig(TConfig config)
		{
			_repo.ExecuteMethod(repo =>
					{
						var packet = GuiClient.ConfigPacket.Empty();

						packet.ServiceName = ConfigCosName;
						packet.Mask = ConfigMask;
						packet.Version.Id = config.Revision;

						Convert(config, ref packet);

						SChangeSet changeSet;
						lock (_lockThis)
							changeSet = new SChangeSet(new SConfigPacket[] { }, new[]
											{
												packet
											}, new SConfigPacket[] { });
						config.Revision = repo.Commit(changeSet, "config helper").ChangedPackets[0].Version.Id;
					},
					e =>
					{
						throw e;
					});
		}

		/// <summary>
		/// On XRetry the previous cache stays in place. XNotFound resets the cache to a new default
		/// TConfig. Other errors propagate.
		/// </summary>
		private void LoadConfig()
		{
			_repo.ExecuteMethod(repo =>
									{
										SConfigPacket packet = repo.GetConfigPart(ConfigCosName, ConfigMask);
										TConfig config;
										Convert(packet, out config);
										lock (_lockThis)
										{
											_config = config;
											_config.Revision = packet.Version.Id;
										}
									},
									e =>
									{
										if (e is ConfigRepository_package.XRetry)
											return;
										if (e is ConfigRepository_package.XNotFound)
										{
											lock (_lockThis)
												_config = new TConfig();
											return;
										}
										throw e;
									});
		}

		private void OnChanged(object sender, _Event[] events)
		{
			foreach (_Event item in events)
			{
				object body = item.Body;
				if (body is SItemStatus)
				{
					var status = (SItemStatus)body;
					if (ConfigName != status.ItemName)
						continue;

					DateTime eventInfo;
					try
					{
						eventInfo = status.Timestamp.ParsePosixTime();
					}
					catch (Exception ex)
					{
						Log.Error(ex, "Could not parse event's timestamp");
						continue;
					}

					lock (_lockThis)
					{
						// Events older than the last accepted timestamp are dropped; an equal
						// timestamp still passes.
						if (eventInfo < _timestamp)
							continue;

						_timestamp = eventInfo;
					}

					// The reload runs on the thread pool so the repository call does not block
					// event delivery.
					ThreadPool.QueueUserWorkItem(OnChanged);
				}
			}
		}

		/// <summary>
		/// The handler is copied once, and a failed load skips the event silently.
		/// </summary>
		private void OnChanged(object state)
		{
			ConfigEventDelegate eventHandler = ConfigEvent;

			if (eventHandler != null)
			{
				TConfig config;
				try
				{
					GetConfig(out config);
				}
				catch (ApplicationException)
				{
					return;
				}

				eventHandler(config);
			}
		}

		/// <summary>
		/// Only the constructor that takes a consumer factory creates a consumer helper to dispose.
		/// </summary>
		public  void Dispose()
		{
			if (_consumerHelper != null)
				_consumerHelper.Dispose();
		}
	}
}
