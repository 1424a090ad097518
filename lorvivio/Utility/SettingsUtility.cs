/*
 * Extension helpers that read settings descriptors and their current values by property name, plus
 * a visibility check.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using garvito.ngp.BusinessLayer;

namespace lorvivio.Utility
{
	static class SettingsUtility
	{
		/// <summary>
		/// A property is visible unless it carries a BrowsableAttribute set to false; without the
		/// attribute it counts as visible.
		/// </summary>
		public static bool IsVisible(this ISettingsProperty param)
		{
			var browsableAttr = (BrowsableAttribute)param.Attributes.GetCustomAttribute(typeof(BrowsableAttribute));
			if (browsableAttr != null && !browsableAttr.Browsable)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the value of the property named "Volumes" as a file-to-flag map, or null when
		/// that property or its value is missing or of another type.
		/// </summary>
		public static IDictionary<RemoteFile, bool> GetRemoteFilesProperty(this ISettings settings)
		{
			var descriptor = settings.SettingsDescriptor;
			var propertiesValues = settings.PropertiesValue;
			return (from settingPair in descriptor.Properties
					where settingPair.Key == "Volumes"
					let property = propertiesValues[settingPair.Value]
					where property != null
					select property.Value as IDictionary<RemoteFile, bool>).FirstOrDefault();
		}

		/// <summary>
		/// Returns null both for an unknown name and for a known property with no stored value,
		/// because TryGetValue leaves value null.
		/// </summary>
		public static ISettingsPropertyValue GetProperty(this ISettings settings, string propertyName)
		{
			var descriptor = settings.SettingsDescriptor;
			var propertiesValues = settings.PropertiesValue;
			ISettingsProperty property;
			if (!descriptor.Properties.TryGetValue(propertyName, out property))
			{
				return null;
			}
			ISettingsPropertyValue value;
			propertiesValues.TryGetValue(property, out value);
			return value;
		}
	}
}
