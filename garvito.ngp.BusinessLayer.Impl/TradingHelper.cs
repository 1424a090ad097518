/*
 * Builds trading-service constraint strings that match offers by a substring of access_point or of
 * another field, and passes them to Trading.FindOffers. For example, accessPointSubString Decoder
 * with originOnly yields 'Decoder' ~ access_point and origin==access_point. The overloads without
 * a federal flag pass false.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
	using System;
	using omg.org.CosTrading;
using garvito.ngp.Component;

	public class TradingHelper
	{
		public Trading _trading;
		/// <summary>
		/// Read only by GetApplicationOffersByTypeExept; GetApplicationOffersByType appends its own
		/// identical literal, so changing this field leaves that method unchanged.
		/// </summary>
		public string ORIGINAL_ONLY = "and origin==access_point";

		public TradingHelper(Trading trading)
		{
			_trading = trading;
		}

		public Offer[] GetApplicationOffersByType(string accessPointSubString, string offerType, bool originOnly, bool federal)
		{
			string constraint;
			string specOrName = "and origin==access_point";
			constraint = String.Format("'{0}' ~ access_point {1}", accessPointSubString, originOnly ? specOrName : String.Empty);
			return _trading.FindOffers(offerType, constraint, federal);
		}

		public Offer[] GetApplicationOffersByFieldValue(string offerType, string field, string fieldString, bool federal)
		{
			// The field name goes in unquoted as a property name and the text quoted as a literal.
			string constraint = String.Format("'{0}' ~ {1}", fieldString, field);

			return _trading.FindOffers(offerType, constraint, federal);
		}

		public Offer[] GetApplicationOffersByTypeExept(string accessPointSubString, string offerType, bool originOnly, bool federal)
		{
			string constraint;
			// Negates the substring test, selecting offers whose access_point does not contain the
			// text.
			constraint = String.Format("(('{0}' ~ access_point) == FALSE) {1}", accessPointSubString,originOnly? ORIGINAL_ONLY : String.Empty);

			return _trading.FindOffers(offerType, constraint, federal);
		}

		public Offer[] GetApplicationOffersByType(string accessPointSubString, string offerType, bool originOnly)
		{
			return GetApplicationOffersByType(accessPointSubString, offerType, originOnly, false);
		}

		public Offer[] GetApplicationOffersByTypeExept(string accessPointSubString, string offerType, bool originOnly)
		{
			return GetApplicationOffersByTypeExept(accessPointSubString, offerType, originOnly, false);
		}
	}
}
