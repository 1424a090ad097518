/*
 * Maps a set of permission GUIDs onto nullable properties and back. Each bool? property carries
 * its GUID in an OperationId attribute, while the enum? properties take theirs from attributes on
 * the enum members. LoadPermissions sets the properties that match, SavePermissions turns property
 * values back into GUIDs and falls back to an earlier set for properties left null, and GetView
 * makes a copy with no nulls. Null means unset, and false means an explicit deny.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using lorvivio.Attributes;
using lorvivio.Enums;

namespace lorvivio.Domain
{
	public class PermissionsModel
	{
		public ETelemetryPriority? TelemetryPriority { get; set; }

		public EMapAccess? MapAccess { get; set; }

		[OperationId("{08B9F7A5-33B3-47EE-883A-F67EC86EB91F}")]
		public bool? LayoutsTab { get; set; }

		[OperationId("{C4FF2B50-43FD-41AE-ABFB-C037DCD3F077}")]
		public bool? ArchivesSetup { get; set; }

		[OperationId("{1C15EC6F-94E0-4661-87AA-FB32EFB3E864}")]
		public bool? DetectorsSetup { get; set; }

		[OperationId("{5C1D9D5B-B080-43B1-B547-9ECBA8BE0BAE}")]
		public bool? DevicesSetup { get; set; }

		[OperationId("{8A698903-CD18-4072-9B0F-52E1D7D374D2}")]
		public bool? SettingsSetup { get; set; }

		[OperationId("{2FD6E0F8-3087-4F35-AB05-A884A77DE1D1}")]
		public bool? UserRightsSetup { get; set; }

		[OperationId("{7A62D31D-A502-4EE7-A04B-A02033491DC2}")]
		public bool? ProgrammingSetup { get; set; }

		[OperationId("{AAC3EACA-F5A8-4E67-B9FD-96FE072B51F9}")]
		public bool? AddCameraToLayoutInMoitoringMode { get; set; }

		[OperationId("{2C76DB0D-227C-4C01-A366-98E76CBB3E90}")]
		public bool? EditPtzPresetsAccess { get; set; }

		[OperationId("{83354F3E-13B1-4BEF-8090-E1DD88E21171}")]
		public bool? ChangingLayouts { get; set; }

		[OperationId("{A5D3E72B-F87E-4B7A-AC34-A984EAA019AF}")]
		public bool? SearchAccess { get; set; }

		[OperationId("{0F200858-992A-4247-BF1A-4D5CCCB87CA9}")]
		public bool? WebUILogin { get; set; }

		[OperationId("{1F306763-92EF-48BF-843B-03E60990F16A}")]
		public bool? AlertReviewTab { get; set; }

		[OperationId("{CC11720D-CC00-4CB8-B593-89BB6D3958A9}")]
		public bool? AllowButtonMenuCamera { get; set; }

		[OperationId("{C00B7705-C008-4EDF-A0FB-C4BDBB83FE24}")]
		public bool? Comment { get; set; }

		[OperationId("{F8BDF330-B0C5-49F0-B70F-A93AD40F1017}")]
		public bool? MinimizeMaximizeButtonAllowed { get; set; }

		[OperationId("{A18A01AB-A087-43A9-82E4-15B9411AFA40}")]
		public bool? SystemJournal { get; set; }

		[OperationId("{5DA1AA9F-D0EA-476A-9065-A7CB9B8C7679}")]
		public bool? DomainManagingOperations { get; set; }

		[OperationId("{CF84186D-8AD4-45CB-8022-9BC10C9204BB}")]
		public bool? Export { get; set; }

		[OperationId("{DA354BBF-7BA7-4A9E-B8EE-99F5F7364574}")]
		public bool? UnrestrictedAccess { get; set; }

		/// <summary>
		/// Null input leaves the model unchanged. Otherwise every bool? is first reset to null, so
		/// only listed GUIDs end up true. Enum properties are not reset and keep their value unless
		/// a listed GUID names one of their members. GUIDs that match nothing are ignored.
		/// </summary>
		public void LoadPermissions(IEnumerable<Guid> permissions)
		{
			if (permissions == null)
				return;

			var props = GetType().GetProperties();

			clearPermissions(props);

			foreach (var permission in permissions)
			{
				// A GUID is matched against the attributes on the bool properties first, and enum
				// members are searched only when none carries it.
				var prop = props.FirstOrDefault(pi =>
				{
					var infos = pi.GetCustomAttributes(typeof (OperationIdAttribute), true);
					if (!infos.Any())
						return false;

					return (infos.FirstOrDefault() as OperationIdAttribute).Id.Equals(permission);
				});

				if (prop != null)
				{
					prop.SetValue(this, true, null);
					continue;
				}

				setEnumProperty(props, permission);
			}
		}

		/// <summary>
		/// Properties left null here take their state from existingPermissions. Example: with
		/// LayoutsTab null and its GUID in existingPermissions, holder.LayoutsTab is true, so the
		/// GUID is kept. With LayoutsTab false it yields Guid.Empty, which is skipped, so the GUID
		/// is dropped.
		/// </summary>
		public IEnumerable<Guid> SavePermissions(IEnumerable<Guid> existingPermissions = null)
		{
			var holder = new PermissionsModel();
			holder.LoadPermissions(existingPermissions);
			var result = new List<Guid>();
			foreach (var prop in GetType().GetProperties())
			{
				var operationId = getOperationId(this, prop.Name);
				var operationId0 = getOperationId(holder, prop.Name);

				// The property is unset on this model, so the value loaded from the earlier
				// permission set decides.
				if (!operationId.HasValue)
				{
					if (operationId0.HasValue)
						if (!operationId0.Value.Equals(Guid.Empty))
							result.Add(operationId0.Value);

					continue;
				}

				if (!operationId.Value.Equals(Guid.Empty))
					result.Add(operationId.Value);
			}

			return result;
		}

		/// <summary>
		/// Returns a shallow copy in which each null nullable property is replaced by its type's
		/// default: false for bools and the zero value for enums. The original object is not
		/// changed.
		/// </summary>
		public PermissionsModel GetView()
		{
			var model = (PermissionsModel) MemberwiseClone();

			foreach (var prop in model.GetType().GetProperties())
			{
				var underlyingType = Nullable.GetUnderlyingType(prop.PropertyType);
				if (underlyingType == null)
					continue;

				if (prop.GetValue(model, null) == null)
					prop.SetValue(model, Activator.CreateInstance(underlyingType), null);
			}

			return model;
		}

		/// <summary>
		/// Looks the property up by name on holder, so the same name can be read from this model
		/// and from the fallback holder.
		/// </summary>
		private Guid? getOperationId(PermissionsModel holder, string propertyName)
		{
			var prop = holder.GetType().GetProperty(propertyName);
			if (prop == null)
				return null;

			var underlyingType = Nullable.GetUnderlyingType(prop.PropertyType);
			if (underlyingType == typeof(bool))
				return getOperationIdFromBoolProperty(holder, prop);

			if (underlyingType.IsEnum)
				return getOperationIdFromEnumProperty(holder, prop, underlyingType);

			return null;
		}

		private Guid? getOperationIdFromEnumProperty(PermissionsModel holder,
			PropertyInfo prop, Type underlyingType)
		{
			var value = prop.GetValue(holder, null);
			if (value == null)
				return null;

			// The enum value's name finds its declared member, whose OperationId attribute holds
			// the GUID. A value without that attribute gives null.
			var info = underlyingType.GetMember(value.ToString()).First().
				GetCustomAttributes(typeof(OperationIdAttribute), true).
				FirstOrDefault();

			if (info != null)
				return (info as OperationIdAttribute).Id;

			return null;
		}

		private Guid? getOperationIdFromBoolProperty(PermissionsModel holder, PropertyInfo prop)
		{
			var customAttribute = prop.GetCustomAttributes(typeof (OperationIdAttribute), true).FirstOrDefault();
			if (customAttribute == null)
				return null;

			var value = prop.GetValue(holder, null);
			if (value == null)
				return null;
			// False maps to Guid.Empty, which SavePermissions treats as an explicit deny and
			// leaves out.
			return ((bool) value) ? (customAttribute as OperationIdAttribute).Id : Guid.Empty;
		}

		#region Load Helpers

		private void clearPermissions(IEnumerable<PropertyInfo> props)
		{
			foreach (var prop in props)
			{
				// Only bool? properties are cleared, and enum ones keep their values.
				if (prop.PropertyType == typeof (Nullable<bool>))
					prop.SetValue(this, null, null);
			}
		}

		private void setEnumProperty(IEnumerable<PropertyInfo> props, Guid permission)
		{
			foreach (var prop in props)
			{
				var underlyingType = Nullable.GetUnderlyingType(prop.PropertyType);
				if (underlyingType != null && !underlyingType.IsEnum)
					continue;

				// Stops at the first enum member whose attribute matches, so one GUID sets at most
				// one enum property.
				foreach (Enum value in underlyingType.GetEnumValues().OfType<Enum>())
				{
					var customAttributes = underlyingType.GetMember(value.ToString()).First().GetCustomAttributes(
						typeof (OperationIdAttribute), true);

					if (!customAttributes.Any())
						continue;

					var attribute = customAttributes.FirstOrDefault() as OperationIdAttribute;
					if (attribute.Id.Equals(permission))
					{
						prop.SetValue(this, value, null);
						return;
					}
				}
			}
		}

		#endregion
	}
}
