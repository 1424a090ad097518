/*
 * Offline-analytics form of the archive channel. It looks for OfflineAnaliticsStorageSource offers
 * of this archive and origin. On save it writes an ordinary SourceSettings entry plus an
 * OfflineAnaliticsStorageSource offer. Unlike the backup channel, it searches only the local host
 * for origin and MIME type and always saves the channel as auto-connecting.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using ConfiguratorInterface;
using omg.org.CosTrading;
using MMSConfig = MMSTORAGE_CONFIGURATOR;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal sealed class OfflineAnaliticsChannel : BaseChannel
    {
        #region constructor
        public OfflineAnaliticsChannel(string bindingName,
                                       string channelAccessPoint,
                                       string originAccessPoint, 
                                       string archiveName,
                                       Host host
                                       )
                : base(bindingName, channelAccessPoint, originAccessPoint, archiveName, host)
        {
            // Runs the first Update now that the base constructor has set ArchiveName and
            // OriginAccessPoint, which GetOffers reads.
            Init();
        }
        #endregion

        public override Offer[] GetOffers(Host host)
        {
            // A single query with no fallback offer type, unlike the backup channel.
            return host.TradingHelper.GetApplicationOffersByPredicate(
                                ThOfferType.Make("OfflineAnaliticsStorageSource"),
                                o => o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE) ==
                                     ArchiveName && o.GetOrigin() == OriginAccessPoint);            
        }

        #region private functions

        protected override bool CreateConfigOffer(string sourceName,
                                                  Guid sourceId,
                                                  bool defaultState,
                                                  List<ServiceOffer> proxyOffers,
                                                  out SOffer offerInfo)
        {
            // Only this host's trading helper and the proxy offers are searched; there is no
            // lookup on other hosts of the domain.
            var mediaSourceOffer = Host.TradingHelper.GetOneApplicationOfferByAccessPoint(
                                        ThOfferType.Make("MediaSource"),
                                        ArchiveNamesConverter.Qualify(sourceName));
            var origin = 
                GetMediaSourceOfferProperty<string>(Host, ArchiveNamesConverter.Qualify(sourceName), OffersPropertyNames.PropertyName.ORIGIN, proxyOffers, mediaSourceOffer);
            var mimeType = GetMediaSourceOfferProperty<string>(Host, ArchiveNamesConverter.Qualify(sourceName), OffersPropertyNames.PropertyName.MIME_TYPE, proxyOffers, mediaSourceOffer);
            // A missing origin or MIME type ends the save, so nothing is written to the context.
            if( string.IsNullOrEmpty(origin) || string.IsNullOrEmpty(mimeType) )
            {
                Log.Warn("Can't get origin<{0}> or mimetype<{1}>", origin, mimeType);
                offerInfo = new SOffer();
                return false;
            }


            // Uses the same service names as the backup offer but has no reserve source.
            var offer = new Offers.OfflineAnaliticsStorageSource(
                defaultState, 
                sourceName, 
                MMSConfig.Configuration.MakeStorageSourceId(sourceId),
                origin,
                mimeType, 
                ArchiveServiceName + "/EventSupplier", 
                ArchiveServiceName + "/MultimediaStorage",
                BindingName);

            offerInfo = ConvertToOfferInfo(offer);
            return true;
        }

        public override IEnumerable<SOffer> SaveChannel(MMSConfig.ContextSettings context, bool isAutoConnect, float maxFramerate,
            bool useKeyFramesOnly, uint bufferingTime, ulong depth, List<ConfiguratorInterface.ServiceOffer> proxyOffers)
        {
            // Overrides the caller's flag: isAutoConnect false still stores AutoConnect 1. It also
            // creates the offer with default state true, because base.SaveChannel passes the flag
            // to CreateConfigOffer as defaultState.
            isAutoConnect = true;
            return base.SaveChannel(context, isAutoConnect, maxFramerate, useKeyFramesOnly, bufferingTime, depth, proxyOffers);
        }

        #endregion
    }
}
