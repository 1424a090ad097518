/*
 * Looks up a property of the offline-analytics storage source whose MEDIA_SOURCE matches this
 * channel, with names qualified against the archive name. It first searches live
 * "OfflineAnaliticsStorageSource" offers through the host's trading helper. When none match, it
 * falls back to service offers held in the admin transaction under the archive name and reads the
 * property from their "ApplicationDataSource" entry. Missing or empty values are logged as errors
 * and returned as an empty string.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
	using global::garvito.ngp.Common;
	using global::garvito.ngp.Common.Logging;
	using global::garvito.ngp.Component;
	using global::omg.org.CosTrading;
	using global::garvito.ru.InfraServer._New;
	using ConfiguratorInterface;
	using System.Collections.Generic;
	using System.Linq;

    /// инкапсулирует логику определения свойства указанного оффера в рамках указанного сервера-источника
    /// для получения соответствующих свойств сервера-источника или оффера
	internal class OfflineAnaliticsOfferPropertyValueGetter : SourceOfferPropertyValueGetter
	{
		/// <summary>
		/// Archive name used as the base for qualifying relative names and as the key into the
		/// transaction's custom data; the constructor rejects null.
		/// </summary>
		private readonly string _archiveName;

		public OfflineAnaliticsOfferPropertyValueGetter(string archiveName, string channelAccessPoint, Host host)
			: base(channelAccessPoint, host)
		{
			_archiveName = archiveName.ArgumentNotNull("archiveName");
		}

		public override string GetOriginAccessPoint()
		{
			return GetPropertyValue(OffersPropertyNames.PropertyName.ORIGIN);
		}

		public override string GetPropertyValue(string propertyName)
		{
			string propertyValue = string.Empty;

			var relativeNamesConverter = new RelativeNamesConverter(_archiveName);
            // The channel access point is qualified so it compares equal to the qualified
            // MEDIA_SOURCE values stored in the offers.
            var qualifiedAccessPoint = relativeNamesConverter.Qualify(ChannelAccessPoint);

			var offers = Host.TradingHelper.GetApplicationOffersByPredicate(
				ThOfferType.Make("OfflineAnaliticsStorageSource"), offer => qualifiedAccessPoint == offer.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.MEDIA_SOURCE));
			// The channel's object name with its access-point part emptied; the transaction offers
			// are converted under this name.
			var objName = ObjectName.Parse(ChannelAccessPoint).ReplaceAccessPoint(string.Empty);
			if (!offers.Any())
			{
				var txOffers = Host.AdminHelper.Transaction.TryAddCustomData(_archiveName, new List<ServiceOffer>());
				var offersInfo = OfferBase.ConvertToOffers(txOffers.ToList(), objName);
				var appDsProp =
					from offerInfo in offersInfo
                    where offerInfo.Name == "ApplicationDataSource"
					from prop in offerInfo.Properties
                    select new { offerInfo, prop };
				// Values that are not strings become null through the "as" cast, and only the
				// first match is qualified and used.
				var mediaSourceOffer = (from a in appDsProp where a.prop.name == propertyName select a.prop.value.Value as string);
				if (mediaSourceOffer.Any())
				{
                    propertyValue = relativeNamesConverter.Qualify(mediaSourceOffer.First());
				}
			}
            else
            {
                // When several live offers match, the first one returned by the trading helper
                // wins.
                propertyValue = offers.First().GetPropertyValueAs<string>(propertyName);
            }
			
			// Null and empty are treated alike, so a caller cannot tell a missing property from an
			// empty value.
			if (string.IsNullOrEmpty(propertyValue))
			{
				Log.Error("Can't get property<{0}> for channelAccessPoint<{1}>", propertyName, ChannelAccessPoint);
				return string.Empty;
			}

			return propertyValue;
		}
	}
}
