using System;

namespace ConfiguratorInterface
{
    /// <summary>
    /// The batch loader is a provider of the batch loaded services.
    /// </summary>
    public interface IBatchLoader
    {
        /// <summary>
        /// Gets an object by using the <paramref name="acquire"/> artifact
        /// to call the actual implementation.
        /// </summary>
        /// <typeparam name="T">The type of an object to get.</typeparam>
        /// <param name="id">The unique identifier of an object to get.</param>
        /// <param name="acquire">The delegate to call when an actual object should be returned.</param>
        /// <returns>The acquired object.</returns>
        T Get<T>(string id, BLAcquireDelegate<T> acquire) where T : class, IDisposable;
    }

    /// <summary>
    /// Declares the delegate to get an object from an underlying storage.
    /// </summary>
    /// <typeparam name="T">The type of an object to get.</typeparam>
    /// <returns>The object to return to a caller of IBatchLoader</returns>
    public delegate T BLAcquireDelegate<T>();
}
