using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// объединения списков интервалов
    /// </summary>
    class UnionEnum : BaseEnum
    {
        /// <summary>
        /// левый список
        /// </summary>
        private IEnumerator<TimeRange> _lhs;

        /// <summary>
        /// правый список
        /// </summary>
        private IEnumerator<TimeRange> _rhs;


        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="lhs">левый список</param>
        /// <param name="rhs">правый список</param>
        public UnionEnum(IEnumerator<TimeRange> lhs, IEnumerator<TimeRange> rhs)
        {
            _lhs = lhs;
            _rhs = rhs;
        }


        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns>Если нул или пуст — false  иначе true</returns>
        public override bool MoveNext()
        {
            lock (_lockThis)
            {
                //если перечисление уже закончено - дальше не идти
                if (_current == TimeRange.VoidRange)
                {
                    return false;
                }

                //лёвый проход
                TimeRange? lhsCurrent = null;

                if (_lhs.MoveNext())
                {
                    lhsCurrent = _lhs.Current;
                    _rhs = new UnionWithRange(_rhs, lhsCurrent.Value);
                }

                //правый проход
                TimeRange? rhsCurrent = null;

                if (_rhs.MoveNext())
                {
                    rhsCurrent = _rhs.Current;
                }

                //если оба не нул - сложить
                if (lhsCurrent.HasValue && rhsCurrent.HasValue)
                {
                    if (lhsCurrent == rhsCurrent)
                    {
                        //значения равны всегда слева
                        _current = lhsCurrent;
                    }
                    else if (TimeRange.AreIntersected(lhsCurrent.Value, rhsCurrent.Value))
                    {
                        //если пересекаются - левую склеивать с правой
                        _rhs = new UnionWithRange(_rhs, rhsCurrent.Value);
                        return MoveNext();
                    }
                    else
                    {
                        _current = rhsCurrent;
                    }
                }
                    //если правый нул - лево
                else if (lhsCurrent.HasValue)
                {
                    _current = lhsCurrent;
                }
                    //если левый нул - право
                else if (rhsCurrent.HasValue)
                {
                    _current = rhsCurrent;
                }
                    //если оба нул - пустой интервал
                else
                {
                    _current = TimeRange.VoidRange;
                }

                //проверить на пустоту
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
                _lhs.Reset();
                _rhs.Reset();
            }
        }
    }
}
