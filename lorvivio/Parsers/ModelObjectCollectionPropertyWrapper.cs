/*
 * Fills a list of model objects from ids, fetching each object through IModelObjectContainer.Pop.
 * Without an indexer, the text is a comma-separated id list that replaces the whole list content.
 * With an indexer, the text is one id placed at that position. Failures are reported as false, and
 * the indexed path also logs a warning.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common.Logging;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    class ModelObjectCollectionPropertyWrapper : IPropertyWrapper
    {
        private readonly IList _collection;
        private readonly IModelObjectContainer _container;
        private readonly string _indexer;

        public ModelObjectCollectionPropertyWrapper(IList collection, IModelObjectContainer container, string indexer)
        {
            _collection = collection;
            _container = container;
            _indexer = indexer;
        }

        public bool SetValue(string propertyValue)
        {
            // Any non-empty indexer selects the single-element path, even a non-numeric one, which
            // setIndexedValue then rejects.
            if(!string.IsNullOrEmpty(_indexer)) return setIndexedValue(propertyValue);

            var idsValue = propertyValue.Split(',').Select(typeName => typeName.Trim()).ToList();
            var modelObjects = new List<IModelObject>();
            foreach(var id in idsValue)
            {
                // All ids are resolved before the list is touched. An id for which Pop returns
                // null gives false, and the list keeps its old items.
                var obj = _container.Pop(id);
                if(obj == null)
                    return false;
                modelObjects.Add(obj);
            }

            // Clears the list by removing from the front, then adds the fetched objects in the
            // order of the ids.
            while(_collection.Count > 0)
            {
                _collection.RemoveAt(0);
            }

            foreach(var obj in modelObjects)
            {
                _collection.Add(obj);
            }
            return true;
        }

        private bool setIndexedValue(string value)
        {
            int indexNumber;
            // The index must parse as an int and name an existing slot; with 2 items, both "2" and
            // "x" are rejected.
            if(!int.TryParse(_indexer, out indexNumber) || indexNumber < 0 || indexNumber >= _collection.Count)
            {
                Log.Warn("Can't set model object '{0}' to collection. Wrong index '{1}' passed", value, _indexer);
                return false;
            }
            
            var obj = _container.Pop(value);
            if(obj == null)
            {
                Log.Warn("Can't find model object '{0}'", value);
                return false;
            }
            
            _collection[indexNumber] = obj;
            return true;
        }
    }
}
