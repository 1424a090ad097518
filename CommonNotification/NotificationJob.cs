/*
 * A job queues batches of events and delivers them one batch per call through a delegate obtained
 * from an acquire callback. PerformWork acquires the delegate if it is missing, runs it on the
 * head batch, and dequeues that batch unless delivery failed with CORBA TRANSIENT or
 * OBJECT_NOT_EXIST. A CORBA system error also drops the delegate so the next call acquires a new
 * one. When acquisition fails, a one-shot timer with a growing delay keeps HasWork false until it
 * fires. StateChanged is raised on enqueue, shutdown and timer expiry so that a waiting worker
 * wakes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.Notification;

namespace CommonNotification
{
    internal class NotificationJob : INotificationJobImpl
    {
        #region Properties and Fields

        /// <summary>
        /// Smallest reacquire delay and the step it grows by per failed attempt.
        /// </summary>
        private const Int32 THROTTLE_MS_MIN = 500;

        /// <summary>
        /// Upper bound of the reacquire delay.
        /// </summary>
        private const Int32 THROTTLE_MS_MAX = 10000;

        /// <summary>
        /// Measured in batches, not in single events.
        /// </summary>
        private const Int32 EVENT_QUEUE_SIZE_LIMIT = 64768;

        private readonly Object _locker;

        private readonly ConcurrentQueue<_Event[]> _queue;

        private readonly AcquireProcessEventsDelegateDelegate _acquireAction;

        private Boolean _shutdown;

        /// <summary>
        /// Count of failed acquisitions; it scales the back-off delay.
        /// </summary>
        private Int32 _reacquireAttempts;

        private ProcessEventsDelegate _process;

        /// <summary>
        /// Volatile because the timer callback clears it on a thread-pool thread.
        /// </summary>
        private volatile Boolean _waitToAcquire;

        private Timer _waitToAcquireTimer;

        public event EventHandler StateChanged;

        public Boolean IsShutdown
        {
            get
            {
                lock (_locker)
                    return _shutdown;
            }
        }

        /// <summary>
        /// Stays false while waiting to reacquire, even when batches are queued, so workers do not
        /// spin on this job.
        /// </summary>
        public Boolean HasWork => _queue.Count > 0 && !_waitToAcquire;

        #endregion

        #region Constructors

        public NotificationJob(AcquireProcessEventsDelegateDelegate acquireAction,
            IEnumerable<_Event[]> events)
        {
            _locker = new Object();
            _acquireAction = acquireAction;
            _queue = events == null ? new ConcurrentQueue<_Event[]>() : new ConcurrentQueue<_Event[]>(events);
            // Tries to acquire at once; a failure starts the back-off timer.
            acquireIfNeeded();
        }

        #endregion

        #region Public methods

        public void Shutdown()
        {
            ShutdownAndGetQueue();
        }

        public ConcurrentQueue<_Event[]> ShutdownAndGetQueue()
        {
            Log.Info("Shutdown notification job, unprocessed queue: {0}", _queue.Count);
            if (_waitToAcquireTimer != null)
                _waitToAcquireTimer.Dispose();
            lock (_locker)
                _shutdown = true;
            onStateChanged();
            // The live queue is returned so the caller can take over unsent batches.
            return _queue;
        }

        public void Enqueue(_Event[] events)
        {
            // Empty batches are ignored and raise no StateChanged.
            if (events.Length == 0)
                return;

            lock (_locker)
            {
                // Oldest batches are dropped until at most the limit remain, then the new batch is
                // appended, so the queue can hold one more than the limit.
                while (_queue.Count > EVENT_QUEUE_SIZE_LIMIT)
                {
                    Log.Info("Notification queue overflow");
                    _Event[] tmp;
                    _queue.TryDequeue(out tmp);
                }
                _queue.Enqueue(events);
            }
            onStateChanged();
        }

        public void PerformWork()
        {
            if (IsShutdown)
                return;
            acquireIfNeeded();
            // Checked again because acquisition may have just failed.
            if (IsShutdown || _process == null)
            {
                Log.Debug("IsShutdown<{0}> _processIsNull<{1}>", IsShutdown, _process == null);
                return;
            }
            _Event[] item;
            // Peeked rather than dequeued so the batch stays at the head when delivery must be
            // retried.
            if (_queue.TryPeek(out item))
            {
                var remove = true;
                try
                {
                    _process(item);
                }
                catch (omg.org.CORBA.AbstractCORBASystemException systemException)
                {
                    Log.Error(systemException, "Exception occured when process events in job");
                    _process = null;
                    if (systemException is omg.org.CORBA.TRANSIENT
                        || systemException is omg.org.CORBA.OBJECT_NOT_EXIST)
                        remove = false;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception occured when process events in job");
                }
                // After any other exception the batch is dropped but the delegate is kept.
                if (remove)
                    _queue.TryDequeue(out item);
            }
        }

        #endregion

        #region Private methods

        private void acquireIfNeeded()
        {
            if (_process != null)
                return;
            try
            {
                _process = _acquireAction();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Can't acquire process event delegate for job. Attempt is: {0}. HashCode is: {1}",
                    _reacquireAttempts, GetHashCode());
            }
            if (_process == null)
            {
                _reacquireAttempts++;
                _waitToAcquire = true;
                // Attempt 1 waits 500 ms, attempt 3 waits 1500 ms, and attempt 20 or later is
                // capped at 10000 ms.
                var waitTime = Math.Max(THROTTLE_MS_MIN, Math.Min(THROTTLE_MS_MAX, _reacquireAttempts * THROTTLE_MS_MIN));
                updateTimer(waitTime);
            }
        }

        /// <summary>
        /// Creates the one-shot timer on first use and later only re-arms it; period -1 disables
        /// repeats.
        /// </summary>
        private void updateTimer(Int32 waitTime)
        {
            if (_waitToAcquireTimer == null)
            {
                _waitToAcquireTimer = new Timer(state =>
                {
                    _waitToAcquire = false;
                    onStateChanged();
                }, null, waitTime, -1);
            }
            else
                _waitToAcquireTimer.Change(waitTime, -1);
        }

        private void onStateChanged()
        {
            EventCallHelper.Call(StateChanged, this, EventArgs.Empty);
        }

        #endregion
    }
}
