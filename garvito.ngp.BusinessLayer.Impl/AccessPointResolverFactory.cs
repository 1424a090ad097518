/*
 * Works out which access point a camera's live video should use. Create picks the local resolver
 * only when Utils.NgpDisableHardwareDecoding is set and hostName matches this machine's name;
 * otherwise the remote resolver returns its input unchanged. The local resolver searches trading
 * offers in two steps. First it finds an uncompressed VideoSource offer for the given media
 * source. Then it takes that offer's access_point, and uses it only if some DetectorEventSupplier
 * offer names it as its media_source.
 */
using System;
using System.Linq;
using garvito.ngp.BusinessLayer.Exceptions;
using garvito.ngp.BusinessLayer.GPIO;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.Common;

using omg.org.CosTrading;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl
{
    #region Resolver Factory

    internal static class AccessPointResolverFactory
    {
        public static IAccessPointResolver Create(string hostName, TradingHelper tradingHelper)
        {
            // The comparison is ordinal, so a host name that differs from the machine name only in
            // letter case still gets the remote resolver.
            if (Utils.NgpDisableHardwareDecoding && hostName.Equals(System.Environment.MachineName, StringComparison.Ordinal))
            {
                return new LocalAccessPointResolver(tradingHelper);
            }
            return new RemoteAccessPointResolver();
        }

        #region Resolvers

        private class RemoteAccessPointResolver : IAccessPointResolver
        {
            public string GetLiveAccessPoint(string accessPoint)
            {
                // For remote camera we don't need to convert access point
                return accessPoint;
            }
        }
        
        private class LocalAccessPointResolver : IAccessPointResolver
        {
            private readonly TradingHelper _tradingHelper;

            public LocalAccessPointResolver(TradingHelper tradingHelper)
            {
                _tradingHelper = tradingHelper;
            }

            public string GetLiveAccessPoint(string accessPoint)
            {
                var offers = _tradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("VideoSource"), offer =>
                    {
                        var compressed = Trading.GetPropertyValueAs<bool>(offer, "compressed", false);
                        var mediaSource = Trading.GetPropertyValue(offer, "media_source", false) as string;
                        
                        // An offer matches only if it is uncompressed and its media_source equals
                        // the requested access point exactly, letter case included.
                        return !compressed && mediaSource.Equals(accessPoint, StringComparison.Ordinal);
                    }
                );

                if (!offers.Any())
                {
                    Log.Warn("GetLiveAccessPoint for {0} has failed to find offers", accessPoint);
                    // Callers get null here rather than the input, unlike the two fallbacks below
                    // that return the original access point.
                    return null;
                }

                // When several offers match, only the first one returned is used.
                var offer = offers.FirstOrDefault();
                var accessPointDecoder = Trading.GetPropertyValue(offer, "access_point", false) as string;
                if (String.IsNullOrEmpty(accessPointDecoder))
                {
                    Log.Error("Can't find decoder offer for {0}. Using same access point", accessPoint);
                    return accessPoint;
                }

                // For example, if access point A has an uncompressed offer whose access_point is
                // B, B is returned only when some detector offer has media_source B; otherwise A
                // is kept.
                var decoderOffer = _tradingHelper.GetApplicationOffersByFieldValue(ThOfferType.Make("DetectorEventSupplier"), "media_source", accessPointDecoder);
                if (!decoderOffer.Any())
                {
                    // no detectors use the decoder output, so the original access point is kept
                    return accessPoint;
                }

                return accessPointDecoder;
            }
        }

        #endregion
    }
    #endregion
}
