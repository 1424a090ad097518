/*
 * Replaces one element of a list at a numeric index with a value converted from text, for
 * parameters written as name[index]=value.
 */
using System;
using System.Collections;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    class ListIndexerWrapper : IPropertyWrapper
    {
        private readonly Type _valueType;
        private readonly IList _list;
        private readonly int _indexer;

        public ListIndexerWrapper(Type valueType, IList list, int indexer)
        {
            _valueType = valueType;
            _list = list;
            _indexer = indexer;
        }

        public bool SetValue(string propertyValue)
        {
            if(string.IsNullOrEmpty(propertyValue))
                return false;

            var obj = System.ComponentModel.TypeDescriptor.GetConverter(_valueType).ConvertFromInvariantString(propertyValue);
            // Only existing slots can be replaced. For a list of 3 items, index 3 returns false
            // and nothing is added; conversion has already run by this point.
            if (_indexer < 0 || _indexer >= _list.Count)
                return false;
            _list[_indexer] = obj;
            return true;
        }
    }
}
