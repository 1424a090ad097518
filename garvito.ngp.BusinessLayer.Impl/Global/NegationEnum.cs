/*
 * Produces the gaps between the ranges of a sorted inner enumerator, that is, its complement on
 * the timeline. Init builds the gap before the first inner range. DoMoveNext builds the gap
 * between the previous inner range, kept in _originPrev, and the next one, ending with an open gap
 * after the last. A Begin of DateTime.MinValue means unlimited on the left; an End of MinValue or
 * MaxValue means unlimited on the right. Example: inner ranges 1–3 and 5–7 give MinValue–1, 3–5
 * and an open range from 7.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// дополнение к списку интервалов
    /// </summary>
    class NegationEnum : BaseEnum
    {
        /// <summary>
        /// список интервалов
        /// </summary>
        private IEnumerator<TimeRange> _innerEnum;

        /// <summary>
        /// предыдущий интервал
        /// </summary>
        private TimeRange _originPrev;


        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="innerEnum">список интервалов</param>
        public NegationEnum(IEnumerator<TimeRange> innerEnum)
        {
            _innerEnum = innerEnum;
        }


        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns></returns>
        public override bool MoveNext()
        {
            lock (_lockThis)
            {
                if (_current.HasValue)
                {
                    return DoMoveNext();
                }

                Init();
                return IsCorrect(_current);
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
                _innerEnum.Reset();
            }
        }

        /// <summary>
        /// инициализировать
        /// </summary>
        private void Init()
        {
            lock (_lockThis)
            {
                if (!_innerEnum.MoveNext())
                {
                    // An empty inner sequence has the whole timeline as its complement.
                    _current = Infinity;
                    return;
                }

                _originPrev = _innerEnum.Current;

                // An inner range covering everything leaves no gap at all. A range open on the
                // left has no gap before it, so enumeration starts with the gap after it.
                if (IsInfinity(_originPrev))
                {
                    _current = End;
                }
                else if (IsLeftUnlimited(_originPrev))
                {
                    // _current is still null here, so DoMoveNext skips its end checks. Its return
                    // value is ignored because MoveNext tests IsCorrect(_current) instead.
                    DoMoveNext();
                }
                else
                {
                    _current = new TimeRange(DateTime.MinValue, _originPrev.Begin);
                }
            }
        }

        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns></returns>
        private bool DoMoveNext()
        {
            lock (_lockThis)
            {
                if (_current.HasValue)
                {
                    if (IsEnd(_current))
                    {
                        return false;
                    }

                    // Nothing can follow an open-ended gap, so End is stored and later calls stop
                    // at the IsEnd check.
                    if (IsRightUnlimited(_current))
                    {
                        _current = End;
                        return false;
                    }
                }

                if (_innerEnum.MoveNext())
                {
                    var currentExt = _innerEnum.Current;
                    _current = new TimeRange(_originPrev.End, currentExt.Begin);
                    _originPrev = currentExt;
                }
                else
                {
                    if (IsEnd(_originPrev))
                    {
                        return false;
                    }

                    if (IsRightUnlimited(_originPrev))
                    {
                        _current = End;
                        return false;
                    }

                    // The trailing gap uses MinValue as its end, which IsRightUnlimited treats as
                    // open, so the following call finishes the enumeration.
                    _current = new TimeRange(_originPrev.End, DateTime.MinValue);
                }

                return true;
            }
        }
    }
}
