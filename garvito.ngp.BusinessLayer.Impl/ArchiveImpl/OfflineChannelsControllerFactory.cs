/*
 * Picks the offline-channels controller for a replication archive binding.
 * OfflineChannelsController is returned only when two checks pass: an IpComponentConnectionInfo
 * offer for the source archive reports offline-analytics support by vendor and driver, and that
 * source archive is itself an embedded MultimediaStorage offer. In every other case
 * DefaultOfflineChannelsController is returned, so callers always get a controller. The storage
 * offers are fetched up front but are only inspected after the device check passes.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    using global::garvito.ngp.BusinessLayer.Archive;
    using global::garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Channels;
    using global::garvito.ngp.Common;
    using global::garvito.ngp.Common.Logging;
    using global::garvito.ngp.Component;
    using global::omg.org.CosTrading;
    using ConfiguratorInterface;
    using System.Linq;

    internal static class OfflineChannelsControllerFactory
    {
        /// <summary>
        /// Regular expression applied to the ACCESS_POINT of MultimediaStorage offers to select
        /// storages nested under a device, for example "DeviceIpint.3/MultimediaStorage.0".
        /// </summary>
        private const string EMBEDDED_STORAGE_ACCESS_POINT_PATTERN = "DeviceIpint.[0-9]+/MultimediaStorage.[0-9]+";

        /// <summary>
        /// Создает один из классов реализующих интерфейс IOfflineChannelsController
        /// Он будет зависеть от того, встроенное хранилище или нет
        /// </summary>
        public static IOfflineChannelsController Create(Host hostImpl, IOfflineAnaliticsSupportedImpl replicationArchiveBinding)
        {
			var esSourceName = replicationArchiveBinding.SourceArchiveName;
            var storageOffers = hostImpl.TradingHelper.GetApplicationOffersByRegEx(ThOfferType.Make("MultimediaStorage"),
                                                                                   OffersPropertyNames.PropertyName.ACCESS_POINT,
                                                                                   EMBEDDED_STORAGE_ACCESS_POINT_PATTERN);
            // Device offers are looked up by the local name of the source archive, not by its full
            // name.
            var deviceSourceOffers = hostImpl.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("IpComponentConnectionInfo"),
                                                                                              CorbaHelpers.GetLocalName(esSourceName));
            // A single supporting device offer is enough to go on to the storage check.
            if (deviceSourceOffers.Any(offer => Utils.IsOfflineAnalyticsSupported(offer.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.VENDOR), offer.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.DRIVER))))
            {
                Log.Debug("Found <{0}> offers", storageOffers.Length);
                // The full access point must equal the source archive name exactly, with
                // case-sensitive comparison.
                if (storageOffers.Any(offer => offer.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ACCESS_POINT) == esSourceName))
                {
                    Log.Debug("Storage <{0}> founded", esSourceName);
                    return new OfflineChannelsController(hostImpl, replicationArchiveBinding);
                }
            }
            
			// Logged on both failure paths: an unsupported device and a storage that was not
			// found.
			Log.Debug("Storage <{0}> NOT founded", esSourceName);
            return new DefaultOfflineChannelsController(hostImpl, replicationArchiveBinding);
        }
    }
}
