/*
 * Stores one converted value under a string key of a dictionary, for parameters written as
 * name[key]=value.
 */
using System;
using System.Collections;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    class DictionaryIndexerWrapper : IPropertyWrapper
    {
        private readonly Type _valueType;
        private readonly IDictionary _dictionary;
        private readonly string _indexer;

        public DictionaryIndexerWrapper(Type valueType, IDictionary dictionary, string indexer)
        {
            _valueType = valueType;
            _dictionary = dictionary;
            _indexer = indexer;
        }

        public bool SetValue(string propertyValue)
        {
            if(string.IsNullOrEmpty(propertyValue))
                return false;

            // The value type's TypeConverter turns the text into the dictionary's value type, e.g.
            // "42" into 42 for int values.
            var obj = System.ComponentModel.TypeDescriptor.GetConverter(_valueType).ConvertFromInvariantString(propertyValue);
            // Adds the key if absent or replaces its current value.
            _dictionary[_indexer] = obj;
            return true;
        }
    }
}
