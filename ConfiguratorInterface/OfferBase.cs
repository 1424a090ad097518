/*
 * Turns offer objects into SOffer structures: the name and interface repository id come from the
 * class's OfferAttribute, and the properties are gathered by reflection over public members marked
 * with PropertyAttribute. Each value becomes a CORBA Any whose TypeCode follows from its CLR type
 * and the attribute flags. Reference members receive the ServiceReference or ServiceReferenceSeq
 * alias TypeCode, and unqualify later finds them by that alias id and rewrites their values
 * relative to the object name. For a ServiceOffer the access point is rebuilt and stored back on
 * the offer first, so converting changes the object passed in.
 */
using System;
using omg.org.CosTrading;
using omg.org.CORBA;
using System.Reflection;
using System.Collections.Generic;
using NGP.Components.ExecutionManager;

namespace ConfiguratorInterface
{
	/// <summary>
	/// Provides default behavior for classes describing service offers: 
	/// attribute access, conversions between native trader formats. 
	/// </summary>
	public abstract class OfferBase
	{
		/// <summary>
		/// Control to be shown in Explorer info panel: friendly_name
		/// </summary>
		public const string DEFAULT_FRIENDLY_NAME = "$access_point";

		/// <summary>
		/// Describes properties of the offer type.
		/// </summary>
		public static OfferAttribute GetOfferAttribute(Type offerType)
		{
			// inherit is true, so an OfferAttribute on a base class counts; AllowMultiple is
			// false, so there is at most one.
			Object[] attrs = offerType.GetCustomAttributes(typeof(OfferAttribute), true);
			if (attrs.Length == 0) 
				return null;
			return attrs[0] as OfferAttribute;
		}

		/// <summary>
		/// Converts offer object into offer structure.
		/// </summary>
		/// <param name="offer">The object being converted</param>
		/// <param name="objectName">Object name</param>
		/// <returns>The offer object converted into <c>SOffer</c> structure</returns>
		public static garvito.ru.InfraServer._New.SOffer ConvertToOffer(OfferBase offer, garvito.ngp.Common.ObjectName objectName)
		{
			garvito.ru.InfraServer._New.SOffer svcOffer = new garvito.ru.InfraServer._New.SOffer();
			
			// A null offer yields an empty SOffer with no name and no properties.
			if (offer == null) 
				return svcOffer;

			Type offerType = offer.GetType();
			OfferAttribute attr = GetOfferAttribute(offerType);
			// An empty attribute Name falls back to the class name, e.g. a class MyOffer gives
			// "MyOffer".
			if (attr.Name != "")
				svcOffer.Name = attr.Name;
			else
				svcOffer.Name = offerType.Name;
			svcOffer.InterfaceName = attr.InterfaceRepositoryId;
			
			if (offer is ServiceOffer)
			{
				ServiceOffer svcOffer1 = ((ServiceOffer)offer);
				// This must run before getProperties so that the exported access_point is the
				// constructed one and not whatever the field held.
				svcOffer1.access_point = ServiceOffer.ConstructAccessPoint(svcOffer1, objectName.ToString());
			}
			
			getProperties(offer, ref svcOffer.Properties);
			// Runs after extraction because it finds reference properties by the alias TypeCodes
			// that convertToAny gave them.
			unqualify(ref svcOffer.Properties, new garvito.ngp.Common.RelativeNamesConverter(objectName));
			
			return svcOffer;
		}

		/// <summary>
		/// Converts many offer objects into a sequence of offer structures.
		/// </summary>
		/// <param name="offers">The sequence of objects being converted</param>
		/// <param name="objectName">Object name</param>
		/// <returns>The offer sequence converted into an array of <c>SOffer</c> structures</returns>
		public static garvito.ru.InfraServer._New.SOffer[] ConvertToOffers(IEnumerable<ServiceOffer> offers, garvito.ngp.Common.ObjectName objectName)
		{
			List<garvito.ru.InfraServer._New.SOffer> arr = new List<garvito.ru.InfraServer._New.SOffer>();
			
			// One SOffer per input offer, in the same order.
			foreach (ServiceOffer offer in offers)
				arr.Add(ConvertToOffer(offer, objectName));
			
			return arr.ToArray();
		}

		/// <summary>
		/// Workaround for qualifing service references relative to service names.
		/// </summary>
		private static void unqualify(ref _Property[] props, garvito.ngp.Common.RelativeNamesConverter cvt)
		{
			for (int ndx = 0; ndx < props.Length; ++ndx)
			{
				// Only alias TypeCodes are examined; convertToAny creates them only for
				// IsReference members, so all other values pass through unchanged.
				if (props[ndx].value.Type.kind() == TCKind.tk_alias)
				{
					if (props[ndx].value.Type.id() == "IDL:garvito.ru/InfraServer/ServiceReference:1.0" )
					{
						// The new Any keeps the original alias TypeCode, so the value stays marked
						// as a service reference.
						props[ndx].value = new Any(cvt.Unqualify((string)props[ndx].value.Value), props[ndx].value.Type);
					}
					else if (props[ndx].value.Type.id() == "IDL:garvito.ru/InfraServer/ServiceReferenceSeq:1.0" )
					{
						props[ndx].value = new Any(cvt.Unqualify((string[])props[ndx].value.Value), props[ndx].value.Type);
					}
				}
			}
		}

		/// <summary>
		/// Extracts offer properties (<see cref="PropertyAttribute"/>) into the native trader format.
		/// </summary>
		/// <param name="offer">Offer object</param>
		/// <param name="properties">Array of extracted properties in Any format</param>
		private static void getProperties(OfferBase offer, ref _Property[] properties)
		{
			List<_Property> props = new List<_Property>();
			Type type = offer.GetType();
			// GetMembers returns public members only, so the attribute on a non-public member has
			// no effect.
			foreach (MemberInfo member in type.GetMembers())
			{
				Object[] propAttrs = member.GetCustomAttributes(typeof(PropertyAttribute), true);
				if (propAttrs.Length == 0) continue;
				Object value = null;
				switch (member.MemberType)
				{
					case MemberTypes.Field:
						value = type.GetField(member.Name).GetValue(offer); 
						break;
					case MemberTypes.Property:
						value = type.GetProperty(member.Name).GetValue(offer, null); 
						break;
					default:
						throw new System.Exception("Unmanaged member type");
				}
				PropertyAttribute attr = (PropertyAttribute)propAttrs[0];
				// A null result means an optional member with no value, which is left out of the
				// offer.
				Any any = convertToAny(value, attr.IsReference, attr.IsWideString, attr.Mandatory);
				if (any != null)
					props.Add(new _Property(attr.Name != "" ? attr.Name : member.Name, any));
			}
			properties = props.ToArray();
		}
		
		/// <summary>
		/// Converts .NET property object into the native trader format (Any).
		/// </summary>
		/// <param name="value">Object to convert</param>
		/// <param name="isReference">Is the object reference property or not?</param>
		/// <param name="isWideString">Is the object wide-string property or not (.NET strings are streamed as Unicode)</param>
		/// <param name="mandatory">Is the object mandatory (a <c>null</c> object is accepted otherwise)?</param>
		/// <returns>The converted Any object</returns>
		private static Any convertToAny(Object value, bool isReference, bool isWideString, bool mandatory)
		{
			if (value is Nullable<int>)
			{
				if (((Nullable<int>)value).HasValue)
					value = ((Nullable<int>)value).Value;
			}
			// An optional member holding null is skipped by returning null to getProperties.
			if (value == null && !mandatory)
				return null;
			if (value == null)
				throw new System.Exception("Mandatory property has no value");

			omg.org.CORBA.TypeCode type;
			Type csType = value.GetType();
			OrbServices orb = OrbServices.GetSingleton();

			// Arrays become unbounded sequences of their element type; string elements are wide or
			// narrow depending on IsWideString. Example: string[] with IsReference gives the
			// ServiceReferenceSeq alias over sequence<string>.
			if (value is Array)
			{
				csType = csType.GetElementType();
				if (csType.Equals(typeof(string)))
					type = isWideString ? orb.create_wstring_tc(0) : orb.create_string_tc(0);
				else
					type = orb.create_tc_for_type(csType);

				type = orb.create_sequence_tc(0, type);

				if (isReference)
					type = orb.create_alias_tc("IDL:garvito.ru/InfraServer/ServiceReferenceSeq:1.0", "ServiceReferenceSeq", type);
			}
			else if (csType.Equals(typeof(string)))
			{
				// Bound 0 means an unbounded string; a reference wraps it in the ServiceReference
				// alias that unqualify looks for.
				type = isWideString ? orb.create_wstring_tc(0) : orb.create_string_tc(0);
				if (isReference)
					type = orb.create_alias_tc("IDL:garvito.ru/InfraServer/ServiceReference:1.0", "ServiceReference", type);
			}
			else
				type = orb.create_tc_for_type(csType);

			return new Any(value, type);
		}
	}
}
