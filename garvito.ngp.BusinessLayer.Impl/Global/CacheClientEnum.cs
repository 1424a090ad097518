using System;
using System.Collections;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// клиент кэширующего списка интервалов
    /// </summary>
    class CacheClientEnum : IEnumerator<TimeRange>
    {
        /// <summary>
        /// идентификатор клиента
        /// </summary>
        private readonly Guid _id;

        /// <summary>
        /// кэшируемый список интервалов
        /// </summary>
        private CachedEnum _cache;

        /// <summary>
        /// текущий период
        /// </summary>
        private TimeRange? _current;

        /// <summary>
        /// замок
        /// </summary>
        private object _lockThis = new object();

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="cache">кэшируемый список интервалов</param>
        public CacheClientEnum(CachedEnum cache)
        {
            _id = Guid.NewGuid();
            _cache = cache;
        }


        /// <summary>
        /// текущий период
        /// </summary>
        public TimeRange Current
        {
            get
            {
                lock (_lockThis)
                {
                    if (_current.HasValue)
                    {
                        return _current.Value;
                    }

                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// утилизация ресурсов
        /// </summary>
        public void Dispose()
        {
            _cache.Dispose();
        }

        /// <summary>
        /// текущий период
        /// </summary>
        object IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            lock (_lockThis)
            {
                _current = _cache.MoveNext(_id);
                return _current.HasValue;
            }
        }

        /// <summary>
        /// сбросить
        /// </summary>
        public void Reset()
        {
            _cache.Reset();
        }
    }
}
