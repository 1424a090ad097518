/*
 * Sets a DateTime or nullable DateTime property on a given object from text in the fixed layout
 * yyyyMMddTHHmmss, read with the invariant culture.
 */
using System;
using System.Globalization;
using System.Reflection;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    class DateTimePropertyWrapper : IPropertyWrapper
    {
        private readonly object _parent;
        private readonly PropertyInfo _info;
        

        public DateTimePropertyWrapper(object parent, PropertyInfo info)
        {
            _parent = parent;
            _info = info;
        }

        public bool SetValue(string propertyValue)
        {
            // Empty or null text leaves the property unchanged and reports false.
            if(string.IsNullOrEmpty(propertyValue))
                return false;

            // ParseExact throws FormatException for any other layout; no false is returned for
            // that case.
            var obj = DateTime.ParseExact(propertyValue, "yyyyMMddTHHmmss", CultureInfo.InvariantCulture);

            _info.SetValue(_parent, obj);
          
            return true;
        }
    }
}
