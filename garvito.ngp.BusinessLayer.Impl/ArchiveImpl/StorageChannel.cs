/*
 * Archive binding channel for a direct storage source, where a media source is recorded into an
 * archive without replication. GetOffers finds the published StorageSource offers for this channel
 * and archive. GetId derives a stable identifier by hashing an access point. CreateConfigOffer
 * builds a new StorageSource configuration offer from the origin and MIME type of the qualified
 * media source. Construction ends by calling Init.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    using global::garvito.ru.InfraServer._New;
    using global::garvito.ngp.BusinessLayer.Archive;
    using global::garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
    using global::garvito.ngp.Common;
    using global::garvito.ngp.Component;
    using global::omg.org.CosTrading;
    using ConfiguratorInterface;
    using MMSTORAGE_CONFIGURATOR;
    using System;
    using garvito.ngp.Common.Logging;
    using System.Collections.Generic;
    using StorageSource = Offers.StorageSource;

    internal sealed class StorageChannel : BaseChannel
    {
        public StorageChannel(string bindingName, string channelAccessPoint, string originAccessPoint, string archiveName, Host host)
            : base(bindingName, channelAccessPoint, originAccessPoint, archiveName, host)
        {
            Init();
        }
        
        public override Offer[] GetOffers(Host host)
        {
            // The filter requires the media source to equal the channel access point and the
            // storage to equal the archive name, and it excludes any offer carrying
            // REPLICATION_SOURCE, so replicated copies are never returned.
            return host.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make(ArchiveBindingSourceType.StorageSource.ToString()),
				                                                      o => o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.MEDIA_SOURCE) == ChannelAccessPoint
				                                                      && o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE) == ArchiveName
				                                                      && !o.ContainsProperty(OffersPropertyNames.PropertyName.REPLICATION_SOURCE));
        }
        
        protected override Guid GetId()
        {
            var accessPoint = ChannelAccessPoint;
            // For access points that look like camera streams, the origin access point is hashed
            // instead. Channels with the same origin therefore get the same id.
            if (ArchiveBinding.IsSimilarToCameraStream(accessPoint))
            {
                accessPoint = OriginAccessPoint;
            }

            return SourceSettings.GetHash(accessPoint);
        }
        
        /// <summary>
        /// Returns false with an empty SOffer when either the origin or the MIME type cannot be
        /// found; callers must check the result before using offerInfo.
        /// </summary>
        protected override bool CreateConfigOffer(string sourceName, Guid sourceId, bool defaultState, List<ServiceOffer> proxyOffers, out SOffer offerInfo)
        {
            // Lookups use the qualified source name, while the offer itself is built with the
            // unqualified sourceName.
            var mediaSourceOffer = Host.TradingHelper.GetOneApplicationOfferByAccessPoint(ThOfferType.Make("MediaSource"), ArchiveNamesConverter.Qualify(sourceName));
			string origin = GetMediaSourceOfferProperty<string>(Host, ArchiveNamesConverter.Qualify(sourceName), OffersPropertyNames.PropertyName.ORIGIN, proxyOffers, mediaSourceOffer);
			string mimeType = GetMediaSourceOfferProperty<string>(Host, ArchiveNamesConverter.Qualify(sourceName), OffersPropertyNames.PropertyName.MIME_TYPE, proxyOffers, mediaSourceOffer);

			if (string.IsNullOrEmpty(origin) || string.IsNullOrEmpty(mimeType))
			{
				Log.Warn("Can't get origin<{0}> or mimetype<{1}>", origin, mimeType);
				offerInfo = new SOffer();
				return false;
			}

	        // The event supplier and storage endpoints are derived from the archive service name
	        // by suffix, for example "<service>/EventSupplier" and "<service>/MultimediaStorage".
	        var offer = new StorageSource(
		        defaultState,
		        sourceName,
                Configuration.MakeStorageSourceId(sourceId),
		        origin,
		        mimeType,
		        ArchiveServiceName + "/EventSupplier",
                ArchiveServiceName + "/MultimediaStorage",
		        string.Empty,
				BindingName);
			
			offerInfo = ConvertToOfferInfo(offer);

            return true;
        }
    }
}
