/*
 * Store of model objects keyed by string id; Add and Remove report success as a bool, which the
 * create and delete commands turn into errors.
 */
using System.Collections.Generic;

namespace lorvivio.Interfaces
{
    public interface IModelObjectContainer
    {
        bool Add( string id, IModelObject model );
        bool Remove( string id );
        IModelObject Pop(string id);
        IEnumerable<KeyValuePair<string, IModelObject>> Objects { get; }
    }
}
