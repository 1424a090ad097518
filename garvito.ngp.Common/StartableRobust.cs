/*
 * A Robust variant that skips every call while IsStarted is false. In that state
 * InnerExecuteMethodSafe returns null, so ExecuteMethod reports success with a default result
 * without touching the object. Setting IsStarted to a different value raises IsStartedChanged on a
 * task on the default scheduler, and setting the same value raises nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace garvito.ngp.Common
{
	public class StartableRobust<T> : Robust<T> where T : class
	{
		bool _isStarted;

		public event EventHandler IsStartedChanged;
		public bool IsStarted
		{
			get { return _isStarted; }
			set
			{
				if (_isStarted == value)
					return;
				_isStarted =  value;

				// The event is raised asynchronously, so the setter returns before handlers run,
				// and they run on a pool thread.
				Task.Factory.StartNew(() => 
					EventCallHelper.Call( IsStartedChanged, this ), 
					CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
			}
		}

		public StartableRobust(AcquireObjectDelegate acquire) : base(acquire)
		{
			
		}
		
		public StartableRobust(AcquireObjectDelegate acquire, T objectInstance) : base(acquire, objectInstance)
		{
			
		}

		protected override Exception InnerExecuteMethodSafe<P>(ExecuteMethodDelegate<P> executeDelegate, ref P p)
		{
			if( !IsStarted)
			{
				return null;
			}
			return base.InnerExecuteMethodSafe(executeDelegate, ref p);
		}
	}
}
