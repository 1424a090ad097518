/*
 * The configurators of 036 whose panels are not in the repo: 006's BasicBSConfigurator over each
 * configuration class, shown in a property grid of the configuration's own fields. A field of a
 * plain type (number, text, enum) is edited in place, and the grid refuses a value its type does
 * not take (text in a number, a number out of its type's range); a field holding a plain class is
 * opened below it the same way. Lists (BoostVector) are kept as loaded and not shown. Every edit
 * reports a change; the object edited is the one saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ConfiguratorInterface;
using garvito.ngp.Common.Config;

namespace MMSS_CONF_GUI
{
	public abstract class FieldsConfigurator<T> : BasicBSConfigurator<T> where T : BoostConfig, new()
	{
		private readonly PropertyGrid _grid = new PropertyGrid();
		private T _config = new T();
		protected readonly string _uid;

		protected FieldsConfigurator(IManager manager, string uid)
			: base(manager)
		{
			_uid = uid;
			_grid.Dock = DockStyle.Fill;
			_grid.ToolbarVisible = false;
			_grid.PropertyValueChanged += delegate { RaiseConfigChanged(true); };
			_grid.SelectedObjectsChanged += delegate { _grid.ExpandAllGridItems(); };
			Controls.Add(_grid);
		}

		protected override void ConfigToWindow(T configuration)
		{
			_config = configuration;
			_grid.SelectedObject = new FieldsView(configuration);
		}

		protected override T WindowToConfig(IList<string> dependencies, IList<ServiceOffer> offers, Dictionary<string, int> licensedFeatures)
		{
			return _config;
		}
	}

	/// <summary>An object's public fields as the properties a property grid shows.</summary>
	public class FieldsView : CustomTypeDescriptor
	{
		private readonly object _target;

		public FieldsView(object target)
		{
			_target = target;
		}

		internal static bool IsPlain(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
		}

		internal static bool IsNested(Type type)
		{
			return type.IsClass && !type.IsArray && !type.IsGenericType && !IsPlain(type);
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}

		/// <summary>The fields below BoostConfig's archive header (signature, version).</summary>
		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			IEnumerable<FieldInfo> fields = _target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
				.Where(f => f.DeclaringType != typeof(BoostConfig) && (IsPlain(f.FieldType) || IsNested(f.FieldType)));
			return new PropertyDescriptorCollection(fields.Select(f => (PropertyDescriptor)new FieldDescriptor(f)).ToArray());
		}

		public override object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		public override string GetClassName()
		{
			return _target.GetType().Name;
		}

		private class FieldDescriptor : PropertyDescriptor
		{
			private readonly FieldInfo _field;

			public FieldDescriptor(FieldInfo field)
				: base(field.Name, null)
			{
				_field = field;
			}

			public override Type ComponentType { get { return _field.DeclaringType; } }
			public override bool IsReadOnly { get { return IsNested(_field.FieldType); } }
			public override Type PropertyType { get { return _field.FieldType; } }

			public override TypeConverter Converter
			{
				get { return IsNested(_field.FieldType) ? new NestedConverter() : base.Converter; }
			}

			private static object Owner(object component)
			{
				FieldsView view = component as FieldsView;
				return view != null ? view._target : component;
			}

			public override object GetValue(object component) { return _field.GetValue(Owner(component)); }
			public override void SetValue(object component, object value) { _field.SetValue(Owner(component), value); OnValueChanged(component, EventArgs.Empty); }
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) { return true; }
		}

		private class NestedConverter : ExpandableObjectConverter
		{
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				return value == null ? PropertyDescriptorCollection.Empty : new FieldsView(value).GetProperties(attributes);
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				return destinationType == typeof(string) ? string.Empty : base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
