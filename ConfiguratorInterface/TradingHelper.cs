/*
 * Filters the trading offers a host has published. Each query first narrows the IHostOffers given
 * at construction to one offer type through SelectByType. It then applies a FilterPredicate built
 * here, such as a substring match on access_point, a case-insensitive match on one or several
 * named properties, or a regular expression. A caller can also pass its own predicate.
 */
using System;
using System.Collections.Generic;

using omg.org.CosTrading;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using System.Text.RegularExpressions;

// Обертка для trading для более удобного пользования из кода.

namespace ConfiguratorInterface
{
  public class TradingHelper
  {
    private IHostOffers _hostOffers;
    public String ORIGINAL_ONLY = "and origin==access_point";

    public TradingHelper( IHostOffers hostOffers )
    {
      _hostOffers = hostOffers;
    }

    /// <summary>
    /// Returns the first matching offer, or null when none matches. A null or empty substring is
    /// only logged: String.Contains("") is true for every string, so an empty value matches every
    /// offer of the type. A null substring makes Contains throw inside the predicate. Every offer
    /// of the type must carry a string access_point property.
    /// </summary>
    public Offer? GetOneApplicationOfferByAccessPoint( ThOfferType offerType, String accessPointSubString )
    {
      if ( String.IsNullOrEmpty( accessPointSubString ) )
      {
        Log.Warn( "TradingHelper.GetApplicationOffersByAccessPoint - access point shouldn't be null or empty! The offer type under investigation: {0}", offerType.TypeName );
      }

      FilterPredicate p = offer =>
      {
        return ( Trading.GetPropertyValue( offer, "access_point" ) as String ).Contains( accessPointSubString );
      };
      
      return _hostOffers.SelectByType( offerType.TypeName ).FilterOne(p);
    }
    /// <summary>
    /// Same predicate as the single-offer variant, but returns all matches through Filter.
    /// </summary>
    public Offer[] GetApplicationOffersByAccessPoint( ThOfferType offerType, String accessPointSubString )
    {
      if ( String.IsNullOrEmpty( accessPointSubString ) )
      {
        Log.Warn( "TradingHelper.GetApplicationOffersByAccessPoint - access point shouldn't be null or empty! The offer type under investigation: {0}", offerType.TypeName );
      }

      FilterPredicate p = offer =>
      {
        return ( Trading.GetPropertyValue( offer, "access_point" ) as String ).Contains( accessPointSubString );
      };

      return _hostOffers.SelectByType( offerType.TypeName ).Filter(p);
    }
    /// <summary>
    /// Both substrings must occur, in any order. For example, "Data.0/Host1" matches "Data" with
    /// "Host1" but not with "Host2". The throw happens only when both are null or empty; with one
    /// empty, only the other decides.
    /// </summary>
    public Offer[] GetApplicationOffersByAccessPoint( ThOfferType offerType, String firstAccessPointSubstring, String secondAccessPointSubstring )
    {
      if ( String.IsNullOrEmpty( firstAccessPointSubstring ) && String.IsNullOrEmpty(secondAccessPointSubstring) )
      {
        Log.Error( "TradingHelper.GetApplicationOffersByAccessPoint - access point can't be null or empty!" );
        throw new InvalidOperationException();
      }

      FilterPredicate p = offer =>
      {
        var s = Trading.GetPropertyValue( offer, "access_point" ) as String;
        return s.Contains(firstAccessPointSubstring ?? "") && s.Contains(secondAccessPointSubstring ?? "");
      };

      return _hostOffers.SelectByType( offerType.TypeName ).Filter( p );
    }

    /// <summary>
    /// Keeps offers whose property text contains fieldValue, ignoring case; for example, "com"
    /// matches "COM3". A property that is missing or renders as empty text rejects the offer, with
    /// a debug log entry.
    /// </summary>
    public Offer[] GetApplicationOffersByFieldValue( ThOfferType offerType, String fieldName, String fieldValue )
    {
        FilterPredicate p = offer =>
        {
            object osn = Trading.GetPropertyValue(offer, fieldName);
            if (osn == null)
            {
                Log.DebugFrom("TradingHelper", "GetApplicationOffersByFieldValue", "Filter: property <{0}> not found", fieldName);
                return false;
            }
            string sut = osn.ToString();
            if (String.IsNullOrEmpty(sut))
            {
                Log.DebugFrom("TradingHelper", "GetApplicationOffersByFieldValue", "Filter: property value is empty for <{0}>", fieldName);
                return false;
            }
            return sut.IndexOf(fieldValue, StringComparison.OrdinalIgnoreCase) != -1;
        };

      return _hostOffers.SelectByType( offerType.TypeName ).Filter( p );
    }

    /// <summary>
    /// All pairs must match (a logical AND), each as a case-insensitive substring of the property
    /// text. The first missing property rejects the offer and logs it by access_point. An empty
    /// dictionary accepts every offer of the type.
    /// </summary>
    public Offer[] GetApplicationOffersByFieldsValue(ThOfferType offerType, Dictionary<String,String> properties)
    {
      FilterPredicate p = offer =>
      {
        foreach (var item in properties)
        {
          object osn = Trading.GetPropertyValue(offer, item.Key);
          if (osn == null)
          {
            Log.Warn("Can't find property name {0} in offer {1}", item.Key, Trading.GetPropertyValue(offer, "access_point").ToString());
            return false;
          }

          if (-1 == osn.ToString().IndexOf(item.Value.ToString(), StringComparison.OrdinalIgnoreCase))
          {
            return false;
          }
        }

        return true;
      };

      return _hostOffers.SelectByType(offerType.TypeName).Filter(p);
    }

    /// <summary>
    /// Applies the caller's predicate unchanged to the offers of the given type.
    /// </summary>
    public Offer[] GetApplicationOffersByPredicate(ThOfferType offerType, FilterPredicate p)
    {
      return _hostOffers.SelectByType(offerType.TypeName).Filter(p);
    }

    /// <summary>
    /// Inverse of the access point match. An empty substring excludes every offer, because
    /// Contains("") is always true.
    /// </summary>
    public Offer[] GetApplicationOffersByAccessPointExept( ThOfferType offerType, String accessPointSubString )
    {
      FilterPredicate p = offer =>
      {
        return !( Trading.GetPropertyValue( offer, "access_point" ) as String ).Contains( accessPointSubString );
      };

      return _hostOffers.SelectByType( offerType.TypeName ).Filter( p );
    }

    /// <summary>
    /// Regex.IsMatch is unanchored: the pattern matches anywhere in the value unless it uses ^ and
    /// $. Offers with a missing or empty property are rejected before matching.
    /// </summary>
    public Offer[] GetApplicationOffersByRegEx(ThOfferType offerType, string propertyName, string regExPattern)
    {
      GuardBl.ArgumentNotNull(regExPattern, "regExPattern");

      FilterPredicate p = offer =>
      {
        var str = Trading.GetPropertyValueAs<string>(offer, propertyName);
        if (string.IsNullOrEmpty(str))
        {
          return false;
        }

        return Regex.IsMatch(str, regExPattern);
      };

      return _hostOffers.SelectByType(offerType.TypeName).Filter(p);
    }

    /// <summary>
    /// Same filter as GetApplicationOffersByAccessPointExept: it excludes by access_point
    /// substring, not by offer type.
    /// </summary>
    public Offer[] GetApplicationOffersByTypeExept( ThOfferType offerType, String accessPointSubString )
    {
      return GetApplicationOffersByAccessPointExept( offerType, accessPointSubString );
    }
  }
}
