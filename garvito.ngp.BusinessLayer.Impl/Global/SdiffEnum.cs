/*
 * Yields the ranges covered by exactly one of two sorted range sequences. It does this by
 * intersecting the union of both inputs with the union of their complements. MoveNext, Current,
 * Reset and Dispose are forwarded to that composition.
 */
using System.Collections;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// разность списков интервалов
    /// </summary>
    class SdiffEnum : IEnumerator<TimeRange>
    {
        /// <summary>
        /// реализация
        /// </summary>
        private IEnumerator<TimeRange> _impl;

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="lhs">уменьшаемое</param>
        /// <param name="rhs">вычитаемое</param>
        public SdiffEnum(IEnumerator<TimeRange> lhs, IEnumerator<TimeRange> rhs)
        {
            // Each input is read by two branches, so it is wrapped in a CachedEnum and each branch
            // reads through its own CacheClientEnum. Both branches then see the same items, while
            // each input advances only once per item.
            var leftCached = new CachedEnum(lhs);
            var rightCached = new CachedEnum(rhs);

            IEnumerator<TimeRange> un = new UnionEnum(new CacheClientEnum(leftCached), new CacheClientEnum(rightCached));
            IEnumerator<TimeRange> leftNeg = new NegationEnum(new CacheClientEnum(leftCached));
            IEnumerator<TimeRange> rightNeg = new NegationEnum(new CacheClientEnum(rightCached));
            IEnumerator<TimeRange> neg = new UnionEnum(leftNeg, rightNeg);

            _impl = new IntersectionEnum(un, neg);
        }


        /// <summary>
        /// последний интервал
        /// </summary>
        public TimeRange Current
        {
            get { return _impl.Current; }
        }

        /// <summary>
        /// утилизация ресурсов
        /// </summary>
        public void Dispose()
        {
            _impl.Dispose();
        }

        /// <summary>
        /// последний интервал
        /// </summary>
        object IEnumerator.Current
        {
            get { return _impl.Current; }
        }

        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            return _impl.MoveNext();
        }

        /// <summary>
        /// сбросить
        /// </summary>
        public void Reset()
        {
            _impl.Reset();
        }
    }
}
