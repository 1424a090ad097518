/*
 * Merges one extra range into a sorted sequence of ranges. _rangeCurrent holds the pending range,
 * and inner ranges that intersect or touch it are merged into it. The first inner range that does
 * neither causes TimeRange.Min of the two to be returned. When the inner sequence runs out, the
 * pending range is returned and replaced with VoidRange, which ends the enumeration on the next
 * call.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// объединение списоков интервалов с интервалом
    /// </summary>
    class UnionWithRange : BaseEnum
    {
        /// <summary>
        /// начальное состояние интервала
        /// </summary>
        private readonly TimeRange _rangeInitial;

        /// <summary>
        /// список интервалов
        /// </summary>
        private IEnumerator<TimeRange> _enum;

        /// <summary>
        /// текущий интервал
        /// </summary>
        private TimeRange _rangeCurrent;
        /// <summary>
        /// идентификатор
        /// </summary>
        private Guid _id = Guid.NewGuid();


        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="rangeEnum">список интервалов</param>
        /// <param name="range">интервал</param>
        public UnionWithRange(IEnumerator<TimeRange> rangeEnum, TimeRange range)
        {
            _rangeInitial = range;
            _enum = rangeEnum;
            _rangeCurrent = range;
        }


        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns></returns>
        public override bool MoveNext()
        {
            lock (_lockThis)
            {
                // A returned VoidRange or a range reaching DateTime.MaxValue is final, so the
                // inner sequence is not read further.
                if (_current.HasValue && (_current == TimeRange.VoidRange || _current.Value.End == DateTime.MaxValue))
                {
                    return false;
                }

                while (_enum.MoveNext())
                {
                    var currentExt = _enum.Current;
                    var rangeCurrent = _rangeCurrent;

                    if (TimeRange.AreIntersected(rangeCurrent, currentExt) || TimeRange.AreAdjacent(rangeCurrent, currentExt))
                    {
                        _rangeCurrent = TimeRange.Merge(rangeCurrent, currentExt);
                    }
                    else
                    {
                        _current = TimeRange.Min(rangeCurrent, currentExt);

                        // If the pending range was returned, the inner range becomes the new
                        // pending one. Otherwise the inner range was returned and the pending
                        // range waits for later items.
                        if (rangeCurrent == _current)
                        {
                            _rangeCurrent = currentExt;
                        }

                        return true;
                    }
                }

                _current = _rangeCurrent;
                _rangeCurrent = TimeRange.VoidRange;
                return _current != TimeRange.VoidRange;
            }
        }

        /// <summary>
        /// сбросить
        /// </summary>
        public override void Reset()
        {
            lock (_lockThis)
            {
                base.Reset();
                _enum.Reset();
                // The pending range goes back to the one given in the constructor while the inner
                // sequence starts over.
                _rangeCurrent = _rangeInitial;
            }
        }
    }
}
