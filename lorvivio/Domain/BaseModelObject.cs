/*
 * Abstract base for model objects: subclasses implement Build, and TypeName reports the runtime
 * class name.
 */
using lorvivio.Interfaces;

namespace lorvivio.Domain
{
    public abstract class BaseModelObject : IModelObject
    {
        public abstract object Build();

        public string TypeName
        {
            get { return this.GetType().Name; }
        }
    }
}
