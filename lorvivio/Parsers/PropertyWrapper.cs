/*
 * Sets a property of an object from text, converting it with the TypeConverter of the property's
 * declared type and the invariant culture.
 */
using System.Reflection;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    class PropertyWrapper : IPropertyWrapper
    {
        private readonly object _parent;
        private readonly PropertyInfo _info;
        

        public PropertyWrapper(object parent, PropertyInfo info)
        {
            _parent = parent;
            _info = info;
        }

        public bool SetValue(string propertyValue)
        {
            // Empty or null text sets nothing and returns false. Conversion errors are not caught
            // here.
            if(string.IsNullOrEmpty(propertyValue))
                return false;

            var obj = System.ComponentModel.TypeDescriptor.GetConverter(_info.PropertyType).ConvertFromInvariantString(propertyValue);
            _info.SetValue(_parent, obj);
          
            return true;
        }
    }
}
