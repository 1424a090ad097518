/*
 * Model object with a type name and a Build method returning an untyped object.
 */
namespace lorvivio.Interfaces
{
    public interface IModelObject
    {
        string TypeName { get; }
        object Build();
    }
}
