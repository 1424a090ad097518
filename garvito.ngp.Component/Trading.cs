using System;
using System.Collections.Generic;
using System.Linq;
using omg.org.CORBA;
using omg.org.CosTrading;
using omg.org.CosTrading.Lookup_package;
using garvito.ngp.Common;
using garvito.ngp.Common.OffersPropertyNames;
using garvito.ru.InfraServer;

namespace garvito.ngp.Component {

	/// <summary>Client of a host's trader: finds the offers of a service type that satisfy a constraint,
	/// and reads the properties of an offer.</summary>
	public class Trading {
		// Offers handed back by the query itself; the rest are fetched through its iterator.
		private const int HOW_MANY = 100;

		private readonly Robust<Lookup> _lookup;

		public Trading(Robust<HostAgent> hostAgent) {
			_lookup = new Robust<Lookup>(() => {
				Lookup lookup = null;
				Exception error = null;
				hostAgent.ExecuteMethod(agent => { lookup = agent.GetTraderLookup(); }, e => { error = e; });
				if (error != null)
					throw error;
				return lookup;
			});
		}

		public Offer[] FindOffers(string type) {
			return FindOffers(type, "", false);
		}

		public Offer[] FindOffers(string type, string constraint, bool federal) {
			SpecifiedProps all = new SpecifiedProps();
			all.SetDefault(HowManyProps.all);
			return FindOffers(type, constraint, federal, all);
		}

		/// <summary>A federal query follows the links to the other hosts' traders; otherwise only this
		/// host's trader answers (hop count 0).</summary>
		public Offer[] FindOffers(string type, string constraint, bool federal, SpecifiedProps desiredProps) {
			Policy[] policies = federal ? new Policy[0] : new[] { new Policy("hop_count", new Any((uint)0)) };
			List<Offer> result = new List<Offer>();
			Exception error = null;
			_lookup.ExecuteMethod(lookup => {
				Offer[] offers;
				OfferIterator rest;
				string[] limitsApplied;
				result.Clear();
				lookup.query(type, constraint ?? "", "", policies, desiredProps, HOW_MANY, out offers, out rest, out limitsApplied);
				result.AddRange(offers ?? new Offer[0]);
				if (rest == null)
					return;
				try {
					bool more = true;
					while (more) {
						more = rest.next_n(HOW_MANY, out offers);
						result.AddRange(offers ?? new Offer[0]);
					}
				}
				finally {
					rest.destroy();
				}
			}, e => { error = e; });
			if (error != null)
				throw error;
			return result.ToArray();
		}

		/// <summary>The value of the named property, or null when the offer has none (or, with
		/// throwIfMissing, an ArgumentException).</summary>
		public static object GetPropertyValue(Offer offer, string name, bool throwIfMissing = false) {
			if (offer.properties != null) {
				foreach (_Property property in offer.properties) {
					if (property.name == name)
						return property.value == null ? null : property.value.Value;
				}
			}
			if (throwIfMissing)
				throw new ArgumentException("The offer has no property " + name, "name");
			return null;
		}

		public static T GetPropertyValueAs<T>(Offer offer, string name, bool throwIfMissing = false) {
			object value = GetPropertyValue(offer, name, throwIfMissing);
			return value == null ? default(T) : (T)value;
		}

		public static bool ContainsProperty(Offer offer, string name) {
			return offer.properties != null && offer.properties.Any(property => property.name == name);
		}

		public static Dictionary<string, object> ExtractProperties(Offer offer) {
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (offer.properties != null) {
				foreach (_Property property in offer.properties)
					result[property.name] = property.value == null ? null : property.value.Value;
			}
			return result;
		}
	}

	/// <summary>The offer properties read most, as extensions of the offer.</summary>
	public static class OfferExtensions {
		public static object GetPropertyValue(this Offer offer, string name, bool throwIfMissing = false) {
			return Trading.GetPropertyValue(offer, name, throwIfMissing);
		}

		public static T GetPropertyValueAs<T>(this Offer offer, string name, bool throwIfMissing = false) {
			return Trading.GetPropertyValueAs<T>(offer, name, throwIfMissing);
		}

		public static bool ContainsProperty(this Offer offer, string name) {
			return Trading.ContainsProperty(offer, name);
		}

		public static string GetAccessPoint(this Offer offer) {
			return Trading.GetPropertyValueAs<string>(offer, PropertyName.ACCESS_POINT);
		}

		public static string GetFriendlyName(this Offer offer) {
			return Trading.GetPropertyValueAs<string>(offer, PropertyName.FRIENDLY_NAME);
		}

		public static string GetOrigin(this Offer offer) {
			return Trading.GetPropertyValueAs<string>(offer, PropertyName.ORIGIN);
		}

		public static string GetDataSupplier(this Offer offer) {
			return Trading.GetPropertyValueAs<string>(offer, PropertyName.DATA_SUPPLIER);
		}
	}
}
