/*
 * Supplies values that a channel factory needs from trading offers for one channel access point.
 * The base class checks its arguments and throws from GetPropertyValue unless a subclass overrides
 * it. The storage-source getter derives the origin access point from the channel's MediaSource
 * offer.
 */
using System;
using System.Linq;
using ConfiguratorInterface;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal abstract class SourceOfferPropertyValueGetter
    {
        #region Properties

        protected string ChannelAccessPoint { get; private set; }
        protected Host Host { get; private set; }

        protected SourceOfferPropertyValueGetter(string channelAccessPoint, Host host)
        {
            ChannelAccessPoint = channelAccessPoint.ArgumentNotNull("channelAccessPoint");
            Host = host.ArgumentNotNull("host");
        }
        #endregion

        public abstract string GetOriginAccessPoint();
        public virtual string GetPropertyValue(string propertyName)
        {
            // Factories that read properties such as the reserve source rely on the concrete
            // getter overriding this.
            throw new NotImplementedException(string.Format("Method not implemented for type <{0}>", GetType().Name));
        }
    }

    internal class StorageSourceOfferPropertyValueGetter : SourceOfferPropertyValueGetter
    {
        private readonly string _archiveName;

        public StorageSourceOfferPropertyValueGetter(string archiveName,  string channelAccessPoint, Host host) : base(channelAccessPoint, host)
        {
            _archiveName = archiveName.ArgumentNotNull("archiveName");
        }

        public override string GetOriginAccessPoint()
        {
            var converter = new RelativeNamesConverter(_archiveName);
            // Qualifies the channel access point against the archive and reads ORIGIN from the
            // first MediaSource offer; with no offer it logs an error and returns an empty string.
            var offers = Host.TradingHelper.GetApplicationOffersByAccessPoint(
                                ThOfferType.Make("MediaSource"),
                                converter.Qualify(ChannelAccessPoint));
            if( offers.Length == 0 )
            {
                Log.Error("Can't get media source for channelAccessPoint<{0}>",ChannelAccessPoint);
                return string.Empty;
            }

            return offers.First().GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ORIGIN);
        }
    }
}
