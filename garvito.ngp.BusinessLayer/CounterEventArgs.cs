using System;

namespace garvito.ngp.BusinessLayer
{
    public class CounterEventArgs : EventArgs
    {
        public enum EReason
        {
            ER_Start,
            ER_Stop,
            ER_Cleanup,
            ER_Restore,
            ER_Increase,
            ER_Decrease
        }

        public DateTime Timestamp { get; private set; } //время получения события
        public Guid CounterId { get; private set; } // идентификатор счетчика
        public string CounterName { get; private set; } // имя счетчика
        public EReason EventReason { get; private set; } // причина события
        public UInt64 IncreaseCount { get; private set; } // значение увеличения счетчика (для увеличивающих причин событий)
        public UInt64 DecreaseCount { get; private set; } // значение уменьшения счетчика (для уменьшающих причин событий)
        public bool IsActive { get; private set; } // активен ли счетчик после срабатывания
        public Guid CauseEventId { get; private set; } // id события-триггера
        public string CauseEventSource { get; private set; } // ISU-имя источника события-триггера
        public string CauseEventCamera { get; private set; } // ISU-имя камеры, сгенерировавшей событие-триггер


        public CounterEventArgs(DateTime timestamp,
                                Guid id, string name,
                                EReason reason,
                                UInt64 increase, UInt64 decrease,
                                bool isActive,
                                Guid causeEvent, string causeEventSource, string causeEventCamera)
        {
            Timestamp = timestamp;

            CounterId = id;
            CounterName = name;

            EventReason = reason;
            IncreaseCount = increase;
            DecreaseCount = decrease;

            IsActive = isActive;

            CauseEventId = causeEvent;
            CauseEventSource = causeEventSource;
            CauseEventCamera = causeEventCamera;
        }
    }
}
