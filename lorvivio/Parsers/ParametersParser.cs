/*
 * Applies the parameters of a ParsedCommandResult to an object's properties through reflection.
 * Parse walks each dotted parameter name down the object graph with findProperty.
 * createPropertyWrapper then picks an IPropertyWrapper by the target property's type: model
 * object, collection of model objects, indexed or appended collection, DateTime, or a plain
 * converted value. Model objects are fetched from the injected IModelObjectContainer. The returned
 * flag tells whether anything was set, with extra rules for an empty parameter list and an Id
 * property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using garvito.ngp.Common.Logging;
using lorvivio.Attributes;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    [Export]
    public class ParametersParser
    {
        // ReSharper disable FieldCanBeMadeReadOnly.Local
        private IModelObjectContainer _modelObjectContainer;
        // ReSharper restore FieldCanBeMadeReadOnly.Local

        [ImportingConstructor]
        public ParametersParser(IModelObjectContainer modelObjectContainer)
        {
            _modelObjectContainer = modelObjectContainer;
        }

        public bool Parse(ParsedCommandResult parsedCommand, object result)
        {
            bool hasSettedParameters = false;
            // Unknown names are only logged, so one bad parameter does not stop the rest from
            // being set.
            foreach(ParameterDescriptor pd in parsedCommand.Parameters)
            {
                IPropertyWrapper pw = findProperty(result, pd);

                if(pw != null)
                    hasSettedParameters |= pw.SetValue(pd.Value);
                else
                    Log.Warn("Property '{0}' is not supported for users", pd.Name.ToString());
            }

            // Если нет параметров вообще, проверяем, разрешено ли.
            if (parsedCommand.Parameters.Count == 0)
            {
                // This replaces whatever the loop produced. The attribute is looked for on the
                // runtime type only, not inherited, because the second argument is false.
                hasSettedParameters = result.GetType().GetCustomAttributes(typeof (AllowEmptyParameterList), false).Any();
            }

            // A public Id property is filled from ObjectId, and the flag becomes true even when
            // ObjectId is empty and nothing is written. For such types Parse returns true.
            var prop = result.GetType().GetProperty("Id");
            if (prop != null)
            {
                var pw = new PropertyWrapper(result, prop);
                pw.SetValue(parsedCommand.ObjectId);
                hasSettedParameters = true;
            }

            return hasSettedParameters;
        }

        public IEnumerable<string> GetParameterList<T>()
        {
            // Lists the public property names of T, without descending into nested objects.
            return typeof (T).GetProperties().Select(pi => pi.Name).ToList();
        }

        private IPropertyWrapper findProperty(object parent, ParameterDescriptor pd)
        {
            object retObject = parent;

            // Walks the name parts. For Settings[main].Port it reads Settings, looks up key "main"
            // when that value is a dictionary, then builds the wrapper for Port on the result.
            for(int ind = 0; ind < pd.Name.ParsedName.Count; ind++)
            {
                ParameterNameElement namePart = pd.Name.ParsedName[ind];

                // Lookup is by exact public name, so names are case-sensitive here.
                PropertyInfo pi = retObject.GetType().GetProperty(namePart.Name);
                if(pi == null)
                    return null;

                if(ind == pd.Name.ParsedName.Count - 1)
                {
                    // The last part's indexer goes to the wrapper instead of being used for
                    // navigation.
                    return createPropertyWrapper(retObject, pi, namePart);
                }

                retObject = pi.GetValue(retObject, null);
                if(retObject == null)
                    return null;
                // On an intermediate part the indexer is used only for a dictionary or list value.
                // Otherwise it is ignored and the walk continues on the property value itself.
                if(retObject is IDictionary)
                {
                    IDictionary dictionary = retObject as IDictionary;
                    // The key must already exist; intermediate steps never create entries.
                    if(string.IsNullOrEmpty(namePart.Indexer) || !dictionary.Contains(namePart.Indexer))
                        return null;
                    retObject = dictionary[namePart.Indexer];
                }
                else if(retObject is IList)
                {
                    IList list = retObject as IList;

                    int indexNum;
                    if (!int.TryParse(namePart.Indexer, out indexNum) || indexNum < 0 || indexNum >= list.Count)
                        return null;

                    retObject = list[indexNum];
                }
            }

            // Reached only when the name has no parts.
            return null;
        }

        private IPropertyWrapper createPropertyWrapper(object obj, PropertyInfo info, ParameterNameElement namePart)
        {
            // The checks run in this order, so a type that is both a model object and a collection
            // gets the model-object wrapper.
            if(typeof (IModelObject).IsAssignableFrom(info.PropertyType))
            {
                return new ModelObjectPropertyWrapper(obj, info, _modelObjectContainer);
            }
            if(typeof (ICollection).IsAssignableFrom(info.PropertyType))
            {
                var collectionObj = info.GetValue(obj, null);
                // Element types come from the generic arguments of the collection value's runtime
                // type, so a non-generic collection is rejected.
                Type[] types = collectionObj.GetType().GetGenericArguments();
                if(!types.Any())
                {
                    Log.Debug("Property '{0}' doesn't implement generic list or dictionary interface", info.Name);
                    return null;
                }

                // types[0] is the list element type, or the key type for a dictionary.
                if(typeof (IModelObject).IsAssignableFrom(types[0]))
                {
                    var collection = collectionObj as IList;
                    if(collection == null)
                    {
                        Log.Debug("Property '{0}' doesn't implement IList", info.Name);
                        return null;
                    }

                    return new ModelObjectCollectionPropertyWrapper(collection, _modelObjectContainer, namePart.Indexer);
                }
                else
                {
                    if(!string.IsNullOrEmpty(namePart.Indexer))
                    {
                        // A dictionary needs two generic arguments; its value type, types[1],
                        // drives conversion.
                        if (types.Count() > 1 && collectionObj is IDictionary)
                        {
                            return new DictionaryIndexerWrapper(types[1], collectionObj as IDictionary, namePart.Indexer);
                        }
                        else if (collectionObj is IList)
                        {
                            int index;
                            // List indexers must be numeric; the range is checked later by
                            // ListIndexerWrapper.
                            if (!int.TryParse(namePart.Indexer, out index))
                            {
                                Log.Debug("Property '{0}' has non-numeric list indexer", info.Name);
                                return null;
                            }
                            return new ListIndexerWrapper(types[0], collectionObj as IList, index);
                        }
                    }

                    {
                        // Without an indexer a list gets values appended. A dictionary without an
                        // indexer falls through to null.
                        if (collectionObj is IList)
                        {
                            return new ListWrapper(types[0], collectionObj as IList);
                        }
                    }
                    
                }

                Log.Debug("Property '{0}' doesn't implement supported collection type or indexer is not set", info.Name);
                return null;
            }

            // Both DateTime and DateTime? use the fixed-layout wrapper.
            if (info.PropertyType == typeof (DateTime) || info.PropertyType == typeof (DateTime?))
            {
                return new DateTimePropertyWrapper(obj, info);
            }

            // Anything else is converted with the property type's TypeConverter.
            return new PropertyWrapper(obj, info);
        }
    }
}
