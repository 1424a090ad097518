/*
 * Caches disposable objects by string id, but only while the loader is activated. Activation is
 * counted, so nested Activate and Deactivate pairs keep caching on until the last Deactivate. At
 * that point the store is swapped for an empty one under the lock, and the old entries are
 * disposed after the lock is released. Get returns null while inactive and otherwise calls acquire
 * at most once per id per activation period.
 */
using System;
using System.Collections.Generic;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl
{
    class BatchLoader : IBatchLoader
    {
        #region Private members
        /// <summary>
        /// Holds, for each id, the result of its first acquire call in the current activation
        /// period; it is replaced as a whole rather than cleared.
        /// </summary>
        Dictionary<string, IDisposable> _batchLoadStore;
        /// <summary>
        /// Caching is on while this is above zero.
        /// </summary>
        int _activationCounter;

        /// <summary>
        /// Guards both the store and the counter.
        /// </summary>
        readonly object _lockThis = new object();
        #endregion
        #region Constructor
        public BatchLoader()
        {
            _batchLoadStore = new Dictionary<string, IDisposable>();
        }
        #endregion
        #region Activation
        public void Activate()
        {
            ngp.Common.Logging.Log.Info("[BatchLoader] Activated!");

            lock (_lockThis)
            {
                ++_activationCounter;
            }
        }

        public void Deactivate()
        {
            ngp.Common.Logging.Log.Info("[BatchLoader] Deactivated!");

            var disposableObjects = (Dictionary<string, IDisposable>) null;

            lock (_lockThis)
            {
                if (isActivated)
                {
                    --_activationCounter;
                    // Only the call that brings the count from 1 to 0 takes the store. For
                    // example, two Activate calls and then one Deactivate leave the count at 1 and
                    // the cache intact.
                    if (!isActivated)
                    {
                        disposableObjects = _batchLoadStore;
                        _batchLoadStore = new Dictionary<string, IDisposable>();
                    }
                }
            }

            // Disposal runs after the lock is released, so Get and Activate do not wait on Dispose
            // calls.
            if (disposableObjects != null)
            {
                foreach (IDisposable value in disposableObjects.Values)
                {
                    // Entries can be null because a null result from acquire is stored before the
                    // type check.
                    if (value != null)
                        value.Dispose();
                }
            }
        }

        #endregion
        #region Private properties
        bool isActivated
        {
            get { return  _activationCounter > 0; }
        }
        #endregion
        #region IBatchLoader Members

        public T Get<T>(string id, BLAcquireDelegate<T> acquire)
            where T : class, IDisposable
        {
            T result;
            lock (_lockThis)
            {
                if (!isActivated)
                {
                    result = default(T);
                    return result;
                }

                IDisposable data;
                // acquire runs inside the lock, so concurrent Get calls wait for it.
                if (!_batchLoadStore.TryGetValue(id, out data))
                    _batchLoadStore[id] = data = acquire();

                // A null result or a different type under the same id throws here; a stored null
                // makes every later Get for that id throw until the store is replaced.
                if (!(data is T))
                    throw new ApplicationException("Inconsistent value type");

                result = (T)data;
            }

            return result;
        }

        #endregion
    }
}
