using System;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// список интервалов на основе дня недели
    /// </summary>
    class DayOfWeekEnum : BaseEnum
    {
        /// <summary>
        /// день недели
        /// </summary>
        private readonly DayOfWeek _day;
        
        /// <summary>
        /// интервал
        /// </summary>
        private readonly DateTime _start;

        /// <summary>
        /// интервал
        /// </summary>
        private readonly DateTime _limit;


        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="day">день недели</param>
        /// <param name="start">старт</param>
        /// <param name="limit">предел</param>
        public DayOfWeekEnum(DayOfWeek day, DateTime start, DateTime limit)
        {
            _day = day;
            _start = start;
            _limit = limit;
        }


        /// <summary>
        /// выполнить итерацию
        /// </summary>
        /// <returns></returns>
        public override bool MoveNext()
        {
            var week = TimeSpan.FromDays(7);

            if (_current.HasValue)
            {
                _current = _current + week;
            }
            else
            {
                var cycleStart = _start.Date.AddDays(_day - _start.DayOfWeek);
                _current = new TimeRange(cycleStart, cycleStart.AddHours(24));

                if (_day < _start.DayOfWeek)
                {
                    _current = _current + week;
                }
            }

            CheckLimit(_limit);
            return IsCorrect(_current);
        }
    }
}
