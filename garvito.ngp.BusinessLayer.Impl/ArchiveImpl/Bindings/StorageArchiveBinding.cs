/*
 * Binds an archive to channels that it records directly, one StorageChannel per access point.
 * Channels are loaded from StorageSource offers that belong to this storage, match the binding
 * name and are not replications. Binding parameters come from the first source entry of the
 * binding's context settings.
 */
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Config;
using garvito.ngp.Component;
using MMSTORAGE_CONFIGURATOR;
using System.Linq;
using garvito.ngp.Common.OffersPropertyNames;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings
{
	internal class StorageArchiveBinding : ArchiveBinding, IStorageArchiveBinding
	{
		public StorageArchiveBinding(string bindingName, IArchiveImpl archiveImpl) : base(bindingName, archiveImpl)
		{ }

		public override void AddChannel(string channelAccessPoint)
		{
			AddChannelToCollection(channelAccessPoint, new StorageChannelFactory(Name, channelAccessPoint, ArchiveImpl.Name, HostImpl));
			// Marks the binding as changed.
			IsModified = true;
		}

		protected override void ProcessLoadChannels()
		{
			// Offers match when the binding name ends with their binding name property; offers
			// with a replication source belong to replication bindings and are excluded.
			var offers =
				HostImpl.TradingHelper.GetApplicationOffersByPredicate(
					ThOfferType.Make("StorageSource"),
					new FilterPredicate(
						o => o.GetPropertyValueAs<string>(PropertyName.STORAGE) == ArchiveImpl.Name &&
							 Name.EndsWith(o.GetPropertyValueAs<string>(PropertyName.BINDING_NAME)) &&
							 !o.ContainsProperty(PropertyName.REPLICATION_SOURCE)));
			var accessPoints = offers.Select(o => o.GetPropertyValueAs<string>(PropertyName.MEDIA_SOURCE)).ToList();
			UpdateChannelsInCollection(accessPoints,
									   accessPoint => new StorageChannelFactory(Name, accessPoint, ArchiveImpl.Name, HostImpl));
		}

		protected override void getBindingParams(out BindingParams bindingParams)
		{
			var convertor = new RelativeNamesConverter(ArchiveImpl.Name);
			var uid = ContextSettings.GetHash(Name);
			var name = GetContextName(convertor, Name, uid);
			bindingParams = new BindingParams();
			var ctxSettings = ArchiveImpl.GetContextSettings(name);
			if (ctxSettings != null)
			{
				// Reads the context's Sources list, not the Backups list that replication bindings
				// use.
				var srcSettings = ctxSettings.Sources.Data.FirstOrDefault();
				if (srcSettings != null)
				{
					// A negative Fps means key frames only with MaxFramerate 0; e.g. Fps -1 gives
					// 0 and true.
					bindingParams.MaxFramerate = srcSettings.Fps < 0 ? 0 : srcSettings.Fps;
					bindingParams.UseKeyFramesOnly = srcSettings.Fps < 0;
					bindingParams.BufferingTime = srcSettings.PreRecording;
					bindingParams.PermanentWrite = srcSettings.AutoConnect > 0;
					bindingParams.Depth = srcSettings.Depth;
				}
			}
		}
	}
}
