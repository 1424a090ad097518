/*
 * The configuration object model's settings: the named, typed values that a component offers to be read
 * and written (049 sets them by name from its command line; 044's configurables hand them out through
 * IConfigurable.GetSettings). Written from those callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Drarerex.Ngp.BusinessLayer.Configuration
{
    /// <summary>Something whose settings can be read and changed.</summary>
    public interface IConfigurable
    {
        ISettings GetSettings();
    }

    /// <summary>The attributes a setting is declared with.</summary>
    public class SettingsAttributes : IEnumerable<Attribute>
    {
        private readonly List<Attribute> _attributes;

        public SettingsAttributes(IEnumerable<Attribute> attributes)
        {
            _attributes = new List<Attribute>(attributes ?? Enumerable.Empty<Attribute>());
        }

        /// <summary>The first attribute of the type (or of a type derived from it), else null.</summary>
        public Attribute GetCustomAttribute(Type type)
        {
            return _attributes.FirstOrDefault(type.IsInstanceOfType);
        }

        public IEnumerator<Attribute> GetEnumerator() { return _attributes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface ISettingsProperty
    {
        string Name { get; }
        Type PropertyType { get; }
        bool IsReadOnly { get; }
        object DefaultValue { get; }
        SettingsAttributes Attributes { get; }
    }

    public interface ISettingsPropertyValue
    {
        ISettingsProperty SettingsProperty { get; }
        object Value { get; set; }
    }

    public interface ISettingsDescriptor
    {
        IDictionary<string, ISettingsProperty> Properties { get; }
    }

    /// <summary>Named settings of one or more configuration units.</summary>
    public interface ISettings
    {
        ISettingsDescriptor SettingsDescriptor { get; }
        IDictionary<ISettingsProperty, ISettingsPropertyValue> PropertiesValue { get; }
        /// <summary>Whether the values live in the configuration repository (Update and Save reach it).</summary>
        bool IsPersistent { get; }
        /// <summary>Reads the values again from where they are kept.</summary>
        void Update();
        /// <summary>Writes changed values back to where they are kept.</summary>
        void Save();
        void ResetToDefault();
    }

    /// <summary>A kind of unit as a setting lists it among the choices; set into a setting of the kind, it gives the kind.</summary>
    public class UnitTypeWrapper
    {
        public UnitTypeWrapper(Parser.DeviceInfo.UnitType value) { Value = value; }
        public Parser.DeviceInfo.UnitType Value { get; private set; }
        public override string ToString() { return Value.Id; }
    }

    /// <summary>The setting's value is one of the values the named setting lists.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class VariableValueEnumAttribute : Attribute
    {
        public VariableValueEnumAttribute(string propertyName) { PropertyName = propertyName; }
        public string PropertyName { get; private set; }
    }

    /// <summary>The setting is shown only while the named boolean setting is true.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class VariableBrowsableAttribute : Attribute
    {
        public VariableBrowsableAttribute(string propertyName) { PropertyName = propertyName; }
        public string PropertyName { get; private set; }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    /// <summary>A setting that is a public property of an object.</summary>
    internal class ObjectSettingsProperty : ISettingsProperty
    {
        internal readonly PropertyDescriptor Descriptor;
        internal readonly object Owner;

        public ObjectSettingsProperty(object owner, PropertyDescriptor descriptor, bool readOnly)
        {
            Owner = owner;
            Descriptor = descriptor;
            IsReadOnly = readOnly || descriptor.IsReadOnly;
            var def = descriptor.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
            DefaultValue = def != null ? def.Value
                : descriptor.PropertyType.IsValueType ? Activator.CreateInstance(descriptor.PropertyType) : null;
            Attributes = new SettingsAttributes(descriptor.Attributes.Cast<Attribute>());
        }

        public string Name { get { return Descriptor.Name; } }
        public Type PropertyType { get { return Descriptor.PropertyType; } }
        public bool IsReadOnly { get; private set; }
        public object DefaultValue { get; private set; }
        public SettingsAttributes Attributes { get; private set; }
    }

    internal class ObjectSettingsPropertyValue : ISettingsPropertyValue
    {
        private readonly ObjectSettingsProperty _property;

        public ObjectSettingsPropertyValue(ObjectSettingsProperty property) { _property = property; }

        public ISettingsProperty SettingsProperty { get { return _property; } }

        public object Value
        {
            get { return _property.Descriptor.GetValue(_property.Owner); }
            set
            {
                if (_property.IsReadOnly)
                    throw new InvalidOperationException(string.Format("The setting '{0}' is read-only", _property.Name));
                if (value is UnitTypeWrapper && !_property.PropertyType.IsInstanceOfType(value))
                    value = ((UnitTypeWrapper)value).Value;
                _property.Descriptor.SetValue(_property.Owner, value);
                var unit = _property.Owner as IUnit;
                if (unit != null)
                    unit.SetDirty();
            }
        }
    }

    /// <summary>
    /// Settings over the browsable public properties of configuration units (or of any object): each
    /// property is a setting under its name; the first unit that has a name wins.
    /// </summary>
    public class Settings : ISettings, ISettingsDescriptor
    {
        private readonly IUnit[] _units;
        private readonly Dictionary<string, ISettingsProperty> _properties = new Dictionary<string, ISettingsProperty>();
        private readonly Dictionary<ISettingsProperty, ISettingsPropertyValue> _values = new Dictionary<ISettingsProperty, ISettingsPropertyValue>();

        public Settings(IUnit[] units, IEnumerable<string> readOnlyProperties)
        {
            _units = units.Where(u => u != null).ToArray();
            var readOnly = new HashSet<string>(readOnlyProperties ?? Enumerable.Empty<string>());
            foreach (var unit in _units)
                Add(unit, readOnly);
        }

        public Settings(params IUnit[] units) : this(units, null) { }

        /// <summary>Settings over an object: a unit is kept as that unit, any other object nowhere.</summary>
        public Settings(object obj)
        {
            _units = obj is IUnit ? new[] { (IUnit)obj } : new IUnit[0];
            Add(obj, new HashSet<string>());
        }

        private void Add(object owner, HashSet<string> readOnly)
        {
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(owner, new Attribute[] { BrowsableAttribute.Yes }))
            {
                if (_properties.ContainsKey(pd.Name))
                    continue;
                var property = new ObjectSettingsProperty(owner, pd, readOnly.Contains(pd.Name));
                _properties[pd.Name] = property;
                _values[property] = new ObjectSettingsPropertyValue(property);
            }
        }

        public ISettingsDescriptor SettingsDescriptor { get { return this; } }
        public IDictionary<string, ISettingsProperty> Properties { get { return _properties; } }
        public IDictionary<ISettingsProperty, ISettingsPropertyValue> PropertiesValue { get { return _values; } }
        public bool IsPersistent { get { return _units.Length != 0; } }

        public void Update()
        {
            foreach (var unit in _units)
                unit.Load();
        }

        public void Save()
        {
            foreach (var unit in _units.Where(u => u.IsDirty))
                unit.Save();
        }

        public void ResetToDefault()
        {
            foreach (var pair in _values.Where(p => !p.Key.IsReadOnly))
                pair.Value.Value = pair.Key.DefaultValue;
        }
    }
}
