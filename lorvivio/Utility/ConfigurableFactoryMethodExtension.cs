/*
 * Reads a setting indirectly: the named property's VariableValueEnumAttribute names a second
 * property, and that property's current value is returned as a typed collection.
 */
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace lorvivio.Utility
{
	static class ConfigurableFactoryMethodExtension
	{
		public static IEnumerable<T> GetValuesCollectionForProperty<T>(this ISettings settings, string propertyName)
		{
			var descriptor = settings.SettingsDescriptor;
			var propertiesValues = settings.PropertiesValue;

			ISettingsProperty property;
			if (!descriptor.Properties.TryGetValue(propertyName, out property))
			{
				// An unknown property name gives null rather than an exception.
				return null;
			}
			VariableValueEnumAttribute attr = (VariableValueEnumAttribute)property.Attributes.GetCustomAttribute(typeof(VariableValueEnumAttribute));

			ISettingsProperty enumVariableSetting = descriptor.Properties[attr.PropertyName];
			ISettingsPropertyValue enumValue = propertiesValues[enumVariableSetting];
			if (enumValue != null)
			{
				// The cast uses as, so a value of another type also yields null.
				return enumValue.Value as IEnumerable<T>;
			}

			return null;
		}
	}
}
