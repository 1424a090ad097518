/*
 * Runs added actions one at a time in Add order, each as a continuation of the previous task on
 * the default scheduler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace garvito.ngp.Common
{
    public class TaskChain
    {
        private readonly object _syncRoot = new object();
        private Task _lastTask = Task.Factory.StartNew(() => { }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
        public Task Add(Action action)
        {
            lock (_syncRoot)
            {
                // The lock stops two concurrent Add calls from chaining onto the same task. Each
                // continuation runs even if an earlier action threw.
                _lastTask = _lastTask.ContinueWith(t => { action(); },  CancellationToken.None, TaskContinuationOptions.PreferFairness, TaskScheduler.Default);
                return _lastTask;
            }
        }
    }
}
