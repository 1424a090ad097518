/*
 * Stores and loads objects by string key; Deserialize requires a class with a parameterless
 * constructor.
 */
namespace lorvivio.Interfaces
{
    public interface IPersistentStorage
    {
        bool Serialize<T>( string key, T obj ) where T : class;
        T Deserialize<T>( string key ) where T : class, new();
        void Remove( string key );
    }
}
