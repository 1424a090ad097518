/*
 * Appends comma-separated values to a list, converting each with the TypeConverter of the element
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    class ListWrapper : IPropertyWrapper
    {
        private readonly TypeConverter _converter;
        private readonly IList _collection;

        public ListWrapper(Type valueType, IList collection)
        {
            _converter = TypeDescriptor.GetConverter(valueType);
            _collection = collection;
        }

        public bool SetValue(string propertyValue)
        {
            if(string.IsNullOrEmpty(propertyValue))
                return false;

            // Items are trimmed and all are converted before any is added. "1, 2,3" appends 1, 2
            // and 3; if the converter throws on one item, nothing is added.
            foreach(var obj in propertyValue.Split(',').Select(typeName => _converter.ConvertFromInvariantString(typeName.Trim())).ToList())
            {
                // Existing elements stay, and the new values go after them.
                _collection.Add(obj);
            }
            return true;
        }
    }
}
