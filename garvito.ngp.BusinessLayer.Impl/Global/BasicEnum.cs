/*
 * Enumerates the recurring time ranges of a TimezoneBasic zone from a start time up to a limit.
 * The zone's Start fields fix cycle boundaries: a cycle runs from the last boundary at or before a
 * point to the first boundary after it. Inside a cycle, ranges of the zone's Length repeat every
 * Period, or occur once per cycle when Period is zero. Init finds the first range, DoMoveNext
 * steps forward and calls ShiftCycle when a step leaves the cycle, and CheckLimit clips every
 * result. Nested locks on _lockThis are allowed because Monitor locks are reentrant.
 */
using System;
using garvito.ngp.BusinessLayer.Global;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// базовый список интервалов
    /// </summary>
    class BasicEnum : BaseEnum
    {
        /// <summary>
        /// зона
        /// </summary>
        private readonly TimezoneBasic _zone;

        /// <summary>
        /// начало
        /// </summary>
        private readonly DateTime _start;

        /// <summary>
        /// конец
        /// </summary>
        private readonly DateTime _limit;

        /// <summary>
        /// цикл
        /// </summary>
        private TimeRange _cycle;


        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="zone">зона</param>
        /// <param name="start">начало</param>
        /// <param name="limit">конец</param>
        public BasicEnum(TimezoneBasic zone, DateTime start, DateTime limit)
        {
            _zone = zone;
            _start = start;
            _limit = limit;
            // Reset leaves no current range and a void cycle, so the first MoveNext runs Init.
            Reset();
        }

        /// <summary>
        /// перейти к следующему интервалу
        /// </summary>
        /// <returns></returns>
        public override bool MoveNext()
        {
            lock (_lockThis)
            {
                if (!_current.HasValue)
                {
                    return Init();
                }

                // VoidRange is the End marker that CheckLimit stores once a range begins at or
                // after the limit.
                if (TimeRange.VoidRange == _current)
                {
                    return false;
                }

                return DoMoveNext();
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
                _cycle = TimeRange.VoidRange;
            }
        }

        /// <summary>
        /// инициализировать
        /// </summary>
        /// <returns></returns>
        private bool Init()
        {
            lock (_lockThis)
            {
                // A zero Length yields nothing. A Length at least as large as a non-zero Period
                // would make consecutive ranges touch or overlap, so both cases end the
                // enumeration at once.
                if (TimeSpan.Zero == _zone.Length)
                {
                    return false;
                }

                if (_zone.Period != TimeSpan.Zero && _zone.Length >= _zone.Period)
                {
                    return false;
                }

                // The first cycle runs from the lower boundary at or before _start to the upper
                // boundary strictly after it; GetBoundary shows a worked example.
                _cycle = new TimeRange(GetBoundary(_start, EBoundaries.Lower), GetBoundary(_start, EBoundaries.Upper));

                // When Length covers the whole non-empty cycle, the range is built from the cycle
                // begin alone instead of with a fixed length.
                if (!_cycle.Empty && _zone.Length >= _cycle.End - _cycle.Begin)
                {
                    _current = new TimeRange(_cycle.Begin);
                }
                else
                {
                    _current = GetCurrent();
                }

                // CheckLimit turns a range that begins at or after _limit into End. It gives a
                // range crossing _limit an end of DateTime.MinValue, which IsRightUnlimited treats
                // as final, so the next DoMoveNext returns false.
                CheckLimit(_limit);
                return IsCorrect(_current);
            }
        }

        /// <summary>
        /// получить период
        /// </summary>
        /// <returns></returns>
        private TimeRange? GetCurrent()
        {
            lock (_lockThis)
            {
                // If _start lies inside the first range of the cycle, that range is used even
                // though it begins before _start.
                if (_start < _cycle.Begin + _zone.Length)
                {
                    return new TimeRange(_cycle.Begin, _zone.Length);
                }

                // With no period there is one range per cycle. When _start is already past it, the
                // range of the next cycle is taken; an empty cycle gives no range.
                if (TimeSpan.Zero == _zone.Period)
                {
                    if (_cycle.Empty)
                    {
                        return null;
                    }

                    ShiftCycle();
                    return new TimeRange(_cycle.Begin, _zone.Length);
                }

                // Rounds _start down to a whole number of periods from the cycle begin. Example:
                // the cycle begins at 10:00, Period is 15 min, Length is 5 min and _start is
                // 10:37. The offset is 37 min and 37 mod 15 is 7, so the range begins at 10:30
                // with length 5 min.
                var timeWithCycleOffset = _start - _cycle.Begin;
                var currentStartWithOffset = new DateTime(_start.Ticks - timeWithCycleOffset.Ticks%_zone.Period.Ticks);
                return new TimeRange(currentStartWithOffset, _zone.Length);
            }
        }

        /// <summary>
        /// выполнить шаг
        /// </summary>
        /// <returns></returns>
        private bool DoMoveNext()
        {
            lock (_lockThis)
            {
                if (IsRightUnlimited(_current))
                {
                    return false;
                }

                TimeRange? tentativeNext = null;

                if (_zone.Period != TimeSpan.Zero)
                {
                    tentativeNext = _current.Value + _zone.Period;
                }

                // A candidate one Period after the current range is kept only while a non-empty
                // cycle contains it. Otherwise, including when Period is zero, the next cycle is
                // entered and its first range is used.
                if (!_cycle.Empty)
                {
                    if (!tentativeNext.HasValue || !_cycle.Contains(tentativeNext.Value))
                    {
                        ShiftCycle();
                        tentativeNext = new TimeRange(_cycle.Begin, _zone.Length);
                    }
                }

                _current = tentativeNext;
                CheckLimit(_limit);
                return IsCorrect(_current);
            }
        }

        /// <summary>
        /// перенести цикл
        /// </summary>
        private void ShiftCycle()
        {
            lock (_lockThis)
            {
                // The new cycle starts where the old one ended and runs to the next upper boundary
                // after it; with hourly boundaries, 10:00–11:00 becomes 11:00–12:00.
                _cycle = new TimeRange(_cycle.End, GetBoundary(_cycle.End, EBoundaries.Upper));
            }
        }

        /// <summary>
        /// перечисление виртуальных границ
        /// </summary>
        private enum EBoundaries
        {
            /// <summary>
            /// нижняя
            /// </summary>
            Lower,

            /// <summary>
            /// верхняя
            /// </summary>
            Upper
        }

        /// <summary>
        /// получить виртуальные границы времени в зоне
        /// </summary>
        /// <param name="start">начало</param>
        /// <param name="bnd">виртуальная граница</param>
        /// <returns></returns>
        private DateTime GetBoundary(DateTime start, EBoundaries bnd)
        {
            // Only reading the zone's Start is locked; the calculation then works on local values.
            Start borders;

            lock (_lockThis)
            {
                borders = _zone.Start;
            }

            // Fields are applied from milliseconds up to months, each replacing its part of the
            // time. If the result passed start, Lower subtracts one unit of the next larger field;
            // if the result is not after start, Upper adds one. This keeps Lower at or before
            // start and Upper strictly after it. Example: Millisecond, Second and Minute are 0 and
            // start is 10:17:45.500. Lower goes 10:17:45.000, 10:17:00, 10:00:00. Upper goes
            // 10:17:46.000, 10:18:00, 11:00:00. With no field set, both boundaries equal start.
            var result = start;

            if (borders.Millisecond != null)
            {
                result = result.AddMilliseconds(borders.Millisecond.Value - result.Millisecond);

                if (EBoundaries.Lower == bnd && result > start)
                {
                    result = result.AddSeconds(-1);
                }

                if (EBoundaries.Upper == bnd && result <= start)
                {
                    result = result.AddSeconds(1);
                }
            }

            if (borders.Second != null)
            {
                result = result.AddSeconds(borders.Second.Value - result.Second);

                if (EBoundaries.Lower == bnd && result > start)
                {
                    result = result.AddMinutes(-1);
                }

                if (EBoundaries.Upper == bnd && result <= start)
                {
                    result = result.AddMinutes(1);
                }
            }

            if (borders.Minute != null)
            {
                result = result.AddMinutes(borders.Minute.Value - result.Minute);

                if (EBoundaries.Lower == bnd && result > start)
                {
                    result = result.AddHours(-1);
                }

                if (EBoundaries.Upper == bnd && result <= start)
                {
                    result = result.AddHours(1);
                }
            }

            if (borders.Hour != null)
            {
                result = result.AddHours(borders.Hour.Value - result.Hour);

                if (EBoundaries.Lower == bnd && result > start)
                {
                    result = result.AddDays(-1);
                }

                if (EBoundaries.Upper == bnd && result <= start)
                {
                    result = result.AddDays(1);
                }
            }

            if (borders.DayOfMonth != null)
            {
                result = result.AddDays(borders.DayOfMonth.Value - result.Day);

                if (EBoundaries.Lower == bnd && result > start)
                {
                    result = result.AddMonths(-1);
                }

                if (EBoundaries.Upper == bnd && result <= start)
                {
                    result = result.AddMonths(1);
                }
            }

            if (borders.Month != null)
            {
                result = result.AddMonths(borders.Month.Value - result.Month);

                if (EBoundaries.Lower == bnd && result > start)
                {
                    result = result.AddYears(-1);
                }

                if (EBoundaries.Upper == bnd && result <= start)
                {
                    result = result.AddYears(1);
                }
            }

            // The year is set without correction, so a Year field can move the result to either
            // side of start.
            if (borders.Year != null)
            {
                result = result.AddYears(borders.Year.Value - result.Year);
            }

            return result;
        }
    }
}
