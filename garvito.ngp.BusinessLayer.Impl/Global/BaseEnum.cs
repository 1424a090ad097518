using System;
using System.Collections;
using System.Collections.Generic;


namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// базовый класс
    /// </summary>
    abstract class BaseEnum : IEnumerator<TimeRange>
    {
        /// <summary>
        /// бесконечность
        /// </summary>
        protected static TimeRange Infinity = new TimeRange(DateTime.MinValue, DateTime.MaxValue);

        /// <summary>
        /// конец
        /// </summary>
        protected static TimeRange End = TimeRange.VoidRange;

        /// <summary>
        /// текущий период
        /// </summary>
        protected TimeRange? _current;

        /// <summary>
        /// замок
        /// </summary>
        protected object _lockThis;

        /// <summary>
        /// конструктор
        /// </summary>
        public BaseEnum()
        {
            _current = null;
            _lockThis = new object();
        }


        /// <summary>
        /// текущий период
        /// </summary>
        public virtual TimeRange Current
        {
            get
            {
                lock (_lockThis)
                {
                    if (IsCorrect(_current))
                    {
                        return _current.Value;
                    }

                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// сбросить
        /// </summary>
        public virtual void Reset()
        {
            lock (_lockThis)
            {
                _current = null;
            }
        }

        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns></returns>
        public abstract bool MoveNext();

        /// <summary>
        /// утилизация ресурсов
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// текущий период
        /// </summary>
        object IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// проверить период на корректность
        /// </summary>
        /// <param name="value">период</param>
        /// <returns></returns>
        protected static bool IsCorrect(TimeRange? value)
        {
            return value.HasValue && value != End;
        }

        /// <summary>
        /// проверить период на бесконечность
        /// </summary>
        /// <param name="limit">период</param>
        protected void CheckLimit(DateTime limit)
        {
            lock (_lockThis)
            {
                if (!_current.HasValue)
                {
                    return;
                }

                if (_current.Value.Begin >= limit)
                {
                    _current = End;
                }
                else if (_current.Value.End > limit)
                {
                    _current = new TimeRange(_current.Value.Begin, DateTime.MinValue);
                }
            }
        }


        /// <summary>
        /// проверить период на бесконечность
        /// </summary>
        /// <param name="r">период</param>
        /// <returns></returns>
        protected static bool IsInfinity(TimeRange r)
        {
            return Infinity == r;
        }

        /// <summary>
        /// проверить период на бесконечность
        /// </summary>
        /// <param name="r">период</param>
        /// <returns></returns>
        protected static bool IsInfinity(TimeRange? r)
        {
            return r.HasValue && IsInfinity(r.Value);
        }

        /// <summary>
        /// проверить период на конец
        /// </summary>
        /// <param name="r">период</param>
        /// <returns></returns>
        protected static bool IsEnd(TimeRange r)
        {
            return End == r;
        }

        /// <summary>
        /// проверить период на конец
        /// </summary>
        /// <param name="r">период</param>
        /// <returns></returns>
        protected static bool IsEnd(TimeRange? r)
        {
            return r.HasValue && IsEnd(r.Value);
        }

        /// <summary>
        /// проверить период на левую ограниченность
        /// </summary>
        /// <param name="r">период</param>
        /// <returns></returns>
        protected static bool IsLeftUnlimited(TimeRange r)
        {
            return r.Begin == DateTime.MinValue;
        }

        /// <summary>
        /// проверить период на левую ограниченность
        /// </summary>
        /// <param name="r">период</param>
        /// <returns></returns>
        protected static bool IsLeftUnlimited(TimeRange? r)
        {
            return r.HasValue && IsLeftUnlimited(r.Value);
        }

        /// <summary>
        /// проверить период на правую ограниченность
        /// </summary>
        /// <param name="r">период</param>
        /// <returns></returns>
        protected static bool IsRightUnlimited(TimeRange r)
        {
            return r.End == DateTime.MinValue || r.End == DateTime.MaxValue;
        }

        /// <summary>
        /// проверить период на правую ограниченность
        /// </summary>
        /// <param name="r">период</param>
        /// <returns></returns>
        protected static bool IsRightUnlimited(TimeRange? r)
        {
            return r.HasValue && IsRightUnlimited(r.Value);
        }
    }
}
