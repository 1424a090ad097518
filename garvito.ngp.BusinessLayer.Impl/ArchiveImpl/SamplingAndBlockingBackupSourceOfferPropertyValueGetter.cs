/*
 * Resolves a property of the direct StorageSource offer for a channel and storage, meaning one
 * without a replication source. It uses the same two stages as the base class: published offers on
 * the local host and then the domain hosts, followed by the local pending change set of the
 * storage's federal application. Both methods are overridden, so neither stage looks at
 * BackupSource offers. A warning is logged when neither stage yields a match.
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

    /// инкапсулирует логику определения свойства указанного оффера, выполняющего политику блокировки
    /// для получения соответствующих свойств сервера-источника или оффера
    internal class SamplingAndBlockingBackupSourceOfferPropertyValueGetter : OnlySamplingBackupSourceOfferPropertyValueGetter
    {
        public SamplingAndBlockingBackupSourceOfferPropertyValueGetter(string storageName, string channelAccessPoint, Host host)
            : base(storageName, channelAccessPoint, host)
        { 
        }

        public override string GetPropertyValue(string propertyName)
        {
            Offer offer = default(Offer);
            // This call dispatches to the override below, so only StorageSource offers without a
            // replication source are accepted.
            if (GetOffer(ref offer))
            {
                return offer.GetPropertyValueAs<string>(propertyName);
            }

            SConfigPacket sconfigPacket;
            var storageObjectName = ObjectName.Parse(StorageName);
            var relativeConv = new RelativeNamesConverter(storageObjectName);
            var federalAppName = storageObjectName.FederalApplicationName;
            var appObjectName = ObjectName.Parse(federalAppName);
            var nameComponents = appObjectName.ToCosName();

            if (Host.AdminHelper.Transaction.TryGetLocalChangeSet(Host.Name, nameComponents, out sconfigPacket) &&
                ((sconfigPacket.Mask & (int)ConfigurationItems.Offers) == (int)ConfigurationItems.Offers))
            {
                // Interface names are matched by substring, so any interface name containing
                // "StorageSource" qualifies.
                foreach (var offerInfo in sconfigPacket.Offers.Where(so => so.InterfaceName.Contains("StorageSource")))
                {
                    var offerMs = offerInfo.Properties.Where(prop => prop.name == OffersPropertyNames.PropertyName.MEDIA_SOURCE).Select(prop => prop.value.Value as string).FirstOrDefault();
                    var offerStorage = offerInfo.Properties.Where(prop => prop.name == OffersPropertyNames.PropertyName.STORAGE).Select(prop => prop.value.Value as string).FirstOrDefault();
                    // The replication source is read so that replicated copies of the same channel
                    // and storage can be excluded.
                    var replSource = offerInfo.Properties.Where(prop => prop.name == OffersPropertyNames.PropertyName.REPLICATION_SOURCE).Select(prop => prop.value.Value as string).FirstOrDefault();
                    if (offerMs == null || offerStorage == null)
                        continue;

                    offerMs = relativeConv.Qualify(offerMs);
                    offerStorage = relativeConv.Qualify(offerStorage);
                    // An empty REPLICATION_SOURCE value counts as absent here, while GetOffer
                    // rejects any offer that has the property at all.
                    if (String.Equals(offerMs, ChannelAccessPoint, StringComparison.OrdinalIgnoreCase) &&
                        String.Equals(offerStorage, StorageName, StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(replSource)) 
                    {
                        var resultingOffer = offerInfo.Properties.Where(prop => prop.name == propertyName).Select(prop => prop.value.Value as string).FirstOrDefault();
                        return resultingOffer == null ? string.Empty : relativeConv.Qualify(resultingOffer);
                    }
                }
            }

			// Reached only when no published offer exists and no change-set description matched. A
			// matching description without the property returns earlier with no warning.
			Log.Warn("Not found offers for property <{0}> in <{1}>", propertyName, StorageName);
            return string.Empty;
        }

        /// <summary>
        /// Same search order as the base class: the local host first, then each domain host, with
        /// the first match winning.
        /// </summary>
        protected override bool GetOffer(ref Offer offer)
        {
            var filterPredicate = new FilterPredicate(o =>
                 o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.MEDIA_SOURCE) == ChannelAccessPoint &&
                 o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE) == StorageName &&
                !o.ContainsProperty(OffersPropertyNames.PropertyName.REPLICATION_SOURCE));

            var thOfferType = ThOfferType.Make("StorageSource");
            var offers = Host.TradingHelper.GetApplicationOffersByPredicate(thOfferType, filterPredicate);
            if (offers.Any())
            {
                offer = offers.First();
                return true;
            }

            foreach (var host in Host.Domain.Hosts)
            {
                offers = (host as Host).TradingHelper.GetApplicationOffersByPredicate(thOfferType, filterPredicate);
                if (offers.Any())
                {
                    offer = offers.First();
                    return true;
                }
            }

            return false;
        }
    }
}
