/*
 * Sets a model-object property on a given object to whatever IModelObjectContainer.Pop returns for
 * the given text.
 */
using System.Reflection;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    class ModelObjectPropertyWrapper : IPropertyWrapper
    {
        private readonly object _parent;
        private readonly PropertyInfo _info;
        private readonly IModelObjectContainer _container;


        public ModelObjectPropertyWrapper(object parent, PropertyInfo info, IModelObjectContainer container)
        {
            _parent = parent;
            _info = info;
            _container = container;
        }

        public bool SetValue(string propertyValue)
        {
            // There is no empty-text check here; Pop's result alone decides. Null leaves the
            // property unchanged and gives false.
            var obj = _container.Pop(propertyValue);
            if(obj == null)
                return false;
         
            _info.SetValue(_parent, obj);

            return true;
        }
    }
}
