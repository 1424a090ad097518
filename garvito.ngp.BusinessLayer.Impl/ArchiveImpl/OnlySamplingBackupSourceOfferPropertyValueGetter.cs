/*
 * Resolves a property of the BackupSource offer that ties a channel (its media source) to a
 * storage. GetPropertyValue first asks GetOffer for a published offer, searching the local host
 * and then each host of the domain. Only when that fails does it read the local pending change set
 * of the storage's federal application and scan its BackupSource offer descriptions, qualifying
 * relative names before comparing. An empty string means nothing matched. The subclass overrides
 * both methods to search StorageSource offers without a replication source instead.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
	using global::garvito.ngp.Common;
	using global::garvito.ngp.Common.Logging;
	using global::garvito.ngp.Component;
	using global::omg.org.CosTrading;
	using global::garvito.ru.InfraServer._New;
	using ConfigurationItems = global::garvito.ru.InfraServer.SConfigPart;
	using ConfiguratorInterface;
	using System;
	using System.Linq;

    /// инкапсулирует логику определения свойства указанного оффера, не имеющего политики блокировки
    /// для получения соответствующих свойств сервера-источника или оффера
    internal class OnlySamplingBackupSourceOfferPropertyValueGetter : SourceOfferPropertyValueGetter
    {
        /// <summary>
        /// Full storage name, never null; it is compared with each offer's STORAGE property and
        /// also locates the change set to search.
        /// </summary>
        protected string StorageName { get; private set;}

        public OnlySamplingBackupSourceOfferPropertyValueGetter(string storageName, string channelAccessPoint, Host host)
            : base(channelAccessPoint, host)
        {
            StorageName = storageName.ArgumentNotNull("storageName");
        }

        public override string GetOriginAccessPoint()
        {
            return GetPropertyValue(OffersPropertyNames.PropertyName.ORIGIN);
        }

        public override string GetPropertyValue(string propertyName)
        {
            Offer offer = default(Offer);
            // A published offer takes priority over pending configuration, and its value is
            // returned without qualification or empty-string handling.
            if (GetOffer(ref offer))
            {
                return offer.GetPropertyValueAs<string>(propertyName);
            }

            SConfigPacket sconfigPacket;
            var storageObjectName = ObjectName.Parse(StorageName);
            // Relative names in the change set are resolved against the storage's object name.
            var relativeConv = new RelativeNamesConverter(storageObjectName);
            var federalAppName = storageObjectName.FederalApplicationName;
            var appObjectName = ObjectName.Parse(federalAppName);
            var nameComponents = appObjectName.ToCosName();

            // The change set is used only if it exists for this host and the application's name
            // components, and its mask has the Offers bit set. Without that bit, the method
            // returns empty.
            if (Host.AdminHelper.Transaction.TryGetLocalChangeSet(Host.Name, nameComponents, out sconfigPacket) &&
                ((sconfigPacket.Mask & (int)ConfigurationItems.Offers) == (int)ConfigurationItems.Offers))
            {
                // Interface names are matched by substring, so any interface name containing
                // "BackupSource" is scanned.
                foreach (var offerInfo in sconfigPacket.Offers.Where(so => so.InterfaceName.Contains("BackupSource")))
                {
                    var offerMs = offerInfo.Properties.Where(prop => prop.name == OffersPropertyNames.PropertyName.MEDIA_SOURCE).Select(prop => prop.value.Value as string).FirstOrDefault();
                    var offerStorage = offerInfo.Properties.Where(prop => prop.name == OffersPropertyNames.PropertyName.STORAGE).Select(prop => prop.value.Value as string).FirstOrDefault();
                    // Offer descriptions missing either the media source or the storage cannot be
                    // matched and are skipped.
                    if (offerMs == null || offerStorage == null)
                        continue;

                    offerMs = relativeConv.Qualify(offerMs);
                    offerStorage = relativeConv.Qualify(offerStorage);
                    // Here the comparison is case-insensitive on qualified names, whereas GetOffer
                    // compares published values with exact equality.
                    if (String.Equals(offerMs, ChannelAccessPoint, StringComparison.OrdinalIgnoreCase) &&
                        String.Equals(offerStorage, StorageName, StringComparison.OrdinalIgnoreCase))
                    {
                        var mediaSourceOffer = offerInfo.Properties.Where(prop => prop.name == propertyName).Select(prop => prop.value.Value as string).FirstOrDefault();
                        // The first matching description decides the result; if it lacks the
                        // requested property, the result is an empty string rather than null.
                        return mediaSourceOffer == null ? string.Empty : relativeConv.Qualify(mediaSourceOffer);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets offer and returns true on the first match, checking the local host first and then
        /// the domain hosts in order. When it returns false, the offer is left as passed in.
        /// </summary>
        protected virtual bool GetOffer(ref Offer offer)
        {
            var filterPredicate = new FilterPredicate(o =>
                o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.MEDIA_SOURCE) == ChannelAccessPoint &&
                o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE) == StorageName);

            var thOfferType = ThOfferType.Make("BackupSource");
            var offers = Host.TradingHelper.GetApplicationOffersByPredicate(thOfferType, filterPredicate);
            if(offers.Any())
            {
                offer = offers.First();
                return true;
            }

            foreach (var host in Host.Domain.Hosts)
            {
                offers = (host as Host).TradingHelper.GetApplicationOffersByPredicate(thOfferType, filterPredicate);
                if(offers.Any())
                {
                    offer = offers.First();
                    return true;
                }
            }

            return false;
        }
    }
}
