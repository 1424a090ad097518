/*
 * Lets several readers walk one enumerator of time ranges, each reader identified by a Guid with
 * its own position. Items are pulled from the wrapped enumerator only when a reader goes past the
 * end of the cache. As a result, all readers see the same sequence and the wrapped enumerator
 * advances once per item.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// кэшируемый список интервалов
    /// </summary>
    class CachedEnum : IDisposable
    {
        /// <summary>
        /// список
        /// </summary>
        private IEnumerator<TimeRange> _impl;

        /// <summary>
        /// указатели на элементы
        /// </summary>
        private Dictionary<Guid, int> _indexes = new Dictionary<Guid, int>();

        /// <summary>
        /// кэш
        /// </summary>
        private List<TimeRange> _cache = new List<TimeRange>();

        /// <summary>
        /// замок
        /// </summary>
        private object _lockThis = new object();

        /// <summary>
        /// утилизация ресурсов
        /// </summary>
        private bool _disposed;


        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="impl">список</param>
        public CachedEnum(IEnumerator<TimeRange> impl)
        {
            _impl = impl;
        }


        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns></returns>
        public TimeRange? MoveNext(Guid client)
        {
            lock (_lockThis)
            {
                if (!_indexes.ContainsKey(client))
                {
                    // A new client starts at -1, so the pre-increment gives index 0 on its first
                    // call.
                    _indexes[client] = -1;
                }

                var index = ++_indexes[client];

                // Example: after client A has read items 0 and 1, client B's first call gets item
                // 0 from the cache without touching the wrapped enumerator.
                if (_cache.Count <= index)
                {
                    if (!_impl.MoveNext())
                    {
                        return null;
                    }

                    _cache.Add(_impl.Current);
                }

                return _cache[index];
            }
        }

        /// <summary>
        /// сбросить
        /// </summary>
        public void Reset()
        {
            // Reset affects every client: all positions and cached items are dropped and the
            // wrapped enumerator starts over.
            lock (_lockThis)
            {
                _impl.Reset();
                _indexes.Clear();
                _cache.Clear();
            }
        }

        /// <summary>
        /// утилизация ресурсов
        /// </summary>
        public void Dispose()
        {
            lock (_lockThis)
            {
                // Several CacheClientEnum readers share one instance and each one disposes it, so
                // only the first call disposes the wrapped enumerator.
                if (_disposed)
                {
                    return;
                }

                _impl.Dispose();
                _disposed = true;
            }
        }
    }
}
