/*
 * A single shared NotificationWorkerImpl runs every job on a pool of background threads. Jobs sit
 * in one shared queue: a thread dequeues a job, performs one unit of work if it has any, and
 * requeues it, so jobs are served round-robin. A ManualResetEvent wakes idle threads; AddJob and
 * each job's StateChanged set it, and a thread resets it after a job reports no work left.
 * Shut-down jobs leave the queue and are unsubscribed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garvito.ngp.Common.Logging;
using garvito.ru.Notification;

namespace CommonNotification
{
    internal static class NotificationWorkerFactory
    {
        #region Private static fields

        /// <summary>
        /// One instance serves every job the factory creates.
        /// </summary>
        private static readonly NotificationWorkerImpl _workerImpl;

        #endregion

        #region Constructors

        static NotificationWorkerFactory()
        {
            _workerImpl = new NotificationWorkerImpl();
        }

        #endregion

        #region Internal static methods

        internal static INotificationJob CreateJob(IEnumerable<_Event[]> events, AcquireProcessEventsDelegateDelegate acquire)
        {
            return createJob(events, acquire);
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// The job is already registered when returned, so a worker may be running it before the
        /// caller gets it.
        /// </summary>
        private static INotificationJobImpl createJob(IEnumerable<_Event[]> events, AcquireProcessEventsDelegateDelegate acquire)
        {
            INotificationJobImpl job = new NotificationJob(acquire, events);
            _workerImpl.AddJob(job);
            return job;
        }

        #endregion
    }

    internal class NotificationWorkerImpl
    {
        #region Private fields

        private readonly Object _threadsCountLocker;

        // Count of crated threads
        private Int32 _threadCount;

        private readonly ManualResetEvent _syncEvent;

        private readonly ConcurrentQueue<INotificationJobImpl> _jobs;

        #endregion

        #region Constructors

        public NotificationWorkerImpl()
        {
            _threadsCountLocker = new Object();
            _syncEvent = new ManualResetEvent(false);
            _jobs = new ConcurrentQueue<INotificationJobImpl>();
        }

        #endregion

        #region Public methods

        public void AddJob(INotificationJobImpl job)
        {
            // Subscribed before queuing, so state changes during its first run already wake
            // threads.
            job.StateChanged += job_StateChanged;
            _jobs.Enqueue(job);
            createThreadsIfNeeded();
            _syncEvent.Set();
        }

        private void job_StateChanged(Object sender, EventArgs e)
        {
            _syncEvent.Set();
        }

        #endregion

        #region Private methods

        private void createThreadsIfNeeded()
        {
            // Target is twice the processor count below 12 processors, else the processor count,
            // capped by queued jobs; 4 processors with 3 jobs gives 3 threads.
            var threadsToCreate = Math.Min(_jobs.Count, Environment.ProcessorCount < 12 ? Environment.ProcessorCount * 2 : Environment.ProcessorCount);
            lock (_threadsCountLocker)
            {
                // Threads are only added here, counted under the lock that exiting threads use to
                // decrement.
                while (_threadCount < threadsToCreate)
                {
                    var threadName = String.Format("NotificationWorker#{0}", _threadCount);
                    new Thread(jobWorker)
                    {
                        Name = threadName,
                        IsBackground = true
                    }.Start();
                    _threadCount++;
                }
            }
        }

        private void jobWorker()
        {
            Log.Info("Thread <{0}> started", Thread.CurrentThread.Name);
            do
            {
                performJob();
                // Blocks only when no live job has work to do.
                if (!_jobs.Any(job => !job.IsShutdown && job.HasWork))
                    _syncEvent.WaitOne();
            } while (_jobs.Any());
            lock (_threadsCountLocker)
                _threadCount--;
            Log.Info("Thread <{0}> finished", Thread.CurrentThread.Name);
        }

        private void performJob()
        {
            try
            {
                INotificationJobImpl job;
                if (!_jobs.TryDequeue(out job))
                {
                    // Set so other threads re-check while this one found the queue empty.
                    _syncEvent.Set();
                    return;
                }

                if (job.IsShutdown)
                {
                    _syncEvent.Set();
                    // Not requeued, so the job leaves the pool here.
                    job.StateChanged -= job_StateChanged;
                    return;
                }

                if (job.HasWork)
                    job.PerformWork();

                // Reset after this job runs dry; a later enqueue or timer expiry sets it again
                // through StateChanged.
                if (!job.HasWork)
                    _syncEvent.Reset();

                // Requeued at the tail so other jobs get their turn first.
                _jobs.Enqueue(job);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while perform notification job");
            }
        }

        #endregion
    }
}
