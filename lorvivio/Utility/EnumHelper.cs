/*
 * Maps enum members to Guids through the OperationIdAttribute on each member, in both directions:
 * from a Guid to a member, and from filtered members to their Guids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorvivio.Attributes;

namespace lorvivio.Utility
{
	public static class EnumHelper
	{
		/// <summary>
		/// Scans all members linearly; when TEnum isn't an enum, it returns false with the default
		/// value.
		/// </summary>
		public static bool TryGetEnumValue<TEnum>(Guid permission, out TEnum result)
		{
			Type enumType = typeof(TEnum);
			if (!enumType.IsEnum)
			{
				result = default(TEnum);
				return false;
			}
			// If two members share a Guid, the first one in GetEnumValues order wins.
			foreach (TEnum value in enumType.GetEnumValues().OfType<TEnum>())
			{
				Guid guid = getGuid(enumType, value);

				if (guid.Equals(permission))
				{
					result = value;
					return true;
				}
			}

			result = default(TEnum);
			return false;
		}

		/// <summary>
		/// Guids that map to no member are skipped silently; the aggregator sees each matching
		/// member, for example to OR them into a flags value.
		/// </summary>
		public static void GetFlags<TEnum>(IEnumerable<Guid> permissions, Action<TEnum> agregator)
		{
			foreach (var rol in permissions)
			{
				TEnum value;
				if (TryGetEnumValue(rol, out value))
				{
					agregator(value);
				}
			}
		}

		/// <summary>
		/// The predicate picks members, for example those whose flag is set in flags; members
		/// without the attribute give Guid.Empty and are left out.
		/// </summary>
		public static IEnumerable<Guid> GetGuids<TEnum>(TEnum flags, Func<TEnum, bool> predicate)
		{
			var type = typeof (TEnum);
			var result = new List<Guid>();

			if (!type.IsEnum)
			{
				return result;
			}

			foreach (TEnum value in type.GetEnumValues().OfType<TEnum>())
			{
				
				if (predicate(value))
				{
					var guid = getGuid(type, value);
					if (!guid.Equals(Guid.Empty))
					{
						result.Add(guid);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the member's field by its ToString name and returns the Id of its
		/// OperationIdAttribute, or Guid.Empty when the member has no attribute.
		/// </summary>
		private static Guid getGuid<TValue>(Type type, TValue val)
		{
			var attributes =
				type.GetMember(val.ToString()).First().GetCustomAttributes(
					typeof(OperationIdAttribute), true);
			if (attributes.Any())
			{
				var id = attributes.FirstOrDefault() as OperationIdAttribute;
				return id.Id;
			}
			return Guid.Empty;
		}
	}
}
