using System.Collections;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// пересечение списков интервалов
    /// </summary>
    class IntersectionEnum : IEnumerator<TimeRange>
    {
        /// <summary>
        /// реализация списка интерваов
        /// </summary>
        private IEnumerator<TimeRange> _impl;

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="lhs">левый список интервалов</param>
        /// <param name="rhs">правый список интервалов</param>
        public IntersectionEnum(IEnumerator<TimeRange> lhs, IEnumerator<TimeRange> rhs)
        {
            var un = new UnionEnum(new NegationEnum(lhs), new NegationEnum(rhs));
            _impl = new NegationEnum(un);
        }


        /// <summary>
        /// текущий период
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
